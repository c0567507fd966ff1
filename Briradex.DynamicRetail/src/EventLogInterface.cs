/*
 * Declares a dispatch interface with three logging calls, each taking a category number, an event
 * number and text; the three differ only in their name and DispId.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
	#region Implementation

	[Guid("ABE236DF-2D88-4000-B031-E8478BCE49FF")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface EventLogInterface
	{
		[ComVisible(true)]
		[DispId(1)]
		void WriteEventLogInfo(int Category, int EventID, string Text);
		
		[ComVisible(true)]
		[DispId(2)]
		void WriteEventLogWarning(int Category, int EventID, string Text);
		
		[ComVisible(true)]
		[DispId(3)]
		void WriteEventLogError(int Category, int EventID, string Text);
	}
	#endregion
}
