/*
 * Defines the message shapes this program exchanges: plain property bags whose lower-case names
 * become the field names, answer classes that carry a type string, a seq number and a payLoad, and
 * request classes whose DateTime getters convert stored values to local time. Classes deriving
 * from Answer_t pass a seq to its constructor and set the inherited type. ReportAnswer,
 * ParkingDetailsAnswer, TickerBoxMessage and WidgetState instead keep their own static counters,
 * so reading their seq changes shared state. Parking.Clone builds a configuration copy with new
 * lists and reset department counters. ShouldSerialize methods tell a serializer that follows that
 * naming convention to leave certain fields out.
 */
using LorvaVikWebSocketClientHandling;
using System;
using System.Collections.Generic;

namespace LorvaTro.DAO
{
    /// <summary>
    /// Compact user entry for UserListAnswerPayload; tokens is a single String here, unlike the
    /// Token_t list in UserOverviewInfo.
    /// </summary>
    public class ShortUserInfo
    {
        public Int32 id { get; set; }
        public String name { get; set; }
        public String tokens { get; set; }
    }

    public class UserListAnswerPayload
    {
        /// <summary>
        /// The constructor creates an empty users list, so callers can Add entries straight away;
        /// it is null only if someone assigns null through the setter.
        /// </summary>
        public UserListAnswerPayload(Int32 departmentId)
        {
            this.departmentId = departmentId;
            users = new List<ShortUserInfo>();
        }

        public Int32 departmentId { get; set; }
        public List<ShortUserInfo> users { get; set; }
    }

    public class UserOverviewInfo
    {
        public Int32 id { get; set; }
        public String firstName { get; set; }
        public String middleName { get; set; }
        public String surName { get; set; }
        public String accessLevelName { get; set; }
        public Int32 accessLevelId { get; set; }
        /// <summary>
        /// Nullable, so an absent PIN can be told apart from a PIN of zero.
        /// </summary>
        public Nullable<Int32> pin { get; set; }
        public List<Token_t> tokens { get; set; }
        /// <summary>
        /// Both dates are kept as strings and never parsed here, so their format is whatever the
        /// code filling them writes.
        /// </summary>
        public String activateDate { get; set; }
        public String expiryDate { get; set; }
    }

    public class UserOverviewAnswerPayload
    {
        /// <summary>
        /// Creates an empty users list, just as UserListAnswerPayload does.
        /// </summary>
        public UserOverviewAnswerPayload(Int32 departmentId)
        {
            this.departmentId = departmentId;
            users = new List<UserOverviewInfo>();
        }

        public Int32 departmentId { get; set; }
        public List<UserOverviewInfo> users { get; set; }
    }

    /// <summary>
    /// Per-department permission flags; the constructor sets all three to false, so a new Rights_t
    /// grants nothing until a flag is set.
    /// </summary>
    public class Rights_t
    {
        public Boolean adjustCounter { get; set; }
        public Boolean allowPassing { get; set; }
        public Boolean administerUsers { get; set; }

        public Rights_t()
        {
            adjustCounter = false;
            allowPassing = false;
            administerUsers = false;
        }
    }

    public class AccessLevels_t
    {
        public Int32 id { get; set; }
        public String name { get; set; }

        /// <summary>
        /// Declaring the two-argument constructor removes the implicit default one, so this empty
        /// constructor is what still allows creation with no arguments, as object initializers and
        /// deserializers need.
        /// </summary>
        public AccessLevels_t() { }

        public AccessLevels_t(Int32 id, String name)
        {
            this.id = id;
            this.name = name;
        }
    }

    /// <summary>
    /// max and current form a counter pair; Parking.Clone keeps max but resets current to 0.
    /// </summary>
    public class DepartmentInfo
    {
        public Int32 id { get; set; }
        public String name { get; set; }
        public Rights_t rights { get; set; }
        public List<AccessLevels_t> accessLevels { get; set; }
        public Int32 max { get; set; }
        public Int32 current { get; set; }
    }

    public class Parking
    {
        public Int32 id { get; set; }
        public String name { get; set; }
        public List<SerialName> entries { get; set; }
        public List<SerialName> exits { get; set; }
        public List<DepartmentInfo> departments { get; set; }

        /// <summary>
        /// Builds an independent copy in which every list and element is new, so edits to the
        /// copy's entries, exits, departments or access levels never reach the source. Department
        /// rights are not copied: each copy gets a new Rights_t with all flags false, and current
        /// is set to 0 while max is kept. For example, a department with max 50, current 12 and all
        /// rights true becomes max 50, current 0 and all rights false. A null source, or a null
        /// list in it, throws NullReferenceException.
        /// </summary>
        public static Parking Clone(Parking source)
        {
            Parking parking = new Parking()
            {
                id = source.id,
                name = source.name,
                entries = new List<SerialName>(),
                exits = new List<SerialName>(),
                departments = new List<DepartmentInfo>()
            };

            // Each SerialName is rebuilt from its address and name instead of being shared by
            // reference.
            foreach (SerialName entry in source.entries)
                parking.entries.Add(new SerialName(entry.address, entry.name));

            foreach (SerialName exit in source.exits)
                parking.exits.Add(new SerialName(exit.address, exit.name));

            foreach (DepartmentInfo departmentInfo in source.departments)
            {
                // current is set to 0 here rather than copied from departmentInfo.current.
                DepartmentInfo departmentInfo_t = new DepartmentInfo()
                {
                    id = departmentInfo.id,
                    name = departmentInfo.name,
                    rights = new Rights_t(),
                    max = departmentInfo.max,
                    accessLevels = new List<AccessLevels_t>(),
                    current = 0
                };

                // Each access level is rebuilt through the two-argument constructor, so the copy
                // shares no AccessLevels_t instance with the source.
                foreach (AccessLevels_t accessLevels_t in departmentInfo.accessLevels)
                    departmentInfo_t.accessLevels.Add(new AccessLevels_t(accessLevels_t.id,
                                                                         accessLevels_t.name));

                parking.departments.Add(departmentInfo_t);
            }

            return parking;
        }
    }

    /// <summary>
    /// Base for the user_* answers: it forwards seq to Answer_t and stores the type string the
    /// caller passes, so each subclass only chooses that string.
    /// </summary>
    public class UserMessageAnswer : Answer_t
    {
        public UserMessageAnswer(Int32 seq, String type): base(seq) 
        {
            this.type = type;
        }
    }

    /// <summary>
    /// Names one department counter by the pair parkingId and departmentId, the same keys
    /// CounterValueInfo uses.
    /// </summary>
    public class AdjustCounterRequest
    {
        public Int32 parkingId { get; set; }
        public Int32 departmentId { get; set; }
        public Int32 current { get; set; }
    }
    /// <summary>
    /// address is a String here, while ControlDoorRequest carries an Int32 address, so one cannot
    /// be assigned to the other without conversion.
    /// </summary>
    public class AllowPassingRequest 
    {
        public String address { get; set; }
        public String direction { get; set; }
        public Int32 departmentId { get; set; }
        public String uuid { get; set; }
    }
    public class ControlDoorRequest
    {
        public Int32 address { get; set; }
        public Int32 function { get; set; }
    }

    /// <summary>
    /// Stores the assigned DateTime unchanged and converts it on each read. ToLocalTime treats a
    /// Utc or Unspecified Kind as UTC and returns a Local value unchanged, so 12:00 Unspecified
    /// reads back as 13:00 on a UTC+1 machine. Assigning that read value back does not shift it
    /// again, because it now has Local Kind.
    /// </summary>
    public class TimePeriod
    {
        private DateTime m_startDT;
        private DateTime m_endDT;

        public DateTime start 
        { 
            get { return m_startDT.ToLocalTime(); }
            set { m_startDT = value; }
        }
        public DateTime end 
        { 
            get { return m_endDT.ToLocalTime(); }
            set { m_endDT = value; }
        }
    }

    public class CreateReportRequest_t 
    {
        /// <summary>
        /// Holds the value as assigned; the time getter returns its local conversion, and ToString
        /// prints both.
        /// </summary>
        private DateTime m_time;

        public Int32 reportId { get; set; }
        public String language { get; set; }
        public String dateFormat { get; set; }
        public DateTime time 
        { 
            get { return m_time.ToLocalTime(); }
            set { m_time = value; }
        }
        public TimePeriod timePeriod {get;set;}
        /// <summary>
        /// These id lists may be null; ToString prints a placeholder for a null list, and an empty
        /// list joins to an empty string.
        /// </summary>
        public List<Int32> parking { get; set; }
        public List<Int32> department {get;set;}
        public List<Int32> user {get;set;}
        public String card { get; set; }
        public String plate { get; set; }

        /// <summary>
        /// Builds a one-line log text. Null id lists become placeholder text, while null strings
        /// such as language or plate format as empty. dt shows the raw stored m_time and time its
        /// local conversion. If any step throws, the method returns the fixed failure text instead
        /// of passing the exception on.
        /// </summary>
        public override String ToString()
        {
            try
            {
                String parkingIds = parking == null ? "NO parkingIDs" : String.Join(", ", parking);
                String departmentIds = department == null ? "NO departmentIDs" : String.Join(", ", department);
                String userIds = user == null ? "NO userIDs" : String.Join(", ", user);

                return String.Format("ReportRequest: dt: {0}, reportId: {1}, lang: '{2}', dtFmt: '{3}', time: '{4}', parkIds: '{5}', ",
                    m_time, reportId, language, dateFormat, time, parkingIds) +
                    "depIds: '" + departmentIds + "', userIds: '" + userIds
                    + "', cars: '" + card + ", plate: '" + plate + "'.";
            }
            catch
            {
                return "**Reading FAILED**";
            }
        }


    }

    public class ModifyVisitorRequest_t
    {
        public Int32 parkingId { get; set; }
        public Int32 departmentId { get; set; }
        public String uuid { get; set; }
        public String firstName { get; set; }
        public String middleName { get; set; }
        public String surName { get; set; }
        public String adminPlate { get; set; }
    }

    public class ErrorAnswerMessagePayload
    {
        public Int32 errorNo { get; set; }
        public String param { get; set; }

        /// <summary>
        /// param defaults to null, so an error number alone is enough to build the payload.
        /// </summary>
        public ErrorAnswerMessagePayload(Int32 errNo, String param = null)
        {
            this.errorNo = errNo;
            this.param = param;
        }
    }

    public class CounterValueInfo
    {
        public Int32 parkingId { get; set; }
        public Int32 departmentId { get; set; }
        public Int32 current { get; set; }

        public CounterValueInfo(Int32 pId, Int32 depId, Int32 cur)
        {
            parkingId = pId;
            departmentId = depId;
            current = cur;
        }
    }

    /// <summary>
    /// type can be set only by subclasses, and each subclass fixes it in its constructor; multi is
    /// public and starts as false.
    /// </summary>
    public class ReportSelectionType
    {
        public String type { get; protected set; }
        public Boolean multi { get; set; }
    }

    public class ReportPlateSelectionType : ReportSelectionType
    {
        public ReportPlateSelectionType()
        {
            type = "plate";
        }

        /// <summary>
        /// Returning false makes a serializer that honours the ShouldSerialize&lt;Property&gt;
        /// convention leave multi out for this type; the suffix must match the property name multi.
        /// </summary>
        public Boolean ShouldSerializemulti()
        {
            return false;
        }
    }
    public class ReportCardSelectionType : ReportSelectionType
    {
        public ReportCardSelectionType()
        {
            type = "card";
        }

        public Boolean ShouldSerializemulti()
        {
            return false;
        }
    }

    public class ReportTimePeriodSelectionType : ReportSelectionType
    {
        public ReportTimePeriodSelectionType()
        {
            type = "timePeriod";
        }

        /// <summary>
        /// Every single-value selection type suppresses multi this way; only the user, parking and
        /// department types below keep it in the output.
        /// </summary>
        public Boolean ShouldSerializemulti()
        {
            return false;
        }
    }

    public class ReportEndTimeSelectionType : ReportSelectionType
    {
        public ReportEndTimeSelectionType()
        {
            type = "endTime";
        }

        public Boolean ShouldSerializemulti()
        {
            return false;
        }
    }

    public class ReportStartTimeSelectionType : ReportSelectionType
    {
        public ReportStartTimeSelectionType()
        {
            type = "startTime";
        }

        public Boolean ShouldSerializemulti()
        {
            return false;
        }
    }

    public class ReportTimeSelectionType : ReportSelectionType
    {
        public ReportTimeSelectionType()
        {
            type = "time";
        }

        public Boolean ShouldSerializemulti()
        {
            return false;
        }

    }
    /// <summary>
    /// Keeps multi in the output and takes its value from the constructor, so the same type can
    /// describe either a single-user or a multiple-user choice.
    /// </summary>
    public class ReportUserMultiSelectionType : ReportSelectionType
    {
        public ReportUserMultiSelectionType(Boolean multipleUsers)
        {
            type = "user";
            multi = multipleUsers;
        }
    }

    public class ReportParkingMultiSelectionType : ReportSelectionType
    {
        public ReportParkingMultiSelectionType(Boolean multipleParkings)
        {
            type = "parking";
            multi = multipleParkings;
        }
    }

    public class ReportDepartmentMultiSelectionType : ReportSelectionType
    {
        public ReportDepartmentMultiSelectionType(Boolean multipleDepartments)
        {
            type = "department";
            multi = multipleDepartments;
        }
    }

    /// <summary>
    /// One display name per language code; any language not assigned stays null.
    /// </summary>
    public class MultiLangualReportName
    {
        public String en { get; set; }
        public String de { get; set; }
        public String fr { get; set; }
        public String nl { get; set; }
    }

    /// <summary>
    /// name and parameters have private setters and are created in the constructor, so callers fill
    /// them in place rather than replacing them, and neither is null.
    /// </summary>
    public class ReportDescription
    {
        public Int32 id { get; set; }
        public MultiLangualReportName name { get; private set; }
        public String type { get; set; }
        public List<ReportSelectionType> parameters { get; private set; }

        public ReportDescription()
        {
            parameters = new List<ReportSelectionType>();
            name = new MultiLangualReportName();
        }
    }

    /// <summary>
    /// reports is created empty in the constructor and cannot be replaced from outside, only
    /// filled.
    /// </summary>
    public class Reporting
    {
        public Boolean parkingDetails { get; set; }
        public List<ReportDescription> reports { get; private set; }

        public Reporting()
        {
            reports = new List<ReportDescription>();
        }
    }

    public class WidgetStatePayload
    {
        public String id { get; set; }
        public State state { get; set; }
    }

    public class WidgetState
    {
        /// <summary>
        /// seq is not stored: each read returns the static counter and then increments it, and all
        /// WidgetState instances share that counter. Starting from 0, the first read gives 0 and
        /// the next gives 1, and any other read, such as in a log line, also uses up a number.
        /// </summary>
        public Int32 seq { get { return mainSeq++; } }
        public String type { get; private set; }
        public WidgetStatePayload payLoad { get; set; }

        public WidgetState()
        {
            type = "widget_state";
        }

        /// <summary>
        /// Starts at 0, whereas the counters of ReportAnswer, ParkingDetailsAnswer and
        /// TickerBoxMessage start at 1.
        /// </summary>
        private static Int32 mainSeq = 0;
    }

    public class WidgetAttributes
    {
        public String id { get; set; }
        public Boolean isParkingAcu { get; set; }
        public String endContacts { get; set; }
        public String name { get; set; }
        public Boolean allowControl { get; set; }
        public Int32 scale { get; set; }
        public Int32 x { get; set; }
        public Int32 y { get; set; }
        public Boolean loopsReversed { get; set; }
        public Boolean flip { get; set; }
        /// <summary>
        /// Created with three false entries, matching the three loop indexes that Widget exposes;
        /// assigning through the setter can replace it with an array of another length.
        /// </summary>
        public Boolean[] loops { get; set; } = new Boolean[3];
        public Int32 rotate { get; set; }
        public String color { get; set; }
        public String pathColor { get; set; }
    }

    public class State
    {
        public Boolean opened { get; set; }
        public Boolean closed { get; set; }
        public Boolean energized { get; set; }
        public Int32 errors { get; set; }
        public Boolean heldOpen { get; set; }
        public Boolean[] loops { get; set; } = new Boolean[3];
        public State() { }

        /// <summary>
        /// Copies opened, closed, heldOpen and errors from source, which must not be null.
        /// </summary>
        public State(State source)
        {
            opened = source.opened;
            closed = source.closed;
            heldOpen = source.heldOpen;
            errors = source.errors;
        }

        /// <summary>
        /// Compares only opened, closed, energized and errors, so two states that differ only in
        /// heldOpen or loops count as equal; a null s throws NullReferenceException.
        /// </summary>
        public Boolean OpenCloseEnergizedAndErrorStateEquals(State s)
        {
            return
                   opened  == s.opened &&
                   closed == s.closed &&
                   energized == s.energized &&
                   errors == s.errors;
        }
    }

    /// <summary>
    /// The constructor creates state but not attributes. Serial, IsACUWidget, StateDerivedFromACU
    /// and StateIsSimulated read attributes without a null check and throw if it was never set,
    /// while the loop index properties check it.
    /// </summary>
    public class Widget
    {
        public String type { get; set; }
        public WidgetAttributes attributes { get; set; }
        public State state { get; set; }

        public Boolean HasZallerenIOBoardProblem { get; set; }
        public Boolean HasICPConModuleProblem { get; set; }

        public Widget()
        {
            state = new State();
        }

        /// <summary>
        /// True when attributes.id parses as an Int32 other than -1; an id of "-1" is handled like
        /// a non-numeric id.
        /// </summary>
        public Boolean IsACUWidget
        {
            get { return Serial != -1; }
        }

        /// <summary>
        /// Int32.TryParse uses the current culture and allows surrounding whitespace and a leading
        /// sign, so " 42" gives 42, while "A1", null or a number above Int32.MaxValue gives -1.
        /// </summary>
        public Int32 Serial
        {
            get 
            {
                Int32 id;
                if(Int32.TryParse(attributes.id, out id))
                    return id;
                
                return -1;
            }
        }

        /// <summary>
        /// A null endContacts means not derived; the comparison ignores case, so "fromacu" also
        /// matches.
        /// </summary>
        public Boolean StateDerivedFromACU
        {
            get
            {
                if (attributes.endContacts == null)
                    return false;

                return attributes.endContacts.Equals("FromACU", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// A null endContacts counts as simulated, so such a widget has StateIsSimulated true and
        /// StateDerivedFromACU false. Any string other than Simulated or FromACU makes both false.
        /// </summary>
        public Boolean StateIsSimulated
        {
            get
            {
                if (attributes.endContacts == null)
                    return true;

                return attributes.endContacts.Equals("Simulated", StringComparison.OrdinalIgnoreCase);

            }
        }

        /// <summary>
        /// Loop positions 0 and 2 swap when loopsReversed is set, while the safety loop stays at 1.
        /// With loopsReversed true, InsideLoopIndex is 2 and OutsideLoopIndex is 0; when it is
        /// false or attributes is null, they are 0 and 2.
        /// </summary>
        public int InsideLoopIndex 
        {
            get 
            { 
                return attributes != null && attributes.loopsReversed ? 2 : 0; 
            }   
        }

        public int SafetyLoopIndex 
        {
            get
            {
                return 1;
            }
        }

        public int OutsideLoopIndex
        {
            get
            {
                return attributes != null && attributes.loopsReversed ? 0 : 2;
            }
        }

    }

    public class FloorPlan
    {
        public String id { get; set; }
        public String name { get; set; }
        public String backgroundSvg { get; set; }
        public Int32 width { get; set; }
        public Int32 height { get; set; }
        public List<Widget> widgets { get; set; }
    }

    public class AnprDevice
    {
        public Int32 address { get; set; }
        public String name { get; set; }
        public Boolean isEntry { get; set; }
        public String camera { get; set; }
    }
    public class BackEndInitializePayLoad
    {
        public String appName { get; set; }
        public LorvaVikWebSocketClientHandling.DAOs.CompanyInfo companyInfo { get; set; }
        public Int32 pinLength { get; set; }
        public Boolean hasAlarm { get; set; }
        public Boolean hasAntiPassback { get; set; }
        public Boolean hasLockdown { get; set; }
        public List<Parking> parkings { get; set; }
        public List<String> userFields { get; set; }
        public TickerBox_t tickerBox { get; set; }
        public Reporting reporting { get; set; }
        public List<FloorPlan> floorPlans { get; set; }
        public List<AnprDevice> anprDevices { get; set; }

        /// <summary>
        /// A null tickerBox or reporting is left out of the output instead of being written as
        /// null; the list properties have no such method and are written even when null.
        /// </summary>
        public Boolean ShouldSerializetickerBox(){return tickerBox != null; }
        public Boolean ShouldSerializereporting() { return reporting != null; }
    }
    /// <summary>
    /// data is not stored: it is rebuilt on every read by putting the base64 text into a data URI
    /// whose media type comes from the short mimeType key.
    /// </summary>
    public class ReportPayload
    {
        private String m_base64ReportData;
        private String m_mimeType;
        public String name {get; private set;}
        public String data 
        { 
            get {return GetDataBasedOnMimeType();}
        }
        
        public ReportPayload(String reportName, String mimeType, String base64ReportData)
        {
            name = reportName;
            m_mimeType = mimeType;
            m_base64ReportData = base64ReportData;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "PDF" or a null key falls to the text/plain
        /// prefix. For example, mimeType "csv" with base64 text AAAA reads as
        /// data:text/csv;base64,AAAA.
        /// </summary>
        private String GetDataBasedOnMimeType()
        {
            switch (m_mimeType)
            {
                case "csv": return String.Format("data:text/csv;base64,{0}", m_base64ReportData);
                case "pdf": return String.Format("data:application/pdf;base64,{0}", m_base64ReportData);
                case "xls": return String.Format("data:application/excel;base64,{0}", m_base64ReportData);
                case "xlsx": return String.Format("data:application/vnd.openxmlformats-officedocument.spreadsheetml.sheet;base64,{0}", m_base64ReportData);
                case "zip": return String.Format("data:application/zip;base64,{0}", m_base64ReportData);
                default: return String.Format("data:text/plain;base64,{0}", m_base64ReportData);
            }
        }
    }
    public class ANPRListRequest
    {
        private DateTime m_startTime;
        private DateTime m_endTime;

        /// <summary>
        /// Both bounds follow the same store-as-given, convert-on-read pattern as TimePeriod.
        /// </summary>
        public DateTime startTime
        {
            get { return m_startTime.ToLocalTime(); }
            set { m_startTime = value; }
        }
        public DateTime endTime
        {
            get { return m_endTime.ToLocalTime(); }
            set { m_endTime = value; }
        }
        public String type { get; set; }
        public String plate { get; set; }
        public List<String> cameras { get; set; }
        public Boolean skipFirst { get; set; }
    }
    public class Detection
    {
        private DateTime m_time;
        public String camera { get; set; }
        public String plate { get; set; }
        public DateTime time 
        { 
            get { return m_time.ToLocalTime(); }
            set { m_time = value; }
        }

        public String type { get; set; }
    }
    public class ANPRListAnswerPayload
    {
        public Boolean truncated { get; set; }
        public List<Detection> detections { get; set; }
    }

    public class ANPRListAnswer : Answer_t
    {

        public ANPRListAnswerPayload payLoad { get; set; }
        public ANPRListAnswer(Int32 seq) : base(seq) 
        {
            type = "anpr_list";
        }

    }

    public class ANPRIMageAnswerPayload
    {
        public Int32 index { get; set; }
        public String image { get; set; }
    }
    public class ANPRImageAnswer : Answer_t
    {
        public ANPRIMageAnswerPayload payLoad { get; set; }
        public ANPRImageAnswer(Int32 seq) : base(seq) 
        {
            type = "anpr_image";
        }
    }
    public class ANPRImageRequest
    {
        
        private DateTime m_time;
        public String camera {get;set;}
        public String plate {get;set;}
        public DateTime time 
        { 
            get { return m_time.ToLocalTime(); }
            set { m_time = value; }
        }
        public String type {get;set;}
        public Int32 index { get; set; }
    }

    public class ANPRIMageFlexAnswerPayload
    {
        public String image { get; set; }
    }
    public class ANPRImageFlexAnswer : Answer_t
    {
        public ANPRIMageFlexAnswerPayload payLoad { get; set; }
        public ANPRImageFlexAnswer(Int32 seq) : base(seq) 
        {
            type = "anpr_image_flex";
        }
    }
    public class ANPRImageFlexRequest
    {
        public Int32 parkingId { get; set; }
        private DateTime m_time;
        public String plate { get; set; }
        public DateTime time 
        { 
            get { return m_time.ToLocalTime(); }
            set { m_time = value; }
        }
        public String type { get; set; }
    }
    /// <summary>
    /// If seq has been assigned, every read returns that value. Otherwise replySeq stays -1, and
    /// each read takes a new number from a counter that starts at 1 and is shared by all
    /// ReportAnswer instances. Assigning -1 switches back to counter numbering.
    /// </summary>
    public class ReportAnswer
    {
        private static Int32 mainSeq = 1;

        public String type {get; private set;}
        private Int32 replySeq;
        public Int32 seq
        {
            get 
            { 
                if(replySeq != -1)
                    return replySeq; 

                return mainSeq++;
            }
            set
            {
                replySeq = value;
            }
        }
        public ReportPayload payLoad { get; set; }

        public ReportAnswer() 
        {
            type = "report";
            replySeq = -1;
        }
    }

    /// <summary>
    /// Uses the same seq scheme as ReportAnswer but with its own counter, so the two classes can
    /// give out the same number.
    /// </summary>
    public class ParkingDetailsAnswer
    {
        private static Int32 mainSeq = 1;

        public String type { get; private set; }
        private Int32 replySeq;
        public Int32 seq
        {
            get
            {
                if (replySeq != -1)
                    return replySeq;

                return mainSeq++;
            }
            set
            {
                replySeq = value;
            }
        }
        public ParkingDurationPayload payLoad { get; set; }

        public ParkingDetailsAnswer() 
        {
            type = "parking_details";
            replySeq = -1;
        }
    }

    public class UsersPresenceAnswer : Answer_t
    {
        public ParkingDurationPayload payLoad { get; set; }

        public UsersPresenceAnswer(Int32 seq) : base(seq) 
        {
            type = "users_present";
        }
    }

    /// <summary>
    /// Each read of seq returns and then increments this class's counter, starting at 1; unlike
    /// ReportAnswer, there is no way to set a fixed seq.
    /// </summary>
    public class TickerBoxMessage
    {
        private static Int32 mainSeq = 1;

        public String type { get; private set; }
        public Int32 seq { get { return mainSeq++; } }

        public TickerBoxMessagePayload payLoad { get; set; }

        public TickerBoxMessage() 
        {
            type = "ticker_box";
        }
    }

    public class UserInfoAnswer : UserMessageAnswer
    {
        public UserInfoAnwerPayload payLoad { get; set; }

        public UserInfoAnswer(Int32 seq) : base(seq, "user_info") { }
    }
    public class UserListAnswer : UserMessageAnswer
    {
        public UserListAnswerPayload payLoad { get; set; }

        public UserListAnswer(Int32 seq) : base(seq, "user_list") { }
    }
    public class UserOverviewAnswer : UserMessageAnswer
    {
        public UserOverviewAnswerPayload payLoad { get; set; }

        public UserOverviewAnswer(Int32 seq) : base(seq, "user_overview") { }
    }

    public class CounterValueInfoListMessage : Answer_t
    {
        public List<CounterValueInfo> payLoad { get; set; }

        /// <summary>
        /// payLoad starts as an empty list, so counter entries can be added right after
        /// construction.
        /// </summary>
        public CounterValueInfoListMessage(Int32 seq) : base(seq) 
        {
            type = "counter_values";
            payLoad = new List<CounterValueInfo>();
        }
    }

    public class BackEndInitializeAnswer : Answer_t
    {
        public BackEndInitializePayLoad payLoad { get; set; }

        public BackEndInitializeAnswer(Int32 seq) : base(seq) 
        {
            type = "backend_initialize";
        }
    }

    public class ErrorAnswerMessage : Answer_t
    {
        public ErrorAnswerMessagePayload payLoad { get; set; }

        public ErrorAnswerMessage(Int32 seq) : base(seq)
        {
            type = "error";
        }
    }

    public class UsersDepartment_t
    {
        public Int32 userId { get; set; }
        public Int32 departmentId { get; set; }
        public String firstName { get; set; }
        public String middleName { get; set; }
        public String surName { get; set; }
    }

    public class UsersDepartmentAnswer : Answer_t
    {
        public List<UsersDepartment_t>payLoad { get; set; }

        /// <summary>
        /// payLoad is not created by the constructor and stays null until assigned.
        /// </summary>
        public UsersDepartmentAnswer(Int32 seq) : base(seq)
        {
            type = "users_departments";
        }
    }

    /// <summary>
    /// UserId is a public field, not a property, and it is set only through the constructor; the
    /// type has no parameterless constructor.
    /// </summary>
    public class UserAbsence_t
    {
        public Int32 UserId;
        public String uuid { get; set; }
        public String firstName { get; set; }
        public String middleName { get; set; }
        public String surName { get; set; }

        public UserAbsence_t(Int32 userId)
        {
            UserId = userId;
        }
    }

    /// <summary>
    /// Unlike the user list payloads, entries is not created here and stays null until assigned.
    /// </summary>
    public class UsersAbsencePayload
    {
        public UsersAbsencePayload(Int32 parkingIdx, Int32 departmentId)
        {
            this.parkingIdx = parkingIdx;
            this.departmentId = departmentId;
        }

        public Int32 parkingIdx { get; set; }
        public Int32 departmentId { get; set; }
        public List<UserAbsence_t> entries { get; set; }
    }

    public class UsersAbsenceAnswer : Answer_t
    {
        public UsersAbsencePayload payLoad { get; set; }

        public UsersAbsenceAnswer(Int32 seq) : base(seq)
        {
            type = "users_absent";
        }
    }
}
