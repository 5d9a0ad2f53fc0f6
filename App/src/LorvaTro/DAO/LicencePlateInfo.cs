namespace LorvaTro.DAO
{
    /// <summary>
    /// MOdels the necessary data to handle a license plate
    /// </summary>
    public class LicencePlateInfo
    {
        //===============================================================
        // Attributes
        //---------------------------------------------------------------
        /// <summary>Gets/sets the number of the ACU</summary>
        public int AcuController { get; set; }

        /// <summary>Gets or sets the subaddress: On subaddress 0-Insde-Out, on subaddress 1-outside-In</summary>
        public int SubAddress { get; set; }

        /// <summary>
        /// Gets/sets the detected license plate
        /// </summary>
        public string LicencePlate { get; set; }

        /// <summary>
        /// Gets/sets the time and date the license plate was detected
        /// </summary>
        public System.DateTime Timestamp { get; set; }
    }
}
