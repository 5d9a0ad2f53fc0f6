using System;

namespace ObveRex.DAOs
{
    /// <summary>
    /// An operator's name, numeric id and role id.
    /// </summary>
    public class Operator
    {
        /// <summary>
        /// Operator name
        /// </summary>
        public String OperatorName
        {
            get;
            set;
        }

        /// <summary>
        /// Operator ID
        /// </summary>
        public int OperatorId
        {
            get;
            set;
        }

        /// <summary>
        /// operator role
        /// </summary>
        public int OperatorRoleId
        {
            get;
            set;
        }
    }
}
