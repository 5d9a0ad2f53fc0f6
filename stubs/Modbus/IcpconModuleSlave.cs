// Stands in for an ICP CON I/O module (an ICP DAS ET-7000 Modbus TCP device): a Modbus TCP slave on 127.0.0.1
// whose digital inputs can be set (by a test or by hand, see stubs/IcpconModule) and whose coils (outputs) can be read.
// It answers FC1 read coils, FC2 read discrete inputs and FC5 write single coil; the input and coil counts are
// those of the module type in the catalogue (IcpconDefs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Modbus.Icpcon
{
    public class IcpconModuleSlave : IDisposable
    {
        private readonly bool[] m_inputs;
        private readonly bool[] m_coils;
        private readonly object m_lock = new object();
        private readonly List<TcpClient> m_clients = new List<TcpClient>();
        private TcpListener m_listener;

        /// <summary>Raised on a coil write (FC5) with the coil index and its new state.</summary>
        public event Action<int, bool> CoilWritten;

        public IcpconInfo Info { get; private set; }

        /// <summary>The listening port (the one chosen by the system when 0 was asked for).</summary>
        public int Port { get; private set; }

        public IcpconModuleSlave(IcpconModuleTypes type, int port)
        {
            Info = new IcpconDefs().GetModuleInfoByType(type);
            if (Info == null)
            {
                throw new ArgumentException("Unknown ICP CON module type " + type);
            }
            m_inputs = new bool[Info.CountIn];
            m_coils = new bool[Info.CountOut];
            Port = port;
        }

        public void Start()
        {
            m_listener = new TcpListener(IPAddress.Loopback, Port);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            if (m_listener != null)
            {
                m_listener.Stop();
            }
            lock (m_clients)
            {
                foreach (TcpClient client in m_clients)
                {
                    client.Close();
                }
                m_clients.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        public void SetInput(int index, bool state)
        {
            lock (m_lock)
            {
                m_inputs[index] = state;
            }
        }

        public bool GetCoil(int index)
        {
            lock (m_lock)
            {
                return m_coils[index];
            }
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_listener.AcceptTcpClient();
                    lock (m_clients)
                    {
                        m_clients.Add(client);
                    }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // listener stopped
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] header = new byte[7];
                while (ReadExactly(stream, header, 7))
                {
                    int length = (header[4] << 8) | header[5];
                    if (length < 2)
                    {
                        break;
                    }
                    byte[] pdu = new byte[length - 1];
                    if (!ReadExactly(stream, pdu, pdu.Length))
                    {
                        break;
                    }
                    byte[] reply = Answer(pdu);
                    byte[] frame = new byte[7 + reply.Length];
                    Array.Copy(header, frame, 4);
                    frame[4] = (byte)((reply.Length + 1) >> 8);
                    frame[5] = (byte)(reply.Length + 1);
                    frame[6] = header[6];
                    Array.Copy(reply, 0, frame, 7, reply.Length);
                    stream.Write(frame, 0, frame.Length);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                lock (m_clients)
                {
                    m_clients.Remove(client);
                }
                client.Close();
            }
        }

        /// <summary>Answers one request PDU (function code first) with the reply PDU.</summary>
        private byte[] Answer(byte[] pdu)
        {
            byte function = pdu[0];
            // A real ET-7000 module also answers other function codes, such as FC15 write multiple
            // coils; this stub answers each of them with exception code 1.
            if (pdu.Length < 5 || (function != 1 && function != 2 && function != 5))
            {
                return new byte[] { (byte)(function | 0x80), 1 }; // illegal function
            }
            int address = (pdu[1] << 8) | pdu[2];
            int value = (pdu[3] << 8) | pdu[4];
            lock (m_lock)
            {
                if (function == 5)
                {
                    if (address >= m_coils.Length)
                    {
                        return new byte[] { (byte)(function | 0x80), 2 }; // illegal data address
                    }
                    if (value != 0xFF00 && value != 0x0000)
                    {
                        return new byte[] { (byte)(function | 0x80), 3 }; // illegal data value
                    }
                    m_coils[address] = value == 0xFF00;
                }
                else
                {
                    bool[] points = function == 1 ? m_coils : m_inputs;
                    if (value < 1 || address + value > points.Length)
                    {
                        return new byte[] { (byte)(function | 0x80), 2 };
                    }
                    byte[] reply = new byte[2 + (value + 7) / 8];
                    reply[0] = function;
                    reply[1] = (byte)(reply.Length - 2);
                    for (int i = 0; i < value; i++)
                    {
                        if (points[address + i])
                        {
                            reply[2 + i / 8] |= (byte)(1 << (i % 8));
                        }
                    }
                    return reply;
                }
            }
            CoilWritten?.Invoke(address, value == 0xFF00);
            return pdu; // FC5 echoes the request
        }

        private static bool ReadExactly(NetworkStream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }
    }
}
