/*
 * Tests the fingerprint class POSFingerPrintDP with a reader that is a per-test folder named by
 * DPFP_READER. The tests append touch, connect and disconnect lines to reader.in, and read
 * reader.out to see which captures and samples the class took. Fingers are fixed sets of 16
 * minutiae drawn from seeded random numbers, and Touch renders a jittered, shuffled and shifted
 * copy, so every run feeds the same data. One test drives the class through the host program, with
 * a feeder thread that answers each capture start with the next batch of touches. The other tests
 * call the class directly and watch its events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Briradex.DynamicRetail;
using Xunit;

namespace Tests.Fingerprint
{
    // The DigitalPersona stand-in's reader is the folder named by DPFP_READER: fingers are laid on
    // by appending "touch x,y,angle ..." lines to its reader.in; it logs to reader.out.
    public class FingerprintTests : IDisposable
    {
        /// <summary>
        /// The last folder name is what the class reports as its reader text. Its parent is a
        /// random temp folder, which Dispose removes whole.
        /// </summary>
        readonly string reader = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "DP-4500-17");

        public FingerprintTests()
        {
            Directory.CreateDirectory(reader);
            // Set before each test creates the class. The process-wide variable is also inherited
            // by the host process that HostRun starts.
            Environment.SetEnvironmentVariable("DPFP_READER", reader);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DPFP_READER", null);
            Directory.Delete(Path.GetDirectoryName(reader), true);
        }

        /// <summary>
        /// x and y fall in 20..229 and angles in 0..359; the same seed always gives the same
        /// finger.
        /// </summary>
        static int[][] Finger(int seed)
        {
            var r = new Random(seed);
            return Enumerable.Range(0, 16).Select(_ => new[] { r.Next(20, 230), r.Next(20, 230), r.Next(360) }).ToArray();
        }

        // The finger laid on shifted by (dx, dy), each minutia a little off, one of them missed.
        static string Touch(int[][] finger, int seed, int dx = 0, int dy = 0)
        {
            // Skip(1) drops the first minutia, and OrderBy on random keys shuffles the rest.
            // Coordinates move by dx/dy plus -2..2 and the angle by -5..5, wrapped: 358 + 4 + 360
            // = 722, and 722 % 360 = 2.
            var r = new Random(seed);
            return "touch " + string.Join(" ", finger.Skip(1).OrderBy(_ => r.Next())
                .Select(m => (m[0] + dx + r.Next(-2, 3)) + "," + (m[1] + dy + r.Next(-2, 3)) + "," + (m[2] + r.Next(-5, 6) + 360) % 360));
        }

        /// <summary>
        /// Builds a template by hand from four marker chars, the minutia count and each value as a
        /// 16-bit short, so 16 minutiae give 4 + 2 + 96 = 102 bytes.
        /// </summary>
        static byte[] TemplateBytes(int[][] finger)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write("DPT1".ToCharArray());
            writer.Write((ushort)finger.Length);
            foreach (var m in finger) foreach (var v in m) writer.Write((short)v);
            return stream.ToArray();
        }

        /// <summary>
        /// Appends and never rewrites, so lines the class has already read stay in place and new
        /// ones follow them.
        /// </summary>
        void Append(params string[] lines) { File.AppendAllText(Path.Combine(reader, "reader.in"), string.Concat(lines.Select(l => l + "\n"))); }

        /// <summary>
        /// Counts exactly matching lines. Before the class writes anything reader.out is missing,
        /// and the count is 0.
        /// </summary>
        int Logged(string line)
        {
            var log = Path.Combine(reader, "reader.out");
            return File.Exists(log) ? File.ReadAllLines(log).Count(l => l == line) : 0;
        }

        static void WaitFor(Func<bool> condition)
        {
            // Polls every 20 ms for up to 10 seconds and returns either way; the asserts that
            // follow report a timeout.
            for (var end = DateTime.Now.AddSeconds(10); !condition() && DateTime.Now < end; ) Thread.Sleep(20);
        }

        /// <summary>
        /// Seeds 1, 2 and 3 fix three different fingers that all tests share.
        /// </summary>
        static readonly int[][] Anna = Finger(1), Bob = Finger(2), Stranger = Finger(3);

        // From the host: each dialog takes its fingers from the reader when it starts capturing.
        [Fact]
        public void HostEnrolsAuthorizesAndFollowsTheReader()
        {
            // Feed n answers the n-th StartCapture: the two enrolments, the two Authorize calls,
            // then the first StartAuthorization, whose feed ends by unplugging the reader.
            var feeds = new Dictionary<int, string[]>
            {
                // Anna's enrolment goes on past a poor sample and a wrong finger.
                [1] = new[] { Touch(Anna, 10), "touch 1,2,3 4,5,6", Touch(Bob, 11), Touch(Anna, 12, 5, -4), Touch(Anna, 13), Touch(Anna, 14, -3, 6), Touch(Anna, 15) },
                [2] = new[] { Touch(Bob, 20), Touch(Bob, 21), Touch(Bob, 22, 4, 4), Touch(Bob, 23) },
                [3] = new[] { Touch(Bob, 30, 7, -2) },
                [4] = new[] { Touch(Stranger, 40) },
                [5] = new[] { Touch(Anna, 50, -6, 3), "disconnect" },
            };
            var start = DateTime.Now;
            var feeder = new Thread(() =>
            {
                // fed counts the batches appended so far. The next batch goes out only once the
                // log shows more StartCapture lines than that, so touches never arrive before the
                // dialog that should take them. The 60-second limit stops the loop if the host run
                // fails.
                for (int fed = 0; fed < 5 && (DateTime.Now - start).TotalSeconds < 60; )
                {
                    if (Logged("StartCapture") > fed && feeds.TryGetValue(++fed, out var lines)) Append(lines);
                    Thread.Sleep(20);
                }
                // While authorization is stopped the reader is plugged in again and Anna's finger laid on.
                WaitFor(() => Logged("StopCapture") >= 5);
                // Five StopCapture lines mean the first StopAuthorization has happened. The
                // asserts below expect no second Authenticated event for the touch laid on now.
                Append("connect", Touch(Anna, 60));
            }) { IsBackground = true };
            feeder.Start();
            // The whole host script gets 90 seconds; the waits give the background authorization
            // time to raise its events.
            var output = HostRun.Script(string.Join("\n",
                "create FP Briradex.DynamicRetail.POSFingerPrintDP",
                "FP.Enroll 7 Anna", "FP.Enroll 9 Bob",
                "create a System.Byte[] 1024", "create b System.Byte[] 1024",
                "FP.GetFingerprint 7 1 a", "FP.GetFingerprint 9 1 b",
                "FP.ClearTemplates", "FP.AddTemplate 7 1 a", "FP.AddTemplate 9 1 b",
                "FP.Authorize", "FP.Authorize",
                "FP.StartAuthorization", "wait 1500", "FP.ReaderStatusValue", "FP.ReaderStatusText",
                "FP.StopAuthorization", "wait 1500", "FP.StartAuthorization", "FP.ReaderStatusValue", "wait 1000", "FP.StopAuthorization"), 90000);
            // The feeder must have finished; the host output serves as the failure message.
            Assert.True(feeder.Join(1000), output);
            // The host prints "> " before each command, so each step is one command followed by
            // its own output lines. \r is stripped so the comparisons hold on any line ending.
            var steps = output.Split(new[] { "> " }, StringSplitOptions.None).Select(s => s.Trim().Replace("\r", "")).ToList();
            Assert.Contains("FP.Enroll 7 Anna\nevent FP.Enrolled(7, 1)", steps);
            Assert.Contains("FP.Enroll 9 Bob\nevent FP.Enrolled(9, 1)", steps);
            // The host reports a template length of 96, and the byte[1024] buffer keeps its size.
            Assert.Contains("FP.GetFingerprint 7 1 a\n= 96\n  template = byte[1024]", steps);
            Assert.Contains("FP.Authorize\n= 9", steps);
            // The second Authorize got the stranger's finger, so its result is empty.
            Assert.Contains("FP.Authorize\n=", steps);
            Assert.Contains("FP.StartAuthorization\nevent FP.StatusEvent(0, 0, DP-4500-17)", steps);
            Assert.Contains("wait 1500\nevent FP.Authenticated(0, 7)\nevent FP.StatusEvent(0, 1, DP-4500-17)", steps);
            Assert.Contains("FP.ReaderStatusValue\n= 1", steps);
            Assert.Contains("FP.ReaderStatusText\n= DP-4500-17", steps);
            Assert.Contains("FP.ReaderStatusValue\n= 0", steps);
            Assert.Single(steps, s => s.Contains("Authenticated"));
            // The leading newline lets the check also catch an error line starting with "! " at
            // the very start of the output.
            Assert.DoesNotContain("\n! ", "\n" + output);
        }

        // No reader installed: StartAuthorization reports nothing and the next one finds the reader;
        // a reader unplugged at the start is reported right after Ready.
        [Fact]
        public void StatusFollowsTheReaderAtStart()
        {
            // Points at a folder that does not exist, so no reader is installed.
            Environment.SetEnvironmentVariable("DPFP_READER", reader + "-none");
            var fp = new POSFingerPrintDP();
            var statuses = new List<string>();
            fp.StatusEvent += (session, status, text) => { lock (statuses) statuses.Add(status + " " + text); };
            fp.StartAuthorization();
            Assert.Empty(statuses);
            // Without a reader the status value is 1 and the text is empty, yet no event was
            // raised.
            Assert.Equal(1, fp.ReaderStatusValue);
            Assert.Equal("", fp.ReaderStatusText);
            Environment.SetEnvironmentVariable("DPFP_READER", reader);
            fp.StartAuthorization();
            fp.StopAuthorization();
            // The second start found the reader and reported it once as 0; stopping added no
            // event.
            Assert.Equal(new[] { "0 DP-4500-17" }, statuses);
            Assert.Equal(0, fp.ReaderStatusValue);

            Append("disconnect");
            fp.StartAuthorization();
            // After the disconnect line, the start reports 0 again and the class then reports 1,
            // so the list grows by two.
            WaitFor(() => fp.ReaderStatusValue == 1);
            fp.StopAuthorization();
            Assert.Equal(new[] { "0 DP-4500-17", "0 DP-4500-17", "1 DP-4500-17" }, statuses);
        }

        // Templates are bytes from GetFingerprint for fingers 0 to 9; anything else is refused and
        // stores nothing; a buffer too small is left alone but the size is still told.
        [Fact]
        public void TemplateStoreRefusesWhatIsNoTemplate()
        {
            var fp = new POSFingerPrintDP();
            // A wrong marker and a cut-off template both give InvalidDataException. Finger "10" is
            // outside 0..9, and "thumb" is not a number.
            Assert.Throws<InvalidDataException>(() => fp.AddTemplate("7", "1", Encoding.ASCII.GetBytes("no template")));
            Assert.Throws<InvalidDataException>(() => fp.AddTemplate("7", "1", TemplateBytes(Anna).Take(20).ToArray()));
            Assert.Throws<ArgumentOutOfRangeException>(() => fp.AddTemplate("7", "10", TemplateBytes(Anna)));
            Assert.Throws<FormatException>(() => fp.AddTemplate("7", "thumb", TemplateBytes(Anna)));
            object buffer = new byte[10], other = new byte[1024];
            // Nothing is stored yet for this user and finger, so the result is 0.
            Assert.Equal(0, fp.GetFingerprint("7", "1", ref buffer));
            fp.AddTemplate("7", "1", TemplateBytes(Anna));
            // The 10-byte buffer is too small for the 102-byte template: the length comes back,
            // but the buffer stays all zeros.
            Assert.Equal(TemplateBytes(Anna).Length, fp.GetFingerprint("7", "1", ref buffer));
            Assert.All((byte[])buffer, b => Assert.Equal(0, b));
            // Lookups need both user and finger to match; matching only one of them returns 0.
            Assert.Equal(0, fp.GetFingerprint("7", "2", ref other));
            Assert.Equal(0, fp.GetFingerprint("8", "1", ref other));
        }

        // Background authorization names only known fingers: unknown, unreadable and poor samples
        // raise nothing, and nothing comes after StopAuthorization.
        [Fact]
        public void BackgroundAuthorizationNamesOnlyKnownFingers()
        {
            var fp = new POSFingerPrintDP();
            fp.AddTemplate("7", "1", TemplateBytes(Anna));
            fp.AddTemplate("9", "3", TemplateBytes(Bob));
            var names = new List<string>();
            fp.Authenticated += (session, user) => { lock (names) names.Add(session + " " + user); };
            fp.StartAuthorization();
            // The stranger's finger, a two-minutia sample and an unreadable line each raise
            // nothing. Bob shifted by (3, 3) and Anna shifted by (-8, 0) still match, in that
            // order.
            Append(Touch(Stranger, 1), "touch 1,2,3 4,5,6", "touch x", Touch(Bob, 2, 3, 3), Touch(Anna, 3, -8, 0));
            WaitFor(() => names.Count == 2);
            fp.StopAuthorization();
            // Laid on after StopAuthorization. The 300 ms pause gives any late event time to
            // arrive before the lists are checked.
            Append(Touch(Anna, 4));
            Thread.Sleep(300);
            Assert.Equal(new[] { "0 9", "0 7" }, names);
            // All five touches before the stop were sampled, and the touch after it was not.
            Assert.Equal(5, Logged("Sample"));
        }
    }
}
