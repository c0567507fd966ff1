/*
 * Declares the scanner dispatch interface and its events interface; DataReceived passes a session
 * number with the scan data as a string, and Register and Unregister take a session number.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
	#region Implementations

    [Guid("ABE236DF-2D88-4000-B0A1-E8478BCE49FF")]
	[ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	
    public interface POSScannerInterface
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
		[DispId(99)]
		bool CloseDevice();
	}

    /// <summary>
    /// Its Guid matches POSScannerInterface's except in the fourth group.
    /// </summary>
    [Guid("ABE236DF-2D88-4000-B0A2-E8478BCE49FF")]
	[ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface POSScannerEvents 
	{
		[ComVisible(true)]
		[DispId(71)]
		void DataReceived(int Session, string ScanData);
	}
	#endregion
}
