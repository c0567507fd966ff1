/*
 * Exposes a POS for .NET tone indicator to COM clients. The constructor lists the ToneIndicator
 * devices, OpenDevice claims and enables the chosen one, and Sound plays one tone. Sound uses the
 * device that OpenDevice stores, so OpenDevice must have succeeded first.
 */
using System;
using System.Runtime.InteropServices;
using Briradex.DynamicRetail;
using Microsoft.PointOfService;

namespace Briradex.DynamicRetail
{
    [Guid("ABE236DF-2D88-4000-B083-E8478BCE49FF")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class PosToneIndicator : Pos, IPosToneIndicator
    {
        /// <summary>
        /// A per-instance field, unlike the static reader in PosMsr.
        /// </summary>
        private ToneIndicator ToneIndicator;

        public PosToneIndicator()
        {
            Devices = Explorer.GetDevices("ToneIndicator", DeviceCompatibilities.OposAndCompatibilityLevel1);
        }

        public bool OpenDevice(string deviceName)
        {
            bool bRetVal = base.OpenDevice(deviceName);

            if (bRetVal)
            {
                ToneIndicator = (ToneIndicator)CommonDevice;

                try
                {
                    // Claimed without checking Claimed first, unlike PosMsr; a claim that is not
                    // granted within 100 ms is caught below and makes the result false.
                    ToneIndicator.Claim(100);
                    ToneIndicator.DeviceEnabled = true;
                }
                catch (PosException pe)
                {
                    General.ShowExceptionMessage(pe);
                    bRetVal = false;
                }
            }
            return bRetVal;
        }

        public bool Sound(int duration, int pitch, int volume)
        {
            try
            {
                // Only tone 1 is set. SoundImmediate plays it synchronously, and any PosException
                // is shown to the user and turned into false.
                ToneIndicator.Tone1Duration = duration;
                ToneIndicator.Tone1Pitch = pitch;
                ToneIndicator.Tone1Volume = volume;
                ToneIndicator.SoundImmediate();

                return true;
            }
            catch (PosException pe)
            {
                General.ShowExceptionMessage(pe);
                return false;
            }
        }
    }
}
