/*
 * Cash drawer wrapper: the constructor lists OPOS cash drawers, OpenDevice opens one by name
 * through POS and then claims and enables it, and KickOut and WaitForDrawerClosed act on that
 * claimed drawer, so both need a successful OpenDevice first.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.PointOfService;
namespace Briradex.DynamicRetail
{
    [Guid("ABE236DF-2D88-4000-B053-E8478BCE49FF"), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class POSCashDrawer : POS, POSCashDrawerInterface
    {

        private Microsoft.PointOfService.CashDrawer CashDrawer;
        public POSCashDrawer()
        {

            Devices = Explorer.GetDevices("CashDrawer", DeviceCompatibilities.OposAndCompatibilityLevel1);
        }

        public override bool OpenDevice(string DeviceName)
        {
            bool ret = base.OpenDevice(DeviceName);
            if (ret == true)
            {
                // Keeps the typed drawer for KickOut and WaitForDrawerClosed, since the base class
                // holds it only as PosCommon.
                CashDrawer = (Microsoft.PointOfService.CashDrawer)CommonDevice;
                try
                {
                    //Claim device
                    CashDrawer.Claim(500);
                    //Enable it so we can use it
                    CashDrawer.DeviceEnabled = true;
                    CashDrawer.StatusUpdateEvent += new StatusUpdateEventHandler(CashDrawer_StatusUpdateEvent);
                }
                catch (System.Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message + "\n\n" + ex.StackTrace);
                    // A failed claim or enable leaves the device open but reports false to the
                    // caller.
                    ret = false;
                }
            }
            return ret;
        }

        private void CashDrawer_StatusUpdateEvent(object sender, Microsoft.PointOfService.StatusUpdateEventArgs e)
        {
        }

        public bool KickOut(bool WaitForDrawerClosed)
        {
            try
            {
                CashDrawer.OpenDrawer();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void WaitForDrawerClosed()
        {
            // Blocks until the drawer is closed; in UnifiedPOS the arguments are beep timeout,
            // frequency, duration and delay, so once the drawer has stayed open 10000 ms it beeps
            // at 1500 Hz for 100 ms every 1000 ms.
            CashDrawer.WaitForDrawerClose(10000, 1500, 100, 1000);
        }


    }

}
