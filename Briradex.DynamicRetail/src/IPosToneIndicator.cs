/*
 * Defines a late-bound COM interface for a tone device. Sound takes duration, pitch and volume as
 * plain ints, and their units are left to the implementation.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B081-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPosToneIndicator {
        [ComVisible(true), DispId(1)]
        bool OpenDevice(string deviceName);
        [ComVisible(true), DispId(2)]
        bool Sound(int duration, int pitch, int volume);
        [ComVisible(true), DispId(99)]
        bool CloseDevice();
    }
}
