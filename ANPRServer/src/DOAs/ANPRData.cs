using log4net;
using System;
using System.Drawing;
using System.Text;

namespace ANPRServer.DOAs
{
    /// <summary>
    /// Detected Automatic Number Plate Recognition (ANPR) data.
    /// </summary>
    public class ANPRData
    {
        // Common camera data
        public string DeviceName { get; set; }
        /// <summary>
        /// DateTime.MinValue means no time was set, and the Axis worker relies on that.
        /// </summary>
        public DateTime Time { get; set; }

        // Detections plate data
        public string LicensePlate { get; set; }
        /// <summary>
        /// The Axis worker stores a percentage 0..100 here, while the Avutec worker copies the
        /// camera's integer unchanged.
        /// </summary>
        public int LicensePlateConfidence { get; set; }
        public string Country { get; set; }
        /// <summary>
        /// 0 means no lane and is left out of ToString.
        /// </summary>
        public int Lane { get; set; }
        public string Direction { get; set; }
        public int CountryConfidence { get; set; }

        // Detection vehicle data
        public ANPRImage OverviewImage { get; set; }
        public ANPRCutoutImage CutoutImage { get; set; }

        /// <summary>
        /// Produces 'key=value' pairs separated by ', '. Images appear only as yes/no, never as
        /// bytes.
        /// </summary>
        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append("device=").Append(DeviceName).Append(", ");

            // Use a clear format to parse later on
            String timestr = Time.ToString("o");  // https://docs.microsoft.com/en-us/dotnet/standard/base-types/standard-date-and-time-format-strings#iso-8601
            s.Append("time=").Append(timestr).Append(", ");
            s.Append("plate=").Append(LicensePlate).Append(", ");
            s.Append("plateConf=").Append(LicensePlateConfidence).Append(", ");
            s.Append("country=").Append(Country).Append(", ");
            s.Append("countryConf=").Append(CountryConfidence).Append(", ");
            if (Lane > 0)
            {
                s.Append("lane=").Append(Lane).Append(", ");
            }
            if (!string.IsNullOrEmpty(Direction))
            {
                s.Append("direction=").Append(Direction).Append(", ");
            }
            s.Append("hasOverviewImg=").Append(IsImageSet(OverviewImage)).Append(", ");
            s.Append("hasCutoutImg=").Append(IsImageSet(CutoutImage));

            return s.ToString();
        }

        /// <summary>
        /// Counts only image bytes. A cutout that has a position but no data reports 'no'.
        /// </summary>
        protected string IsImageSet(ANPRImage image)
        {
            if (image != null && image.ImageData != null)
            {
                return "yes";
            }
            return "no";
        }
    }

    /// <summary>
    /// Details from a detected Automatic Number Plate Recognition (ANPR) image.
    /// </summary>
    public class ANPRImage
    {
        /// <summary>
        /// Null when the size is unknown.
        /// </summary>
        public Size? ImageSize { get; set; }
        public byte[] ImageData { get; set; }
    }

    /// <summary>
    /// Details from a detected Automatic Number Plate Recognition (ANPR) cutout image.
    /// </summary>
    public class ANPRCutoutImage : ANPRImage
    {
        /// <summary>
        /// Top-left of the plate within the overview, set from the Axis plateCoordinates.
        /// </summary>
        public Point? ImagePosition { get; set; } 
    }
}
