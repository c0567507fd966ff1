// Stand-in for POS for .NET (Microsoft.PointOfService): the device classes the callers use, each
// acting on a simulated device (see PosExplorer.cs and PosCommon.cs). Output devices append what
// they did to <ServiceObjectName>.out; input devices raise their events from lines appended to
// <ServiceObjectName>.in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;

namespace Microsoft.PointOfService
{
    public enum PrinterStation { None = 0, Journal = 1, Receipt = 2, Slip = 4 }
    public enum PrinterTransactionControl { Transaction = 11, Normal = 12 }
    public enum KeylockType { Standard, Electronic }
    public enum SmartCardReadAction { Data = 1, ReadData = Data }
    public enum SmartCardWriteAction { StoreData = 1 }

    /// <summary>Options: CapRecEmptySensor, CapCoverSensor, CapJrnPresent, CapSlpPresent, RecLinesToPaperCut, CharacterSetList; state RecEmpty, CoverOpen.</summary>
    public class PosPrinter : PosCommon
    {
        readonly List<string> transaction = new List<string>();
        PrinterStation transactionStations;
        int characterSet = -1;

        public bool CapRecEmptySensor { get { return Flag("CapRecEmptySensor", true); } }
        public bool CapCoverSensor { get { return Flag("CapCoverSensor", true); } }
        public bool CapJrnPresent { get { return Flag("CapJrnPresent", false); } }
        public bool CapSlpPresent { get { return Flag("CapSlpPresent", false); } }
        public bool RecEmpty { get { AssertEnabled(); return Flag("RecEmpty", false); } }
        public bool CoverOpen { get { AssertEnabled(); return Flag("CoverOpen", false); } }
        public int RecLinesToPaperCut { get { return Number("RecLinesToPaperCut", 3); } }
        public bool AsyncMode { get; set; }
        public int[] CharacterSetList { get { return Option("CharacterSetList", "437,850,858,1252").Split(',').Select(c => int.Parse(c, CultureInfo.InvariantCulture)).ToArray(); } }

        public int CharacterSet
        {
            get { return characterSet < 0 ? CharacterSetList[0] : characterSet; }
            set
            {
                AssertEnabled();
                if (!CharacterSetList.Contains(value)) throw new PosControlException("Character set not supported: " + value, ErrorCode.Illegal);
                characterSet = value;
                Log("CharacterSet " + value);
            }
        }

        public void PrintNormal(PrinterStation station, string data)
        {
            CheckStation(station);
            Output(station, data, (transactionStations & station) != 0);
        }

        public void PrintImmediate(PrinterStation station, string data)
        {
            CheckStation(station);
            Output(station, data, false);
        }

        /// <summary>Cuts the receipt by percentage (100 a full cut).</summary>
        public void CutPaper(int percentage)
        {
            CheckStation(PrinterStation.Receipt);
            if (percentage < 0 || percentage > 100) throw new PosControlException("Illegal cut percentage " + percentage, ErrorCode.Illegal);
            Record("CutPaper " + percentage, (transactionStations & PrinterStation.Receipt) != 0);
        }

        /// <summary>Transaction buffers the station's output until Normal prints it at once.</summary>
        public void TransactionPrint(PrinterStation station, PrinterTransactionControl control)
        {
            CheckStation(station);
            if (control == PrinterTransactionControl.Transaction) transactionStations |= station;
            else
            {
                transactionStations &= ~station;
                if (transactionStations == PrinterStation.None)
                {
                    foreach (string line in transaction) Log(line);
                    transaction.Clear();
                }
            }
        }

        public void ClearOutput()
        {
            AssertOpen();
            transaction.Clear();
            transactionStations = PrinterStation.None;
        }

        void CheckStation(PrinterStation station)
        {
            AssertEnabled();
            if ((station == PrinterStation.Journal && !CapJrnPresent) || (station == PrinterStation.Slip && !CapSlpPresent))
                throw new PosControlException("The printer has no " + station + " station", ErrorCode.Illegal);
            if (Flag("CoverOpen", false)) throw new PosControlException("The printer cover is open", ErrorCode.Extended);
            if (station == PrinterStation.Receipt && Flag("RecEmpty", false)) throw new PosControlException("The receipt paper is empty", ErrorCode.Extended);
        }

        void Output(PrinterStation station, string data, bool buffered)
        {
            string text = (data ?? "").EndsWith("\n") ? data.Substring(0, data.Length - 1) : data ?? "";
            foreach (string line in text.Split('\n')) Record(station + ": " + line, buffered);
            Count("LinesPrintedCount", true);
        }

        void Record(string line, bool buffered)
        {
            if (buffered) transaction.Add(line);
            else Log(line);
        }
    }

    /// <summary>Options: DeviceRows (2), DeviceColumns (20).</summary>
    public class LineDisplay : PosCommon
    {
        public int DeviceRows { get { return Number("DeviceRows", 2); } }
        public int DeviceColumns { get { return Number("DeviceColumns", 20); } }

        public void ClearText()
        {
            AssertEnabled();
            Log("ClearText");
        }

        public void DisplayTextAt(int row, int column, string data)
        {
            AssertEnabled();
            if (row < 0 || row >= DeviceRows || column < 0 || column >= DeviceColumns)
                throw new PosControlException(string.Format(CultureInfo.InvariantCulture, "Row {0}, column {1} is outside the display", row, column), ErrorCode.Illegal);
            string text = data ?? "";
            if (text.Length > DeviceColumns - column) text = text.Substring(0, DeviceColumns - column);
            Log(string.Format(CultureInfo.InvariantCulture, "DisplayTextAt {0},{1}: {2}", row, column, text));
        }
    }

    public class ToneIndicator : PosCommon
    {
        public int Tone1Duration { get; set; }
        public int Tone1Pitch { get; set; }
        public int Tone1Volume { get; set; }

        public void SoundImmediate()
        {
            AssertEnabled();
            if (Tone1Duration <= 0 || Tone1Volume < 0 || Tone1Volume > 100)
                throw new PosControlException("Illegal tone: duration must be positive and volume 0 to 100", ErrorCode.Illegal);
            Log(string.Format(CultureInfo.InvariantCulture, "Sound duration={0} pitch={1} volume={2}", Tone1Duration, Tone1Pitch, Tone1Volume));
        }
    }

    /// <summary>Input "close" (or "open") moves the drawer; state DrawerOpened.</summary>
    public class CashDrawer : PosCommon
    {
        public const int StatusDrawerClosed = 0;
        public const int StatusDrawerOpen = 1;

        public bool DrawerOpened { get { return Flag("DrawerOpened", false); } }

        public void OpenDrawer()
        {
            AssertEnabled();
            Log("OpenDrawer");
            Move(true);
        }

        /// <summary>Blocks until the drawer is closed; after beepTimeout ms it beeps (logged) every beepDuration + beepDelay ms.</summary>
        public void WaitForDrawerClose(int beepTimeout, int beepFrequency, int beepDuration, int beepDelay)
        {
            AssertEnabled();
            DateTime beep = DateTime.Now.AddMilliseconds(beepTimeout);
            while (DrawerOpened)
            {
                if (DateTime.Now >= beep)
                {
                    // This stub only writes the beep to its log, while a real cash drawer sounds a
                    // tone at beepFrequency for beepDuration milliseconds.
                    Log(string.Format(CultureInfo.InvariantCulture, "Beep frequency={0} duration={1}", beepFrequency, beepDuration));
                    beep = DateTime.Now.AddMilliseconds(Math.Max(1, beepDuration + beepDelay));
                }
                Thread.Sleep(20);
            }
            Log("DrawerClosed");
        }

        protected override bool OnInput(string command, string argument)
        {
            if (command.Equals("close", StringComparison.OrdinalIgnoreCase)) { Move(false); return true; }
            if (command.Equals("open", StringComparison.OrdinalIgnoreCase)) { Move(true); return true; }
            return base.OnInput(command, argument);
        }

        void Move(bool open)
        {
            if (DrawerOpened == open) return;
            SetOption("DrawerOpened", open.ToString());
            QueueStatus(open ? StatusDrawerOpen : StatusDrawerClosed);
        }
    }

    /// <summary>
    /// Input "position N" turns the key, "key VALUE" presents an electronic key. Option
    /// CapKeylockType (Standard/Electronic). A key lock is shared: it is enabled without a claim.
    /// </summary>
    public class Keylock : PosCommon
    {
        int position = 1;
        byte[] key = new byte[0];

        protected override bool Sharable { get { return true; } }

        public KeylockType CapKeylockType { get { return (KeylockType)Enum.Parse(typeof(KeylockType), Option("CapKeylockType", "Standard"), true); } }
        public int KeyPosition { get { AssertEnabled(); return position; } }
        public byte[] ElectronicKeyValue { get { AssertEnabled(); return key; } }

        protected override bool OnInput(string command, string argument)
        {
            switch (command.ToLowerInvariant())
            {
                case "position":
                    position = int.Parse(argument, CultureInfo.InvariantCulture);
                    QueueStatus(position);
                    return true;
                case "key":
                    if (CapKeylockType != KeylockType.Electronic) return false;
                    key = Encoding.ASCII.GetBytes(argument.Trim());
                    QueueStatus(position);
                    return true;
            }
            return base.OnInput(command, argument);
        }
    }

    /// <summary>
    /// Input "scan DATA" reads a label; DATA is what the scanner sends, optionally headed by an AIM
    /// symbology identifier ("]" and two characters, e.g. "]E0" for EAN-13). With DecodeData,
    /// ScanDataLabel holds the label without it.
    /// </summary>
    public class Scanner : PosCommon
    {
        public bool DecodeData { get; set; }
        public byte[] ScanData { get; private set; }
        public byte[] ScanDataLabel { get; private set; }

        protected override bool OnInput(string command, string argument)
        {
            if (!command.Equals("scan", StringComparison.OrdinalIgnoreCase)) return base.OnInput(command, argument);
            byte[] data = Encoding.ASCII.GetBytes(argument.Trim());
            QueueData(() =>
            {
                ScanData = data;
                ScanDataLabel = !DecodeData ? new byte[0] : data.Length >= 3 && data[0] == (byte)']' ? data.Skip(3).ToArray() : data;
            });
            return true;
        }
    }

    /// <summary>
    /// Input "swipe TRACK1|TRACK2|TRACK3|TRACK4" reads a card. With DecodeData the fields come from
    /// track 1 ("B" account "^" SURNAME/FIRST "^" YYMM ...) or else track 2 (account "=" YYMM ...).
    /// </summary>
    public class Msr : PosCommon
    {
        public bool DecodeData { get; set; }
        public byte[] Track1Data { get; private set; }
        public byte[] Track2Data { get; private set; }
        public byte[] Track3Data { get; private set; }
        public byte[] Track4Data { get; private set; }
        public string AccountNumber { get; private set; }
        public string ExpirationDate { get; private set; }
        public string FirstName { get; private set; }
        public string Surname { get; private set; }

        public void WriteTracks(byte[] track1, byte[] track2, byte[] track3, byte[] track4, int timeout)
        {
            AssertEnabled();
            Log("WriteTracks " + string.Join("|", new[] { track1, track2, track3, track4 }.Select(t => Encoding.ASCII.GetString(t ?? new byte[0]))));
        }

        protected override bool OnInput(string command, string argument)
        {
            if (!command.Equals("swipe", StringComparison.OrdinalIgnoreCase)) return base.OnInput(command, argument);
            string[] tracks = (argument.Trim() + "|||").Split('|');
            QueueData(() =>
            {
                Track1Data = Encoding.ASCII.GetBytes(tracks[0]);
                Track2Data = Encoding.ASCII.GetBytes(tracks[1]);
                Track3Data = Encoding.ASCII.GetBytes(tracks[2]);
                Track4Data = Encoding.ASCII.GetBytes(tracks[3]);
                AccountNumber = ExpirationDate = FirstName = Surname = "";
                if (DecodeData) Decode(tracks[0].Trim('%', '?'), tracks[1].Trim(';', '?'));
            });
            return true;
        }

        void Decode(string track1, string track2)
        {
            string[] t1 = track1.Split('^');
            if (t1.Length >= 3 && t1[0].Length > 1)
            {
                AccountNumber = t1[0].Substring(1);
                string[] name = t1[1].Split('/');
                Surname = name[0].Trim();
                FirstName = name.Length > 1 ? name[1].Trim() : "";
                ExpirationDate = t1[2].Length >= 4 ? t1[2].Substring(0, 4) : "";
            }
            else if (track2.Contains("="))
            {
                AccountNumber = track2.Substring(0, track2.IndexOf('='));
                string rest = track2.Substring(track2.IndexOf('=') + 1);
                ExpirationDate = rest.Length >= 4 ? rest.Substring(0, 4) : "";
            }
        }
    }

    /// <summary>Input "card DATA" inserts a card holding DATA; WriteData stores onto the card.</summary>
    public class SmartCardRW : PosCommon
    {
        byte[] card;

        public byte[] ReadData(SmartCardReadAction action, byte[] data)
        {
            AssertEnabled();
            if (card == null) throw new PosControlException("No card in the reader", ErrorCode.NoHardware);
            Log("ReadData " + action);
            return (byte[])card.Clone();
        }

        public void WriteData(SmartCardWriteAction action, byte[] data)
        {
            AssertEnabled();
            if (card == null) throw new PosControlException("No card in the reader", ErrorCode.NoHardware);
            card = (byte[])(data ?? new byte[0]).Clone();
            Log("WriteData " + action + ": " + Encoding.ASCII.GetString(card));
        }

        protected override bool OnInput(string command, string argument)
        {
            if (command.Equals("remove", StringComparison.OrdinalIgnoreCase)) { card = null; return true; }
            if (!command.Equals("card", StringComparison.OrdinalIgnoreCase)) return base.OnInput(command, argument);
            byte[] data = Encoding.ASCII.GetBytes(argument.Trim());
            QueueData(() => card = data);
            return true;
        }
    }

    // The devices of the Opos part: the common members, status and DirectIO events only.
    public class Belt : PosCommon { }
    public class BillDispenser : PosCommon { }
    public class CoinDispenser : PosCommon { }
    public class ItemDispenser : PosCommon { }
    public class MotionSensor : PosCommon { }

    /// <summary>Lights are shared: they are enabled without a claim.</summary>
    public class Lights : PosCommon
    {
        protected override bool Sharable { get { return true; } }
    }
}
