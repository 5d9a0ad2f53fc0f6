/*
 * Supplies timing values in minutes and seconds, plus guest marker and field names.
 */
using Net2Base.DAO;
using LorvaTro.DAO;
using LorvaTro.LocalDatabase.DAOs;

namespace App.Configuration
{
    public interface IWebSettings
    {
        int OpenSimulationMinutes();

        int HoldoffSeconds();

        int UserHoldoffSeconds();

        string GuestMarker();

        string GuestField();
    }
}
