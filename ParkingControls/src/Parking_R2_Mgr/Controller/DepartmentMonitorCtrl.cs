using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Net2MgrBase.Controller;
using ParkingControls;
using Parking_R2_Mgr.DAO;

namespace Parking_R2_Mgr.Controller
{
    /// <summary>
    /// Controller for the intercom monitors page: whether intercom (entry panel) calls open the barriers, and per
    /// department the monitor whose calls count for it (0: none). Stored as UnregulatedAccess and the keys
    /// MON_{row}_{department} = monitor id that the service reads (a monitor id may serve one department only).
    /// </summary>
    class DepartmentMonitorCtrl : I_Controller
    {
        const string MonitorKeyFmt = "MON_{0}_{1}";

        DepartmentMonitorPanel m_panel;
        SettingsStore m_settings;
        ParkingDataService m_net2;
        string m_stored;
        bool m_valid = true;

        public bool MustBeConcealed { get; set; }
        public event BoolValueChangeHandler OnValidityChanged;

        public DepartmentMonitorCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip, ParkingDataService net2)
        {
            m_settings = settings;
            m_net2 = net2;
            m_panel = new DepartmentMonitorPanel(tooltip);
            m_panel.AddMonitorChanged(HandleMonitorChanged);
            baseForm.Controls.Add(m_panel);
            m_panel.Location = new Point(38, 68);
            m_panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_panel.Visible = false;
        }

        public void Init()
        {
            Dictionary<int, int> monitorByDepartment = new Dictionary<int, int>();
            foreach (KeyValuePair<string, string> entry in m_settings.CardReaderSettings())
            {
                // The third part of the key is the department id, so MON_0_12 = 4 gives department
                // 12 monitor 4. If a department appears twice, the last entry wins. The row part
                // is ignored.
                monitorByDepartment[int.Parse(entry.Key.Split('_')[2])] = int.Parse(entry.Value);
            }
            int monitor;
            m_panel.SetDepartmentMonitors(m_net2.GetDepartments().Select(d => new DepartmentMonitorId(d.Id, d.Name,
                monitorByDepartment.TryGetValue(d.Id, out monitor) ? monitor : 0)).ToList());
            m_panel.SetEnableChecked(m_settings.UnregulatedAccess());
            // The baseline is taken after the panel is filled, including the checkbox.
            m_stored = State();
        }

        void HandleMonitorChanged(object sender, EventArgs e)
        {
            // Monitor 0 is left out, so any number of departments may have none. Monitors 3, 0, 3
            // are invalid; 3, 0, 0 are valid.
            List<int> monitors = m_panel.GetDepartmentMonitors().Where(m => m.MonitorId > 0).Select(m => m.MonitorId).ToList();
            bool valid = monitors.Distinct().Count() == monitors.Count;
            // The event fires only when validity flips, not on every edit.
            if (valid != m_valid)
            {
                m_valid = valid;
                OnValidityChanged?.Invoke(this, valid);
            }
        }

        Dictionary<string, string> Entries()
        {
            // The row index counts only departments with a monitor, so rows run from 0 without
            // gaps. Departments 12 (monitor 4), 15 (none) and 20 (monitor 5) give MON_0_12 = 4 and
            // MON_1_20 = 5.
            return m_panel.GetDepartmentMonitors().Where(m => m.MonitorId > 0).Select((m, i) => new { m, i })
                .ToDictionary(x => string.Format(MonitorKeyFmt, x.i, x.m.DepartmentId), x => x.m.MonitorId.ToString());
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

        /// <summary>The service maps each monitor to one department: a monitor id given twice is refused.</summary>
        public bool IsValid()
        {
            return m_valid;
        }

        public void WriteSettings()
        {
            m_settings.CardReaderSettings(Entries());
            m_settings.UnregulatedAccess(m_panel.GetEnableChecked());
            m_stored = State();
        }

        string State()
        {
            // The checkbox is part of the state, so toggling it alone marks the page as changed.
            return m_panel.GetEnableChecked() + "|" + string.Join("|", Entries().Select(e => e.Key + "=" + e.Value));
        }
    }
}
