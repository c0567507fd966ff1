/*
 * Declares the tone-indicator dispatch interface; Sound takes duration, pitch and volume as ints,
 * with no units or ranges given here, and returns a bool.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
	#region Implementation

    [Guid("ABE236DF-2D88-4000-B081-E8478BCE49FF")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface POSToneIndicatorInterface
	{
		[ComVisible(true)]
		[DispId(1)]
		bool OpenDevice(string DeviceName);
		
		[ComVisible(true)]
		[DispId(2)]
		bool Sound(int Duration, int Pitch, int Volume);

		[ComVisible(true)]
		[DispId(99)]
		bool CloseDevice();
	}
	#endregion
}
