// Stands in for the NModbus library (Modbus.Device.ModbusIpMaster), which no registry here serves.
// A small Modbus TCP client with only the members the code calls (App src/App/Configuration/ModbusIoBoard.cs):
// FC2 read discrete inputs and FC5 write single coil, framed with the MBAP header
// (transaction id, protocol id 0, length, unit id) on the caller's connected TcpClient.
using System;
using System.IO;
using System.Net.Sockets;

namespace Modbus.Device
{
    public class ModbusIpMaster
    {
        private readonly NetworkStream m_stream;
        private ushort m_transactionId;

        public byte DefaultIpSlaveUnitId { get; set; } = 1;

        private ModbusIpMaster(TcpClient tcpClient)
        {
            m_stream = tcpClient.GetStream();
        }

        public static ModbusIpMaster CreateIp(TcpClient tcpClient)
        {
            if (tcpClient == null)
            {
                throw new ArgumentNullException(nameof(tcpClient));
            }
            return new ModbusIpMaster(tcpClient);
        }

        /// <summary>FC2: reads numberOfPoints discrete inputs from startAddress.</summary>
        public bool[] ReadInputs(ushort startAddress, ushort numberOfPoints)
        {
            byte[] reply = Request(2, new byte[] { (byte)(startAddress >> 8), (byte)startAddress, (byte)(numberOfPoints >> 8), (byte)numberOfPoints });
            int byteCount = reply[1];
            if (byteCount < (numberOfPoints + 7) / 8 || reply.Length < 2 + byteCount)
            {
                throw new IOException("Modbus reply too short for " + numberOfPoints + " inputs.");
            }
            bool[] states = new bool[numberOfPoints];
            for (int i = 0; i < numberOfPoints; i++)
            {
                states[i] = (reply[2 + i / 8] & (1 << (i % 8))) != 0;
            }
            return states;
        }

        /// <summary>FC5: sets one coil on (0xFF00) or off (0x0000).</summary>
        public void WriteSingleCoil(ushort coilAddress, bool value)
        {
            Request(5, new byte[] { (byte)(coilAddress >> 8), (byte)coilAddress, (byte)(value ? 0xFF : 0x00), 0x00 });
        }

        /// <summary>Sends one request and returns the reply's PDU (function code first).</summary>
        private byte[] Request(byte functionCode, byte[] data)
        {
            ushort transactionId = ++m_transactionId;
            int length = 2 + data.Length;
            byte[] frame = new byte[6 + length];
            frame[0] = (byte)(transactionId >> 8);
            frame[1] = (byte)transactionId;
            frame[4] = (byte)(length >> 8);
            frame[5] = (byte)length;
            frame[6] = DefaultIpSlaveUnitId;
            frame[7] = functionCode;
            Array.Copy(data, 0, frame, 8, data.Length);
            m_stream.Write(frame, 0, frame.Length);

            byte[] header = ReadExactly(7);
            int replyLength = (header[4] << 8) | header[5];
            if (replyLength < 2)
            {
                throw new IOException("Modbus reply with bad length " + replyLength + ".");
            }
            byte[] pdu = ReadExactly(replyLength - 1);
            if (((header[0] << 8) | header[1]) != transactionId)
            {
                throw new IOException("Modbus reply for another transaction.");
            }
            if (pdu[0] == (functionCode | 0x80))
            {
                throw new InvalidOperationException(string.Format("Modbus exception code {0} for function {1}.", pdu.Length > 1 ? pdu[1] : 0, functionCode));
            }
            return pdu;
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = m_stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("Modbus connection closed.");
                }
                read += n;
            }
            return buffer;
        }
    }
}
