// Stand-in for the mshtml interop assembly: the Internet Explorer DOM interfaces that the HTML
// editor calls, with the called members only. Only IE's document implements them; Mono's
// WebBrowser has no such DOM, so there a cast to them fails.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        IHTMLStyleSheetsCollection styleSheets { get; }

        IHTMLSelectionObject selection { get; }

        IHTMLStyleSheet createStyleSheet(string bstrHref, int lIndex);
    }

    public interface IHTMLStyleSheetsCollection
    {
        int length { get; }
    }

    public interface IHTMLStyleSheet
    {
        string cssText { get; set; }
    }

    public interface IHTMLSelectionObject
    {
        object createRange();
    }

    public interface IHTMLTxtRange
    {
        void pasteHTML(string html);
    }
}
