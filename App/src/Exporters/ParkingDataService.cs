/*
 * Each public method here maps one caller request onto a single shared controller proxy, which is
 * fixed in the constructor. Most reads follow one path: build query text from a string table entry
 * and escaped or numeric arguments, fetch a data set through Proxy.b, test it with
 * DataRowReader.A, then read the first table's columns by position or name, with a default for
 * each. A failed test either throws with Proxy.m() text appended, or returns null, -1 or an empty
 * result, depending on the method. Writes for users, tokens, counters, events and ACU flags are
 * handed to proxy calls, and several of them only log a warning when the call returns false.
 * StoreKey is shared state that must be set before the persistent ACU and store-key counter
 * methods run.
 */
using System;
using System.Drawing;

using Net2Base.Net2Proxy;
using Net2Base.DAO;
using LorvaTro.DAO;
using LorvaTro.LocalDatabase.DAOs;

using A;
using a;
using B;
using App.Configuration;
using App.Keys;

using log4net;

namespace Exporters
{
	/// <summary>
	/// Implements eight query and store interfaces on top of one proxy. The only state is the
	/// proxy, StoreKey and the static logger, so calls on one instance depend on each other only
	/// through StoreKey.
	/// </summary>
	public class ParkingDataService : IDepartmentQueries, IUserQueries, IPresenceQueries, IAccessRightsQueries, IEventQueries, IDoorStatusQueries, IUserLifecycle, IDictionaryStore
	{
		/// <summary>
		/// One logger is shared by every instance. The warnings below, which stand in for
		/// exceptions on some failed writes, end up here.
		/// </summary>
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ParkingDataService));

		/// <summary>
		/// These values fill the two leading arguments of Proxy.A in AssignCardToCounter,
		/// RevokeCardFromCounter and ResetCardAssignment, with EventTypeGrant first each time. They
		/// are static and writable, so a change reaches every instance.
		/// </summary>
		public static int EventTypeGrant = 556;
        public static int EventTypeDeny = 560;


        public static int EventTypeAssign = 590;
        public static int EventTypeClear = 592;

        public static int EventTypeRevoke = 591;
		public static int MaxCounterValue = 1000000;

		/// <summary>
		/// This is assigned once, in the constructor. Every method reads it through the Proxy
		/// property.
		/// </summary>
		private readonly ControllerProxy proxy;


        /// <summary>
        /// This is the key for LoadPersistentAcuInfo, SavePersistentAcuInfo, SaveParkingCounter and
        /// LoadParkingCounterByStoreKey. It stays null until a caller sets it, because nothing in
        /// this class assigns it.
        /// </summary>
        string storeKey;
		public ControllerProxy Proxy { get { return proxy; } }
		public string StoreKey
		{
			get { return storeKey; }
			set { storeKey = value; }
		}

		/// <summary>
		/// Registers the event handler with Proxy.A, then the reconnect and lost handlers through
		/// two Proxy.B overloads, in that order, before the object is handed back to the caller.
		/// </summary>
		public ParkingDataService(ControllerProxy controllerProxy, Net2Base.Net2Proxy.AcuEventHandler acuEventHandler, Net2ReconnectHandler reconnectHandler, Net2LostHandler lostHandler)
		{
			proxy = controllerProxy;
			Proxy.A(acuEventHandler);
			Proxy.B(reconnectHandler);
			Proxy.B(lostHandler);
		}


        /// <summary>
        /// This returns the proxy's value as is, with no data set check or logging of its own.
        /// ResetCounter and SetPeripheralCounter act on the same peripheral id.
        /// </summary>
        public int ReadCounterValue(int peripheralId)
		{
			return Proxy.A(peripheralId);
		}


        /// <summary>
        /// Returns one id per row of the first table, in row order. A null cell falls back to
        /// ControllerProxy.eG, so that value can show up in the list. No rows gives an empty list,
        /// not an exception.
        /// </summary>
        public System.Collections.Generic.List<int> FindUserIds(string value, string fieldName)
		{
			System.Collections.Generic.List<int> userIds = new System.Collections.Generic.List<int>();


        	// The field name and the value are escaped by doubling quotes. DateTime.Now is
        	// formatted with the current culture because no format provider is passed.
        	string query = string.Format(StringTable.GetEntry212(), EscapeSql(fieldName), EscapeSql(value), DateTime.Now);
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetUserId>(query);
			// The test is called with true here. When it fails, the method throws a ProxyException
			// whose message ends with Proxy.m().
			if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(StringTable.GetEntry213() + Proxy.m()); }


			foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
				userIds.Add(DataRowReader.A(row, 0, ControllerProxy.eG));
			}
            return userIds;
		}


        /// <summary>
        /// The check passes false, and Rows[0] is then read without a row count test, so this
        /// method relies on that check for a first row. A null name cell gives GetEntry4.
        /// </summary>
        public string GetReaderName(int serial, int subAddress)
		{
            string query = string.Format(StringTable.GetEntry214(), serial, subAddress);
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetReaderName>(query);

            if (!DataRowReader.A(dataSet, false)) { throw new ProxyException(string.Format(StringTable.GetEntry215(), serial, subAddress)); }

            return DataRowReader.A(dataSet.Tables[0].Rows[0], 0, StringTable.GetEntry4());
		}


        /// <summary>
        /// Builds a map from peripheral id to a two-slot array. Slot 0 holds the value from rows
        /// whose kind is 1, and slot 1 holds the value for any other kind.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, int[]> GetPeripheralCounters()
		{
			System.Collections.Generic.Dictionary<int, int[]> counters = new System.Collections.Generic.Dictionary<int, int[]>();


        	string query = StringTable.GetEntry216();
            System.Data.DataSet dataSet = Proxy.b<QueryGetPeripheralIds>(query);
			if (!DataRowReader.A(dataSet, false)) { throw new System.Exception(string.Format(StringTable.GetEntry217(), Proxy.m())); }


			foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
                int peripheralId = DataRowReader.A(row, 0, 0);
                int counterValue = DataRowReader.A(row, 1, 0);
                int counterKind = DataRowReader.A(row, 2, 0);

				// The array is created the first time an id appears, so later rows for the same id
				// fill its other slot. For example, rows (7, 12, 1) and (7, 3, 2) give counters[7]
				// = {12, 3}.
				if (!counters.ContainsKey(peripheralId)) { counters.Add(peripheralId, new int[2]); }

				// A second row with the same id and kind overwrites the earlier value. A kind that
				// never appears leaves its slot at 0.
				if (counterKind == 1) { counters[peripheralId][0] = counterValue; }
				else { counters[peripheralId][1] = counterValue; }
			}
            return counters;
		}


        public bool IsParkingEnabled()
		{
			return Proxy.aG();
		}


        public string ConnectionDescription
		{
			get { return Proxy.c(); }
		}


        /// <summary>
        /// Appends to the caller's list and never clears it, so calling twice with one list doubles
        /// the entries. departmentId comes from the argument, not from the row.
        /// </summary>
        public void LoadDepartmentUsers(int departmentId, System.Collections.Generic.List<UsersDepartment_t> users)
		{
			string query = string.Format(StringTable.GetEntry218(), departmentId);
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetUsersByDepartmentId>(query);
			if (!DataRowReader.A(dataSet, true)) { throw new System.Exception(string.Format(StringTable.GetEntry219(), Proxy.m())); }


            foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
				UsersDepartment_t user = new UsersDepartment_t
				{
					userId = DataRowReader.A(row, 0, 0),
					firstName = DataRowReader.A(row, 1, StringTable.GetEntry4()),
					middleName = DataRowReader.A(row, 2, StringTable.GetEntry4()),
					surName = DataRowReader.A(row, 3, StringTable.GetEntry4()),
					departmentId = departmentId
				};

				users.Add(user);
			}
		}


        /// <summary>
        /// Builds the query by appending formatted entry 221 to entry 220. Returns null when the
        /// test passes but there are no rows.
        /// </summary>
        public string GetUserGuid(int userId)
		{
			string query = StringTable.GetEntry220() + string.Format(StringTable.GetEntry221(), userId);
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetUserGUID>(query);
            if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(StringTable.GetEntry222() + Proxy.m()); }

            // An empty result means no user, so null comes back instead of an exception. Callers
            // must check for null.
            if (dataSet.Tables[0].Rows.Count <= 0) { return null; }
            return DataRowReader.A(dataSet.Tables[0].Rows[0], 0, StringTable.GetEntry4());
		}


        /// <summary>
        /// Each row's id (column 0) and text (column 1) are paired into a DepartmentEntry. This
        /// type is also used for departments in GetDepartments.
        /// </summary>
        public System.Collections.Generic.List<DepartmentEntry> GetAllUserIdentities()
		{
			System.Collections.Generic.List<DepartmentEntry> identities = new System.Collections.Generic.List<DepartmentEntry>();


        	string query = StringTable.GetEntry223();
            System.Data.DataSet dataSet = Proxy.b<QueryGetAllUserIdsAndGUIDs>(query);
            if (!DataRowReader.A(dataSet, false)) { throw new ProxyException(StringTable.GetEntry224() + Proxy.m()); }



			foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
				identities.Add(new DepartmentEntry(DataRowReader.A(row, 0, 0), DataRowReader.A(row, 1, StringTable.GetEntry4())));
			}
            return identities;
		}


        /// <summary>
        /// A null, empty or whitespace name returns 0 without querying. A query with no rows also
        /// returns 0, so callers can't tell these two cases apart.
        /// </summary>
        public int GetUserIdByName(string name)
		{
            if (string.IsNullOrWhiteSpace(name)) { return 0; }


        	string query = string.Format(StringTable.GetEntry225(), EscapeSql(name));
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetUserId>(query);
            if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(StringTable.GetEntry226() + Proxy.m()); }

            if (dataSet.Tables[0].Rows.Count <= 0) { return 0; }
            return DataRowReader.A(dataSet.Tables[0].Rows[0], 0, 0);
		}


        /// <summary>
        /// Always returns exactly 16 entries. Slot n-1 holds the name for field number n, and
        /// unused slots stay null.
        /// </summary>
        public System.Collections.Generic.List<string> GetUserCustomFields()
		{
			System.Collections.Generic.List<string> fields = new System.Collections.Generic.List<string>();


			// Pre-filling with nulls lets rows arrive in any order and be written by index. If the
			// data set test fails, all 16 nulls come back and nothing is thrown.
			for (int index = 1; index <= 16; index++) { fields.Add(null); }


        	string query = StringTable.GetEntry227();
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetUserField>(query);
            if (DataRowReader.A(dataSet, true))
            {
                foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
                {
                    int fieldNumber = DataRowReader.A(row, 0, 0);
                    // Field numbers outside 1..16 are ignored. For example, a row (3, name) lands
                    // in fields[2], while a row numbered 0 or 17 is dropped.
                    if (fieldNumber >= 1 && fieldNumber <= 16) { fields[fieldNumber - 1] = DataRowReader.A(row, 1, StringTable.GetEntry4()); }
                }
            }
            return fields;
		}


        /// <summary>
        /// Three outcomes: no matching row means false, with a debug log; a row whose start or end
        /// is null means false; otherwise the current time of day must fall within the row's
        /// window.
        /// </summary>
        public bool IsAccessPermitted(int userId, int serial, int subAddress)
		{
			string query = string.Format(StringTable.GetEntry228(), userId, serial, subAddress);
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetUserHasAccessRights>(query);
            if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(string.Format(StringTable.GetEntry229(), userId, Proxy.m())); }


			if (dataSet.Tables[0].Rows.Count == 0)
			{
				log.DebugFormat(StringTable.GetEntry230(), userId, serial, subAddress);
				return false;
			}


			// Columns 0 and 1 are read as nullable DateTime values. The trailing false is the flag
			// passed to DataRowReader.A for both.
			DateTime? startTime = DataRowReader.A(dataSet.Tables[0].Rows[0], 0, false);
			DateTime? endTime = DataRowReader.A(dataSet.Tables[0].Rows[0], 1, false);


			if (startTime.HasValue && endTime.HasValue)
			{
				// Only hour, minute and second are copied into the Time values, so the date parts
				// of the stored start and end have no effect on the result.
				Time now = new Time(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
				Time start = new Time(startTime.Value.Hour, startTime.Value.Minute, startTime.Value.Second);
				Time end = new Time(endTime.Value.Hour, endTime.Value.Minute, endTime.Value.Second);


                // The start check allows equality but the end check does not. With a window of
                // 08:00:00 to 17:00:00, a call at exactly 08:00:00 passes and one at exactly
                // 17:00:00 fails.
                return start.CompareTo(now) <= 0 && end.CompareTo(now) > 0;
			}


            return false;
		}


        /// <summary>
        /// The key is escaped before formatting. No rows returns null. ExpiryDate falls back to
        /// ControllerProxy.G() when column 6 is null.
        /// </summary>
        public UserNameDepartmentInfo GetUserNameDepartment(string userKey)
		{
			string query = string.Format(StringTable.GetEntry231(), EscapeSql(userKey));
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetUserNameDepartmentInfo>(query);
            if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(string.Format(StringTable.GetEntry232(), userKey, Proxy.m())); }


            if (dataSet.Tables[0].Rows.Count == 0) { return null; }

			System.Data.DataRow row = dataSet.Tables[0].Rows[0];

			return new UserNameDepartmentInfo
			{
				FirstName = DataRowReader.A(row, 0, StringTable.GetEntry4()),
				MiddleName = DataRowReader.A(row, 1, StringTable.GetEntry4()),
				Surname = DataRowReader.A(row, 2, StringTable.GetEntry4()),
				DepartmentName = DataRowReader.A(row, 3, StringTable.GetEntry4()),
                DepartmentId = DataRowReader.A(row, 4, 0),
                UserId = DataRowReader.A(row, 5, 0),
                ExpiryDate = DataRowReader.A(row, 6, ControllerProxy.G(), false)
			};
		}


        /// <summary>
        /// Any row at all counts as true. A failed test throws without the Proxy.m() suffix that
        /// most other methods add.
        /// </summary>
        public bool HasAlarmAcus()
		{
			string query = StringTable.GetEntry233();
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetHasAlarmACUs>(query);
            if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(StringTable.GetEntry234()); }


            return dataSet.Tables[0].Rows.Count > 0;
		}


        public void ResetCounter(int peripheralId)
		{
            Proxy.a(peripheralId);
		}


        /// <summary>
        /// This differs from ClearAccessEvent only in the second argument (1 here, 0 there). A
        /// false result is logged as a warning, not thrown.
        /// </summary>
        public void TriggerAccessEvent(int serial, int subAddress)
		{
            if (!Proxy.A(serial, 1, 1, subAddress, 3)) { log.Warn(StringTable.GetEntry235() + serial.ToString() + StringTable.GetEntry236() + Proxy.m()); }
        }


        public void ClearAccessEvent(int serial, int subAddress)
		{
			if (!Proxy.A(serial, 0, 1, subAddress, 3)) { log.Warn(StringTable.GetEntry237() + serial.ToString() + StringTable.GetEntry236() + Proxy.m()); }
        }


        /// <summary>
        /// Unlike most readers, a failed check returns null instead of throwing. Column 0 of the
        /// first row is read through DataRowReader.a.
        /// </summary>
        public string GetEventDetails(int eventId)
		{
			string query = string.Format(StringTable.GetEntry238(), eventId);
            System.Data.DataSet dataSet = Proxy.b<QueryGetEventDetails>(query);
            if (!DataRowReader.A(dataSet, false)) { return null; }
            return DataRowReader.a(dataSet.Tables[0].Rows[0], 0);
		}


        /// <summary>
        /// Blocks the calling thread. For each ACU flagged IsParkingAccessACU, it polls Proxy.q
        /// until that returns true. Other ACUs are skipped.
        /// </summary>
        public void WaitForParkingAcus(System.Collections.Generic.List<MonitoredACU> acus)
		{
			foreach (MonitoredACU acu in acus)
			{
				if (acu.IsParkingAccessACU)
				{
					log.DebugFormat(StringTable.GetEntry239(), acu.Serial);


					bool found = false;
					// Allows up to 10 attempts with a 2000 ms sleep after each failed one. The
					// worst case for one ACU is 10 failed polls and 20 seconds of sleep before the
					// exception.
					for (int attempt = 0; attempt < 10; attempt++)
					{
						if (Proxy.q(acu.Serial))
						{
							found = true;
							break;
						}


						log.DebugFormat(StringTable.GetEntry240(), attempt + 1);
						System.Threading.Thread.Sleep(2000);
					}


					// The first ACU that never succeeds stops the loop, so ACUs after it in the
					// list are not polled.
					if (!found) { throw new System.Exception(string.Format(StringTable.GetEntry241(), acu.Serial, Proxy.m())); }
				}
			}
		}


        /// <summary>
        /// Missing ids default to -1 and missing names to GetEntry244, so a null row still produces
        /// an entry instead of being skipped.
        /// </summary>
        public System.Collections.Generic.List<DepartmentEntry> GetDepartments()
		{
			System.Collections.Generic.List<DepartmentEntry> departments = new System.Collections.Generic.List<DepartmentEntry>();


        	string query = StringTable.GetEntry242();
            System.Data.DataSet dataSet = Proxy.b<QueryGetDepartmentInfo>(query);

			if (!DataRowReader.A(dataSet, false)) { throw new System.Exception(string.Format(StringTable.GetEntry243(), Proxy.m())); }

			foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
				departments.Add(new DepartmentEntry(DataRowReader.A(row, 0, -1), DataRowReader.A(row, 1, StringTable.GetEntry244())));
			}


            return departments;
		}


        /// <summary>
        /// Both presence lookups default to the field named Field12_50 and build the final object
        /// in LoadUserPresence. This overload escapes the value text, while the id overload formats
        /// an int.
        /// </summary>
        public UserPresenceInfo GetUserPresenceByField(string value, string fieldName = "Field12_50")
		{
			string query = string.Format(StringTable.GetEntry245(), EscapeSql(fieldName), EscapeSql(value));
            return this.LoadUserPresence(query);
		}


        public UserPresenceInfo GetUserPresenceById(int userId, string fieldName = "Field12_50")
		{
			string query = string.Format(StringTable.GetEntry246(), EscapeSql(fieldName), userId);
            return this.LoadUserPresence(query);
		}


        /// <summary>
        /// The id from column 0 goes to the UserAbsence_t constructor. The remaining columns 1 to 4
        /// fill uuid and the three name parts.
        /// </summary>
        public System.Collections.Generic.List<UserAbsence_t> GetDepartmentUsers(int departmentId)
		{
			System.Collections.Generic.List<UserAbsence_t> users = new System.Collections.Generic.List<UserAbsence_t>();


        	string query = string.Format(StringTable.GetEntry247(), departmentId);
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetDepartmentUsers>(query);
            if (!DataRowReader.A(dataSet, true)) { throw new System.Exception(string.Format(StringTable.GetEntry248(), Proxy.m())); }

			foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
				UserAbsence_t user = new UserAbsence_t(DataRowReader.A(row, 0, 0))
				{
					uuid = DataRowReader.A(row, 1, StringTable.GetEntry4()),
					firstName = DataRowReader.A(row, 2, StringTable.GetEntry4()),
					middleName = DataRowReader.A(row, 3, StringTable.GetEntry4()),
					surName = DataRowReader.A(row, 4, StringTable.GetEntry4()),
				};


                users.Add(user);
			}


            return users;
		}


        /// <summary>
        /// Saves under StoreKey. The matching read is LoadParkingCounterByStoreKey, not
        /// LoadParkingCounter.
        /// </summary>
        public void SaveParkingCounter(DictParkingCounterInfo counterInfo)
		{
			this.Proxy.a(this.StoreKey, DictParkingCounterInfo.ClassName, counterInfo);
		}


		/// <summary>
		/// Saves under the GetEntry91 key, which is the key LoadParkingCounter reads. Defaults and
		/// per-store values are kept apart this way.
		/// </summary>
		public void SaveDefaultParkingCounter(DictParkingCounterInfo counterInfo)
		{
			this.Proxy.a(StringTable.GetEntry91(), DictParkingCounterInfo.ClassName, counterInfo);
		}


        /// <summary>
        /// Never returns null. A missing entry, or one that is not a DictParkingCounterInfo,
        /// becomes a new empty instance through the as cast.
        /// </summary>
        public DictParkingCounterInfo LoadParkingCounter()
        {
			DictParkingCounterInfo counterInfo = this.Proxy.b(StringTable.GetEntry91(), DictParkingCounterInfo.ClassName) as DictParkingCounterInfo;
			if (counterInfo == null) { counterInfo = new DictParkingCounterInfo(); }

			return counterInfo;
		}


        /// <summary>
        /// Fills Serial and SubAddress on the caller's object from columns 0 and 1 of the first
        /// row. A failed check throws and leaves the object unchanged.
        /// </summary>
        public void FillPeripheralInfo(ParkingCounterLookupInfo lookupInfo)
		{
			string query = string.Format(StringTable.GetEntry249(), lookupInfo.PeripheralId);
            System.Data.DataSet dataSet = this.Proxy.b<QueryReadPeripheralInfo>(query);

			if (!DataRowReader.A(dataSet, false)) { throw new System.Exception(string.Format(StringTable.GetEntry250(), lookupInfo, Proxy.m())); }


            lookupInfo.Serial = DataRowReader.A(dataSet.Tables[0].Rows[0], 0, 0);
            lookupInfo.SubAddress = DataRowReader.A(dataSet.Tables[0].Rows[0], 1, 0);
		}


        /// <summary>
        /// An acuSerial of 0 appends GetEntry252. Any other value appends a filter formatted with
        /// that serial. GetEntry254 is appended last either way.
        /// </summary>
        public System.Collections.Generic.List<UsersLastAccessACUs> GetUserLastAccessAcus(int userId, int acuSerial = 0)
		{
			System.Collections.Generic.List<UsersLastAccessACUs> lastAccesses = new System.Collections.Generic.List<UsersLastAccessACUs>();


        	string query = string.Format(StringTable.GetEntry251(), userId);
			
            if (acuSerial == 0) { query += StringTable.GetEntry252(); }
            else { query += string.Format(StringTable.GetEntry253(), acuSerial); }
			
            query += StringTable.GetEntry254();


			System.Data.DataSet dataSet = Proxy.b<QueryGetUserLastAccessACUs>(query);

			if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(string.Format(StringTable.GetEntry255())); }


			foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
				// Rows whose column 1 is null (default -1) or not positive are skipped. Only rows
				// with a positive value become entries.
				if (DataRowReader.A(row, 1, -1) > 0)
				{
					lastAccesses.Add(new UsersLastAccessACUs(DataRowReader.A(row, 1, 0), DataRowReader.A(row, 2, 0), DataRowReader.A(row, 3, false)));
				}
			}


            return lastAccesses;
		}


        /// <summary>
        /// A null status counts as not set, so an unreachable or unknown door reads as false, not
        /// as an exception.
        /// </summary>
        public bool IsIntruderAlarmSet(int serial)
        {
			DoorStatus status = this.Proxy.J(serial);
			return status != null && status.IntruderAlarmIsSet;
		}


		/// <summary>
		/// All three conditions must hold. A status that is present but not known counts as not
		/// closed, even if DoorIsClosed is true.
		/// </summary>
		public bool IsDoorClosed(int serial)
        {
			DoorStatus status = this.Proxy.J(serial);
			return status != null && status.IsStatusKnown && status.DoorIsClosed;
		}


        /// <summary>
        /// The user id is sent only when it is positive and a GetEntry256/257 query for it passes
        /// the check. Otherwise the event is written with a null user.
        /// </summary>
        public void LogAccessEvent(int eventType, int serial, int subAddress, int userId, int cardNumber, string eventDetails)
		{
			string userText;
			if (userId > 0) { userText = userId.ToString(); }
			else { userText = null; }


			if (userText != null)
			{
				// The user check passes false to DataRowReader.A. When that call returns false,
				// the event still goes out, only without the user text.
				if (!DataRowReader.A(Proxy.b<QueryGetUserId>(StringTable.GetEntry256() + userText + StringTable.GetEntry257()), false)) { userText = null; }
			}


			// The int eventType is cast to the enum without a range check. subAddress is cast to
			// short, so values outside the short range wrap in the default unchecked context.
			if (!Proxy.A((Net2Base.Net2Proxy.EventViewEnums.Net2EventTypes)eventType, default(Net2Base.Net2Proxy.EventViewEnums.Net2EventSubTypes), serial, (short)subAddress, userText, cardNumber, eventDetails, 0, 0, 0, 0)) { log.WarnFormat(StringTable.GetEntry258(), eventType, Proxy.m()); }

        }


        /// <summary>
        /// pressed picks between the two button event types. No user check is done here, unlike
        /// LogAccessEvent, so any positive id is sent as is.
        /// </summary>
        public void LogEventWithType(int serial, int subAddress, int userId, string eventDetails, bool pressed)
		{
			Net2Base.Net2Proxy.EventViewEnums.Net2EventTypes eventType;
			if (!pressed) { eventType = Net2Base.Net2Proxy.EventViewEnums.Net2EventTypes.DOOR_BUTTON_RELEASED; }
            else { eventType = Net2Base.Net2Proxy.EventViewEnums.Net2EventTypes.DOOR_BUTTON_PRESSED; }

			string userText;
			if (userId <= 0) { userText = null; }
			else { userText = userId.ToString(); }


			if (!Proxy.A(eventType, default(Net2Base.Net2Proxy.EventViewEnums.Net2EventSubTypes), serial, (short)subAddress, userText, 0, eventDetails, 0, 0, 0, 0)) { log.WarnFormat(StringTable.GetEntry259(), eventType, Proxy.m()); }
		}


        public string GetSystemName()
		{
			return Proxy.N();
		}


        /// <summary>
        /// The counter number goes as text in the fifth argument, and serial, sub address and card
        /// are all zero. The proxy's bool comes back to the caller without logging.
        /// </summary>
        public bool AssignCardToCounter(string eventDetails, int counter)
		{
			return Proxy.A(EventTypeGrant, EventTypeAssign, 0, (short)0, counter.ToString(), 0, eventDetails, 0, 0, 0, 0);
		}


        public bool RevokeCardFromCounter(string eventDetails, int counter)
		{
			return Proxy.A(EventTypeGrant, EventTypeRevoke, 0, (short)0, counter.ToString(), 0, eventDetails, 0, 0, 0, 0);
		}


        public bool ResetCardAssignment(string eventDetails)
		{
			// The same call shape as the assign and revoke calls, but with EventTypeClear and
			// GetEntry65 in the slot where they pass the counter number.
			return Proxy.A(EventTypeGrant, EventTypeClear, 0, (short)0, StringTable.GetEntry65(), 0, eventDetails, 0, 0, 0, 0);
		}


        public int[] GetAllPeripheralIds()
		{
			return Proxy.b();
		}


        /// <summary>
        /// -1 means no department filter, because GetEntry4 is inserted in its place. Any other id,
        /// including 0, adds the formatted GetEntry260 filter.
        /// </summary>
        public bool UserExists(int userId, int departmentId = -1)
		{
			string departmentFilter;
			if (departmentId == -1) { departmentFilter = StringTable.GetEntry4(); }
			else { departmentFilter = string.Format(StringTable.GetEntry260(), departmentId); }


			string query = string.Format(StringTable.GetEntry261(), userId, departmentFilter);
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetUserId>(query);
            if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(StringTable.GetEntry262() + Proxy.m()); }

            return dataSet.Tables[0].Rows.Count > 0;
		}


        public int GetTotalUserCount()
		{
			return Proxy.ag();
		}


		/// <summary>
		/// Passes the token and user to Proxy.A with true as the last argument, and ignores its
		/// result. AssignTokenToUser is the variant that checks first and reports success.
		/// </summary>
		public void AssignToken(int userId, Token_t token)
		{
			Proxy.A(token.value, userId, token.type, true);
		}


        /// <summary>
        /// A false result from Proxy.a is only logged, so the caller gets no sign that the update
        /// failed.
        /// </summary>
        public void UpdateUserRecord(Net2UserInfo user, Image image, bool updateImage)
		{
			System.Collections.Generic.List<string> customFields = new System.Collections.Generic.List<string>();
           	// The leading null puts the first custom value at index 1 of the array. The same
           	// layout is built in SaveUserRecord, AddUser and AddUserWithoutImage.
           	customFields.Add(null);
			customFields.AddRange(user.GetCustomFieldValues());


            if (!Proxy.a(
				user.UserId,
				user.AccessLevelId,
				user.DepartmentId,
				user.AntiPassbackUser,
				user.AlarmUser,
				user.FirstName,
				user.MiddleName,
				user.Surname,
				user.Telephone,
				user.Extension,
				user.PinCode,
				string.Empty,
				user.ActivationDate ?? Net2UserInfo.SMALLEST_START_DATE,
				true,
				user.Fax,
				user.ExpiryDate ?? Net2UserInfo.NEVER_EXPIRES_DATE,
				customFields.ToArray(),
				image,
				updateImage,
				false
			)) { log.WarnFormat(StringTable.GetEntry263(), Proxy.m()); }
		}


        /// <summary>
        /// Takes the same arguments as UpdateUserRecord but calls Proxy.A instead of Proxy.a. Its
        /// warning uses GetEntry264.
        /// </summary>
        public void SaveUserRecord(Net2UserInfo user, Image image, bool updateImage)
		{
			System.Collections.Generic.List<string> customFields = new System.Collections.Generic.List<string>();
            customFields.Add(null);
			customFields.AddRange(user.GetCustomFieldValues());


            if (!Proxy.A(
				user.UserId,
				user.AccessLevelId,
				user.DepartmentId,
				user.AntiPassbackUser,
				user.AlarmUser,
				user.FirstName,
				user.MiddleName,
				user.Surname,
				user.Telephone,
				user.Extension,
				user.PinCode,
				string.Empty,
				user.ActivationDate ?? Net2UserInfo.SMALLEST_START_DATE,
				true,
				user.Fax,
				user.ExpiryDate ?? Net2UserInfo.NEVER_EXPIRES_DATE,
				customFields.ToArray(),
				image,
				updateImage,
				false
			)) { log.WarnFormat(StringTable.GetEntry264(), Proxy.m()); }
		}


        public void DeleteUser(int userId)
		{
			Proxy.n(userId);
		}


        public void ResetUserState(int userId)
		{
            Proxy.u(userId);
        }


        /// <summary>
        /// Assignment goes ahead only when Proxy.a for this token value and type returns text equal
        /// to GetEntry4. Any other result returns false and no assignment call is made.
        /// </summary>
        public bool AssignTokenToUser(int userId, Token_t token)
		{
			if (!StringTable.GetEntry4().Equals(Proxy.a(token.value, token.type))) { return false; }
			return Proxy.A(token.value, token.type, userId);
		}


        public System.Collections.Generic.Dictionary<int, string> GetAccessLevelNames()
		{
			System.Collections.Generic.Dictionary<int, string> accessLevels = new System.Collections.Generic.Dictionary<int, string>();


        	string query = StringTable.GetEntry265();
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetAccessLevelNames>(query);
            if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(StringTable.GetEntry266()); }

            foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
            {
				accessLevels.Add(DataRowReader.A(row, StringTable.GetEntry267(), 0), DataRowReader.A(row, StringTable.GetEntry268(), StringTable.GetEntry4()));
			}


            return accessLevels;
		}


        /// <summary>
        /// Returns the proxy's int directly. Activation and expiry dates fall back to the
        /// Net2UserInfo constants when null.
        /// </summary>
        public int AddUser(Net2UserInfo user, Image image)
        {
			System.Collections.Generic.List<string> customFields = new System.Collections.Generic.List<string>();
            customFields.Add(null);
			customFields.AddRange(user.GetCustomFieldValues());


			return Proxy.A(
				user.AccessLevelId,
				user.DepartmentId,
				user.AntiPassbackUser,
				user.AlarmUser,
				user.FirstName,
				user.MiddleName,
				user.Surname,
				user.Telephone,
				user.Extension,
				user.PinCode,
				string.Empty,
				user.ActivationDate ?? Net2UserInfo.SMALLEST_START_DATE, 
				true,
				user.Fax,
				user.ExpiryDate ?? Net2UserInfo.NEVER_EXPIRES_DATE,
				customFields.ToArray(),
				image,
				user.LockDownUser
			);
		}


        /// <summary>
        /// Uses the proxy's token data set for the user, not a formatted query. Each row becomes a
        /// token, with columns looked up by name.
        /// </summary>
        public System.Collections.Generic.List<Token_t> GetUserTokens(int userId)
		{
			System.Collections.Generic.List<Token_t> tokens = new System.Collections.Generic.List<Token_t>();


            System.Data.DataSet dataSet = Proxy.V(userId);
			if (!DataRowReader.A(dataSet, true)) { throw new System.Exception(string.Format(StringTable.GetEntry269(), Proxy.m())); }


			foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
				Token_t token = new Token_t
				{
                    value = DataRowReader.A(row, StringTable.GetEntry270(), StringTable.GetEntry4()),
                    isLost = DataRowReader.a(row, StringTable.GetEntry271(), false),
                    type = DataRowReader.A(row, StringTable.GetEntry272(), 0)
                };
                
                tokens.Add(token);
			}


            return tokens;
		}


        public bool IsConnected()
		{
			return Proxy.af();
		}


		/// <summary>
		/// Finds the department by id. When the stored name differs, it overwrites
		/// counterInfo.DepartmentName in place and returns true. The caller's object is changed
		/// even though the check succeeds.
		/// </summary>
		private bool ValidateDepartment(ParkingCounterInfo counterInfo, System.Collections.Generic.List<DepartmentEntry> departments)
		{
			DepartmentEntry department = departments.Find((DepartmentEntry entry) => entry.GetFirst() == counterInfo.DepartmentId);
			// A missing department is logged as a warning and returns false. The name is then left
			// as the caller gave it.
			if (department == null)
			{
				log.WarnFormat(StringTable.GetEntry273(), counterInfo.DepartmentName, counterInfo.DepartmentId);
				return false;
			}


			if (department.Get() != counterInfo.DepartmentName)
			{
				log.InfoFormat(StringTable.GetEntry274(), counterInfo.DepartmentName, counterInfo.DepartmentId, department.Get());
				counterInfo.DepartmentName = department.Get();
			}


			return true;
		}


        /// <summary>
        /// Reads under StoreKey, which SaveParkingCounter writes. Like LoadParkingCounter, it never
        /// returns null.
        /// </summary>
        public DictParkingCounterInfo LoadParkingCounterByStoreKey()
        {
			DictParkingCounterInfo counterInfo = this.Proxy.b(this.StoreKey, DictParkingCounterInfo.ClassName) as DictParkingCounterInfo;
			if (counterInfo == null) { counterInfo = new DictParkingCounterInfo(); }

			return counterInfo;
		}


        /// <summary>
        /// Looks up by a single reader id instead of serial and sub address. A null name falls back
        /// to GetEntry277, not GetEntry4.
        /// </summary>
        public string GetReaderDisplayName(int readerId)
		{
			string query = string.Format(StringTable.GetEntry275(), readerId);
            System.Data.DataSet dataSet = Proxy.b<QueryGetReaderName>(query);
            if (!DataRowReader.A(dataSet, false)) { throw new System.Exception(string.Format(StringTable.GetEntry276(), Proxy.m())); }

            return DataRowReader.A(dataSet.Tables[0].Rows[0], 0, StringTable.GetEntry277());
		}


        /// <summary>
        /// Returns one UserOverviewInfo per user and one token per row. This depends on the query
        /// returning all rows for a user next to each other.
        /// </summary>
        public UserOverviewAnswerPayload BuildUserOverview(int departmentId)
		{
			UserOverviewAnswerPayload payload = new UserOverviewAnswerPayload(departmentId);


            // The department id is formatted twice into the same GetEntry279 piece, and
            // GetEntry278, 280 and 281 surround those pieces.
            string query = StringTable.GetEntry278() + string.Format(StringTable.GetEntry279(), departmentId) + StringTable.GetEntry280() + string.Format(StringTable.GetEntry279(), departmentId) + StringTable.GetEntry281();
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetUserOverviewAnswer>(query);
            if (!DataRowReader.A(dataSet, true)) { throw new System.Exception(string.Format(StringTable.GetEntry282(), Proxy.m())); }

            
			// -999 makes the first row start a new user unless its id is -999. userInfo is set on
			// that first row before AppendToken uses it.
			int previousUserId = -999;
			UserOverviewInfo userInfo = null;
			foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
				int userId = DataRowReader.A(row, 0, 0);


                // A new object is made only when the id changes. If one user's rows were split,
                // for example ids 4, 5, 4, user 4 would be added twice.
                if (userId != previousUserId)
				{
					previousUserId = userId;
					userInfo = new UserOverviewInfo
					{
						id = userId,
						firstName = DataRowReader.A(row, 1, StringTable.GetEntry4()),
						middleName = DataRowReader.A(row, 2, StringTable.GetEntry4()),
						surName = DataRowReader.A(row, 3, StringTable.GetEntry4()),
						accessLevelName = DataRowReader.A(row, 4, StringTable.GetEntry4()),
						activateDate = this.FormatDate(row, 5),
						expiryDate = this.FormatDate(row, 6),
						accessLevelId = DataRowReader.A(row, 7, 0)
					};


                    payload.users.Add(userInfo);
				}


                // Runs for every row, including the one that created the user, so a user with
                // three rows gets three tokens.
                AppendToken(row, userInfo);
			}


            return payload;
		}


        /// <summary>
        /// Grouping works as in BuildUserOverview, but each user becomes a short name plus a joined
        /// token string.
        /// </summary>
        public UserListAnswerPayload BuildUserList(int departmentId)
		{
			UserListAnswerPayload payload = new UserListAnswerPayload(departmentId);


            string query = StringTable.GetEntry283() + string.Format(StringTable.GetEntry279(), departmentId) + StringTable.GetEntry284() + string.Format(StringTable.GetEntry279(), departmentId) + StringTable.GetEntry281();
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetUserInfoByDepartmentId>(query);
            if (!DataRowReader.A(dataSet, true)) { throw new System.Exception(string.Format(StringTable.GetEntry285(), Proxy.m())); }


            int previousUserId = -999;
			ShortUserInfo userInfo = null;
			foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
				int userId = DataRowReader.A(row, 0, 0);


                if (userId != previousUserId)
				{
					previousUserId = userId;


					string firstName = DataRowReader.A(row, 1, StringTable.GetEntry4());
					string middleName = DataRowReader.A(row, 2, StringTable.GetEntry4());
					string name = DataRowReader.A(row, 3, StringTable.GetEntry4());


                    // The name is built from the surname outward. For first "Ann", empty middle
                    // and surname "Lee", it becomes Ann + GetEntry13 + Lee. Blank parts add no
                    // separator.
                    if (!string.IsNullOrWhiteSpace(middleName)) { name = middleName + StringTable.GetEntry13() + name; }
                    if (!string.IsNullOrWhiteSpace(firstName)) { name = firstName + StringTable.GetEntry13() + name; }


                    userInfo = new ShortUserInfo
					{
						id = userId,
						name = name
					};


                    payload.users.Add(userInfo);
				}


                AppendToken(row, userInfo);
			}


            return payload;
		}


        public void DeleteToken(string tokenValue)
        {
			Proxy.h(tokenValue);
		}


        /// <summary>
        /// Takes custom values from GetCustomFieldValuesNoZero without the leading null the other
        /// writers add, passes no image, and ignores the proxy result.
        /// </summary>
        public void SaveUserInfo(Net2UserInfo user)
		{
			Proxy.a(
				user.UserId,
				user.AccessLevelId,
				user.DepartmentId,
				user.AntiPassbackUser,
				user.AlarmUser,
				user.FirstName,
				user.MiddleName,
				user.Surname,
				user.Telephone,
				user.Extension,
				user.PinCode,
				user.ActivationDate ?? Net2UserInfo.SMALLEST_START_DATE,
				true,
				user.Fax,
				user.ExpiryDate ?? Net2UserInfo.NEVER_EXPIRES_DATE,
				user.GetCustomFieldValuesNoZero()
			);
		}


        /// <summary>
        /// Reads 31 columns by fixed position (0 to 30), so the query's column order must match. No
        /// rows returns null.
        /// </summary>
        public Net2UserInfo GetNet2UserInfo(int userId)
		{
			string query = string.Format(StringTable.GetEntry286(), userId);
            System.Data.DataSet dataSet = Proxy.b<QueryGetNet2UserInfo>(query);

			if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(StringTable.GetEntry287() + Proxy.m()); }
			if (dataSet.Tables[0].Rows.Count == 0) { return null; }


			System.Data.DataRow row = dataSet.Tables[0].Rows[0];

			// UserId is set again from column 0 after the constructor gets the argument, so the
			// row value wins if the two differ.
			return new Net2UserInfo(userId)
			{
				UserId = DataRowReader.A(row, 0, 0),
				FirstName = DataRowReader.A(row, 1, StringTable.GetEntry4()),
				MiddleName = DataRowReader.A(row, 2, StringTable.GetEntry4()),
				Surname = DataRowReader.A(row, 3, StringTable.GetEntry4()),
				ExpiryDate = DataRowReader.A(row, 4, ControllerProxy.G(), false),
				ActivationDate = DataRowReader.A(row, 5, false),
				PinCode = DataRowReader.A(row, 6, null),
				AccessLevelName = DataRowReader.A(row, 7, StringTable.GetEntry4()),
				DepartmentId = DataRowReader.A(row, 8, 0),
				DepartmentName = DataRowReader.A(row, 9, StringTable.GetEntry4()),
				Telephone = DataRowReader.A(row, 10, StringTable.GetEntry4()),
				Extension = DataRowReader.A(row, 11, StringTable.GetEntry4()),
				Fax = DataRowReader.A(row, 12, StringTable.GetEntry4()),
				Active = DataRowReader.a(row, 13, false),
				Field1_100 = DataRowReader.A(row, 14, StringTable.GetEntry4()),
				Field2_100 = DataRowReader.A(row, 15, StringTable.GetEntry4()),
				Field3_50 = DataRowReader.A(row, 16, StringTable.GetEntry4()),
				Field4_50 = DataRowReader.A(row, 17, StringTable.GetEntry4()),
				Field5_50 = DataRowReader.A(row, 18, StringTable.GetEntry4()),
				Field6_50 = DataRowReader.A(row, 19, StringTable.GetEntry4()),
				Field7_50 = DataRowReader.A(row, 20, StringTable.GetEntry4()),
				Field8_50 = DataRowReader.A(row, 21, StringTable.GetEntry4()),
				Field9_50 = DataRowReader.A(row, 22, StringTable.GetEntry4()),
				Field10_50 = DataRowReader.A(row, 23, StringTable.GetEntry4()),
				Field11_50 = DataRowReader.A(row, 24, StringTable.GetEntry4()),
				Field12_50 = DataRowReader.A(row, 25, StringTable.GetEntry4()),
				Field13_Memo = DataRowReader.A(row, 26, StringTable.GetEntry4()),
				Field14_50 = DataRowReader.A(row, 27, StringTable.GetEntry4()),
				AntiPassbackUser = DataRowReader.a(row, 28, false),
				AlarmUser = DataRowReader.a(row, 29, false),
				AccessLevelId = DataRowReader.A(row, 30, 0)
			};
		}


        /// <summary>
        /// Same layout as the previous method, with the image at column 30 and access level moved
        /// to column 31.
        /// </summary>
        public Net2UserInfoImg GetNet2UserInfoWithImage(int userId)
		{
			string query = string.Format(StringTable.GetEntry288(), userId);
            System.Data.DataSet dataSet = Proxy.b<QueryGetNet2UserInfoImg>(query);

			if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(StringTable.GetEntry289() + Proxy.m()); }
			if (dataSet.Tables[0].Rows.Count == 0) { return null; }


			System.Data.DataRow row = dataSet.Tables[0].Rows[0];

			Net2UserInfoImg userInfo = new Net2UserInfoImg(userId)
			{
				UserId = DataRowReader.A(row, 0, 0),
				FirstName = DataRowReader.A(row, 1, StringTable.GetEntry4()),
				MiddleName = DataRowReader.A(row, 2, StringTable.GetEntry4()),
				Surname = DataRowReader.A(row, 3, StringTable.GetEntry4()),
				ExpiryDate = DataRowReader.A(row, 4, ControllerProxy.G(), false),
				ActivationDate = DataRowReader.A(row, 5, false),
				PinCode = DataRowReader.A(row, 6, null),
				AccessLevelName = DataRowReader.A(row, 7, StringTable.GetEntry4()),
				DepartmentId = DataRowReader.A(row, 8, 0),
				DepartmentName = DataRowReader.A(row, 9, StringTable.GetEntry4()),
				Telephone = DataRowReader.A(row, 10, StringTable.GetEntry4()),
				Extension = DataRowReader.A(row, 11, StringTable.GetEntry4()),
				Fax = DataRowReader.A(row, 12, StringTable.GetEntry4()),
				Active = DataRowReader.a(row, 13, false),
				Field1_100 = DataRowReader.A(row, 14, StringTable.GetEntry4()),
				Field2_100 = DataRowReader.A(row, 15, StringTable.GetEntry4()),
				Field3_50 = DataRowReader.A(row, 16, StringTable.GetEntry4()),
				Field4_50 = DataRowReader.A(row, 17, StringTable.GetEntry4()),
				Field5_50 = DataRowReader.A(row, 18, StringTable.GetEntry4()),
				Field6_50 = DataRowReader.A(row, 19, StringTable.GetEntry4()),
				Field7_50 = DataRowReader.A(row, 20, StringTable.GetEntry4()),
				Field8_50 = DataRowReader.A(row, 21, StringTable.GetEntry4()),
				Field9_50 = DataRowReader.A(row, 22, StringTable.GetEntry4()),
				Field10_50 = DataRowReader.A(row, 23, StringTable.GetEntry4()),
				Field11_50 = DataRowReader.A(row, 24, StringTable.GetEntry4()),
				Field12_50 = DataRowReader.A(row, 25, StringTable.GetEntry4()),
				Field13_Memo = DataRowReader.A(row, 26, StringTable.GetEntry4()),
				Field14_50 = DataRowReader.A(row, 27, StringTable.GetEntry4()),
				AntiPassbackUser = DataRowReader.a(row, 28, false),
				AlarmUser = DataRowReader.a(row, 29, false),
				Image = DataRowReader.A(row, 30, null),
				AccessLevelId = DataRowReader.A(row, 31, 0)
			};


            // A non-blank image gets GetEntry290 prefixed. Null or whitespace images are returned
            // unchanged.
            if (userInfo.Image != null && !string.IsNullOrWhiteSpace(userInfo.Image))
            {
				userInfo.Image = StringTable.GetEntry290() + userInfo.Image;
			}


            return userInfo;
		}


        /// <summary>
        /// Reads id and name by the column names in GetEntry293 and 294. Dictionary.Add throws
        /// ArgumentException if an id repeats.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> GetDepartmentNames()
		{
			System.Collections.Generic.Dictionary<int, string> departments = new System.Collections.Generic.Dictionary<int, string>();


        	string query = StringTable.GetEntry291();
            System.Data.DataSet dataSet = Proxy.b<QueryGetDepartmentInfo>(query);

			if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(StringTable.GetEntry292()); }

			foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
				departments.Add(DataRowReader.A(row, StringTable.GetEntry293(), 0), DataRowReader.A(row, StringTable.GetEntry294(), StringTable.GetEntry4()));
			}


            return departments;
		}


        /// <summary>
        /// Fills IsACUAccessible through a second proxy call only when a status came back. A null
        /// status is returned as null.
        /// </summary>
        public DoorStatus GetDoorStatus(int serial)
        {
			DoorStatus status = Proxy.J(serial);
			if (status != null) { status.IsACUAccessible = Proxy.i(serial); }
			return status;
		}


        /// <summary>
        /// Never returns null. A missing entry under StoreKey and GetEntry295 is logged and
        /// replaced with an empty dictionary, which is not saved until SavePersistentAcuInfo is
        /// called.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, PersistentAcuInfo> LoadPersistentAcuInfo()
		{
			System.Collections.Generic.Dictionary<int, PersistentAcuInfo> acuInfo = null;
			acuInfo = this.Proxy.B<System.Collections.Generic.Dictionary<int, PersistentAcuInfo>>(this.StoreKey, StringTable.GetEntry295());
			if (acuInfo == null)
			{
				log.InfoFormat(StringTable.GetEntry296(), this.StoreKey);
				acuInfo = new System.Collections.Generic.Dictionary<int, PersistentAcuInfo>();
			}


			return acuInfo;
		}


        public void SavePersistentAcuInfo(System.Collections.Generic.Dictionary<int, PersistentAcuInfo> acuInfo)
        {
			this.Proxy.A(this.StoreKey, StringTable.GetEntry295(), acuInfo);
        }


        public void SetPeripheralCounter(int peripheralId, int counterIndex, int counterValue)
		{
			Proxy.A(peripheralId, counterIndex, counterValue, 0, true);
		}


        public bool IsProxyReady()
        {
            return this.Proxy != null && this.Proxy.F();
        }


        /// <summary>
        /// Rows are passed to acu.A with a zero-based index in returned order. A failed check logs
        /// an error and adds nothing.
        /// </summary>
        public void LoadAcuState(AcuEntry acu)
		{
			System.Data.DataSet dataSet = Proxy.C(acu.A());
			if (DataRowReader.A(dataSet, true))
			{
				int index = 0;


				foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
				{
					bool enabled = DataRowReader.a(row, 2, false);
					string name = DataRowReader.A(row, 1, StringTable.GetEntry297());
					int id = DataRowReader.A(row, 0, -1);


					acu.A(id, name, enabled, index);
					++index;
				}
			}
			else { log.ErrorFormat(StringTable.GetEntry298(), acu.FriendlyName, acu.A()); }


        }


        /// <summary>
        /// Same row walk as LoadAcuState, but it uses Proxy.c and acu.a, and falls back to
        /// GetEntry299 for missing names.
        /// </summary>
        public void LoadAcuConfiguration(AcuEntry acu)
		{
			System.Data.DataSet dataSet = Proxy.c(acu.A());
			if (DataRowReader.A(dataSet, true))
			{
				int index = 0;


				foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
				{
					bool enabled = DataRowReader.a(row, 2, false);
					string name = DataRowReader.A(row, 1, StringTable.GetEntry299());
					int id = DataRowReader.A(row, 0, -1);


					acu.a(id, name, enabled, index);
					++index;
				}
			}
			else { log.ErrorFormat(StringTable.GetEntry300(), acu.FriendlyName, acu.A()); }
		}


        /// <summary>
        /// index is cast to short, and -1 is always sent as the last argument.
        /// </summary>
        public void SetAcuFlag(AcuEntry acu, int index, bool value)
		{
			Proxy.A(acu.a(), (short)index, value, -1);
		}


        public System.Collections.Generic.List<AcuEntry> GetAllAcus()
		{
			return Proxy.u();
		}


        public bool IsReady()
        {
			return Proxy.F();
        }


        public System.Collections.Generic.List<Net2LogRecord> GetLogRecords(DateTime from, DateTime to)
		{
			return Proxy.A(from, to, false);
		}


        public System.Collections.Generic.List<Net2LogRecord> GetLogRecordsSince(DateTime from)
		{
			return Proxy.A(from, true);
		}


        public System.Collections.Generic.List<Net2LogRecord> GetLogRecordsForUser(int userId)
        {
			return Proxy.a(userId, true);
        }


        /// <summary>
        /// The check passes false, and Rows[0] is then read directly. A null department cell gives
        /// 0.
        /// </summary>
        public int GetDepartmentIdForUser(int userId)
        {
			string query = string.Format(StringTable.GetEntry301(), userId);
            System.Data.DataSet dataSet = Proxy.b<QueryGetDepartmentId>(query);
            if (!DataRowReader.A(dataSet, false)) { throw new System.Exception(string.Format(StringTable.GetEntry302(), userId, Proxy.m())); }

            return DataRowReader.A(dataSet.Tables[0].Rows[0], 0, 0);
		}


        /// <summary>
        /// Maps user id to department id, both defaulting to -1. A repeated user id makes
        /// Dictionary.Add throw.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, int> GetUserDepartmentIds()
		{
			System.Collections.Generic.Dictionary<int, int> userDepartments = new System.Collections.Generic.Dictionary<int, int>();


        	string query = StringTable.GetEntry303();
            System.Data.DataSet dataSet = Proxy.b<QueryGetUsersDepartmentIds>(query);

			if (!DataRowReader.A(dataSet, false)) { throw new System.Exception(string.Format(StringTable.GetEntry304(), Proxy.m())); }

			foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
				userDepartments.Add(DataRowReader.A(row, 0, -1), DataRowReader.A(row, 1, -1));
			}


            return userDepartments;
		}


        public string GetProxyAddress()
        {
			return Proxy.q();
		}


        /// <summary>
        /// Returns -1 on a failed check instead of throwing. A null cell in a present row gives 0.
        /// </summary>
        public int GetSerialNumber(int peripheralId)
        {
			string query = string.Format(StringTable.GetEntry305(), peripheralId);
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetSerialNumber>(query);
            if (!DataRowReader.A(dataSet, false)) { return -1; }
            return DataRowReader.A(dataSet.Tables[0].Rows[0], 0, 0);
		}


        /// <summary>
        /// The ids are joined with GetEntry51 between GetEntry306 and 307. Their int values go in
        /// directly, so they need no escaping.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> GetDepartmentNamesByIds(System.Collections.Generic.List<int> departmentIds)
		{
			System.Collections.Generic.Dictionary<int, string> departments = new System.Collections.Generic.Dictionary<int, string>();

        	string query = StringTable.GetEntry306() + string.Join(StringTable.GetEntry51(), departmentIds) + StringTable.GetEntry307();
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetDepartmentInfo>(query);
            if (!DataRowReader.A(dataSet, false)) { throw new System.Exception(string.Format(StringTable.GetEntry308(), Proxy.m())); }

            foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
            {
				departments.Add(DataRowReader.A(row, 0, -1), DataRowReader.A(row, 1, StringTable.GetEntry244()));
			}


            return departments;
		}


        /// <summary>
        /// Keyed by the id column from GetEntry311. A repeated id throws, since Dictionary.Add is
        /// used instead of the indexer.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> GetAcuNames()
		{
			System.Collections.Generic.Dictionary<int, string> acuNames = new System.Collections.Generic.Dictionary<int, string>();


        	string query = StringTable.GetEntry309();
            System.Data.DataSet dataSet = Proxy.b<QueryGetACUNames>(query);
            if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(StringTable.GetEntry310()); }

            foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
            {                
                acuNames.Add(DataRowReader.A(row, StringTable.GetEntry311(), 0), DataRowReader.A(row, StringTable.GetEntry312(), StringTable.GetEntry4()));
            }


            return acuNames;
		}


        /// <summary>
        /// Fills five fields from the first row. DepartmentId and ExpiryDate are not set here,
        /// unlike in GetUserNameDepartment. No rows gives null.
        /// </summary>
        public UserNameDepartmentInfo GetShortUserInfo(int userId)
		{
			string query = string.Format(StringTable.GetEntry313(), userId);
            System.Data.DataSet dataSet = Proxy.b<QueryGetShortNet2UserInfo>(query);

			if (!DataRowReader.A(dataSet, true)) { throw new System.Exception(string.Format(StringTable.GetEntry314(), Proxy.m())); }


			if (dataSet.Tables[0].Rows.Count > 0)
			{
				return new UserNameDepartmentInfo
				{
					UserId = DataRowReader.A(dataSet.Tables[0].Rows[0], 0, 0),
					FirstName = DataRowReader.A(dataSet.Tables[0].Rows[0], 1, StringTable.GetEntry4()),
					MiddleName = DataRowReader.A(dataSet.Tables[0].Rows[0], 2, StringTable.GetEntry4()),
					Surname = DataRowReader.A(dataSet.Tables[0].Rows[0], 3, StringTable.GetEntry4()),
					DepartmentName = DataRowReader.A(dataSet.Tables[0].Rows[0], 4, StringTable.GetEntry4()),
                };
			}


            return null;
		}


        /// <summary>
        /// Keyed by item.Level, taken from column 0. Two rows with the same value would make Add
        /// throw.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, ItemConfig> GetShortestUserInfos(int departmentId)
        {
			System.Collections.Generic.Dictionary<int, ItemConfig> users = new System.Collections.Generic.Dictionary<int, ItemConfig>();


        	string query = string.Format(StringTable.GetEntry315(), departmentId);
            System.Data.DataSet dataSet = Proxy.b<QueryGetShortestNet2UserInfo>(query);
            if (!DataRowReader.A(dataSet, true)) { throw new System.Exception(string.Format(StringTable.GetEntry316(), Proxy.m())); }



			foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
				ItemConfig item = new ItemConfig();
				item.Level = DataRowReader.A(row, 0, 0);
				item.Title = DataRowReader.A(row, 1, StringTable.GetEntry4());
				item.Label = DataRowReader.A(row, 2, StringTable.GetEntry4());


                users.Add(item.Level, item);
			}


            return users;
		}


        /// <summary>
        /// Appends one entry per row to the caller's list. userId goes to ZallerenUserId, and
        /// IsEntrance is always false.
        /// </summary>
        public void LoadParkingLogs(int userId, DateTime from, DateTime to, System.Collections.Generic.List<DbParkingLog> logs)
		{
			string query = string.Format(StringTable.GetEntry317(), userId, from, to);
            System.Data.DataSet dataSet = Proxy.b<QueryGetEventInfo>(query);
            if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(string.Format(StringTable.GetEntry255())); }


			foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
				DataRowReader.A(row, 0x8, 0);
				string description = DataRowReader.A(row, 0x5, StringTable.GetEntry4());


				string firstDetail = DataRowReader.A(row, 0x6, StringTable.GetEntry4());
				string secondDetail = DataRowReader.A(row, 0x7, StringTable.GetEntry4());


				// Columns 6 and 7 are added to the description only when they differ from
				// GetEntry4. For example, description D with details X and empty gives D +
				// GetEntry318 + X.
				if (firstDetail != StringTable.GetEntry4()) { description = description + StringTable.GetEntry318() + firstDetail; }
				if (secondDetail != StringTable.GetEntry4()) { description = description + StringTable.GetEntry318() + secondDetail; }


				DbParkingLog entry = new DbParkingLog(0, DbParkingLog.LOG_EVENT_TYPE_IDS.NONE, 0, description, false);
				
				// A null time falls back to DateTime.MinValue. Serial and sub address come from
				// columns 1 and 2.
				entry.EventTime = DataRowReader.A(row, 3, DateTime.MinValue, false);
				entry.EventTypeId = DataRowReader.A(row, 4, 0);
				entry.ZallerenUserId = userId;
                entry.Serial = DataRowReader.A(row, 1, 0);
                entry.SubAddress = DataRowReader.A(row, 2, 0);
                entry.IsEntrance = false;


				logs.Add(entry);
			}
		}


        /// <summary>
        /// Both no rows and a null cell give ControllerProxy.eG, so callers compare against that
        /// value.
        /// </summary>
        public int GetUserIdForCounter(string value, string fieldName, int counter)
		{
			string query = string.Format(StringTable.GetEntry319(), EscapeSql(fieldName), EscapeSql(value), counter);
            System.Data.DataSet dataSet = this.Proxy.b<QueryGetUserId>(query);
            if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(StringTable.GetEntry320() + Proxy.m()); }

            if (dataSet.Tables[0].Rows.Count == 0) { return ControllerProxy.eG; }
            return DataRowReader.A(dataSet.Tables[0].Rows[0], 0, ControllerProxy.eG);
		}


        public string GetVehicleIndex(int userId)
		{
			string query = string.Format(StringTable.GetEntry321(), userId);
            System.Data.DataSet dataSet = Proxy.b<QueryGetVehicleIndex>(query);

			if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(StringTable.GetEntry322() + Proxy.m()); }
			if (dataSet.Tables[0].Rows.Count == 0) { return null; }
			// Column 0 is read through DataRowReader.a. No rows gives null before that read
			// happens.
			return DataRowReader.a(dataSet.Tables[0].Rows[0], 0);
		}


        public string GetUserGuidById(int userId)
		{
			string query = string.Format(StringTable.GetEntry323(), userId);
            System.Data.DataSet dataSet = Proxy.b<QueryGetUserGUID>(query);
            if (!DataRowReader.A(dataSet, true)) { throw new ProxyException(string.Format(StringTable.GetEntry324(), userId) + Proxy.m()); }
            if (dataSet.Tables[0].Rows.Count == 0) { return null; }
            return DataRowReader.a(dataSet.Tables[0].Rows[0], 0);
		}


        /// <summary>
        /// Same arguments as AddUser, except the image is null and the final flag is always false
        /// instead of user.LockDownUser.
        /// </summary>
        public int AddUserWithoutImage(Net2UserInfo user)
        {
			System.Collections.Generic.List<string> customFields = new System.Collections.Generic.List<string>();
          	customFields.Add(null);
			customFields.AddRange(user.GetCustomFieldValues());


			return Proxy.A(
				user.AccessLevelId,
				user.DepartmentId,
				user.AntiPassbackUser,
				user.AlarmUser,
				user.FirstName,
				user.MiddleName,
				user.Surname,
				user.Telephone,
				user.Extension,
				user.PinCode,
				string.Empty,
				user.ActivationDate ?? Net2UserInfo.SMALLEST_START_DATE, 
				true,
				user.Fax,
				user.ExpiryDate ?? Net2UserInfo.NEVER_EXPIRES_DATE,
				customFields.ToArray(),
				null,
				false
			);
        }


        public void DeleteCardFromUser(int userId, string cardNumber)
        {
			// Sends 7 as the token type argument. Unlike the other token writes, a false result
			// throws ProxyException.
			if (!Proxy.A(cardNumber, 7, userId)) { throw new ProxyException(string.Format(StringTable.GetEntry325(), cardNumber, userId, Proxy.m())); }
        }


        public bool HasUserCount(int userId)
        {
			string query = string.Format(StringTable.GetEntry326(), userId);
            System.Data.DataSet dataSet = Proxy.b<QueryGetCount>(query);
            if (!DataRowReader.A(dataSet, false)) { throw new ProxyException(string.Format(StringTable.GetEntry327(), userId, Proxy.m())); }
            // The first row's count must be present because the check passes false. Any value
            // above 0 means true.
            return DataRowReader.A(dataSet.Tables[0].Rows[0], 0, 0) > 0;
        }


        public void DeleteVehicleIndex(int userId)
        {
            string query = string.Format(StringTable.GetEntry328(), userId);
            System.Data.DataSet dataSet = Proxy.b<QueryGetVehicleIndex>(query);

			// A failed check returns silently. Each row's token value is logged, then deleted with
			// the same Proxy.h call DeleteToken uses.
			if (!DataRowReader.A(dataSet, true)) { return; }

			foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
                // This is a direct cast, so a cell that is not a string, such as DBNull, throws
                // InvalidCastException and stops the loop.
                string tokenValue = (string)row[StringTable.GetEntry329()];
                log.Info(string.Format(StringTable.GetEntry330(), tokenValue, userId));
                Proxy.h(tokenValue);
			}
		}


        /// <summary>
        /// The first row builds the object. Later rows only add their column 6 plate to
        /// AccessLicencePlate. No data gives null.
        /// </summary>
        private UserPresenceInfo LoadUserPresence(string query)
        {
			UserPresenceInfo presence = null;
            System.Data.DataSet dataSet = Proxy.b<QueryGetUserPresenceInfo>(query);

			if (!DataRowReader.A(dataSet, false)) { return null; }


			foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
			{
				if (presence == null)
				{
					presence = new UserPresenceInfo(DataRowReader.A(row, 0, 0))
					{
						UserUuId = DataRowReader.A(row, 1, StringTable.GetEntry4()),
						FirstName = DataRowReader.A(row, 2, StringTable.GetEntry4()),
						MiddleName = DataRowReader.A(row, 3, StringTable.GetEntry4()),
						Surname = DataRowReader.A(row, 4, StringTable.GetEntry4()),
						AdminLicencePlate = DataRowReader.A(row, 5, StringTable.GetEntry4()),
						AccessLicencePlate = DataRowReader.A(row, 6, StringTable.GetEntry4()),
					};
				}
				else
				{
					string licencePlate = DataRowReader.A(row, 6, StringTable.GetEntry4());
					// Plates equal to GetEntry4 are skipped, so empty cells don't add separators.
					if (licencePlate != StringTable.GetEntry4())
					{
						// The limit compares the two lengths and does not count the separator.
						// With a current length of 12 and a new plate of 5, 17 > 15, so
						// GetEntry331 is appended and reading stops.
						if (licencePlate.Length + presence.AccessLicencePlate.Length <= 15) { presence.AccessLicencePlate = presence.AccessLicencePlate + StringTable.GetEntry189() + licencePlate; }
						else
						{
							presence.AccessLicencePlate += StringTable.GetEntry331();
							break;
						}
					}
				}
			}


            return presence;
		}


        /// <summary>
        /// The first token replaces a null or empty string with GetEntry4 plus the token. Later
        /// tokens are preceded by GetEntry13, giving a joined list.
        /// </summary>
        private void AppendToken(System.Data.DataRow row, ShortUserInfo userInfo)
        {
			if (string.IsNullOrEmpty(userInfo.tokens)) { userInfo.tokens = StringTable.GetEntry4(); }
			else { userInfo.tokens += StringTable.GetEntry13(); }


			userInfo.tokens += DataRowReader.A(row, StringTable.GetEntry332(), StringTable.GetEntry4());
		}


        private void AppendToken(System.Data.DataRow row, UserOverviewInfo userInfo)
        {
			// The list is created lazily on the first token, so a user always has at least one
			// entry once a row is seen.
			if (userInfo.tokens == null) { userInfo.tokens = new System.Collections.Generic.List<Token_t>(); }


			Token_t token = new Token_t
			{
				value = DataRowReader.A(row, StringTable.GetEntry332(), StringTable.GetEntry4()),
				type = DataRowReader.A(row, StringTable.GetEntry272(), 0),
				isLost = DataRowReader.a(row, StringTable.GetEntry271(), false)
			};


			userInfo.tokens.Add(token);
		}


        /// <summary>
        /// Returns null when the column has no date value. Otherwise it formats the date with the
        /// pattern in GetEntry333.
        /// </summary>
        private string FormatDate(System.Data.DataRow row, int column)
        {
			DateTime? value = DataRowReader.A(row, column, false);
			if (!value.HasValue || !value.HasValue) { return null; }


			return value.Value.ToString(StringTable.GetEntry333());
		}


        /// <summary>
        /// Doubles each single quote, so O'Brien becomes O''Brien, and passes null through. Only
        /// string arguments go through this, while numeric ids are formatted directly.
        /// </summary>
        private static string EscapeSql(string value)
        {
			return value == null ? null : value.Replace("'", "''");
        }
	}
}
