using System;
using System.Threading;
using App.Configuration;
using Modbus.Icpcon;
using Xunit;

namespace Parking.Tests
{
    public class IoTests
    {
        private static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(20);
            }
            return condition();
        }

        // The ICP CON job's link: a module's input edge reaches the board's coil event, and a lamp switch reaches the module's coil.
        [Fact]
        public void IcpconBoardReportsInputEdgesAndSwitchesCoils()
        {
            using (IcpconModuleSlave module = new IcpconModuleSlave(IcpconModuleTypes.ET7060, 0))
            {
                module.Start();
                ModbusIoBoard board = new ModbusIoBoard("127.0.0.1", module.Info.CountIn, module.Info.CountOut, module.Port);
                int changedInput = -1;
                bool changedHigh = false;
                board.CoilChanged += (sender, input, high) => { changedInput = input; changedHigh = high; };
                board.Connect();
                try
                {
                    Assert.True(board.IsPolling);
                    module.SetInput(2, true);
                    Assert.True(WaitFor(() => changedInput == 2 && changedHigh));
                    Assert.True(board.GetInput(2));

                    board.SwitchOn(3);
                    Assert.True(module.GetCoil(3));
                    board.SwitchOff(3);
                    Assert.False(module.GetCoil(3));
                }
                finally
                {
                    board.Disconnect();
                }
            }
        }

        // A module that goes away ends the polling and reports the connection error (IOHandling reconnects on it).
        [Fact]
        public void IcpconBoardReportsLostModule()
        {
            IcpconModuleSlave module = new IcpconModuleSlave(IcpconModuleTypes.ET7060, 0);
            module.Start();
            ModbusIoBoard board = new ModbusIoBoard("127.0.0.1", module.Info.CountIn, module.Info.CountOut, module.Port);
            bool inError = false;
            board.ConnectionChanged += (sender, error) => inError = error;
            board.Connect();
            module.Stop();
            Assert.True(WaitFor(() => inError && !board.IsPolling));
            board.Disconnect();
        }
    }
}
