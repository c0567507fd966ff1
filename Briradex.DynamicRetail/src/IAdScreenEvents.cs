namespace Briradex.DynamicRetail
{
    using System;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    [Guid("ABE236DF-2D88-4000-B132-E8478BCE49FF"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAdScreenEvents
    {
        /// <summary>
        /// Raised to COM sinks when the ad screen's window closes.
        /// </summary>
        [DispId(0x47), ComVisible(true)]
        void AdScreenClosed();
    }
}
