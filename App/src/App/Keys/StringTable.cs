namespace App.Keys
{
    /// <summary>
    /// The add-on's texts: settings keys and their defaults, formats, log texts, event descriptions and the SQL that
    /// the access-control server answers. Entries 27-32 and 34-49 are called by nothing.
    /// </summary>
    public static class StringTable
    {
        /// <summary>
        /// Four slots. string.Format throws FormatException when fewer than four arguments are
        /// passed.
        /// </summary>
        public static string GetEntry0() { return "{0}/{1}_{2}{3}"; }
        public static string GetEntry1() { return "{0}/report{1}"; }
        public static string GetEntry2() { return "H"; }
        /// <summary>
        /// A custom time pattern with HH on the 24-hour clock, so 14:05 formats as "_14-05".
        /// </summary>
        public static string GetEntry3() { return "_HH-mm"; }
        public static string GetEntry4() { return ""; }
        public static string GetEntry5() { return "D"; }
        public static string GetEntry6() { return "d"; }
        public static string GetEntry7() { return "Y"; }
        public static string GetEntry8() { return "y"; }
        public static string GetEntry9() { return "Reports"; }
        public static string GetEntry10() { return ""; }
        /// <summary>
        /// Font name for BaseFont.CreateFont, paired with the encoding in entry 12. Entry 15 holds
        /// the same text as a separate entry.
        /// </summary>
        public static string GetEntry11() { return "Helvetica"; }
        public static string GetEntry12() { return "Cp1252"; }
        /// <summary>
        /// Joins the print date and time in the PDF heading.
        /// </summary>
        public static string GetEntry13() { return " "; }
        /// <summary>
        /// FontFactory font for the 18-point title. Entry 15 gives the 14-point subtitle font.
        /// </summary>
        public static string GetEntry14() { return "Helvetica-Bold"; }
        public static string GetEntry15() { return "Helvetica"; }
        public static string GetEntry16() { return "Report"; }
        public static string GetEntry17() { return "App.Configuration.ReportIcons"; }
        public static string GetEntry18() { return "Icon1"; }
        public static string GetEntry19() { return "Icon2"; }
        public static string GetEntry20() { return "Icon3"; }
        public static string GetEntry21() { return "Icon4"; }
        public static string GetEntry22() { return "Icon5"; }
        public static string GetEntry23() { return "Icon6"; }
        public static string GetEntry24() { return "Icon7"; }
        public static string GetEntry25() { return "Icon8"; }
        public static string GetEntry26() { return "Icon9"; }
        public static string GetEntry33() { return "LedScreen"; }
        public static string GetEntry50() { return "Modbus"; }
        /// <summary>
        /// Default table separator, restored by Reset. Any cell that contains it gets its quotes
        /// doubled by Quote.
        /// </summary>
        public static string GetEntry51() { return ","; }
        public static string GetEntry52() { return "Ticker box export not written: "; }
        public static string GetEntry53() { return "{0} headings, "; }
        public static string GetEntry54() { return "{0} log entries"; }
        public static string GetEntry55() { return ""; }
        public static string GetEntry56() { return "Ticker box export failed: {0}"; }
        public static string GetEntry57() { return "Ticker box report failed: {0}"; }
        /// <summary>
        /// Quote uses this both to wrap a cell and to double each quote inside it.
        /// </summary>
        public static string GetEntry58() { return "\""; }
        /// <summary>
        /// Entries 59 and 60, carriage return and line feed, also trigger quote-doubling in Quote.
        /// </summary>
        public static string GetEntry59() { return "\r"; }
        public static string GetEntry60() { return "\n"; }
        /// <summary>
        /// Must match what UpdateNumberFormat builds for 2 decimals: 69 + 70 + 65 + 65 + 71 gives
        /// "{0:0.00}".
        /// </summary>
        public static string GetEntry61() { return "{0:0.00}"; }
        public static string GetEntry62() { return ""; }
        public static string GetEntry63() { return ""; }
        /// <summary>
        /// Hours, then minutes that AddDuration has already padded to two digits, so 26 and "06"
        /// give "26:06".
        /// </summary>
        public static string GetEntry64() { return "{0}:{1}"; }
        /// <summary>
        /// Used twice: as FormatFlag's false text and as each decimal digit in UpdateNumberFormat.
        /// Editing it changes both.
        /// </summary>
        public static string GetEntry65() { return "0"; }
        public static string GetEntry66() { return "1"; }
        /// <summary>
        /// FormatDate applies this after rounding. Entry 335 holds the same text as a separate
        /// entry.
        /// </summary>
        public static string GetEntry67() { return "yyyy-MM-dd HH:mm"; }
        /// <summary>
        /// {0} receives RowCount() and {1} the header count.
        /// </summary>
        public static string GetEntry68() { return "Report columns do not match: {0} columns, {1} headers"; }
        /// <summary>
        /// Opening piece of the built number format. Entry 70 is the decimal point, added once, and
        /// 71 closes the brace.
        /// </summary>
        public static string GetEntry69() { return "{0:0"; }
        public static string GetEntry70() { return "."; }
        public static string GetEntry71() { return "}"; }
        public static string GetEntry72() { return "A row has more cells than the report has headers"; }
        public static string GetEntry73() { return "Local database cleanup"; }
        public static string GetEntry74() { return "Report failed"; }
        public static string GetEntry75() { return "CSV report ready"; }
        public static string GetEntry76() { return "Loop state"; }
        public static string GetEntry77() { return "Fire door"; }
        public static string GetEntry78() { return "I/O module error"; }
        public static string GetEntry79() { return "Licence plate read"; }
        /// <summary>
        /// Six slots, {0} to {5}. Fewer arguments make string.Format throw.
        /// </summary>
        public static string GetEntry80() { return "Plate {0} at ACU {1} reader {2} camera '{3}' ({4}) at {5}"; }
        public static string GetEntry81() { return "exit"; }
        public static string GetEntry82() { return "entrance"; }
        public static string GetEntry83() { return "Access-control server connected"; }
        public static string GetEntry84() { return "PDF report ready"; }
        public static string GetEntry85() { return "Ticker box report request"; }
        public static string GetEntry86() { return "Report request"; }
        public static string GetEntry87() { return "Parking counters reset"; }
        public static string GetEntry88() { return "Setup after reconnect"; }
        public static string GetEntry89() { return "Ticker box entries"; }
        /// <summary>
        /// Entries 90, 91 and 173 hold the same text as separate entries, so editing one leaves the
        /// others unchanged.
        /// </summary>
        public static string GetEntry90() { return "Parking_R2"; }
        public static string GetEntry91() { return "Parking_R2"; }
        /// <summary>
        /// Same text as entry 180, but each is edited on its own.
        /// </summary>
        public static string GetEntry92() { return "ServiceSecret"; }
        public static string GetEntry93() { return "ServerAddress"; }
        public static string GetEntry94() { return "Parking"; }
        public static string GetEntry95() { return "UseSsl"; }
        public static string GetEntry96() { return "ParkingAreaCount"; }
        public static string GetEntry97() { return "AreaName"; }
        public static string GetEntry98() { return ""; }
        public static string GetEntry99() { return "AccessMode"; }
        public static string GetEntry100() { return "ServicePassword"; }
        public static string GetEntry101() { return "ServiceUserName"; }
        public static string GetEntry102() { return "LogFolder"; }
        public static string GetEntry103() { return "Images"; }
        public static string GetEntry104() { return "ServerPort"; }
        public static string GetEntry105() { return "webapp"; }
        public static string GetEntry106() { return "ExitHoldoffSeconds"; }
        public static string GetEntry107() { return "EntranceHoldoffSeconds"; }
        public static string GetEntry108() { return "RetentionHours"; }
        public static string GetEntry109() { return "RelayOpenSeconds"; }
        public static string GetEntry110() { return "CardHoldoffSeconds"; }
        public static string GetEntry111() { return "PollIntervalSeconds"; }
        public static string GetEntry112() { return "ACR"; }
        public static string GetEntry113() { return "OpenTime"; }
        public static string GetEntry114() { return "00:00"; }
        public static string GetEntry115() { return "LocalParking.sdf"; }
        public static string GetEntry116() { return "ProcessableImageCount"; }
        public static string GetEntry117() { return "ConnectTimeoutSeconds"; }
        public static string GetEntry118() { return "Net2EntryEnabled"; }
        public static string GetEntry119() { return "MultipleExitsProhibited"; }
        public static string GetEntry120() { return "AutoAddGuests"; }
        public static string GetEntry121() { return "SuppressWarnings"; }
        public static string GetEntry122() { return "OpenSimulationMinutes"; }
        public static string GetEntry123() { return "HoldoffSeconds"; }
        public static string GetEntry124() { return "UserHoldoffSeconds"; }
        public static string GetEntry125() { return "AntiPassbackEntrance"; }
        public static string GetEntry126() { return "AntiPassbackExit"; }
        public static string GetEntry127() { return "FloorPlanSupport"; }
        public static string GetEntry128() { return "GuestField"; }
        public static string GetEntry129() { return "GUEST"; }
        public static string GetEntry130() { return "GuestMarker"; }
        public static string GetEntry131() { return "Field11_50"; }
        public static string GetEntry132() { return "UNREG_{0}"; }
        public static string GetEntry133() { return "UnregulatedAccess"; }
        public static string GetEntry134() { return "ReadDataEnabled"; }
        public static string GetEntry135() { return "NetworkEnabled"; }
        public static string GetEntry136() { return "BaseFolder"; }
        public static string GetEntry137() { return "FloorPlans"; }
        public static string GetEntry138() { return "CameraPollSeconds"; }
        public static string GetEntry139() { return "ProcessThreads"; }
        public static string GetEntry140() { return "ImageRetentionLimit"; }
        public static string GetEntry141() { return "LoadTimeoutMs"; }
        public static string GetEntry142() { return "ParkingFloorCount"; }
        public static string GetEntry143() { return "FireDoorHandlingDisabled"; }
        public static string GetEntry144() { return "ExitCount"; }
        public static string GetEntry145() { return "AutoCloseEnabled"; }
        public static string GetEntry146() { return "C"; }
        public static string GetEntry147() { return "EntranceCount"; }
        /// <summary>
        /// Entries 148, 149 and 154 take two index slots each, and 152 takes one.
        /// </summary>
        public static string GetEntry148() { return "ENT_{0}_{1}"; }
        public static string GetEntry149() { return "EXT_{0}_{1}"; }
        public static string GetEntry150() { return "Parking {0}"; }
        public static string GetEntry151() { return "PN"; }
        public static string GetEntry152() { return "PN_{0}"; }
        public static string GetEntry153() { return "CAM"; }
        public static string GetEntry154() { return "DAL_{0}_{1}"; }
        public static string GetEntry155() { return "R"; }
        public static string GetEntry156() { return "L"; }
        public static string GetEntry157() { return "MON"; }
        public static string GetEntry158() { return "MMON"; }
        public static string GetEntry159() { return "ICPL"; }
        public static string GetEntry160() { return "ICPD"; }
        public static string GetEntry161() { return "CAMMAP"; }
        public static string GetEntry162() { return "ZIO"; }
        public static string GetEntry163() { return "ZFULL"; }
        public static string GetEntry164() { return "ZLOOP"; }
        public static string GetEntry165() { return "ICPLOOP"; }
        /// <summary>
        /// Entries 166 to 171 share one {0} slot, so all six keys for one index use the same
        /// number.
        /// </summary>
        public static string GetEntry166() { return "LED_{0}_Enabled"; }
        public static string GetEntry167() { return "LED_{0}_URL"; }
        public static string GetEntry168() { return "LED_{0}_AllowSelfSignedCert"; }
        public static string GetEntry169() { return "LED_{0}_UserName"; }
        public static string GetEntry170() { return "LED_{0}_Password"; }
        public static string GetEntry171() { return "LED_{0}_AliveInterval"; }
        public static string GetEntry172() { return "LED"; }
        public static string GetEntry173() { return "Parking_R2"; }
        public static string GetEntry174() { return "UseSecureChannel"; }
        public static string GetEntry175() { return "DefaultPortSetting"; }
        public static string GetEntry176() { return "ServiceUrl"; }
        public static string GetEntry177() { return "127.0.0.1"; }
        public static string GetEntry178() { return "ServiceUser"; }
        public static string GetEntry179() { return ""; }
        public static string GetEntry180() { return "ServiceSecret"; }
        public static string GetEntry181() { return ""; }
        public static string GetEntry182() { return "ServiceToken"; }
        public static string GetEntry183() { return ""; }
        public static string GetEntry184() { return "CertificateName"; }
        public static string GetEntry185() { return "C_0_0_0"; }
        public static string GetEntry186() { return "false"; }
        public static string GetEntry187() { return "Duration report failed: {0}"; }
        public static string GetEntry188() { return "Duration report file not written: {0}"; }
        public static string GetEntry189() { return ";"; }
        public static string GetEntry190() { return "("; }
        public static string GetEntry191() { return ")"; }
        public static string GetEntry192() { return "Visitor {0}"; }
        public static string GetEntry193() { return "Unknown location"; }
        public static string GetEntry194() { return "Presence report failed: {0}"; }
        public static string GetEntry195() { return "The parking log report takes exactly one user, not {0}"; }
        public static string GetEntry196() { return "Parking log report failed: {0}"; }
        public static string GetEntry197() { return "Parking log report file not written: {0}"; }
        public static string GetEntry198() { return ""; }
        public static string GetEntry199() { return "Log event {0}"; }
        public static string GetEntry200() { return ""; }
        public static string GetEntry201() { return "Ticker box PDF report failed: {0}"; }
        public static string GetEntry202() { return ""; }
        public static string GetEntry203() { return "Card access event"; }
        public static string GetEntry204() { return "Plate access at ACU {0}: plate {1}, user {2}, plate {3}"; }
        public static string GetEntry205() { return "Card access at ACU {0} reader {1}: card {2}, user {3}, peripheral {4}"; }
        public static string GetEntry206() { return "Net2Entry event"; }
        public static string GetEntry207() { return "Net2Entry event: {0}, {1} at {2}, {3}"; }
        public static string GetEntry208() { return "Remote I/O access"; }
        public static string GetEntry209() { return "Remote I/O access: ACU {0} entrance {1} reader {2}"; }
        public static string GetEntry210() { return "Web access request"; }
        public static string GetEntry211() { return "Web access request: {0} {1} {2} {3} {4} {5} {6} {7}"; }
        /// <summary>
        /// {0} is inserted as a column name and {1} as a quoted value. {2} is formatted with the
        /// pattern inside its braces.
        /// </summary>
        public static string GetEntry212() { return "SELECT UserID FROM Users WHERE {0} = '{1}' AND ExpiryDate < '{2:yyyy-MM-dd HH:mm:ss}'"; }
        public static string GetEntry213() { return "Finding users failed: "; }
        public static string GetEntry214() { return "SELECT ReaderName FROM Readers WHERE SerialNumber = {0} AND SubAddress = {1}"; }
        public static string GetEntry215() { return "No reader at ACU {0}, sub-address {1}"; }
        public static string GetEntry216() { return "SELECT SerialNumber, PeripheralID, SubAddress FROM Readers ORDER BY SerialNumber, SubAddress"; }
        public static string GetEntry217() { return "Reading the readers failed: {0}"; }
        /// <summary>
        /// Ordered by Surname, then FirstName, as in 247, which adds UserGUID.
        /// </summary>
        public static string GetEntry218() { return "SELECT UserID, FirstName, MiddleName, Surname FROM Users WHERE DepartmentID = {0} ORDER BY Surname, FirstName"; }
        public static string GetEntry219() { return "Reading the department's users failed: {0}"; }
        /// <summary>
        /// Ends with a space, so text appended after it stays a separate token.
        /// </summary>
        public static string GetEntry220() { return "SELECT UserGUID FROM Users "; }
        public static string GetEntry221() { return "WHERE UserID = {0}"; }
        public static string GetEntry222() { return "Reading the user's GUID failed: "; }
        public static string GetEntry223() { return "SELECT UserID, UserGUID FROM Users ORDER BY UserID"; }
        public static string GetEntry224() { return "Reading the users' GUIDs failed: "; }
        public static string GetEntry225() { return "SELECT UserID FROM Users WHERE UserGUID = '{0}'"; }
        public static string GetEntry226() { return "Finding the user failed: "; }
        public static string GetEntry227() { return "SELECT FieldNumber, FieldName FROM UserFields ORDER BY FieldNumber"; }
        /// <summary>
        /// Reads the time windows of the user's access level for one reader, given by serial number
        /// and sub-address.
        /// </summary>
        public static string GetEntry228() { return "SELECT d.StartTime, d.EndTime FROM Users u JOIN AccessLevelDetail d ON d.AccessLevelID = u.AccessLevelID WHERE u.UserID = {0} AND d.SerialNumber = {1} AND d.SubAddress = {2}"; }
        public static string GetEntry229() { return "Reading the access rights of user {0} failed: {1}"; }
        public static string GetEntry230() { return "User {0} has no access at ACU {1}, sub-address {2}"; }
        /// <summary>
        /// Matches only TokenType 7, as 245, 246, 321, 326 and 328 do. The LEFT JOIN keeps users
        /// with no department, whose name is then null.
        /// </summary>
        public static string GetEntry231() { return "SELECT u.FirstName, u.MiddleName, u.Surname, d.DepartmentName, u.DepartmentID, u.UserID, u.ExpiryDate FROM Users u JOIN Cards c ON c.UserID = u.UserID AND c.TokenType = 7 LEFT JOIN Departments d ON d.DepartmentID = u.DepartmentID WHERE c.CardNumber = '{0}'"; }
        public static string GetEntry232() { return "Finding the user of '{0}' failed: {1}"; }
        public static string GetEntry233() { return "SELECT SerialNumber FROM ACUs WHERE AlarmInput <> 0"; }
        public static string GetEntry234() { return "Reading the alarm ACUs failed"; }
        public static string GetEntry235() { return "Triggering the access output of ACU "; }
        public static string GetEntry236() { return " failed: "; }
        public static string GetEntry237() { return "Clearing the access output of ACU "; }
        public static string GetEntry238() { return "SELECT EventDetails FROM EventLog WHERE EventID = {0}"; }
        public static string GetEntry239() { return "Waiting for ACU {0}"; }
        public static string GetEntry240() { return "ACU not online yet (attempt {0})"; }
        public static string GetEntry241() { return "ACU {0} is not online: {1}"; }
        /// <summary>
        /// Same SQL as entry 291, kept as a separate entry.
        /// </summary>
        public static string GetEntry242() { return "SELECT DepartmentID, DepartmentName FROM Departments ORDER BY DepartmentID"; }
        public static string GetEntry243() { return "Reading the departments failed: {0}"; }
        public static string GetEntry244() { return ""; }
        /// <summary>
        /// {0} appears twice, as a selected column and in the WHERE clause. {1} is a quoted value.
        /// </summary>
        public static string GetEntry245() { return "SELECT u.UserID, u.UserGUID, u.FirstName, u.MiddleName, u.Surname, u.{0}, c.CardNumber FROM Users u LEFT JOIN Cards c ON c.UserID = u.UserID AND c.TokenType = 7 WHERE u.{0} = '{1}'"; }
        public static string GetEntry246() { return "SELECT u.UserID, u.UserGUID, u.FirstName, u.MiddleName, u.Surname, u.{0}, c.CardNumber FROM Users u LEFT JOIN Cards c ON c.UserID = u.UserID AND c.TokenType = 7 WHERE u.UserID = {1}"; }
        public static string GetEntry247() { return "SELECT UserID, UserGUID, FirstName, MiddleName, Surname FROM Users WHERE DepartmentID = {0} ORDER BY Surname, FirstName"; }
        public static string GetEntry248() { return "Reading the department's users failed: {0}"; }
        public static string GetEntry249() { return "SELECT SerialNumber, SubAddress FROM Readers WHERE PeripheralID = {0}"; }
        public static string GetEntry250() { return "No reader for {0}: {1}"; }
        public static string GetEntry251() { return "SELECT EventID, SerialNumber, SubAddress, EventTime FROM EventLog WHERE UserID = {0}"; }
        public static string GetEntry252() { return ""; }
        /// <summary>
        /// Entries 253, 254, 257 and 260 start with a space, so each can be appended to a query
        /// without joining words.
        /// </summary>
        public static string GetEntry253() { return " AND EventType = {0}"; }
        /// <summary>
        /// Newest first. Rows with equal EventTime are ordered by EventID, also descending.
        /// </summary>
        public static string GetEntry254() { return " ORDER BY EventTime DESC, EventID DESC"; }
        public static string GetEntry255() { return "Reading the event log failed"; }
        /// <summary>
        /// Ends right after '=', so the user ID is appended directly as a number.
        /// </summary>
        public static string GetEntry256() { return "SELECT UserID FROM Users WHERE UserID = "; }
        public static string GetEntry257() { return " AND Active = 1"; }
        public static string GetEntry258() { return "Logging event {0} failed: {1}"; }
        public static string GetEntry259() { return "Logging event {0} failed: {1}"; }
        public static string GetEntry260() { return " AND UserID <> {0}"; }
        /// <summary>
        /// CAST compares PINs as numbers, so a stored '0123' matches 123. {1} takes a clause that
        /// follows the number directly.
        /// </summary>
        public static string GetEntry261() { return "SELECT UserID FROM Users WHERE PIN <> '' AND CAST(PIN AS INTEGER) = {0}{1}"; }
        public static string GetEntry262() { return "Checking the PIN failed: "; }
        public static string GetEntry263() { return "Updating the user failed: {0}"; }
        public static string GetEntry264() { return "Saving the user failed: {0}"; }
        public static string GetEntry265() { return "SELECT AccessLevelID, AccessLevelName FROM AccessLevels ORDER BY AccessLevelID"; }
        public static string GetEntry266() { return "Reading the access levels failed"; }
        public static string GetEntry267() { return "AccessLevelID"; }
        public static string GetEntry268() { return "AccessLevelName"; }
        public static string GetEntry269() { return "Reading the user's tokens failed: {0}"; }
        public static string GetEntry270() { return "CardNumber"; }
        public static string GetEntry271() { return "CardLost"; }
        public static string GetEntry272() { return "TokenType"; }
        public static string GetEntry273() { return "Department '{0}' ({1}) no longer exists"; }
        public static string GetEntry274() { return "Department '{0}' ({1}) is now named '{2}'"; }
        public static string GetEntry275() { return "SELECT ReaderName FROM Readers WHERE PeripheralID = {0}"; }
        public static string GetEntry276() { return "Reading the reader's name failed: {0}"; }
        public static string GetEntry277() { return ""; }
        /// <summary>
        /// Selects eleven columns, and 280 pads its eight with three NULLs so UNION ALL lines up.
        /// The inner JOIN drops users with no card and gives one row per card otherwise. Ends with
        /// a space.
        /// </summary>
        public static string GetEntry278() { return "SELECT u.UserID, u.FirstName, u.MiddleName, u.Surname, a.AccessLevelName, u.ActivationDate, u.ExpiryDate, u.AccessLevelID, c.CardNumber, c.TokenType, c.CardLost FROM Users u LEFT JOIN AccessLevels a ON a.AccessLevelID = u.AccessLevelID JOIN Cards c ON c.UserID = u.UserID "; }
        public static string GetEntry279() { return "WHERE u.DepartmentID = {0} "; }
        public static string GetEntry280() { return "UNION ALL SELECT u.UserID, u.FirstName, u.MiddleName, u.Surname, a.AccessLevelName, u.ActivationDate, u.ExpiryDate, u.AccessLevelID, NULL, NULL, NULL FROM Users u LEFT JOIN AccessLevels a ON a.AccessLevelID = u.AccessLevelID "; }
        /// <summary>
        /// The NOT EXISTS adds each cardless user once. This ORDER BY sorts the whole union by the
        /// first SELECT's output column names.
        /// </summary>
        public static string GetEntry281() { return "AND NOT EXISTS (SELECT 1 FROM Cards WHERE Cards.UserID = u.UserID) ORDER BY Surname, FirstName, UserID"; }
        public static string GetEntry282() { return "Reading the user overview failed: {0}"; }
        /// <summary>
        /// Five columns. Entry 284 matches them with NULL for CardNumber.
        /// </summary>
        public static string GetEntry283() { return "SELECT u.UserID, u.FirstName, u.MiddleName, u.Surname, c.CardNumber FROM Users u JOIN Cards c ON c.UserID = u.UserID "; }
        public static string GetEntry284() { return "UNION ALL SELECT u.UserID, u.FirstName, u.MiddleName, u.Surname, NULL FROM Users u "; }
        public static string GetEntry285() { return "Reading the user list failed: {0}"; }
        public static string GetEntry286() { return "SELECT u.UserID, u.FirstName, u.MiddleName, u.Surname, u.ExpiryDate, u.ActivationDate, u.PIN, a.AccessLevelName, u.DepartmentID, d.DepartmentName, u.Telephone, u.Extension, u.Fax, u.Active, u.Field1_100, u.Field2_100, u.Field3_50, u.Field4_50, u.Field5_50, u.Field6_50, u.Field7_50, u.Field8_50, u.Field9_50, u.Field10_50, u.Field11_50, u.Field12_50, u.Field13_Memo, u.Field14_50, u.AntiPassbackUser, u.AlarmUser, u.AccessLevelID FROM Users u LEFT JOIN AccessLevels a ON a.AccessLevelID = u.AccessLevelID LEFT JOIN Departments d ON d.DepartmentID = u.DepartmentID WHERE u.UserID = {0}"; }
        public static string GetEntry287() { return "Reading the user failed: "; }
        /// <summary>
        /// Same as 286 plus u.Picture before AccessLevelID, which moves from zero-based index 30 to
        /// 31.
        /// </summary>
        public static string GetEntry288() { return "SELECT u.UserID, u.FirstName, u.MiddleName, u.Surname, u.ExpiryDate, u.ActivationDate, u.PIN, a.AccessLevelName, u.DepartmentID, d.DepartmentName, u.Telephone, u.Extension, u.Fax, u.Active, u.Field1_100, u.Field2_100, u.Field3_50, u.Field4_50, u.Field5_50, u.Field6_50, u.Field7_50, u.Field8_50, u.Field9_50, u.Field10_50, u.Field11_50, u.Field12_50, u.Field13_Memo, u.Field14_50, u.AntiPassbackUser, u.AlarmUser, u.Picture, u.AccessLevelID FROM Users u LEFT JOIN AccessLevels a ON a.AccessLevelID = u.AccessLevelID LEFT JOIN Departments d ON d.DepartmentID = u.DepartmentID WHERE u.UserID = {0}"; }
        public static string GetEntry289() { return "Reading the user with image failed: "; }
        /// <summary>
        /// Data URI prefix. What follows it must be base64-encoded JPEG bytes.
        /// </summary>
        public static string GetEntry290() { return "data:image/jpeg;base64,"; }
        public static string GetEntry291() { return "SELECT DepartmentID, DepartmentName FROM Departments ORDER BY DepartmentID"; }
        public static string GetEntry292() { return "Reading the department names failed"; }
        public static string GetEntry293() { return "DepartmentID"; }
        public static string GetEntry294() { return "DepartmentName"; }
        public static string GetEntry295() { return "PersistentAcuInfo"; }
        public static string GetEntry296() { return "No persistent ACU info stored under '{0}' yet"; }
        public static string GetEntry297() { return "Input"; }
        public static string GetEntry298() { return "Reading the inputs of I/O board '{0}' ({1}) failed"; }
        public static string GetEntry299() { return "Output"; }
        public static string GetEntry300() { return "Reading the outputs of I/O board '{0}' ({1}) failed"; }
        public static string GetEntry301() { return "SELECT DepartmentID FROM Users WHERE UserID = {0}"; }
        public static string GetEntry302() { return "No department for user {0}: {1}"; }
        public static string GetEntry303() { return "SELECT UserID, DepartmentID FROM Users"; }
        public static string GetEntry304() { return "Reading the users' departments failed: {0}"; }
        public static string GetEntry305() { return "SELECT SerialNumber FROM Readers WHERE PeripheralID = {0}"; }
        /// <summary>
        /// Opens an IN list that entry 307 closes. An empty list between them is not valid SQL.
        /// </summary>
        public static string GetEntry306() { return "SELECT DepartmentID, DepartmentName FROM Departments WHERE DepartmentID IN ("; }
        public static string GetEntry307() { return ")"; }
        public static string GetEntry308() { return "Reading the department names failed: {0}"; }
        public static string GetEntry309() { return "SELECT SerialNumber, ACUName FROM ACUs ORDER BY SerialNumber"; }
        public static string GetEntry310() { return "Reading the ACU names failed"; }
        public static string GetEntry311() { return "SerialNumber"; }
        public static string GetEntry312() { return "ACUName"; }
        public static string GetEntry313() { return "SELECT u.UserID, u.FirstName, u.MiddleName, u.Surname, d.DepartmentName FROM Users u LEFT JOIN Departments d ON d.DepartmentID = u.DepartmentID WHERE u.UserID = {0}"; }
        public static string GetEntry314() { return "Reading the user failed: {0}"; }
        public static string GetEntry315() { return "SELECT UserID, FirstName, Surname FROM Users WHERE DepartmentID = {0}"; }
        public static string GetEntry316() { return "Reading the department's users failed: {0}"; }
        /// <summary>
        /// Half-open range: events at the start time are included, events at the end time are not.
        /// </summary>
        public static string GetEntry317() { return "SELECT EventID, SerialNumber, SubAddress, EventTime, EventType, EventDescription, EventDetails, Details2, UserID FROM EventLog WHERE UserID = {0} AND EventTime >= '{1:yyyy-MM-dd HH:mm:ss}' AND EventTime < '{2:yyyy-MM-dd HH:mm:ss}' ORDER BY EventTime"; }
        public static string GetEntry318() { return " - "; }
        public static string GetEntry319() { return "SELECT UserID FROM Users WHERE {0} = '{1}' AND UserID = {2}"; }
        public static string GetEntry320() { return "Checking for a guest user failed: "; }
        public static string GetEntry321() { return "SELECT CardNumber FROM Cards WHERE UserID = {0} AND TokenType = 7"; }
        public static string GetEntry322() { return "Reading the user's licence plate failed: "; }
        public static string GetEntry323() { return "SELECT UserGUID FROM Users WHERE UserID = {0}"; }
        public static string GetEntry324() { return "Reading the GUID of user {0} failed: "; }
        public static string GetEntry325() { return "Removing licence plate {0} from user {1} failed: {2}"; }
        public static string GetEntry326() { return "SELECT COUNT(*) FROM Cards WHERE UserID = {0} AND TokenType = 7"; }
        public static string GetEntry327() { return "Counting user {0} failed: {1}"; }
        public static string GetEntry328() { return "SELECT CardNumber FROM Cards WHERE UserID = {0} AND TokenType = 7"; }
        public static string GetEntry329() { return "CardNumber"; }
        public static string GetEntry330() { return "Deleting licence plate '{0}' of user {1}"; }
        public static string GetEntry331() { return "..."; }
        public static string GetEntry332() { return "CardNumber"; }
        public static string GetEntry333() { return "yyyy-MM-dd"; }
        public static string GetEntry334() { return "Duration report failed: {0}"; }
        public static string GetEntry335() { return "yyyy-MM-dd HH:mm"; }
        public static string GetEntry336() { return ""; }
        public static string GetEntry337() { return ""; }
        public static string GetEntry338() { return " "; }
        public static string GetEntry339() { return ""; }
    }
}
