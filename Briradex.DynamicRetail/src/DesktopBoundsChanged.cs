/*
 * Declares a callback that carries a position and a size as four integers.
 */
namespace Briradex.DynamicRetail
{
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public delegate void DesktopBoundsChanged(int xPos, int yPos, int width, int height);
}
