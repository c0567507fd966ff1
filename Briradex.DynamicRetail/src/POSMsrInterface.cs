/*
 * Declares the dispatch interface for the Msr device and a separate events interface whose two
 * methods each start with a session number. Register and Unregister take a session number too, and
 * the two COM-visible delegates repeat the events' parameter lists exactly.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
    #region Implementation

    [ComVisible(true)]
    public delegate void ReadTracks(int Session, String Track1, String Track2, String Track3, String Track4);
    [ComVisible(true)]
    public delegate void ReadData(int Session, String AccountNo, String ExpirationDate, String FirstName, String LastName);

    [Guid("ABE236DF-2D88-4000-B0B1-E8478BCE49FF")]	
	[ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface POSMsrInterface
    {
        [ComVisible(true)]
        [DispId(1)]
        bool OpenDevice(string DeviceName);

        [ComVisible(true)]
        [DispId(2)]
        int Register(int SessionId);
        [ComVisible(true)]
        [DispId(3)]
        void Unregister(Int32 SessionId);

        [ComVisible(true)]
        [DispId(4)]
        bool WriteTracks(string Track1, string Track2, string Track3, string Track4, int TimeOut);

        [ComVisible(true)]
		[DispId(99)]
		bool CloseDevice();
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("ABE236DF-2D88-4000-B0B2-E8478BCE49FF")]
    public interface POSMsrEvents
    {
        /// <summary>
        /// Late-bound callers identify the two events by DispIds 71 and 72, so renumbering them
        /// breaks clients built against the current numbers.
        /// </summary>
        [DispId(71)]
        [ComVisible(true)]
        void ReadTracks(int Session, string Track1, string Track2, string Track3, string Track4);
        
        [ComVisible(true)]
        [DispId(72)]
        void ReadData(int Session, string AccountNo, string ExpirationDate, string FirstName, string LastName);
    }
    #endregion
}
