using System.Linq;
using System.Windows.Forms;
using Briradex.DynamicMobile;
using Briradex.DynamicMobile.ControlData;
using Briradex.DynamicMobile.Controls;
using Xunit;

namespace Tests.DynamicMobile
{
    [Collection("DynamicMobile")]
    public class MobileAppPanelTests
    {
        const string CardData = @"Id='CARD' ApplicationCode='DEMO' Position='ITEM1' SequenceId='1'>
  <Record Position='ITEM1'><Fields>
    <Field Id='T1'><Value xsi:type='xsd:string'>abc</Value></Field>
    <Field Id='N1'><Value xsi:type='NumericUpDownData' Value='2.5' DecimalPlaces='1' Minimum='0' Maximum='10' /></Field>
    <Field Id='C1'><Value xsi:type='xsd:boolean'>true</Value></Field>
    <Field Id='D1'><Value xsi:type='xsd:dateTime'>2024-03-01T00:00:00</Value></Field>
    <Field Id='IM'><Value xsi:type='xsd:base64Binary'>iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==</Value></Field>
    <Field Id='LL'><Value xsi:type='xsd:string'>Details</Value></Field>
    <Field Id='CB'><Value xsi:type='xsd:string'>Blue</Value></Field>
    <Field Id='LB'><Value xsi:type='xsd:string'>Two</Value><SelectionItems><Item>One</Item><Item>Two</Item></SelectionItems></Field>
  </Fields></Record>";

        // The definition builds every control type, UpdateForm fills them, an edited field and
        // a submit raise OnSendBack with the changed values only, in XML the server reads; a
        // quantity typed after a second, unchanged answer is sent as typed.
        [Fact]
        public void BuildsFillsAndSubmitsForm()
        {
            using (var app = new MobileApp())
            {
                app.Update(CardData);
                Assert.Equal("Item", app.Control<DynamicLabel>("L1").Text);
                Assert.Equal("abc", app.Control<DynamicTextBox>("T1").Text);
                Assert.IsType<DynamicCodeBox>(app.Control<DynamicTextBox>("S1"));
                Assert.Equal('*', app.Control<DynamicPasswordBox>("P1").PasswordChar);
                Assert.Equal(2.5m, app.Control<DynamicNumericUpDown>("N1").Value.Value);
                Assert.True(app.Control<DynamicCheckBox>("C1").Checked);
                Assert.Equal(new System.DateTime(2024, 3, 1), app.Control<DynamicDatePicker>("D1").Value);
                Assert.Equal("Blue", app.Control<DynamicComboBox>("CB").SelectedValue);
                Assert.Equal("Two", app.Control<DynamicListBox>("LB").SelectedValue);
                Assert.Equal("Details", app.Control<DynamicLinkLabel>("LL").Text);
                Assert.Equal(70, app.Control<DynamicPictureBox>("IM").Image.Length);

                app.Update(CardData);
                app.Control<DynamicTextBox>("T1").Text = "xyz";
                app.Control<DynamicNumericUpDown>("N1").TextBox.Text = "7";
                var ok = app.Control<DynamicButton>("OK");
                app.Form.ActiveControl = ok;
                app.App.ProcessNavigationEvent(ok, new Briradex.DynamicMobile.NavigateEventArgs(Keys.Return, 1));

                var sent = app.Sent.Single();
                Assert.Equal("DEV1", sent.DeviceId);
                Assert.Equal(SendBackReason.Submit, sent.Reason);
                Assert.Equal("OK", sent.Form.SentByControl);
                Assert.Equal("xyz", app.SentField("T1").Value);
                Assert.Equal(7m, app.SentField("N1").Value);
                Assert.Null(app.SentField("CB"));
                string xml = MobileApp.Xml(sent.Form);
                Assert.Contains("SentByCommand=\"Submit\"", xml);
                Assert.Equal("xyz", MobileApp.Parse(xml).Record.GetControl("T1").Value);
            }
        }

        // An answer without a record keeps the form's values from the previous answer; an edit
        // is then sent as usual.
        [Fact]
        public void AnswerWithoutRecordKeepsValues()
        {
            using (var app = new MobileApp())
            {
                app.Update(CardData);
                var again = MobileApp.Data("Id='CARD' SequenceId='2'><Record />");
                again.Record = null;
                app.App.UpdateForm(again, SendBackReason.None);
                Assert.Equal("abc", app.Control<DynamicTextBox>("T1").Text);
                app.Control<DynamicTextBox>("T1").Text = "xyz";
                var ok = app.Control<DynamicButton>("OK");
                app.Form.ActiveControl = ok;
                app.App.ProcessNavigationEvent(ok, new Briradex.DynamicMobile.NavigateEventArgs(Keys.Return, 2));
                Assert.Equal("xyz", app.SentField("T1").Value);
            }
        }

        // Undoing a quantity taken from a lookup whose range leaves out zero gives the range's
        // nearest value.
        [Fact]
        public void UndoAfterLookupStaysInRange()
        {
            using (var quantity = new DynamicNumericUpDown())
            {
                quantity.SetValue(new NumericUpDownData(7m, 0, 5, 10), Briradex.DynamicMobile.ControlInfo.ValueSource.LookupReturnValue);
                Assert.True(quantity.UndoChange());
                Assert.Equal(5m, quantity.Value.Value);
            }
        }
    
        // A confirmation the server asks for is answered with ConfirmOk or ConfirmCancel.
        [Theory]
        [InlineData("Yes", SendBackReason.ConfirmOk)]
        [InlineData("No", SendBackReason.ConfirmCancel)]
        public void SendsConfirmAnswer(string answer, SendBackReason reason)
        {
            using (var app = new MobileApp())
            using (new MobileApp.Answerer(answer))
            {
                app.Update("Id='CARD' SequenceId='4'><ConfirmText>Post the item?</ConfirmText><Record />");
                Assert.Equal(reason, app.Sent.Single().Reason);
                Assert.Equal(4, app.Sent.Single().Form.SequenceId);
            }
        }

        // Message and error texts are shown before the form; the help menu item shows the form's
        // help text; Back and Log off send their reason, Log off after a confirmation, and close.
        [Theory]
        [InlineData("Back", SendBackReason.Back)]
        [InlineData("Log off", SendBackReason.LogOff)]
        public void ShowsDialogsAndMenu(string item, SendBackReason reason)
        {
            using (var app = new MobileApp())
            using (var ok = new MobileApp.Answerer("OK"))
            {
                app.Update("Id='CARD' SequenceId='2'><MessageText>Saved</MessageText><ErrorText>Stock low</ErrorText><Record />");
                Assert.Equal(2, ok.Answered.Count);
                app.Host.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Help").PerformClick();
                Assert.Contains("Scan the item" + System.Environment.NewLine + "then press OK|OK", ok.Answered);
                using (new MobileApp.Answerer("Yes"))
                    app.Host.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == item).PerformClick();
                MobileApp.Pump();
                Assert.Equal(reason, app.Sent.Single().Reason);
                Assert.Equal(reason == SendBackReason.LogOff, app.Host.IsDisposed);
            }
        }

        // A click on the arrow of a field with a lookup asks the server for the lookup.
        [Fact]
        public void AssistEditArrowSendsLookupRequest()
        {
            using (var app = new MobileApp())
            {
                app.Update(CardData);
                var box = app.Control<DynamicTextBox>("A1");
                typeof(Control).GetMethod("OnMouseUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(box.Controls[0], new object[] { new MouseEventArgs(MouseButtons.Left, 1, box.Width - 10, 5, 0) });
                Assert.Equal(SendBackReason.AssistEdit, app.Sent.Single().Reason);
                Assert.Equal("A1", app.Sent.Single().Form.SentByControl);
            }
        }

        // A field with a lookup selects its whole text when focused; read-only, it is skipped by
        // tabbing.
        [Fact]
        public void AssistEditBoxSelectsTextAndReadOnlyIsSkipped()
        {
            using (var app = new MobileApp())
            {
                app.Update(CardData);
                var box = app.Control<DynamicTextBox>("A1");
                box.Text = "ART-1";
                box.Focus();
                Assert.Equal("ART-1", box.Text);
                Assert.Equal("ART-1", ((ComboBox)box.Controls[0]).SelectedText);
            }
            var info = new Briradex.DynamicMobile.ControlInfo.MobileControlInfo { AssistEdit = Briradex.DynamicMobile.ControlInfo.AssistEdit.Lookup, ReadOnly = true };
            using (var readOnly = new DynamicTextBox(info))
            {
                Assert.True(readOnly.ReadOnly);
                Assert.False(readOnly.TabStop);
            }
        }

        // One Return typed in a text box (key down, carriage return, key up) moves on once.
        [Fact]
        public void ReturnNavigatesOnce()
        {
            using (var box = new DynamicTextBox())
            {
                int moves = 0;
                box.Navigate += (s, e) => moves++;
                void Key(string method, object args) => typeof(Control).GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(box.Controls[0], new[] { args });
                Key("OnKeyDown", new KeyEventArgs(Keys.Return));
                Key("OnKeyPress", new KeyPressEventArgs('\r'));
                Key("OnKeyUp", new KeyEventArgs(Keys.Return));
                Assert.Equal(1, moves);
            }
        }

        // Arrow keys move to the nearest field in their direction, also from a field the answer
        // filled; Enter in an edited text box sends it for validation, in an unedited one moves on;
        // a scan box left holds its code upper-cased.
        [Fact]
        public void NavigatesAndValidatesOnEnter()
        {
            using (var app = new MobileApp())
            {
                app.Update(CardData);
                var text = app.Control<DynamicTextBox>("T1");
                app.Form.ActiveControl = text;
                app.App.ProcessNavigationEvent(text, new Briradex.DynamicMobile.NavigateEventArgs(Keys.Down, text.DataSequenceId));
                var scan = app.Control<DynamicTextBox>("S1");
                Assert.Same(scan, app.Form.ActiveControl);
                MobileApp.Pump();
                scan.Text = "ab1 ";
                app.App.ProcessNavigationEvent(text, new Briradex.DynamicMobile.NavigateEventArgs(Keys.Right, 1));
                Assert.Same(app.Control<DynamicListBox>("LB"), app.Form.ActiveControl);
                MobileApp.Pump();
                Assert.Equal("AB1", scan.Text);

                app.Form.ActiveControl = text;
                app.App.ProcessNavigationEvent(text, new Briradex.DynamicMobile.NavigateEventArgs(Keys.Return, 1));
                Assert.Empty(app.Sent);
                app.Form.ActiveControl = text;
                MobileApp.Pump();
                text.Text = "4711";
                app.App.ProcessNavigationEvent(text, new Briradex.DynamicMobile.NavigateEventArgs(Keys.Return, 1));
                Assert.Equal(SendBackReason.Validate, app.Sent.Single().Reason);
                Assert.Equal("T1", app.Sent.Single().Form.SentByControl);
                Assert.Equal("4711", app.SentField("T1").Value);
            }
        }
    }
}
