/*
 * Declares the settings dispatch interface, built from Read/Save pairs: each Read call hands
 * values back through ref parameters, and the matching Save call takes the same values by value.
 * MachineName is read-only.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
	#region Implementation

    [Guid("ABE236DF-2D88-4000-B011-E8478BCE49FF")]	
	[ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface SettingsInterface
	{
		[ComVisible(true)]
		[DispId(1)] 
		string MachineName { get; }
		
		[ComVisible(true)]
		[DispId(2)]
		bool ReadDeviceConfig(string DeviceClass, ref string DeviceName, ref object Driver);
		
		[ComVisible(true)]
		[DispId(3)]
		bool SaveDeviceConfig(string DeviceClass, string DeviceName, object Driver);

		[ComVisible(true)]
		[DispId(4)]
		bool ReadClientSetup(ref string Description, ref int Width, ref int Height, ref bool WaitForDrawerClosed);
		
		[ComVisible(true)]
		[DispId(5)]
		bool SaveClientSetup(string Description, int Width, int Height, bool WaitForDrawerClosed);

		/// <summary>
		/// ComVisible(false) hides both port-setup methods from COM clients, though they keep
		/// DispIds 6 and 7; every parameter is typed object.
		/// </summary>
		[ComVisible(false)]
		[DispId(6)]
		bool ReadClientPortSetup(object Port, ref object Baudrate, ref object Parity, ref object Databits, ref object Stopbits, ref object Handshake, ref object IPAddress, ref object PortNo);

		[ComVisible(false)]
		[DispId(7)]
		bool SaveClientPortSetup(object Port, object Baudrate, object Parity, object Databits, object Stopbits, object Handshake, object IPAddress, object PortNo);
	}
	#endregion
}
