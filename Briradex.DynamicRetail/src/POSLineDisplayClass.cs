/*
 * Line display wrapper: OpenDevice opens a display by name, claims it with a 100 ms timeout and
 * enables it, and Display then writes up to four lines of text. Display needs a successful
 * OpenDevice, since LineDisplay is set only there.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.PointOfService;
namespace Briradex.DynamicRetail
{

    [Guid("ABE236DF-2D88-4000-B063-E8478BCE49FF"), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class POSLineDisplay : POS, POSLineDisplayInterface
    {

        public Microsoft.PointOfService.LineDisplay LineDisplay;

        public POSLineDisplay()
            : base()
        {


            Devices = Explorer.GetDevices("LineDisplay", DeviceCompatibilities.OposAndCompatibilityLevel1);
        }

        public override bool OpenDevice(string DeviceName)
        {
            bool ret = base.OpenDevice(DeviceName);
            if (ret == true)
            {
                LineDisplay = (Microsoft.PointOfService.LineDisplay)CommonDevice;
                try
                {
                    //Claim device
                    LineDisplay.Claim(100);
                    //Enable device
                    LineDisplay.DeviceEnabled = true;

                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message + "\n\n" + ex.StackTrace);
                    ret = false;
                }
            }
            return ret;
        }

        public bool Display(string Line1, string Line2, string Line3, string Line4)
        {
            try
            {
                // Clears first so that text from an earlier call does not remain on rows left
                // empty now.
                LineDisplay.ClearText();
                // Rows are 0-based, and a line is written only if it is non-empty and the display
                // has that row, so a 2-row display given four lines shows only Line1 and Line2.
                if (Line1 != "" && LineDisplay.DeviceRows >= 1)
                {
                    LineDisplay.DisplayTextAt(0, 0, Line1);
                }
                if (Line2 != "" && LineDisplay.DeviceRows >= 2)
                {
                    LineDisplay.DisplayTextAt(1, 0, Line2);
                }
                if (Line3 != "" && LineDisplay.DeviceRows >= 3)
                {
                    LineDisplay.DisplayTextAt(2, 0, Line3);
                }
                if (Line4 != "" && LineDisplay.DeviceRows >= 4)
                {
                    LineDisplay.DisplayTextAt(3, 0, Line4);
                }
                return true;
            }
            catch
            {
                // Any exception from the device turns into false.
                return false;
            }
        }


    }

}
