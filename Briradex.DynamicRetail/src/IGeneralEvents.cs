/*
 * Declares a message delegate hidden from COM, and a late-bound COM event interface whose one
 * method has the same name and parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

    [ComVisible(false)]
    public delegate void MessageEventHandler(int sessionId, string messageText);

#pragma warning disable 3010
    [ComVisible(true),
     Guid("ABE236DF-2D88-4000-B022-E8478BCE49FF"),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IGeneralEvents {

        [ ComVisible(true), DispId(71)]
        void MessageEventHandler(int sessionId, string messageText);
    }
}
