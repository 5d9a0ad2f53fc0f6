/*
 * Occupation export entry that adds Interval, the seconds between written rows.
 */
namespace LorvaTro.AutoExport
{
    public class AutoExportOccupation : BaseExportEntry
    {
        public int Interval { get; set; }
    }
}
