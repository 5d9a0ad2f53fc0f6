namespace ANPRServer.DOAs
{
    /// <summary>
    /// Axis ANPR (Automatic Number Plate Recognition) JSON object class.
    /// </summary>
    public class AxisAnprJson
    {
        /// <summary>
        /// Public fields bind like properties. Time and confidence stay strings until the worker
        /// parses them.
        /// </summary>
        public string datetime;
        public string plateUTF8;
        public string plateCountry;
        public string plateConfidence;
        public string imageType;
        public string plateImageType;
        public string carMoveDirection;
        public int[] plateCoordinates;
        public string sensorProviderID;
    }
}
