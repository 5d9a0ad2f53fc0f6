namespace Parking_R2_Mgr.DAO
{
    public class Rights
    {
        /// <summary>
        /// Whether or not the operator is allowed to see anything. 
        /// </summary>
        public bool ViewValues { get; set; }
        /// <summary>
        /// Allows the operator to adjust the counter for his department. 
        /// </summary>
        public bool AdjustCounter { get; set; }

        /// <summary>
        /// Allows the operator to set a flag, enabling / disabling passing privileges from one parking to another. 
        /// </summary>
        public bool AllowPassing { get; set; }

        /// <summary>
        /// Defines if operator can manage allowed time for leaving parking. 
        /// </summary>
        public bool UserManagement { get; set; }

        /// <summary>
        /// Every right starts denied, and the caller grants each one explicitly.
        /// </summary>
        public Rights()
        {
            AdjustCounter = false;
            AllowPassing = false;
            ViewValues = false;
            UserManagement = false;
        }
    }
}
