/*
 * Carries one message from one session id to another, keeping the original object alongside its
 * string form.
 */
using System;

namespace Briradex.Tools
{
    [Serializable]
    public class MessageEventArgs : EventArgs
    {
        public int ToSessionId { get; private set; }
        public int FromSessionId { get; private set; }
        public string MessageText { get; private set; }
        public object Message { get; private set; }

        public MessageEventArgs(int fromSessionId, int toSessionId, object message)
        {
            ToSessionId = toSessionId;
            FromSessionId = fromSessionId;
            // The text is taken once at construction, so later changes to the message object do
            // not change it; a null message leaves both properties null.
            MessageText = message != null ? message.ToString() : null;
            Message = message;
        }
    }
}
