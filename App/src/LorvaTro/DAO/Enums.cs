/*
 * Defines numeric codes for error messages, module deployment roles, and how a user's entrance or
 * exit came about. Error codes are grouped by tens: 1 to 6 for access, 10 and 11 for adjustment,
 * 20 to 24 for user info, and 30 and 31 for duplicates.
 */
namespace LorvaTro.DAO
{
    public enum ErrorMessages
    {
        NO_ERROR = 0,
        NO_ACCESS_PARKING_FULL = 1,
        NO_ACCESS_NO_OPERATOR_RIGHTS = 2,
        NO_ACCES_LOOP_NOT_OCCUPIED = 3,
        NO_ACCESS_PROGRAM_ERROR = 4,
        NOBODY_PRESENT = 5,
        ALARM_STATUS = 6,
        NO_ADJUSTMENT_NO_OPERATOR_RIGHTS = 10,
        NO_ADJUSTMENT_PROGRAM_ERROR = 11,
        NO_USER_INFO = 20,
        NO_USER_UPDATE_NR = 21,
        NO_USER_UPDATE_PE = 22,
        NO_USER_INFO_NU = 23,
        NO_USER_INFO_PE = 24,
        ERR_DUPLICATE_PIN = 30,
        ERR_DUPLICATE_TOKEN = 31,
        GERNERAL_ERROR = 40,
        NO_PRO_LICENCE = 41,
        REPORT_DOES_NOT_EXIST = 50,
        REPORT_GENERATION_FAILED = 51,
        NO_IMAGE = 60,
        /// <summary>
        /// At 100, this sits apart from the tens-based groups above.
        /// </summary>
        FATAL_PROGRAM_ERROR_ENCOUNTERED = 100
    }

    public enum ModuleDeployment
    {
        AS_LOOP_STATUS_READER = 0,
        AS_LAMP_SETTER = 1,
        AS_OPEN_DOOR_REQUEST_READER = 2
    }

    public enum UserEntranceProvenance
    {
        USER_ENTRANCE = 0,
        NET2ENTRY_ENTRANCE = 1,
        REMOTE_IO_ENTRANCE = 2,
        WEB_VISITOR_ENTRANCE = 3,
        WEB_USER_ENTRANCE = 4,
        ADMIN_VISITOR_ENTRANCE = 5,
        ADMIN_USER_ENTRANCE = 6,
        ADJUST_VISITOR_ENTRANCE = 7
    }

    public enum UserExitProvenance
    {
        USER_EXIT = 0,
        NET2ENTRY_EXIT = 1,
        REMOTE_IO_EXIT = 2,
        WEB_EXIT = 3,
        ADMIN_EXIT = 4,
        ADJUST_EXIT = 5,
        CLEAR_ALL_EXIT = 6,
        /// <summary>
        /// At 999, this lies far outside the contiguous 0 to 6 values of the other members.
        /// </summary>
        NOT_SET_EXIT = 999
    }
}
