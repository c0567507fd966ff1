/*
 * Defines a late-bound COM interface for a scanner, with open and close plus Register and
 * Unregister keyed by session id. It uses the same DispId layout as the Msr and smart-card
 * interfaces.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B0A1-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPosScanner {
        [ComVisible(true), DispId(1)]
        bool OpenDevice(string deviceName);
        [ComVisible(true), DispId(2)]
        int Register(int sessionId);
        [ComVisible(true), DispId(3)]
        void Unregister(int sessionId);
        [ComVisible(true), DispId(99)]
        bool CloseDevice();
    }
}
