using System.Collections.Generic;
using Net2Base.DAO;
using LorvaTro.LocalDatabase.DAOs;
using LorvaTro.DAO;

namespace App.Configuration
{
    /// <summary>
    /// Database methods for demo-classes
    /// </summary>
    interface IAccessRightsQueries
    {
        /// <summary>
        /// Gets a user to check against the DB
        /// </summary>
        /// <param name="assignedDepartmentId">The assigned department Id</param>
        /// <param name="field">The relevant field to map with</param>
        /// <returns>information about the user</returns>
        UserPresenceInfo GetUserPresenceById(int assignedDepartmentId, string field = "Field12_50");

        /// <summary>
        /// Gets a user to check against the DB
        /// </summary>
        /// <param name="pass">PIN / wavekey</param>
        /// <param name="field">The relevant field to map with</param>
        /// <returns>information about the user</returns>
        UserPresenceInfo GetUserPresenceByField(string pass, string field = "Field12_50");

        /// <summary>
        /// Lists the users assigned to one department.
        /// </summary>
        List<UserAbsence_t> GetDepartmentUsers(int assignedDepartmentId);

        /// <summary>
        /// Returns all departments known to Net2.
        /// </summary>
        List<A.DepartmentEntry> GetDepartments();

        /// <summary>
        /// Updates or inserts a userEntity into the net2 system.
        /// </summary>
        /// <param name="netUserInfo">The userEntity</param>
        /// <returns>The user Id</returns>
        int AddUserWithoutImage(Net2UserInfo netUserInfo);

        /// <summary>
        /// Returns the GUID stored for the given Net2 user ID.
        /// </summary>
        string GetUserGuidById(int userId);

        /// <summary>
        /// Get the user via it's Zalleren-ID
        /// </summary>
        /// <param name="paxID">The user ID</param>
        /// <returns>The user entity</returns>
        Net2UserInfo GetNet2UserInfo(int paxID);

        /// <summary>
        /// Saves the user info
        /// </summary>
        /// <param name="netUserInfo">The userEntity</param>
        void SaveUserInfo(Net2UserInfo netUserInfo);

        /// <summary>
        /// Removes a token by its value, independent of which user holds it.
        /// </summary>
        void DeleteToken(string token);

        /// <summary>
        /// Removes one card, identified by its number, from the given user only.
        /// </summary>
        void DeleteCardFromUser(int userID, string cardNumber);

        /// <summary>
        /// Returns the vehicle index stored for the user as a string.
        /// </summary>
        string GetVehicleIndex(int userID);

        /// <summary>
        /// Finds the user matching a PIN code or code plate, limited by the given number of active
        /// hours.
        /// </summary>
        int GetUserIdForCounter(string pinCode, string codePlate, int activeHours);

        /// <summary>
        /// Removes the user from Net2 by Zalleren user ID.
        /// </summary>
        void DeleteUser(int userId);
    }
}
