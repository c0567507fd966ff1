/*
 * Drives the POS device wrappers, the Pos… and POS… classes that the tests call first and second
 * generation, against a PosFolder of configured devices. Each test opens a device by name and
 * calls it. It feeds device events with Input and compares the calls recorded by Output, often
 * after skipping the three lines written on opening. WaitFor polls for the effects of asynchronous
 * events, and Answering collects the texts of dialogs shown during a call. Register(0) hands out a
 * new id, and events go to the session registered last. With no session registered, key lock
 * events are dropped and smart cards are not read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Briradex.DynamicRetail;
using Xunit;

namespace Tests.DynamicRetail
{
    [Collection("DynamicRetail")]
    public class PosDeviceTests
    {
        [Fact]
        public void FindDevicesListsTheClassAndGetDeviceCountsFromOne()
        {
            using (new PosFolder("PosPrinter;Printer1", "LineDisplay;Display1", "PosPrinter;Printer2;Logical2"))
            {
                var pos = new Pos();
                // FindDevices counts the configured devices of the class, two printers here.
                Assert.Equal(2, pos.FindDevices("PosPrinter"));
                // GetDevice counts from one; 0 and 3, outside the two devices found, give an empty
                // string.
                Assert.Equal(new[] { "", "Printer1", "Printer2", "" }, new[] { 0, 1, 2, 3 }.Select(pos.GetDevice));
                // The second-generation class finds the one configured line display.
                Assert.Equal(1, new POS().FindDevices("LineDisplay"));
            }
        }

        [Fact]
        public void PrintSendsLogoLinesFeedAndCutInOrder()
        {
            // The empty third field leaves out the logical name; the settings add journal and slip
            // stations and a line count for the paper cut.
            using (var dir = new PosFolder("PosPrinter;Printer1;;CapJrnPresent=true;CapSlpPresent=true;RecLinesToPaperCut=1"))
            {
                var printer = new PosPrinter();
                Assert.True(printer.OpenDevice("Printer1"));
                // Lines and the cut are only queued; nothing after the opening calls reaches the
                // device until Print.
                printer.AddReceiptLine("Hello");
                printer.AddFormattedReceiptLine("Total", true, false, false, false, 2);
                printer.AddJournalLine("J");
                printer.AddSlipLine("S");
                printer.Cut();
                Assert.True(printer.Print(-3, 1252));
                // The expected order is: the character set from Print's second argument, an escape
                // line, the receipt lines, one empty receipt line, CutPaper 90 for Cut, then
                // journal and slip. Disable and Release come last and leave the device open.
                Assert.Equal(new[] { "CharacterSet 1252", "Receipt: ESCp\\030", "Receipt: Hello", "Receipt: ESC|bCESC|rATotal", "Receipt: ",
                    "CutPaper 90", "Journal: J", "Slip: S", "Disable", "Release" }, dir.Output("Printer1").Skip(3));
                Assert.True(printer.CloseDevice());
                // CloseDevice adds Close after the Release written by Print.
                Assert.Equal("Close", dir.Output("Printer1").Last());
            }
        }

        [Fact] // the second generation prints its logo inside the transaction and reports paper and cover
        public void SecondGenerationPrinterReportsPaperAndCover()
        {
            using (var dir = new PosFolder("PosPrinter;Printer1"))
            {
                var printer = new POSPrinter();
                Assert.True(printer.OpenDevice("Printer1"));
                printer.AddReceiptLine("A");
                Assert.True(printer.Print(2, 0));
                // With character set 0 no CharacterSet line is written, and no Disable or Release
                // follows the print.
                Assert.Equal(new[] { "Receipt: ESC|2B", "Receipt: A" }, dir.Output("Printer1").Skip(3));
                Assert.True(printer.ReceiptPaperOK);
                dir.Input("Printer1", "RecEmpty=true");
                dir.Input("Printer1", "CoverOpen=true");
                // Status changes arrive asynchronously, so the test waits for the cover flag; by
                // then the paper also reads as not OK.
                Assert.True(PosFolder.WaitFor(() => printer.CoverOpen));
                Assert.False(printer.ReceiptPaperOK);
                printer.AddReceiptLine("B");
                bool printed = true;
                // With the cover open and the paper empty, Print shows one dialog and returns
                // false.
                Assert.Single(PosFolder.Answering(() => printed = printer.Print(0, 0)));
                Assert.False(printed);
                dir.Input("Printer1", "CoverOpen=false");
                dir.Input("Printer1", "RecEmpty=false");
                Assert.True(PosFolder.WaitFor(() => printer.ReceiptPaperOK));
                Assert.True(printer.Print(0, 0));
                // Line B, queued before the failed print, is printed once the cover and the paper
                // are cleared.
                Assert.Equal("Receipt: B", dir.Output("Printer1").Last());
                printer.CloseDevice();
            }
        }

        [Fact] // error path: the open cover is seen between prints; a print the device refuses is reported
               // and answered false, and its lines print once the cover is closed
        public void PrintingWithTheCoverOpenShowsThePrintingError()
        {
            using (var dir = new PosFolder("PosPrinter;Printer1;;CoverOpen=true"))
            {
                var printer = new PosPrinter();
                Assert.True(printer.OpenDevice("Printer1"));
                // The cover state from the settings is known right after opening, and the last
                // recorded call is Release, so the device is not held between prints.
                Assert.True(printer.CoverOpen);
                Assert.Equal("Release", dir.Output("Printer1").Last());
                printer.AddReceiptLine("Hello");
                bool printed = true;
                var shown = PosFolder.Answering(() => printed = printer.Print(0, 0));
                Assert.False(printed);
                // The dialog text joins a heading and the cause with a line feed, and no Hello
                // line reaches the device.
                Assert.Equal("Error printing\nThe printer cover is open", Assert.Single(shown));
                Assert.DoesNotContain(dir.Output("Printer1"), l => l.Contains("Hello"));
                dir.Input("Printer1", "CoverOpen=false");
                Assert.True(PosFolder.WaitFor(() => !printer.CoverOpen));
                Assert.True(printer.Print(0, 0));
                // The line kept from the refused print is written by the next Print.
                Assert.Contains("Receipt: Hello", dir.Output("Printer1"));
            }
        }

        [Fact] // error path: a device the folder does not list
        public void OpeningAnUnlistedDeviceSaysItDoesNotExist()
        {
            using (new PosFolder("LineDisplay;Display1"))
            {
                var display = new PosLineDisplay();
                var opened = new List<bool>();
                // One dialog is collected per call, across four different classes.
                var shown = PosFolder.Answering(() => opened.AddRange(new[] { display.OpenDevice("Display9"), new PosPrinter().OpenDevice("Printer9"),
                    new POSKeyLock().OpenDevice("Lock9"), new POSSmartCard().OpenDevice("Card9") }));
                Assert.Equal(new[] { false, false, false, false }, opened);
                // Each open returns false and shows the same message with its own device name.
                Assert.Equal(new[] { "Display9", "Printer9", "Lock9", "Card9" }.Select(d => "Device '" + d + "' does not exist. Please check your configuration"), shown);
            }
        }

        [Fact]
        public void KickOutOpensTheDrawerAndWaitReturnsWhenItCloses()
        {
            using (var dir = new PosFolder("CashDrawer;Drawer1"))
            {
                var drawer = new PosCashDrawer();
                Assert.True(drawer.OpenDevice("Drawer1"));
                Assert.True(drawer.KickOut(false));
                // Closes the drawer 300 ms later on a thread-pool task, so WaitForDrawerClosed
                // blocks until then.
                Task.Delay(300).ContinueWith(_ => dir.Input("Drawer1", "close"));
                drawer.WaitForDrawerClosed();
                var output = dir.Output("Drawer1");
                Assert.Contains("OpenDrawer", output);
                // DrawerClosed is third from the end: two more calls are recorded after it.
                Assert.Equal("DrawerClosed", output[output.Length - 3]);
                drawer.CloseDevice();
            }
        }

        [Fact]
        public void DisplayShowsOnlyTheRowsTheDisplayHas()
        {
            using (var dir = new PosFolder("LineDisplay;Display1;;DeviceRows=2"))
            {
                var display = new PosLineDisplay();
                Assert.True(display.OpenDevice("Display1"));
                // Four lines are passed, but DeviceRows=2 keeps the third and fourth off the
                // display. The display is cleared first, and rows start at 0, column 0.
                Assert.True(display.Display("one", "two", "three", "four"));
                Assert.Equal(new[] { "ClearText", "DisplayTextAt 0,0: one", "DisplayTextAt 1,0: two" }, dir.Output("Display1").Skip(3));
                display.CloseDevice();
            }
        }

        [Fact]
        public void SoundSetsToneOneAndSoundsIt()
        {
            using (var dir = new PosFolder("ToneIndicator;Tone1"))
            {
                var tone = new PosToneIndicator();
                Assert.True(tone.OpenDevice("Tone1"));
                Assert.True(tone.Sound(200, 880, 60));
                // The recorded call shows duration, pitch and volume in the order they were
                // passed.
                Assert.Equal("Sound duration=200 pitch=880 volume=60", dir.Output("Tone1").Last());
                tone.CloseDevice();
            }
        }

        [Fact]
        public void KeyLockEventsGoToTheLastRegisteredSessionOnly()
        {
            using (var dir = new PosFolder("Keylock;Lock1;;CapKeylockType=Electronic"))
            {
                var keyLock = new PosKeyLock();
                var events = new List<string>();
                keyLock.KeyPositionChangedEventHandler += (s, p) => { lock (events) events.Add(s + ":" + p); };
                Assert.True(keyLock.OpenDevice("Lock1"));
                // CapKeylockType=Electronic makes IsElectronic true.
                Assert.True(keyLock.IsElectronic);
                int first = keyLock.Register(0), session = keyLock.Register(0);
                dir.Input("Lock1", "position 2");
                dir.Input("Lock1", "key 0A1B");
                Assert.True(PosFolder.WaitFor(() => events.Count == 2));
                // Both events, the position change and the key, go only to the later session and
                // carry position 2.
                Assert.Equal(new[] { session + ":2", session + ":2" }, events);
                // The key event stores its value for ElectronicKeyValue.
                Assert.Equal("0A1B", keyLock.ElectronicKeyValue);
                keyLock.Unregister(session);
                keyLock.Unregister(first);
                dir.Input("Lock1", "position 3");
                Assert.True(PosFolder.WaitFor(() => keyLock.Position == 3));
                // With no session registered, the position still updates, but no event arrives
                // within 300 ms; WaitFor returns false on timeout.
                Assert.False(PosFolder.WaitFor(() => events.Count > 2, 300));
                keyLock.CloseDevice();
            }
        }

        [Fact]
        public void ScansReachTheLastRegisteredSessionAndThenThePreviousOne()
        {
            using (var dir = new PosFolder("Scanner;Scanner1"))
            {
                var scanner = new PosScanner();
                var events = new List<string>();
                scanner.DataReceivedEventHandler += (s, d) => { lock (events) events.Add(s + ":" + d); };
                Assert.True(scanner.OpenDevice("Scanner1"));
                int first = scanner.Register(0), second = scanner.Register(0);
                // Consecutive Register(0) calls give consecutive ids.
                Assert.Equal(first + 1, second);
                dir.Input("Scanner1", "scan ]E04001234567890");
                Assert.True(PosFolder.WaitFor(() => events.Count == 1));
                scanner.Unregister(second);
                dir.Input("Scanner1", "scan 42");
                Assert.True(PosFolder.WaitFor(() => events.Count == 2));
                // The first scan reaches the later session with its leading three characters
                // removed. After that session unregisters, the next scan goes to the earlier
                // session unchanged.
                Assert.Equal(new[] { second + ":4001234567890", first + ":42" }, events);
                scanner.Unregister(first);
                scanner.CloseDevice();
            }
        }

        [Fact]
        public void SwipeGivesTracksAndParsedFieldsAndWriteTracksWrites()
        {
            using (var dir = new PosFolder("Msr;Msr1"))
            {
                var msr = new PosMsr();
                var events = new List<string>();
                msr.ReadTracksEventHandler += (s, t1, t2, t3, t4) => { lock (events) events.Add(string.Join("|", s, t1, t2, t3, t4)); };
                msr.ReadDataEventHandler += (s, a, e, f, l) => { lock (events) events.Add(string.Join("|", s, a, e, f, l)); };
                // Register before OpenDevice gives 0.
                Assert.Equal(0, msr.Register(0));
                Assert.True(msr.OpenDevice("Msr1"));
                int session = msr.Register(0);
                dir.Input("Msr1", "swipe %B4111111111111111^MUSTERMANN/MAX^2712101?|;4111111111111111=2712101?||");
                Assert.True(PosFolder.WaitFor(() => events.Count == 2));
                // The first event passes the swipe split at '|' into four tracks, the last two of
                // them empty. The second event passes the fields parsed from the swipe, as the
                // expected strings give them.
                Assert.Equal(new[] { session + "|%B4111111111111111^MUSTERMANN/MAX^2712101?|;4111111111111111=2712101?||",
                    session + "|4111111111111111|2712|MAX|MUSTERMANN" }, events);
                int second = msr.Register(0);
                msr.Register(session);
                // Registering an existing session again leaves the sequence alone: the next new id
                // is one above second.
                Assert.Equal(second + 1, msr.Register(0));
                Assert.True(msr.WriteTracks("T1", null, "T3", "", 1000));
                // The null track is written as empty, and the tracks are joined with '|'.
                Assert.Equal("WriteTracks T1||T3|", dir.Output("Msr1").Last());
                msr.CloseDevice();
            }
        }

        [Fact]
        public void CardDataReachesTheSessionAndWriteDataStores()
        {
            using (var dir = new PosFolder("SmartCardRW;Card1"))
            {
                var card = new PosSmartCard();
                var events = new List<string>();
                card.DataReceivedEventHandler += (s, d) => { lock (events) events.Add(s + ":" + d); };
                Assert.True(card.OpenDevice("Card1"));
                int first = card.Register(0), session = card.Register(0);
                dir.Input("Card1", "card Kunde 4711");
                Assert.True(PosFolder.WaitFor(() => events.Count == 1));
                Assert.True(card.WriteData("Bonus 12"));
                // Only the later of the two sessions receives the card data.
                Assert.Equal(new[] { session + ":Kunde 4711" }, events);
                Assert.Equal("WriteData StoreData: Bonus 12", dir.Output("Card1").Last());
                card.Unregister(session);
                card.Unregister(first);
                dir.Input("Card1", "card Gast");
                // With both sessions unregistered the card is not read: no second ReadData line
                // appears within 300 ms.
                Assert.False(PosFolder.WaitFor(() => dir.Output("Card1").Count(l => l.StartsWith("ReadData")) > 1, 300));
                session = card.Register(0);
                dir.Input("Card1", "card Kunde 12");
                Assert.True(PosFolder.WaitFor(() => events.Count == 2));
                // A session registered afterwards receives the next card.
                Assert.Equal(session + ":Kunde 12", events[1]);
                card.Unregister(session);
                card.CloseDevice();
            }
        }

        [Fact] // scanner and smart card, second generation: the decoded label, no card read while no session is registered, a reader claimed elsewhere
        public void SecondGenerationScannerSendsTheLabelAndTheCardWaitsForASession()
        {
            using (var dir = new PosFolder("Scanner;Scanner1", "SmartCardRW;Card1"))
            {
                var scanner = new POSScanner();
                var card = new POSSmartCard();
                var events = new List<string>();
                scanner.DataReceived += (s, d) => { lock (events) events.Add(s + ":" + d); };
                card.DataReceived += (s, d) => { lock (events) events.Add(s + ":" + d); };
                Assert.True(scanner.OpenDevice("Scanner1") && card.OpenDevice("Card1"));
                int scanSession = scanner.Register(0);
                dir.Input("Scanner1", "scan ]E04001234567890");
                Assert.True(PosFolder.WaitFor(() => events.Count == 1));
                // Registering and at once unregistering leaves no session, so the card below is
                // not read.
                card.Unregister(card.Register(0));
                dir.Input("Card1", "card Gast");
                Assert.False(PosFolder.WaitFor(() => dir.Output("Card1").Any(l => l.StartsWith("ReadData")), 300));
                int cardSession = card.Register(0);
                dir.Input("Card1", "card Kunde 12");
                Assert.True(PosFolder.WaitFor(() => events.Count == 2));
                Assert.Equal(new[] { scanSession + ":4001234567890", cardSession + ":Kunde 12" }, events);
                bool opened = true;
                // A second instance cannot open the reader already claimed here; it shows one
                // dialog and returns false.
                Assert.Single(PosFolder.Answering(() => opened = new POSSmartCard().OpenDevice("Card1")));
                Assert.False(opened);
                scanner.Unregister(scanSession);
                card.Unregister(cardSession);
                scanner.CloseDevice();
                card.CloseDevice();
            }
        }

        [Fact] // key lock, scanner, stripe reader and smart card, both generations (PosMsr: in its test): a new session's id is above every registered one, also after an older one re-registered
        public void NewSessionIdsAreAboveEveryRegisteredOne()
        {
            using (new PosFolder("Keylock;Lock1", "Keylock;Lock2", "Scanner;Scanner1", "Scanner;Scanner2", "Msr;Msr2", "SmartCardRW;Card1", "SmartCardRW;Card2"))
            {
                var keyLock = new PosKeyLock(); var keyLock2 = new POSKeyLock(); var scanner = new PosScanner(); var scanner2 = new POSScanner();
                var msr2 = new POSMsr(); var card = new PosSmartCard(); var card2 = new POSSmartCard();
                Assert.True(keyLock.OpenDevice("Lock1") && keyLock2.OpenDevice("Lock2") && scanner.OpenDevice("Scanner1") && scanner2.OpenDevice("Scanner2")
                    && msr2.OpenDevice("Msr2") && card.OpenDevice("Card1") && card2.OpenDevice("Card2"));
                // Each pair binds one device's Register and Unregister, so the same sequence runs
                // for all seven devices.
                foreach (var (register, unregister) in new (Func<int, int>, Action<int>)[] { (keyLock.Register, keyLock.Unregister), (keyLock2.Register, keyLock2.Unregister),
                    (scanner.Register, scanner.Unregister), (scanner2.Register, scanner2.Unregister), (msr2.Register, msr2.Unregister),
                    (card.Register, card.Unregister), (card2.Register, card2.Unregister) })
                {
                    int first = register(0), second = register(0);
                    // Registers first again, which must not pull the next new id back below
                    // second.
                    register(first);
                    int third = register(0);
                    Assert.Equal(second + 1, third);
                    foreach (int id in new[] { first, second, third }) unregister(id);
                }
                keyLock.CloseDevice(); keyLock2.CloseDevice(); scanner.CloseDevice(); scanner2.CloseDevice();
                msr2.CloseDevice(); card.CloseDevice(); card2.CloseDevice();
            }
        }
    }
}
