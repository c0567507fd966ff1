/*
 * Starts the RksvServer program once for all tests in the "Rksv" collection and reads its three
 * ports from the first line it prints. It publishes them through environment variables, which the
 * HostExample processes started by the tests inherit. Dispose ends the server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Signature
{
    // Starts stubs/RksvServer (signature card reader, HSM, A-Trust Online, FinanzOnline) on 127.0.0.1
    // and points the settings of the signature code at it through the environment.
    public sealed class RksvServerFixture : IDisposable
    {
        readonly Process _server;
        public int Http, Tcp, Karte;

        public RksvServerFixture()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // The name of the base directory's parent folder. An RksvServer.exe built under a
            // folder of that name is preferred; otherwise the first one found is used.
            string config = dir.Parent.Name;
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "RksvServer"))) dir = dir.Parent;
            var exe = Directory.GetFiles(Path.Combine(dir.FullName, "stubs", "RksvServer", "bin"), "RksvServer.exe", SearchOption.AllDirectories)
                .OrderBy(f => f.Contains(Path.DirectorySeparatorChar + config + Path.DirectorySeparatorChar) ? 0 : 1).First();
            _server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --dauer 900")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true });
            // The first output line must name all three ports. If it does not, the groups are
            // empty and int.Parse throws.
            var m = Regex.Match(_server.StandardOutput.ReadLine() ?? "", @"http=(\d+) tcp=(\d+) karte=(\d+)");
            Http = int.Parse(m.Groups[1].Value); Tcp = int.Parse(m.Groups[2].Value); Karte = int.Parse(m.Groups[3].Value);
            Environment.SetEnvironmentVariable("FINANZONLINE_SESSION_URL", "http://127.0.0.1:" + Http + "/fonws/ws/session");
            Environment.SetEnvironmentVariable("FINANZONLINE_RKDB_URL", "http://127.0.0.1:" + Http + "/fonws/ws/rkdb");
            Environment.SetEnvironmentVariable("SIGNATURKARTE_LESER", "127.0.0.1:" + Karte);
        }

        public void Dispose()
        {
            // The server may already have exited, in which case Kill throws
            // InvalidOperationException.
            try { _server.Kill(); } catch (InvalidOperationException) { }
            _server.Dispose();
        }
    }

    /// <summary>
    /// xUnit makes one fixture for the whole collection and does not run that collection's tests in
    /// parallel with each other, so they share one server and one set of variables.
    /// </summary>
    [CollectionDefinition("Rksv")]
    public class RksvCollection : ICollectionFixture<RksvServerFixture> { }
}
