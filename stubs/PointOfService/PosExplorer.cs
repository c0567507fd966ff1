// Stand-in for POS for .NET (Microsoft.PointOfService): device discovery. The devices are
// simulated: the folder named by the environment variable POS_DEVICES holds devices.txt, one
// device a line: Type;ServiceObjectName;LogicalName,LogicalName;Option=Value;...
// (# starts a comment). Each device appends what it did to <ServiceObjectName>.out there and
// takes input (events, state changes) from lines appended to <ServiceObjectName>.in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.PointOfService
{
    [Flags]
    public enum DeviceCompatibilities
    {
        Opos = 1,
        CompatibilityLevel1 = 2,
        OposAndCompatibilityLevel1 = Opos | CompatibilityLevel1,
    }

    /// <summary>
    /// Lists fewer categories than the POS for .NET DeviceType, which also names ones such as Scale
    /// and FiscalPrinter.
    /// </summary>
    public static class DeviceType
    {
        public const string Belt = "Belt";
        public const string BillDispenser = "BillDispenser";
        public const string CashDrawer = "CashDrawer";
        public const string CoinDispenser = "CoinDispenser";
        public const string ItemDispenser = "ItemDispenser";
        public const string Keylock = "Keylock";
        public const string Lights = "Lights";
        public const string LineDisplay = "LineDisplay";
        public const string MotionSensor = "MotionSensor";
        public const string Msr = "Msr";
        public const string PosPrinter = "PosPrinter";
        public const string Scanner = "Scanner";
        public const string SmartCardRW = "SmartCardRW";
        public const string ToneIndicator = "ToneIndicator";

        /// <summary>The UnifiedPOS device categories in alphabetical order; ToString() is the name passed to GetDevices.</summary>
        public enum DeviceTypeValue
        {
            Belt, BillAcceptor, BillDispenser, Biometrics, BumpBar, CashChanger, CashDrawer, Cat, CheckScanner,
            CoinAcceptor, CoinDispenser, ElectronicJournal, ElectronicValueRW, FiscalPrinter, Gate, HardTotals,
            ImageScanner, ItemDispenser, Keylock, Lights, LineDisplay, Micr, MotionSensor, Msr, PinPad, PointCardRW,
            PosKeyboard, PosPower, PosPrinter, RemoteOrderDisplay, RFIDScanner, Scale, Scanner, SignatureCapture,
            SmartCardRW, ToneIndicator, Unknown
        }
    }

    /// <summary>
    /// Carries fewer members than the POS for .NET DeviceInfo, which also reports such things as
    /// IsDefault and ManufacturerName, while Options and Folder exist only in this stub.
    /// </summary>
    public class DeviceInfo
    {
        public string Type { get; internal set; }
        public string ServiceObjectName { get; internal set; }
        public string[] LogicalNames { get; internal set; }
        public string Description { get; internal set; }
        public DeviceCompatibilities Compatibility { get; internal set; }
        internal Dictionary<string, string> Options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal string Folder;
    }

    public class DeviceCollection : IEnumerable
    {
        readonly List<DeviceInfo> items;
        internal DeviceCollection(IEnumerable<DeviceInfo> devices) { items = devices.ToList(); }
        public int Count { get { return items.Count; } }
        public DeviceInfo this[int index] { get { return items[index]; } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class PosExplorer
    {
        public const string FolderVariable = "POS_DEVICES";
        public const string ListFile = "devices.txt";

        /// <summary>Reads the device list afresh on each call, so devices added to the file show up.</summary>
        public DeviceCollection GetDevices(string type)
        {
            return GetDevices(type, DeviceCompatibilities.OposAndCompatibilityLevel1);
        }

        public DeviceCollection GetDevices(string type, DeviceCompatibilities compatibility)
        {
            return new DeviceCollection(ReadList().Where(d => string.Equals(d.Type, type, StringComparison.OrdinalIgnoreCase)
                && (d.Compatibility & compatibility) != 0));
        }

        public PosDevice CreateInstance(DeviceInfo device)
        {
            if (device == null) throw new ArgumentNullException("device");
            // POS for .NET loads the service object registered for the device, whereas here the
            // class is found by matching the device type to the name of a non-abstract PosCommon
            // subclass in this assembly.
            Type type = typeof(PosCommon).Assembly.GetTypes().FirstOrDefault(t => t.IsSubclassOf(typeof(PosCommon)) && !t.IsAbstract
                && string.Equals(t.Name, device.Type, StringComparison.OrdinalIgnoreCase));
            if (type == null) throw new PosException(string.Format("No service object for device type {0}", device.Type));
            PosCommon instance = (PosCommon)Activator.CreateInstance(type, true);
            instance.Attach(device);
            return instance;
        }

        static IEnumerable<DeviceInfo> ReadList()
        {
            string folder = Environment.GetEnvironmentVariable(FolderVariable);
            if (string.IsNullOrEmpty(folder)) yield break;
            string list = Path.Combine(folder, ListFile);
            if (!File.Exists(list)) yield break;
            foreach (string raw in File.ReadAllLines(list))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] fields = line.Split(';').Select(f => f.Trim()).ToArray();
                if (fields.Length < 2 || fields[0].Length == 0 || fields[1].Length == 0) continue;
                DeviceInfo info = new DeviceInfo
                {
                    Type = fields[0],
                    ServiceObjectName = fields[1],
                    LogicalNames = fields.Length > 2 ? fields[2].Split(',').Select(n => n.Trim()).Where(n => n.Length > 0).ToArray() : new string[0],
                    Compatibility = DeviceCompatibilities.CompatibilityLevel1,
                    Folder = folder,
                };
                foreach (string option in fields.Skip(3))
                {
                    int eq = option.IndexOf('=');
                    if (eq > 0) info.Options[option.Substring(0, eq).Trim()] = option.Substring(eq + 1).Trim();
                }
                string value;
                if (info.Options.TryGetValue("Compatibility", out value))
                    info.Compatibility = (DeviceCompatibilities)Enum.Parse(typeof(DeviceCompatibilities), value, true);
                info.Description = info.Options.TryGetValue("Description", out value) ? value : "Simulated " + info.Type;
                yield return info;
            }
        }
    }
}
