using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorvaTro.DAO;
using Net2Base.DAO;
using Net2MgrBase.Controller;
using ParkingControls;
using Parking_R2_Mgr.DAO;

namespace Parking_R2_Mgr.Controller
{
    /// <summary>
    /// Controller for the parking areas page: one group per parking with its name, the readers that are its
    /// entrances and exits, and the time its counters are cleared. Stored as the parking names, the entrance and
    /// exit reader lists (reader peripheral ids) and the auto-clear keys C_{parking}_{hour}_{minute} = true|false.
    /// </summary>
    class ParkingAreaSetupCtrl : I_Controller
    {
        const string AutoClearKeyFmt = "C_{0}_{1}_{2}";

        ParkingAreaSetupControl m_panel;
        SettingsStore m_settings;
        ParkingDataService m_net2;
        List<ParkingDeviceRecord> m_devices;
        string m_stored;

        public bool MustBeConcealed { get; set; }

        /// <summary>The parkings as the page now shows them: index to name.</summary>
        public Dictionary<int, string> ParkingNames { get { return m_panel.GetAreaNameMap(); } }

        /// <summary>The parkings as the page now shows them: index to the devices with an entrance or exit there.</summary>
        public Dictionary<int, List<ParkingDeviceRecord>> ParkingDevices { get { return m_panel.BuildDeviceRecordMap(); } }

        public ParkingAreaSetupCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip, ParkingDataService net2)
        {
            m_settings = settings;
            m_net2 = net2;
            m_panel = new ParkingAreaSetupControl(tooltip);
            m_panel.AddParkingRequested += HandleAddParkingRequested;
            baseForm.Controls.Add(m_panel);
            m_panel.Location = new Point(38, 68);
            m_panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_panel.Visible = false;
        }

        /// <summary>
        /// Every group gets the same devices in the same order (the panel matches readers across groups by row),
        /// each group its own copies, marked with that parking's entrances and exits. Groups are added 0, 1, ...
        /// </summary>
        public void Init()
        {
            m_devices = ParkingSetupData.AllDevices(m_net2);
            Dictionary<int, string> names = m_settings.GetParkingNames();
            if (names.Count == 0)
            {
                names.Add(0, m_settings.AreaNameFor(0));
            }
            foreach (KeyValuePair<int, string> parking in names)
            {
                m_panel.AddParkingGroup(ParkingSetupData.MarkParking(m_devices, m_settings, parking.Key), parking.Key, parking.Value);
            }
            Dictionary<int, ParkingAutoClearInfo> autoClear = new Dictionary<int, ParkingAutoClearInfo>();
            foreach (KeyValuePair<string, string> entry in m_settings.ServerOptions())
            {
                string[] parts = entry.Key.Split('_');
                ParkingAutoClearInfo info = new ParkingAutoClearInfo();
                info.ParkingIndex = int.Parse(parts[1]);
                info.AutoClearTime = new Time(int.Parse(parts[2]), int.Parse(parts[3]));
                info.Enabled = "true".Equals(entry.Value, StringComparison.OrdinalIgnoreCase);
                autoClear[info.ParkingIndex] = info;
            }
            m_panel.AutoClearSettings = autoClear;
            m_stored = State();
        }

        void HandleAddParkingRequested(object sender, EventArgs e)
        {
            ParkingNameDialog dialog = new ParkingNameDialog("");
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                AddParking(dialog.EnteredName);
            }
        }

        /// <summary>A new parking, next index, with none of the readers marked.</summary>
        public void AddParking(string name)
        {
            m_panel.AddParkingGroup(m_devices.Select(d => d.GetClone()).ToList(), m_panel.GroupCount, name);
        }

        public void Activate()
        {
            m_panel.Visible = true;
        }

        public void DeActivate()
        {
            m_panel.Visible = false;
        }

        public bool IsChanged()
        {
            return State() != m_stored;
        }

        public bool IsValid()
        {
            return true;
        }

        public void WriteSettings()
        {
            m_settings.AreaNames(ParkingNames);
            foreach (KeyValuePair<int, List<ParkingDeviceRecord>> parking in ParkingDevices)
            {
                m_settings.AreaEntranceControllers(parking.Key, Readers(parking.Value, true));
                m_settings.AreaExitControllers(parking.Key, Readers(parking.Value, false));
            }
            m_settings.ServerOptions(AutoClearEntries());
            m_stored = State();
        }

        static List<int> Readers(List<ParkingDeviceRecord> devices, bool entrance)
        {
            return devices.Select(d => ParkingSetupData.Reader(d, entrance)).Where(r => r.HasValue).Select(r => r.Value.Key).ToList();
        }

        Dictionary<string, string> AutoClearEntries()
        {
            return m_panel.AutoClearSettings.Values.ToDictionary(
                a => string.Format(AutoClearKeyFmt, a.ParkingIndex, a.AutoClearTime.Hour, a.AutoClearTime.Min),
                a => a.Enabled ? "true" : "false");
        }

        /// <summary>What the page would store, as one text to compare with what it stored last.</summary>
        string State()
        {
            return string.Join("|", ParkingNames.Select(n => n.Key + "=" + n.Value))
                + string.Join("|", ParkingDevices.Select(p => p.Key + ":" + string.Join(",", Readers(p.Value, true)) + "/" + string.Join(",", Readers(p.Value, false))))
                + string.Join("|", AutoClearEntries().Select(a => a.Key + "=" + a.Value));
        }
    }
}
