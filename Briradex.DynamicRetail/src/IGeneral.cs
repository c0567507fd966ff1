/*
 * Defines a late-bound COM interface with a colour lookup and with registration and notification
 * calls keyed by session id. LookupColor takes customColors by ref, so a changed value goes back
 * to the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

    [Guid("ABE236DF-2D88-4000-B021-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IGeneral {
        [ComVisible(true), DispId(1)]
        int LookupColor(int currentColor, ref string customColors);
        [ComVisible(true), DispId(5)]
        int RegisterEvent(int sessionId);
        [ComVisible(true), DispId(6)]
        void UnregisterEvent(int sessionId);
        [ComVisible(true), DispId(7)]
        void Notify(int sessionId, string messageText);
    }
}
