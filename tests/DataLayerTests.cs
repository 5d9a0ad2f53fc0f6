using System;
using System.IO;
using LorvaTro.DAO;
using LorvaTro.LocalDatabase;
using LorvaTro.LocalDatabase.DAOs;
using Xunit;

namespace Parking.Tests
{
    public class DataLayerTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so tests running in parallel never share a
        /// database file.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "datalayer-" + Guid.NewGuid().ToString("N"));

        public DataLayerTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            // Deleting the folder is best effort: an IOException from a file still in use leaves
            // the folder behind instead of failing a test that already passed.
            try { Directory.Delete(m_folder, true); } catch (IOException) { }
        }

        private static UserPresenceInfo Presence(int userId, string first, string surname, string plate)
        {
            // The uuid is built from the user id, so "uuid-42" later names user 42's presence. The
            // entrance time is 30 minutes back, before the test runs.
            return new UserPresenceInfo(userId, (int)UserEntranceProvenance.USER_ENTRANCE, "uuid-" + userId, first, null, surname,
                plate, "", "", DateTime.Now.AddMinutes(-30));
        }

        [Fact]
        public void LocalDatabaseStoresLogAndPresenceAndGroupsPresencePerParkingAndDepartment()
        {
            string file = Path.Combine(m_folder, "local.sdf");
            using (LocalParkingDB db = new LocalParkingDB(file))
            {
                db.AddAdditionalLogMessage(0, DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_FULL, 5, "parking full", 42, 1001, 1, true);
                // two parkings whose departments share id 5
                db.AddEntranceRecord(0, 5, 0, Presence(42, "Ann", "Lee", "AB-12"));
                db.AddEntranceRecord(1, 5, 0, Presence(43, "Bob", "Ray", "CD-34"));
            }

            // A second instance on the same file makes the assertions read what the first one
            // persisted when it was disposed, not state held in memory.
            using (LocalParkingDB db = new LocalParkingDB(file))
            {
                DbParkingLog entry = Assert.Single(db.GetLogRecordById(0));
                Assert.Equal(DbParkingLog.LOG_EVENT_TYPE_IDS.ENTRANCE_DENIED_FULL, entry.LogEventType);
                Assert.Equal("parking full", entry.Details);
                Assert.Equal(42, entry.ZallerenUserId);
                Assert.True(entry.IsEntrance);
                Assert.True(db.IsUserAlreadyPresent(42, 0));
                Assert.Equal("5", db.GetDepartmentIdByZallerenUserID(43));

                AllParkingPresenceInfo all = db.GetAllParkingPresenceInfo();
                Assert.Equal(2, all.LstAllParkingPresenceInfo.Count);
                for (int parking = 0; parking < 2; parking++)
                {
                    ParkingPresenceInfo info = all.LstAllParkingPresenceInfo[parking];
                    Assert.Equal(parking, info.ParkingIndex);
                    DepartmentPresenceInfo department = Assert.Single(info.LstDepartmentPresenceInfo);
                    Assert.Equal(5, department.DepartmentId);
                    // Parking 0 holds user 42 and parking 1 holds user 43. Although both
                    // departments have id 5, each parking must still get its own single department
                    // with its own user.
                    Assert.Equal(42 + parking, Assert.Single(department.LstPresenceInfo).UserId);
                }

                // "uuid-42" must match the uuid Presence gave user 42, or the user stays present.
                db.MarkUserAsLeft(0, 0, (int)UserExitProvenance.USER_EXIT, 5, "uuid-42");
                Assert.False(db.IsUserAlreadyPresent(42, 0));
            }
        }
    }
}
