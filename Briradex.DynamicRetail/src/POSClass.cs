/*
 * Shared base for the device wrappers: it creates a PosExplorer and keeps the list of found
 * devices and the one opened device. A caller first fills Devices, through FindDevices or a
 * derived constructor, may read names by 1-based index with GetDevice, opens one by service object
 * name with OpenDevice, and later frees it with CloseDevice. Derived classes override OpenDevice,
 * call it first and then cast CommonDevice to their own device type.
 */
namespace Briradex.DynamicRetail
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.PointOfService;

    [ComVisible(true), Guid("ABE236DF-2D88-4000-B043-E8478BCE49FF"), ClassInterface(ClassInterfaceType.None)]
    public class POS : POSInterface
    {

        public Microsoft.PointOfService.DeviceCollection Devices;
        public Microsoft.PointOfService.PosExplorer Explorer;
        public Microsoft.PointOfService.PosCommon CommonDevice;
        public POS()
        {
            try
            {
                Explorer = new Microsoft.PointOfService.PosExplorer();
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("Error when creating POSExplorer");
            }
        }

        public virtual int FindDevices(string DeviceClass)
        {
            Devices = Explorer.GetDevices(DeviceClass, DeviceCompatibilities.OposAndCompatibilityLevel1);
            return Devices.Count;
        }
        public virtual string GetDevice(int Index)
        {
            // Index is 1-based: with 3 devices, 1 to 3 return names, while 0 or 4 return an empty
            // string.
            if (Index > 0 && Index <= Devices.Count)
            {
                return Devices[Index - 1].ServiceObjectName;
            }
            else
            {
                return "";
            }
        }

        public virtual bool OpenDevice(string DeviceName)
        {
            foreach (Microsoft.PointOfService.DeviceInfo dev in Devices)
            {
                if (dev.ServiceObjectName == DeviceName)
                {
                    // The first match ends the search, with true if Open succeeded and false
                    // otherwise.
                    CommonDevice = (PosCommon)Explorer.CreateInstance(dev);

                    try
                    {
                        CommonDevice.Open();
                    }
                    catch
                    {
                        System.Windows.Forms.MessageBox.Show("Error opening Device");
                        return false;
                    }
                    {
                        return true;
                    }
                }
            }
            System.Windows.Forms.MessageBox.Show(string.Format("Device '{0}' does not exist. Please check your configuration", DeviceName));
            return false;
        }

        public virtual bool CloseDevice()
        {
            try
            {
                // Disables, releases the claim and closes, in that order; CommonDevice is cleared
                // even when one of these throws, and the exception still reaches the caller.
                CommonDevice.DeviceEnabled = false;
                CommonDevice.Release();
                CommonDevice.Close();
            }
            finally
            {
                CommonDevice = null;
            }
            return true;
        }
    }
}
