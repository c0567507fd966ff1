// Stand-in for POS for .NET (Microsoft.PointOfService): the common device base with the
// UnifiedPOS state model (open, claim, enable), events, health check, DirectIO, firmware and
// statistics, acting on a simulated device (see PosExplorer.cs for its files).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Microsoft.PointOfService
{
    public enum ControlState { Closed, Idle, Busy, Error }
    /// <summary>
    /// Members here number 0, 1, 2 and so on in declaration order, whereas in POS for .NET they
    /// carry the UnifiedPOS result codes (Success 0, Closed 101 and upwards), so casting a code to
    /// int gives different numbers.
    /// </summary>
    public enum ErrorCode { Success, Closed, Claimed, NotClaimed, NoService, Disabled, Illegal, NoHardware, Offline, NoExist, Exists, Failure, Timeout, Busy, Extended }
    public enum HealthCheckLevel { Internal = 1, External = 2, Interactive = 3 }
    public enum CompareFirmwareResult { Older, Same, Newer, Different, Unknown }
    public enum PowerReporting { None, Standard, Advanced }
    public enum StatisticCategories { All, DescriptionList, DeviceStatus, PowerStatus }

    public class PosException : Exception
    {
        public PosException(string message) : base(message) { }
        public PosException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Holds only ErrorCode, while the POS for .NET exception also exposes ErrorCodeExtended, which
    /// this stub lacks.
    /// </summary>
    public class PosControlException : PosException
    {
        public ErrorCode ErrorCode { get; private set; }
        public PosControlException(string message, ErrorCode errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    public class StatusUpdateEventArgs : EventArgs
    {
        public StatusUpdateEventArgs(int status) { Status = status; }
        public int Status { get; private set; }
    }

    public class DataEventArgs : EventArgs
    {
        public DataEventArgs(int status) { Status = status; }
        public int Status { get; private set; }
    }

    public class DirectIOEventArgs : EventArgs
    {
        public DirectIOEventArgs(int eventNumber, int data, object obj) { EventNumber = eventNumber; Data = data; Object = obj; }
        public int EventNumber { get; private set; }
        public int Data { get; private set; }
        public object Object { get; private set; }
    }

    public struct DirectIOData
    {
        public DirectIOData(int data, object obj) : this() { Data = data; Object = obj; }
        public int Data { get; private set; }
        public object Object { get; private set; }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{0} {1}", Data, Object); }
    }

    public delegate void StatusUpdateEventHandler(object sender, StatusUpdateEventArgs e);
    public delegate void DataEventHandler(object sender, DataEventArgs e);
    public delegate void DirectIOEventHandler(object sender, DirectIOEventArgs e);

    public abstract class PosDevice
    {
    }

    /// <summary>
    /// One simulated device. Output goes to &lt;ServiceObjectName&gt;.out; while the device is open,
    /// lines appended to &lt;ServiceObjectName&gt;.in are read: "Name=Value" changes the device state,
    /// "status N" raises StatusUpdateEvent, "directio N DATA TEXT" raises DirectIOEvent, and each
    /// device class reads its own commands (see OnInput).
    /// </summary>
    public abstract class PosCommon : PosDevice
    {
        static readonly Dictionary<string, PosCommon> claims = new Dictionary<string, PosCommon>(StringComparer.OrdinalIgnoreCase);
        readonly object sync = new object();
        readonly object polling = new object();
        readonly Queue<Action> pendingData = new Queue<Action>();
        readonly Queue<Action> pendingStatus = new Queue<Action>();
        readonly Dictionary<string, long> statistics = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        DeviceInfo info;
        Timer poller;
        long inputOffset;
        bool enabled;
        bool dataEventEnabled;

        public event StatusUpdateEventHandler StatusUpdateEvent;
        public event DirectIOEventHandler DirectIOEvent;
        public event DataEventHandler DataEvent;

        internal void Attach(DeviceInfo device) { info = device; }

        protected DeviceInfo Info { get { return info; } }

        public ControlState State { get; private set; }
        public bool Claimed { get; private set; }
        public bool FreezeEvents { get; set; }
        public string DeviceName { get { return Option("DeviceName", info.ServiceObjectName + " (" + info.Description + ")"); } }
        public string CheckHealthText { get; private set; }
        /// <summary>
        /// These four capabilities are fixed at true for every device here, whereas in POS for .NET
        /// each service object reports its own.
        /// </summary>
        public bool CapCompareFirmwareVersion { get { return true; } }
        public bool CapUpdateFirmware { get { return true; } }
        public bool CapStatisticsReporting { get { return true; } }
        public bool CapUpdateStatistics { get { return true; } }
        public PowerReporting CapPowerReporting { get { return (PowerReporting)Enum.Parse(typeof(PowerReporting), Option("CapPowerReporting", "Standard"), true); } }

        /// <summary>Exclusive devices must be claimed before they are enabled.</summary>
        public bool DeviceEnabled
        {
            get { return enabled; }
            set
            {
                AssertOpen();
                if (!Claimed && !Sharable) throw new PosControlException("The device is not claimed", ErrorCode.NotClaimed);
                if (enabled != value) Log(value ? "Enable" : "Disable");
                enabled = value;
                Count("DeviceEnabledCount", value);
            }
        }

        public bool DataEventEnabled
        {
            get { return dataEventEnabled; }
            set { dataEventEnabled = value; }
        }

        /// <summary>Devices that need no claim (set Sharable=true in devices.txt).</summary>
        protected virtual bool Sharable { get { return Flag("Sharable", false); } }

        public void Open()
        {
            if (State != ControlState.Closed) throw new PosControlException("The device is already open", ErrorCode.Illegal);
            string input = InputFile;
            try
            {
                File.AppendAllText(OutputFile, "");
                inputOffset = File.Exists(input) ? new FileInfo(input).Length : 0;
            }
            catch (Exception e)
            {
                throw new PosControlException("The device cannot be reached: " + e.Message, ErrorCode.NoHardware);
            }
            State = ControlState.Idle;
            Log("Open");
            poller = new Timer(Poll, null, 50, 50);
        }

        public void Close()
        {
            if (State == ControlState.Closed) throw new PosControlException("The device is not open", ErrorCode.Closed);
            if (enabled) DeviceEnabled = false;
            if (Claimed) Release();
            poller.Dispose();
            poller = null;
            State = ControlState.Closed;
            Log("Close");
        }

        /// <summary>Waits up to timeout ms (-1: for ever) for another holder to release the device.</summary>
        public void Claim(int timeout)
        {
            AssertOpen();
            DateTime end = DateTime.Now.AddMilliseconds(timeout < 0 ? int.MaxValue : timeout);
            while (true)
            {
                lock (claims)
                {
                    PosCommon holder;
                    if (!claims.TryGetValue(info.ServiceObjectName, out holder) || holder == this || holder.State == ControlState.Closed)
                    {
                        claims[info.ServiceObjectName] = this;
                        if (!Claimed) Log("Claim");
                        Claimed = true;
                        return;
                    }
                }
                if (DateTime.Now >= end) throw new PosControlException("The device is claimed by another instance", ErrorCode.Claimed);
                Thread.Sleep(10);
            }
        }

        /// <summary>Releasing a device that is not claimed does nothing.</summary>
        public void Release()
        {
            AssertOpen();
            if (!Claimed) return;
            if (enabled) DeviceEnabled = false;
            lock (claims) claims.Remove(info.ServiceObjectName);
            Claimed = false;
            Log("Release");
        }

        public string CheckHealth(HealthCheckLevel level)
        {
            AssertEnabled();
            bool ok = Directory.Exists(info.Folder) && !Flag("Offline", false);
            CheckHealthText = string.Format(CultureInfo.InvariantCulture, "{0} HCheck: {1}", level, ok ? "Successful" : "Offline");
            Log("CheckHealth " + level);
            return CheckHealthText;
        }

        /// <summary>The simulated device takes every command: it logs it and hands data and object back.</summary>
        public DirectIOData DirectIO(int command, int data, object obj)
        {
            AssertEnabled();
            Log(string.Format(CultureInfo.InvariantCulture, "DirectIO {0} {1} {2}", command, data, obj));
            Count("DirectIOCount", true);
            return new DirectIOData(data, obj);
        }

        /// <summary>A firmware file's first line is its version; the device's is the option Firmware (1.0).</summary>
        public CompareFirmwareResult CompareFirmwareVersion(string firmwareFileName)
        {
            AssertEnabled();
            Version file, device;
            if (!Version.TryParse(ReadFirmware(firmwareFileName), out file) || !Version.TryParse(Option("Firmware", "1.0"), out device))
                return CompareFirmwareResult.Unknown;
            int c = file.CompareTo(device);
            return c == 0 ? CompareFirmwareResult.Same : c < 0 ? CompareFirmwareResult.Older : CompareFirmwareResult.Newer;
        }

        public void UpdateFirmware(string firmwareFileName)
        {
            AssertEnabled();
            string version = ReadFirmware(firmwareFileName);
            lock (sync) info.Options["Firmware"] = version;
            Log("UpdateFirmware " + version);
        }

        string ReadFirmware(string fileName)
        {
            if (!File.Exists(fileName)) throw new PosControlException("Firmware file not found: " + fileName, ErrorCode.NoExist);
            return (File.ReadLines(fileName).FirstOrDefault() ?? "").Trim();
        }

        /// <summary>Counters the device keeps (Name=Value pairs), in the form "&lt;Category&gt;Name=Value;...&lt;/Category&gt;".</summary>
        public string RetrieveStatistics(StatisticCategories categories)
        {
            AssertEnabled();
            lock (sync)
            {
                var pairs = new List<string> { "DeviceCategory=" + info.Type, "ServiceObjectName=" + info.ServiceObjectName, "Firmware=" + Option("Firmware", "1.0") };
                if (categories != StatisticCategories.DescriptionList)
                    pairs = (categories == StatisticCategories.All ? pairs : new List<string>())
                        .Concat(statistics.OrderBy(s => s.Key).Select(s => s.Key + "=" + s.Value.ToString(CultureInfo.InvariantCulture))).ToList();
                // POS for .NET returns statistics as a UnifiedPOS XML document, whereas this stub
                // returns only the category name wrapped around semicolon-separated Name=Value
                // pairs.
                return string.Format("<{0}>{1}</{0}>", categories, string.Join(";", pairs));
            }
        }

        /// <summary>value is a number for every counter, or "Name=Value;..." for the counters named.</summary>
        public void UpdateStatistics(StatisticCategories statistics, object value)
        {
            AssertEnabled();
            lock (sync)
            {
                string text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
                if (text.Contains("="))
                    foreach (string pair in text.Split(';').Where(p => p.Contains("=")))
                        this.statistics[pair.Split('=')[0].Trim()] = long.Parse(pair.Split('=')[1].Trim(), CultureInfo.InvariantCulture);
                else
                    foreach (string key in this.statistics.Keys.ToList()) this.statistics[key] = long.Parse(text, CultureInfo.InvariantCulture);
            }
            Log("UpdateStatistics " + statistics + " " + value);
        }

        /// <summary>Resets the named counters (comma separated); an empty name resets all.</summary>
        public void ResetStatistic(string statistic)
        {
            AssertEnabled();
            lock (sync)
                foreach (string key in statistics.Keys.ToList())
                    if (string.IsNullOrEmpty(statistic) || statistic.Split(',').Any(s => string.Equals(s.Trim(), key, StringComparison.OrdinalIgnoreCase)))
                        statistics[key] = 0;
            Log("ResetStatistic " + statistic);
        }

        // ---- simulation ----

        protected string OutputFile { get { return Path.Combine(info.Folder, info.ServiceObjectName + ".out"); } }
        protected string InputFile { get { return Path.Combine(info.Folder, info.ServiceObjectName + ".in"); } }

        protected string Option(string name, string fallback)
        {
            lock (sync)
            {
                string value;
                return info.Options.TryGetValue(name, out value) ? value : fallback;
            }
        }

        protected bool Flag(string name, bool fallback) { return bool.Parse(Option(name, fallback.ToString())); }

        protected int Number(string name, int fallback) { return int.Parse(Option(name, fallback.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture); }

        protected void SetOption(string name, string value) { lock (sync) info.Options[name] = value; }

        /// <summary>Appends one line to the device's output file; escape characters are written as "ESC", NUL as "\0".</summary>
        protected void Log(string text)
        {
            lock (claims)
                File.AppendAllText(OutputFile, text.Replace("\x1b", "ESC").Replace("\0", "\\0") + Environment.NewLine);
        }

        protected void Count(string statistic, bool really)
        {
            if (!really) return;
            lock (sync)
            {
                long n;
                statistics.TryGetValue(statistic, out n);
                statistics[statistic] = n + 1;
            }
        }

        protected void AssertOpen()
        {
            if (State == ControlState.Closed) throw new PosControlException("The device is not open", ErrorCode.Closed);
        }

        protected void AssertEnabled()
        {
            AssertOpen();
            if (!enabled) throw new PosControlException("The device is not enabled", ErrorCode.Disabled);
        }

        /// <summary>Queues a data event; setData runs just before it is raised (UnifiedPOS: the data properties change then).</summary>
        protected void QueueData(Action setData)
        {
            lock (sync) pendingData.Enqueue(() =>
            {
                setData();
                Count("DataEventCount", true);
                DataEventHandler h = DataEvent;
                if (h != null) h(this, new DataEventArgs(0));
            });
        }

        protected void QueueStatus(int status)
        {
            lock (sync) pendingStatus.Enqueue(() =>
            {
                StatusUpdateEventHandler h = StatusUpdateEvent;
                if (h != null) h(this, new StatusUpdateEventArgs(status));
            });
        }

        /// <summary>Reads one input command; returns false when the device class does not know it.</summary>
        protected virtual bool OnInput(string command, string argument)
        {
            switch (command.ToLowerInvariant())
            {
                case "status":
                    QueueStatus(int.Parse(argument, CultureInfo.InvariantCulture));
                    return true;
                case "directio":
                    string[] parts = argument.Split(new[] { ' ' }, 3);
                    int number = int.Parse(parts[0], CultureInfo.InvariantCulture);
                    int data = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) : 0;
                    object obj = parts.Length > 2 ? parts[2] : "";
                    lock (sync) pendingStatus.Enqueue(() =>
                    {
                        DirectIOEventHandler h = DirectIOEvent;
                        if (h != null) h(this, new DirectIOEventArgs(number, data, obj));
                    });
                    return true;
            }
            return false;
        }

        void Poll(object state)
        {
            if (!Monitor.TryEnter(polling)) return;
            try
            {
                ReadInput();
                Deliver();
            }
            catch (Exception e)
            {
                try { Log("Input error: " + e.Message); } catch { }
            }
            finally { Monitor.Exit(polling); }
        }

        void ReadInput()
        {
            string input = InputFile;
            if (!File.Exists(input)) return;
            string text;
            using (FileStream stream = new FileStream(input, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                if (stream.Length < inputOffset) inputOffset = 0;
                if (stream.Length == inputOffset) return;
                stream.Seek(inputOffset, SeekOrigin.Begin);
                byte[] buffer = new byte[stream.Length - inputOffset];
                int read = stream.Read(buffer, 0, buffer.Length);
                int end = Array.LastIndexOf(buffer, (byte)'\n', read - 1);
                if (end < 0) return;
                inputOffset += end + 1;
                text = Encoding.UTF8.GetString(buffer, 0, end + 1);
            }
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                int eq = line.IndexOf('='), space = line.IndexOf(' ');
                if (eq > 0 && (space < 0 || eq < space))
                {
                    SetOption(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
                    continue;
                }
                string command = space < 0 ? line : line.Substring(0, space);
                string argument = space < 0 ? "" : line.Substring(space + 1);
                if (!OnInput(command, argument)) Log("Unknown input: " + line);
            }
        }

        /// <summary>Events wait while the device is disabled or events are frozen; data events also wait for DataEventEnabled, which each one turns off.</summary>
        void Deliver()
        {
            while (true)
            {
                Action next = null;
                lock (sync)
                {
                    if (!enabled || FreezeEvents || State == ControlState.Closed) return;
                    if (pendingStatus.Count > 0) next = pendingStatus.Dequeue();
                    else if (pendingData.Count > 0 && dataEventEnabled)
                    {
                        dataEventEnabled = false;
                        next = pendingData.Dequeue();
                    }
                }
                if (next == null) return;
                next();
            }
        }
    }
}
