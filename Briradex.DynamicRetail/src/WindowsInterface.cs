/*
 * Declares three dispatch interfaces: POSInterface lists devices by a count and an index,
 * WindowsInterface offers a colour lookup and session-based event calls, and WindowsEvents carries
 * a Message with a session number and text. The Message delegate, hidden from COM, has the same
 * parameters as WindowsEvents.Message and WindowsInterface.FireEvent.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
	[ComVisible(false)]
	public delegate void Message(int Session, String MessageText);

	#region Implementations
	
	[ComVisible(true)]
	[Guid("ABE236DF-2D88-4000-B041-E8478BCE49FF")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface POSInterface 
	{
		[ComVisible(true)]
		[DispId(1)]
		int FindDevices(String DeviceClass);

		[ComVisible(true)]
		[DispId(2)]
		string GetDevice(int Index);
	}

	[Guid("ABE236DF-2D88-4000-B021-E8478BCE49FF")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface WindowsInterface
	{
		[ComVisible(true)]
		[DispId(1)]
		int LookupColor(int CurrentColor, ref string CutomColors);
		
		[ComVisible(true)]
		[DispId(5)]
		int RegisterEvent(int Session);
		
		[ComVisible(true)]
		[DispId(6)]
		void UnregisterEvent(int Session);

		[ComVisible(true)]
		[DispId(7)]
		void FireEvent(int Session, String MessageText);
	}

	[Guid("ABE236DF-2D88-4000-B022-E8478BCE49FF")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface WindowsEvents 
	{
		[ComVisible(true)]
		[DispId(71)]
		void Message(int Session, String MessageText);
	}
	
	#endregion
}
