// Stand-in for the DigitalPersona fingerprint SDK (DPFP): the reader and its capture events.
// The reader is simulated: the environment variable DPFP_READER names its folder (the folder's
// name is the reader's serial number). While capturing, the reader takes input from lines
// appended to reader.in there: "touch M M ..." lays a finger on (M is one minutia x,y,angle
// of the sample), "disconnect" and "connect" unplug and plug the reader (the last of them in
// the file tells whether it is plugged in). It appends what it did to reader.out there.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace DPFP.Capture
{
    public enum Priority { Low, Normal, High }

    public enum CaptureFeedback { Good, NotEnoughFeatures, Unreadable }

    /// <summary>Receives the reader's events; they arrive on the reader's own thread.</summary>
    public interface EventHandler
    {
        void OnComplete(object Capture, string ReaderSerialNumber, DPFP.Sample Sample);
        void OnReaderConnect(object Capture, string ReaderSerialNumber);
        void OnReaderDisconnect(object Capture, string ReaderSerialNumber);
    }

    public class Capture
    {
        public const string FolderVariable = "DPFP_READER";
        readonly string folder;
        readonly object sync = new object();
        Timer poller;
        long inputOffset;
        bool connected;
        bool announce;

        /// <summary>Throws when no reader is installed (the folder is not set or does not exist).</summary>
        public Capture(Priority priority)
        {
            folder = Environment.GetEnvironmentVariable(FolderVariable);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                throw new InvalidOperationException("No fingerprint reader is installed");
            Priority = priority;
        }

        public Priority Priority { get; private set; }
        public EventHandler EventHandler { get; set; }
        public string ReaderSerialNumber { get { return Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar, '/')); } }

        string InputFile { get { return Path.Combine(folder, "reader.in"); } }

        /// <summary>Only what is appended after the start is read; a reader that is unplugged is reported at once.</summary>
        public void StartCapture()
        {
            lock (sync)
            {
                if (poller != null) return;
                string[] lines = File.Exists(InputFile) ? File.ReadAllLines(InputFile) : new string[0];
                inputOffset = File.Exists(InputFile) ? new FileInfo(InputFile).Length : 0;
                connected = lines.Select(l => l.Trim().ToLowerInvariant()).LastOrDefault(l => l == "connect" || l == "disconnect") != "disconnect";
                announce = !connected;
                Log("StartCapture");
                poller = new Timer(Poll, null, 50, 50);
            }
        }

        public void StopCapture()
        {
            lock (sync)
            {
                if (poller == null) return;
                poller.Dispose();
                poller = null;
                // Also called from finalizers, where the reader's folder may be gone.
                try { Log("StopCapture"); } catch (IOException) { }
            }
        }

        void Log(string text)
        {
            File.AppendAllText(Path.Combine(folder, "reader.out"), text + Environment.NewLine);
        }

        /// <summary>Input waits until a handler is set; events are raised under the lock, so none comes after StopCapture.</summary>
        void Poll(object state)
        {
            if (!Monitor.TryEnter(sync)) return;
            try
            {
                EventHandler handler = EventHandler;
                if (poller == null || handler == null) return;
                if (announce)
                {
                    announce = false;
                    handler.OnReaderDisconnect(this, ReaderSerialNumber);
                }
                foreach (string line in ReadInput())
                {
                    string command = line.Split(' ')[0].ToLowerInvariant();
                    if (command == "touch" && connected)
                    {
                        Log("Sample");
                        handler.OnComplete(this, ReaderSerialNumber, new DPFP.Sample(line.Substring(5).Trim()));
                    }
                    else if (command == "connect" || command == "disconnect")
                    {
                        if (connected == (command == "connect")) continue;
                        connected = command == "connect";
                        Log(connected ? "Connected" : "Disconnected");
                        if (connected) handler.OnReaderConnect(this, ReaderSerialNumber);
                        else handler.OnReaderDisconnect(this, ReaderSerialNumber);
                    }
                    else Log("Ignored: " + line);
                }
            }
            catch (Exception e)
            {
                try { Log("Input error: " + e.Message); } catch { }
            }
            finally { Monitor.Exit(sync); }
        }

        string[] ReadInput()
        {
            if (!File.Exists(InputFile)) return new string[0];
            using (FileStream stream = new FileStream(InputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                if (stream.Length < inputOffset) inputOffset = 0;
                byte[] buffer = new byte[stream.Length - inputOffset];
                stream.Seek(inputOffset, SeekOrigin.Begin);
                int read = stream.Read(buffer, 0, buffer.Length);
                int end = read == 0 ? -1 : Array.LastIndexOf(buffer, (byte)'\n', read - 1);
                if (end < 0) return new string[0];
                inputOffset += end + 1;
                return Encoding.UTF8.GetString(buffer, 0, end + 1).Split('\n').Select(l => l.Trim())
                    .Where(l => l.Length > 0 && !l.StartsWith("#")).ToArray();
            }
        }
    }
}
