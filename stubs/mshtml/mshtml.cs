// Stand-in for the mshtml interop assembly: the Internet Explorer DOM interfaces that the HTML
// editor calls, with the called members only. Each carries IE's interface ID and is called through
// IDispatch with IE's DispIds, so IE's document (a COM object) casts to it as to the interop
// assembly's. Mono's WebBrowser has no such DOM, so there a cast to them fails.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid( "332C4425-26CB-11D0-B483-00C04FD90119" ), InterfaceType( ComInterfaceType.InterfaceIsIDispatch )]
    public interface IHTMLDocument2
    {
        [DispId( 1069 )]
        IHTMLStyleSheetsCollection styleSheets { get; }

        [DispId( 1017 )]
        IHTMLSelectionObject selection { get; }

        [DispId( 1071 )]
        IHTMLStyleSheet createStyleSheet(string bstrHref, int lIndex);
    }

    [ComImport, Guid( "3050F37E-98B5-11CF-BB82-00AA00BDCE0B" ), InterfaceType( ComInterfaceType.InterfaceIsIDispatch )]
    public interface IHTMLStyleSheetsCollection
    {
        [DispId( 1001 )]
        int length { get; }
    }

    [ComImport, Guid( "3050F2E3-98B5-11CF-BB82-00AA00BDCE0B" ), InterfaceType( ComInterfaceType.InterfaceIsIDispatch )]
    public interface IHTMLStyleSheet
    {
        [DispId( 1014 )]
        string cssText { get; set; }
    }

    [ComImport, Guid( "3050F25A-98B5-11CF-BB82-00AA00BDCE0B" ), InterfaceType( ComInterfaceType.InterfaceIsIDispatch )]
    public interface IHTMLSelectionObject
    {
        [DispId( 1001 )]
        object createRange();
    }

    [ComImport, Guid( "3050F220-98B5-11CF-BB82-00AA00BDCE0B" ), InterfaceType( ComInterfaceType.InterfaceIsIDispatch )]
    public interface IHTMLTxtRange
    {
        [DispId( 1026 )]
        void pasteHTML(string html);
    }
}
