/*
 * Defines a late-bound COM interface with three logging calls. All three share one signature of
 * category, event id and text, and differ only in the severity their names give.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

    [Guid("ABE236DF-2D88-4000-B031-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEventLog {
        [ComVisible(true), DispId(1)]
        void WriteEventLogInfo(int category, int eventId, string text);
        [ComVisible(true), DispId(2)]
        void WriteEventLogWarning(int category, int eventId, string text);
        [ComVisible(true), DispId(3)]
        void WriteEventLogError(int category, int eventId, string text);
    }
}
