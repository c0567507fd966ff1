/*
 * Declares the cash-drawer dispatch interface; OpenDevice uses DispId 1 and CloseDevice DispId 99,
 * the same numbers every device interface here uses.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
    #region Implementation

    [Guid("ABE236DF-2D88-4000-B051-E8478BCE49FF")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface POSCashDrawerInterface
	{
		[ComVisible(true)]
		[DispId(1)]
		bool OpenDevice(string DeviceName);

        [ComVisible(true)]
        [DispId(2)]
        bool KickOut(bool WaitForDrawerClosed);

        [ComVisible(true)]
        [DispId(3)]
        void WaitForDrawerClosed();

        [ComVisible(true)]
		[DispId(99)]
		bool CloseDevice();
	}
	#endregion
}
