/*
 * Checks that General and Windows hand out session ids from one shared sequence and that an event
 * fired through Windows reaches the handlers of both classes until the session is unregistered.
 * Also checks that LookupColor shows its dialog.
 */
using System.Collections.Generic;
using Briradex.DynamicRetail;
using Xunit;

namespace Tests.DynamicRetail
{
    [Collection("DynamicRetail")]
    public class GeneralTests
    {
        [Fact]
        public void NotifyReachesRegisteredSessionsUntilUnregistered()
        {
            var general = new General();
            var older = new Windows();
            var messages = new List<string>();
            general.MessageEventHandler += (s, t) => messages.Add("General " + s + ":" + t);
            older.Message += (s, t) => messages.Add("Windows " + s + ":" + t);
            int session = general.RegisterEvent(0);
            // Windows gets the id right after General's, so both classes draw from one sequence.
            Assert.Equal(session + 1, older.RegisterEvent(0));
            // The expected list shows this one FireEvent reaching the handlers of both classes
            // with the same session id.
            older.FireEvent(session, "Hallo");
            general.UnregisterEvent(session);
            // Notify for the unregistered id adds nothing to the list.
            general.Notify(session, "weg");
            older.UnregisterEvent(session + 1);
            Assert.Equal(new[] { "General " + session + ":Hallo", "Windows " + session + ":Hallo" }, messages);
        }

        [Fact] // id 0 gets a free id after a re-registration; an unregistered instance hears nothing more.
        public void NewSessionsGetFreeIdsAndUnregisteredOnesHearNothing()
        {
            var first = new Windows();
            var second = new Windows();
            var messages = new List<string>();
            first.Message += (s, t) => messages.Add("first " + s + ":" + t);
            second.Message += (s, t) => messages.Add("second " + s + ":" + t);
            int a = first.RegisterEvent(0);
            int b = second.RegisterEvent(0);
            // Registering an id that is already held returns that same id.
            Assert.Equal(a, first.RegisterEvent(a));
            var third = new Windows();
            int c = third.RegisterEvent(0);
            // A new id is one above the highest registered id; no id is reused.
            Assert.Equal(b + 1, c);
            first.UnregisterEvent(a);
            second.FireEvent(b, "Hallo");
            second.UnregisterEvent(b);
            third.UnregisterEvent(c);
            Assert.Equal(new[] { "second " + b + ":Hallo" }, messages);
        }

        [Fact]
        public void LookupColorShowsTheDialogAndReturnsItsColours()
        {
            string custom = "255,65280";
            int color = 0;
            // Answering runs the call while dialogs are answered and returns what was shown. The
            // colour passed in comes back, and the custom list keeps its two given entries first
            // and is filled out to 16.
            var shown = PosFolder.Answering(() => color = new General().LookupColor(16711680, ref custom));
            Assert.NotEmpty(shown);
            Assert.Equal(16711680, color);
            Assert.StartsWith("255,65280,", custom);
            Assert.Equal(16, custom.Split(',').Length);
        }
    }
}
