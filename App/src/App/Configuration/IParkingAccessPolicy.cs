using System.Collections.Generic;

namespace App.Configuration
{
    /// <summary>
    /// Access settings used by the parking form, a subset of IParkingSettings plus relay settings
    /// and a separate exit controller list.
    /// </summary>
    internal interface IParkingAccessPolicy
    {
        string ApplicationName();

        List<int> AreaEntranceControllers(int parkingIdx);

        List<int> AreaExitControllers(int parkingIdx);
        Dictionary<string, string> RelaySettings();
        string AreaNameFor(int departmentId);
        List<int> ExitControllers(int parkingIdx);
        /// <summary>
        /// Access level that controls whether a secure channel is used (read only here).
        /// </summary>
        a.LicenceType UseSecureChannel();
    }
}
