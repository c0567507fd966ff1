/*
 * Tone indicator wrapper: OpenDevice opens the device by name, claims it with a 100 ms timeout and
 * enables it, and Sound then plays a single tone with the given settings. Sound needs that
 * successful open, as ToneIndicator is set only there.
 */
namespace Briradex.DynamicRetail
{

    using System;
    using System.Runtime.InteropServices;
    using Microsoft.PointOfService;


    [Guid("ABE236DF-2D88-4000-B083-E8478BCE49FF"), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class POSToneIndicator : POS, POSToneIndicatorInterface
    {

        private Microsoft.PointOfService.ToneIndicator ToneIndicator;


        public POSToneIndicator()
        {

            Devices = Explorer.GetDevices("ToneIndicator", DeviceCompatibilities.OposAndCompatibilityLevel1);
        }

        public override bool OpenDevice(string DeviceName)
        {
            bool ret = base.OpenDevice(DeviceName);
            if (ret == true)
            {
                ToneIndicator = (Microsoft.PointOfService.ToneIndicator)CommonDevice;
                try
                {
                    //Claim device
                    ToneIndicator.Claim(100);
                    //Enable it so it is ready for sales
                    ToneIndicator.DeviceEnabled = true;

                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message + "\n\n" + ex.StackTrace);
                    ret = false;
                }
            }
            return ret;
        }
        public bool Sound(int Duration, int Pitch, int Volume)
        {

            try
            {
                // Only tone 1 is configured; in UnifiedPOS the duration is in milliseconds, the
                // pitch in hertz and the volume a percentage, so 200, 1000, 50 gives a short tone
                // at half volume.
                ToneIndicator.Tone1Duration = Duration;
                ToneIndicator.Tone1Pitch = Pitch;
                ToneIndicator.Tone1Volume = Volume;
                ToneIndicator.SoundImmediate();
                return true;
            }
            catch
            {
                // An out-of-range value or an unopened device shows up as false.
                return false;
            }
        }


    }

}
