/*
 * Runs HostExample.exe under mono on a script written to a temp file, and returns everything it
 * printed, standard output followed by standard error.
 */
using System.Diagnostics;
using System.IO;

namespace Tests
{
    // Runs example/HostExample (copied beside the tests) on a script, as the host runs the classes.
    public static class HostRun
    {
        /// <summary>
        /// Both streams are read asynchronously before waiting, so a full pipe cannot stall the
        /// child. After a timeout the process is killed, and its partial output is still returned.
        /// </summary>
        public static string Script(string script, int timeoutMs = 60000)
        {
            var dir = System.AppDomain.CurrentDomain.BaseDirectory;
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.WriteAllText(file, script);
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "HostExample.exe") + "\" \"" + file + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = dir };
            using (var p = Process.Start(psi))
            {
                var output = p.StandardOutput.ReadToEndAsync();
                var error = p.StandardError.ReadToEndAsync();
                if (!p.WaitForExit(timeoutMs)) p.Kill();
                p.WaitForExit();
                return output.Result + error.Result;
            }
        }
    }
}
