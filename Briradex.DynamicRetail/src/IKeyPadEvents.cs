/*
 * Declares a parameterless delegate, and a late-bound COM event interface that reports keypad
 * bounds as x, y, width and height, plus its closing.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

	public delegate void KeyPadClosed();

    [Guid("ABE236DF-2D88-4000-B112-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IKeyPadEvents {
        [ComVisible(true), DispId(71)]
        void DesktopBoundsChanged(int xPos, int yPos, int width, int height);
        [ComVisible(true), DispId(72)]
        void KeyPadClosed();
    }
}
