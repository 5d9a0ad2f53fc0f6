/*
 * Declares user and vehicle-index storage operations: lookups by field value, counter PIN and
 * plate, or user name, and deletion of users, cards and vehicle indexes. Several signatures match
 * those in IAccessRightsQueries.
 */
using System.Collections.Generic;
using Net2Base.DAO;
using LorvaTro.DAO;

namespace App.Configuration
{
    public interface IDictionaryStore
    {
        string GetProxyAddress();

        int GetUserIdForCounter(string pinCode, string codePlate, int activeHours);

        string GetVehicleIndex(int userId);

        void DeleteUser(int userId);

        int AddUserWithoutImage(Net2UserInfo netUserInfo);

        void DeleteCardFromUser(int userId, string cardNumber);

        List<int> FindUserIds(string field, string value);

        bool HasUserCount(int departmentId);

        void DeleteVehicleIndex(int userId);

        UserNameDepartmentInfo GetUserNameDepartment(string userName);
    }
}
