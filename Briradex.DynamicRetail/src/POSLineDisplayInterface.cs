/*
 * Declares the line-display dispatch interface: open by name, send four lines at once through
 * Display, and close, each returning a bool.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
	#region Implementation

    [Guid("ABE236DF-2D88-4000-B061-E8478BCE49FF")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface POSLineDisplayInterface
	{
		[ComVisible(true)]
		[DispId(1)]
		bool OpenDevice(string DeviceName);
		
		[ComVisible(true)]
		[DispId(2)]
		bool Display(string Line1, string Line2, string Line3, string Line4);

		[ComVisible(true)]
		[DispId(99)]
		bool CloseDevice();
	}
	#endregion
}
