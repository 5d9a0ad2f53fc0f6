using Modbus.Icpcon;

namespace Parking_R2_Mgr.DAO
{
    /// <summary>
    /// This is a class representing any I/O board / device.
    /// </summary>
    public class MgrIOBoard
    {
        #region Properties
        /// <summary>
        /// The unique address, which is IP address in our case. 
        /// </summary>
        public string UniqueAddress { get; set; }

        /// <summary>
        /// The module's name. 
        /// </summary>
        public string BoardName { get; set; }
        /// <summary>
        /// Module's input count. 
        /// </summary>
        public int NumInputs { get; set; }
        /// <summary>
        /// Module's output count. 
        /// </summary>
        public int NumOutputs { get; set; }

        /// <summary>
        /// The I/O module type. If it's the zalleren I/O board it returns -1. 
        /// </summary>
        public int ModuleType { get; private set; } = -1;

        /// <summary>
        /// Returns true if the current instance is the zalleren I/O board. Otherwise it returns false. 
        /// </summary>
        public bool IsZallerenIOBoard
        {
            // ModuleType -1 is the only marker for the built-in board, so any other module type
            // reads as not the built-in board.
            get => ModuleType == -1;
            private set
            {
                if (value)
                    ModuleType = -1;
                else
                    ModuleType = 0;
            }
        }
        /// <summary>
        /// The network port (0 for zalleren I/O board). 
        /// </summary>
        public int PortNumber { get; private set; }
        #endregion

        public override string ToString()
        {
            return BoardName;
        }

        public MgrIOBoard(bool isZallerenIOBoard)
        {
            IsZallerenIOBoard = isZallerenIOBoard;
            NumInputs = 0;
            NumOutputs = 0;
            // The non-built-in default port is 502, the standard Modbus TCP port, matching
            // MgrICPConModule.
            PortNumber = isZallerenIOBoard ? 0 : 502;
        }

        /// <summary>
        /// Copy constructor that copies ModuleType directly, because IsZallerenIOBoard has no public
        /// setter.
        /// </summary>
        public MgrIOBoard(MgrIOBoard otherBoard)
        {
            UniqueAddress = otherBoard.UniqueAddress;
            BoardName = otherBoard.BoardName;
            NumInputs = otherBoard.NumInputs;
            NumOutputs = otherBoard.NumOutputs;
            ModuleType = otherBoard.ModuleType;
            PortNumber = otherBoard.PortNumber;
        }

        public MgrIOBoard(MgrICPConModule mod)
        {
            UniqueAddress = mod.IPAddress;
            BoardName = mod.ModuleName;
            NumInputs = mod.ICPConInfo.CountIn;
            NumOutputs = mod.ICPConInfo.CountOut;
            ModuleType = (int)mod.ICPConInfo.IcpconModuleType;
            PortNumber = mod.PortNumber;
        }

        /// <summary>
        /// Returns the I/O board's unique address. 
        /// </summary>
        /// <returns></returns>
        public string GetUniqueAddress()
        {
            return string.Format("{0}_{1}", UniqueAddress, PortNumber);
        }
    }
}
