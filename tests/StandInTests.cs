using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Exporters;
using LorvaTro.DAO;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Parking.Tests
{
    /// <summary>The service's data facade (ParkingDataService) on the access-control stand-in, as MainLogic builds it.</summary>
    public class StandInTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
        private readonly B.ControllerProxy proxy;

        public StandInTests()
        {
            proxy = new B.ControllerProxy(Path.Combine(folder, "accesscontrol.db"));
        }

        public void Dispose()
        {
            proxy.Close();
            Thread.Sleep(300);
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        private ParkingDataService Service(Net2Base.Net2Proxy.AcuEventHandler handler = null)
        {
            return new ParkingDataService(proxy, handler ?? ((t, id, type, sub, serial, address, user, card) => { }), () => { }, () => { });
        }

        private void Sql(string sql)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + proxy.DatabaseFile + ";Pooling=False"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void DataServiceReadsSeededDepartmentsAndUsers()
        {
            ParkingDataService service = Service();

            Dictionary<int, string> departments = service.GetDepartmentNames();
            Assert.Equal(new[] { "Staff", "Visitors", "Management" }, departments.Values.ToArray());
            Assert.Equal(new[] { "Berg", "Dijk" }, service.GetDepartmentUsers(1).Select(u => u.surName).ToArray());

            // a licence plate leads to its user, with department and expiry
            UserNameDepartmentInfo byPlate = service.GetUserNameDepartment("BD456EF");
            Assert.Equal(2, byPlate.UserId);
            Assert.Equal("Staff", byPlate.DepartmentName);
            Assert.Null(service.GetUserNameDepartment("XX000XX"));

            Net2Base.DAO.Net2UserInfo anna = service.GetNet2UserInfo(1);
            Assert.Equal("All hours", anna.AccessLevelName);
            Assert.Equal("AB123CD", anna.Field12_50);
            Assert.Equal(new[] { "1001", "AB123CD" }, service.GetUserTokens(1).Select(t => t.value).ToArray());
            Assert.True(service.IsAccessPermitted(1, 1000001, 1));
            Assert.False(service.IsAccessPermitted(1, 999, 1));
        }

        [Fact]
        public void InsertedPendingEventReachesTheHandler()
        {
            object[] seen = null;
            ManualResetEventSlim arrived = new ManualResetEventSlim();
            ParkingDataService service = Service((time, eventId, type, subType, serial, subAddress, userId, card) =>
            {
                seen = new object[] { time, eventId, type, subType, serial, subAddress, userId, card };
                arrived.Set();
            });

            Sql("INSERT INTO PendingEvents (EventTime, EventType, EventSubType, SerialNumber, SubAddress, UserID, CardNumber, EventDetails) " +
                "VALUES ('2030-05-06 07:08:09', 140, 203, 1000003, 2, 3, 1003, 'monitor 12')");

            Assert.True(arrived.Wait(5000));
            Assert.Equal(new object[] { new DateTime(2030, 5, 6, 7, 8, 9), (short)140, (short)203, 1000003, (short)2, 3, 1003 }, seen.Where((v, i) => i != 1).ToArray());
            // the event is in the log under the id handed over
            Assert.Equal("monitor 12", service.GetEventDetails((int)seen[1]));
        }

        [Fact]
        public void CounterDictionarySavedAsPersistentItemReadsBackUnderTheStoreKey()
        {
            ParkingDataService service = Service();
            service.StoreKey = "ParkingTest";
            DictParkingCounterInfo counters = new DictParkingCounterInfo();
            counters.Add(1, new List<ParkingCounterInfo> { new ParkingCounterInfo(1, 2, 0, "Visitors", 5, 0, 3) });

            service.SaveParkingCounter(counters);

            service = Service();
            service.StoreKey = "ParkingTest";
            ParkingCounterInfo read = service.LoadParkingCounterByStoreKey()[1].Single();
            Assert.Equal(new object[] { 1, 2, "Visitors", 5, 3 }, new object[] { read.ParkingIdx, read.DepartmentId, read.DepartmentName, read.MaxAllowed, read.CurrentlyPresent });
            service.StoreKey = "OtherService";
            Assert.Empty(service.LoadParkingCounterByStoreKey());
        }
    }
}
