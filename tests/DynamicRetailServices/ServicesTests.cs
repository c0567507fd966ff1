using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Briradex.DynamicRetail;
using Xunit;

namespace Tests.DynamicRetailServices
{
    // The keypad's and the dialogs' message loops run on several threads; under Mono they hang when
    // another test's modal box runs beside them.
    [CollectionDefinition("Windows", DisableParallelization = true)]
    public class WindowsCollection { }

    [Collection("Windows")]
    public class FileSystemTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public FileSystemTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        [Fact] // the archive replaces the file; moved elsewhere it is extracted there again.
        public void CompressThenDecompressGivesTheSameBytes()
        {
            string file = Path.Combine(dir, "daten.txt");
            byte[] data = System.Text.Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("Artikel 4711;1;9,99\n", 40)));
            File.WriteAllBytes(file, data);
            var fs = new FileSystem();
            Assert.True(fs.CompressFile(ref file, "geheim", out int size, out int compressed, out double crc));
            Assert.Equal(Path.Combine(dir, "daten.txt"), file);
            Assert.Equal(data.Length, size);
            Assert.True(compressed < size);
            var expected = new ICSharpCode.SharpZipLib.Checksum.Crc32();
            expected.Update(data);
            Assert.Equal(expected.Value, crc);

            string archive = Path.Combine(dir, "ablage", "daten.arc");
            Directory.CreateDirectory(Path.GetDirectoryName(archive));
            File.Move(file, archive);
            // A wrong key shows the error and fails, and leaves the archive closed, so the right key still opens it.
            Assert.Equal(new[] { "False", "Dynamic Retail" }, Cancelling("Dynamic Retail", () => fs.DecompressFile(ref archive, "falsch").ToString()));
            Assert.True(RunsWithin(() => fs.DecompressFile(ref archive, "geheim")));
            Assert.Equal(Path.Combine(dir, "ablage", "daten.txt"), archive);
            Assert.Equal(data, File.ReadAllBytes(archive));
            Assert.Equal(new[] { archive }, Directory.GetFiles(Path.GetDirectoryName(archive)));

            // Left under the file's own name, the archive is extracted in its place.
            Assert.True(fs.CompressFile(ref archive, "geheim", out size, out compressed, out crc));
            Assert.True(fs.DecompressFile(ref archive, "geheim"));
            Assert.Equal(data, File.ReadAllBytes(archive));
        }

        // A missing archive is no locked file to wait for: the error is shown and the call fails.
        [Fact]
        public void DecompressingAMissingArchiveFailsInsteadOfWaiting()
        {
            string archive = Path.Combine(dir, "fehlt.arc");
            var fs = new FileSystem();
            var call = System.Threading.Tasks.Task.Run(() => fs.DecompressFile(ref archive, "geheim"));
            Assert.Equal(new[] { "True", "Dynamic Retail" }, Cancelling("Dynamic Retail", () => WaitFor(() => call.IsCompleted, 10000).ToString()));
            Assert.False(call.Result);
        }

        [Fact]
        public void WatchedFolderReportsANewFile()
        {
            var fs = new FileSystem();
            var created = new List<string>();
            fs.FileCreatedEventHandler += name => { lock (created) created.Add(name); };
            // Watched again (as when switching folders), each new file is still reported once.
            Assert.True(fs.WatchFolder(dir));
            Assert.True(fs.WatchFolder(dir));
            File.WriteAllText(Path.Combine(dir, "neu.txt"), "Bestellung");
            Assert.True(WaitFor(() => { lock (created) return created.Count > 0; }));
            Thread.Sleep(500);
            Assert.Equal(new[] { "neu.txt" }, created);
            fs.Dispose();
        }

        [Fact]
        public void HashesOfAFileAndOfStringPortions()
        {
            string file = Path.Combine(dir, "hash.txt");
            File.WriteAllText(file, "abcdef");
            var fs = new FileSystem();
            Assert.Equal("E80B5017098950FC58AAD83C8C14978E", fs.CalculateFileHash(file));
            Assert.Equal("", fs.CalculateFileHash(Path.Combine(dir, "fehlt.txt")));
            fs.AddStringPortionForHash("abc");
            fs.AddStringPortionForHash("def");
            Assert.Equal("E80B5017098950FC58AAD83C8C14978E", fs.CalculateHash());
            // Each hash starts afresh.
            Assert.Equal("", fs.CalculateHash());
        }

        [Fact]
        public void FileNamesFoldersAndImages()
        {
            var fs = new FileSystem();
            string file = Path.Combine(dir, "bild.png");
            using (var bitmap = new Bitmap(40, 20)) bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            Assert.True(fs.SplitFileName(file, out string path, out string name));
            Assert.Equal(dir, path);
            Assert.Equal("bild.png", name);
            Assert.False(fs.SplitFileName(Path.Combine(dir, "fehlt.txt"), out path, out name));
            Assert.Equal(Path.Combine(dir, "fehlt.txt"), path);

            string folder = Path.Combine(dir, "neu");
            Assert.True(fs.CreateFolder(folder));
            Assert.False(fs.CreateFolder(folder));
            Assert.True(fs.FolderExists(ref folder));
            Assert.Equal(Path.Combine(dir, "neu") + Path.DirectorySeparatorChar, folder);

            Assert.True(fs.ConvertImage(file, Path.Combine(dir, "bild.bmp")));
            using (var bitmap = new Bitmap(Path.Combine(dir, "bild.bmp"))) Assert.Equal(new Size(40, 20), bitmap.Size);
            Assert.Equal(2, fs.FindFiles(dir));
            Assert.Equal(new[] { "bild.bmp", "bild.png" }, new[] { fs.GetFilename(0), fs.GetFilename(1) }.Select(Path.GetFileName).OrderBy(n => n));
            string temp = fs.CreateTempFilename();
            Assert.True(File.Exists(temp));
            File.Delete(temp);
        }

        [Fact] // each dialog opens with its caption; cancelled it gives "".
        public void DialogsOpenAndCancelGivesEmpty()
        {
            var fs = new FileSystem();
            Assert.Equal(new[] { "", "Beleg öffnen" }, Cancelling("Beleg öffnen", () => fs.LookupOpenFileName("beleg.txt", dir, "Beleg öffnen", "Text|*.txt")));
            Assert.Equal(new[] { "", "Beleg speichern" }, Cancelling("Beleg speichern", () => fs.LookupSaveFileName("beleg.txt", dir, "Beleg speichern", "Text|*.txt")));
            Assert.Equal("", Cancelling(null, () => fs.LookupFolderName(dir, "Ablage wählen"))[0]);
        }

        // Cancels the dialogs titled title (if null, any new one of Mono's own dialog forms) and
        // returns the result and the titles seen.
        static string[] Cancelling(string title, Func<string> show)
        {
            var before = Application.OpenForms.Cast<Form>().ToList();
            var seen = new List<string>();
            int ticks = 0;
            var timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                // After 30 s any new form is cancelled, so that a wrong title fails instead of hanging.
                bool any = ++ticks > 100;
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !before.Contains(f) && (any || (title == null ? f.GetType() != typeof(Form) && f.GetType().Namespace == "System.Windows.Forms" : f.Text == title))).ToList())
                {
                    seen.Add(form.Text);
                    form.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
            try { return new[] { show() }.Concat(seen.Take(1)).ToArray(); }
            finally { timer.Dispose(); }
        }

        internal static bool RunsWithin(Func<bool> call, int ms = 10000)
        {
            var task = System.Threading.Tasks.Task.Run(call);
            return task.Wait(ms) && task.Result;
        }

        internal static bool WaitFor(Func<bool> condition, int ms = 30000)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }
    }

    public class EventLogTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        [Fact] // ids are moved into 1000..1999, backslashes split the text into insertion strings.
        public void InfoWarningAndErrorEntriesAppearInTheLocalLog()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir);
            var log = new global::Briradex.DynamicRetail.EventLog();
            log.WriteEventLogInfo(1, 5, "Kasse gestartet");
            log.WriteEventLogWarning(2, 2345, "Drucker\\Papier fast leer");
            log.WriteEventLogError(3, 1500, "Schublade offen");
            log.WriteEventLogError(3, 1500, "");

            var entries = Directory.GetFiles(dir, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText).ToList();
            Assert.Equal(3, entries.Count);
            Assert.Contains(entries, e => e.Contains("InstanceID: 1005") && e.Contains("EntryType: 4") && e.Contains("Category: 1") && e.Contains("Kasse gestartet"));
            Assert.Contains(entries, e => e.Contains("InstanceID: 1945") && e.Contains("EntryType: 2") && e.Contains("ReplacementStrings: 2"));
            Assert.Contains(entries, e => e.Contains("InstanceID: 1500") && e.Contains("EntryType: 1") && e.Contains("Source: Dynamic Retail"));
        }
    }

    public class SettingsTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        // Runs the host on the script with Mono's registry in dir and the terminal named KASSE1.
        string Host(string script)
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", dir);
            Environment.SetEnvironmentVariable("CLIENTNAME", "KASSE1");
            try { return HostRun.Script("create s Briradex.DynamicRetail.Settings\n" + script); }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", null);
                Environment.SetEnvironmentVariable("CLIENTNAME", null);
            }
        }

        [Fact] // what one run saves the next one reads; printers come from the Printers key.
        public void DeviceAndClientSetupAndPrintersComeFromTheRegistry()
        {
            string saved = Host("s.SaveDeviceConfig PosPrinter \"TM-T88\" OPOS\ns.SaveClientSetup \"Kasse 1\" 1024 768 true\ns.LoadPrinterList\ns.GetPrinter 0\n");
            Assert.DoesNotContain("! ", saved);
            Assert.Contains("> s.LoadPrinterList\n= 0\n> s.GetPrinter 0\n= \n", saved);

            Directory.CreateDirectory(Path.Combine(dir, "LocalMachine", "software", "microsoft", "windows nt", "currentversion", "print", "printers", "Bondrucker"));
            string read = Host("s.MachineName\ns.ReadDeviceConfig PosPrinter a b\ns.ReadClientSetup a b c d\ns.LoadPrinterList\ns.GetPrinter 0\ns.GetPrinter 1\ns.ReadDeviceConfig Scanner a b\n");
            Assert.Contains("= KASSE1\n", read);
            Assert.Contains("deviceName = TM-T88\n  driver = OPOS\n", read);
            Assert.Contains("description = Kasse 1\n  width = 1024\n  height = 768\n  waitForDrawerClosed = True\n", read);
            Assert.Contains("> s.LoadPrinterList\n= 1\n> s.GetPrinter 0\n= Bondrucker\n> s.GetPrinter 1\n= \n", read);
            // Reading opens the keys read-only, as a user without rights to write may: nothing is created.
            Assert.Contains("> s.ReadDeviceConfig Scanner a b\n= True\n  deviceName = \n  driver = \n", read);
            Assert.False(Directory.Exists(Path.Combine(dir, "LocalMachine", "software", "dynamic retail", "clients", "kasse1", "scanner")));
        }
    }

    [Collection("Windows")]
    public class KeyPadTests
    {
        [Fact]
        public void KeyPadOpensWithoutTakingTheFocusAndReportsMovesAndClosing()
        {
            var host = new Form { Text = "Kasse" };
            var box = new TextBox();
            host.Controls.Add(box);
            host.Show();
            box.Focus();
            var keypad = new KeyPad();
            var events = new List<string>();
            keypad.DesktopBoundsChanged += (x, y, w, h) => { lock (events) events.Add("bounds " + x + "," + y + "," + w + "," + h); };
            keypad.KeyPadClosed += () => { lock (events) events.Add("closed"); };
            try
            {
                keypad.OpenKeyPad(0, -5, 20, 200, 260);
                Assert.True(FileSystemTests.WaitFor(() => keypad.Visible), "visible");
                var form = (NumericKeypad)typeof(KeyPad).GetField("keypadform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(keypad);
                // Under Mono a shown form may still be making its window.
                Assert.True(FileSystemTests.WaitFor(() => form.IsHandleCreated), "window");
                Assert.Equal(new Rectangle(0, 20, 200, 260), form.DesktopBounds);
                Assert.True(box.Focused, "focus after opening");

                // Its keys cannot take the focus either. (What a key types goes through SendKeys, which
                // under Mono reaches only an active window: Xvfb without a window manager has none.)
                Assert.DoesNotContain(form.Controls[0].Controls.Cast<Control>(), c => c.CanSelect);

                // The user moves it: the new bounds are reported and kept.
                var moved = new Rectangle(30, 40, 220, 280);
                form.Invoke(new Action(() => form.DesktopBounds = moved));
                Assert.True(FileSystemTests.WaitFor(() => form.DesktopBounds == moved));
                form.Invoke(new Action(() => typeof(Form).GetMethod("OnResizeEnd", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { EventArgs.Empty })));
                int x = 0, y = 0, w = 0, h = 0;
                keypad.GetLastKeyPadDesktopBounds(ref x, ref y, ref w, ref h);
                Assert.Equal(new[] { 30, 40, 220, 280 }, new[] { x, y, w, h });

                // The user closes it.
                form.Invoke(new Action(form.Close));
                Assert.True(FileSystemTests.WaitFor(() => { lock (events) return events.Contains("closed"); }));
                Assert.Equal(new[] { "bounds 30,40,220,280", "closed" }, events);

                // Reopened after the user closed it or hid it, it shows on a thread of its own and the
                // caller goes on.
                Assert.True(System.Threading.Tasks.Task.Run(() => keypad.OpenKeyPad(0, -5, 20, 200, 260)).Wait(5000), "reopened");
                Assert.True(FileSystemTests.WaitFor(() => keypad.Visible), "visible again");
                keypad.Visible = false;
                Assert.True(System.Threading.Tasks.Task.Run(() => keypad.OpenKeyPadRelative(0, 1000, 500, 5080, 2540)).Wait(5000), "reopened relative");
                Assert.True(FileSystemTests.WaitFor(() => keypad.Visible), "visible relative");

                // Opened anew after CloseKeyPad (once its thread has ended), its closing is reported once.
                keypad.CloseKeyPad();
                ((Thread)typeof(KeyPad).GetField("keypadthread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(keypad)).Join(5000);
                keypad.OpenKeyPad(0, -5, 20, 200, 260);
                Assert.True(FileSystemTests.WaitFor(() => keypad.Visible), "visible anew");
                form = (NumericKeypad)typeof(KeyPad).GetField("keypadform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(keypad);
                Assert.True(FileSystemTests.WaitFor(() => form.IsHandleCreated), "window anew");
                form.Invoke(new Action(form.Close));
                Assert.True(FileSystemTests.WaitFor(() => { lock (events) return events.Count(e => e == "closed") >= 2; }));
                Thread.Sleep(500);
                Assert.Equal(2, events.Count(e => e == "closed"));
            }
            finally
            {
                keypad.CloseKeyPad();
                host.Dispose();
            }
        }

        // From the host: open, close, then open relative (hundredths of an inch on the foreground
        // window, the whole desktop in the user32 stand-in; at 96 dpi 1000 -> 38 - 2, 500 -> 19 - 2,
        // 5080 -> 192 * 0.87 + 7, 2540 -> 96 * 0.87 + 7), hide, show and close. Under Mono, ShowDialog
        // walks the forms of all threads, so the closed keypad's thread is let end first.
        [Fact]
        public void KeyPadOpensRelativeFromTheHost()
        {
            string output = HostRun.Script("create k Briradex.DynamicRetail.KeyPad\nk.OpenKeyPad 0 10 20 200 260\nwait 6000\nk.CloseKeyPad\nwait 1000\n" +
                "k.OpenKeyPadRelative 0 1000 500 5080 2540\nwait 8000\nk.Visible\nk.GetLastKeyPadDesktopBounds 0 0 0 0\n" +
                "k.Visible = false\nk.Visible\nk.Visible = true\nk.Visible\nk.CloseKeyPad\nk.Visible\n");
            Assert.Contains("> k.Visible\n= True\n> k.GetLastKeyPadDesktopBounds 0 0 0 0\n  xPos = 36\n  yPos = 17\n  width = 174\n  height = 91\n", output);
            Assert.Contains("> k.Visible = false\n> k.Visible\n= False\n> k.Visible = true\n> k.Visible\n= True\n> k.CloseKeyPad\n> k.Visible\n= False\n", output);
        }
    }
}
