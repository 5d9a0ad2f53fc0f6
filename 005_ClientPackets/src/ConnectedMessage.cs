using at;

namespace ClientPackets
{
    public class ConnectedMessage : ServerMessage
    {
        public override int MessageType()
        {
            // 7 equals ServerMessage.Connected.
            return 7;
        }

        public override string Name()
        {
            return Messages.ConnectedMessageText;
        }

        public ConnectedMessage()
        {

        }
    }
}
