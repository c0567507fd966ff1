/*
 * Defines a late-bound COM interface to open, close, place and show an on-screen keypad, with a
 * Visible property for its display state.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B111-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IKeyPad {
        [ComVisible(true), DispId(1)]
        void OpenKeyPad(int style, int xPos, int yPos, int width, int height);
        [ComVisible(true), DispId(2)]
        void CloseKeyPad();
        /// <summary>
        /// The bounds come back through four ref parameters, so callers must pass variables that
        /// the call can overwrite.
        /// </summary>
        [ComVisible(true), DispId(3)]
        void GetLastKeyPadDesktopBounds(ref int xPos, ref int yPos, ref int width, ref int height);
        /// <summary>
        /// By their parameter names, this call and SetRelativeSize take millimetre values, unlike
        /// the plain ints of OpenKeyPad.
        /// </summary>
        [ComVisible(true), DispId(4)]
        void OpenKeyPadRelative(int style, int xPosInMM, int yPosInMM, int widthInMM, int heightInMM);
        [ComVisible(true), DispId(5)]
        void SetRelativeSize(int xPosInMM, int yPosInMM, int widthInMM, int heightInMM);
        [ComVisible(true), DispId(101)]
        bool Visible {get; set;}
    }
}
