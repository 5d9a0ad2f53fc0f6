/*
 * Settings shared by both export kinds: the key parts, target directory, file type and header
 * flag.
 */
namespace LorvaTro.AutoExport
{
    public class BaseExportEntry
    {
        public int ParkingId { get; set; }
        public int DepartmentId { get; set; }
        public string Directory { get; set; }
        public string FileType { get; set; }
        public bool IncludeHeader { get; set; }
    }
}
