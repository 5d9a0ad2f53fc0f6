/*
 * Holds one notification and an optional parameter for a user ID, marking whether that user is a
 * guest.
 */
#nullable enable
using System.Net.WebSockets;

namespace ObveRex.DAOs
{
    internal class ApplicationNotificationContainer
    {
        public string Notification { get; set; }
        public string?  Param { get; set; }
        public int UserID { get; set; }
        public bool IsGuest { get; set; }
    }
}
