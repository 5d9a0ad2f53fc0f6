/*
 * Top-level auto-export settings: generic limits, plus lists of occupation entries and full-event
 * entries.
 */
using System.Collections.Generic;

namespace LorvaTro.AutoExport
{
    public class AutoExportConfig
    {
        public AutoExportGeneric Generic { get; set; }

        public List<AutoExportOccupation> Occupation { get; set; }

        public List<AutoExportFull> Full { get; set; }
    }
}
