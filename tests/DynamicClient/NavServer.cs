/*
 * Starts the navserver.py script with python3 on a free loopback port and stops it when disposed.
 * The port comes from a listener bound to port 0, which is closed again before the script starts.
 * The script is found by walking up from the test base directory. The constructor returns only
 * once a TCP connect to the port succeeds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tests.DynamicClient
{
    // Starts the NAV server stand-in (stubs/NavServer/navserver.py) on a free port of 127.0.0.1
    // and stops it at the end.
    public sealed class NavServer : IDisposable
    {
        public int Port { get; }
        readonly Process process;

        public NavServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "NavServer", "navserver.py")))
                dir = dir.Parent;
            var script = Path.Combine(dir.FullName, "stubs", "NavServer", "navserver.py");
            process = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" " + Port) { UseShellExecute = false, RedirectStandardOutput = true });
            // Up to 100 attempts, 100 ms apart, give the script about ten seconds to start
            // listening.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            // The process is stopped before throwing, so it does not outlive the failed
            // constructor.
            Dispose();
            throw new TimeoutException("NAV server stand-in did not start");
        }

        public void Dispose()
        {
            if (!process.HasExited) process.Kill();
            // WaitForExit waits at most five seconds.
            process.WaitForExit(5000);
            process.Dispose();
        }
    }
}
