/*
 * Drives the Bankomat component's dialogs through its BankomatInterface: manual card entry and
 * validation, the message, error, confirm and about boxes, and whether a message is shown once
 * when a second instance exists. The class fixture loads the Bankomat type by assembly-qualified
 * name, creates one instance for every test in the class and ends its communication when the class
 * is done. Each test hands its call to Answer, which runs it on the test thread while a Windows
 * Forms timer reads and closes each message box and fills the card form. The test then compares
 * the box texts collected and the ref arguments the call wrote back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Briradex.DynamicRetail;
using Xunit;

namespace Tests
{
    // The Bankomat's card data and message dialogs, answered by a timer as a cashier would.
    [Collection("Bankomat")]
    public class DialogTests : IClassFixture<DialogTests.Fixture>
    {
        // One instance for all tests; MessageShownOnceWhateverTheInstances makes a second one.
        public class Fixture : IDisposable
        {
            public readonly BankomatInterface Bankomat;
            public Fixture()
            {
                // Passing true makes a missing assembly or type throw here, failing the fixture at
                // once, instead of giving a null that would fail later at CreateInstance.
                var type = Type.GetType("Briradex.DynamicRetail.Bankomat, Briradex.DynamicRetail.Bankomat", true);
                // xunit runs a shadow copy of the assembly; Mono looks for the Win32 stand-in beside it.
                var user32 = Path.Combine(Path.GetDirectoryName(type.Assembly.Location), "libuser32.so");
                // File.Copy without overwrite throws on an existing file, so the copy is made only
                // when the library is not beside the assembly yet.
                if (!File.Exists(user32))
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libuser32.so"), user32);
                Bankomat = (BankomatInterface)Activator.CreateInstance(type);
            }
            /// <summary>
            /// Runs once, after the last test of the class, and ends only this shared instance.
            /// </summary>
            public void Dispose() { Bankomat.TerminateCommunication(); }
        }

        readonly BankomatInterface bankomat;
        public DialogTests(Fixture fixture) { bankomat = fixture.Bankomat; }

        // Runs call while a timer answers what it opens: a message box is noted (its text) and closed,
        // or its default button pressed; the card dialog gets the CVC and OK once, then Abbrechen.
        // A box shown off-thread is waited for until `later` boxes are answered (at most 10 s).
        static List<string> Answer(Action call, bool pressDefault = false, int later = 0)
        {
            // seen holds every box already answered: its close is posted with BeginInvoke and can
            // still be pending at the next 100 ms tick, and without seen the same box would be
            // recorded twice.
            var boxes = new List<string>();
            var seen = new HashSet<Form>();
            bool okPressed = false;
            // A Windows Forms timer ticks through this thread's message loop, so it fires only
            // while call() sits in a modal dialog's loop or the wait below runs DoEvents.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var forms = Application.OpenForms.Cast<Form>().ToList();
                // Message boxes are handled before the card form, so an error box raised over that
                // form is closed first while the form stays visible for the next tick.
                var box = forms.FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box != null)
                {
                    if (!seen.Add(box))
                        return;
                    boxes.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    // With pressDefault the box's focused button is clicked, and the CONFIRM test
                    // expects that button to match the default flag it passes; otherwise the box
                    // is only closed.
                    box.BeginInvoke(pressDefault ? (Action)((Button)box.ActiveControl).PerformClick : box.Close);
                    return;
                }
                var card = forms.FirstOrDefault(f => f.Name == "ManualCardData" && f.Visible);
                if (card == null)
                    return;
                // Find searches child controls too, and [0] throws if the form has no such
                // control; the 123 typed here is the CVC the first test expects back.
                card.Controls.Find("VerificationCode", true)[0].Text = "123";
                // The first visit presses OK and every later one Abbrechen. When the entry is
                // refused, say for a 10-digit number, the error box is recorded and closed, the
                // still visible form is cancelled on the next tick and the call returns false.
                card.BeginInvoke((Action)((Button)card.Controls.Find(okPressed ? "ButtonCancel" : "ButtonOk", true)[0]).PerformClick);
                okPressed = true;
            };
            timer.Start();
            try
            {
                call();
                var end = DateTime.Now.AddSeconds(10);
                // MESSAGE returns before its box appears, so with later: 1 the loop pumps until
                // boxes.Count reaches 1 and then until that box has closed, giving up after 10 s.
                while (DateTime.Now < end && (boxes.Count < later || Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm")))
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
            }
            finally { timer.Dispose(); }
            return boxes;
        }

        [Fact]
        public void ManualCardDataReturnsAValidCard()
        {
            string no = "4111111111111111", cvc = "", expires = "1230";
            bool ok = false;
            Assert.Empty(Answer(() => ok = bankomat.ManualCardData(ref no, ref cvc, ref expires)));
            Assert.True(ok);
            // The number comes back grouped by four and the expiry 1230 as 12/30.
            Assert.Equal("4111 1111 1111 1111", no);
            Assert.Equal("123", cvc);
            Assert.Equal("12/30", expires);
        }

        /// <summary>
        /// There is one row per check: a 10-digit number, an empty expiry, month 13 and an expiry
        /// already past. Each gives exactly one box with its message and a false result.
        /// </summary>
        [Theory]
        [InlineData("4111111111", "1228", "Sie müssen eine Kreditkartennummer eingeben")]
        [InlineData("4111111111111111", "", "Sie müssen ein gültiges Ablaufdatum eingeben")]
        [InlineData("4111111111111111", "1328", "Sie müssen ein gültiges Ablaufdatum eingeben")]
        [InlineData("4111111111111111", "0120", "Kreditkarte abgelaufen")]
        public void ManualCardDataRefusesAndKeepsTheCallersValues(string no, string expires, string error)
        {
            // given keeps the caller's number, so the test can show that a refused call leaves it
            // as it was, not reformatted.
            string cvc = "", given = no;
            bool ok = true;
            Assert.Equal(new[] { error }, Answer(() => ok = bankomat.ManualCardData(ref no, ref cvc, ref expires)));
            Assert.False(ok);
            Assert.Equal(given, no);
        }

        [Fact]
        public void ManualValidationWithApprovalNumberSkipsTheCardChecks()
        {
            string no = "", cvc = "", expires = "0120", validation = "A12345";
            bool ok = false;
            // Expiry 0120 is the value the refusal theory rejects as expired. Yet with an approval
            // number no box appears, the call succeeds and the expiry is still reformatted to
            // 01/20.
            Assert.Empty(Answer(() => ok = bankomat.ManualValidation(ref no, ref cvc, ref expires, ref validation)));
            Assert.True(ok);
            Assert.Equal("A12345", validation);
            Assert.Equal("01/20", expires);
        }

        [Fact]
        public void MessageErrorConfirmAndAboutDialogs()
        {
            // A backslash in the argument becomes a line break in the box: the literal
            // Karte\\entnehmen holds one backslash and the box shows Karte, a newline, entnehmen.
            Assert.Equal(new[] { "Karte\nentnehmen" }, Answer(() => bankomat.MESSAGE("Karte\\entnehmen"), later: 1));
            Assert.Equal(new[] { "Abbruch\ndurch Kunde" }, Answer(() => bankomat.ERROR("Abbruch\\durch Kunde"), later: 1));
            bool yes = false, no = true;
            // Both boxes are answered with their focused button. The first CONFIRM passes true and
            // must return true; the second passes false and must return false.
            Assert.Equal(new[] { "Storno\ndurchführen?", "Storno\ndurchführen?" }, Answer(() =>
            {
                yes = bankomat.CONFIRM("Storno\\durchführen?", true);
                no = bankomat.CONFIRM("Storno\\durchführen?", false);
            }, pressDefault: true));
            Assert.True(yes);
            Assert.False(no);
            Assert.Equal(new[] { "Version: 1.0\nDatum: 01.10.2007\nModus: " }, Answer(() => bankomat.About()));
        }

        // The message worker is shared: a second instance must not show each message a second time.
        [Fact]
        public void MessageShownOnceWhateverTheInstances()
        {
            // MessageWorker is a private static field, so both instances share this one worker;
            // reading it lets the call below pump messages until the worker is no longer busy.
            var worker = (System.ComponentModel.BackgroundWorker)bankomat.GetType().GetField("MessageWorker", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var second = (BankomatInterface)Activator.CreateInstance(bankomat.GetType());
            Assert.Equal(new[] { "Einmal" }, Answer(() =>
            {
                second.MESSAGE("Einmal");
                for (var end = DateTime.Now.AddSeconds(10); worker.IsBusy && DateTime.Now < end; System.Threading.Thread.Sleep(20))
                    Application.DoEvents();
            }));
            // The fixture ends only its own instance, so the second one is ended here.
            second.TerminateCommunication();
        }
    }
}
