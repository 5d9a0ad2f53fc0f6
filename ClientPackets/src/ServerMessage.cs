namespace ClientPackets
{
    public abstract class ServerMessage : App.Contracts.QueuedEvent
    {
        /// <summary>
        /// These codes are the values that TypeCode() returns. Subclasses should use these
        /// constants so receivers can match on them.
        /// </summary>
        public const int Unknown = 999;
        public const int Verbose = 1;
        public const int Request = 2;
        public const int Response = 3;
        public const int Notification = 4;
        public const int Registration = 5;
        public const int Transfer = 6;
        public const int Connected = 7;
        public const int Close = 8;
        public const int Retry = 100;
        public const int Abort = 101;


        public abstract override int TypeCode();
        public abstract override string Description();

        public ServerMessage()
        {
        }
    }
}
