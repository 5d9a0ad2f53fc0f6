/*
 * Builds a one-user parking log table and hands it to a subclass for output. BuildReport and
 * CreateReportFile both go through PrepareReport. PrepareReport stores the period and language in
 * fields, fills the table through FillTable and checks its columns; only after that is the
 * subclass's Separator (string result) or Reset (bool result) called. FillTable reads the user's
 * details and parking records, rewrites event details for the requested language, merges in
 * utilization events, sorts them by event time and writes one eight-cell row per event. Any
 * exception is logged and turned into null or false.
 */
using App.Contracts;
using App.Keys;
using LorvaTro.DAO;
using LorvaTro.LocalDatabase;
using LorvaTro.LocalDatabase.DAOs;
using LorvaTro.Logic;
using System;
using System.Collections.Generic;

namespace App.Configuration
{
    public abstract class ParkingLogReport : TableReportBase
    {
        /// <summary>
        /// Source of the user's log records, latest occupancy record and utilization events, all
        /// read in FillTable.
        /// </summary>
        protected LocalParkingDB ParkingDatabase;
        /// <summary>
        /// Supplies the user's name and department, and is handed the log list and period in
        /// FillTable.
        /// </summary>
        protected IEventQueries UserDirectory;
        /// <summary>
        /// PeriodStart, PeriodEnd and Language are set by PrepareReport before FillTable runs and
        /// are read by FillTable and TranslateDetails, so each report call overwrites the values of
        /// the previous one.
        /// </summary>
        protected DateTime PeriodStart;
        protected DateTime PeriodEnd;
        protected string Language;
        /// <summary>
        /// Called by BuildReport only after a successful fill; its string is returned to the caller
        /// unchanged.
        /// </summary>
        protected abstract string Separator();
        /// <summary>
        /// Called by CreateReportFile only after a successful fill; this bool Reset hides the base
        /// class's void Reset, which FillTable reaches through base.Reset.
        /// </summary>
        protected abstract bool Reset();
        /// <summary>
        /// The path goes to the base class; the database and user directory are kept for FillTable.
        /// </summary>
        public ParkingLogReport(LocalParkingDB database, IEventQueries userDirectory, string path) : base(path)
        {
            ParkingDatabase = database;
            UserDirectory = userDirectory;
        }
        /// <summary>
        /// Returns true only when userIds holds exactly one id and the filled table passes
        /// ValidateColumns. With zero or several ids nothing is filled and a warning with the count
        /// is logged. A null list throws, which both public callers catch and log.
        /// </summary>
        private bool PrepareReport(DateTime from, DateTime to, string language, List<int> userIds)
        {
            PeriodStart = from;
            PeriodEnd = to;
            Language = language;
            if (userIds.Count == 1)
            {
                FillTable(userIds[0]);
                // FillTable adds eight headers, so this check passes when the fill completes; a
                // row with more cells than headers would already have thrown in the base class and
                // been caught by the caller.
                return ValidateColumns();
            }
            FileLogBase.Log.WarnFormat(StringTable.GetEntry195(), userIds.Count);
            return false;
        }
        /// <summary>
        /// Returns the subclass's Separator string, or null when preparation fails or anything
        /// throws.
        /// </summary>
        public string BuildReport(DateTime from, DateTime to, string language, List<int> userIds)
        {
            try
            {
                if (PrepareReport(from, to, language, userIds))
                {
                    return Separator();
                }
                return null;
            }
            catch (Exception ex)
            {
                FileLogBase.Log.ErrorFormat(StringTable.GetEntry196(), ex);
                return null;
            }
        }
        /// <summary>
        /// Returns the subclass's Reset result, or false when preparation fails or anything throws.
        /// </summary>
        public bool CreateReportFile(DateTime from, DateTime to, string language, List<int> userIds)
        {
            try
            {
                if (PrepareReport(from, to, language, userIds))
                {
                    return Reset();
                }
                return false;
            }
            catch (Exception ex)
            {
                FileLogBase.Log.ErrorFormat(StringTable.GetEntry197(), ex);
                return false;
            }
        }
        /// <summary>
        /// Rewrites each record's Details in place with text for the requested language, chosen by
        /// event type. Types that name the user call userInfo.GetFullName(), so userInfo must be
        /// non-null when such records exist. Visitor types use the occupancy record when title is
        /// present and a generic text when it is null. An unlisted type gets the entry-199 template
        /// filled with the raw type value.
        /// </summary>
        private void TranslateDetails(List<DbParkingLog> logs, UserNameDepartmentInfo userInfo, ReportTitle title)
        {
            foreach (DbParkingLog item in logs)
            {
                switch (item.LogEventType)
                {
                    // ACU grants pass a fixed direction flag, while the other grant types take the
                    // direction from the record's IsEntrance.
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_ALLOWED_ACU:
                        item.Details = LanguageHandling.AccessGrantedText(isEntrance: true, Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_ALLOWED_NET2ENTRY:
                        item.Details = LanguageHandling.Net2EntryAccessGrantedText(item.IsEntrance, Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_ALLOWED_REMOTE:
                        item.Details = LanguageHandling.RemoteIOAccessGrantedText(item.IsEntrance, Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_ALLOWED_WEB:
                        item.Details = LanguageHandling.RemoteWebAccessGrantedText(item.IsEntrance, Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_FULL:
                        item.Details = LanguageHandling.AccessDeniedParkingFullText(Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_LOOP_NOT_OCUPIED:
                        item.Details = LanguageHandling.AccesDeniedLoopNotOccupiedText(Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_TOO_MANY_EXITS:
                        item.Details = LanguageHandling.AccessDeniedTooManyExits(Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_USER_UNREGULATED:
                        item.Details = LanguageHandling.AccessDeniedUnknownUser(Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_WITHIN_BLOCK_TIME:
                        item.Details = LanguageHandling.AccessDeniedWithinBlockTime(Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.ERROR_ENCOUNTERED:
                        item.Details = LanguageHandling.AccessDeniedDueToErrorText(Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_ALLOWED_ACU:
                        item.Details = LanguageHandling.AccessGrantedText(isEntrance: false, Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_ALLOWED_NET2ENTRY:
                        item.Details = LanguageHandling.Net2EntryAccessGrantedText(isEntrance: false, Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_ALLOWED_REMOTE:
                        item.Details = LanguageHandling.RemoteIOAccessGrantedText(isEntrance: false, Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_ALLOWED_WEB:
                        item.Details = LanguageHandling.RemoteWebAccessGrantedText(isEntrance: false, Language);
                        break;
                    // Exit denials reuse the same texts as the matching entrance denials.
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_DENIED_LOOP_NOT_OCCUPIED:
                        item.Details = LanguageHandling.AccesDeniedLoopNotOccupiedText(Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_DENIED_USER_UNREGULATED:
                        item.Details = LanguageHandling.AccessDeniedUnknownUser(Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.NONE:
                        item.Details = StringTable.GetEntry198();
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.PARKING_FULL_LAMP_ACTIVATED:
                        item.Details = LanguageHandling.FullLampActivatedText(Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.PARKING_FULL_LIGHT_DEACTIVATED:
                        item.Details = LanguageHandling.FullLampDeActivatedText(Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.ADMINISTRATIVE_EXIT:
                        item.Details = LanguageHandling.UserMarkedAsAbsentText(userInfo.GetFullName(), Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.EXIT_UNKNOWN_USER:
                        item.Details = LanguageHandling.UnknownUserLeftTheParking(Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_NO_RIGHTS:
                        item.Details = LanguageHandling.AccessDeniedNoRightsText(userInfo.GetFullName(), Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.VISITOR_CREATED:
                        // Example: with an occupancy record present, the guest text is built from
                        // title.Footer(); with none, the plain new-guest text is used.
                        item.Details = ((title != null) ? LanguageHandling.GuestCreatedText(title.Footer(), Language) : LanguageHandling.NewGuestCreated(Language));
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.VISITOR_DELETED:
                        item.Details = ((title != null) ? LanguageHandling.GuestRemovedText(title.Footer(), Language) : LanguageHandling.GuestDeleted(Language));
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.ADJUSTMENT_VISITOR:
                        item.Details = LanguageHandling.UserRemovedAdministratively(Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.MODIFY_VISITOR:
                        // Unlike the create and delete cases, the modify text is built from
                        // title.BuildDisplayTitle() rather than Footer().
                        item.Details = ((title != null) ? LanguageHandling.ModifiedVisitorText(title.BuildDisplayTitle(), Language) : LanguageHandling.GuestModified(Language));
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.ADMINISTRATIVE_ENTRANCE:
                        item.Details = LanguageHandling.AdministrativeEntrance(Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.COUNTER_VALUES_MODIFIED:
                        item.Details = LanguageHandling.AdjustCounterTextNoParams(Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.COUNTER_VALUES_RESET:
                        item.Details = LanguageHandling.ResetCountersText(Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.USER_LEFT_PARKING:
                        item.Details = LanguageHandling.UserHasAsLeftText(userInfo.GetFullName(), Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.USER_ENTERED_PARKING:
                        item.Details = LanguageHandling.UserHasAsEnteredText(userInfo.GetFullName(), Language);
                        break;
                    case DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_ALLOWED_USER_ALREADY_PRESENT:
                        item.Details = LanguageHandling.AlreadyPresentUserEnteredAgain(userInfo.GetFullName(), Language);
                        break;
                    default:
                        item.Details = string.Format(StringTable.GetEntry199(), item.LogEventType);
                        break;
                }
            }
        }
        /// <summary>
        /// Fills the table for the one user. The eight headers added here fix the row width that
        /// every later row must match.
        /// </summary>
        private void FillTable(int userId)
        {
            base.Reset();
            // GetUniquePath stores its argument as the table delimiter; it must follow base.Reset,
            // which puts the default delimiter back.
            GetUniquePath(StringTable.GetEntry189());
            NormalizeText(LanguageHandling.CompanyColumnName(Language));
            NormalizeText(LanguageHandling.FirstNameColumnName(Language));
            NormalizeText(LanguageHandling.MiddleNameColumnName(Language));
            NormalizeText(LanguageHandling.SurnameColumnName(Language));
            NormalizeText(LanguageHandling.EventTimeColumnName(Language));
            NormalizeText(LanguageHandling.ACUColumnName(Language));
            NormalizeText(LanguageHandling.DetailsColumnName(Language));
            NormalizeText(LanguageHandling.IsEntranceColumnName(Language));
            // Both lookups use the single user id; TranslateDetails copes with a null title.
            UserNameDepartmentInfo userInfo = UserDirectory.GetShortUserInfo(userId);
            ReportTitle title = ParkingDatabase.GetLatestUserOccupancyRecord(userId);
            // Only records between PeriodStart and PeriodEnd are read.
            List<DbParkingLog> logs = ParkingDatabase.GetLogRecordsByUserIdAndDateTime(userId, PeriodStart, PeriodEnd);
            // Stored details are replaced only when the requested language differs from
            // LanguageHandling.LanguageStr; otherwise they are used as stored.
            if (!LanguageHandling.LanguageStr.Equals(Language))
            {
                TranslateDetails(logs, userInfo, title);
            }
            // The user directory receives the same list and period after translation, so any
            // records it adds are not passed through TranslateDetails.
            UserDirectory.LoadParkingLogs(userId, PeriodStart, PeriodEnd, logs);
            // Utilization events get details directly in the requested language by EventTypeId.
            // Ids 4 and 5 have fixed texts, 6 picks the administrative-entrance or clear-parking
            // text by IsEntrance, and any other id gets the entry-200 text. They are appended
            // after translation, so TranslateDetails never sees them.
            foreach (DbParkingLog item in ParkingDatabase.AddParkingUtilizationEvents(userId, PeriodStart, PeriodEnd))
            {
                switch (item.EventTypeId)
                {
                    case 4:
                        item.Details = LanguageHandling.UserRemovedAdministratively(Language);
                        break;
                    case 5:
                        item.Details = LanguageHandling.ParkingNumberModification(Language);
                        break;
                    case 6:
                        item.Details = (item.IsEntrance ? LanguageHandling.AdministrativeEntrance(Language) : LanguageHandling.ClearParking(Language));
                        break;
                    default:
                        item.Details = StringTable.GetEntry200();
                        break;
                }
                logs.Add(item);
            }
            // Orders stored and appended records together by EventTime ascending; List.Sort is not
            // stable, so records with equal times may come out in any order.
            logs.Sort((DbParkingLog x, DbParkingLog y) => x.EventTime.CompareTo(y.EventTime));
            // Each record becomes one row of eight cells in header order. The user's department
            // and names repeat on every row, and the ACU column holds the record's Serial.
            foreach (DbParkingLog log in logs)
            {
                StartRow();
                AddText(userInfo.DepartmentName);
                AddText(userInfo.FirstName);
                AddText(userInfo.MiddleName);
                AddText(userInfo.Surname);
                AddText(log.EventTimeAsStr());
                AddInt(log.Serial);
                AddText(log.Details);
                AddFlag(log.IsEntrance);
            }
        }
    }
}
