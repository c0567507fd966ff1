/*
 * Defines a late-bound COM interface for a key lock. It has read-only position and electronic-key
 * properties, plus Register and Unregister calls keyed by session id. Register returns an int,
 * while Unregister returns nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B091-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPosKeyLock {
        [ComVisible(true), DispId(1)]
        bool OpenDevice(string deviceName);
        [ComVisible(true), DispId(2)]
        int Position {get;}
        [ComVisible(true), DispId(3)]
        bool IsElectronic {get;}
        [ComVisible(true), DispId(4)]
        string ElectronicKeyValue {get;}
        [ComVisible(true), DispId(5)]
        int Register(int sessionId);
        [ComVisible(true), DispId(6)]
        void Unregister(int sessionId);
        [ComVisible(true), DispId(99)]
        bool CloseDevice();
    }
}
