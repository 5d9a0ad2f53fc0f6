using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorvaTro.DAO;
using Net2MgrBase.Controller;
using ParkingControls;

namespace Parking_R2_Mgr.Controller
{
    /// <summary>
    /// Controller for the department counters page: per parking, the departments it counts and the most cars each
    /// may park. Stored, like the maximum stay, as the persistent item DictParkingCounterInfo under the service's
    /// store key in the access-control server; the present counts and the maximum stay stored there are kept.
    /// </summary>
    class CounterSettingsCtrl : I_Controller
    {
        CounterSettingsPanel m_panel;
        SettingsStore m_settings;
        ParkingDataService m_net2;
        List<AccessLevel> m_departments;
        int m_numParkings;
        string m_parkingNames;
        string m_stored;

        public bool MustBeConcealed { get; set; }

        /// <summary>The parking page, whose parkings this page follows.</summary>
        public ParkingAreaSetupCtrl ParkingAreas { private get; set; }

        /// <summary>The departments and limits of each parking as the page now shows them.</summary>
        public DictParkingCounterInfo ParkingCounters { get { return Shown(); } }

        public CounterSettingsCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip, ParkingDataService net2)
        {
            m_settings = settings;
            m_net2 = net2;
            m_panel = new CounterSettingsPanel(tooltip);
            baseForm.Controls.Add(m_panel);
            m_panel.Location = new Point(38, 68);
            m_panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_panel.Visible = false;
        }

        public void Init()
        {
            m_departments = m_net2.GetDepartments();
            Build(m_net2.GetParkingCounterInfo(m_settings.DatabaseName));
            m_stored = State();
        }

        /// <summary>
        /// The panel builds one block per key 0..Count-1: a parking without stored counters gets an empty list,
        /// so that every parking of the parking page has its block.
        /// </summary>
        void Build(DictParkingCounterInfo counters)
        {
            Dictionary<int, string> names = ParkingAreas.ParkingNames;
            DictParkingCounterInfo shown = new DictParkingCounterInfo();
            for (int i = 0; i < names.Count; i++)
            {
                shown.Add(i, counters.ContainsKey(i) ? counters[i] : new List<ParkingCounterInfo>());
            }
            m_numParkings = names.Count;
            m_parkingNames = string.Join("|", names.Values);
            m_panel.BuildPanels(m_departments, shown);
            m_panel.ApplyPanelHeaders(names);
        }

        DictParkingCounterInfo Shown()
        {
            DictParkingCounterInfo shown = new DictParkingCounterInfo();
            for (int i = 0; i < m_numParkings; i++)
            {
                shown.Add(i, m_panel.GetCountersForPanel(i));
            }
            return shown;
        }

        public void Activate()
        {
            if (ParkingAreas.ParkingNames.Count != m_numParkings || string.Join("|", ParkingAreas.ParkingNames.Values) != m_parkingNames)
            {
                Build(Shown());
            }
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

        /// <summary>What the server holds for a department (present count, maximum stay, ...) stays; the limit is the page's.</summary>
        public void WriteSettings()
        {
            DictParkingCounterInfo stored = m_net2.GetParkingCounterInfo(m_settings.DatabaseName);
            DictParkingCounterInfo counters = Shown();
            foreach (KeyValuePair<int, List<ParkingCounterInfo>> parking in counters)
            {
                foreach (ParkingCounterInfo pci in parking.Value)
                {
                    ParkingCounterInfo old = stored.ContainsKey(parking.Key) ? stored[parking.Key].FirstOrDefault(x => x.DepartmentId == pci.DepartmentId) : null;
                    if (old != null)
                    {
                        pci.CurrentlyPresent = old.CurrentlyPresent;
                        pci.MinAllowed = old.MinAllowed;
                        pci.ElevatorStatus = old.ElevatorStatus;
                        pci.MaxAllowedPresenceTimeInMinutes = old.MaxAllowedPresenceTimeInMinutes;
                    }
                }
            }
            m_net2.SetPersistentItem(m_settings.DatabaseName, DictParkingCounterInfo.ClassName, counters);
            m_stored = State();
        }

        string State()
        {
            return string.Join("|", Shown().Select(p => p.Key + ":" + string.Join(",", p.Value.Select(c => c.DepartmentId + "=" + c.MaxAllowed))));
        }
    }
}
