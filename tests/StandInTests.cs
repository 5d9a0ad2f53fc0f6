using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Exporters;
using LorvaTro.DAO;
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
            // There is a short pause after Close before deleting; delete errors are ignored, so a
            // file still held open does not fail the test.
            Thread.Sleep(300);
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        private ParkingDataService Service()
        {
            return new ParkingDataService(proxy, (t, id, type, sub, serial, address, user, card) => { }, () => { }, () => { });
        }

        [Fact]
        public void DataServiceReadsSeededDepartmentsAndUsers()
        {
            ParkingDataService service = Service();

            Dictionary<int, string> departments = service.GetDepartmentNames();
            // Values are compared in order, so the seeded order is part of what is checked.
            Assert.Equal(new[] { "Staff", "Visitors", "Management" }, departments.Values.ToArray());
            Assert.Equal(new[] { "Berg", "Dijk" }, service.GetDepartmentUsers(1).Select(u => u.surName).ToArray());

            // a licence plate leads to its user, with department and expiry
            UserNameDepartmentInfo byPlate = service.GetUserNameDepartment("BD456EF");
            Assert.Equal(2, byPlate.UserId);
            Assert.Equal("Staff", byPlate.DepartmentName);
            // An unknown plate gives null, not an empty record.
            Assert.Null(service.GetUserNameDepartment("XX000XX"));

            Net2Base.DAO.Net2UserInfo anna = service.GetNet2UserInfo(1);
            Assert.Equal("All hours", anna.AccessLevelName);
            Assert.Equal("AB123CD", anna.Field12_50);
            // The tokens come in this order: card number first, then plate.
            Assert.Equal(new[] { "1001", "AB123CD" }, service.GetUserTokens(1).Select(t => t.value).ToArray());
            Assert.True(service.IsAccessPermitted(1, 1000001, 1));
            // With the same user and sub address, an unknown serial gives no access.
            Assert.False(service.IsAccessPermitted(1, 999, 1));
        }
    }
}
