/*
 * Defines a late-bound COM interface for the Msr device: open, registration keyed by session id,
 * track writing and close.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B0B1-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPosMsr {
        [ComVisible(true), DispId(1)]
        bool OpenDevice(string deviceName);
        [ComVisible(true), DispId(2)]
        int Register(int sessionId);
        [ComVisible(true), DispId(3)]
        void Unregister(int sessionId);
        /// <summary>
        /// WriteTracks takes four track strings and an int timeout whose unit the signature does
        /// not state.
        /// </summary>
        [ComVisible(true), DispId(4)]
        bool WriteTracks(string track1, string track2, string track3, string track4, int timeOut);
        [ComVisible(true), DispId(99)]
        bool CloseDevice();
    }
}
