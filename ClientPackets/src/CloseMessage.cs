/*
 * Immutable queued event describing a closed websocket. The constructor stores the reason, the
 * close code and the clean-close flag, and the getters return them unchanged.
 */
using at;

namespace ClientPackets
{
    internal class CloseMessage : ServerMessage
    {
        private string _reason;
        private int _code;
        private bool _wasClean;

        public string GetReason()
        {
            return _reason;
        }

        public int GetCode()
        {
            return _code;
        }

        public bool GetWasClean()
        {
            return _wasClean;
        }

        public CloseMessage(string reason, int code, bool wasClean)
        {
            _reason = reason;
            _wasClean = wasClean;
            _code = code;
        }

        public override int TypeCode()
        {
            // Equals ServerMessage.Close, so receivers matching on that constant pick out
            // closed-connection events.
            return 8;
        }

        public override string Description()
        {
            return Messages.ClosedMessage;
        }
    }
}
