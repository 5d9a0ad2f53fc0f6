/*
 * Mirrors the JSON sent by a Tattile camera: device identity and time zone, the transit with its
 * timestamp and two images, and the read plate with its text, country, score and box.
 */
namespace ANPRServer.DOAs
{
    /// <summary>
    /// Tattile ANPR (Automatic Number Plate Recognition) JSON object class.
    /// </summary>
    public class TattileAnprJson
    {
        /// <summary>
        /// Device.
        /// </summary>
        public class Device
        {
            public string host_name { get; set; }
            public string time_zone { get; set; }
        }

        /// <summary>
        /// Transit.
        /// </summary>
        public class Transit
        {
            public string timestamp { get; set; }
            public string overview { get; set; }
            public string cutout { get; set; }
        }

        /// <summary>
        /// This nested Point is separate from System.Drawing.Point used elsewhere in this
        /// namespace.
        /// </summary>
        public class Point
        {
            public int x { get; set; }
            public int y { get; set; }
        }

        public class BoundingBox
        {
            /// <summary>
            /// The box is given by two corners instead of a position and size.
            /// </summary>
            public Point top_left { get; set; }
            public Point bottom_right { get; set; }
        }

        /// <summary>
        /// Plate.
        /// </summary>
        public class Plate
        {
            /// <summary>
            /// These are plain public fields while bounding_box is a property.
            /// </summary>
            public string country;
            public string text;
            public int score;

            public BoundingBox bounding_box { get; set; }
        }

        // Root

        public Device device { get; set; }
        public Transit transit { get; set; }
        public Plate plate { get; set; }
    }
}
