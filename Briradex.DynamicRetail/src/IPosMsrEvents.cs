/*
 * Declares two COM-visible delegates and a late-bound event interface with matching methods. One
 * event delivers four raw track strings. The other delivers parsed fields: account number,
 * expiration date, first name and last name, each as a string.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {
	
	[ComVisible(true)]
    public delegate void ReadTracksEventHandler(int sessionId, string track1, string track2, string track3, string track4);

    [ComVisible(true)]
    public delegate void ReadDataEventHandler(int sessionId, string accountNo, string expirationDate, string firstName, string lastName);

#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B0B2-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPosMsrEvents {
        [ComVisible(true), DispId(71)]
        void ReadTracksEventHandler(int sessionId, string track1, string track2, string track3, string track4);
        [ComVisible(true), DispId(72)]
        void ReadDataEventHandler(int sessionId, string accountNo, string expirationDate, string firstName, string lastName);
    }
}
