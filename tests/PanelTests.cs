using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Configuration;
using B;
using ParkingDataService = Exporters.ParkingDataService;
using LorvaTro.DAO;
using LorvaTro.Logic;
using ParkingControls;
using Parking_R2_Mgr.Controller;
using Xunit;

namespace Parking.Tests
{
    /// <summary>
    /// The setup program's pages that have a panel of their own (parkings, counters, loops, operators, ...): a value
    /// edited on a page is saved under the key the service parses, and the service's own parsing reads it back.
    /// </summary>
    public class PanelTests : IDisposable
    {
        const int Parking = 7, Counters = 8, Loops = 9, Operators = 10;

        readonly string m_folder = Path.Combine(Path.GetTempPath(), "panels-" + Guid.NewGuid().ToString("N"));

        public PanelTests()
        {
            Directory.CreateDirectory(m_folder);
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Parking.sln")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            // the demo's settings: two parkings with their readers, an ICP CON module's loop, operator rights
            File.Copy(Path.Combine(dir, "stubs", "demo", "settings.cfg"), SettingsFile);
            ParkingR2Settings settings = ServiceSettings();
            settings.ConnectTimeoutSeconds(300);
            settings.A("IcpMod_4_127.0.0.1_1502", "Module");
            settings.Save();
        }

        public void Dispose()
        {
            try { Directory.Delete(m_folder, true); } catch (IOException) { }
        }

        string SettingsFile { get { return Path.Combine(m_folder, "settings.cfg"); } }

        ParkingR2Settings ServiceSettings()
        {
            ParkingR2Settings settings = new ParkingR2Settings();
            settings.Load(SettingsFile);
            return settings;
        }

        MainParkingR2ConfigFormCtrl OpenSetup()
        {
            MainParkingR2ConfigFormCtrl.DataFolder = m_folder;
            return new MainParkingR2ConfigFormCtrl();
        }

        static bool VisitAndSave(MainParkingR2ConfigFormCtrl setup)
        {
            setup.ShowPage(6);
            return setup.Save();
        }

        static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        /// <summary>The entrance (column 1) or exit (column 2) box of a reader in a parking's group.</summary>
        static CheckBox ReaderBox(Control page, int parking, string reader, int column)
        {
            GroupBox group = Descendants(page).OfType<GroupBox>().First(g => g.Name == "groupbox" && (int)g.Tag == parking);
            TableLayoutPanel table = group.Controls.OfType<TableLayoutPanel>().First();
            int row = Enumerable.Range(1, table.RowCount - 1).First(r => table.GetControlFromPosition(0, r).Text == reader);
            return (CheckBox)table.GetControlFromPosition(column, row);
        }

        /// <summary>A department's limit box (regulated, maximum) in a parking's block.</summary>
        static GroupBox CounterGroup(Control page, int parking, int department)
        {
            Panel block = Descendants(page).OfType<Panel>().First(p => p.Tag is int && (int)p.Tag == parking);
            return block.Controls.OfType<GroupBox>().First(g => ((A.AccessLevel)g.Tag).Id == department);
        }

        /// <summary>An operator's boxes for a department: view, passing, adjust counter, user management.</summary>
        static CheckBox[] RightsBoxes(Control page, string op, string department)
        {
            Panel row = Descendants(page).OfType<Panel>().First(p => p.Controls.OfType<Label>().Any(l => l.Text == op));
            Label label = row.Controls.OfType<Label>().First(l => l.Text == department);
            return row.Controls.OfType<CheckBox>().Where(c => c.Top == label.Top + 3).OrderBy(c => c.Left).ToArray();
        }

        static object Member(object obj, string name)
        {
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            FieldInfo field = obj.GetType().GetField(name, all);
            return field != null ? field.GetValue(obj) : obj.GetType().GetProperty(name, all).GetValue(obj);
        }

        [Fact]
        public void ParkingAndCounterPages_SaveTheReadersClearTimeAndLimitsTheServiceReads()
        {
            MainParkingR2ConfigFormCtrl setup = OpenSetup();
            Control parking = setup.PanelOf(Parking);
            Assert.True(ReaderBox(parking, 0, "Parking A entrance reader", 1).Checked);
            // the office door's reader becomes a second entrance of parking B; parking A is cleared at 05:30
            ReaderBox(parking, 1, "Office door reader", 1).Checked = true;
            GroupBox groupA = Descendants(parking).OfType<GroupBox>().First(g => g.Name == "groupbox" && (int)g.Tag == 0);
            Descendants(groupA).OfType<CheckBox>().First(c => c.Location.X == 250).Checked = true;
            Descendants(groupA).OfType<NumericUpDown>().First(n => n.Maximum == 23).Value = 5;
            Descendants(groupA).OfType<NumericUpDown>().First(n => n.Maximum == 59).Value = 30;

            GroupBox visitorsA = CounterGroup(setup.PanelOf(Counters), 0, 2);
            Assert.Equal(5, visitorsA.Controls.OfType<NumericUpDown>().Single().Value);
            visitorsA.Controls.OfType<NumericUpDown>().Single().Value = 7;
            GroupBox managementA = CounterGroup(setup.PanelOf(Counters), 0, 3);
            managementA.Controls.OfType<CheckBox>().Single().Checked = true;
            managementA.Controls.OfType<NumericUpDown>().Single().Value = 2;
            Assert.True(VisitAndSave(setup));

            ParkingR2Settings service = ServiceSettings();
            Assert.Equal(new List<int> { 5, 9 }, service.AreaEntranceControllers(1));
            Assert.Equal(new List<int> { 3 }, service.AreaExitControllers(0));
            Assert.Equal("true", service.ServerOptions()["C_0_5_30"]);
            ControllerProxy proxy = new ControllerProxy(Path.Combine(m_folder, "accesscontrol.db"));
            try
            {
                ParkingDataService net2 = new ParkingDataService(proxy, (t, id, type, sub, serial, address, user, card) => { }, () => { }, () => { });
                net2.StoreKey = service.ApplicationName();
                DictParkingCounterInfo counters = net2.LoadParkingCounterByStoreKey();
                Assert.Equal(new[] { "1=10", "2=7", "3=2" }, counters[0].Select(c => c.DepartmentId + "=" + c.MaxAllowed));
                Assert.Equal(new[] { "1=8", "3=4" }, counters[1].Select(c => c.DepartmentId + "=" + c.MaxAllowed));
            }
            finally
            {
                proxy.Close();
            }
        }

        [Fact]
        public void LoopAndOperatorPages_SaveTheLoopInputAndRightsTheServiceParses()
        {
            MainParkingR2ConfigFormCtrl setup = OpenSetup();
            LoopIoRelationsView loops = (LoopIoRelationsView)setup.PanelOf(Loops);
            Assert.Equal("Module", loops.GetBoardName("Parking B entrance", "Parking B entrance reader"));
            // the inside loop of parking A's exit on the module's input 2
            loops.SetSelectedBoard("Parking A exit", "Parking A exit reader", "Module", 2);
            CheckBox[] operatorVisitors = RightsBoxes(setup.PanelOf(Operators), "operator", "Visitors");
            operatorVisitors[2].Checked = true;
            CheckBox[] supervisorStaff = RightsBoxes(setup.PanelOf(Operators), "supervisor", "Staff");
            supervisorStaff[0].Checked = true;
            Assert.True(VisitAndSave(setup));

            ParkingR2Settings service = ServiceSettings();
            ICPConIOHandling io = new ICPConIOHandling(service, null, new EventQueue<App.Contracts.QueuedEvent>());
            IEnumerable<object> loopInfos = ((System.Collections.IEnumerable)Member(io, "m_lstICPConModuleInfo")).Cast<object>()
                .Where(i => Member(i, "DeploymentKind").ToString() == "AS_LOOP_STATUS_READER");
            Assert.Equal(new[] { "1000002:2:False", "1000003:0:True" }, loopInfos
                .Select(i => Member(i, "ACU") + ":" + Member(i, "CoilIndex") + ":" + Member(i, "ToInside")).OrderBy(s => s));

            ControllerProxy proxy = new ControllerProxy(Path.Combine(m_folder, "accesscontrol.db"));
            try
            {
                WebClientRightsHandling rights = new WebClientRightsHandling(service, new ParkingDataService(proxy, (t, id, type, sub, serial, address, user, card) => { }, () => { }, () => { }));
                Assert.True(rights.UserHasAdjustCounterRights(3, 2));
                Assert.True(rights.UserHasAllowPassingRights(3, 2));
                Assert.True(rights.UserHasAdjustCounterRights(3, 1));
                Assert.True(rights.UserHasViewRights(2, 1));
                Assert.False(rights.UserHasAllowPassingRights(2, 1));
            }
            finally
            {
                proxy.Close();
            }
        }
    }
}
