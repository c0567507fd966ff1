/*
 * Declares the COM dispatch interface for the ad screen. It opens and closes a slideshow from a
 * directory at a given interval in seconds, and shows or hides four text lines with an item image.
 */
namespace Briradex.DynamicRetail
{
    using System;
    using System.Windows.Forms;
    using System.Drawing.Design;
    using System.Runtime.InteropServices;

    /// <summary>
    /// InterfaceIsIDispatch means COM clients reach these members through the DispIds below, so
    /// those numbers must stay stable.
    /// </summary>
    [Guid("ABE236DF-2D88-4000-B131-E8478BCE49FF"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAdScreen
    {
        [DispId(1), ComVisible(true)]
        bool OpenScreen(string slideShowDirectory, int seconds);

        [ComVisible(true), DispId(2)]
        void CloseScreen();

        [ComVisible(true), DispId(3)]
        void ShowLineDisplay(string line1, string line2, string line3, string line4, string itemImagePath);

        [DispId(4), ComVisible(true)]
        void HideLineDisplay();

    }
}
