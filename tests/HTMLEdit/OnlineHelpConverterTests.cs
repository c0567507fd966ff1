/*
 * Checks OnlineHelpConverter.SanitizeHtml, the filter that field values pass through. Allowed
 * markup comes back unchanged, and uppercase or unquoted markup is rewritten. Scripts, event
 * attributes, comments, Office tags and script links are removed.
 */
using Briradex.Controls.HTMLEdit;
using Xunit;

namespace Tests.HTMLEdit
{
    // HTMLEditor (a WPF-typed add-in that Mono cannot load) stores and returns field values
    // through SanitizeHtml; its editing DOM is IE's, checked by reading.
    public class OnlineHelpConverterTests
    {
        [Fact]
        public void CleanMarkupStaysAsItIs()
        {
            const string html = "<div id=\"mainBody\"><p class=\"x\">Text &amp; <a href=\"help://kasse\">Kasse</a><br><img src=\"a.png\"></p></div>";
            Assert.Equal(html, OnlineHelpConverter.SanitizeHtml(html));
            // Null gives an empty string rather than null.
            Assert.Equal("", OnlineHelpConverter.SanitizeHtml(null));
        }

        [Fact]
        public void InternetExplorerMarkupIsWrittenLowerCaseWithQuotedAttributes()
        {
            // HTMLEditor.Value treats "<p>&nbsp;</p>" as empty and looks for div[@id='mainBody'].
            Assert.Equal("<p>&nbsp;</p>", OnlineHelpConverter.SanitizeHtml("<P>&nbsp;</P>"));
            Assert.Equal("<div id=\"mainSection\"><div id=\"mainBody\">a</div></div>",
                OnlineHelpConverter.SanitizeHtml("<DIV id=mainSection><DIV ID=mainBody>a</DIV></DIV>"));
        }

        [Fact]
        public void ActiveContentCommentsAndOfficeTagsAreRemoved()
        {
            var html = "<p onclick=\"steal()\" style=\"color:red\">Hallo<o:p>!</o:p><!-- Kommentar --></p>"
                + "<script>alert(1)</script><style>p{}</style><iframe src=\"x\"></iframe><form><input name=\"a\"></form>"
                + "<a href=\" JavaScript:alert(1)\">a</a><img src=\"b.png\" onerror=\"x()\">";
            var clean = OnlineHelpConverter.SanitizeHtml(html);
            // Office tags and comments lose only their tags, so their text "!" stays. Script,
            // style, iframe and form go along with their contents. The link loses only its href,
            // even with a leading space and mixed case.
            Assert.Equal("<p style=\"color:red\">Hallo!</p><a>a</a><img src=\"b.png\">", clean);
            // Sanitizing is idempotent: a second pass changes nothing.
            Assert.Equal(clean, OnlineHelpConverter.SanitizeHtml(clean));
        }
    }
}
