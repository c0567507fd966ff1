/*
 * Defines the late-bound COM event interface that delivers scanned data as a string, tagged with a
 * session id.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B0A2-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPosScannerEvents {
        [ComVisible(true), DispId(71)]
        void DataReceivedEventHandler(int sessionId, string scanData);
    }
}
