/*
 * Runs the Bankomat through HostRun.Script, whose output shows each command after "> ", its result
 * after "= " and raised events after "event". The tests check that output and the log file named
 * as StartCommunication's third argument. The first test opens the line at 9600 baud, sends one
 * payment request and reads back the answer, the journal, the queue sizes and the states. The
 * second checks that baud rate 1234 keeps the line closed and that a start with 0 as first
 * argument answers a request with no terminal.
 */
using System.IO;
using Xunit;

namespace Tests
{
    // The host drives the card terminal through the eps48 stand-in.
    [Collection("Bankomat")]
    public class TerminalTests
    {
        [Fact]
        public void PaymentRequestGetsAnswerAndJournal()
        {
            var log = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var output = HostRun.Script(@"
create b Briradex.DynamicRetail.Bankomat
b.StartCommunication 1 9600 " + log + @"
wait 4000
b.LineOpen
b.StartTransaction
b.StartTransaction
b.SendRequest A00000001250X
wait 3000
b.SendQueueSize
b.ReceiveQueueSize
b.JournalQueueSize
b.ReceiveAnswer True
b.ReceiveJournal True
b.JournalQueueSize
b.EndTransaction
b.StartTransaction
b.GetCurrentState
b.ProcessPriority
b.BalloonOpen Zahlung
b.BalloonUpdate ""Karte einstecken""
b.BalloonClose
b.TerminateCommunication
");
            Assert.DoesNotContain("! ", output);
            // A second StartTransaction while one is open returns False.
            Assert.Contains("> b.LineOpen\n= True\n> b.StartTransaction\n= True\n> b.StartTransaction\n= False", output);
            Assert.Contains("event b.DataReceived()", output);
            Assert.Contains("> b.SendQueueSize\n= 0\n> b.ReceiveQueueSize\n= 1\n> b.JournalQueueSize\n= 1", output);
            Assert.Matches(@"= P000\d{16} .*B-K: E     12,50X\n", output);
            // The request A00000001250X carries 1250, and the journal line shows it as 12,50.
            Assert.Contains("= J000BEZ     03120001  000012,50 BC92", output);
            Assert.Contains("> b.JournalQueueSize\n= 0\n> b.EndTransaction\n> b.StartTransaction\n= True", output);
            Assert.Contains("= Verbindung zum Bankomatterminal hergestellt", output);
            Assert.Contains("> b.ProcessPriority\n= 2", output);
            var text = File.ReadAllText(log);
            // The log is deleted before its own asserts, so a failing one does not leave the file
            // behind.
            File.Delete(log);
            Assert.Contains("Daten zu senden: A00000001250X", text);
            Assert.Contains("Journal empfangen: J000BEZ", text);
        }

        [Fact]
        public void WrongBaudRateKeepsLineClosedAndDemoModeAnswersItself()
        {
            var log = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var output = HostRun.Script(@"
create b Briradex.DynamicRetail.Bankomat
b.StartCommunication 1 1234 " + log + @"
wait 1000
b.LineOpen
b.TerminateCommunication
create d Briradex.DynamicRetail.Bankomat
d.StartCommunication 0 9600 """"
d.LineOpen
d.SendRequest B000000ABCDEFGH
d.ReceiveAnswer False
d.TerminateCommunication
");
            var text = File.ReadAllText(log);
            File.Delete(log);
            Assert.Contains("Baudrate 1234 ungültig", text);
            Assert.Contains("> b.LineOpen\n= False", output);
            Assert.Contains("> d.LineOpen\n= True", output);
            Assert.Contains("= M002AMASTERCARD", output);
            Assert.Contains("BCDEFGH000000000000000BEZAHLT!", output);
        }
    }
}
