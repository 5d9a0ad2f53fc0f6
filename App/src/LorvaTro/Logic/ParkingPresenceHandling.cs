/*
 * Tracks, in memory and in a local database, which people are parked in each parking lot per
 * department, so that occupation counts stay correct. Entrances and exits from gates, remote IO,
 * Net2 entry units and a web server all funnel into StoreParkingPresenceData. That method adds an
 * entry, or picks one to remove through a fallback cascade, and writes each change to the local
 * database. Init must run first, because every other method reads the per-parking collection that
 * Init loads. Every public method except GetUsersAbsence takes m_lock around its work on the
 * shared collection. AdjustParkingPresenceData pads or trims a department's list to an externally
 * known count. ModifyVisitor renames entries and creates, updates or deletes the matching guest
 * user in Net2.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Linq;
using App.Configuration;
using Net2Base.DAO;
using LorvaTro.DAO;
using LorvaTro.LocalDatabase;
using LorvaTro.LocalDatabase.DAOs;

namespace LorvaTro.Logic
{
  /// <summary>Keeps track of which users are present in defined parking lots.</summary>
  internal class ParkingPresenceHandling
  {
    private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger("PPH");

    /// <summary>
    /// Shared in-memory state: a list of parkings, each holding a list of departments, each holding
    /// the UserPresenceInfo entries currently present. It stays null until Init assigns it.
    /// </summary>
    private DAO.AllParkingPresenceInfo m_allParkingPresenceInfo;
    /// <summary>
    /// Guards m_allParkingPresenceInfo. Monitor locks are reentrant, so Init can call
    /// AdjustParkingPresenceData while it already holds this lock on the same thread.
    /// </summary>
    private object m_lock = new object();
    private IAccessRightsQueries m_net2;
    private LocalDatabase.LocalParkingDB m_localParkingDB;
    /// <summary>
    /// When true, each presence change also writes a human-readable entry through
    /// AddAdditionalLogMessage. The one exception is ModifyFirstVisitor, which always writes its
    /// entry.
    /// </summary>
    private bool m_addAdditionalLogging;
    /// <summary>
    /// Used only as the AccessLevelId of guest users that ModifyVisitor creates in Net2.
    /// </summary>
    private int m_freeExitAccessLevelId;
    /// <summary>
    /// m_guestFieldName and m_guestMarker are always passed together, both to identify guest users
    /// (GetUserIdForCounter) and to stamp new ones (SetValueByFieldName).
    /// </summary>
    private string m_guestFieldName;
    private string m_guestMarker;


    /// <summary>Use this method to initiate the ParkingPresenceHandling object</summary>
    public ParkingPresenceHandling(IAccessRightsQueries net2, LocalDatabase.LocalParkingDB localDB, ParkingR2Settings settings)
    {
      m_freeExitAccessLevelId = settings.OpenSimulationMinutes();
      m_guestFieldName = settings.GuestMarker();
      m_guestMarker = settings.GuestField();
      m_addAdditionalLogging = settings.ConnectTimeoutSeconds() > 0;

      m_net2 = net2;
      m_localParkingDB = localDB;
    }

    /// <summary>
    /// Read the local database in order to continue tracking which visitors are present at which parking lots to determine if new visitors can check in to the individual parking lots of a user.
    /// Use a m_lock because this method can be called from multiple threads.
    /// </summary>
    public void Init(List<ParkingCounterInfo> lstPCI)
    {
      // All three steps run under one lock, so no entrance or exit can interleave between
      // reloading the data and resynchronising the counts.
      lock (m_lock)
      {
        // The obsolete records are removed from the database before the snapshot is read, so the
        // loaded collection already excludes those departments and users.
        RemoveObsoleteDepartmentsAndUsers();
        GetAndLogParkingPresenceInfo();
        SyncPresenceAndOccupation();
      }

      void RemoveObsoleteDepartmentsAndUsers()
      {
        // With an empty list nothing is pruned, and the database records for every department are
        // kept.
        if (lstPCI.Count > 0)
        {
          var dListParkIdxDepIds = new Dictionary<int, List<int>>();
          // E.g. {2,[11,2]}, {3,[15,5]}

          foreach (var pci in lstPCI)
          {
            // Groups department ids by parking index and skips duplicates. For example,
            // (2,11),(2,2),(2,11),(3,15) gives {2:[11,2], 3:[15]}.
            if (!dListParkIdxDepIds.ContainsKey(pci.ParkingIdx))
            {
              dListParkIdxDepIds.Add(pci.ParkingIdx, new List<int>());
            }

            if (!dListParkIdxDepIds[pci.ParkingIdx].Contains(pci.DepartmentId))
            {
              dListParkIdxDepIds[pci.ParkingIdx].Add(pci.DepartmentId);
            }
          }

          // Now remove all the obsolete departments and users that are no longer present.
          foreach (var kvp in dListParkIdxDepIds)
          {
            // This is called once per parking. It receives the departments that are still
            // configured there and prunes the rest.
            m_localParkingDB.RemoveObsoletePresenceRecords(kvp.Key, kvp.Value);
          }
        }
      }

      void GetAndLogParkingPresenceInfo()
      {
        // This replaces the whole in-memory collection, and any entries held before are discarded.
        m_allParkingPresenceInfo = m_localParkingDB.GetAllParkingPresenceInfo();

        var logMsg = $"Fetched the 'LocalDB.AllParkingPresenceInfo' which was last saved at: '{m_allParkingPresenceInfo.LastSaveDateTime:dd-MM-yyyy HH:mm:ss}, it contains information about: {m_allParkingPresenceInfo.LstAllParkingPresenceInfo.Count} parkings.";
        m_logger.Info(logMsg);

        foreach (var ppi in m_allParkingPresenceInfo.LstAllParkingPresenceInfo)
        {
          logMsg = $"Number of departments found in localDB: {ppi.LstDepartmentPresenceInfo.Count} for parking: {ppi.ParkingIndex}.";
          m_logger.Info(logMsg);
        }
      }

      void SyncPresenceAndOccupation()
      {
        foreach (var pci in lstPCI)
        {
          // Pads or trims each department to the counter's CurrentlyPresent value. A webUserId of
          // -1 means padding uses USER_ENTRANCE visitors and trimming follows the provenance
          // order.
          AdjustParkingPresenceData(pci.ParkingIdx, pci.DepartmentId, -1, pci.CurrentlyPresent);
        }
      }
    }

    /// <summary>Module for adjusting the presence data of a new user .</summary>
    public string StoreGateAccessParkingPresenceData(int parkingIdx, int departmentId, int userId, bool isEntrance, out bool userIsCounted, int serial, int subAddress)
    {
      // The gate, licence-plate and remote IO wrappers differ only in the provenance pair and the
      // optional plate they pass. All of them pass webUserId -1 and no UUID, and each returns the
      // UUID that StoreParkingPresenceData yields.
      return StoreParkingPresenceData(parkingIdx, departmentId, -1, userId, isEntrance, DAO.UserEntranceProvenance.USER_ENTRANCE, DAO.UserExitProvenance.USER_EXIT, out userIsCounted, null, null, serial, subAddress);
    }

    /// <summary>Module for adjusting presence data of a user by licence plate.</summary>
    public string StoreGateAccessParkingPresenceData(int parkingIdx, int departmentId, int userId, bool isEntrance, out bool userIsCounted, int serial, int subAddress, string licencePlate)
    {
      return StoreParkingPresenceData(parkingIdx, departmentId, -1, userId, isEntrance, DAO.UserEntranceProvenance.USER_ENTRANCE, DAO.UserExitProvenance.USER_EXIT, out userIsCounted, licencePlate, null, serial, subAddress);
    }

    /// <summary>Module for adjusting the presence data of a remote IO gate access.</summary>
    public string StoreRemoteIOProvenanceParkingPresenceData(int parkingIdx, int departmentId, int userId, bool isEntrance, out bool userIsCounted, int serial, int subAddress)
    {
      return StoreParkingPresenceData(parkingIdx, departmentId, -1, userId, isEntrance, DAO.UserEntranceProvenance.REMOTE_IO_ENTRANCE, DAO.UserExitProvenance.REMOTE_IO_EXIT, out userIsCounted, null, null, serial, subAddress);
    }

    /// <summary>Module for adjusting the presence data of a net2Entry visitor.</summary>
    /// <remarks>This method is called by the net2Entry unit is the user is not known as a member, which is standard behaviour for self-checked-in visitors!</remarks>
    public string StoreNet2EntryProvenanceParkingPresenceData(int parkingIdx, int departmentId, int userId, bool isEntrance, out bool userIsCounted, int serial, int subAddress, bool isVisitor = true)
    {
      // A known member entering through a Net2 entry unit is recorded as a plain USER_ENTRANCE.
      // Visitors, and every exit, keep the NET2ENTRY provenance. On exit, that entrance provenance
      // is what the provenance-based removal matches on.
      if (!isVisitor && isEntrance)
      {
        return StoreParkingPresenceData(parkingIdx, departmentId, -1, userId, isEntrance, DAO.UserEntranceProvenance.USER_ENTRANCE, DAO.UserExitProvenance.NET2ENTRY_EXIT, out userIsCounted, null, null, serial, subAddress);
      }
      return StoreParkingPresenceData(parkingIdx, departmentId, -1, userId, isEntrance, DAO.UserEntranceProvenance.NET2ENTRY_ENTRANCE, DAO.UserExitProvenance.NET2ENTRY_EXIT, out userIsCounted, null, null, serial, subAddress);
    }

    /// <summary>Module for adjusting the presence data of a guest visitor.</summary>
    /// <remarks>This method is called by the parking server if a user checks in or out of a parking site.</remarks>
    public string StoreParkingWebProvenancePresenceData(int parkingIdx, int departmentId, int guestUserId, int webUserId, bool isEntrance, string userUuid, out bool userIsCounted, int serial, int subAddress, bool isVisitor = true)
    {
      // An empty UUID marks a web visitor and a non-empty one a web user. A non-visitor entrance
      // overrides both with USER_ENTRANCE. guestUserId becomes the userId used for lookup and
      // removal.
      var entranceProvenance = string.IsNullOrEmpty(userUuid) ? DAO.UserEntranceProvenance.WEB_VISITOR_ENTRANCE : DAO.UserEntranceProvenance.WEB_USER_ENTRANCE;
      if (!isVisitor && isEntrance)
      {
        entranceProvenance = DAO.UserEntranceProvenance.USER_ENTRANCE;
      }
      return StoreParkingPresenceData(parkingIdx, departmentId, webUserId,
        guestUserId, isEntrance, entranceProvenance, DAO.UserExitProvenance.WEB_EXIT, out userIsCounted, null, userUuid, serial, subAddress);
    }

    /// <summary>Completely remove the parking presence data of all visitors or users at a parking lot.</summary>
    public void ResetParkingPrecenceData(int parkingIdx)
    {
      lock (m_lock)
      {
        // An unknown parking index only logs. Nothing is created for it.
        var ppi = GetParkingPreseceInfoByParkingIdx(parkingIdx);
        if (ppi != null)
        {
          // All open database records for the parking are closed with ADMIN_EXIT first. The
          // in-memory lists are emptied afterwards.
          m_localParkingDB.MarkAllUsersAsLeft(parkingIdx, -1, (int) DAO.UserExitProvenance.ADMIN_EXIT);
          RemoveAllParkingPresence(ppi.LstDepartmentPresenceInfo);
        }
        else
        {
          m_logger.InfoFormat($"Could not find any info about parkingIdx: {parkingIdx}.");
        }
      }

      void RemoveAllParkingPresence(List<DepartmentPresenceInfo> lstDpi)
      {
        foreach (var dpi in lstDpi)
        {
          m_logger.Info($"Removing: {dpi.LstPresenceInfo.Count} (all) parking users from departmentId: {dpi.DepartmentId}");
          // The department objects stay in place, so later entrances reuse them. Only their
          // presence lists are emptied.
          dpi.LstPresenceInfo.Clear();
        }
      }
    }

    /// <summary>Remove the user from the Net2 database if it is a guest user.</summary>
    private void RemoveFromNet2IfGuest(DAO.UserPresenceInfo upi)
    {
      // Entries with no Net2 user (UserId 0 or less) are skipped without a lookup.
      if (upi.UserId > 0)
      {
        var removeUserId = m_net2.GetUserIdForCounter(m_guestMarker, m_guestFieldName, upi.UserId);
        // The lookup is matched on the guest field and marker. A positive result is treated as the
        // Net2 user id to delete, and anything else leaves Net2 untouched.
        if (removeUserId > 0)
        {
          m_logger.Info($"Removing guest user: '{upi.FirstName} {upi.Surname}' with ID: {removeUserId} from the Zalleren Database");
          m_net2.DeleteUser(removeUserId);
        }
      }
    }

    /// <summary>Occassionally add or remove users to parkingIdx and deparmtentId internal list to keep the occupation count correct.</summary>
    public void AdjustParkingPresenceData(int parkingIdx, int departmentId, int webUserId, int actualNr, string userUuid = null)
    {
      // The department's container is created when missing, so Init can seed counts for
      // departments that had no stored presence.
      lock (m_lock)
      {
        var dpi = GetDepartmentPresenceInfo(parkingIdx, departmentId);
        // With no UUID, the list is trimmed or padded until its size equals actualNr. With a UUID,
        // at most one entry is removed or added, whatever the size of the gap.
        if (dpi.LstPresenceInfo.Count > actualNr)
        {
          if (string.IsNullOrEmpty(userUuid))
          {
            // Remove the oldest entries based on provenance oder.  Note, we need to maintain the # of Net2 entries!
            RemoveParkingEntriesBasedOnProvenanceOrder(dpi);
          }
          else
          {
            // Removes only the entry carrying this UUID in this parking, with ADMIN_EXIT. Zeros
            // stand in for userId, serial and sub-address in the log entry.
            RemoveUserByUUIdAndParkingIdx(parkingIdx, webUserId, 0, 0, 0, userUuid, DAO.UserExitProvenance.ADMIN_EXIT);
          }
        }
        else if (dpi.LstPresenceInfo.Count < actualNr)
        {
          if (string.IsNullOrEmpty(userUuid))
          {
            // Add ADJUST visitors.
            var entranceProvenance = webUserId >= 0 ? DAO.UserEntranceProvenance.WEB_USER_ENTRANCE : DAO.UserEntranceProvenance.USER_ENTRANCE;
            // A webUserId of 0 or more pads with WEB_USER_ENTRANCE entries, while a negative id
            // (Init passes -1) pads with USER_ENTRANCE entries.
            AddParkingAdjustmentVisitors(dpi, entranceProvenance);
          }
          else
          {
            // Add Net2 user only.
            AddParkingNet2AdministrativeUser(dpi);
          }
        }
      }

      // Removes entries of one entrance provenance, oldest EntranceTime first, until the
      // department's count reaches newNr. It returns the count that remains. Example: with 6
      // entries, newNr 3 and only 2 of this provenance, both are removed and 4 is returned.
      int RemoveOldestEntryByProvenance(DepartmentPresenceInfo dpi, int newNr, DAO.UserEntranceProvenance entranceProvenanceId)
      {
        // The count starts at the full list size, not the size of the filtered subset, so the stop
        // test compares the department total against the target.
        var actualNumber = dpi.LstPresenceInfo.Count;

        // Filter based on provenance
        List<DAO.UserPresenceInfo> entries = new List<DAO.UserPresenceInfo>();
        foreach (var ppi in dpi.LstPresenceInfo)
        {
          if (entranceProvenanceId == ppi.EntranceProvenance)
          {
            entries.Add(ppi);
          }
        }

        // Sort by entrance time, such that the first element is the oldest.
        entries.Sort((x, y) => x.EntranceTime.CompareTo(y.EntranceTime));

        // Remove the oldest member first.
        foreach (var ppi in entries)
        {
          if (actualNumber <= newNr)
          {
            break;
          }

          // Removal works on the department list, while the loop walks the separate filtered copy,
          // so the enumeration is not disturbed.
          dpi.LstPresenceInfo.Remove(ppi);

          // Each removed entry is closed in the database with ADJUST_EXIT. Any guest user in Net2
          // is then deleted.
          m_localParkingDB.MarkUserAsLeft(parkingIdx, webUserId, (int) DAO.UserExitProvenance.ADJUST_EXIT, departmentId, ppi.UserUuId);
          RemoveFromNet2IfGuest(ppi);

          if (m_addAdditionalLogging)
          {
            var logMessageText = LanguageHandling.UserMarkedAsAbsentText(ppi.FullName, null);
            m_localParkingDB.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.ADMINISTRATIVE_EXIT, departmentId, logMessageText, ppi.UserId, 0, 0, false, false);
          }

          actualNumber--;

          var logMsg = $"Updating user: {ppi} in the local database as left with exit provenance: {DAO.UserExitProvenance.ADJUST_EXIT} and removing him/her from the presence list.";
          m_logger.Debug(logMsg);
        }

        // The value is used by the caller's while loop to decide whether a further provenance pass
        // is needed.
        return actualNumber;
      }

      // Builds a placeholder person with generated guest names, the given provenance and the
      // current time as entrance time.
      DAO.UserPresenceInfo GetNewParkingAdjustmentVisitor(DAO.UserEntranceProvenance entranceProvenance)
      {
        return new DAO.UserPresenceInfo
        {
          FirstName = LanguageHandling.GetGuestName(null),
          MiddleName = null,
          Surname = LanguageHandling.GetTimeBasedSurname(null),
          EntranceProvenance = entranceProvenance,
          EntranceTime = DateTime.Now
        };
      }

      // The first pass removes ADJUST_VISITOR_ENTRANCE entries. Each later pass moves to the next
      // provenance in the switch: ADMIN_VISITOR, ADMIN_USER, NET2ENTRY, WEB_VISITOR, WEB_USER,
      // REMOTE_IO and finally USER.
      void RemoveParkingEntriesBasedOnProvenanceOrder(DepartmentPresenceInfo dpi)
      {
        var entranceProvenanceId = DAO.UserEntranceProvenance.ADJUST_VISITOR_ENTRANCE;

        var currentNr = dpi.LstPresenceInfo.Count;
        // Process in order such that the Net2Visitors are removed first.
        int count = 0;
        // The loop stops as soon as the target is reached. For example, with 5 entries and
        // actualNr 2, if the first pass removes only 1, the ADMIN_VISITOR pass goes on from 4.
        while (currentNr > actualNr)
        {
          currentNr = RemoveOldestEntryByProvenance(dpi, actualNr, entranceProvenanceId);

          switch (++count)
          {
            case 0: entranceProvenanceId = DAO.UserEntranceProvenance.ADJUST_VISITOR_ENTRANCE; break;
            case 1: entranceProvenanceId = DAO.UserEntranceProvenance.ADMIN_VISITOR_ENTRANCE; break;
            case 2: entranceProvenanceId = DAO.UserEntranceProvenance.ADMIN_USER_ENTRANCE; break;
            case 3: entranceProvenanceId = DAO.UserEntranceProvenance.NET2ENTRY_ENTRANCE; break;
            case 4: entranceProvenanceId = DAO.UserEntranceProvenance.WEB_VISITOR_ENTRANCE; break;
            case 5: entranceProvenanceId = DAO.UserEntranceProvenance.WEB_USER_ENTRANCE; break;
            case 6: entranceProvenanceId = DAO.UserEntranceProvenance.REMOTE_IO_ENTRANCE; break;
            case 7: entranceProvenanceId = DAO.UserEntranceProvenance.USER_ENTRANCE; break;
            // After the USER_ENTRANCE pass, the ninth increment returns. If the remaining entries
            // have provenances outside this list, the count can stay above actualNr.
            default: return;
          }
        }
      }

      // Appends placeholders from the current count up to actualNr. Each placeholder is recorded
      // as an entrance in the database, so the stored and in-memory counts grow together.
      void AddParkingAdjustmentVisitors(DepartmentPresenceInfo dpi, DAO.UserEntranceProvenance entranceProvenance)
      {
        for (var i = dpi.LstPresenceInfo.Count; i < actualNr; i++)
        {
          var ppi = GetNewParkingAdjustmentVisitor(entranceProvenance);
          dpi.LstPresenceInfo.Add(ppi);

          m_localParkingDB.AddEntranceRecord(parkingIdx, departmentId, webUserId, ppi);

          if (m_addAdditionalLogging)
          {
            var logMessageText = LanguageHandling.NewAdjustmentVisitorText(ppi.FullName, null);
            m_localParkingDB.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.ADMINISTRATIVE_ENTRANCE, departmentId, logMessageText);
          }

          m_logger.Debug($"New parking adjustement visitor: {ppi} added.");
        }
      }

      void AddParkingNet2AdministrativeUser(DepartmentPresenceInfo dpi)
      {
        // The Net2 user is looked up by matching the UUID against the named field.
        var upi = m_net2.GetUserPresenceByField(userUuid, "Field12_50");
        // When no Net2 user matches the UUID, nothing is added and the count stays below actualNr.
        if (upi != null)
        {
          upi.EntranceTime = DateTime.Now;
          upi.EntranceProvenance = DAO.UserEntranceProvenance.ADMIN_USER_ENTRANCE;
          dpi.LstPresenceInfo.Add(upi);

          m_localParkingDB.AddEntranceRecord(parkingIdx, departmentId, webUserId, upi);

          if (m_addAdditionalLogging)
          {
            var logMessageText = LanguageHandling.UserMarkedAsPresentText(upi.FullName, null);
            m_localParkingDB.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.ADMINISTRATIVE_ENTRANCE, departmentId, logMessageText);
          }

          m_logger.Debug($"(Administrative) adjustement user: '{upi}' added.");
        }
        else
        {
          m_logger.Warn($"No user found by UUid: '{userUuid}");
        }
      }

      // Finds or creates both container levels, so the caller always receives a non-null
      // department list.
      DepartmentPresenceInfo GetDepartmentPresenceInfo(int parkingIndex, int depId)
      {
        var ppi = GetParkingPreseceInfoByParkingIdx(parkingIdx);
        if (ppi == null)
        {
          ppi = new ParkingPresenceInfo(parkingIndex);
          m_logger.InfoFormat($"*** 0 - Created a new ParkingPresenceInfo object for parkingIdx: {parkingIndex} and department: {depId}.");

          m_allParkingPresenceInfo.LstAllParkingPresenceInfo.Add(ppi);
        }
        var dpi = GetDepartmentPresenceInfoByPpiAndDepartmentId(ppi, departmentId);
        if (dpi == null)
        {
          dpi = new DepartmentPresenceInfo(depId);
          ppi.LstDepartmentPresenceInfo.Add(dpi);

          m_logger.InfoFormat($"*** 1 - Created a new DepartmentPresenceInfo object for parkingIdx: {parkingIndex} and department: {depId}.");
        }

        return dpi;
      }
    }

    /// <summary>Use this method to get detailed information about users present at a certain parking lot.</summary>
    public List<ParkingDurationDetail> GetParkingDurationDetails(int parkingIdx, int departmentId)
    {
      // The result is built from clones taken under the lock, so callers can use it after the lock
      // is released.
      List<ParkingDurationDetail> lstDurationDetails = new List<ParkingDurationDetail>();
      lock (m_lock)
      {
        var dpi = GetDepartmentPresenceInfoByParkingIdxAndDepartmentId(parkingIdx, departmentId);
        if (dpi != null)
        {
          foreach (var upi in dpi.LstPresenceInfo)
          {
            var detail = GetParkingDurationDetail(upi);
            lstDurationDetails.Add(detail.Clone());
          }
        }
      }

      // Sorting happens outside the lock on the private list. The oldest entrance comes first.
      lstDurationDetails.Sort((x, y) => x.time.CompareTo(y.time));

      return lstDurationDetails;


      // Maps the entrance provenance to a numeric user type. WEB_VISITOR gives 1; ADJUST_VISITOR
      // and ADMIN_VISITOR give 2; NET2ENTRY and REMOTE_IO give 3. Every other provenance (USER,
      // WEB_USER, ADMIN_USER) keeps 0.
      ParkingDurationDetail GetParkingDurationDetail(UserPresenceInfo upi)
      {
        int type = 0; // Default "User"
        if (upi.EntranceProvenance == DAO.UserEntranceProvenance.WEB_VISITOR_ENTRANCE)
        {
          type = 1; // "Partner"
        }
        else if (upi.EntranceProvenance == DAO.UserEntranceProvenance.ADJUST_VISITOR_ENTRANCE
              || upi.EntranceProvenance == DAO.UserEntranceProvenance.ADMIN_VISITOR_ENTRANCE) // Visitor
        {
          type = 2; // "Visitor"
        }
        else if (upi.EntranceProvenance == DAO.UserEntranceProvenance.NET2ENTRY_ENTRANCE
              || upi.EntranceProvenance == DAO.UserEntranceProvenance.REMOTE_IO_ENTRANCE) // Net2
        {
          type = 3; // "Visitor by checking in online
        }

        // adminPlate falls back to AccessLicencePlate when the admin plate is null, empty or
        // whitespace.
        var detail = new ParkingDurationDetail
        {
          time = upi.EntranceTime,
          uuid = upi.UserUuId,
          firstName = upi.FirstName,
          middleName = upi.MiddleName,
          surName = upi.Surname,
          adminPlate = string.IsNullOrWhiteSpace(upi.AdminLicencePlate) ? upi.AccessLicencePlate : upi.AdminLicencePlate,
          readPlate = upi.ReadLicencePlate,
          userType = type,
        };

        return detail;
      }
    }


    /// <summary>
    /// Updates the cached names and admin plate for the given userId in every parking where that
    /// department exists. It takes no lock of its own and relies on the caller holding m_lock.
    /// </summary>
    private void UpdateUserCache(int userId, int departmentId, string firstName, string middleName, string surName, string lp)
    {
      foreach (var parking in m_allParkingPresenceInfo.LstAllParkingPresenceInfo)
      {
        // Within each parking, only the first matching department and the first entry with that
        // userId are changed.
        var dpi = parking.LstDepartmentPresenceInfo.FirstOrDefault(x => x.DepartmentId == departmentId);
        if (dpi != null)
        {
          var upi = dpi.LstPresenceInfo.FirstOrDefault(x => x.UserId == userId);
          if (upi != null)
          {
            m_logger.Debug($"User: '{upi.FullName}' in parkingIdx: {parking.ParkingIndex} and departmentId: {departmentId} " +
                           $"with LP: '{upi.AdminLicencePlate}' updated to: {firstName} {surName} and LP: '{lp}'");
            upi.Surname = surName;
            upi.FirstName = firstName;
            upi.MiddleName = middleName;
            upi.AdminLicencePlate = lp;
          }
        }
      }
    }

    public void ModifyVisitor(int webUserId, int userId, int departmentId, string firstName, string middleName, string surName, string lp)
    {
      lock (m_lock)
      {
        // The database is updated before the in-memory cache. The cache update is keyed by userId
        // and department only, so every parking is affected.
        m_localParkingDB.ModifyCurentlyPresentUser(webUserId, userId, firstName, middleName, surName, lp);
        UpdateUserCache(userId, departmentId, firstName, middleName, surName, lp);
      }
    }

    /// <summary>
    /// Modify the locally stored visitor based on UUID and internal list, and inform Zalleren-Net2 of the visitor name.
    /// If needed remove or add a visitor. A new visitor is needed if the LP is not known/in Zalleren.
    /// </summary>
    public void ModifyVisitor(int parkingIdx, int departmentId, int webUserId, string userUuid, string firstName, string middleName, string surName, string adminPlate)
    {
      // Steps: find the entry by UUID, or else the first anonymous entry, and rename it. Then
      // create, delete or rename the matching Net2 guest user. Finally, replace the old vehicle
      // token when the plate changed. An unknown parking or department silently does nothing.
      lock (m_lock)
      {
        var dpi = GetDepartmentPresenceInfoByParkingIdxAndDepartmentId(parkingIdx, departmentId);
        if (dpi != null)
        {
          UserPresenceInfo userPresenceInfo = null;
          if (!string.IsNullOrEmpty(userUuid))
          {
            userPresenceInfo = ModifyUserByUuid(dpi);
          }
          else
          {
            userPresenceInfo = ModifyFirstVisitor(dpi);
          }

          if (userPresenceInfo == null)
          {
            m_logger.Warn($"No visitor found for parking idx: {parkingIdx} and departmentId: {departmentId}!");
            return;
          }

          // UserId = 0 if no user was found, ammended if a new user needs to be created, deleted or modified in a Net2 system.
          Net2UserInfo net2User = null;
          // The three outcomes are: a typed plate without a Net2 user creates one; no plate
          // deletes the Net2 user and ends the method; a typed plate with an existing user updates
          // that user's name and token.
          bool licencePlateIsTyped = !string.IsNullOrEmpty(adminPlate);
          bool newNet2UserIsNeeded = licencePlateIsTyped && userPresenceInfo.UserId == 0;
          if (newNet2UserIsNeeded)
          {
            net2User = new Net2UserInfo();
            net2User.AccessLevelId = m_freeExitAccessLevelId;
            net2User.DepartmentId = dpi.DepartmentId;
            // The names are read from the entry that ModifyUserByUuid or ModifyFirstVisitor has
            // just renamed, so they hold the new values.
            net2User.FirstName = userPresenceInfo.FirstName;
            net2User.MiddleName = userPresenceInfo.MiddleName;
            net2User.Surname = userPresenceInfo.Surname;
            net2User.SetValueByFieldName(m_guestMarker, m_guestFieldName, Net2UserInfo.GetFieldLengthByName(m_guestFieldName));

            // The old UUID is kept so the database record can be found and re-keyed to the new
            // Net2 user id and GUID.
            var tmpUserGuid = userPresenceInfo.UserUuId;
            userPresenceInfo.UserId = m_net2.AddUserWithoutImage(net2User);
            userPresenceInfo.UserUuId = m_net2.GetUserGuidById(userPresenceInfo.UserId);
            m_localParkingDB.UpdateZallerenUserIdAndGuid(userPresenceInfo.UserId, tmpUserGuid, userPresenceInfo.UserUuId);

            m_logger.Info($"Created a new (Guest) user: '{userPresenceInfo.FullName}' with LP: '{adminPlate}'");
          }
          else if (!licencePlateIsTyped)
          {
            // The Net2 user and the stored id are cleared, but the cached UUID is kept. The
            // database update therefore passes the same UUID as both the old and the new value.
            m_net2.DeleteUser(userPresenceInfo.UserId);
            m_localParkingDB.UpdateZallerenUserIdAndGuid(0, userPresenceInfo.UserUuId, userPresenceInfo.UserUuId);
            userPresenceInfo.UserId = 0;

            m_logger.Info($"(Guest) user: '{userPresenceInfo.FullName}' is now removed from the Zalleren database because it has no longer a licenceplate assigned.");
            return;
          }

          // Now modify the name of an existing Net2 user.
          var oldLp = "";
          // For a freshly created user, oldLp stays "", so the plate step below runs whenever a
          // plate was typed.
          if (!newNet2UserIsNeeded)
          {
            // The existing vehicle token is deleted only when it differs from the typed plate.
            // Matching plates are left as they are.
            oldLp = m_net2.GetVehicleIndex(userPresenceInfo.UserId);
            if (!string.IsNullOrEmpty(oldLp))
            {
              if (oldLp != adminPlate)
              {
                m_logger.Info($"Old licenceplate: '{oldLp}' is removed from user: '{userPresenceInfo.FullName}'");
                m_net2.DeleteToken(oldLp);
              }
            }

            // If the Net2 user no longer exists, the method ends after renaming the local entry
            // only.
            net2User = m_net2.GetNet2UserInfo(userPresenceInfo.UserId);
            if (net2User == null)
            {
              m_logger.Warn($"Zalleren user with ID: {userPresenceInfo.UserUuId} is NO LONGER present in the Zalleren database!");
              return;
            }

            net2User.FirstName = userPresenceInfo.FirstName;
            net2User.MiddleName = userPresenceInfo.MiddleName;
            net2User.Surname = userPresenceInfo.Surname;

            m_net2.SaveUserInfo(net2User);
            m_logger.Info($"Existing guest user updated to: '{userPresenceInfo.FullName}'");
          }

          // This step is skipped when the current Net2 plate already equals the typed one.
          if (oldLp != adminPlate)
          {
            m_net2.DeleteCardFromUser(userPresenceInfo.UserId, adminPlate);

            m_logger.Info($"Licenceplate: '{adminPlate}' is assigned to (Guest) user: '{userPresenceInfo.FullName}'");
          }
        }
      }

      // Renames the first entry whose UUID matches. The database is updated through ModifyUser
      // before the entry is returned for the Net2 step.
      UserPresenceInfo ModifyUserByUuid(DepartmentPresenceInfo dpi)
      {
        foreach (var userPresenceInfo in dpi.LstPresenceInfo)
        {
          if (userPresenceInfo.UserUuId != null && userPresenceInfo.UserUuId.Equals(userUuid))
          {
            userPresenceInfo.FirstName = firstName;
            userPresenceInfo.MiddleName = middleName;
            userPresenceInfo.Surname = surName;
            userPresenceInfo.AdminLicencePlate = adminPlate;
            m_localParkingDB.ModifyUser(parkingIdx, webUserId, userPresenceInfo);

            if (m_addAdditionalLogging)
            {
              var logMessageText = LanguageHandling.ModifiedVisitorText(userPresenceInfo.FullName, null);
              m_localParkingDB.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.MODIFY_VISITOR, departmentId, logMessageText, userPresenceInfo.UserId, 0, 0, false);
            }
            return userPresenceInfo;
          }
        }

        m_logger.Warn($"Could not find visitor with Uuid: '{userUuid}'.");

        return null;
      }

      // An anonymous entry is one with UserId 0 and empty names and admin plate, such as a padded
      // placeholder left unedited. Only the first such entry in list order is renamed.
      UserPresenceInfo ModifyFirstVisitor(DepartmentPresenceInfo dpi)
      {
        m_logger.Warn($"Trying to modify an anounymous user to: '{firstName} {surName}' for departmentID: {departmentId}");
        foreach (var userPresenceInfo in dpi.LstPresenceInfo)
        {
          if (userPresenceInfo.UserId == 0 && string.IsNullOrEmpty(userPresenceInfo.FirstName)
                                           && string.IsNullOrEmpty(userPresenceInfo.MiddleName)
                                           && string.IsNullOrEmpty(userPresenceInfo.Surname)
                                           && string.IsNullOrEmpty(userPresenceInfo.AdminLicencePlate))
          {
            userPresenceInfo.FirstName = firstName;
            userPresenceInfo.MiddleName = middleName;
            userPresenceInfo.Surname = surName;
            userPresenceInfo.AdminLicencePlate = adminPlate;
            m_localParkingDB.ModifyUser(parkingIdx, webUserId, userPresenceInfo);

            // This log entry is written whatever the value of m_addAdditionalLogging.
            var logMessageText = LanguageHandling.ModifiedVisitorText(userPresenceInfo.FullName, null);
            m_localParkingDB.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.MODIFY_VISITOR, departmentId, logMessageText);

            return userPresenceInfo;
          }
        }

        m_logger.Warn("Could not find an anonymous visitor.");

        return null;
      }
    }

    /// <summary>Get the current duration of parking for a certain parking lot.</summary>
    public int GetCurrentParkingDuration(int parkingIdx, int departmentId)
    {
      lock (m_lock)
      {
        var departmentPresenceInfo = GetDepartmentPresenceInfoByParkingIdxAndDepartmentId(parkingIdx, departmentId);
        if (departmentPresenceInfo == null)
        {
          return 0;
        }

        // The result is the number of presence entries held for the department, or 0 when the
        // parking or department is not tracked.
        return departmentPresenceInfo.LstPresenceInfo.Count();
      }
    }

    /// <summary>Helper function to find the users that are absent, but that need to be present.</summary>
    public UsersAbsencePayload GetUsersAbsence(int parkingIdx, int departmentId)
    {
      // Drops every Net2 department user who appears in the same department of any parking. A user
      // present in two parkings is queued twice, and the second Remove returns false and changes
      // nothing.
      void RemoveUsersPresent(List<DAO.UserAbsence_t> lstUA)
      {
        var toRemoveItems = new List<DAO.UserAbsence_t>();

        foreach (var ppi in m_allParkingPresenceInfo.LstAllParkingPresenceInfo)
        {
          var dpi = GetDepartmentPresenceInfoByPpiAndDepartmentId(ppi, departmentId);
          if (dpi != null)
          {
            foreach (var userAbsence in lstUA)
            {
              var userPresenceInfo = GetUserPresenceInfoByDpiAndUserId(dpi, userAbsence.UserId);
              if (userPresenceInfo != null)
              {
                toRemoveItems.Add(userAbsence);
              }
            }
          }
        }

        foreach (var userAbsence in toRemoveItems)
        {
          lstUA.Remove(userAbsence);
        }
      }

      UsersAbsencePayload payload = new DAO.UsersAbsencePayload(parkingIdx, departmentId);

      // Starts from all Net2 users of the department. After filtering, what remains are the users
      // who are not present anywhere.
      List<UserAbsence_t> lstUsersAbsence = m_net2.GetDepartmentUsers(departmentId);
      int originalNr = lstUsersAbsence.Count;
      // The debug line counts the users who were already present as the difference between the
      // original and the filtered list sizes.
      RemoveUsersPresent(lstUsersAbsence);
      m_logger.Debug($"Found: {originalNr} users in departmentid: {departmentId} of which were: {originalNr - lstUsersAbsence.Count} already present.");

      payload.entries = lstUsersAbsence;

      return payload;
    }

    /// <summary>Helper method </summary>
    private string StoreParkingPresenceData(int parkingIdx, int departmentId, int webUserId, int userId,
      bool isEntrance, DAO.UserEntranceProvenance entranceProvenance, DAO.UserExitProvenance exitProvenance,
      out bool userIsCounted, string licencePlate, string userUuid, int serial, int subAddress)
    {
      // On entrance, the UUID of the added entry is returned. On exit, the caller's UUID is
      // returned unchanged, whether or not a removal succeeded.
      string myUserUuid = null;
      lock (m_lock)
      {
        if (isEntrance)
        {
          // Entrances are always counted, since SetUserPresenceInfo always adds an entry. Only
          // exits can report false.
          userIsCounted = true;
          myUserUuid = SetUserPresenceInfo();
        }
        else
        {
          myUserUuid = userUuid;
          userIsCounted = RemoveUserPresenceInfo();
        }

        // The warning texts therefore concern only failed removals. The webUserId branch adds the
        // web id and UUID to the message.
        if (!userIsCounted)
        {
          if (webUserId > 0)
          {
            m_logger.Warn($"!! Could not remove user from parkingIdx: {parkingIdx}, depId: {departmentId}, userId: {userId}, webUserId: {webUserId}, LP: '{licencePlate}', UUID: '{userUuid}'.");
          }
          else
          {
            m_logger.Warn($"!! Could not remove user from parkingIdx: {parkingIdx}, depId: {departmentId}, userId: {userId}{(licencePlate != null ? $", licence plate: {licencePlate}" : "")}.");
          }
        }

        return myUserUuid;
      }

      // Picks the oldest entry without a Net2 user (UserId 0) whose entrance provenance equals the
      // one passed in. For exits, that is the provenance the wrapper supplied, such as
      // NET2ENTRY_ENTRANCE for a Net2 entry visitor.
      bool RemoveUserByParkingDepartmentAndProvenance()
      {
        // No user is available to remove... remove the first one with the proper provenance where userId = 0 in the parkingIdx & departmentId
        UserPresenceInfo presenceInfo = null;

        var dpi = GetDepartmentPresenceInfoByParkingIdxAndDepartmentId(parkingIdx, departmentId);
        if (dpi != null)
        {
          foreach (var upi in dpi.LstPresenceInfo)
          {
            // The strict less-than keeps the earliest-listed entry when entrance times tie.
            if (upi.UserId == 0 && entranceProvenance == upi.EntranceProvenance)
            {
              if (presenceInfo == null)
              {
                presenceInfo = upi;
              }
              else if (upi.EntranceTime < presenceInfo.EntranceTime)
              {
                presenceInfo = upi;
              }
            }
          }

          if (presenceInfo != null)
          {
            dpi.LstPresenceInfo.Remove(presenceInfo);

            m_localParkingDB.MarkUserAsLeft(parkingIdx, webUserId, (int)exitProvenance, departmentId, presenceInfo.UserUuId);
            RemoveFromNet2IfGuest(presenceInfo);

            if (m_addAdditionalLogging)
            {
              var logMessageText = LanguageHandling.UserHasAsLeftText(presenceInfo.FullName, null);
              m_localParkingDB.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.USER_LEFT_PARKING, departmentId, logMessageText, userId, serial, subAddress, isEntrance);

            }

            m_logger.Debug($"User: {presenceInfo} removed by Provenance.");
          }
        }

        if (presenceInfo == null)
        {
          m_logger.Info($"Could not remove User for provenance: {entranceProvenance}, departmentId: {departmentId} and parkingIdx: {parkingIdx}.");
          return false;
        }

        return true;
      }

      // The fallback for UserId 0: removes the oldest entry that did not come from a Net2 entry
      // unit and has no access plate. Any user id or other provenance qualifies.
      bool RemoveOldestNonNet2UserByParkingAndDepartment()
      {
        // No user is available to remove... remove the first one (with a non-net2 provenance) where presence.UserId > 0 and presence.NetEntry = 0 in the parkingIdx & departmentId
        UserPresenceInfo presenceInfo = null;
        var dpi = GetDepartmentPresenceInfoByParkingIdxAndDepartmentId(parkingIdx, departmentId);
        if (dpi != null)
        {
          foreach (var upi in dpi.LstPresenceInfo)
          {
            if (upi.EntranceProvenance != DAO.UserEntranceProvenance.NET2ENTRY_ENTRANCE && upi.AccessLicencePlate == null)
            {
              if (presenceInfo == null)
              {
                presenceInfo = upi;
              }
              else if (upi.EntranceTime < presenceInfo.EntranceTime)
              {
                presenceInfo = upi;
              }
            }
          }

          if (presenceInfo != null)
          {
            dpi.LstPresenceInfo.Remove(presenceInfo);

            m_localParkingDB.MarkUserAsLeft(parkingIdx, webUserId, (int)exitProvenance, departmentId, presenceInfo.UserUuId);
            RemoveFromNet2IfGuest(presenceInfo);

            if (m_addAdditionalLogging)
            {
              var logMessageText = LanguageHandling.UserHasAsLeftText(presenceInfo.FullName, null);
              m_localParkingDB.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.USER_LEFT_PARKING, departmentId, logMessageText, presenceInfo.UserId, 0, 0, false);
            }

            m_logger.Debug($"Oldest user: {presenceInfo} removed by Parking & Department.");
          }
        }

        if (presenceInfo == null)
        {
          m_logger.Info($"Could not remove User for departmentId: {departmentId} and parkingIdx: {parkingIdx}.");
          return false;
        }

        return true;
      }

      // The fallback for a known userId with no entry of its own: removes the oldest ADMIN_USER or
      // ADMIN_VISITOR entry in the department.
      bool RemoveOldestAdministrativeUserByParkingAndDepartment()
      {
        // No user is available to remove... remove the oldest one with an administrative provenance in the parkingIdx & departmentId
        UserPresenceInfo presenceInfo = null;
        var dpi = GetDepartmentPresenceInfoByParkingIdxAndDepartmentId(parkingIdx, departmentId);
        if (dpi != null)
        {
          foreach (var upi in dpi.LstPresenceInfo)
          {
            if (upi.EntranceProvenance == DAO.UserEntranceProvenance.ADMIN_USER_ENTRANCE
            || upi.EntranceProvenance == DAO.UserEntranceProvenance.ADMIN_VISITOR_ENTRANCE)
            {
              if (presenceInfo == null)
              {
                presenceInfo = upi;
              }
              else if (upi.EntranceTime < presenceInfo.EntranceTime)
              {
                presenceInfo = upi;
              }
            }
          }

          if (presenceInfo != null)
          {
            dpi.LstPresenceInfo.Remove(presenceInfo);

            m_localParkingDB.MarkUserAsLeft(parkingIdx, webUserId, (int)exitProvenance, departmentId, presenceInfo.UserUuId);
            RemoveFromNet2IfGuest(presenceInfo);

            if (m_addAdditionalLogging)
            {
              var logMessageText = LanguageHandling.UserHasAsLeftText(presenceInfo.FullName, null);
              m_localParkingDB.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.USER_LEFT_PARKING, departmentId, logMessageText, userId, serial, subAddress, isEntrance);
            }

            m_logger.Debug($"Oldest administrative user: {presenceInfo} removed by Parking & Department.");
          }
        }

        if (presenceInfo == null)
        {
          m_logger.Info($"Could not remove User for departmentId: {departmentId} and parkingIdx: {parkingIdx}.");
          return false;
        }

        return true;
      }

      // Removes the oldest entry whose UserId equals the exiting user, leaving any duplicates of
      // that user present.
      bool RemoveOldestUserByParkingDepartmentAndUserId()
      {
        UserPresenceInfo presenceInfo = null;

        var departmentPresenceInfo = GetDepartmentPresenceInfoByParkingIdxAndDepartmentId(parkingIdx, departmentId);
        if (departmentPresenceInfo != null)
        {
          foreach (var up in departmentPresenceInfo.LstPresenceInfo)
          {
            if (up.UserId == userId)
            {
              if (presenceInfo == null)
              {
                presenceInfo = up;
              }
              else if (up.EntranceTime < presenceInfo.EntranceTime)
              {
                presenceInfo = up;
              }
            }
          }

          if (presenceInfo != null)
          {
            departmentPresenceInfo.LstPresenceInfo.Remove(presenceInfo);

            m_localParkingDB.MarkUserAsLeft(parkingIdx, webUserId, (int)exitProvenance, departmentId, presenceInfo.UserUuId);
            RemoveFromNet2IfGuest(presenceInfo);

            if (m_addAdditionalLogging)
            {
              var logMessageText = LanguageHandling.UserHasAsLeftText(presenceInfo.FullName, null);
              m_localParkingDB.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.USER_LEFT_PARKING, departmentId, logMessageText, userId, serial, subAddress, isEntrance);
            }

            m_logger.Debug($"Oldest user: {presenceInfo} removed by userId and department.");
          }
        }

        if (presenceInfo == null)
        {
          m_logger.Info($"Could not remove UserPresenceInfo for userId: {userId}, departmentId: {departmentId} and parkingIdx: {parkingIdx}. User is not present.");
          return false;
        }

        return true;
      }

      // Searches every parking and department, not only the given parkingIdx, for a match on
      // either the admin plate or the access plate.
      bool RemoveUserByLicencePlate()
      {
        //Find the user with its license plate.
        foreach (var ppi in m_allParkingPresenceInfo.LstAllParkingPresenceInfo)
        {
          foreach (var dpi in ppi.LstDepartmentPresenceInfo)
          {
            foreach (var up in dpi.LstPresenceInfo)
            {
              if (licencePlate.Equals(up.AdminLicencePlate) || licencePlate.Equals(up.AccessLicencePlate))
              {
                // The method returns right after Remove, so the foreach enumerator is never
                // advanced over the modified list.
                dpi.LstPresenceInfo.Remove(up);

                m_localParkingDB.MarkUserAsLeft(parkingIdx, webUserId, (int)exitProvenance, departmentId, up.UserUuId);
                RemoveFromNet2IfGuest(up);

                if (m_addAdditionalLogging)
                {
                  var logMessageText = LanguageHandling.UserHasAsLeftText(up.FullName, null);
                  m_localParkingDB.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.USER_LEFT_PARKING, departmentId, logMessageText, userId, serial, subAddress, isEntrance);
                }

                m_logger.Debug($"User: {up} removed by LP: {licencePlate}.");
                return true;
              }
            }
          }
        }

        m_logger.Info($"Could not remove UserPresenceInfo by licencePlate: {licencePlate}.");
        return false;
      }

      // The removal cascade. A UUID removes only by UUID, with no fallback. A plate is tried first
      // and falls through on failure. Then userId 0 tries same-provenance anonymous entries and
      // then the oldest non-Net2-entry entry. A positive userId tries its own oldest entry and
      // then the oldest administrative one.
      bool RemoveUserPresenceInfo()
      {
        if (!string.IsNullOrEmpty(userUuid))
        {
          return RemoveUserByUUIdAndParkingIdx(parkingIdx, webUserId, userId, serial, subAddress, userUuid, exitProvenance);
        }
        else if (!string.IsNullOrEmpty(licencePlate))
        {
          if (RemoveUserByLicencePlate())
          {
            return true;
          }
        }

        // Example: a gate exit with userId 0 and no plate first looks for an anonymous
        // USER_ENTRANCE entry. Without one, it removes the oldest entry that neither has a Net2
        // entry provenance nor an access plate.
        if (userId  == 0)
        {
          if (RemoveUserByParkingDepartmentAndProvenance())
          {
            return true;
          }

          return RemoveOldestNonNet2UserByParkingAndDepartment();
        }
        else
        {
          if (RemoveOldestUserByParkingDepartmentAndUserId())
          {
            return true;
          }

          return RemoveOldestAdministrativeUserByParkingAndDepartment();
        }
      }

      // Creates the parking and department containers on demand. It then resolves the person from
      // Net2, by userId first and by UUID second, or else builds a generated guest, and records
      // the entrance in memory and in the database.
      string SetUserPresenceInfo()
      {
        var ppi = GetParkingPreseceInfoByParkingIdx(parkingIdx);
        if (ppi == null)
        {
          ppi = new ParkingPresenceInfo(parkingIdx);
          m_logger.InfoFormat($"*** 0 - Created a new ParkingPresenceInfo object for parkingIdx: {parkingIdx} and department: {departmentId} and userId: {userId}.");

          m_allParkingPresenceInfo.LstAllParkingPresenceInfo.Add(ppi);
        }

        var dpi = GetDepartmentPresenceInfoByPpiAndDepartmentId(ppi, departmentId);
        if (dpi == null)
        {
          dpi = new DepartmentPresenceInfo(departmentId);
          m_logger.InfoFormat($"*** 1 - Created a new DepartmentPresenceInfo object for parkingIdx: {parkingIdx} and department: {departmentId} and userId: {userId}.");

          ppi.LstDepartmentPresenceInfo.Add(dpi);
        }

        UserPresenceInfo upi = null;
        var logMsgId = DbParkingLog.LOG_EVENT_TYPE_IDS.USER_ENTERED_PARKING;
        // A positive userId takes precedence. The UUID is consulted only when userId is 0 or less.
        if (userId > 0)
        {
          upi = m_net2.GetUserPresenceById(userId, "Field12_50");
          if (upi == null)
          {
            m_logger.WarnFormat($"Could not find UserPresenceInfo for userId: {userId}. User is now marked as new visitor.");
          }
        }
        else if (!string.IsNullOrEmpty(userUuid))
        {
          upi = m_net2.GetUserPresenceByField(userUuid, "Field12_50");
          if (upi == null)
          {
            m_logger.Warn($"Could not find UserPresenceInfo for userUUID: {userUuid}. User is now marked as new visitor.");
          }
        }

        // The generated guest keeps the given userId, and its log event becomes VISITOR_CREATED
        // instead of USER_ENTERED_PARKING.
        if (upi == null)
        {
          upi = new UserPresenceInfo(userId)
          {
            FirstName = LanguageHandling.GetGuestName(null),
            MiddleName = null,
            Surname = LanguageHandling.GetTimeBasedSurname(null),
          };
          logMsgId = DbParkingLog.LOG_EVENT_TYPE_IDS.VISITOR_CREATED;
        }

        upi.EntranceProvenance = entranceProvenance;
        upi.EntranceTime = DateTime.Now;
        // The plate read at the gate is stored as "" when none was given.
        // RemoveOldestNonNet2UserByParkingAndDepartment tests the separate AccessLicencePlate for
        // null.
        upi.ReadLicencePlate = licencePlate == null ? "" : licencePlate;
        m_logger.Info($"*** Added new UserPresenceInfo: [{upi.ToString()}] for departmentId: {departmentId}.");
        // Nothing checks for an existing entry, so a repeated entrance by the same user adds a
        // second entry and raises the count.
        dpi.LstPresenceInfo.Add(upi);

        m_localParkingDB.AddEntranceRecord(parkingIdx, departmentId, webUserId, upi);

        if (m_addAdditionalLogging)
        {
          var logMessageText = LanguageHandling.UserHasAsEnteredText (upi.FullName, null);
          m_localParkingDB.AddAdditionalLogMessage(parkingIdx, logMsgId, departmentId, logMessageText, userId, serial, subAddress, isEntrance);
        }

        // The returned UUID is whatever the resolved or generated entry carries;
        // StoreParkingPresenceData hands it back to the entrance caller.
        return upi.UserUuId;
      }
    }

    /// <summary>Remove a user from the internal list based on its UUID.</summary>
    /// <remarks>The UUID is connected to either a (partner or visitor) user when checked-in using the web based parking server.</remarks>
    private bool RemoveUserByUUIdAndParkingIdx(int parkingIdx, int webUserId, int userId, int serial, int subAddress, string uuid, DAO.UserExitProvenance exitProvenance)
    {
      // Only the first parking with the given index is searched, across all its departments, and
      // the first UUID match is removed.
      foreach (var ppi in m_allParkingPresenceInfo.LstAllParkingPresenceInfo)
      {
        if (ppi.ParkingIndex == parkingIdx)
        {
          foreach (var dpi in ppi.LstDepartmentPresenceInfo)
          {
            foreach (var upi in dpi.LstPresenceInfo)
            {
              if (upi.UserUuId != null && upi.UserUuId.Equals(uuid))
              {
                // Removing inside the foreach is followed immediately by return, so the
                // enumeration never continues over the changed list.
                dpi.LstPresenceInfo.Remove(upi);

                m_localParkingDB.MarkUserAsLeft(parkingIdx, webUserId, (int)exitProvenance, dpi.DepartmentId, upi.UserUuId);
                RemoveFromNet2IfGuest(upi);

                if (m_addAdditionalLogging)
                {
                  // ADMIN_EXIT produces the marked-as-absent text, and any other exit produces the
                  // has-left text. The event type is USER_LEFT_PARKING in both cases.
                  var logMessageText = exitProvenance == DAO.UserExitProvenance.ADMIN_EXIT ? LanguageHandling.UserMarkedAsAbsentText(upi.FullName, null) : LanguageHandling.UserHasAsLeftText(upi.FullName, null);
                  m_localParkingDB.AddAdditionalLogMessage(parkingIdx, DbParkingLog.LOG_EVENT_TYPE_IDS.USER_LEFT_PARKING, dpi.DepartmentId, logMessageText, userId, serial, subAddress, false);
                }

                m_logger.Debug($"UUID user: {upi} set as left in local database and removed from internal list.");
                return true;
              }
            }
          }
          // Once the matching parking has been searched without a hit, the break skips any later
          // parking that carries the same index.
          break;
        }
      }
      
      m_logger.Warn($"Could not remove UserPresenceInfo by uuid: {uuid} and parkingIdx: {parkingIdx}.");
      return false;
    }

    // ------ Helper methods (private) --------
    private ParkingPresenceInfo GetParkingPreseceInfoByParkingIdx(int parkingIdx)
    {
      // Linear lookups. This one and the next two return the first match or null, and never create
      // anything.
      foreach (var ppi in m_allParkingPresenceInfo.LstAllParkingPresenceInfo)
      {
        if (ppi.ParkingIndex == parkingIdx)
        {
          return ppi;
        }
      }

      return null;
    }

    private DepartmentPresenceInfo GetDepartmentPresenceInfoByPpiAndDepartmentId(ParkingPresenceInfo ppi, int departmentId)
    {
      foreach (var dpi in ppi.LstDepartmentPresenceInfo)
      {
        if (dpi.DepartmentId == departmentId)
        {
          return dpi;
        }
      }

      return null;
    }

    private UserPresenceInfo GetUserPresenceInfoByDpiAndUserId(DepartmentPresenceInfo dpi, int userId)
    {
      foreach (var upi in dpi.LstPresenceInfo)
      {
        if (upi.UserId == userId)
        {
          return upi;
        }
      }

      return null;
    }

    /// <summary>
    /// Returns null when either the parking or the department is missing. Callers treat null as
    /// "nobody tracked here".
    /// </summary>
    private DepartmentPresenceInfo GetDepartmentPresenceInfoByParkingIdxAndDepartmentId(int parkingIdx, int departmentId)
    {
      ParkingPresenceInfo ppi = GetParkingPreseceInfoByParkingIdx(parkingIdx);
      if (ppi != null)
      {
        return GetDepartmentPresenceInfoByPpiAndDepartmentId(ppi, departmentId);
      }

      return null;
    }
  }
}
