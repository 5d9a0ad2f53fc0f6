namespace App.Contracts
{
    /// <summary>
    /// Asks an event loop to stop: the last event put on a queue when the service ends.
    /// </summary>
    public class StopEvent : QueuedEvent
    {
        public const int Code = 999;

        public override int TypeCode()
        {
            return Code;
        }

        public override string Description()
        {
            return "Stop";
        }
    }
}
