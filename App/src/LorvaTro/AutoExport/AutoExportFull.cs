/*
 * Full-event export entry; it adds nothing to the shared base settings.
 */
namespace LorvaTro.AutoExport
{
    public class AutoExportFull : BaseExportEntry
    {

    }
}
