using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LorvaTro.DAO;
using Net2MgrBase.Controller;
using ParkingControls;
using Parking_R2_Mgr.Resources;

namespace Parking_R2_Mgr.Controller
{
    /// <summary>
    /// The setup program's main window. The buttons along the top show one page at a time: the current page is
    /// deactivated before the next one is activated. Save writes what the pages changed to the settings file the
    /// service reads, and only while every page is valid. Pages that need a higher licence level than the
    /// access-control server grants are concealed: they show their values but cannot be edited or saved.
    /// </summary>
    public class MainParkingR2ConfigFormCtrl
    {
        /// <summary>The data folder holding settings.cfg and accesscontrol.db; Main sets it from its first argument.</summary>
        public static string DataFolder = ".";

        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger("MAIN");

        readonly Form m_form;
        readonly ToolTip m_toolTip;
        readonly SettingsStore m_settings;
        readonly ParkingDataService m_net2;
        readonly List<I_Controller> m_pages = new List<I_Controller>();
        readonly List<Button> m_pageButtons = new List<Button>();
        readonly Button m_btnSave;
        readonly bool m_hasPro;
        I_Controller m_current;

        public Form MainForm { get { return m_form; } }

        public MainParkingR2ConfigFormCtrl()
        {
            m_form = new Form();
            m_form.Text = Lang.applicationText;
            m_form.ClientSize = new Size(900, 620);
            m_toolTip = new ToolTip();
            m_settings = new SettingsStore(DataFolder);
            m_net2 = new ParkingDataService(Path.Combine(DataFolder, "accesscontrol.db"));
            a.LicenceType licence = m_net2.GetLicenceType();
            m_hasPro = licence == a.LicenceType.PRO || licence == a.LicenceType.ULTIMATE;

            FlowLayoutPanel menu = new FlowLayoutPanel();
            menu.Location = new Point(4, 4);
            menu.Size = new Size(892, 60);
            // one row of page buttons, scrolled sideways when they do not fit
            menu.WrapContents = false;
            menu.AutoScroll = true;
            menu.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_form.Controls.Add(menu);
            m_btnSave = new Button();
            m_btnSave.Text = "Save";
            m_btnSave.Location = new Point(787, 591);
            m_btnSave.Size = new Size(75, 23);
            m_btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            m_btnSave.Click += (s, e) => Save();
            m_form.Controls.Add(m_btnSave);

            List<A.AccessLevel> accessLevels = m_net2.GetAccessLevels();
            List<A.AccessLevel> departments = m_net2.GetDepartments();
            Dictionary<int, string> parkingNames = m_settings.GetParkingNames();

            DepartmentAccessLevelRelationCtrl dal = new DepartmentAccessLevelRelationCtrl(m_form, m_settings, m_toolTip);
            dal.OnValidityChanged += HandleValidityChanged;
            dal.OnActivityStartStop += HandleActivityStartStop;
            dal.AllKnownAccessLevels = accessLevels;
            dal.AllDepartmentsWithUserManagement = departments;
            AddPage(menu, dal, Lang.hdrDepALSetup, true);

            AddPage(menu, new GlobalParkingsSettingsCtrl(m_form, m_settings, m_toolTip), Lang.rbxEntranceRegulation, false);

            GuestLicencePlateCtrl guest = new GuestLicencePlateCtrl(m_form, m_settings, m_toolTip);
            guest.OnValidityChanged += HandleValidityChanged;
            guest.AllAccessLevels = accessLevels;
            guest.AllNet2UserFields = m_net2.GetUserFields().Where(f => f != null).Select(f => new FreeExitItem(f)).ToList();
            AddPage(menu, guest, Lang.gbxGuests, true);

            ICPConSelectionCtrl icpCon = new ICPConSelectionCtrl(m_form, m_settings, m_toolTip);
            AddPage(menu, icpCon, Lang.gbxDefineICPCon, false);

            LedScreenSetupCtrl led = new LedScreenSetupCtrl(m_form, m_settings, m_toolTip);
            led.OnValidityChanged += HandleValidityChanged;
            led.ParkingNames = parkingNames;
            foreach (int parkingIdx in parkingNames.Keys)
            {
                led.SetLedScreen(parkingIdx, m_settings.ledScreenConfig(parkingIdx));
            }
            AddPage(menu, led, Lang.ledScreenConfig, true);

            AddPage(menu, new ReportSetupCtrl(m_form, m_settings, m_toolTip), Lang.hdrTickerBoxAndPresence, true);

            TimeManagementCtrl time = new TimeManagementCtrl(m_form, m_settings, m_toolTip, m_net2);
            time.OnValidityChanged += HandleValidityChanged;
            time.OnActivityStartStop += HandleActivityStartStop;
            time.AllParkingDepartments = GetParkingDepartments(parkingNames.Count);
            time.ParkingNames = parkingNames;
            // The service runs as a console program of its own; the setup program sees no state of it.
            time.ParkingServerIsRunning = false;
            time.HandleNet2Connected();
            AddPage(menu, time, Lang.hdrTimemanagementSetup, false);

            // The pages after the parking page follow its parkings; the I/O pages offer the ICP CON page's modules.
            ParkingAreaSetupCtrl areas = new ParkingAreaSetupCtrl(m_form, m_settings, m_toolTip, m_net2);
            AddPage(menu, areas, Lang.hdrParkingAreaSetup, false);
            CounterSettingsCtrl counters = new CounterSettingsCtrl(m_form, m_settings, m_toolTip, m_net2);
            counters.ParkingAreas = areas;
            AddPage(menu, counters, Lang.hdrCompanySettings, false);
            LoopIoRelationsCtrl loops = new LoopIoRelationsCtrl(m_form, m_settings, m_toolTip, m_net2);
            loops.ParkingAreas = areas;
            loops.IcpCon = icpCon;
            AddPage(menu, loops, Lang.loopIoRelHdr, false);
            OperatorRightsCtrl operators = new OperatorRightsCtrl(m_form, m_settings, m_toolTip, m_net2);
            operators.UserManagementAllowed = m_hasPro;
            AddPage(menu, operators, Lang.hdrWebClientOperatorRights, false);
            IoBoardMappingCtrl openings = new IoBoardMappingCtrl(m_form, m_settings, m_toolTip, m_net2);
            openings.ParkingAreas = areas;
            openings.Counters = counters;
            openings.IcpCon = icpCon;
            AddPage(menu, openings, Lang.depIoRelHdr, false);
            LampSettingsCtrl lamps = new LampSettingsCtrl(m_form, m_settings, m_toolTip, m_net2);
            lamps.ParkingAreas = areas;
            lamps.Counters = counters;
            lamps.IcpCon = icpCon;
            AddPage(menu, lamps, Lang.hdrIOParkingFull, false);
            DepartmentMonitorCtrl monitors = new DepartmentMonitorCtrl(m_form, m_settings, m_toolTip, m_net2);
            monitors.OnValidityChanged += HandleValidityChanged;
            AddPage(menu, monitors, Lang.hdrNet2EntryMonitorSettings, false);
            CameraSettingsCtrl cameras = new CameraSettingsCtrl(m_form, m_settings, m_toolTip);
            cameras.ParkingAreas = areas;
            AddPage(menu, cameras, Lang.hdrANPRCameraSupport, true);
            AddPage(menu, new FloorPlanCtrl(m_form, m_settings, m_toolTip), Lang.hdrFloorPlan, true);

            for (int i = 0; i < m_pages.Count; i++)
            {
                m_pages[i].Init();
                PanelOf(i).Enabled = !m_pages[i].MustBeConcealed;
            }
            ShowPage(0);
        }

        /// <summary>
        /// Pro pages are concealed below the Pro licence level, which only the access-control server grants.
        /// </summary>
        void AddPage(FlowLayoutPanel menu, I_Controller page, string title, bool needsPro)
        {
            page.MustBeConcealed = needsPro && !m_hasPro;
            int index = m_pages.Count;
            m_pages.Add(page);
            Button button = new Button();
            button.Text = title;
            button.AutoSize = true;
            button.Font = new Font(button.Font.FontFamily, 7.5f);
            button.Margin = new Padding(2);
            button.Click += (s, e) => ShowPage(index);
            menu.Controls.Add(button);
            m_pageButtons.Add(button);
        }

        /// <summary>
        /// Every controller adds its panel to the form; it is found again by its position among them.
        /// </summary>
        public Control PanelOf(int index)
        {
            return m_form.Controls.Cast<Control>().Where(c => c is UserControl).ElementAt(index);
        }

        public void ShowPage(int index)
        {
            if (m_current != null)
            {
                m_current.DeActivate();
            }
            m_current = m_pages[index];
            m_current.Activate();
            for (int i = 0; i < m_pageButtons.Count; i++)
            {
                m_pageButtons[i].Font = new Font(m_pageButtons[i].Font, i == index ? FontStyle.Bold : FontStyle.Regular);
            }
            UpdateSaveEnabled();
        }

        /// <summary>
        /// Writes every changed page to the settings file; refused while any page is invalid.
        /// </summary>
        public bool Save()
        {
            if (!m_pages.All(p => p.IsValid()))
            {
                m_logger.Info("Save refused: a page is not valid");
                return false;
            }
            foreach (I_Controller page in m_pages.Where(p => p.IsChanged()))
            {
                page.WriteSettings();
            }
            m_settings.Save();
            UpdateSaveEnabled();
            return true;
        }

        /// <summary>
        /// The departments counted in each parking, from the counters the access-control server keeps.
        /// </summary>
        Dictionary<int, List<A.AccessLevel>> GetParkingDepartments(int numParkings)
        {
            DictParkingCounterInfo dictPci = m_net2.GetParkingCounterInfo(m_settings.DatabaseName);
            Dictionary<int, List<A.AccessLevel>> departments = new Dictionary<int, List<A.AccessLevel>>();
            for (int i = 0; i < numParkings; i++)
            {
                departments[i] = dictPci.ContainsKey(i)
                    ? dictPci[i].Select(pci => new A.AccessLevel(pci.DepartmentId, pci.DepartmentName)).ToList()
                    : new List<A.AccessLevel>();
            }
            return departments;
        }

        void HandleValidityChanged(object sender, bool valid)
        {
            UpdateSaveEnabled();
        }

        void HandleActivityStartStop(object sender, bool busy)
        {
            m_form.Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
        }

        void UpdateSaveEnabled()
        {
            m_btnSave.Enabled = m_pages.All(p => p.IsValid());
        }
    }
}
