/*
 * Defines a late-bound COM interface for a printer. The line-adding calls and Cut return nothing,
 * and Print returns the success flag, so the content is built up first and Print comes after.
 * Paper and cover state are read-only properties.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {
#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B071-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPosPrinter {
        [ComVisible(true), DispId(1)]
        bool OpenDevice(string deviceName);
        [ComVisible(true), DispId(2)]
        void AddReceiptLine(string line);
        [ComVisible(true), DispId(3)]
        void AddJournalLine(string line);
        /// <summary>
        /// ComVisible(false) hides AddSlipLine from COM clients even though the interface is
        /// COM-visible, so only .NET callers can reach it.
        /// </summary>
        [ComVisible(false), DispId(4)]
        void AddSlipLine(string line);
        [ComVisible(true), DispId(5)]
        void AddFormattedReceiptLine(string line, bool bold, bool italic, bool underlined, bool doubleSize, int alignment);
        [ComVisible(true), DispId(7)]
        void Cut();
        [ComVisible(true), DispId(8)]
        bool Print(int logoId, int codePage);
        [ComVisible(true), DispId(70)]
        bool ReceiptPaperOk {get;}
        [ComVisible(true), DispId(71)]
        bool CoverOpen {get;}
        [ComVisible(true), DispId(99)]
        bool CloseDevice();
    }
}
