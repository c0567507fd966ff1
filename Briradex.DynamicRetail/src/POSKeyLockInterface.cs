/*
 * Declares the key-lock dispatch interface, a matching events interface and a delegate. Position,
 * IsElectronic and ElectronicKeyValue are get-only, so COM clients can read them but not set them.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
	#region Implementation

	/// <summary>
	/// Unlike FileCreated, this delegate is COM-visible; its two Int32 parameters match
	/// POSKeyLockEvents.KeyPositionChanged.
	/// </summary>
	[ComVisible(true)]
	public delegate void KeyPositionChanged(Int32 Session, Int32 KeyPosition);

	[Guid("ABE236DF-2D88-4000-B091-E8478BCE49FF")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface POSKeyLockInterface 
	{
		[ComVisible(true)]
		[DispId(1)]
		bool OpenDevice(string DeviceName);
		
		[ComVisible(true)]
		[DispId(2)]
		int Position { get; }

		[ComVisible(true)]
		[DispId(3)]
		bool IsElectronic { get; }
		
		[ComVisible(true)]
		[DispId(4)]
		string ElectronicKeyValue { get; }

		[ComVisible(true)]
		[DispId(5)]
		int Register(int SessionId);
		
		[ComVisible(true)]
		[DispId(6)]
		void Unregister(int SessionId);

		[ComVisible(true)]
		[DispId(99)]
		bool CloseDevice();
	}

	/// <summary>
	/// Its Guid differs from POSKeyLockInterface's only in the fourth group; its one member uses
	/// DispId 101 rather than 71.
	/// </summary>
	[Guid("ABE236DF-2D88-4000-B092-E8478BCE49FF")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface POSKeyLockEvents 
	{
		[ComVisible(true)]
		[DispId(101)]
		void KeyPositionChanged(int Session, int KeyPosition);
	}
	#endregion
}
