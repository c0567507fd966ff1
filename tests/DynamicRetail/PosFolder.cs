using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests.DynamicRetail
{
    // The POS and General tests share static device and session state: run them one at a time.
    [CollectionDefinition("DynamicRetail", DisableParallelization = true)]
    public class DynamicRetailCollection { }

    // A device folder for the POS stand-in (POS_DEVICES) holding the given devices.txt lines.
    public sealed class PosFolder : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "pos-" + Guid.NewGuid().ToString("N"));

        public PosFolder(params string[] devices)
        {
            Directory.CreateDirectory(Dir);
            File.WriteAllLines(Path.Combine(Dir, "devices.txt"), devices);
            Environment.SetEnvironmentVariable("POS_DEVICES", Dir);
        }

        public string[] Output(string device)
        {
            var file = Path.Combine(Dir, device + ".out");
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        public void Input(string device, string line) => File.AppendAllText(Path.Combine(Dir, device + ".in"), line + "\n");

        public static bool WaitFor(Func<bool> condition, int ms = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            while (!condition() && DateTime.Now < end) Thread.Sleep(20);
            return condition();
        }

        // Runs action and answers every dialog it opens by clicking the button with that text;
        // returns the message box texts (or form captions) seen.
        public static List<string> Answering(Action action, string button = "OK")
        {
            var seen = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    var text = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    seen.Add(text != null ? (string)text.GetValue(form) : form.Text);
                    var ok = Buttons(form).FirstOrDefault(b => b.Text.Replace("&", "") == button);
                    if (ok != null) ok.PerformClick(); else form.Close();
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return seen;
        }

        static IEnumerable<Button> Buttons(Control c) =>
            c.Controls.Cast<Control>().SelectMany(x => (x is Button b ? new[] { b } : new Button[0]).Concat(Buttons(x)));

        // The folder stays: devices left open are closed by finalizers, which still write there.
        public void Dispose() => Environment.SetEnvironmentVariable("POS_DEVICES", null);
    }
}
