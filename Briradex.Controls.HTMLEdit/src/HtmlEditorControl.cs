namespace Briradex.Controls.HTMLEdit
{
    using mshtml;
    using System;
    using System.Net;
    using System.Windows.Forms;

    /// <summary>
    /// HTML editor: a toolbar over a WebBrowser whose page body is editable. The markup set through
    /// InnerHtml is kept until the page has loaded, so it can be set and read before the browser
    /// is ready.
    /// </summary>
    public class HtmlEditorControl : UserControl
    {
        private readonly ToolStrip toolbar = new ToolStrip();
        private readonly WebBrowser browser = new WebBrowser();
        private readonly ToolStripButton helpLinkButton = new ToolStripButton( "Hilfelink" );
        private string innerHtml = "";
        private string stylesheetUrl;
        private bool loading;

        /// <summary>
        /// Raised by the help link button; the host answers with InsertLink.
        /// </summary>
        public event EventHandler InsertHelpLinkClick;

        public HtmlEditorControl()
        {
            browser.Dock = DockStyle.Fill;
            browser.AllowWebBrowserDrop = false;
            browser.IsWebBrowserContextMenuEnabled = false;
            browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler( browser_DocumentCompleted );
            AddCommand( "F", "Fett", "Bold" );
            AddCommand( "K", "Kursiv", "Italic" );
            AddCommand( "U", "Unterstrichen", "Underline" );
            AddCommand( "1.", "Nummerierung", "InsertOrderedList" );
            AddCommand( "•", "Aufzählung", "InsertUnorderedList" );
            AddCommand( "Link", "Link einfügen", "CreateLink" );
            AddCommand( "Link x", "Link entfernen", "Unlink" );
            helpLinkButton.ToolTipText = "Hilfelink einfügen";
            helpLinkButton.Available = false;
            helpLinkButton.Click += new EventHandler( helpLinkButton_Click );
            toolbar.Items.Add( helpLinkButton );
            toolbar.Dock = DockStyle.Top;
            Controls.Add( browser );
            Controls.Add( toolbar );
            Render();
        }

        private void browser_DocumentCompleted( object sender, WebBrowserDocumentCompletedEventArgs e )
        {
            loading = false;
        }

        private void helpLinkButton_Click( object sender, EventArgs e )
        {
            if( InsertHelpLinkClick != null ) InsertHelpLinkClick( this, EventArgs.Empty );
        }

        private void AddCommand( string text, string toolTip, string command )
        {
            ToolStripButton button = new ToolStripButton( text );
            button.ToolTipText = toolTip;
            button.Tag = command;
            button.Click += new EventHandler( commandButton_Click );
            toolbar.Items.Add( button );
        }

        private void commandButton_Click( object sender, EventArgs e )
        {
            string command = (string)((ToolStripButton)sender).Tag;
            // CreateLink asks IE for the address with its own dialog.
            if( browser.Document != null ) browser.Document.ExecCommand( command, command == "CreateLink", null );
        }

        public DockStyle ToolbarDock
        {
            get { return toolbar.Dock; }
            set { toolbar.Dock = value; }
        }

        /// <summary>
        /// A help editor shows the button that asks the host for a help link.
        /// </summary>
        public bool HelpEditor
        {
            get { return helpLinkButton.Available; }
            set { helpLinkButton.Available = value; }
        }

        public WebBrowser Browser
        {
            get { return browser; }
        }

        /// <summary>
        /// Style sheet linked into the page.
        /// </summary>
        public string StylesheetUrl
        {
            get { return stylesheetUrl; }
            set
            {
                stylesheetUrl = value;
                innerHtml = InnerHtml;
                Render();
            }
        }

        /// <summary>
        /// Markup of the page body.
        /// </summary>
        public string InnerHtml
        {
            get
            {
                if( loading || browser.Document == null || browser.Document.Body == null ) return innerHtml;
                return browser.Document.Body.InnerHtml;
            }
            set
            {
                innerHtml = value;
                Render();
            }
        }

        /// <summary>
        /// Puts a link at the caret; without IE's editing DOM there is no caret and nothing is
        /// inserted.
        /// </summary>
        public void InsertLink(string link, string name)
        {
            IHTMLDocument2 dom = browser.Document != null ? browser.Document.DomDocument as IHTMLDocument2 : null;
            IHTMLTxtRange range = dom != null ? dom.selection.createRange() as IHTMLTxtRange : null;
            if( range != null ) range.pasteHTML( string.Format( "<a href=\"{0}\">{1}</a>", WebUtility.HtmlEncode( link ), WebUtility.HtmlEncode( name ) ) );
        }

        private void Render()
        {
            string link = string.IsNullOrEmpty( stylesheetUrl ) ? ""
                : string.Format( "<link rel=\"stylesheet\" type=\"text/css\" href=\"{0}\">", WebUtility.HtmlEncode( stylesheetUrl ) );
            loading = true;
            browser.DocumentText = string.Format( "<html><head>{0}</head><body contentEditable=\"true\">{1}</body></html>", link, innerHtml );
        }
    }
}
