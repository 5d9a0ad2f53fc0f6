/*
 * Reads parking configuration from the database file handed to the base class and turns the raw
 * results into objects the controls use: counter info, I/O boards, access levels, departments,
 * reader flags and device records. Most list and flag methods take a query string from StringTable
 * and pass the returned DataSet through a DataSetHelper check. They then walk the first table's
 * rows by column position. Most of them throw when that check fails, but GetIOBoards returns an
 * empty list instead. GetAccessDeviceRecords merges rows that share a serial number into one
 * DeviceRecord per device.
 */
using System;
using System.Collections.Generic;
using System.Data;
using A;
using B;
using a;
using App.Resources;
using LorvaTro.DAO;
using Parking_R2_Mgr.DAO;

namespace ParkingControls
{
    public class ParkingDataService : DatabaseAccessBase
    {
        public ParkingDataService(string databaseFile) : base(databaseFile)
        {
        }

        public DictParkingCounterInfo GetParkingCounterInfo(string asCounterName)
        {
            // The 'as' cast yields null when the lookup returns null or another type; in either
            // case the caller gets a new empty DictParkingCounterInfo, never null.
            DictParkingCounterInfo cnValues = b(asCounterName, DictParkingCounterInfo.ClassName) as DictParkingCounterInfo;
            if (cnValues == null)
            {
                cnValues = new DictParkingCounterInfo();
            }
            return cnValues;
        }

        public string GetNameOrNull(int anTag)
        {
            // Any exception from the lookup is swallowed and reported as null, so callers must be
            // ready for a null name.
            try
            {
                return l(anTag);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public List<MgrIOBoard> GetIOBoards() //bring all I/O boards
        {
            List<MgrIOBoard> boards = new List<MgrIOBoard>();
            DataSet bhResults = U();
            // If the check fails, the loop is skipped and an empty list comes back instead of an
            // exception. Each board is built with MgrIOBoard(true), so ModuleType is -1 and
            // PortNumber is 0. Input and output counts are set to 4 whatever the row holds.
            if (DataSetHelper.A(bhResults, true))
                foreach (DataRow row in bhResults.Tables[0].Rows)
                {
                    //Database columns are: ID (0), Name (1), and Address (2)
                    MgrIOBoard ioBoard = new MgrIOBoard(true)
                    {
                        BoardName = DataSetHelper.A(row, 1, StringTable.GetString405()),
                        UniqueAddress = DataSetHelper.A(row, 2, StringTable.GetString19()),
                        NumInputs = 4,
                        NumOutputs = 4
                    };

                    boards.Add(ioBoard);
                }
            return boards;
        }

        public List<AccessLevel> GetAccessLevels()
        {
            List<AccessLevel> accessLevels = new List<AccessLevel>();
            string q_GET_ALL_ACCESS_LEVELS = StringTable.GetString406();
            DataSet bhResults = b<QueryGetAllAccessLevels>(q_GET_ALL_ACCESS_LEVELS);

            // On failure the exception message is formatted with the value returned by m().
            if (!DataSetHelper.A(bhResults, false))
                throw new Exception(string.Format(StringTable.GetString407(), m()));

            foreach (DataRow row in bhResults.Tables[0].Rows)
            {
                // Column 0 becomes the ID, with -1 passed as the fallback argument, and column 1
                // becomes the name.
                accessLevels.Add(new AccessLevel(DataSetHelper.A(row, 0,  - 1), DataSetHelper.A(row, 1, StringTable.GetString408())));
            }
            return accessLevels;
        }

        public List<AccessLevel> GetDepartments()
        {
            // Departments come back as AccessLevel objects built from columns 0 and 1, as in
            // GetAccessLevels. The only other differences are the true passed to the result check
            // and the failure message.
            List<AccessLevel> departments = new List<AccessLevel>();
            string s = StringTable.GetString409();
            DataSet bhResults = b<QueryGetAllDepartments>(s);

            if (!DataSetHelper.A(bhResults, true))
                throw new Exception(string.Format(StringTable.GetString410(), m()));

            foreach (DataRow row in bhResults.Tables[0].Rows)
            {
                departments.Add(new AccessLevel(DataSetHelper.A(row, 0,  - 1), DataSetHelper.A(row, 1, StringTable.GetString408())));
            }
            return departments;
        }

        public bool HasKeyboard(int anReaderID)
        {
            // The reader ID is substituted into the StringTable query template before the query
            // runs.
            string s = string.Format(StringTable.GetString411(), anReaderID);
            DataSet bhResults = b<QueryReaderHasKeyBoard>(s);

            if (!DataSetHelper.A(bhResults, false))
                throw new Exception(string.Format(StringTable.GetString412(), m()));

            // Only the first cell of the first row is read. The result is true for any non-zero
            // value, and also for null, because a null int? compares unequal to 0.
            int? num = DataSetHelper.A(bhResults.Tables[0].Rows[0], 0);
            return num != 0;
        }

        public bool IsAcuAlarmIntegrationSet(int acu)
        {
            string s = string.Format(StringTable.GetString413(), acu);
            DataSet bhResults = b<QueryACUAlarmIntegrationIsSet>(s);
            if (!DataSetHelper.A(bhResults, false))
                throw new Exception(string.Format(StringTable.GetString414(), m()));

            // Same rule as HasKeyboard: a non-zero or null value in the first cell yields true.
            int? num = DataSetHelper.A(bhResults.Tables[0].Rows[0], 0);
            return num != 0;
        }

        public Dictionary<int, Net2Base.DAO.DeviceRecord> GetAccessDeviceRecords()
        {
            Dictionary<int, Net2Base.DAO.DeviceRecord> cnReader = new Dictionary<int, Net2Base.DAO.DeviceRecord>();
            string s = StringTable.GetString415();
            DataSet bhResults = b<QueryGetAccessDeviceRecords>(s);

            if (!DataSetHelper.A(bhResults, true))
                throw new DataAccessException(string.Format(StringTable.GetString416()));

            // Maps serial number to device name; serial numbers not in this map get the
            // StringTable fallback name instead.
            Dictionary<int, string> spacers = aj();

            // This starting value is overwritten on every row before it is used.
            string spacerName = StringTable.GetString19();
            
            foreach (DataRow row in bhResults.Tables[0].Rows)
            {
                int areaID = DataSetHelper.A(row, 0, 0);
                string readerName = DataSetHelper.a(row, 1);
                int serialNumber = DataSetHelper.A(row, 2, 0);
                int ctrlDir = DataSetHelper.A(row, 3, 0);
                int id = DataSetHelper.A(row, 4, 0);
                int dft = DataSetHelper.A(row, 5, 0);
                int rdrAct = DataSetHelper.A(row, 6, 0);
                int sig = DataSetHelper.A(row, 7, 0);
                string areaName = DataSetHelper.a(row, 8);
                // True whenever column 9 reads as anything other than -1.
                bool isNet2NanoDevice = DataSetHelper.A(row, 9, - 1) != - 1;
                if (spacers.ContainsKey(serialNumber))
                {
                    spacerName = spacers[serialNumber];
                }
                else
                    spacerName = StringTable.GetString417();

                Net2Base.DAO.DeviceRecord spacer = null;

                // Rows are grouped by serial number. The first row for a device creates its record
                // with that row's name and Nano flag, and later rows only add area data. Example:
                // two rows with serial 1234, one with ctrlDir 1 and one with 0, yield a single
                // record with both its to-area and from-area set.
                if (cnReader.ContainsKey(serialNumber))
                {
                    spacer = cnReader[serialNumber];
                }
                else
                {
                    spacer = new Net2Base.DAO.DeviceRecord(serialNumber, spacerName, isNet2NanoDevice);
                    cnReader.Add(serialNumber, spacer);
                }

                // Direction 1 fills the to-area side; every other value, not just 0, fills the
                // from-area side.
                if (ctrlDir == 1)
                {
                    spacer.SetToArea(areaID, id, dft, rdrAct, sig, readerName, areaName);
                }
                else
                {
                    spacer.SetFromArea(areaID, id, dft, rdrAct, sig, readerName, areaName);
                }
            }
            return cnReader;
        }
        /// <summary>
        /// Static and writable, so a change made anywhere applies to every user of this class;
        /// nothing in this class reads it.
        /// </summary>
        public static int MaxCounterValue = 1000000;
  }
}
