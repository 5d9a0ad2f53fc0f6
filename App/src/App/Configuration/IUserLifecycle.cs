/*
 * Declares ACU operations: listing every ACU, loading each one's configuration and state, setting
 * a per-direction flag, and checking proxy and service readiness.
 */
using System.Collections.Generic;
using Net2Base.DAO;
using LorvaTro.DAO;

namespace App.Configuration
{
    /// <summary>
    /// Alle methodes die nodig zijn voor counting
    /// </summary>
    public interface IUserLifecycle
    {
        List<A.AcuEntry> GetAllAcus();

        void SetAcuFlag(A.AcuEntry department, int correctValue, bool isEntrance);

        bool IsProxyReady();
        void LoadAcuConfiguration(A.AcuEntry department);
        void LoadAcuState(A.AcuEntry acu);
        bool IsReady();
    }
}
