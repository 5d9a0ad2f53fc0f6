using System;
using App.Configuration;

namespace LorvaTro.DAO
{
    /// <summary>
    /// One coil of an ICP CON module and what it is used for: a lamp of a parking (and department or ACU), a loop
    /// at an ACU's reader, or a remote opening request for an ACU.
    /// </summary>
    public class ICPConModuleInfo
    {
        public ModbusIoBoard IcpConModule { get; set; }
        public int ACU { get; set; }
        public int ParkingIndex { get; set; }
        public int DepartmentId { get; set; }
        public int CoilIndex { get; set; }
        public bool ToInside { get; set; }
        public ModuleDeployment DeploymentKind { get; set; }
        public DateTime LastRisingEdgeTime { get; set; }

        public ICPConModuleInfo(ModbusIoBoard icpConModule, int parkingIndex, int departmentId, int coilIndex, ModuleDeployment deploymentKind)
            : this(icpConModule, 0, parkingIndex, departmentId, coilIndex, false, deploymentKind)
        {
        }

        public ICPConModuleInfo(ModbusIoBoard icpConModule, int acu, int coilIndex, bool toInside, ModuleDeployment deploymentKind)
            : this(icpConModule, acu, -1, 0, coilIndex, toInside, deploymentKind)
        {
        }

        public ICPConModuleInfo(ModbusIoBoard icpConModule, int acu, int parkingIndex, int departmentId, int coilIndex, bool toInside, ModuleDeployment deploymentKind)
        {
            IcpConModule = icpConModule;
            ACU = acu;
            ParkingIndex = parkingIndex;
            DepartmentId = departmentId;
            CoilIndex = coilIndex;
            ToInside = toInside;
            DeploymentKind = deploymentKind;
            LastRisingEdgeTime = DateTime.MinValue;
        }
    }
}
