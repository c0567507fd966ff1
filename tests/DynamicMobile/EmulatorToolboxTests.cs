/*
 * Runs the application from MobileApp.Definition in the phone emulator. Form data with
 * Navigation='Previous' must show three menu items, enable only NAV_PREV, let the nav pad move
 * from T1 to S1 and send FirstPage for NAV_FIRST. Then checks that the designer toolbox toggles
 * its control type, and that a table's design control shows a sample row and writes its position
 * back. Last, runs both controls through the HostRun script host.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using Briradex.DynamicMobile;
using Briradex.DynamicMobile.ControlInfo;
using Briradex.DynamicMobile.Controls;
using Briradex.DynamicMobile.Designer;
using Xunit;

namespace Tests.DynamicMobile
{
    [Collection("DynamicMobile")]
    public class EmulatorToolboxTests
    {
        static Control Find(Control parent, string name)
        {
            // Searches all descendants; Single fails unless exactly one control has that name.
            return parent.Controls.Find(name, true).Single();
        }

        // The phone emulator runs an application: its menu follows the form, the nav pad moves
        // between fields and the paging toolbar sends the page wanted.
        [Fact]
        public void EmulatorRunsApplication()
        {
            var info = (MobileApplicationInfo)new XmlSerializer(typeof(MobileApplicationInfo)).Deserialize(new StringReader(MobileApp.Definition));
            using (var host = new Form { ClientSize = new System.Drawing.Size(340, 534) })
            {
                var emulator = new MobileFormEmulatorPanel();
                host.Controls.Add(emulator);
                var app = new MobileAppPanel(info, "DEV1", new Theme(Themes.Green));
                var sent = new System.Collections.Generic.List<CommunicationEventArgs>();
                // Every send-back is recorded so the paging request can be checked afterwards.
                app.OnSendBack += (s, e) => sent.Add(e);
                emulator.LoadApp(app);
                host.Show();
                // Navigation='Previous' allows going back only, which is why NAV_PREV is enabled
                // and NAV_NEXT is not.
                emulator.UpdateForm(MobileApp.Data("Id='CARD' SequenceId='1' Navigation='Previous'><Record />"), SendBackReason.None);
                MobileApp.Pump();

                var menu = (ToolStrip)Find(emulator, "toolStrip1");
                // Only Available items count, and they must be LogOff, Back and Help in this
                // order.
                Assert.Equal(new[] { "LogOff", "Back", "Help" }, menu.Items.Cast<ToolStripItem>().Where(i => i.Available).Select(i => i.Text));
                var paging = emulator.Controls.Find("flowLayoutPanel1", true).Single().Controls.OfType<NavigationToolBar>().Single();
                Assert.True(paging.Items.Cast<ToolStripItem>().Single(i => (string)i.Tag == "NAV_PREV").Enabled);
                Assert.False(paging.Items.Cast<ToolStripItem>().Single(i => (string)i.Tag == "NAV_NEXT").Enabled);

                var form = (DynamicPanel)app.Controls[0];
                // T1 is made the active field, so the nav pad's down button has a known starting
                // point; it must move to S1.
                form.ActiveControl = form.Controls.OfType<DynamicTextBox>().Single(c => c.Id == "T1");
                // OnClick is protected and is invoked through reflection to press the emulator's
                // ButtonDown.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Find(emulator, "ButtonDown"), new object[] { EventArgs.Empty });
                Assert.Equal("S1", form.ActiveControl.Id);

                var first = paging.Items.Cast<ToolStripItem>().Single(i => (string)i.Tag == "NAV_FIRST");
                // OnItemClicked is protected; invoking it raises ItemClicked as a real click on
                // NAV_FIRST would, and exactly one FirstPage send-back must follow.
                typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(paging, new object[] { new ToolStripItemClickedEventArgs(first) });
                Assert.Equal(SendBackReason.FirstPage, sent.Single().Reason);
            }
        }

        // The designer's toolbox: choosing a control type raises its event, choosing it again
        // clears it; the design control of a table holds a sample row.
        [Fact]
        public void ToolboxAndDesignControl()
        {
            using (var toolbox = new MobileFormToolbox())
            {
                int raised = 0;
                toolbox.OnControlTypeChanged += (s, e) => raised++;
                ((RadioButton)Find(toolbox, "ButtonCheckBox")).PerformClick();
                // The first click selects CheckBox; clicking the same button again resets the type
                // to None, and each change raises the event, hence two.
                Assert.Equal(ControlType.CheckBox, toolbox.ControlType);
                ((RadioButton)Find(toolbox, "ButtonCheckBox")).PerformClick();
                Assert.Equal(ControlType.None, toolbox.ControlType);
                Assert.Equal(2, raised);
            }
            // A table with a single column No whose value is "10000" is the sample the design
            // control must show in its first row.
            var table = new MobileControlInfo("G") { ControlType = ControlType.Table, Value = new MobileTableInfo() };
            ((MobileTableInfo)table.Value).Columns.Add(new MobileColumnInfo { Id = "No", Value = "10000" });
            using (var design = new XmlDesignControl(table))
            {
                design.Location = new System.Drawing.Point(4, 8);
                Assert.Equal("10000", design.Table.Rows[0]["No"]);
                // Moving the design control to (4, 8) must write Top 8 back into the control's
                // info.
                Assert.Equal(8, table.Top);
            }
        }

        // The emulator and the toolbox as the host shows them.
        [Fact]
        public void HostShowsEmulatorAndToolbox()
        {
            // The script creates and shows the emulator and the toolbox, sets the toolbox's
            // ControlType by the name Label and reads it back.
            string output = HostRun.Script(
                "create emu Briradex.DynamicMobile.MobileFormEmulatorPanel\nshow emu 0.5\n"
                + "create box Briradex.DynamicMobile.Designer.MobileFormToolbox\nshow box 0.5\nbox.ControlType = Label\nbox.ControlType\n");
            Assert.DoesNotContain("! ", output);
            // The output must report a Paint of the emulator, and a type-change event raised by
            // the assignment.
            Assert.Contains("event emu.Paint(", output);
            Assert.Contains("event box.OnControlTypeChanged(", output);
            Assert.Contains("= Label", output);
        }
    }
}
