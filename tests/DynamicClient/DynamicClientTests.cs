using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Briradex.DynamicMobile;
using Briradex.DynamicMobile.ControlInfo;
using Briradex.DynamicMobile.Controls;
using Briradex.DynamicMobile.DynamicClient;
using Settings = Briradex.DynamicMobile.DynamicClient.Settings;
using Xunit;

namespace Tests.DynamicClient
{
    // The client's settings file (Settings.FileName) and 005's execution log are one per process:
    // these tests run one after another and not beside 005's.
    [Collection("DynamicMobile")]
    public class DynamicClientTests : IDisposable
    {
        readonly NavServer server = new NavServer();
        readonly string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public DynamicClientTests() { Settings.FileName = file; }

        public void Dispose()
        {
            server.Dispose();
            File.Delete(file);
        }

        Settings Connected(string user = "MOBIL1")
        {
            return new Settings { ServerIPAddress = "127.0.0.1", ServerPort = server.Port, ServiceName = "DynamicsNAV", CredentialsUserName = user };
        }

        // Texts of the message boxes answered by Run, and the answer it gives.
        readonly List<string> dialogs = new List<string>();
        DialogResult answer = DialogResult.OK;

        // Runs action and pumps messages until the condition holds, while a timer answers every
        // modal dialog (a settings form with Cancel) and keeps its text (or form name).
        void Run(Action action, Func<bool> until)
        {
            var end = DateTime.Now.AddSeconds(30);
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        dialogs.Add(f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f) as string ?? f.Name);
                        f.DialogResult = f is frmSettings ? DialogResult.Cancel : answer;
                    }
                };
                timer.Start();
                action();
                while (!until())
                {
                    Assert.True(DateTime.Now < end, "timed out, dialogs: " + string.Join(" | ", dialogs));
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
            }
        }

        static DynamicUserControl Field(Control root, string id)
        {
            foreach (Control c in root.Controls)
            {
                var found = c is DynamicUserControl d && d.Id == id ? d : Field(c, id);
                if (found != null) return found;
            }
            return null;
        }

        static void Click(Control c) => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });

        static T Get<T>(object form, string field) => (T)form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

        // Types the text into the settings form's box and leaves it, so that its binding takes it over.
        static void Type(object form, string box, string text)
        {
            var c = Get<Control>(form, box);
            c.Text = text;
            foreach (Binding b in c.DataBindings)
                b.WriteValue();
        }

        // With no settings the main window opens the settings; server, port, service and user
        // entered, Connect loads the companies and the chosen company's applications from the
        // server, OK saves (with the settings password); after a restart the settings are kept.
        // QuickConfig fills in the rest from the server for a device that knows only the server,
        // the dialog shows it and OK keeps it.
        [Fact]
        public void SettingsFormConnectsSavesAndQuickConfigures()
        {
            using (var main = new frmMain())
                Run(main.Show, () => true);
            Assert.Equal(new[] { "frmSettings" }, dialogs);
            dialogs.Clear();

            var form = new frmSettings(new Settings());
            Run(() =>
            {
                form.Show();
                Get<TabControl>(form, "tabControl1").SelectedIndex = 1;
                Application.DoEvents();
                Type(form, "txtBoxIPAddress", "127.0.0.1");
                Type(form, "txtBoxPort", server.Port.ToString());
                Type(form, "txtBoxServiceName", "DynamicsNAV");
                Type(form, "txtBoxUserName", "MOBIL1");
                Type(form, "txtBoxSettingsPasswd", "geheim");
                Click(Get<Control>(form, "btnConnect"));
            }, () => true);
            var company = Get<ComboBox>(form, "comboBoxCompany");
            Assert.Equal(new object[] { "CRONUS AG", "Demo GmbH" }, company.Items.Cast<object>());
            company.SelectedIndex = 1;
            Assert.Equal(new object[] { "LAGER" }, Get<ComboBox>(form, "comboBoxApplication").Items.Cast<object>());
            Run(Get<MenuItem>(form, "menuItemOK").PerformClick, () => File.Exists(file));
            form.Dispose();
            Assert.Empty(dialogs);
            var restarted = new Settings();
            Assert.True(restarted.ConnectionSettingsComplete);
            Assert.Equal(server.Port, restarted.ServerPort);
            Assert.Equal("Demo GmbH", restarted.CompanyName);
            Assert.Equal("geheim", restarted.Password);

            File.Delete(file);
            var quick = Connected("");
            quick.DeviceId = "HT-07";
            using (var quickForm = new frmSettings(quick))
            {
                Run(() => { quickForm.Show(); Get<MenuItem>(quickForm, "menuItemQuickConfig").PerformClick(); }, () => true);
                Assert.Equal("HT-07", Get<Control>(quickForm, "txtBoxUserName").Text);
                Assert.Equal(3, Get<TabControl>(quickForm, "tabControl1").TabPages.Count);
                Run(Get<MenuItem>(quickForm, "menuItemOK").PerformClick, () => true);
            }
            Assert.Empty(dialogs);
            Assert.True(quick.ConnectionSettingsComplete);
            Assert.Equal("CRONUS AG", quick.CompanyName);
            Assert.Equal("HT-07", new Settings().CredentialsUserName);
            Assert.Equal("CRONUS AG", new Settings().CompanyName);
        }

        // Incomplete connection settings offer the Connection page alone, selected; Connect brings
        // back the General and Device pages and selects General.
        [Fact]
        public void SettingsPagesFollowConnectionSettings()
        {
            using (var form = new frmSettings(new Settings()))
            {
                var tabs = Get<TabControl>(form, "tabControl1");
                Run(form.Show, () => true);
                Assert.Equal(new[] { "tabPageConnection" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Name));
                Assert.True(Get<TabPage>(form, "tabPageConnection").Visible);
                Type(form, "txtBoxIPAddress", "127.0.0.1");
                Type(form, "txtBoxPort", server.Port.ToString());
                Type(form, "txtBoxServiceName", "DynamicsNAV");
                Type(form, "txtBoxUserName", "MOBIL1");
                Run(() => Click(Get<Control>(form, "btnConnect")), () => true);
                Assert.Equal(new[] { "tabPageGeneral", "tabPageConnection", "tabPageDevice" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Name));
                Assert.True(Get<TabPage>(form, "tabPageGeneral").Visible);
            }
        }

        // Connection errors: a wrong port, a request without user, an unknown company, an unknown configuration.
        [Fact]
        public void ConnectionErrorsAreReported()
        {
            var s = Connected();
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            s.ServerPort = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Run(s.LoadCompaniesFromHost, () => true);
            Assert.Empty(s.CompanyList);
            Assert.StartsWith("Could not connect to server.", s.LastError);

            var e = Assert.Throws<MobileApplicationException>(() => new ServerConnection(Connected("")).GetCompanies());
            Assert.Contains("401", e.Message);
            var n = Assert.Throws<NavException>(() => new ServerConnection(Connected()).GetApplications("Unbekannt"));
            Assert.Equal("Mandant Unbekannt existiert nicht.", n.Message);

            s = Connected();
            Run(() => s.DownloadConfig("LAGER2"), () => true);
            Assert.Contains("404", s.LastError);
            Assert.False(File.Exists(file));
        }

        // End to end: the main window gets the company's application from the server and
        // runs it above the paging bar: a button opens the card (its buttons stay in place), assist
        // edit opens the list as a lookup, paging turns the page, OK takes the line back into the
        // card, a rule gives an error, a delete is confirmed, log-off closes the window.
        [Fact]
        public void MainWindowRunsTheServersApplication()
        {
            var s = Connected();
            s.CompanyName = "CRONUS AG";
            s.DeviceId = "HT-07";
            s.Save();
            using (var main = new frmMain())
            {
                Run(main.Show, () => Field(main, "USER") is DynamicUserControl user && user.Value as string != "");
                var app = main.Controls.OfType<MobileAppPanel>().Single();
                Assert.Equal("Benutzer MOBIL1, Gerät HT-07", Field(app, "USER").Value);

                Run(() => Click(Field(app, "CARD")), () => Field(app, "NO")?.Parent.Visible == true);
                var bar = main.Controls.OfType<NavigationToolBar>().Single();
                Assert.Equal(bar.Top, app.Bottom);
                var save = Field(app, "SAVE").Bounds;
                Run(() => Field(app, "NO").CallAssistEditClick(Field(app, "NO"), EventArgs.Empty), () => Field(app, "ITEMS")?.Parent.Visible == true);
                var grid = (DynamicDataGrid)Field(app, "ITEMS");
                Assert.True(grid.LookupMode);
                Assert.Equal("ART-1001", grid.Position);
                var next = bar.Items.Cast<ToolStripItem>().Single(i => (string)i.Tag == "NAV_NEXT");
                Assert.True(next.Available && next.Enabled);
                Run(() => typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bar, new object[] { new ToolStripItemClickedEventArgs(next) }), () => grid.Position == "ART-1006");
                Assert.Equal(1, grid.PageNo);
                Run(() => Click(grid.Controls.OfType<DynamicButton>().First(b => b.Visible)), () => Field(app, "NO").Parent.Visible);
                Assert.Equal("ART-1006", Field(app, "NO").Value);
                Assert.Equal("Artikel 1006", Field(app, "NAME").Value);
                Assert.Equal(save, Field(app, "SAVE").Bounds);

                ((DynamicTextBox)Field(app, "NAME")).SetValue("", ValueSource.Empty);
                Assert.Empty(dialogs);
                Run(() => Click(Field(app, "SAVE")), () => dialogs.Count == 1);
                Assert.Equal("Beschreibung darf nicht leer sein.", dialogs[0]);
                Assert.Equal("ART-1006", Field(app, "NO").Value);
                ((DynamicTextBox)Field(app, "NAME")).SetValue("Schraube M4", ValueSource.Empty);
                Run(() => Click(Field(app, "SAVE")), () => dialogs.Count == 2);
                Assert.Equal("Artikel ART-1006 gespeichert.", dialogs[1]);

                answer = DialogResult.Yes;
                Run(() => Click(Field(app, "DELETE")), () => dialogs.Count == 4);
                Assert.Equal(new[] { "Artikel ART-1006 löschen?", "Artikel ART-1006 gelöscht." }, dialogs.Skip(2));
                Assert.Equal("", Field(app, "NO").Value);

                Run(() => main.Menu.MenuItems[0].PerformClick(), () => main.IsDisposed);
            }
        }
    }
}
