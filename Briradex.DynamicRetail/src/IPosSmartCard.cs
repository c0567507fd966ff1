/*
 * Defines a late-bound COM interface for a smart-card device: open, registration keyed by session
 * id, writing string data with a success flag, and close. Data travels as a string both ways,
 * matching its event interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B0C1-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPosSmartCard {
        [ComVisible(true), DispId(1)]
        bool OpenDevice(string deviceName);
        [ComVisible(true), DispId(2)]
        int Register(int sessionId);
        [ComVisible(true), DispId(3)]
        void Unregister(int sessionId);
        [ComVisible(true), DispId(4)]
        bool WriteData(string data);
        [ComVisible(true), DispId(99)]
        bool CloseDevice();
    }
}
