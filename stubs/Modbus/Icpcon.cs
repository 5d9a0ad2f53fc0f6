// Stands in for the ICP CON module catalogue of the Modbus library (Modbus.Icpcon), which no registry here serves:
// the ICP DAS ET-7000 module types the setup program offers and the service builds boards for, with each
// type's digital input and output counts. The type number is what the settings keys store.
using System.Collections.Generic;
using System.Linq;

namespace Modbus.Icpcon
{
    public enum IcpconModuleTypes
    {
        ET7044 = 0,
        ET7050 = 1,
        ET7051 = 2,
        ET7052 = 3,
        ET7060 = 4
    }

    public class IcpconInfo
    {
        public IcpconModuleTypes IcpconModuleType { get; private set; }
        public string Name { get; private set; }
        public ushort CountIn { get; private set; }
        public ushort CountOut { get; private set; }

        public IcpconInfo(IcpconModuleTypes type, string name, ushort countIn, ushort countOut)
        {
            IcpconModuleType = type;
            Name = name;
            CountIn = countIn;
            CountOut = countOut;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class IcpconDefs
    {
        public List<IcpconInfo> Modules { get; } = new List<IcpconInfo>
        {
            new IcpconInfo(IcpconModuleTypes.ET7044, "ET-7044", 8, 8),
            new IcpconInfo(IcpconModuleTypes.ET7050, "ET-7050", 12, 6),
            new IcpconInfo(IcpconModuleTypes.ET7051, "ET-7051", 16, 0),
            new IcpconInfo(IcpconModuleTypes.ET7052, "ET-7052", 8, 8),
            new IcpconInfo(IcpconModuleTypes.ET7060, "ET-7060", 6, 6)
        };

        /// <summary>The catalogue entry of a type, or null for a type not in it.</summary>
        public IcpconInfo GetModuleInfoByType(IcpconModuleTypes type)
        {
            return Modules.FirstOrDefault(m => m.IcpconModuleType == type);
        }
    }
}
