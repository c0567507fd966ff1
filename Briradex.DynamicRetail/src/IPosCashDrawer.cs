/*
 * Defines a late-bound COM interface for a cash drawer. It follows the open, act, close shape of
 * the other device interfaces, with CloseDevice on DispId 99.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B051-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPosCashDrawer {
        [ComVisible(true), DispId(1)]
        bool OpenDevice(string deviceName);
        [ComVisible(true), DispId(2)]
        bool KickOut(bool waitForDrawerClosed);
        [ComVisible(true), DispId(3)]
        void WaitForDrawerClosed();
        [ComVisible(true), DispId(99)]
        bool CloseDevice();
    }
}
