/*
 * Parameterless queued event that reports an opened connection; its type code 7 equals
 * ServerMessage.Connected.
 */
using at;

namespace ClientPackets
{
    public class ConnectedMessage : ServerMessage
    {
        public override int TypeCode()
        {
            return 7;
        }

        public override string Description()
        {
            return Messages.ConnectedMessageText;
        }

        public ConnectedMessage()
        {

        }
    }
}
