using LorvaTro.DAO;

namespace LorvaTro.Logic
{
    /// <summary>
    /// Outcome of an access request. All ACCESS_ALLOWED values grant entry or exit, all
    /// ACCESS_DENIED values refuse it, and EXIT_DENIED_TOO_LATE refuses an exit. ACCESS_ALLOWED is
    /// 0 and the rest follow in declared order, so new values must be appended at the end to keep
    /// stored numbers stable.
    /// </summary>
    public enum AccessRequestResult
    {
        ACCESS_ALLOWED = 0,
        ACCESS_ALLOWED_ALREADY_PRESENT,
        /// <summary>
        /// Allowed even though the parking was full before this request.
        /// </summary>
        ACCESS_ALLOWED_WAS_FULL,
        /// <summary>
        /// Allowed, and this entry has filled the parking.
        /// </summary>
        ACCESS_ALLOWED_NOW_FULL,
        ACCESS_ALLOWED_UNKNOWN_USER,
        ACCESS_DENIED_PARKING_FULL,
        /// <summary>
        /// Denied because no vehicle is detected on the loop at the ACU; see I_LoopHandling.
        /// </summary>
        ACCESS_DENIED_LOOP_NOT_OCCUPIED,
        ACCESS_DENIED_TOO_MANY_EXITS,
        ACCESS_DENIED_WITHIN_BLOCK_TIME,
        ACCESS_DENIED_ERROR,
        ACCESS_DENIED_UNKNOWN_USER,
        ACCESS_DENIED_ALARM_STATUS,
        ACCESS_DENIED_ANTIPASSBACK,
        EXIT_DENIED_TOO_LATE
    }

    /// <summary>
    /// Entry points for web and ACU access requests, counter adjustments, manual presence changes
    /// and door control.
    /// </summary>
    public interface I_AccessHandling
    {
        /// <summary>
        /// Handles the access request (by user or ACU)
        /// </summary>
        /// <param name="departmentId">The department ID (remapped from the webUserID)</param>
        /// <param name="serial">The ACU Serial (0 for remote access)</param>
        /// <param name="webUserId">The user-Id</param>
        /// <param name="zallerenUserId">PaxtondID</param>
        void HandleWebAccessRequest(int departmentId, int serial, int webUserId, int zallerenUserId, bool isEntrance, int peripheralID, string uuid, string userUuid);
        /// <summary>
        /// Counter adjust
        /// </summary>
        /// <param name="parkingIdx">Index of the parking/datasource</param>
        /// <param name="departmentId">Department</param>
        /// <param name="webUserId">user</param>
        /// <param name="currentNumber">current counter limit number</param>
        void HandleAdjustCounterRequest(int parkingIdx, int departmentId, int webUserId, int currentNumber);

        /// <summary>
        /// Sets the presence of a user manual
        /// </summary>
        /// <param name="isPresent">IsPresent</param>
        /// <param name="parkingIdx">Parking Idx</param>
        /// <param name="departmentId">if 0 then it will check and update the users department relations for department</param>
        /// <param name="webUserId">The User ID</param>
        void HandleSetUserStateRequest(bool isPresent, int parkingIdx, int departmentId, int webUserId, string userUuid);

        /// <summary>
        /// Gets the backend initialize message that conveys the
        /// authentication for the websocket calls.
        /// </summary>
        /// <param name="userId">The userId</param>
        /// <param name="uuid">the UUID</param>
        /// <param name="seq">The replay sequence number</param>
        DAO.BackEndInitializeAnswer GetBackendInitializeMessage(int userId, string uuid, int seq);
        /// <summary>
        /// Sends a control function to the door at the given address.
        /// </summary>
        void HandleControlDoorRequest(int address, int function);
    }
}
