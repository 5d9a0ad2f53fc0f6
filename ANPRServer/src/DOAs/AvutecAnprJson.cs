namespace ANPRServer.DOAs
{
    ///<summary>
    /// Avutec ANPR (Automatic Number Plate Recognition) JSON object class.
    ///</summary>
    public class AvutecAnprJson
    {
        public string anpr_path { get; set; }
        /// <summary>
        /// An absent key leaves 0, which the worker treats as no confidence.
        /// </summary>
        public int confidence { get; set; }
        public string country { get; set; }
        public string image { get; set; }
        public string license_plate { get; set; }
        public string timestamp { get; set; }
        public string unit_id { get; set; }
        public string name { get; set; }
        public string image_context { get; set; }
    }
}
