/*
 * Declares a COM dispatch contract with sixteen methods at DispIds 1 to 16 and five properties at
 * DispIds 101 to 105, all read-only except ProcessPriority, which also has a setter.
 */
namespace Briradex.DynamicRetail
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// IDispatch-only means clients bind through the Guid and DispId numbers, so renumbering a
    /// member or changing the Guid breaks callers built against the old values.
    /// </summary>
    [ComVisible(true), Guid("ABE236DF-2D88-3079-C001-E8478BCE49FF"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface BankomatInterface
    {
        [DispId(1)]
        void StartCommunication(int comport, int baudrate, string logfile);
        [DispId(2)]
        bool StartTransaction();
        [DispId(3)]
        void EndTransaction();
        [DispId(4)]
        void SendRequest(string strData);
        [DispId(5)]
        string ReceiveAnswer(bool Remove);
        [DispId(6)]
        void TerminateCommunication();
        [DispId(7)]
        string ReceiveJournal(bool Remove);
        [DispId(8)]
        void BalloonOpen(string Title);
        [DispId(9)]
        void BalloonClose();
        [DispId(10)]
        void BalloonUpdate(string Text);
        [DispId(11)]
        void About();
        /// <summary>
        /// The ref strings go both in and out, so an implementation can overwrite the caller's
        /// values besides returning the bool.
        /// </summary>
        [DispId(12)]
        bool ManualCardData(ref string No, ref string CVC, ref string Expires);
        [DispId(13)]
        bool ManualValidation(ref string No, ref string CVC, ref string Expires, ref string Validation);
        [DispId(14)]
        void MESSAGE(string Text);
        [DispId(15)]
        bool CONFIRM(string Text, bool InitYes);
        [DispId(16)]
        void ERROR(string Text);
        [DispId(101)]
        bool LineOpen { get; }
        [DispId(102)]
        int ReceiveQueueSize { get; }
        [DispId(103)]
        int SendQueueSize { get; }
        [DispId(104)]
        int JournalQueueSize { get; }
        [DispId(105)]
        int ProcessPriority { get; set; }
    }
}
