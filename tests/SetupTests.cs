using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Configuration;
using LorvaTro.DAO;
using Modbus.Icpcon;
using ParkingControls;
using Parking_R2_Mgr.Controller;
using Parking_R2_Mgr.DAO;
using Xunit;

namespace Parking.Tests
{
    /// <summary>
    /// The setup program on a data folder of its own: each page shows what the settings file holds, and what Save
    /// writes is what the service reads through ParkingR2Settings on its next start.
    /// </summary>
    [Collection("Licence level")]
    public class SetupTests : IDisposable
    {
        /// <summary>
        /// Members of the "Licence level" collection run one at a time, because OpenSetup sets
        /// static state: the data folder and the test licence.
        /// </summary>
        readonly string m_folder = Path.Combine(Path.GetTempPath(), "setup-" + Guid.NewGuid().ToString("N"));

        public SetupTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            try { Directory.Delete(m_folder, true); } catch (IOException) { }
        }

        /// <summary>The settings file as the service loads it.</summary>
        ParkingR2Settings ServiceSettings()
        {
            ParkingR2Settings settings = new ParkingR2Settings();
            settings.Load(Path.Combine(m_folder, "settings.cfg"));
            return settings;
        }

        /// <summary>Opens the setup program; Pro pages are editable only behind the licence check, set here as a test's own call.</summary>
        MainParkingR2ConfigFormCtrl OpenSetup(a.LicenceType licence)
        {
            // DataFolder is static, so it is set again before every construction.
            MainParkingR2ConfigFormCtrl.DataFolder = m_folder;
            B.ControllerProxy.SetLicenceForTest(licence);
            try
            {
                return new MainParkingR2ConfigFormCtrl();
            }
            finally
            {
                // The licence goes back to STD even when construction throws, so only the
                // constructor sees the requested level.
                B.ControllerProxy.SetLicenceForTest(a.LicenceType.STD);
            }
        }

        /// <summary>The max-stay page is valid once it has been shown, like the department page the program opens on.</summary>
        static bool VisitAndSave(MainParkingR2ConfigFormCtrl setup)
        {
            setup.ShowPage(6);
            return setup.Save();
        }

        [Fact]
        public void EntranceRulesPage_ShowsStoredValues_AndSavesWhatTheServiceReads()
        {
            ParkingR2Settings stored = ServiceSettings();
            stored.ImageRetentionLimit(5000);
            stored.AutoCloseEnabled(false);
            stored.Save();

            MainParkingR2ConfigFormCtrl setup = OpenSetup(a.LicenceType.STD);
            EntranceRegulationPanel panel = (EntranceRegulationPanel)setup.PanelOf(1);
            // The page shows the settings' ImageRetentionLimit as Relay1EnergizeTime and saves it
            // back to the same setting.
            Assert.Equal(5000, panel.Relay1EnergizeTime);
            panel.Relay1EnergizeTime = 7000;
            panel.ProhibitMultipleExits = true;
            panel.ProhibitExitsDelay = 15;
            Assert.True(VisitAndSave(setup));

            ParkingR2Settings service = ServiceSettings();
            Assert.Equal(7000, service.ImageRetentionLimit());
            // ProhibitMultipleExits is stored as AutoCloseEnabled and its delay as ExitCount, so
            // the stored false must now read true.
            Assert.True(service.AutoCloseEnabled());
            Assert.Equal(15, service.ExitCount());
        }

        [Fact]
        public void GuestPage_SavesWhatTheServiceReads_AndSaveIsRefusedWhileAutoAddHasNoMarker()
        {
            ParkingR2Settings stored = ServiceSettings();
            stored.GuestField("VIP");
            stored.Save();

            MainParkingR2ConfigFormCtrl setup = OpenSetup(a.LicenceType.PRO);
            GuestSettingsPanel panel = (GuestSettingsPanel)setup.PanelOf(2);
            Assert.Equal("VIP", panel.GetMarkerValue());
            setup.ShowPage(2);
            panel.SetAutoAddGuests(true);
            panel.SetMarkerValue("");
            // Auto-add with an empty marker makes Save return false and leaves the file as it was,
            // so the service still reads the old value.
            Assert.False(VisitAndSave(setup));
            Assert.False(ServiceSettings().AntiPassbackEntrance());

            panel.SetMarkerValue("Guest");
            Assert.True(VisitAndSave(setup));
            ParkingR2Settings service = ServiceSettings();
            Assert.Equal("Guest", service.GuestField());
            // Turning on auto-add is stored as AntiPassbackEntrance.
            Assert.True(service.AntiPassbackEntrance());
        }

        [Fact]
        public void DepartmentAccessLevelPage_SavesTheLevelsTheServiceReadsPerDepartment()
        {
            ParkingR2Settings stored = ServiceSettings();
            stored.ExitControllers(1, new List<int> { 1 });
            stored.Save();

            MainParkingR2ConfigFormCtrl setup = OpenSetup(a.LicenceType.PRO);
            AccessLevelSelector panel = (AccessLevelSelector)setup.PanelOf(0);
            Assert.Equal(new List<int> { 1 }, panel.SelectedAccessLevels[1]);
            // the panel only ticks what it is given, as a user adds levels
            panel.SelectedAccessLevels = new Dictionary<int, List<int>> { { 1, new List<int> { 3 } }, { 2, new List<int> { 2, 3 } } };
            Assert.True(VisitAndSave(setup));

            ParkingR2Settings service = ServiceSettings();
            // Department 1 keeps its stored level beside the added one: {1} plus {3} gives {1, 3}.
            Assert.Equal(new List<int> { 1, 3 }, service.ExitControllers(1));
            Assert.Equal(new List<int> { 2, 3 }, service.ExitControllers(2));
        }

        [Fact]
        public void LedScreenAndTickerPages_ShowStoredValues_AndSaveWhatTheServiceReads()
        {
            ParkingR2Settings stored = ServiceSettings();
            stored.AreaNames(new Dictionary<int, string> { { 0, "North" } });
            stored.LedScreenConfig(0, new LedScreenConfigType { Enabled = true, URL = "http://127.0.0.1:8080/led", UserName = "led", Password = "secret", AliveInterval = 120 });
            stored.ExitHoldoffSeconds(30);
            stored.Save();

            MainParkingR2ConfigFormCtrl setup = OpenSetup(a.LicenceType.PRO);
            LedScreenConfigEditor led = (LedScreenConfigEditor)setup.PanelOf(4);
            RetentionSettingsControl retention = (RetentionSettingsControl)setup.PanelOf(5);
            Assert.Equal("secret", led.GetEntry(0).Password);
            // The retention days come from ExitHoldoffSeconds: a stored 30 shows as 30.
            Assert.Equal(30, retention.GetLocalRetentionDays());
            led.UpdateEntry(0, new LedScreenConfigType { Enabled = true, URL = "http://127.0.0.1:9090/led", UserName = "led", Password = "other", AliveInterval = 300 });
            retention.SetLocalRetentionDays(45);
            Assert.True(VisitAndSave(setup));

            ParkingR2Settings service = ServiceSettings();
            Assert.Equal("http://127.0.0.1:9090/led", service.LedScreenConfig(0).URL);
            Assert.Equal("other", service.LedScreenConfig(0).Password);
            Assert.Equal(45, service.ExitHoldoffSeconds());
        }

        [Fact]
        public void MaxStayPage_ShowsTheStoredTime_AndSavesItInTheCountersTheServiceLoads()
        {
            ParkingR2Settings stored = ServiceSettings();
            stored.AreaNames(new Dictionary<int, string> { { 0, "North" } });
            stored.Save();
            // The counters are written through the proxy before the setup opens, so the page loads
            // them at construction.
            B.ControllerProxy server = new B.ControllerProxy(Path.Combine(m_folder, "accesscontrol.db"));
            DictParkingCounterInfo counters = new DictParkingCounterInfo();
            counters.Add(0, new List<ParkingCounterInfo> { new ParkingCounterInfo(0, 1, 0, "Staff", 10, 0, 0) { MaxAllowedPresenceTimeInMinutes = 90 } });
            server.a(stored.ApplicationName(), DictParkingCounterInfo.ClassName, counters);

            MainParkingR2ConfigFormCtrl setup = OpenSetup(a.LicenceType.STD);
            DateTimePicker picker = Descendants(setup.PanelOf(6)).OfType<DateTimePicker>().Single();
            // The maximum stay is shown as a time of day: 90 minutes reads 01:30.
            Assert.Equal(TimeSpan.FromMinutes(90), picker.Value.TimeOfDay);
            // 150 minutes is 02:30 on the picker and must be saved back as 150.
            picker.Value = DateTime.Today.AddMinutes(150);
            Assert.True(VisitAndSave(setup));

            DictParkingCounterInfo saved = (DictParkingCounterInfo)server.b(stored.ApplicationName(), DictParkingCounterInfo.ClassName);
            Assert.Equal(150, saved[0].Single().MaxAllowedPresenceTimeInMinutes);
        }

        static IEnumerable<Control> Descendants(Control control)
        {
            // Depth-first, with each control listed before its children.
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        [Fact]
        public void IcpConPage_SavesTheModules_AndShowsThemOnTheNextStart()
        {
            MainParkingR2ConfigFormCtrl setup = OpenSetup(a.LicenceType.STD);
            IcpConPanel panel = (IcpConPanel)setup.PanelOf(3);
            panel.SetEnableChecked(true);
            panel.SetModules(new List<MgrICPConModule> { new MgrICPConModule(new IcpconDefs().GetModuleInfoByType(IcpconModuleTypes.ET7060))
                { ModuleName = "Barriers", IPAddress = "127.0.0.1", PortNumber = 1502 } });
            Assert.True(VisitAndSave(setup));

            // Enabling ICP Con is stored as AntiPassbackExit.
            Assert.True(ServiceSettings().AntiPassbackExit());
            // A second setup instance reads the modules back from storage, not from the first
            // panel.
            MgrICPConModule module = Assert.Single(((IcpConPanel)OpenSetup(a.LicenceType.STD).PanelOf(3)).GetModules());
            Assert.Equal("Barriers", module.ModuleName);
            Assert.Equal(1502, module.PortNumber);
            Assert.Equal(IcpconModuleTypes.ET7060, module.ICPConInfo.IcpconModuleType);
        }
    }
}
