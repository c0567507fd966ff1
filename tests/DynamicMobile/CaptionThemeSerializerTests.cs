/*
 * Checks four pieces of DynamicMobile: how CaptionML splits a caption into languages, and how a
 * control's caption falls back on the thread's UI culture. It also checks that a Theme colours
 * MobileAppPanel and sets TForm's static background picture. Last, it checks that
 * CompactSerializer keeps form data intact and reports each step through Trace, and that
 * ExecutionLog forces the end of a log started twice. Thread culture, Trace listeners and static
 * images are shared by the whole process, so every change is put back in a finally block.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using Briradex.DynamicMobile;
using Briradex.DynamicMobile.ControlData;
using Briradex.DynamicMobile.ControlInfo;
using EvreRex.TransparentControls;
using Xunit;

namespace Tests.DynamicMobile
{
    /// <summary>
    /// xUnit never runs tests of one collection side by side, so these cannot overlap with other
    /// DynamicMobile tests that use the same statics and log.
    /// </summary>
    [Collection("DynamicMobile")]
    public class CaptionThemeSerializerTests
    {
        // A caption in several languages gives each language its text; quoted texts may hold
        // ";"; a language not listed gets the whole caption.
        [Fact]
        public void CaptionMLGivesEachLanguage()
        {
            // Entries have the form language=text, separated by ";"; quoting the 1031 text keeps
            // its ";" from splitting the entry.
            const string ml = "1033=OK;1031=\"Gut; sehr\";1036=Bien";
            var caption = new CaptionML(ml);
            Assert.Equal("OK", caption.GetCaption(1033));
            Assert.Equal("Gut; sehr", caption.GetCaption(1031));
            Assert.Equal("Bien", caption.GetCaption(1036));
            // 1040 is not in the list, so the whole unparsed string comes back.
            Assert.Equal(ml, caption.GetCaption(1040));

            // A control's caption for language 0 follows the UI language, else English.
            var control = new MobileControlInfo { Caption = ml };
            // The thread's culture is saved here and restored in finally, so later tests on this
            // thread do not run under de-DE.
            var ui = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                // de-DE has language id 1031, so its text is chosen; under the invariant culture
                // the English 1033 text "OK" is used instead.
                Assert.Equal("Gut; sehr", control.GetLanguageCaption(0));
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                Assert.Equal("OK", control.GetLanguageCaption(0));
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = ui;
            }
        }

        // Each theme colours the application and sets the forms' shared background picture.
        [Theory]
        [InlineData(Themes.None)]
        [InlineData(Themes.Black)]
        [InlineData(Themes.Blue)]
        [InlineData(Themes.Green)]
        [InlineData(Themes.Red)]
        public void ThemeColoursApplication(Themes selected)
        {
            var theme = new Theme(selected);
            using (var app = new MobileAppPanel(theme))
            {
                Assert.Equal(theme.BackColor, app.BackColor);
                // Assert.Same requires the very image object of the theme, not an equal copy.
                Assert.Same(theme.BackgroundImage, TForm.StaticBackgroundImage);
            }
        }

        // Form data survives the compact serialisation, and each step is timed in the log.
        [Fact]
        public void CompactSerializerRoundTripIsLogged()
        {
            var lines = new List<string>();
            // The listener collects every Trace write, so the serializer's log lines can be
            // searched.
            var listener = new Listener(lines);
            Trace.Listeners.Add(listener);
            try
            {
                var data = new MobileFormDataInfo(null, SendBackReason.Submit, "OK") { Id = "CARD", SequenceId = 3 };
                data.Record.AddControl(new MobileControlDataInfo { Id = "N1", Value = new NumericUpDownData(2.5m, 1, 0, 10) });
                var copy = (MobileFormDataInfo)CompactSerializer.DeserializeObject(CompactSerializer.SerializeObject(data));
                Assert.Equal("CARD", copy.Id);
                Assert.Equal(SendBackReason.Submit, copy.SentByCommand);
                Assert.Equal(2.5m, ((NumericUpDownData)copy.Record.GetControl("N1").Value).Value);
                // The serialize line begins with the method name followed directly by the full
                // type name; the deserialize line holds the type in parentheses.
                Assert.Contains(lines, l => l.StartsWith("CompactSerializeObject:" + typeof(MobileFormDataInfo)));
                Assert.Contains(lines, l => l.StartsWith("CompactDeserializeObject") && l.Contains("(" + typeof(MobileFormDataInfo) + ")"));

                ExecutionLog.StartLog("task");
                ExecutionLog.StartLog("task");
                // Starting "task" again while it is still open must write a line for "task" that
                // ends with "(endlog forced)".
                Assert.Contains(lines, l => l.StartsWith("task\t: ") && l.EndsWith("(endlog forced)\n"));
            }
            finally
            {
                Trace.Listeners.Remove(listener);
                // Ending the log in finally keeps the second "task" log from staying open for
                // later tests.
                ExecutionLog.EndLog("task");
            }
        }

        class Listener : TraceListener
        {
            readonly List<string> lines;
            public Listener(List<string> lines) { this.lines = lines; }
            /// <summary>
            /// The lock guards the shared list in case Trace writes arrive from several threads.
            /// </summary>
            public override void Write(string message) { lock (lines) lines.Add(message); }
            public override void WriteLine(string message) { Write(message + "\n"); }
        }
    }
}
