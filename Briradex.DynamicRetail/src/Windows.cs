/*
 * Relays text messages between COM clients by session, and offers a color picker. A static Windows
 * instance, MessageEvent, carries a shared Message event: RegisterEvent records the session and
 * hooks the calling instance's MessageEvent_Message to it, FireEvent raises it, and each hooked
 * instance passes the message on to its own Message listeners. So a message fired on any instance
 * reaches the listeners of every instance that has registered.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace Briradex.DynamicRetail
{
    [Guid("ABE236DF-2D88-4000-B023-E8478BCE49FF"), ClassInterface(ClassInterfaceType.None), ComVisible(true), ComSourceInterfaces("Briradex.DynamicRetail.WindowsEvents")]
    public class Windows : WindowsInterface
    {

        /// <summary>
        /// Shared by all instances, including the static MessageEvent.
        /// </summary>
        public static ArrayList RegisteredSessions = new ArrayList(3);
        /// <summary>
        /// Static hub instance whose Event holds one relay handler for each registered caller
        /// instance.
        /// </summary>
        private static Windows MessageEvent = new Windows();
        /// <summary>
        /// Per-instance listeners; on the hub it holds the relay handlers instead.
        /// </summary>
        private Message Event;
        public event Message Message
        {

            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.Event += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.Event -= value; }
        }


        public Windows()
        {
        }
        /// <summary>
        /// Reaches the listeners only while Session is registered and an instance listens.
        /// </summary>
        public void FireEvent(int Session, string MessageText)
        {

            if (RegisteredSessions.Contains(Session) && MessageEvent.Event != null)
                MessageEvent.Event(Session, MessageText);
        }

        /// <summary>
        /// SessionId 0 gives the highest registered id + 1. The caller's instance listens to the
        /// shared event once, until it unregisters.
        /// </summary>
        public int RegisterEvent(int SessionId)
        {
            if (SessionId == 0)
            {
                // Starts from 0, so the new id is at least 1; for example, 3 and 8 registered give
                // 9.
                foreach (int RegisteredSession in RegisteredSessions)
                {
                    SessionId = Math.Max(SessionId, RegisteredSession);
                }
                SessionId++;
            }
            while (RegisteredSessions.Contains(SessionId))
            {
                RegisteredSessions.Remove(SessionId);
            }
            RegisteredSessions.Add(SessionId);
            // Removing first keeps one relay per instance, since delegates match by target and
            // method.
            MessageEvent.Message -= new Message(MessageEvent_Message);
            MessageEvent.Message += new Message(MessageEvent_Message);
            return SessionId;
        }

        private void MessageEvent_Message(int Session, string MessageText)
        {
            try
            {
                // A missing listener (a null Event) or a throwing one is swallowed, so one client
                // cannot stop delivery to the rest.
                Event.Invoke(Session, MessageText);
            }
            catch
            {
            }
        }

        public void UnregisterEvent(int SessionId)
        {
            if (RegisteredSessions.Contains(SessionId))
            {
                RegisteredSessions.Remove(SessionId);
                // Removes this instance's relay even if the instance registered more than one
                // session.
                MessageEvent.Message -= new Message(MessageEvent_Message);
            }
        }

        public int LookupColor(int CurrentColor, ref string CustomColors)
        {
            // Each comma-separated entry must parse as an Int32, or Parse throws before the dialog
            // opens.
            string[] colorTexts = CustomColors.Split(new char[] { ',' });
            ArrayList Int32Colors = new ArrayList(16);
            int color;
            foreach (string colorText in colorTexts)
            {
                Int32Colors.Add(Int32.Parse(colorText));
            }
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            {
                if (CurrentColor >= 0)
                {
                    // CurrentColor packs red in the low byte, green next and blue above it: 255
                    // gives r=0, g=0, b=255 here, and FromArgb(255, 0, 0) is pure red.
                    int r = CurrentColor / 256 / 256;
                    int g = (CurrentColor - (r * 256 * 256)) / 256;
                    int b = CurrentColor - (r * 256 * 256) - g * 256;
                    colorDialog.Color = System.Drawing.Color.FromArgb(b, g, r);
                }
                colorDialog.CustomColors = (int[])Int32Colors.ToArray(typeof(Int32));
                System.Windows.Forms.DialogResult dialogResult = colorDialog.ShowDialog();
                Int32Colors = new ArrayList(colorDialog.CustomColors);
                // The custom colors are written back to CustomColors even when the dialog is
                // cancelled.
                CustomColors = "";
                foreach (int i in Int32Colors)
                {
                    if (CustomColors == "")
                    {
                        CustomColors = i.ToString();
                    }
                    else
                    {
                        CustomColors = CustomColors + "," + i.ToString();
                    }
                }

                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // Packs the choice back the same way, so pure red gives 255 and pure blue
                    // 16711680; on Cancel, CurrentColor is returned unchanged.
                    color = (colorDialog.Color.R + (colorDialog.Color.G * 256) + (colorDialog.Color.B * 256 * 256));
                    CurrentColor = color;
                }
                else
                {
                    color = CurrentColor;
                }
                return color;
            }
        }
    }
}
