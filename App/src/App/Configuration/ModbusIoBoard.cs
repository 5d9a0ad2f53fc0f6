/*
 * Talks Modbus TCP to one I/O board. Connect opens a TCP connection, builds a Modbus master and
 * starts a thread that reads every discrete input about every 50 ms, caching the states and
 * raising CoilChanged for each one that flips. Callers switch or pulse coils and read the cached
 * inputs, and all use of the master and socket is serialised by m_lock. A polling failure raises
 * ConnectionChanged with true and ends the thread, after which coil and input calls throw until
 * Connect runs again. Disconnect stops the thread before closing the socket.
 */
using App.Keys;
using Modbus.Device;
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace App.Configuration
{
	public class ModbusIoBoard
	{
		private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(StringTable.GetEntry50());

		public string HostName;

		private int m_port;

		private ushort m_inputCount;

		private ushort m_coilCount;

		/// <summary>
		/// Last polled value of each input, all false at start, so the first poll reports every
		/// input that is already on.
		/// </summary>
		private bool[] m_inputStates;

		private ModbusIpMaster m_master;

		private CoilChangedHandler m_coilChanged;

		private ConnectionChangedHandler m_connectionChanged;

		private volatile bool m_isPolling;

		private bool m_isConnected;

		/// <summary>
		/// Guards m_master and m_tcpClient across the poll thread, callers and CloseConnection.
		/// </summary>
		private object m_lock = new object();

		private Thread m_pollThread;

		private TcpClient m_tcpClient;

		/// <summary>
		/// Add and remove retry a compare-exchange until no other thread changed the delegate in
		/// between, so concurrent subscribers are not lost; ConnectionChanged below works the same
		/// way.
		/// </summary>
		public event CoilChangedHandler CoilChanged
		{
			add
			{
				CoilChangedHandler current = m_coilChanged;
				CoilChangedHandler previous;
				do
				{
					previous = current;
					CoilChangedHandler combined = (CoilChangedHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref m_coilChanged, combined, previous);
				}
				while ((object)current != previous);
			}
			remove
			{
				CoilChangedHandler current = m_coilChanged;
				CoilChangedHandler previous;
				do
				{
					previous = current;
					CoilChangedHandler remaining = (CoilChangedHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref m_coilChanged, remaining, previous);
				}
				while ((object)current != previous);
			}
		}

		public event ConnectionChangedHandler ConnectionChanged
		{
			add
			{
				ConnectionChangedHandler current = m_connectionChanged;
				ConnectionChangedHandler previous;
				do
				{
					previous = current;
					ConnectionChangedHandler combined = (ConnectionChangedHandler)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref m_connectionChanged, combined, previous);
				}
				while ((object)current != previous);
			}
			remove
			{
				ConnectionChangedHandler current = m_connectionChanged;
				ConnectionChangedHandler previous;
				do
				{
					previous = current;
					ConnectionChangedHandler remaining = (ConnectionChangedHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref m_connectionChanged, remaining, previous);
				}
				while ((object)current != previous);
			}
		}

		/// <summary>
		/// True from a successful Connect until Disconnect or a polling failure; EnsureConnected
		/// checks this, not IsConnected.
		/// </summary>
		public bool IsPolling
		{
			get
			{
				return m_isPolling;
			}
		}

		/// <summary>
		/// Set to true at the start of each Connect, whether or not the attempt succeeds; Connect
		/// reads the old value to tell a first connect from a reconnect in the log.
		/// </summary>
		public bool IsConnected
		{
			get
			{
				return m_isConnected;
			}
			private set
			{
				m_isConnected = value;
			}
		}

		/// <summary>
		/// Counts are cast to ushort, and the input cache is sized from the input count; 502 is the
		/// usual Modbus TCP port.
		/// </summary>
		public ModbusIoBoard(string hostName, int inputCount, int coilCount, int port = 502)
		{
			HostName = hostName;
			m_port = port;
			m_inputCount = (ushort)inputCount;
			m_coilCount = (ushort)coilCount;
			m_inputStates = new bool[m_inputCount];
		}

		/// <summary>
		/// On success, closes any previous socket, connects, uses unit id 1, starts polling, then
		/// raises ConnectionChanged with false. On failure no exception escapes: it is logged and
		/// ConnectionChanged is raised with true.
		/// </summary>
		public void Connect()
		{
			try
			{
				bool wasConnected = IsConnected;
				IsConnected = true;
				CloseConnection();
				m_tcpClient = new TcpClient(HostName, m_port);
				m_master = ModbusIpMaster.CreateIp(m_tcpClient);
				m_isPolling = true;
				m_master.DefaultIpSlaveUnitId = 1;
				m_pollThread = new Thread(PollLoop);
				m_pollThread.Start();
				if (wasConnected)
				{
					Log.Info("-AccessIO.Instance() -> After reconnect to " + HostName + ".");
				}
				else
				{
					Log.Debug("-AccessIO.Instance() -> Success when connect to " + HostName + ".");
				}
				if (m_connectionChanged != null)
				{
					m_connectionChanged(this, false);
				}
			}
			catch (Exception ex)
			{
				// Exact type checks: only IOException and InvalidOperationException themselves get
				// the warning, while derived types fall to the error branch.
				if (ex.GetType() == typeof(IOException) || ex.GetType() == typeof(InvalidOperationException))
				{
					Log.Warn(string.Format("-AccessIO.Instance() -> Failed to connect to {0}:{1}, or port not available for ModbusIpMaster creation.", HostName, m_port));
				}
				else
				{
					Log.Error(" Error initializing communications with - General Exception. EX_Type " + ex.GetType().ToString() + ", AccessIOIP " + HostName + ", Port " + m_port + ", Ex " + ex);
				}
				if (m_connectionChanged != null)
				{
					m_connectionChanged(this, true);
				}
			}
		}

		/// <summary>
		/// The flag is cleared and the thread joined before the socket is closed, so the poll loop
		/// has ended before the master is set to null.
		/// </summary>
		public void Disconnect()
		{
			m_isPolling = false;
			if (m_pollThread != null)
			{
				m_pollThread.Join();
			}
			CloseConnection();
		}

		private void CloseConnection()
		{
			lock (m_lock)
			{
				m_master = null;
				if (m_tcpClient != null)
				{
					m_tcpClient.Close();
					m_tcpClient = null;
				}
			}
		}

		/// <summary>
		/// Throws when not polling; an index outside 0 to coil count minus 1 is logged and ignored.
		/// SwitchOff follows the same rules.
		/// </summary>
		public void SwitchOn(int coil)
		{
			EnsureConnected(coil);
			if (IsValidCoil(coil))
			{
				lock (m_lock)
				{
					m_master.WriteSingleCoil((ushort)coil, true);
				}
			}
		}

		private bool IsValidCoil(int coil)
		{
			if (coil >= m_coilCount || coil < 0)
			{
				Log.Error(string.Format("-AccessIO.ActivateOutputCoil() -> Illegal Coil #{0}, max. is {1}", coil, m_coilCount));
				return false;
			}
			return true;
		}

		private bool IsValidInput(int input)
		{
			if (input >= m_inputCount || input < 0)
			{
				Log.Error(string.Format("-AccessIO.ObtainInputStatus() -> Illegal Input #{0}, max. is {1}", input, m_inputCount));
				return false;
			}
			return true;
		}

		public void SwitchOff(int coil)
		{
			EnsureConnected(coil);
			if (IsValidCoil(coil))
			{
				lock (m_lock)
				{
					m_master.WriteSingleCoil((ushort)coil, false);
				}
			}
		}

		/// <summary>
		/// Checks run on the caller's thread, then on, wait and off run on a task, so the call
		/// returns at once. Example: PulseCoil(2, 500) returns, coil 2 goes on, and about 500 ms
		/// later off; errors inside the task are only logged.
		/// </summary>
		public void PulseCoil(int coil, int durationMs)
		{
			EnsureConnected(coil);
			if (IsValidCoil(coil))
			{
				Task.Factory.StartNew(delegate
				{
					ExecutePulse(coil, durationMs);
				});
			}
		}

		/// <summary>
		/// An index of 0 or more is named in the message; PollInputs passes -1 to get the message
		/// without one.
		/// </summary>
		public void EnsureConnected(int index)
		{
			if (!IsPolling)
			{
				if (index >= 0)
				{
					throw new Exception(string.Format("-AccessIO.CheckAccessIOBoardIsAlive() for Ouput {0} -> Board in IP {1} is not alive.", index, HostName));
				}
				throw new Exception("-AccessIO.CheckAccessIOBoardIsAlive() -> Board in IP " + HostName + " is not alive.");
			}
		}

		/// <summary>
		/// Returns the cached value from the last poll, not a fresh read. An invalid index logs and
		/// returns false, but a stopped board throws first.
		/// </summary>
		public bool GetInput(int input)
		{
			EnsureConnected(input);
			bool state;
			if (IsValidInput(input))
			{
				lock (m_lock)
				{
					state = m_inputStates[input];
				}
			}
			else
			{
				return false;
			}
			return state;
		}

		private void ExecutePulse(int coil, int durationMs)
		{
			try
			{
				SwitchOn(coil);
				Thread.Sleep(durationMs);
				SwitchOff(coil);
			}
			catch (Exception ex)
			{
				Log.ErrorFormat("ExecuteImpulse() error. Idx {0}, DelayMs {1}, Ex {2}", coil, durationMs, ex);
			}
		}

		/// <summary>
		/// Reads all inputs starting at address 0 under the lock, then compares each with the cache
		/// outside it and raises CoilChanged with the input index and new value; handlers run on
		/// the poll thread.
		/// </summary>
		private void PollInputs()
		{
			EnsureConnected(-1);
			bool[] states = null;
			lock (m_lock)
			{
				states = m_master.ReadInputs(0, m_inputCount);
			}
			for (int i = 0; i < m_inputCount; i++)
			{
				if (states[i] != m_inputStates[i])
				{
					if (m_coilChanged != null)
					{
						m_coilChanged(this, i, states[i]);
					}
				}
				m_inputStates[i] = states[i];
			}
		}

		/// <summary>
		/// Any exception stops polling: it is logged, ConnectionChanged is raised with true, and
		/// m_isPolling is cleared so later calls throw until Connect is called again.
		/// </summary>
		private void PollLoop()
		{
			while (IsPolling)
			{
				try
				{
					PollInputs();
					Thread.Sleep(50);
				}
				catch (Exception ex)
				{
					if (ex.GetType() == typeof(IOException) || ex.GetType() == typeof(InvalidOperationException))
					{
						Log.Warn(string.Format("-AccessIO.ListeningTask() -> Exception accesing {0}:{1}.", HostName, m_port));
					}
					else
					{
						Log.Error(string.Format("-AccessIO.ListeningTask() -> Unexpected exception {0}, accesing {1}:{2}, exception {3}.", ex.GetType().ToString(), HostName, m_port, ex));
					}
					if (m_connectionChanged != null)
					{
						m_connectionChanged(this, true);
					}
					break;
				}
			}
			m_isPolling = false;
			Log.Info("-AccessIO.ListeningTask() -> Task exited.");
		}
	}
}
