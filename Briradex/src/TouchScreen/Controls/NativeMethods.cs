using System.Runtime.InteropServices;
using System;

namespace Briradex.TouchScreen.Controls
{
	//
	// summary: 
	//     Contains a collection of Windows API methods.
	internal static class NativeMethods
	{
		#region DeleteObject

		/// <summary>
		/// Frees a GDI handle, such as from Bitmap.GetHbitmap; returns false if the handle is
		/// invalid.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);

		#endregion DeleteObject
	}
}
