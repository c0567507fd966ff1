/*
 * Declares a status delegate and the late-bound COM event interface for enrolment, authentication
 * and status notifications. StatusEvent on the interface matches the delegate's name and
 * parameters, while Enrolled alone carries no session id.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

    public delegate void StatusEvent(int sessionId, int status, string statusText);

#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B122-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPOSFingerPrintDPEvents {
        [ComVisible(true), DispId(71)]
        void Enrolled(string userID, string finger);
        [ComVisible(true), DispId(72)]
        void Authenticated(int sessionId, string userID);
        [ComVisible(true), DispId(73)]
        void StatusEvent(int sessionId, int status, string statusText);
    }
}
