namespace ANPRServer.DOAs
{
    /// <summary>
    /// Dahua ANPR (Automatic Number Plate Recognition) response JSON object class.
    /// </summary>
    public class DahuaResponseJson
    {
        /// <summary>
        /// Property names are the JSON keys, so renaming them changes the wire format.
        /// </summary>
        public bool Result { get; set; }
        public string DeviceID { get; set; }
    }
}
