/*
 * Tests the General helper for colour conversion, the yes/no box, password-protected compression
 * of files and buffers, and the licence check against a separately started server process, plus
 * the static registry of background-session transactions. GeneralTests gives each test a new
 * temporary directory and clears the licence-server setting before and after it, so each test
 * starts with no server configured. The compression tests call SetLicenseInformation first and
 * ignore its result. BackgroundSessionTests key each transaction by a new Guid, so tests sharing
 * the static registry do not meet.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Briradex.Tools;
using Briradex.Tools.Licensing;
using Xunit;

namespace Tests.Tools
{
    // General keeps its licence in static fields and the licence server is a process-wide
    // setting, so everything that touches them runs in this one collection.
    [Collection("Licence")]
    public class GeneralTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own random folder under the
        /// temp path; the constructor creates it and Dispose deletes it with everything left
        /// inside.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public GeneralTests()
        {
            Directory.CreateDirectory(dir);
            // A server address left over from an earlier test would otherwise make the licence
            // calls here reach that server.
            Environment.SetEnvironmentVariable(ProductLicenseManager.ServerSetting, null);
        }

        public void Dispose()
        {
            // The delete is recursive because the tests leave archives and extracted files in the
            // folder.
            Environment.SetEnvironmentVariable(ProductLicenseManager.ServerSetting, null);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ColoursAndHexConvertBothWays()
        {
            // The integer is read with red in the low byte: 255 (0x0000FF) is red, written as
            // "#FFFF0000" with full alpha.
            Assert.Equal("#FFFF0000", General.ConvertColorToHex(255));
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), General.ConvertColor(255).ToArgb());
            // Blue goes to the third byte: Color(0,0,255) gives 0xFF0000, which is 16711680.
            Assert.Equal(16711680, General.ConvertColor(Color.FromArgb(0, 0, 255)));
            Assert.Equal(0x123456, General.ConvertColor(General.ConvertColor(0x123456)));
            // -1 comes out as "#00000000" in hex, yet the next line shows it surviving the
            // integer-to-Color-to-integer round trip unchanged.
            Assert.Equal("#00000000", General.ConvertColorToHex(-1));
            Assert.Equal(-1, General.ConvertColor(General.ConvertColor(-1)));
            // Bytes are written as upper-case hex pairs with no separator.
            Assert.Equal("1FA0", General.ToHexString(new byte[] { 0x1F, 0xA0 }));
            // This needs a real screen, as the dialog tests do.
            Assert.True(General.ScreenWidth > 0 && General.ScreenHeight > 0);
        }

        // The yes/no box answers as the button pressed; empty text asks nothing.
        [Fact]
        public void ConfirmReturnsTheButtonPressed()
        {
            Assert.False(General.Confirm("", true));
            // The answer follows the button pressed, not the second argument: false is passed here
            // and Yes still gives true, while the next call passes true and No gives false.
            Assert.True(AnswerBox(DialogResult.Yes, () => General.Confirm("Beleg drucken?\\Zweite Zeile", false)));
            Assert.False(AnswerBox(DialogResult.No, () => General.Confirm("Beleg drucken?", true)));
        }

        /// <summary>
        /// The timer is created on this thread, and the modal box pumps that thread's messages, so
        /// its ticks fire while show() blocks. Setting DialogResult on a modal form closes it with
        /// that result.
        /// </summary>
        static bool AnswerBox(DialogResult answer, Func<bool> show)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // ToList copies the collection first, because closing forms changes OpenForms
                // while it is being walked.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    form.DialogResult = answer;
            };
            timer.Start();
            // Disposing in finally stops the timer even when show() throws, so it cannot close
            // forms opened later.
            try { return show(); }
            finally { timer.Dispose(); }
        }

        // The archive replaces the file; under another name it is extracted again.
        [Fact]
        public void CompressFileThenDecompressGivesTheSameBytes()
        {
            General.SetLicenseInformation("4711", "S01", "DB1", "Firma");
            string file = Path.Combine(dir, "beleg.txt");
            // That is 50 identical 17-byte lines, 850 bytes in all, repetitive enough that the
            // size check below must find the archive smaller.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("Kassenbeleg 0001\n", 50)));
            File.WriteAllBytes(file, data);

            CompressedFileInfo info = General.CompressFile(file, "geheim");
            Assert.True(info.Compressed, General.LastErrorText);
            Assert.Equal(data.Length, info.UncompressedSize);
            Assert.True(info.CompressedSize < data.Length);
            // The reported checksum must be the SharpZipLib CRC32 of the uncompressed bytes, not
            // of the archive.
            var crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
            crc.Update(data);
            Assert.Equal(crc.Value, info.Checksum);
            Assert.NotEqual(data, File.ReadAllBytes(file));

            string archive = Path.Combine(dir, "beleg.arc");
            File.Move(file, archive);
            // A wrong password returns an empty path and sets LastErrorText, and the archive stays
            // on disk.
            Assert.Equal("", General.DecompressFile(archive, "falsch"));
            Assert.NotEmpty(General.LastErrorText);
            Assert.True(File.Exists(archive));

            // The entry keeps the file's original name and is written beside the archive. The
            // returned path is that file, and the archive is deleted afterwards.
            Assert.Equal(file, General.DecompressFile(archive, "geheim"));
            Assert.Equal(data, File.ReadAllBytes(file));
            Assert.False(File.Exists(archive));

            // Left under the file's own name, the archive is extracted in its place.
            Assert.True(General.CompressFile(file, "geheim").Compressed, General.LastErrorText);
            Assert.Equal(file, General.DecompressFile(file, "geheim"));
            Assert.Equal(data, File.ReadAllBytes(file));
        }

        // A buffer comes back as an archive named "Data".
        [Fact]
        public void CompressStreamThenDecompressGivesTheSameBytes()
        {
            General.SetLicenseInformation("4711", "S01", "DB1", "Firma");
            byte[] data = { 1, 2, 3, 4, 5, 250 };
            // Buffer holds the archive bytes in memory. Writing them to any file name and
            // extracting still yields an entry called Data.
            CompressedFileInfo info = General.CompressStream(data, "geheim");
            Assert.True(info.Compressed, General.LastErrorText);
            string archive = Path.Combine(dir, "daten.arc");
            File.WriteAllBytes(archive, info.Buffer);

            Assert.Equal(Path.Combine(dir, "Data"), General.DecompressFile(archive, "geheim"));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "Data")));
        }

        [Fact]
        public void CompressingAMissingFileGivesNullAndTheError()
        {
            General.SetLicenseInformation("4711", "S01", "DB1", "Firma");
            // A missing source gives null rather than an info with Compressed false, and the error
            // text names the file.
            Assert.Null(General.CompressFile(Path.Combine(dir, "fehlt.txt"), "geheim"));
            Assert.Contains("fehlt.txt", General.LastErrorText);
        }

        // A missing archive is no locked file to wait for: opening it fails at once.
        [Fact]
        public void DecompressingAMissingArchiveFailsInsteadOfWaiting()
        {
            General.SetLicenseInformation("4711", "S01", "DB1", "Firma");
            // Running the call on a task lets the test give up after 10 seconds if it waits. The
            // failure surfaces as a FileNotFoundException wrapped in the task's
            // AggregateException, not as an empty path.
            var call = System.Threading.Tasks.Task.Run(() => General.DecompressFile(Path.Combine(dir, "fehlt.arc"), "geheim"));
            Assert.True(((IAsyncResult)call).AsyncWaitHandle.WaitOne(10000));
            Assert.IsType<FileNotFoundException>(call.Exception.InnerException);
        }

        // The stand-in server refuses; with no server reachable the licence is invalid too.
        [Fact]
        public void LicenceIsRefusedByTheServerAndWhenNoneAnswers()
        {
            int port = FreePort();
            using (var server = StartLicenseServer(port))
            {
                Environment.SetEnvironmentVariable(ProductLicenseManager.ServerSetting, "http://127.0.0.1:" + port + "/");
                Assert.False(General.SetLicenseInformation("4711", "S01", "DB1", "Firma"));
                // ReadLine blocks until the server logs the request, so this also proves the call
                // reached it.
                Assert.Contains("licence 4711, Firma: refused", server.StandardOutput.ReadLine());
            }
            // The server has been killed by now, so the same address no longer answers.
            Assert.False(General.SetLicenseInformation("4711", "S01", "DB1", "Firma"));
            Environment.SetEnvironmentVariable(ProductLicenseManager.ServerSetting, null);
            Assert.False(General.SetLicenseInformation("4711", "S01", "DB1", "Firma"));
        }

        static int FreePort()
        {
            // Port 0 lets the system pick a free port. The listener is stopped so the server can
            // bind it, although another process could take the port in between.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Starts stubs/LicenseServer (built with the solution) for at most 60 seconds; disposing kills it.
        static ServerProcess StartLicenseServer(int port)
        {
            // The search walks up from the test output folder until it finds a folder that
            // contains stubs/LicenseServer.
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(root.FullName, "stubs", "LicenseServer"))) root = root.Parent;
            string exe = Directory.GetFiles(Path.Combine(root.FullName, "stubs", "LicenseServer", "bin"), "LicenseServer.exe", SearchOption.AllDirectories).First();
            // The arguments are the port and a 60-second lifetime. Redirecting output requires
            // UseShellExecute to be false.
            var server = new ServerProcess(new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " 60") { UseShellExecute = false, RedirectStandardOutput = true });
            // Waiting for the first line, which must say listening, keeps requests from being sent
            // before the server has bound the port.
            Assert.Contains("listening", server.StandardOutput.ReadLine());
            return server;
        }

        sealed class ServerProcess : IDisposable
        {
            readonly Process process;
            public ServerProcess(ProcessStartInfo psi) { process = Process.Start(psi); }
            public StreamReader StandardOutput => process.StandardOutput;
            /// <summary>
            /// Waiting for exit after the kill releases the port before the process handle is
            /// freed.
            /// </summary>
            public void Dispose() { if (!process.HasExited) process.Kill(); process.WaitForExit(); process.Dispose(); }
        }
    }

    public class BackgroundSessionTests
    {
        // One session starts the transaction, others find it and report; the states follow.
        [Fact]
        public void TransactionIsSharedAndItsStatesMove()
        {
            Guid id = Guid.NewGuid();
            var started = BackgroundSessionSyncManagement.StartTransaction(id);
            BackgroundSessionSyncManagement.Transaction other = null;
            // The second thread receives the very same Transaction object, found through the id.
            // Join makes sure other is set before the asserts read it.
            var session = new Thread(() =>
            {
                other = BackgroundSessionSyncManagement.GetTransaction(id);
                other.StartSession("Filiale A");
                other.FinalizeSession("Filiale A");
            });
            session.Start();
            session.Join();
            Assert.Same(started, other);
            Assert.Null(BackgroundSessionSyncManagement.GetTransaction(Guid.NewGuid()));

            // Adding a name succeeds once; adding the same name again returns false.
            Assert.True(started.AddSession("Filiale B"));
            Assert.False(started.AddSession("Filiale B"));
            Assert.False(started.AllSessionsSucceeded);
            started.AllSessionsStarted = true;
            // Even with AllSessionsStarted set, success waits until every session is finalized,
            // and B is not yet.
            Assert.False(started.AllSessionsSucceeded);
            started.StartSession("Filiale B");
            // Each session appears as "name : State" followed by a newline; here B is listed
            // before A.
            Assert.Equal("Filiale B : Running\nFiliale A : Success\n", started.ActiveBackgroundSessions);
            started.FinalizeSession("Filiale B");
            Assert.True(started.AllSessionsSucceeded);
            // Neither flag is set until CommitAllSessions or RollbackAllSessions is called.
            Assert.False(started.MustCommitSession || started.MustRollbackSession);
            started.CommitAllSessions();
            Assert.True(started.MustCommitSession);

            started.EndSession("Filiale A");
            Assert.Equal(1, started.NoOfActiveSessions);
            // Once the last session has ended, the transaction is no longer kept.
            started.EndSession("Filiale B");
            Assert.Null(BackgroundSessionSyncManagement.GetTransaction(id));
        }

        [Fact]
        public void ASessionErrorIsKeptAndRollsBack()
        {
            var transaction = BackgroundSessionSyncManagement.StartTransaction(Guid.NewGuid());
            transaction.StartSession("Filiale A");
            transaction.ErrorSession("Filiale A", "Buchung fehlgeschlagen");
            Assert.True(transaction.AnySessionError);
            Assert.Equal("Buchung fehlgeschlagen", transaction.Errors["Filiale A"]);
            // A second error for the same session returns true and replaces the stored message.
            Assert.True(transaction.ErrorSession("Filiale A", "noch einmal"));
            Assert.Equal("noch einmal", transaction.Errors["Filiale A"]);
            // Rollback sets only MustRollbackSession, leaving MustCommitSession false.
            transaction.RollbackAllSessions();
            Assert.True(transaction.MustRollbackSession);
            Assert.False(transaction.MustCommitSession);
        }
    }
}
