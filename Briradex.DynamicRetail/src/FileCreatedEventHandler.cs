/*
 * Declares a callback that carries a file name, marked as not visible to COM.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
    [ComVisible(false)]
    public delegate void FileCreatedEventHandler(string fileName);
}
