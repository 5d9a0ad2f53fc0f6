using Net2Base.DAO;
using LorvaTro.DAO;
using LorvaTro.LocalDatabase.DAOs;

namespace App.Configuration
{
    public interface IWebSettings
    {
        /// <summary>
        /// Length of the open simulation, in minutes.
        /// </summary>
        int OpenSimulationMinutes { get; set; }

        /// <summary>
        /// Hold-off period in seconds; UserHoldoffSeconds holds the per-user value.
        /// </summary>
        int HoldoffSeconds { get; set; }

        int UserHoldoffSeconds { get; set; }

        /// <summary>
        /// Value in GuestField that marks a user as a guest.
        /// </summary>
        string GuestMarker { get; set; }

        string GuestField { get; set; }
    }
}
