/*
 * Hosts an HTML editing control as a string-valued control add-in and exposes its content,
 * stylesheet and edit state to the host application. CreateControl builds the editor and starts a
 * one-shot timer. On its first tick the timer raises LoadFinished and wires the key and focus
 * handlers. The Value setter keeps a sanitized copy of the incoming HTML and wraps it in a
 * mainBody div. The getter sanitizes the editor's HTML and unwraps that div again. HasValueChanged
 * compares the two, and that comparison decides whether losing focus raises ValidateContent.
 */
namespace Briradex.Controls.HTMLEdit
{
    using Microsoft.Dynamics.Framework.UI.Extensibility;
    using Microsoft.Dynamics.Framework.UI.Extensibility.WinForms;
    using mshtml;
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Forms;

    [ControlAddInExport("Briradex.Controls.HTMLEditor")]
    public class HTMLEditor : StringControlAddInBase
    {
        private HtmlEditorControl editor;
        private string _OriginalValue;

        [ApplicationVisible]
        public event RoutedEventHandler LoadFinished;
        [ApplicationVisible]
        public event EventHandler InsertHelpLinkClicked;
        [ApplicationVisible]
        public event EventHandler ValidateContent;

        #region Implementation of WinFormsControlAddinBase

        protected override Control CreateControl()
        {
            editor = new HtmlEditorControl();
            // A 10 ms interval defers the rest of the setup until after CreateControl has returned
            // the control to the host; the tick handler disables the timer, so it fires once.
            loadTimer.Interval = 10;
            loadTimer.Tick += loadTimer_Tick;
            loadTimer.Enabled = true;
            editor.ToolbarDock = DockStyle.Top;
            editor.Dock = DockStyle.Fill;
            editor.InsertHelpLinkClick += editor_InsertHelpLinkClick;

            // Redraws the editor whenever its size changes.
            editor.SizeChanged += new EventHandler( editor_SizeChanged );

            editor.HelpEditor = true;

            return editor;
        }

        private void editor_SizeChanged( object sender, EventArgs e )
        {
            editor.Invalidate();
        }

        private void AddStyles(string styleSheetFileName)
        {
            try
            {
                // Without a loaded document nothing is injected, so only the URL stored on the
                // editor takes effect.
                if (editor.Browser.Document != null)
                {
                    // attach stylesheet
                    var dom = (IHTMLDocument2)editor.Browser.Document.DomDocument;

                    // as we are adding then make sure we have space by sending 1 more
                    int iNextStyleSheet = dom.styleSheets.length;
                    IHTMLStyleSheet styleSheet = dom.createStyleSheet("", iNextStyleSheet + 1);

                    using (TextReader textReader = new StreamReader(styleSheetFileName))
                    {
                        // Replaces the new sheet's rules with the whole file text; a missing file
                        // or DOM failure is swallowed by the empty catch, so setting StyleSheetUrl
                        // does not throw from here.
                        styleSheet.cssText = textReader.ReadToEnd();
                    }

                }
            }
            catch (Exception)
            { }

        }

        private void editor_InsertHelpLinkClick(object sender, EventArgs e)
        {
            // Forwards the editor's own sender and arguments rather than this add-in.
            if( InsertHelpLinkClicked != null ) InsertHelpLinkClicked( sender, e );
        }
        #endregion

        [ApplicationVisible]
        public bool InsertHelpLink( string link, string name )
        {
            editor.InsertLink( link, name );
            return true;
        }

        public override bool AllowCaptionControl
        {
            get { return false; }
        }

        void loadTimer_Tick( object sender, EventArgs e )
        {
            loadTimer.Enabled = false;
            if (LoadFinished != null) LoadFinished(this, new RoutedEventArgs());
            // editor.Parent is read here rather than in CreateControl, because the host can only
            // attach the control after CreateControl returns it.
            editor.Parent.KeyDown += new KeyEventHandler(Parent_KeyDown);
            editor.Parent.KeyUp += new KeyEventHandler(Parent_KeyUp);
            editor.Parent.KeyPress += new KeyPressEventHandler(Parent_KeyPress);
            editor.LostFocus += new EventHandler(editor_LostFocus);
        }

        void editor_LostFocus(object sender, EventArgs e)
        {
            // ValidateContent is raised only when the content differs from the last value set;
            // until the setter first runs, _OriginalValue is null, so any non-null Value counts as
            // changed.
            if (HasValueChanged)
                if (ValidateContent != null)
                    ValidateContent(sender, e);
        }

        void Parent_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter is marked handled in KeyPress, KeyUp and KeyDown of the parent alike.
            if (e.KeyChar == (char)Keys.Enter || e.KeyChar == (char)Keys.Return)
                e.Handled = true;
        }


        void Parent_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
                e.Handled = true;
        }

        void Parent_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
                e.Handled = true;
        }

        private Timer loadTimer = new Timer();

        public override bool HasValueChanged
        {
            // Compares the stored sanitized input with the getter's unwrapped, sanitized editor
            // content, so an untouched document should compare equal.
            get{ return _OriginalValue != Value;  }
        }

        [ApplicationVisible]
        public string StyleSheetUrl
        {
            get {
                return editor.StylesheetUrl;
            }
            set {
                editor.StylesheetUrl = value;
                // The URL is used as a file path, and its contents are injected into the live
                // document.
                AddStyles( value );
            }
        }

        [ApplicationVisible]
        public bool Editable 
        {
            get
            {
                return editor.Enabled;
            }
            set
            {
                editor.Enabled = value;
            }
        }

        public override string Value
        {
            get
            {
                if( editor.InnerHtml != null )
                {
                    string sHtml = OnlineHelpConverter.SanitizeHtml( editor.InnerHtml );
                    // An editor holding only one empty paragraph is reported as an empty string.
                    if( sHtml == "<p>&nbsp;</p>" )
                        return "";
                    else
                    {
                        HtmlAgilityPack.HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
                        doc.LoadHtml( sHtml );
                        // Finds the wrapper div the setter wrote; if editing removed it, the whole
                        // sanitized HTML is returned instead.
                        HtmlAgilityPack.HtmlNode oBody = doc.DocumentNode.SelectSingleNode( "//div[@id='mainBody']" );
                        if( oBody != null )
                            return oBody.InnerHtml;
                        else
                            return sHtml;
                    }
                }
                else
                    return "";
            }
            set
            {
                _OriginalValue = OnlineHelpConverter.SanitizeHtml( value );
                // For example, setting "<b>x</b>" stores the sanitized form and shows it inside
                // mainSection/mainBody, which the getter strips back off.
                editor.InnerHtml = string.Format( @"<div id=""mainSection""><div id=""mainBody"">{0}</div></div>", _OriginalValue );
            }
        }
    }
}
