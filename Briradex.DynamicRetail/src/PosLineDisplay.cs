/*
 * Drives a pole display through the shared Pos base: the constructor lists line display devices,
 * and OpenDevice opens one by name, claims it and enables it. Unlike the cash drawer, the claim
 * stays in place after OpenDevice returns. Display then clears the screen and writes up to four
 * lines. The device is held in a static field, so every instance writes to the display opened
 * last.
 */
using Microsoft.PointOfService;
using System;

namespace Briradex.DynamicRetail
{
    /// <summary>
    /// Pole Display device for Dynamic Retail pos.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.Guid("ABE236DF-2D88-4000-B063-E8478BCE49FF")]
    public class PosLineDisplay : Pos, IPosLineDisplay
    {
        /// <summary>
        /// Static, so it is shared by all instances and replaced by each successful OpenDevice.
        /// </summary>
        private static LineDisplay LineDisplay;

        public PosLineDisplay()
        {
            Devices = Explorer.GetDevices(DeviceType.LineDisplay, DeviceCompatibilities.OposAndCompatibilityLevel1);
        }

        /// <summary>
        /// Open the pole display device.
        /// </summary>
        /// <param name="deviceName">name of the pole display device</param>
        public bool OpenDevice(string deviceName)
        {
            bool result = base.OpenDevice(deviceName);

            if (result)
            {
                LineDisplay = (LineDisplay)CommonDevice;
                try
                {
                    // Waits up to 100 ms for the claim; the device stays claimed and enabled for
                    // later Display calls.
                    LineDisplay.Claim(100);
                    LineDisplay.DeviceEnabled = true;
                }
                catch (PosException ex)
                {
                    General.ShowExceptionMessage(ex);
                    // A failed claim or enable makes OpenDevice return false, although the base
                    // open had succeeded.
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Clear the pole display device screen and display the four line texts.
        /// </summary>
        /// <param name="line1">first line</param>
        /// <param name="line2">second line</param>
        /// <param name="line3">third line</param>
        /// <param name="line4">fourth line</param>
        public bool Display(string line1, string line2, string line3, string line4)
        {
            try
            {
                LineDisplay.ClearText();
                if (!String.IsNullOrEmpty(line1) && LineDisplay.DeviceRows >= 1)
                {
                    LineDisplay.DisplayTextAt(0, 0, line1);
                }

                if (!String.IsNullOrEmpty(line2) && LineDisplay.DeviceRows >= 2)
                {
                    LineDisplay.DisplayTextAt(1, 0, line2);
                }

                if (!String.IsNullOrEmpty(line3) && LineDisplay.DeviceRows >= 3)
                {
                    LineDisplay.DisplayTextAt(2, 0, line3);
                }

                if (!String.IsNullOrEmpty(line4) && LineDisplay.DeviceRows >= 4)
                {
                    LineDisplay.DisplayTextAt(3, 0, line4);
                }

                return true;
            }
            catch (PosException)
            {
                // Any device error returns false; text written before the error stays on the
                // display.
                return false;
            }
        }
    }
}
