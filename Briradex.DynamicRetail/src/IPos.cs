/*
 * Defines a late-bound COM interface for finding devices. FindDevices returns an int for a device
 * class, and GetDevice reads a result by int index.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B041-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPos {
        [ComVisible(true), DispId(1)]
        int FindDevices(string deviceClass);
        [ComVisible(true), DispId(2)]
        string GetDevice(int index);
    }
}
