using System;

namespace Briradex.DynamicRetail
{
    /// <summary>
    /// The on-screen keypad that KeyPad shows on its own thread. It never takes the focus: a key
    /// pressed on it is typed into the window that has the focus, as if it came from the keyboard.
    /// The style picks the keys: KeyboardVisibility.Keyboard adds the letters, any other style
    /// shows the numeric block only.
    /// </summary>
    public class NumericKeypad : System.Windows.Forms.Form
    {
        private const int WS_EX_TOPMOST = 0x00000008;
        private const int WS_EX_NOACTIVATE = 0x08000000;

        private static readonly string[] NumericRows = { "7 8 9", "4 5 6", "1 2 3", "0 , \u2190" };
        /// <summary>
        /// The thread that runs the form's message loop; once it has ended, nothing is handed to it.
        /// </summary>
        private System.Threading.Thread formThread;

        private static readonly string[] KeyboardRows = { "Q W E R T Z U I O P \u00dc", "A S D F G H J K L \u00d6 \u00c4", "Y X C V B N M . - \u00df", "Leer" };

        public NumericKeypad(int style)
        {
            string[] rows = NumericRows;
            if (style == (int)KeyboardVisibility.Keyboard)
            {
                rows = new string[KeyboardRows.Length + NumericRows.Length];
                KeyboardRows.CopyTo(rows, 0);
                NumericRows.CopyTo(rows, KeyboardRows.Length);
            }

            this.Text = "Dynamic Retail";
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            this.ControlBox = true;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.TopMost = true;

            // Each row is split into equal cells; the Enter key takes the whole last row.
            System.Windows.Forms.TableLayoutPanel panel = new System.Windows.Forms.TableLayoutPanel();
            panel.Dock = System.Windows.Forms.DockStyle.Fill;
            panel.RowCount = rows.Length + 1;
            int columns = 1;
            foreach (string row in rows)
            {
                columns = Math.Max(columns, row.Split(' ').Length);
            }
            panel.ColumnCount = columns;
            for (int column = 0; column < columns; column++)
            {
                panel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F / columns));
            }
            for (int row = 0; row <= rows.Length; row++)
            {
                panel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F / (rows.Length + 1)));
            }
            for (int row = 0; row < rows.Length; row++)
            {
                string[] keys = rows[row].Split(' ');
                for (int column = 0; column < keys.Length; column++)
                {
                    KeyButton button = new KeyButton(keys[column]);
                    panel.Controls.Add(button, column, row);
                    // A short row (such as the space bar) stretches its last key to the right edge.
                    if (column == keys.Length - 1)
                    {
                        panel.SetColumnSpan(button, columns - column);
                    }
                }
            }
            KeyButton enter = new KeyButton("Eingabe");
            panel.Controls.Add(enter, 0, rows.Length);
            panel.SetColumnSpan(enter, columns);
            this.Controls.Add(panel);

            this.ClientSize = new System.Drawing.Size(60 * columns, 60 * (rows.Length + 1));
            this.MaximumSize = new System.Drawing.Size(this.Width * 2, this.Height * 2);
        }

        /// <summary>
        /// Shown without being activated, so the window typed into keeps the focus.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                System.Windows.Forms.CreateParams createParams = base.CreateParams;
                createParams.ExStyle |= WS_EX_NOACTIVATE | WS_EX_TOPMOST;
                return createParams;
            }
        }

        /// <summary>
        /// KeyPad shows and hides the form from the caller's thread; the change is made on the
        /// form's own thread, which runs its message loop.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            if (this.IsHandleCreated && this.InvokeRequired && formThread.IsAlive)
            {
                this.Invoke(new Action<bool>(SetVisibleCore), value);
                return;
            }

            base.SetVisibleCore(value);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            formThread = System.Threading.Thread.CurrentThread;
            base.OnHandleCreated(e);
        }

        public void SetSize(int xPos, int yPos, int width, int height)
        {
            SetSize(new System.Drawing.Rectangle(xPos, yPos, width, height));
        }

        /// <summary>
        /// Sets the desktop bounds; may be called from another thread than the form's own.
        /// </summary>
        public void SetSize(System.Drawing.Rectangle bounds)
        {
            if (this.IsHandleCreated && this.InvokeRequired && formThread.IsAlive)
            {
                this.Invoke(new Action<System.Drawing.Rectangle>(SetSize), bounds);
                return;
            }

            this.DesktopBounds = bounds;
        }

        /// <summary>
        /// A key that cannot be selected, so clicking it leaves the focus where it is, and that
        /// sends its key to the focused window.
        /// </summary>
        private class KeyButton : System.Windows.Forms.Button
        {
            private readonly string keys;

            public KeyButton(string text)
            {
                this.Text = text;
                this.Dock = System.Windows.Forms.DockStyle.Fill;
                this.Margin = new System.Windows.Forms.Padding(2);
                this.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 14F);
                this.SetStyle(System.Windows.Forms.ControlStyles.Selectable, false);

                switch (text)
                {
                    case "\u2190":
                        keys = "{BACKSPACE}";
                        break;
                    case "Eingabe":
                        keys = "{ENTER}";
                        break;
                    case "Leer":
                        keys = " ";
                        break;
                    default:
                        keys = text.ToLowerInvariant();
                        break;
                }
            }

            protected override void OnClick(EventArgs e)
            {
                base.OnClick(e);
                System.Windows.Forms.SendKeys.Send(keys);
            }
        }
    }
}
