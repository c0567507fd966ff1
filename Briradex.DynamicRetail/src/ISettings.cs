/*
 * Defines a late-bound COM interface for reading and saving settings: the machine name, device
 * configuration by device class, client setup values, and an indexed printer list.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B011-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISettings {
        [ComVisible(true), DispId(1)]
        string MachineName {get;}
        /// <summary>
        /// Values come back through out parameters next to a bool result, so COM callers must pass
        /// variables for them.
        /// </summary>
        [ComVisible(true), DispId(2)]
        bool ReadDeviceConfig(
            string deviceClass, 
            out string deviceName, 
            out string driver);
        /// <summary>
        /// driver goes in as object here but comes out as string from ReadDeviceConfig.
        /// </summary>
        [ComVisible(true), DispId(3)]
        bool SaveDeviceConfig(
            string deviceClass, 
            string deviceName, 
            object driver);
        [ComVisible(true), DispId(4)]
        bool ReadClientSetup(
            out string description, 
            out int width, 
            out int height, 
            out bool waitForDrawerClosed);
        [ComVisible(true), DispId(5)]
        bool SaveClientSetup(
            string description,
            int width,
            int height,
            bool waitForDrawerClosed);
        /// <summary>
        /// LoadPrinterList returns an int and GetPrinter takes an int index, the same
        /// list-then-index shape as FindDevices and GetDevice.
        /// </summary>
        [ComVisible(true), DispId(6)]
        int LoadPrinterList();
        [ComVisible(true), DispId(7)]
        string GetPrinter(int printerIndex);
    }
}
