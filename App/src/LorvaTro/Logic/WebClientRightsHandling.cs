/*
 * Decides what a web client operator may see and do in the parking system. The constructor takes a
 * one-time snapshot: first the access level names, then every parking with its entrance and exit
 * readers and its departments' counters and assignable access levels, and last a per-operator list
 * of department rights parsed from the relay settings. The UserHas methods answer from the rights
 * map, the licence type or role ids. GetParkingsByUserId reloads only the counters and returns
 * per-user copies with current occupancy and rights. m_lock guards reads of the rights map and the
 * parking list.
 */
using App.Configuration;
using log4net;
using LorvaTro.DAO;
using System;
using System.Collections.Generic;

namespace LorvaTro.Logic
{
    class WebClientRightsHandling
    {
        private static readonly ILog m_logger = LogManager.GetLogger("WCH");
        private readonly object m_lock = new object();

        /// <summary>
        /// Role ids checked by IsAdminOrSupervisorRole and UserHasControlDoorRights.
        /// </summary>
        private const int SupervisorRoleId = 10;
        private const int AdminRoleId = 0;

        private IUserQueries m_net2;
        private IParkingAccessPolicy m_settings;
        /// <summary>
        /// Built once at construction; GetParkingsByUserId returns Parking.Clone copies of these
        /// entries.
        /// </summary>
        private List<Parking> m_lstParkings;

        /// <summary>
        /// Maps an operator id to the department rights built from the relay settings; an operator
        /// appears only if at least one setting names them.
        /// </summary>
        private Dictionary<int, List<DepartmentRights>> m_dictOperatorDepartmentRights;
        private Dictionary<int, String> m_dictAlNameById;

        public WebClientRightsHandling(IParkingAccessPolicy settings, IUserQueries net2R2)
        {
            m_net2 = net2R2;
            m_settings = settings;
            // Must be loaded before GetParkingsSource runs, because its access-level lookup reads
            // these names.
            m_dictAlNameById = net2R2.GetAccessLevelNames();

            GetParkingsSource();
            GetParkingRightsFromSettings();
        }

        public bool IsAdminOrSupervisorRole(int roleId)
        {
            return (roleId == SupervisorRoleId) || (roleId == AdminRoleId);
        }

        private void GetParkingsSource()
        {
            // Lists the access levels a department may assign, from the ids
            // m_settings.ExitControllers returns for it. Ids without a name show as <unknown>, and
            // an empty list becomes a single <No Access> entry with id 0, so the result always has
            // at least one element.
            List<AccessLevels_t> GetDepartmentAccessLevels(int departmentId)
            {
                m_logger.DebugFormat("Allowed access levels for departmentId: {0}:", departmentId);

                List<AccessLevels_t> lstDepartmentAl = new List<AccessLevels_t>();
                List<Int32> accessLevelIds = m_settings.ExitControllers(departmentId);

                if (accessLevelIds.Count > 0)
                {
                    foreach (var accessLevelId in accessLevelIds)
                    {
                        var accessLevelName = m_dictAlNameById.ContainsKey(accessLevelId) ? m_dictAlNameById[accessLevelId] : "<unknown>";
                        m_logger.DebugFormat("---AccessLevelName: {0}, id: {1}:", accessLevelName, accessLevelId);
                        var dAccessLevel = new AccessLevels_t()
                        {
                            name = accessLevelName,
                            id = accessLevelId
                        };
                        lstDepartmentAl.Add(dAccessLevel);
                    } 
                }
                else
                {
                    m_logger.Debug("---Access level: 'No access', id: 0");
                    var dAccessLevel = new AccessLevels_t()
                    {
                        name = "<No Access>",
                        id = 0
                    };
                    lstDepartmentAl.Add(dAccessLevel);
                }

                return lstDepartmentAl;
            }

            m_lstParkings = new List<Parking>();
            // Parkings are enumerated from the counter data keyed by parking index, so a parking
            // with no counters there is not included.
            DictParkingCounterInfo dictParkingsInfo = m_net2.LoadParkingCounterByStoreKey();
            Dictionary<int, string> departmentsById = m_net2.GetDepartmentNames();

            foreach (var parkIdx in dictParkingsInfo)
            {
                var parking = new Parking()
                {
                    id = parkIdx.Key,
                    name = m_settings.AreaNameFor(parkIdx.Key),
                    entries = new List<SerialName>(),
                    exits = new List<SerialName>(),
                    departments = new List<DepartmentInfo>()
                };

                var entries = m_settings.AreaEntranceControllers(parkIdx.Key);
                foreach (var entry in entries)
                {
                    var serialName = new SerialName()
                    {
                        address = entry,
                        name = m_net2.GetReaderDisplayName(entry)
                    };

                    parking.entries.Add(serialName);
                }

                var exits = m_settings.AreaExitControllers(parkIdx.Key);
                foreach (var exit in exits)
                {
                    var serialName = new SerialName()
                    {
                        address = exit,
                        name = m_net2.GetReaderDisplayName(exit)
                    };

                    parking.exits.Add(serialName);
                }

                foreach (var counter in parkIdx.Value)
                {
                    // Counters whose department no longer has a name are logged and left out, so
                    // departments holds only departments known at construction.
                    if (departmentsById.ContainsKey(counter.DepartmentId))
                    {
                        var departmentInfo = new DepartmentInfo()
                        {
                            id = counter.DepartmentId,
                            name = departmentsById[counter.DepartmentId],
                            max = counter.MaxAllowed,
                            current = counter.CurrentlyPresent,
                            rights = new Rights_t(),
                            accessLevels = GetDepartmentAccessLevels(counter.DepartmentId)
                        };

                        m_logger.DebugFormat("---Parking index: {0}, depName: '{1}', max: {2}, current: {3}.",
                            parkIdx.Key, counter.DepartmentName, counter.MaxAllowed, counter.CurrentlyPresent);
                        parking.departments.Add(departmentInfo);
                    }
                    else
                    {
                        m_logger.WarnFormat("Ignoring no longer existing department: '{0} with id: {1}.",
                            counter.DepartmentName, counter.DepartmentId);
                    }
                }

                m_lstParkings.Add(parking);
            }
        }

        /// <summary>
        /// Parses relay setting entries into rights. Each key is split on '_': part 1 is the
        /// operator id, part 2 the adjust-counter flag, part 3 the allow-passing flag and the
        /// optional part 4 the user-management flag. A flag is true only for T in any case, and the
        /// value holds the department id.
        /// </summary>
        private void GetParkingRightsFromSettings()
        {
            m_dictOperatorDepartmentRights = new Dictionary<int, List<DepartmentRights>>();

            var tickerBoxRights = m_settings.RelaySettings();

            List<DepartmentRights> lstDepRights = null;

            // The licence is read once; only PRO, not ULTIMATE, lets the part-4 flag take effect.
            var isProFeatureActive = m_settings.UseSecureChannel() == a.LicenceType.PRO;

            foreach (var tickBoxRight in tickerBoxRights)
            {
                var parts = tickBoxRight.Key.Split('_');
                // For key x_12_T_F_T with value 5 this gives operator 12 and department 5, with
                // adjust true, passing false and user management true under PRO. A non-numeric id
                // throws FormatException, and fewer than four parts throws
                // IndexOutOfRangeException, out of the constructor.
                int operatorId = int.Parse(parts[1]);
                var adjustCounterRight = parts[2].Equals("T", StringComparison.InvariantCultureIgnoreCase);
                var allowPassingRight = parts[3].Equals("T", StringComparison.InvariantCultureIgnoreCase);
                var showPermissionsRight = isProFeatureActive && (parts.Length > 4 ?
                    parts[4].Equals("T", StringComparison.InvariantCultureIgnoreCase) : false);
                int departmentId = int.Parse(tickBoxRight.Value);

                var depRight = new DepartmentRights(departmentId, allowPassingRight, adjustCounterRight, showPermissionsRight);
                // Several entries for one operator append to the same list, one DepartmentRights
                // per entry.
                if (!m_dictOperatorDepartmentRights.ContainsKey(operatorId))
                {
                    lstDepRights = new List<DepartmentRights>();
                    m_dictOperatorDepartmentRights.Add(operatorId, lstDepRights);
                }
                else
                {
                    lstDepRights = m_dictOperatorDepartmentRights[operatorId];
                }
                m_logger.InfoFormat("User ID: {0} has adjust counter right: {1}, allow pass right: {2} and allow user management: {3} for department ID: {4}.",
                    operatorId, adjustCounterRight, allowPassingRight, showPermissionsRight, departmentId);
                lstDepRights.Add(depRight);
            }
        }

        /// <summary>
        /// True when the operator has at least one department right of any kind.
        /// </summary>
        public bool UserHasTickerBoxRights(int userId)
        {
            lock (m_lock)
            {
                return m_dictOperatorDepartmentRights.ContainsKey(userId);
            }
        }

        /// <summary>
        /// Viewing needs only an entry for the department, whatever its flags.
        /// </summary>
        public bool UserHasViewRights(int userId, int departmentId)
        {
            return GetUserRight(userId, departmentId, 0);
        }

        public bool UserHasAllowPassingRights(int userId, int departmentId)
        {
            return GetUserRight(userId, departmentId, 1);
        }

        public bool UserHasAdjustCounterRights(int userId, int departmentId)
        {
            return GetUserRight(userId, departmentId, 2);
        }

        public bool UserHasUserManagementRights(int userId, int departmentId)
        {
            return GetUserRight(userId, departmentId, 3);
        }

        /// <summary>
        /// Requires a PRO or ULTIMATE licence. An admin may then use any function, and a supervisor
        /// only function 1; every other role gets false.
        /// </summary>
        public bool UserHasControlDoorRights(int userId, int roleId, int address, int function)
        {
            if (UserHasProOrUltimateRight(userId))
            {
                // The function 1 is AllowPassing (function 0 is granting "dispencer")
                if (roleId == AdminRoleId)
                {
                    return true;
                }
                if ((roleId == SupervisorRoleId) && (function == 1))
                {
                    return true;
                }
            }

            return false;
        }

        public bool UserHasShowLicencePlateImagesRight(int userId, int roleId)
        {
            return UserHasProOrUltimateRight(userId) && IsAdminOrSupervisorRole(roleId);
        }

        /// <summary>
        /// Depends only on the licence type, not on userId.
        /// </summary>
        public bool UserHasProOrUltimateRight(int userId)
        {
            return m_settings.UseSecureChannel() == a.LicenceType.PRO ||
                   m_settings.UseSecureChannel() == a.LicenceType.ULTIMATE;
        }

        /// <summary>
        /// Finds the first rights entry for the department and maps right 0 to true, 1 to
        /// allowPassing, 2 to adjustCounter and 3 to administerUsers. An unknown operator,
        /// department or code gives false, and with duplicate entries for one department only the
        /// first counts.
        /// </summary>
        private bool GetUserRight(int userId, int departmentId, int right)
        {
            lock (m_lock)
            {
                if (m_dictOperatorDepartmentRights.ContainsKey(userId))
                {
                    foreach (var operatorRight in m_dictOperatorDepartmentRights[userId])
                    {
                        if (operatorRight.DepartmentID == departmentId)
                        {
                            switch (right)
                            {
                                case 0:
                                    return true;
                                case 1:
                                    return operatorRight.Rights.allowPassing;
                                case 2:
                                    return operatorRight.Rights.adjustCounter;
                                case 3:
                                    return operatorRight.Rights.administerUsers;
                                default:
                                    return false;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns copies of the cached parkings, limited to the departments the operator holds
        /// rights for, with counts and rights taken from freshly loaded counters; an operator with
        /// no rights gets an empty list.
        /// </summary>
        public List<Parking> GetParkingsByUserId(int userId)
        {
            void RemoveDepartment(int departmentId, Parking parking)
            {
                DepartmentInfo foundDepartmentInfo = null;

                foreach (var departmentInfo in parking.departments)
                {
                    if (departmentInfo.id == departmentId)
                    {
                        foundDepartmentInfo = departmentInfo;
                        break;
                    }
                }

                if (foundDepartmentInfo != null)
                {
                    parking.departments.Remove(foundDepartmentInfo);
                }
            }

            DepartmentRights GetDepartmentRights(int departmentId, List<DepartmentRights> lstDepRights)
            {
                foreach (var depRights in lstDepRights)
                {
                    if (depRights.DepartmentID == departmentId)
                    {
                        return depRights;
                    }
                }

                return null;
            }

            DepartmentInfo GetDepartmentInfo(Parking parking, int departmentId)
            {
                foreach (var depInfo in parking.departments)
                {
                    if (depInfo.id == departmentId)
                    {
                        return depInfo;
                    }
                }

                return null;
            }

            var lstParkings = new List<Parking>();
            lock (m_lock)
            {
                if (!m_dictOperatorDepartmentRights.ContainsKey(userId))
                {
                    return lstParkings;
                }

                List<DepartmentRights> lstDepRights = m_dictOperatorDepartmentRights[userId];

                // Reloaded on every call, so current reflects present occupancy rather than the
                // value at construction.
                DictParkingCounterInfo dictCountersInParking = m_net2.LoadParkingCounterByStoreKey();

                foreach (var parking in m_lstParkings)
                {
                    // Parkings missing from the fresh counter data are left out of the result.
                    if (dictCountersInParking.ContainsKey(parking.id))
                    {
                        var clonedParking = Parking.Clone(parking);
                        lstParkings.Add(clonedParking);

                        // Update clone with new current counter on each departmentId
                        foreach (var counter in dictCountersInParking[parking.id])
                        {
                            if (counter.ParkingIdx == parking.id)
                            {
                                var depRights = GetDepartmentRights(counter.DepartmentId, lstDepRights);

                                if (depRights == null)
                                {
                                    // A department the operator has no rights for is removed from
                                    // the copy; departments in the copy that have no fresh counter
                                    // keep their cached values.
                                    RemoveDepartment(counter.DepartmentId, clonedParking);
                                    continue;
                                }

                                var depInfo = GetDepartmentInfo(clonedParking, counter.DepartmentId);

                                // Null when the counter's department is not in the cached parking,
                                // for example one that had no known name at construction.
                                if (depInfo != null)
                                {
                                    depInfo.current = counter.CurrentlyPresent;
                                    depInfo.rights.adjustCounter = depRights.Rights.adjustCounter;
                                    depInfo.rights.allowPassing = depRights.Rights.allowPassing;
                                    depInfo.rights.administerUsers = depRights.Rights.administerUsers;
                                    if (depRights.Rights.administerUsers)
                                    {
                                        // Logs when an operator may administer users but the
                                        // department offers no assignable level, or only one.
                                        var num = depInfo.accessLevels.Count;
                                        if (num == 0)
                                        {
                                            m_logger.ErrorFormat("There are *NO* assignable access levels defined for department: '{0}'.", depInfo.name);
                                        }
                                        else if (num == 1)
                                        {
                                            m_logger.WarnFormat("Only 'NO Access' is defined as assignable access level for department: '{0}'.", depInfo.name);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return lstParkings;
        }
    }
}
