/*
 * Global settings: MaxLines limits export file length, and zero means the default.
 */
namespace LorvaTro.AutoExport
{
    public class AutoExportGeneric
    {
        public int MaxLines { get; set; }
    }
}
