// Stands in for an ICP CON I/O module on the network: runs IcpconModuleSlave on 127.0.0.1.
// Usage: mono IcpconModule.exe <port> [type number, default 4 = ET-7060]
// Then type "in <index> 1|0" to set an input, "coils" to show the outputs; end of input stops it.
using System;
using Modbus.Icpcon;

namespace IcpconModule
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: IcpconModule.exe <port> [type number]");
                return 1;
            }
            IcpconModuleTypes type = args.Length > 1 ? (IcpconModuleTypes)int.Parse(args[1]) : IcpconModuleTypes.ET7060;
            IcpconModuleSlave slave = new IcpconModuleSlave(type, int.Parse(args[0]));
            slave.CoilWritten += (coil, on) => Console.WriteLine("coil {0} {1}", coil, on ? "ON" : "OFF");
            slave.Start();
            Console.WriteLine("{0} ({1} inputs, {2} coils) on 127.0.0.1:{3}", slave.Info.Name, slave.Info.CountIn, slave.Info.CountOut, slave.Port);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (words.Length == 3 && words[0] == "in")
                    {
                        slave.SetInput(int.Parse(words[1]), words[2] == "1");
                        Console.WriteLine("input {0} {1}", words[1], words[2] == "1" ? "ON" : "OFF");
                    }
                    else if (words.Length == 1 && words[0] == "coils")
                    {
                        for (int i = 0; i < slave.Info.CountOut; i++)
                        {
                            Console.Write(slave.GetCoil(i) ? "1" : "0");
                        }
                        Console.WriteLine();
                    }
                    else if (words.Length > 0)
                    {
                        Console.WriteLine("commands: in <index> 1|0, coils");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            slave.Stop();
            return 0;
        }
    }
}
