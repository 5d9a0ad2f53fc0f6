// Stand-in for the access-control system's client library: the status of a door controller.
namespace Net2Base.DAO
{
    public class DoorStatus
    {
        public bool IntruderAlarmIsSet { get; set; }
        public bool PSUIsOk { get; set; } = true;
        public bool TamperStatusGood { get; set; } = true;
        public bool AlarmIsTripped { get; set; }
        public bool IsACUAccessible { get; set; }
        public bool DoorIsClosed { get; set; }
        public bool DoorIsOpen { get { return IsStatusKnown && !DoorIsClosed; } }
        public bool IsStatusKnown { get; set; }
        public bool DoorRelayIsEnergized { get; set; }
        public bool HasZallerenIOBoardProblem { get; set; }
        public bool HasICPConModuleProblem { get; set; }
    }
}
