/*
 * Runs the FTP and HTTP transfer classes against Python servers that are started as child
 * processes on loopback ports, each writing into its own temporary folder. LocalServer puts that
 * folder into the server's arguments and takes the port from the first line the process prints. On
 * disposal it stops the process and removes the folder. TransferTests gives each test a fresh
 * temporary folder that holds one local receipt file. The tests then check results through the
 * classes' return values and LastErrorText, and directly on the server's folder on disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using Briradex.DynamicRetail;
using Xunit;

namespace Tests.DynamicRetailServices
{
    // A server process on 127.0.0.1 (a free port) that stops itself after two minutes; disposing kills it.
    public sealed class LocalServer : IDisposable
    {
        readonly Process process;
        /// <summary>
        /// Each server gets its own randomly named root under the temp folder, and Dispose deletes
        /// it recursively.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public readonly string Address;

        public LocalServer(string python, string script)
        {
            Directory.CreateDirectory(Dir);
            // Every "{0}" in the script text becomes Dir, so the server writes where the tests
            // later look. Standard output is redirected because the constructor reads the port
            // from it.
            process = Process.Start(new ProcessStartInfo(python, script.Replace("{0}", Dir)) { UseShellExecute = false, RedirectStandardOutput = true });
            Address = "127.0.0.1:" + int.Parse(process.StandardOutput.ReadLine());
        }

        // Debian's python3-pyftpdlib with the user "kasse" (password "geheim") writing to Dir.
        public static LocalServer Ftp()
        {
            // Port 0 lets the OS pick a free port. The script prints it with flush so the ReadLine
            // in the constructor does not wait on a buffer, and its timer ends the process after
            // 120 seconds even if Dispose never runs.
            return new LocalServer("/usr/bin/python3", "-c \"import os,sys,threading\n" +
                "from pyftpdlib.authorizers import DummyAuthorizer\nfrom pyftpdlib.handlers import FTPHandler\nfrom pyftpdlib.servers import FTPServer\n" +
                "a=DummyAuthorizer();a.add_user('kasse','geheim',sys.argv[1],perm='elradfmw');FTPHandler.authorizer=a\n" +
                "s=FTPServer(('127.0.0.1',0),FTPHandler);print(s.address[1],flush=True);threading.Timer(120,os._exit,(0,)).start();s.serve_forever()\" \"{0}\"");
        }

        // stubs/HttpFileServer with the same user.
        public static LocalServer Http()
        {
            // Walks up from the test binaries' folder until an ancestor contains
            // stubs/HttpFileServer, so the script is found wherever the build output lies.
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(root.FullName, "stubs", "HttpFileServer"))) root = root.Parent;
            return new LocalServer("python3", "\"" + Path.Combine(root.FullName, "stubs", "HttpFileServer", "http_file_server.py") + "\" \"{0}\" kasse geheim 0 120");
        }

        public void Dispose()
        {
            // Only a running process is killed. WaitForExit then makes sure it is gone before Dir
            // is deleted under it.
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
            process.Dispose();
            Directory.Delete(Dir, true);
        }
    }

    public class TransferTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string local;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder and its own
        /// beleg.txt.
        /// </summary>
        public TransferTests()
        {
            Directory.CreateDirectory(dir);
            local = Path.Combine(dir, "beleg.txt");
            File.WriteAllText(local, "Kassenbeleg 0001\n");
        }

        /// <summary>
        /// Removes the folder together with everything the test downloaded into it.
        /// </summary>
        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void FtpUploadsRenamesListsDownloadsAndDeletes()
        {
            using (var server = LocalServer.Ftp())
            {
                // No connect call follows; the calls rely only on these three properties.
                var ftp = new FTP { ServerName = server.Address, UserName = "kasse", Password = "geheim" };
                Assert.True(ftp.MakeDirectory("ablage"), ftp.LastErrorText);
                Assert.True(ftp.UploadFile(local, "ablage/beleg.txt"), ftp.LastErrorText);
                // The new name has no folder, yet the listing below finds it in ablage, so the
                // rename stays in the source's folder.
                Assert.True(ftp.RenameRemoteFile("ablage/beleg.txt", "beleg1.txt"), ftp.LastErrorText);
                // ListDirectory returns the number of names. GetFilename counts from 1, and a
                // number past the count gives "" rather than throwing.
                Assert.Equal(1, ftp.ListDirectory("ablage"));
                Assert.Equal("beleg1.txt", ftp.GetFilename(1));
                Assert.Equal("", ftp.GetFilename(2));
                Assert.True(ftp.DownloadFile("ablage/beleg1.txt", Path.Combine(dir, "zurueck.txt")), ftp.LastErrorText);
                Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(Path.Combine(dir, "zurueck.txt")));
                Assert.True(ftp.DeleteFile("ablage/beleg1.txt"), ftp.LastErrorText);
                // Checked on the server's disk rather than through the FTP object, so the delete
                // is seen to have removed the file.
                Assert.Equal(0, Directory.GetFiles(Path.Combine(server.Dir, "ablage")).Length);
            }
        }

        [Fact]
        public void FtpFailuresGiveFalseAndTheServersAnswer()
        {
            using (var server = LocalServer.Ftp())
            {
                var ftp = new FTP { ServerName = server.Address, UserName = "kasse", Password = "geheim" };
                Assert.True(ftp.MakeDirectory("ablage"));
                // An existing folder counts as made.
                Assert.True(ftp.MakeDirectory("ablage"));
                // An empty folder lists no names; a missing local file fails with its message.
                Assert.Equal(0, ftp.ListDirectory("ablage"));
                // The local file does not exist; the failure message must name it.
                Assert.False(ftp.UploadFile(Path.Combine(dir, "fehlt.txt"), "fehlt.txt"));
                Assert.Contains("fehlt.txt", ftp.LastErrorText);
                Assert.False(ftp.DeleteFile("fehlt.txt"));
                // 550 is the FTP reply for a file that cannot be acted on, and LastErrorText
                // carries the server's reply.
                Assert.Contains("550", ftp.LastErrorText);
                Assert.False(ftp.DownloadFile("fehlt.txt", Path.Combine(dir, "fehlt.txt")));

                // Changing only Password makes the following calls fail with 530, the FTP
                // not-logged-in reply.
                ftp.Password = "falsch";
                Assert.False(ftp.UploadFile(local, "beleg.txt"));
                Assert.Contains("530", ftp.LastErrorText);
                // A failed listing returns -1, which is distinct from 0 for an empty folder, and
                // leaves no names to fetch.
                Assert.Equal(-1, ftp.ListDirectory(""));
                Assert.Equal("", ftp.GetFilename(1));
                // Only the folder made at the start is on the server, so none of the failed calls
                // left a file behind.
                Assert.Equal(new[] { Path.Combine(server.Dir, "ablage") }, Directory.GetFileSystemEntries(server.Dir));
            }
        }

        [Fact]
        public void HttpUploadsAndDownloads()
        {
            using (var server = LocalServer.Http())
            {
                var http = new HTTP { ServerName = server.Address, UserName = "kasse", Password = "geheim" };
                // The remote path names a folder that does not exist yet; the check below shows
                // that the upload creates it.
                Assert.True(http.UploadFile(local, "ablage/beleg.txt"), http.LastErrorText);
                Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(Path.Combine(server.Dir, "ablage", "beleg.txt")));
                Assert.True(http.DownloadFile("ablage/beleg.txt", Path.Combine(dir, "zurueck.txt")), http.LastErrorText);
                Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(Path.Combine(dir, "zurueck.txt")));
            }
        }

        [Fact]
        public void HttpMissingFileOrWrongPasswordGivesFalseAndNoFile()
        {
            using (var server = LocalServer.Http())
            {
                var http = new HTTP { ServerName = server.Address, UserName = "kasse", Password = "geheim" };
                Assert.False(http.DownloadFile("fehlt.txt", Path.Combine(dir, "fehlt.txt")));
                Assert.Contains("404", http.LastErrorText);
                // A failed download leaves no partial local file.
                Assert.False(File.Exists(Path.Combine(dir, "fehlt.txt")));

                http.Password = "falsch";
                Assert.False(http.UploadFile(local, "beleg.txt"));
                Assert.Contains("401", http.LastErrorText);
                // The upload refused with 401 wrote nothing on the server.
                Assert.Empty(Directory.GetFileSystemEntries(server.Dir));
            }
        }
    }
}
