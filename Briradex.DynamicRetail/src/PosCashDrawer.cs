/*
 * Drives a cash drawer through the shared Pos base: the constructor lists the cash drawer devices,
 * and OpenDevice opens one by name and keeps it typed as CashDrawer. KickOut and
 * WaitForDrawerClosed each claim the device, act, and release it, so the drawer is not held
 * between calls. Opening a device is required first, since both methods use the field that
 * OpenDevice sets.
 */
using Microsoft.PointOfService;
using System;

namespace Briradex.DynamicRetail
{
    /// <summary>
    /// Cash Drawer device for Dynamic Retail pos.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("ABE236DF-2D88-4000-B053-E8478BCE49FF")]
    public class PosCashDrawer : Pos, IPosCashDrawer
    {
        private CashDrawer CashDrawer;

        public PosCashDrawer()
        {
            // Lists cash drawers that meet the OposAndCompatibilityLevel1 filter.
            Devices = Explorer.GetDevices(DeviceType.CashDrawer, DeviceCompatibilities.OposAndCompatibilityLevel1);
        }

        /// <summary>
        /// Open Cash drawer device.
        /// </summary>
        /// <param name="deviceName">cash drawer device name</param>
        public bool OpenDevice(string deviceName)
        {
            bool result = base.OpenDevice(deviceName);

            if (result)
            {
                // The device opened by the base class, typed so the drawer calls can be made.
                CashDrawer = (CashDrawer)CommonDevice;
                try
                {
                    CashDrawer.StatusUpdateEvent += new StatusUpdateEventHandler(CashDrawer_StatusUpdateEvent);
                }
                catch (PosException ex)
                {
                    // A failed subscription makes OpenDevice return false even though the base
                    // open succeeded.
                    General.ShowExceptionMessage(ex);
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Status update event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">StatusUpdateEventArgs - (Data, OpenDrawerMayBlock, RefreshCausedByOpen).</param>
        private void CashDrawer_StatusUpdateEvent(object sender, StatusUpdateEventArgs e)
        {
        }

        /// <summary>
        /// Open cash drawer.
        /// </summary>
        /// <param name="waitForDrawerClosed">Obsoleted</param>
        public bool KickOut(bool waitForDrawerClosed)
        {
            try
            {
                // Claimed for this one call and released straight after, so other users can claim
                // the drawer between kicks.
                ClaimDevice();
                CashDrawer.OpenDrawer();
                ReleaseDevice();
                return true;
            }
            catch (PosException)
            {
                // If OpenDrawer throws, the drawer is released here.
                ReleaseDevice();
                return false;
            }
        }

        public void WaitForDrawerClosed()
        {
            try
            {
                ClaimDevice();
                // Blocks until the drawer is closed, beeping at 1500 Hz for 100 ms after a 10000
                // ms timeout and again every 1000 ms.
                CashDrawer.WaitForDrawerClose(10000, 1500, 100, 1000);
                ReleaseDevice();
            }
            catch (PosException ex)
            {
                General.ShowExceptionMessage(ex);
                // Released on failure as well, so a failed wait does not leave the drawer claimed.
                ReleaseDevice();
            }
        }


    }
}
