/*
 * Declares a COM-visible key-position delegate and a late-bound event interface whose one method,
 * on DispId 101, has the same name and parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {
	
	[ComVisible(true)]
	public delegate void KeyPositionChangedEventHandler(int sessionId, int keyPosition);

#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B092-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPosKeyLockEvents {
        [ComVisible(true), DispId(101)]
        void KeyPositionChangedEventHandler(int sessionId, int keyPosition);
    }
}
