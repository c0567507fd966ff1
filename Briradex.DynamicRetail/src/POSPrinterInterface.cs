/*
 * Declares the printer dispatch interface. Lines are passed one at a time through the Add calls,
 * while Print receives no text of its own, only a logo number and a code page. ReceiptPaperOK and
 * CoverOpen are read-only status properties.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
	#region Implementation

    [Guid("ABE236DF-2D88-4000-B071-E8478BCE49FF")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface POSPrinterInterface
	{
		[ComVisible(true)]
		[DispId(1)]
		bool OpenDevice(string DeviceName);

        [ComVisible(true)]
        [DispId(2)]
        void AddReceiptLine(string Line);
        [ComVisible(true)]
        [DispId(3)]
        void AddJournalLine(string Line);
        /// <summary>
        /// ComVisible(false) hides AddSlipLine from COM, so late-bound clients cannot reach it even
        /// though it has DispId 4; .NET callers still can.
        /// </summary>
        [ComVisible(false)]
        [DispId(4)]
        void AddSlipLine(string Line);

        [ComVisible(true)]
        [DispId(5)]
        void AddFormattedReceiptLine(String Line, bool Bold, bool Italic, bool Underlined, bool DoubleSize, int Alignment);

        [DispId(7)]
        [ComVisible(true)]
        void Cut();
        
        [ComVisible(true)]
        [DispId(8)]
        bool Print(int LogoID, int Codepage);

		[ComVisible(true)]
        [DispId(70)]
        bool ReceiptPaperOK { get; }
		
		[ComVisible(true)]
        [DispId(71)]
        bool CoverOpen { get; }

		[ComVisible(true)]
		[DispId(99)]
		bool CloseDevice();
	}
	#endregion
}
