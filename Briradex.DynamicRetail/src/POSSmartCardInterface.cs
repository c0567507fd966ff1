/*
 * Follows the scanner layout of open, Register, Unregister and close, and adds WriteData, which
 * sends a string and returns a bool. The events interface delivers received data as a string with
 * a session number, under DispId 71.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
	#region Implementations
	
	[Guid("ABE236DF-2D88-4000-B0C1-E8478BCE49FF")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface POSSmartCardInterface 
	{
		[ComVisible(true)]
		[DispId(1)]
		bool OpenDevice(string DeviceName);
		
		[ComVisible(true)]
		[DispId(2)]
		int Register(int SessionId);
		
		[ComVisible(true)]
		[DispId(3)]
		void Unregister(int SessionId);

		[ComVisible(true)]
		[DispId(4)]
		bool WriteData(string Data);

		[ComVisible(true)]
		[DispId(99)]
		bool CloseDevice();
	}

	[Guid("ABE236DF-2D88-4000-B0C2-E8478BCE49FF")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface POSSmartCardEvents 
	{
		[ComVisible(true)]
		[DispId(71)]
		void DataReceived(int Session, string Data);
	}
	#endregion
}
