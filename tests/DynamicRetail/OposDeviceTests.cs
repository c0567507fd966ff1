/*
 * Exercises the OPOS device wrappers against a PosFolder whose specs give device class, device
 * name, logical name and settings. Input feeds an event to a device, and Output lists the calls
 * recorded for it. WaitFor polls until a condition holds, because events arrive asynchronously.
 * The tests cover sharing one device between sessions, which session receives events, closing,
 * finalization and an unlisted name. They also cover the content and the ad screen used for the
 * line display.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Briradex.DynamicRetail.Opos;
using Xunit;

namespace Tests.DynamicRetail
{
    [Collection("DynamicRetail")]
    public class OposDeviceTests
    {
        [Fact]
        public void TwoSessionsShareTheDeviceAndEventsGoToTheLastOneOpened()
        {
            using (var dir = new PosFolder("Belt;Belt1;Band;Firmware=1.2"))
            {
                Guid a = Guid.NewGuid(), b = Guid.NewGuid();
                var first = new Belt();
                var second = new Belt();
                var events = new List<string>();
                first.OnStatusUpdate += (s, e) => { lock (events) events.Add("first status " + e.Status); };
                second.OnStatusUpdate += (s, e) => { lock (events) events.Add("second status " + e.Status); };
                second.OnDirectIO += (s, e) => { lock (events) events.Add("second directio " + e.EventNumber + " " + e.Data + " " + e.Object); };
                Assert.True(first.OpenDevice("Belt1", a));
                // The lower-case name still opens Belt1, and the second session shares the device
                // with the first.
                Assert.True(second.OpenDevice("belt1", b));
                dir.Input("Belt1", "status 11");
                dir.Input("Belt1", "directio 3 4 Band steht");
                Assert.True(PosFolder.WaitFor(() => events.Count == 2));
                // Only the session opened last hears the events.
                Assert.Equal(new[] { "second status 11", "second directio 3 4 Band steht" }, events);

                Assert.Equal("Internal HCheck: Successful", first.CheckHealth(Microsoft.PointOfService.HealthCheckLevel.Internal));
                // DirectIO returns the data it was given; the DirectIOCount checked below counts
                // this one call.
                Assert.Equal(9, first.DirectIO(1, 9, "x").Data);
                var firmware = Path.Combine(dir.Dir, "firmware.txt");
                File.WriteAllText(firmware, "1.1\n");
                // The file's version 1.1 is compared with the Firmware=1.2 setting.
                Assert.Equal(Microsoft.PointOfService.CompareFirmwareResult.Older, first.CompareFirmwareVersion(firmware));
                Assert.Contains("DirectIOCount=1", first.RetrieveStatistics(Microsoft.PointOfService.StatisticCategories.DeviceStatus));

                // Closing one of two sessions returns false and leaves the device enabled for the
                // other.
                Assert.False(second.CloseDevice(b));
                Assert.Equal(DeviceState.Enabled, second.DeviceStatus);
                Assert.True(first.IsTargetSession);
                dir.Input("Belt1", "status 12");
                // The closing instance takes over the remaining session's id, so it hears it too.
                Assert.True(PosFolder.WaitFor(() => events.Count == 4));
                Assert.Equal(new[] { "first status 12", "second status 12" }, events.Skip(2));
                first.CloseDevice(a);
                Assert.Equal(DeviceState.Open, first.DeviceStatus);
                // Closing the last session leaves the wrapper in state Open and ends the device's
                // output with Disable and Release.
                Assert.Equal(new[] { "Disable", "Release" }, dir.Output("Belt1").Skip(dir.Output("Belt1").Length - 2));
            }
        }

        [Fact] // A second session by the same logical name shares the open device, and a dropped instance leaves it open
        public void SessionsByLogicalNameShareTheDeviceThatADroppedInstanceLeavesOpen()
        {
            using (var dir = new PosFolder("CoinDispenser;Coin1;Kasse"))
            {
                Guid a = Guid.NewGuid(), b = Guid.NewGuid();
                var first = new CoinDispenser();
                var second = new CoinDispenser();
                Assert.True(first.OpenDevice("Kasse", a));
                Assert.True(second.OpenDevice("Kasse", b));
                // Drop creates and abandons a third instance; the test checks that finalizing it
                // leaves the device enabled, with only the three opening calls recorded.
                Drop();
                Assert.Equal(DeviceState.Enabled, first.DeviceStatus);
                Assert.Equal(new[] { "Open", "Claim", "Enable" }, dir.Output("Coin1"));
                second.CloseDevice(b);
                first.CloseDevice(a);
            }
        }

        /// <summary>
        /// Kept in its own method so that no local of the test keeps the instance reachable when
        /// GC.Collect runs.
        /// </summary>
        static void Drop()
        {
            new CoinDispenser();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        [Fact] // Lights are shared, so they are enabled without a claim
        public void SharableDeviceIsEnabledWithoutClaim()
        {
            using (var dir = new PosFolder("Lights;Lights1"))
            {
                var lights = new Lights();
                // Guid.Empty asks for a new session id, which SessionId then reports.
                Assert.True(lights.OpenDevice("Lights1", Guid.Empty));
                Assert.NotEqual(Guid.Empty, lights.SessionId);
                // Claimed is true although the output shows no Claim call.
                Assert.True(lights.Claimed);
                Assert.Equal(new[] { "Open", "Enable" }, dir.Output("Lights1"));
                lights.CloseDevice(lights.SessionId);
            }
        }

        [Fact]
        public void UnlistedDeviceRaisesOnAppError()
        {
            using (new PosFolder("MotionSensor;Motion1"))
            {
                var sensor = new MotionSensor();
                var errors = new List<ApplicationExceptionEventArgs>();
                sensor.OnAppError += (s, e) => errors.Add(e);
                // An unlisted name returns false and raises OnAppError once, with an empty session
                // id and an ArgumentException; the state stays Uninitialized.
                Assert.False(sensor.OpenDevice("Motion9", Guid.NewGuid()));
                var error = Assert.Single(errors);
                Assert.Equal(Guid.Empty, error.SessionId);
                Assert.IsType<ArgumentException>(error.Exception);
                Assert.Equal(DeviceState.Uninitialized, sensor.DeviceStatus);
            }
        }

        [Fact] // The line display content the ad screen shows
        public void DisplayContentKeepsAlignedLinesAndTheImage()
        {
            var content = new DisplayContent();
            content.AddLine("Milch", 2);
            // After a line with 2 is added, one with 3 throws and is not added; the single line
            // kept reports Right alignment.
            Assert.Throws<ArgumentException>(() => content.AddLine("Brot", 3));
            Assert.Equal(System.Windows.Forms.HorizontalAlignment.Right, Assert.Single(content.Content).Alignment);
            content.SetImage(Convert.ToBase64String(new byte[] { 1, 2 }));
            Assert.True(content.HasImage);
            // An empty string clears the image that the base64 string set.
            content.SetImage("");
            Assert.False(content.HasImage);
            Assert.Equal(LineDisplayPosition.Left, content.Position);
        }

        [Fact] // With no screen open (one monitor, or closed) the line display calls do nothing
        public void AdScreenLineDisplayWithoutAnOpenScreenDoesNothing()
        {
            var screen = new Briradex.DynamicRetail.AdScreen();
            screen.ShowLineDisplay("Milch", "1,29", "", "", "");
            screen.HideLineDisplay();
            screen.CloseScreen();
        }
    }
}
