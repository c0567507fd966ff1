/*
 * Hosts a mobile application panel in a shown WinForms form so tests can drive it the way the
 * client does. The constructor deserializes the XML definition and builds the panel with a device
 * id and a theme. It collects the panel's send-back and navigation events into lists, then shows
 * the host and pumps messages. Update wraps an XML fragment as form data, hands it to UpdateForm
 * and pumps again. Control, Form and SentField read the results, and Answerer clicks buttons on
 * dialogs that open while a call runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Briradex.DynamicMobile;
using Briradex.DynamicMobile.ControlData;
using Briradex.DynamicMobile.ControlInfo;
using Briradex.DynamicMobile.Controls;

namespace Tests.DynamicMobile
{
    // A two-form application definition and form data as the server sends them (XML), hosted in a
    // shown form the way the client hosts MobileAppPanel; records what OnSendBack raises.
    public sealed class MobileApp : IDisposable
    {
        /// <summary>
        /// CARD holds one control of each type plus a submit button and is the form the application
        /// opens; the tests expect the backslash in its help text to show as a line break.
        /// </summary>
        public const string Definition = @"<Application Name='Demo' ApplicationCode='DEMO' OpenForm='CARD'>
  <Forms>
    <Form Id='CARD' HasBackButton='true'>
      <HelpText>Scan the item\then press OK</HelpText>
      <Controls>
        <Control Id='L1' ControlType='Label' Left='5' Top='5' Width='100' Height='20'><Value>Item</Value></Control>
        <Control Id='T1' ControlType='TextBox' Left='5' Top='30' Width='100' Height='20' />
        <Control Id='S1' ControlType='ScanBox' Left='5' Top='55' Width='100' Height='20' />
        <Control Id='P1' ControlType='PasswordBox' Left='5' Top='80' Width='100' Height='20' />
        <Control Id='N1' ControlType='NumericUpDown' Left='5' Top='105' Width='100' Height='20' />
        <Control Id='C1' ControlType='CheckBox' Left='5' Top='130' Width='100' Height='20' />
        <Control Id='D1' ControlType='DatePicker' Left='5' Top='155' Width='100' Height='20' />
        <Control Id='CB' ControlType='ComboBox' Left='5' Top='180' Width='100' Height='20'><SelectionItems><Item>Red</Item><Item>Blue</Item></SelectionItems></Control>
        <Control Id='LB' ControlType='ListBox' Left='120' Top='30' Width='100' Height='60' />
        <Control Id='LL' ControlType='LinkLabel' Left='120' Top='100' Width='100' Height='20' />
        <Control Id='IM' ControlType='Image' Left='120' Top='130' Width='40' Height='40' />
        <Control Id='A1' ControlType='CodeBox' AssistEdit='Lookup' Left='120' Top='200' Width='100' Height='20' />
        <Control Id='OK' ControlType='Submit' Caption='1033=OK;1031=Gut' Left='120' Top='260' Width='100' Height='24' />
      </Controls>
    </Form>
    <Form Id='LIST'>
      <Controls>
        <Control Id='G' ControlType='Table' Left='0' Top='0' Width='240' Height='200'>
          <Table><Columns><Column Id='No' Caption='No.' /><Column Id='Amount' NavFieldType='Decimal' /></Columns></Table>
        </Control>
      </Controls>
    </Form>
  </Forms>
</Application>";

        public readonly MobileAppPanel App;
        public readonly Form Host;
        /// <summary>
        /// Holds every OnSendBack argument in the order raised; SentField reads the last one.
        /// </summary>
        public readonly List<CommunicationEventArgs> Sent = new List<CommunicationEventArgs>();
        public readonly List<PageNavigationEventArgs> Navigation = new List<PageNavigationEventArgs>();

        public MobileApp()
        {
            var info = (MobileApplicationInfo)new XmlSerializer(typeof(MobileApplicationInfo)).Deserialize(new StringReader(Definition));
            App = new MobileAppPanel(info, "DEV1", new Theme(Themes.Blue));
            // Handlers are attached before Show, so events raised while the host is being shown
            // are recorded too.
            App.OnSendBack += (s, e) => Sent.Add(e);
            App.OnEnableNavigation += (s, e) => Navigation.Add(e);
            Host = new Form { ClientSize = new System.Drawing.Size(240, 320) };
            Host.Controls.Add(App);
            Host.Show();
            Pump();
        }

        public static MobileFormDataInfo Data(string xml)
        {
            // The argument supplies the remaining attributes, closes the start tag and adds the
            // children, as in "Id='CARD' SequenceId='2'><Record />"; the namespace declarations
            // let field values carry xsi:type such as xsd:string.
            return Parse("<FormData xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema' " + xml + "</FormData>");
        }

        public static MobileFormDataInfo Parse(string xml)
        {
            return (MobileFormDataInfo)new XmlSerializer(typeof(MobileFormDataInfo)).Deserialize(new StringReader(xml));
        }

        public static string Xml(MobileFormDataInfo data)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(MobileFormDataInfo)).Serialize(writer, data);
            return writer.ToString();
        }

        public void Update(string xml, SendBackReason reason = SendBackReason.None)
        {
            App.UpdateForm(Data(xml), reason);
            // Pumping lets dialogs and focus changes queued by UpdateForm run before the test
            // checks anything.
            Pump();
        }

        // The MobileFormPanel shown now.
        public DynamicPanel Form
        {
            // Single throws unless exactly one form panel is visible.
            get { return App.Controls.OfType<DynamicPanel>().Single(p => p.Visible); }
        }

        public T Control<T>(string id) where T : DynamicUserControl
        {
            // Searches the direct children of every form panel, shown or not; it throws when no
            // control or more than one has the id, and also when the control with that id is not a
            // T.
            return App.Controls.OfType<DynamicPanel>().SelectMany(p => p.Controls.OfType<DynamicUserControl>()).OfType<T>().Single(c => c.Id == id);
        }

        public MobileControlDataInfo SentField(string id)
        {
            // Throws when nothing has been sent; a field the record leaves out comes back null, as
            // the test for CB expects.
            return Sent.Last().Form.Record.GetControl(id);
        }

        public static void Pump(int ms = 50)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            // The loop runs DoEvents at least once, so Pump(0) still handles pending messages one
            // time.
            do { Application.DoEvents(); System.Threading.Thread.Sleep(5); } while (DateTime.Now < end);
        }

        // Answers each dialog shown while it runs by clicking the button with the given text (e.g.
        // "Yes"), noting the texts of the dialog's controls.
        public sealed class Answerer : IDisposable
        {
            /// <summary>
            /// A Windows Forms timer ticks on the UI thread, also inside the message loop of a
            /// modal dialog, so it can click that dialog's button.
            /// </summary>
            readonly Timer timer = new Timer { Interval = 100 };
            public readonly List<string> Answered = new List<string>();

            public Answerer(string button)
            {
                timer.Tick += (s, e) =>
                {
                    // ToList copies the open forms because a click may close one while the loop is
                    // running.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // Removing '&' lets a caption with a mnemonic, such as "&Yes", match
                        // "Yes".
                        var b = form.Controls.OfType<Button>().FirstOrDefault(x => x.Text.Replace("&", "") == button);
                        if (b == null) continue;
                        Answered.Add(string.Join("|", form.Controls.Cast<Control>().Select(c => c.Text)));
                        b.PerformClick();
                    }
                };
                timer.Start();
            }

            public void Dispose()
            {
                timer.Dispose();
            }
        }

        public void Dispose()
        {
            Host.Dispose();
        }
    }
}
