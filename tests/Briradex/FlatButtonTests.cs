/*
 * Tests FlatButton in two ways. The first runs it through the HostRun script host, which creates a
 * button, sets and reads back its Text and shows it. The second puts it on a real form next to a
 * NonFocusButton and a focused text box. Simulated mouse clicks, fed straight into WndProc, must
 * raise Click on both buttons while the keyboard focus stays on the text box.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Briradex.Controls;
using Xunit;

namespace Tests.Controls
{
    // The flat touch buttons are shown by the host and never take the focus when clicked.
    public class FlatButtonTests
    {
        [Fact]
        public void HostShowsFlatButtonAndKeepsLoneAmpersand()
        {
            // The script assigns a single "&" to Text and reads it back; in Windows Forms an
            // ampersand usually marks a mnemonic.
            var output = HostRun.Script(
                "create B Briradex.Controls.FlatButton\n" +
                "B.Text = &\n" +
                "B.Text\n" +
                "show B 1\n");
            // The echoed read-back must be the lone ampersand, unchanged.
            Assert.Contains("= &\n", output);
            Assert.DoesNotContain("! ", output);
        }

        [Fact]
        public void ClickingButtonsLeavesFocusWhereItWas()
        {
            using (var form = new Form())
            {
                var box = new TextBox { Left = 0, Top = 0 };
                var flat = new FlatButton { Left = 0, Top = 40, Width = 80, Height = 30 };
                var plain = new NonFocusButton { Left = 100, Top = 40, Width = 80, Height = 30 };
                int clicks = 0;
                flat.Click += (s, e) => clicks++;
                plain.Click += (s, e) => clicks++;
                form.Controls.AddRange(new Control[] { box, flat, plain });
                form.Show();
                box.Focus();
                // Pumping here lets the focus change finish before the clicks, so the focus
                // assertions test only the buttons.
                Application.DoEvents();

                Click(flat);
                Click(plain);

                // A count of two shows that both simulated clicks really reached the buttons.
                Assert.Equal(2, clicks);
                Assert.True(box.Focused);
                Assert.Same(box, form.ActiveControl);
            }
        }

        // Delivers a left mouse press and release to the control as the window system does.
        static void Click(Control control)
        {
            // WndProc is protected, so it is reached through reflection; calling it directly hands
            // the control the messages without the message queue.
            var wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            // The lParam packs y into the high 16 bits and x into the low ones: (10 << 16) | 10 =
            // 655370, the point (10, 10) inside both 80×30 buttons.
            var at = (IntPtr)((10 << 16) | 10);
            foreach (var msg in new[] { 0x0201, 0x0202 })
            {
                // The press message carries wParam 1 and the release 0.
                var m = Message.Create(control.Handle, msg, (IntPtr)(msg == 0x0201 ? 1 : 0), at);
                wndProc.Invoke(control, new object[] { m });
                Application.DoEvents();
            }
        }
    }
}
