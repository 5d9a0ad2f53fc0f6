using log4net;
using LorvaTro.DAO;
using System;
using System.Collections.Generic;
using System.Timers;
using Net2Base.DAO;
using App.Configuration;
using Exporters;
using B;

namespace LorvaTro.Logic
{
    /// <summary>
    /// Handles all matters regarding "plateless" visitors i.e:
    /// 1) Detection of the licencePlate, removing of the licence plate at: FinalizeAccessEvents
    /// 2) Verification and conversion of the licence plate
    /// 3) Determining whether a plateless visitors is allowed at the given ACU
    ///
    /// 4) Removing of guests at a periodic interval
    /// 
    /// Corner-cases:
    /// - Visitor uses card instead of licence plate: result: no registration because det of the lp was the result of the card event
    /// - ALPR hangs and there are many undetected persons at any given time
    /// </summary>
    public class LicencePlateHandler
    {
        //===============================================================
        // Member variables
        //---------------------------------------------------------------
        /// <summary>The current array of licence plate information elements</summary>
        private List<LicencePlateInfo> m_lstLPInfo = new List<LicencePlateInfo>();

        ///<summary>The timer do signal a check for expired users</summary>
        private System.Timers.Timer m_timer;

        /// <summary>Object used to lock access to member variables</summary>
        private object m_lock = new object();

        /// <summary>The Net2 service interface</summary>
        private IDictionaryStore m_net2;

        /// <summary>Extended Net2 userfield to indicate whether user is a guest</summary>
        private string m_guestMarker;

        /// <summary>The net2 access level in which the guest may exit for free without LPD</summary>
        private int m_freeExitAccessLevelId;
        
        /// <summary>
        /// Defines the time that must pass from the moment we have detected a licence plate to
        /// the moment that the plateless event must have been received. If the elapsed time is greater
        /// it will be ignored.
        /// </summary>
        private int m_net2EntryTimeoutInSec;

        /// <summary>
        /// Defines the time that must pass from the moment we have seen a licence plate to
        /// the moment that the licence plate provided by the user must have been detected. If the elapsed time is greater
        /// it will be ignored.
        /// </summary>
        private int m_licencePlateTimeoutInSec;

        /// <summary>User field to store the licensePlate</summary>
        private string m_guestField;

        /// <summary>Current language, used to construct visitor name</summary>
        private string m_language;

        /// <summary>Log4net logger object</summary>
        private static readonly ILog m_logger = LogManager.GetLogger("GLPH");

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="settings">The plugin settings object</param>
        /// <param name="net2Handler">The Net2 handler object</param>
        public LicencePlateHandler(IWebSettings settings, IDictionaryStore net2Handler)
        {
            // Each field takes the setting assigned to it here, whatever the setting's name. Keep
            // the pairing in mind when changing either side.
            m_freeExitAccessLevelId = settings.OpenSimulationMinutes();
            m_guestField = settings.GuestMarker();
            m_guestMarker = settings.GuestField();
            m_net2EntryTimeoutInSec = settings.HoldoffSeconds();
            m_licencePlateTimeoutInSec = settings.UserHoldoffSeconds();
            m_net2 = net2Handler;
            // The value returned here is used only to choose the visitor surname prefix in
            // GetVisitorSurname.
            m_language = m_net2.GetProxyAddress();

            // Start with a fresh list of guests using unknown linence plates
            // When in regular parking mode get rid of guest users that are caused by unknown licencePlates
            RemoveExpiredGuests();

            // Start the timer (every 12 hours)
            m_timer = new System.Timers.Timer(Convert.ToDouble(12 * 1000 * 60 * 60));
            // Have the timer fire repeated events (true is the default)
            m_timer.AutoReset = true;
            // Tell the timer what to do when it elapses
            m_timer.Elapsed += HandleTimer;
            // Enable it after the periodic guest removal has been set up
            m_timer.Start();
        }

        /// <summary>
        /// Handles a The License plate event
        /// </summary>
        /// <param name="lp">The verified licence plate</param>
        /// <param name="acu">The acu the car passed at</param>
        /// <param name="subAddress">The ACU subAddress</param>
        public void HandleLicencePlate( string lp, int acu, int subAddress)
        {
            try
            {
                m_logger.InfoFormat("StoreLicencePlate() => Storing LP: '{0}' @ACU: {1} and subaddress: {2}",
                    lp, acu, subAddress);
                
                // Store info on the detected LP for future use
                StoreLicencePlate(lp, acu, subAddress);
            }
            catch (Exception ex)
            {
                m_logger.ErrorFormat("HandleLicencePlate() failed. Error: {0}", ex.Message);
            }
        }

        /// <summary>
        /// If present removes the buffered licences plate from the buffered collection 
        /// </summary>
        /// <param name="acu">Acu number on which the LP was detected</param>
        /// <param name="subAddress">ACU subAddress</param>
        public void RemoveBufferedLicencePlate(int acu, int subAddress)
        {
            lock (m_lock)
            {
                // Only the first entry matching both ACU and subaddress is removed.
                LicencePlateInfo lpInfo = m_lstLPInfo.Find(x =>
                   x.AcuController == acu && x.SubAddress == subAddress);

                if (lpInfo != null)
                {
                    m_lstLPInfo.Remove(lpInfo);
                }
            }
        }

        /// <summary>
        /// Handles the VMS finalized access event
        /// </summary>
        /// <param name="lpae">Thge LP finslize event</param>
        /// <returns>true if guest user was removed</returns>
        public bool HandleFinalizeAccessEvent(CameraRecordKey lpae, bool isEntrance)
        {
            // A guest is removed only on an exit that carries a licence plate. Entrances and other
            // exits leave the user untouched.
            if (lpae.HasLicencePlate() && !isEntrance)
            {
                return RemoveWhenGuestUser(lpae.UserId());
            }

            return false;
        }

        /// <summary>
        /// Handles the Net2 entry Event or either a web access
        /// The department Id is the department of the door
        /// Unknown guests are always registered for the department to which the door belongs
        /// </summary>
        /// <param name="acu">The acu name</param>
        /// <param name="departmentId">The acu's departmentId</param>
        /// <param name="subAddress"></param>
        /// <param name="isEntrance">True if entrance</param>
        /// <returns>User id, >0: existing user or newly registered, 0=failure/miss</returns>
        public Tuple<int, string, bool> HandleNet2EntryOrWebAccessEvent(int acu, int departmentId,
            int subAddress, bool isEntrance)
        {
            var userId = 0;
            string lp = null;
            var registerVisitorWhenEntryFails = false;

            try
            {
                // Exits never look at buffered plates. They return userId 0, a null plate and
                // false.
                if (isEntrance)
                {
                    // Detect the licence plate
                    lock (m_lock)
                    {
                        // This consumes the buffered plate, so a second entry event at the same
                        // ACU and subaddress gets no plate.
                        lp = PopLastSeenLicencePlateAtACU(acu, subAddress);
                        if (lp != null)
                        {
                            userId = GetUserWithLP(lp);
                            // 0 from GetUserWithLP covers both "not found" and a lookup exception,
                            // and either one creates a guest.
                            if (userId == 0)
                            {
                                // Create a new visitor using the given licence plate
                                userId = CreateGuestUserWithLP(lp, departmentId);
                                // true tells the caller a visitor was or should be registered. It
                                // is also true when no plate was found at all.
                                registerVisitorWhenEntryFails = true;
                            }
                            else
                            {
                                registerVisitorWhenEntryFails = false;
                            }
                        }
                        else
                        {
                            registerVisitorWhenEntryFails = true;
                            m_logger.DebugFormat(
                                "HandleNet2EntryOrWebAccessEvent() => Register plateless visitor for departmentId: {0} because there is no valid licence plate known at ACU: {1} ",
                                departmentId, acu);
                        }
                    }
                }
                else
                {
                    m_logger.DebugFormat( "HandleNet2EntryOrWebAccessEvent() => Exit of plateless visitor for department: {0} at ACU: {1}",
                        departmentId, acu);
                }
                return new Tuple<int, string, bool>(userId, lp, registerVisitorWhenEntryFails);
            }
            catch (Exception e)
            {
                m_logger.ErrorFormat("HandleNet2EntryOrWebAccessEvent()failed. Acu: {0}, departmentId: {1}, isEntrance: {2}\nError: '{3}'",
                    acu, departmentId, isEntrance ? "YES" : "NO", e.Message);
                // Whatever was set before the exception is returned. A guest may already have been
                // created while the flag still reflects the point of failure.
                return new Tuple<int, string, bool>(userId, lp, registerVisitorWhenEntryFails);
            }
        }

        /// <summary>
        /// Detects the presence of the licence plate more than once
        /// </summary>
        /// <param name="acu">Last seen at ACU</param>
        /// <returns>The Licence plate string or null</returns>
        private string PopLastSeenLicencePlateAtACU(int acu, int subAddress)
        {
            lock (m_lock)
            {
                var lpInfo = m_lstLPInfo.Find(x =>
                    x.AcuController == acu && x.SubAddress == subAddress);

                if (lpInfo != null)
                {
                    // Remove the seen licence plate because we need only one unique occurrence of it
                    // If the lp was already removed, the plateless use case is at hand
                    // The lp should be removed, because of the use case of two consequetl visitor's rides.
                    m_lstLPInfo.Remove(lpInfo);

                    // Validate the rest
                    var elapsedTime = DateTime.Now - lpInfo.Timestamp;
                    // The age test is strict. With a timeout of 10 s, a plate stored 10.0 s ago is
                    // rejected.
                    if ((elapsedTime.TotalSeconds < m_net2EntryTimeoutInSec) && (!string.IsNullOrWhiteSpace(lpInfo.LicencePlate)))
                    {
                        return lpInfo.LicencePlate;
                    }
                    else
                    {
                        m_logger.DebugFormat(
                            "PopLastSeenLicencePlateAtACU() => Total seconds: {0:0.0}, timeout: {1} (too late) for licence plate: '{2}' at ACU: {3}",
                            elapsedTime.TotalSeconds, m_net2EntryTimeoutInSec, lpInfo.LicencePlate, acu);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Handles the timer that removes the daily guest users
        /// </summary>
        /// <param name="source">Timer object that triggered</param>
        /// <param name="e">Data accompanying the event</param>
        private void HandleTimer(object source, ElapsedEventArgs e)
        {
            // Guests are purged before stale plates. The two steps share no data, so the order has
            // no effect on the result.
            RemoveExpiredGuests();
            RemoveExpiredLicencePlates();
        }

        /// <summary>
        /// Remove expired licence plates
        /// </summary>
        private void RemoveExpiredLicencePlates()
        {
            var lstLpInfoToRemove = new List<LicencePlateInfo>();

            lock (m_lock)
            {
                foreach (var lpInfo in m_lstLPInfo)
                {
                    var elapsedTime = DateTime.Now - lpInfo.Timestamp;
                    // An entry is dropped only when it is older than both timeouts. With 10 s and
                    // 30 s, an entry must be over 30 s old, checked every 12 hours. Until then the
                    // readers' own age checks keep old entries from being used.
                    if ((elapsedTime.TotalSeconds > m_net2EntryTimeoutInSec) &&
                        (elapsedTime.TotalSeconds > m_licencePlateTimeoutInSec))
                    {
                        lstLpInfoToRemove.Add(lpInfo);
                    }
                }
                // Now really remove the expired licence plates
                foreach (var lpInfo in lstLpInfoToRemove)
                {
                    m_logger.InfoFormat(
                        "**Removing obsolete licence plate info for lp: '{0}' last seen at acu: {1}",
                        lpInfo.LicencePlate, lpInfo.AcuController);

                    m_lstLPInfo.Remove(lpInfo);
                }
            }
        }

        /// <summary>
        /// Gets a user's licence plate from the user database
        /// </summary>
        /// <param name="userId">The userrs ID</param>
        /// <returns>Null if not found</returns>
        public string GetUsersLicencePlate(int userId)
        {
            var lp = m_net2.GetVehicleIndex(userId);
            return lp;
        }

        /// <summary>
        /// Removes the guest user being susceptible to removal
        /// </summary>
        /// <param name="userId">The user id to remove</param>
        /// <returns>True if removed</returns>
        public bool RemoveWhenGuestUser(int userId)
        {
            // Guest users are always removed!
            var guestUserId = m_net2.GetUserIdForCounter(m_guestMarker, m_guestField, userId);

            // ControllerProxy.eGroupCount marks "not a guest". Any other result is deleted.
            if (guestUserId != ControllerProxy.eGroupCount)
            {
                m_logger.InfoFormat("Removing guest userID: {0}", userId);
                // The id returned by the lookup is deleted, while the log shows the id passed in.
                m_net2.DeleteUser(guestUserId);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Converts the passed licencePlate into a visistorsname
        /// </summary>
        /// <param name="lp">The licencePate to convert into a visitorsName</param>
        /// <returns>The resulting visitorname string</returns>
        private string GetVisitorSurname(string lp)
        {
            string visitorSurname;

            // Get the guest user's name depending on the language
            switch (m_language)
            {
                // The match is exact and case-sensitive. Any other value, including null, gets the
                // "Visitor_" prefix.
                case "nl":
                    visitorSurname = "Bezoeker_" + lp;
                    break;
                case "de":
                    visitorSurname = "Besucher_" + lp;
                    break;
                case "fr":
                    visitorSurname = "Visiteur_" + lp;
                    break;
                default:
                    visitorSurname = "Visitor_" + lp;
                    break;
            }

            return visitorSurname;
        }

        /// <summary>
        /// Creates a new visitor using the passed licence plate and registers it at the given department
        /// </summary>
        /// <param name="lp">The licence plate to use</param>
        /// <param name="departmentId">The department in which to register the user</param>
        /// <returns>The new user's ID, 0 if the create failed</returns>
        private int CreateGuestUserWithLP(string lp, int departmentId)
        {
            Net2UserInfo userInfo = new Net2UserInfo();

            userInfo.Surname = GetVisitorSurname(lp);
            userInfo.DepartmentId = departmentId;
            userInfo.AccessLevelId = m_freeExitAccessLevelId;
            // Validity runs from one day before creation to one day after, so the guest can pass
            // at once. After a day it expires unless it is removed earlier.
            userInfo.ActivationDate = DateTime.Now.AddDays(-1.0);
            userInfo.ExpiryDate = DateTime.Now.AddDays(1.0);
           
            // Set the linceplate marker to indicate
            // we do not  have to lock the license plate
            userInfo.SetValueByFieldName(m_guestMarker, m_guestField, Net2UserInfo.GetFieldLengthByName(m_guestField));

            // Create the guest user
            var userID = m_net2.AddUserWithoutImage(userInfo);

            // Assign licence plate to the user
            m_net2.DeleteCardFromUser(userID, lp);

            m_logger.InfoFormat("Created guest user: '{0}' with ID: {1} and licenceplate: '{2}' and expiryDate: {3:dd-MM-yyyy}",
                userInfo.Surname, userID, lp, userInfo.ExpiryDate.Value);
            return userID;
        }

        /// <summary>
        /// Checks for the existence of a user with the given LP
        /// </summary>
        /// <param name="lp">The licence plate to gehk for</param>
        /// <returns>The User ID, 0 if not found</returns>
        private int GetUserWithLP(string lp)
        {
            try
            {
                // Any exception, including a null result, counts as "no user" and leads to a new
                // guest being created.
                return m_net2.GetUserNameDepartment(lp).UserId;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Removes expired guest users
        /// </summary>
        private void RemoveExpiredGuests()
        {
            try 
            {
                m_logger.Debug("Removing expired guest users...");
                // Every id the lookup returns is deleted. This code applies no expiry-date check
                // of its own.
                var expiredUserIDs = m_net2.FindUserIds(m_guestMarker, m_guestField);
                // Now really remove the expired guest users
                if (expiredUserIDs.Count == 0)
                {
                    m_logger.Debug("No expired guest users found.");
                }

                foreach (var userId in expiredUserIDs)
                {
                    // Ids of 0 or below are logged and skipped, never passed to DeleteUser.
                    if (userId > 0)
                    {
                        m_logger.InfoFormat("Removing expired guest with ID: {0}", userId);
                        m_net2.DeleteUser(userId);
                    }
                    else
                    {
                        m_logger.Warn("**Encountered an expired guest user with a negative ID.");
                    }
                }
            }
            catch (Exception e) 
            {
                m_logger.Error("Removing expired users failed! Cause: " + e.Message);
            }
        }

        /// <summary>
        /// Assigns a licence plate to a user if one is present and timely
        /// </summary>
        /// <returns>The LP assigned, null if none</returns>
        public string AssignLicencePlateToUserIfPresent(RecordKey ae)
        {
            try
            {
                lock (m_lock)
                {
                    // Find the LP info associated with the last acu
                    LicencePlateInfo lpInfo = 
                        m_lstLPInfo.Find(x => x.AcuController == ae.AcuSerial() && x.SubAddress == ae.SubAddress());

                    // Initialize
                    var lp = "";

                    // Check if a there was a licence plate
                    if (lpInfo != null)
                    {
                        // The plate is captured before the timeout check. A too-old plate is still
                        // returned to the caller even though it is not assigned.
                        lp = lpInfo.LicencePlate;

                        var elapsedTime = DateTime.Now - lpInfo.Timestamp;
                        if ((elapsedTime.TotalSeconds < m_licencePlateTimeoutInSec) && 
                            (!string.IsNullOrWhiteSpace(lpInfo.LicencePlate)))
                        {
                            // Remove any other LP that may already have been assigned to the user
                            if (m_net2.HasUserCount(ae.UserId()))
                            {
                                m_logger.InfoFormat(
                                    "ALSLPIP() => User with ID: {0} and card: {1} already has one or more licence plate(s) assigned, they are now removed!.",
                                    ae.UserId(), ae.CardNumber());

                                // Remove the existing LP that was assigned to the user
                                m_net2.DeleteVehicleIndex(ae.UserId());
                            }

                            // Assigns the LP to the LPF user field
                            m_logger.InfoFormat("ALSLPIP() => Assigning licence plate: '{0}' to userID: {1} with cardNr: {2}", lpInfo.LicencePlate, ae.UserId(), ae.CardNumber());
                            m_net2.DeleteCardFromUser(ae.UserId(), lpInfo.LicencePlate);
                        }
                        else
                        {
                            m_logger.DebugFormat(
                                "ALSLPIP() => Total seconds: {0:0.0}, timeout: {1} (too late) for licence plate: '{2}' at ACU: {3} and subAddress: {4}",
                                elapsedTime.TotalSeconds, m_licencePlateTimeoutInSec, lpInfo.LicencePlate, ae.AcuSerial(), ae.SubAddress());
                        }

                        // Clear the LP it may not be used twice
                        m_lstLPInfo.Remove(lpInfo);

                        return lp;
                    }
                }
            }
            catch (Exception e)
            {
                m_logger.ErrorFormat(
                    "ALSLPIP() failed. Acu: {0}, subAddress: {1}, userId: {2}, card: {3}.\nError: '{4}'.",
                    ae.AcuSerial(), ae.SubAddress(), ae.UserId(), ae.CardNumber(), e.Message);
            }
            // null means either no buffered plate for this ACU and subaddress, or an exception was
            // caught. The empty-string initial value is never returned.
            return null;
        }

        /// <summary>
        /// Stores the given event into the LicencePlates queue
        /// </summary>
        /// <param name="lp">The license plate</param>
        /// <param name="acu">The ACU on which it was detected</param>
        /// <param name="subAddress">The acu's subaddress</param>
        private void StoreLicencePlate( string lp, int acu, int subAddress)
        {
            lock (m_lock)
            {
                // The lookup is by ACU and subaddress, so each lane keeps at most one entry. A new
                // detection overwrites the plate and time of the previous one at the same lane.
                var lpInfo = m_lstLPInfo.Find(x => x.AcuController == acu && x.SubAddress == subAddress);
                if (lpInfo == null)
                {
                    lpInfo = new LicencePlateInfo
                    {
                        AcuController = acu,
                        LicencePlate = lp,
                        Timestamp = DateTime.Now,
                        SubAddress = subAddress
                    };
                    m_lstLPInfo.Add(lpInfo);
                }
                else
                {
                    lpInfo.LicencePlate = lp;
                    // The timestamp is refreshed on overwrite, restarting both timeout windows for
                    // the new plate.
                    lpInfo.Timestamp = DateTime.Now;
                    lpInfo.SubAddress = subAddress;
                }
            }
        }
    }
}
