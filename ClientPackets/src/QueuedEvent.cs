namespace App.Contracts
{
    /// <summary>
    /// An event on one of the service's queues: the report events of the main loop and the packets of the websocket client.
    /// </summary>
    public abstract class QueuedEvent
    {
        public abstract int TypeCode();

        public abstract string Description();
    }
}
