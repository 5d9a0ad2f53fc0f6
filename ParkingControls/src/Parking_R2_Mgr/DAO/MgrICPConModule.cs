using Modbus.Icpcon;

namespace Parking_R2_Mgr.DAO
{
    /// <summary>
    /// This class is a wrapper class that allows easy manipulation of ICP Con modules. It contains all the information about a specified board such as name and IP address. 
    /// </summary>
    public class MgrICPConModule
    {
        /// <summary>
        /// The ICP Con module IP address. 
        /// </summary>
        public string IPAddress { get; set; }
        /// <summary>
        /// The module's name. 
        /// </summary>
        public string ModuleName { get; set; }
        /// <summary>
        /// The module's port. For ICP Con modules it's 502. 
        /// </summary>
        public int PortNumber { get; set; } = 502;

        /// <summary>
        /// The ICP Con module info as read by Modbus icpcon class. 
        /// </summary>
        public IcpconInfo ICPConInfo { get; private set; }

        /// <summary>
        /// One flag per physical coil, sized from the module's reported counts, so indexes run from
        /// 0 to CountIn-1 and from 0 to CountOut-1.
        /// </summary>
        private bool[] m_inputCoilsUsed;
        private bool[] m_outputCoilsUsed;

        /// <summary>
        /// icpConInfo must be non-null, because its counts are read right away to size the coil
        /// arrays.
        /// </summary>
        public MgrICPConModule(IcpconInfo icpConInfo)
        {
            ICPConInfo = icpConInfo;

            m_inputCoilsUsed = new bool[icpConInfo.CountIn];
            m_outputCoilsUsed = new bool[icpConInfo.CountOut];
        }
    }
}
