using System;

namespace ANPRServer.DOAs
{
    /// <summary>
    /// Dahua ANPR (Automatic Number Plate Recognition) JSON object class.
    /// </summary>
    public class DahuaAliveJson
    {
        /// <summary>
        /// Only these two keys are bound. Other keys are ignored.
        /// </summary>
        public string Action { get; set; }
        public string DeviceID { get; set; }
    }
}
