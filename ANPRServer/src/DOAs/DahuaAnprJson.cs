/*
 * Mirrors the nested JSON of a Dahua plate event: a single Picture root holds the images, the
 * plate detection, snapshot details and vehicle details, each as its own nested class.
 */
using System;

namespace ANPRServer.DOAs
{
    /// <summary>
    /// Dahua ANPR (Automatic Number Plate Recognition) JSON object class.
    /// </summary>
    public class DahuaAnprJson
    {
        /// <summary>
        /// Shared shape for the cutout, normal and vehicle pictures, each a content string with a
        /// name.
        /// </summary>
        public class PicDataType
        {
            public String Content { get; set; }
            public String PicName { get; set; }
        }

        public class PlateDataType
        {
            /// <summary>
            /// Plate box as a bare integer array; its length and order are not checked here.
            /// </summary>
            public int[] BoundingBox { get; set; }
            public int Channel { get; set; }
            public int Confidence { get; set; }
            public bool IsExist { get; set; }
            public String PlateColor { get; set; }
            public String PlateNumber { get; set; }
            public String PlateType { get; set; }
            public int UploadNum { get; set; }
        }

        public class SnapInfoDataType
        {
            /// <summary>
            /// Time values are kept as text and left for the caller to parse.
            /// </summary>
            public String AccurateTime { get; set; }
            public String DefenceCode { get; set; }
            public String DeviceID { get; set; }
            public String Direction { get; set; }
            public bool OpenStrobe { get; set; }
            public String SnapTime { get; set; }
        }

        public class VehicleDataType
        {
            public String VehicleSeries { get; set; }
            public String VehicleSign { get; set; }
            public String VehicleType { get; set; }
        }

        public class PictureType
        {
            public PicDataType CutoutPic { get; set; }
            public PicDataType NormalPic { get; set; }
            public PlateDataType Plate { get; set; }
            public SnapInfoDataType SnapInfo { get; set; }
            public VehicleDataType Vehicle { get; set; }
            public PicDataType VehiclePic { get; set; }
        }

        /// <summary>
        /// The property names are the keys the data is matched against, so renaming one stops it
        /// from being filled.
        /// </summary>
        public PictureType Picture { get; set; }
    }
}
