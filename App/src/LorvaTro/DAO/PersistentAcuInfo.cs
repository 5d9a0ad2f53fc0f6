using System;

namespace LorvaTro.DAO
{
    /// <summary>
    /// A door held open from a browser, kept as a persistent item so the hold survives a restart.
    /// </summary>
    [Serializable]
    public class PersistentAcuInfo
    {
        public bool IsHoldOpen { get; set; }
        public int RelayNr { get; set; }
        public DateTime LastChange { get; set; } = DateTime.Now;

        public void UpdateLastChange()
        {
            LastChange = DateTime.Now;
        }
    }
}
