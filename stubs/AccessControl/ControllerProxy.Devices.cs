// Stand-in for the access-control server's client library: ACUs, readers, relays and doors, I/O boards.
// Relay functions: 0 closes, 1 opens for the given time (ms; 5 s when none), 2 holds open. A door is open while one
// of its ACU's relays is open.
using System;
using System.Collections.Generic;
using System.Data;

namespace B
{
    public partial class ControllerProxy
    {
        /// <summary>Drives a relay of an ACU (relay index 0 = relay 1).</summary>
        public void ControlRelay(int serial, int relayIndex, int function, int timeMs, int reserved)
        {
            SetRelay(serial, relayIndex, function, timeMs);
        }

        /// <summary>Relay control as the data service calls it: (serial, relay index, function, time ms, mode).</summary>
        public bool A(int serial, int relayIndex, int function, int timeMs, int mode)
        {
            return SetRelay(serial, relayIndex, function, timeMs);
        }

        /// <summary>Relay control as the floor plan calls it (through SetPeripheralCounter).</summary>
        public void A(int serial, int relayIndex, int function, int timeMs, bool reserved)
        {
            SetRelay(serial, relayIndex, function, timeMs);
        }

        private bool SetRelay(int serial, int relayIndex, int function, int timeMs)
        {
            try
            {
                string openUntil = function == 1 ? Stamp(DateTime.Now.AddMilliseconds(timeMs > 0 ? timeMs : 5000)) : null;
                lock (dbLock)
                {
                    if (Execute("UPDATE Relays SET State = @p2, OpenUntil = @p3 WHERE SerialNumber = @p0 AND RelayIndex = @p1", serial, relayIndex, function, openUntil) == 0)
                    {
                        lastError = "unknown relay " + serial + "/" + relayIndex;
                        return false;
                    }
                    UpdateDoor(serial);
                }
                LogCommand("ControlRelay", string.Format("serial={0} relay={1} function={2} timeMs={3}", serial, relayIndex + 1, function, timeMs));
                return true;
            }
            catch (Exception e)
            {
                lastError = e.Message;
                return false;
            }
        }

        private void UpdateDoor(int serial)
        {
            Execute("UPDATE Doors SET DoorClosed = NOT EXISTS (SELECT 1 FROM Relays WHERE SerialNumber = @p0 AND State <> 0) WHERE SerialNumber = @p0", serial);
        }

        /// <summary>Closes the relays whose timed opening is over.</summary>
        private void EndTimedRelays()
        {
            DataSet due = Query("SELECT SerialNumber, RelayIndex FROM Relays WHERE State = 1 AND OpenUntil <= @p0", Stamp(DateTime.Now));
            if (due == null) { return; }
            foreach (DataRow row in due.Tables[0].Rows)
            {
                int serial = DataRowReader.A(row, 0, 0);
                lock (dbLock)
                {
                    Execute("UPDATE Relays SET State = 0, OpenUntil = NULL WHERE SerialNumber = @p0 AND RelayIndex = @p1", serial, DataRowReader.A(row, 1, 0));
                    UpdateDoor(serial);
                }
            }
        }

        public void FlashAccessAllowed(int serial, int subAddress)
        {
            LogCommand("FlashAccessAllowed", string.Format("serial={0} subAddress={1}", serial, subAddress));
        }

        public void FlashAccessDenied(int serial, int subAddress)
        {
            LogCommand("FlashAccessDenied", string.Format("serial={0} subAddress={1}", serial, subAddress));
        }

        /// <summary>Tells the ACUs which commands (event types) to report.</summary>
        public void SetCommandArray(short[] commands, int[] serials, int timeoutMs)
        {
            LogCommand("SetCommandArray", string.Format("commands={0} serials={1} timeoutMs={2}", string.Join(",", commands), string.Join(",", serials), timeoutMs));
        }

        /// <summary>ACU online.</summary>
        public bool q(int serial)
        {
            return Convert.ToInt32(Scalar("SELECT Online FROM ACUs WHERE SerialNumber = @p0", serial) ?? 0) != 0;
        }

        /// <summary>ACU accessible.</summary>
        public bool i(int serial)
        {
            return Convert.ToInt32(Scalar("SELECT Accessible FROM ACUs WHERE SerialNumber = @p0", serial) ?? 0) != 0;
        }

        /// <summary>Version of the server: major, minor, build.</summary>
        public int[] b()
        {
            return Array.ConvertAll(SystemInfo("Version").Split('.'), int.Parse);
        }

        /// <summary>The role of an operator (web user) of the server, -1 when there is none.</summary>
        public int A(int operatorId)
        {
            return Convert.ToInt32(Scalar("SELECT RoleID FROM Operators WHERE OperatorID = @p0", operatorId) ?? -1);
        }

        /// <summary>Resets a user's anti-passback state.</summary>
        public void a(int userId)
        {
            LogCommand("ResetAntipassback", "user=" + userId);
        }

        /// <summary>I/O board inputs: rows (index, name, state).</summary>
        public DataSet C(int boardId)
        {
            return Query("SELECT PointIndex, PointName, State FROM IOBoardPoints WHERE BoardID = @p0 AND IsOutput = 0 ORDER BY PointIndex", boardId);
        }

        /// <summary>I/O board outputs: rows (index, name, state).</summary>
        public DataSet c(int boardId)
        {
            return Query("SELECT PointIndex, PointName, State FROM IOBoardPoints WHERE BoardID = @p0 AND IsOutput = 1 ORDER BY PointIndex", boardId);
        }

        /// <summary>Sets an output of the I/O board at an address.</summary>
        public void A(int address, short index, bool value, int timeMs)
        {
            Execute("UPDATE IOBoardPoints SET State = @p2 WHERE IsOutput = 1 AND PointIndex = @p1 AND BoardID = (SELECT BoardID FROM IOBoards WHERE Address = @p0)", address, index, value ? 1 : 0);
            LogCommand("SetIOBoardOutput", string.Format("address={0} output={1} value={2}", address, index + 1, value));
        }

        /// <summary>I/O boards: rows (ID, Name, unique address: the MAC address the service finds its boards by).</summary>
        public DataSet U()
        {
            return Query("SELECT BoardID, BoardName, MacAddress FROM IOBoards ORDER BY BoardID");
        }

        /// <summary>ACU serial to name.</summary>
        public Dictionary<int, string> aj()
        {
            Dictionary<int, string> names = new Dictionary<int, string>();
            DataSet dataSet = Query("SELECT SerialNumber, ACUName FROM ACUs ORDER BY SerialNumber");
            if (dataSet != null)
            {
                foreach (DataRow row in dataSet.Tables[0].Rows) { names[DataRowReader.A(row, 0, 0)] = DataRowReader.A(row, 1, string.Empty); }
            }
            return names;
        }
    }
}
