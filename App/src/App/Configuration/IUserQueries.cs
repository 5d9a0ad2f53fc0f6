using System.Collections.Generic;
using Net2Base.DAO;
using System.Drawing;
using LorvaTro.LocalDatabase;
using LorvaTro.LocalDatabase.DAOs;
using LorvaTro.DAO;

namespace App.Configuration
{
    /// <summary>
    /// Extends IPresenceQueries with user, token, card and counter operations.
    /// </summary>
    interface IUserQueries : IPresenceQueries
    {
        /// <summary>
        /// Counting values and lifts
        /// </summary>
        /// <returns>Full status</returns>
        DictParkingCounterInfo LoadParkingCounterByStoreKey();

        /// <summary>
        /// Returns the reader display name for the given user ID.
        /// </summary>
        string GetReaderDisplayName(int userId);

        UserListAnswerPayload BuildUserList(int assignedDepartmentId);

        UserOverviewAnswerPayload BuildUserOverview(int userId);

        Net2UserInfoImg GetNet2UserInfoWithImage(int userId);

        /// <summary>
        /// List of tokens for UID
        /// </summary>
        /// <param name="uid">The UID</param>
        /// <returns>A list of tokens</returns>
        List<Token_t> GetUserTokens(int uid);

        /// <summary>
        /// Saves or updates a user, typically username and image or a new image
        /// </summary>
        /// <param name="netUserInfo">The userEntity</param>
        /// <param name="image">the image</param>
        /// <returns>The userId (>= 1000) or error code 0,1</returns>
        int AddUser(Net2UserInfo netUserInfo, Image image);

        /// <summary>
        /// Access level names keyed by ID.
        /// </summary>
        Dictionary<int, string> GetAccessLevelNames();
        /// <summary>
        /// AssignTokenToUser returns whether the assignment worked; AssignToken does not report a
        /// result.
        /// </summary>
        bool AssignTokenToUser(int userId, Token_t token);
        void DeleteUser(int userId);
        void ResetUserState(int userId);
        /// <summary>
        /// UpdateUserRecord and SaveUserRecord both take an image and an isVisitor flag so guests
        /// can be treated separately.
        /// </summary>
        void UpdateUserRecord(Net2UserInfo newInfo, Image image, bool isVisitor);
        void SaveUserRecord(Net2UserInfo newInfo, Image image, bool isVisitor);
        void AssignToken(int userId, Token_t token);
        bool IsConnected();

        /// <summary>
        /// newValue defaults to -1.
        /// </summary>
        bool UserExists(int departmentId, int newValue = -1);

        int GetTotalUserCount();

        string ConnectionDescription { get; }

        /// <summary>
        /// IDs of all peripherals known to the system.
        /// </summary>
        int[] GetAllPeripheralIds();

        string GetSystemName();

        /// <summary>
        /// Links a card, given as a custom value, to the user's counter; returns whether it
        /// succeeded.
        /// </summary>
        bool AssignCardToCounter(string customValue, int userId);

        bool RevokeCardFromCounter(string customValue, int userId);

        void LoadDepartmentUsers(int userId, List<UsersDepartment_t> departments);
        /// <summary>
        /// Maps each peripheral to an array of counters.
        /// </summary>
        Dictionary<int, int[]> GetPeripheralCounters();

        /// <summary>
        /// Clears the card assignment for the given code plate.
        /// </summary>
        bool ResetCardAssignment(string codePlate);
        /// <summary>
        /// Despite the parameter name, looks up a user ID by name.
        /// </summary>
        int GetUserIdByName(string pinCode);
        int ReadCounterValue(int userId);
    }
}
