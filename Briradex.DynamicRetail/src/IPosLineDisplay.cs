/*
 * Defines a late-bound COM interface for a line display. Display always takes four line strings,
 * so a caller passes every line even when fewer are shown.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B061-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPosLineDisplay {
        [ComVisible(true), DispId(1)]
        bool OpenDevice(string deviceName);
        [ComVisible(true), DispId(2)]
        bool Display(string line1, string line2, string line3, string line4);
        [ComVisible(true), DispId(99)]
        bool CloseDevice();
    }
}
