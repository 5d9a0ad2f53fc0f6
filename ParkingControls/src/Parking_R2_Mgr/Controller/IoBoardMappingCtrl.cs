using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorvaTro.DAO;
using Net2MgrBase.Controller;
using ParkingControls;
using Parking_R2_Mgr.DAO;

namespace Parking_R2_Mgr.Controller
{
    /// <summary>
    /// Controller for the remote opening page: per parking, department and reader, the board input whose signal
    /// opens that reader's barrier for the department. Stored as the keys the service's I/O handling reads, the ACU
    /// serial as value: built-in board ZIO_{parking}_{board address}_{input}_{department}_{IN|OUT}_{reader id},
    /// ICP CON module ICPD_{type}_{parking}_{address}_{input}_{department}_{IN|OUT}_0_{port}.
    /// </summary>
    class IoBoardMappingCtrl : I_Controller
    {
        IoBoardMappingPanel m_panel;
        SettingsStore m_settings;
        ParkingDataService m_net2;
        List<MgrIOBoard> m_boards;
        Dictionary<int, Dictionary<ParkingCounterInfo, List<ParkingDeviceRecord>>> m_parkings;
        string m_shown;
        string m_stored;

        public bool MustBeConcealed { get; set; }

        /// <summary>The parking page, whose entrances and exits this page follows.</summary>
        public ParkingAreaSetupCtrl ParkingAreas { private get; set; }

        /// <summary>The counters page, whose departments of each parking this page follows.</summary>
        public CounterSettingsCtrl Counters { private get; set; }

        /// <summary>The ICP CON page, whose modules are boards here.</summary>
        public ICPConSelectionCtrl IcpCon { private get; set; }

        public IoBoardMappingCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip, ParkingDataService net2)
        {
            m_settings = settings;
            m_net2 = net2;
            m_panel = new IoBoardMappingPanel(tooltip);
            baseForm.Controls.Add(m_panel);
            m_panel.Location = new Point(38, 68);
            m_panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_panel.Visible = false;
        }

        public void Init()
        {
            // IcpCon must be set and its modules loaded first, because the boards list includes
            // them.
            m_boards = ParkingSetupData.IoBoards(m_net2, IcpCon.AllICPConModules);
            // Both sections go into one map. Add throws on a key present in both, and
            // WriteSettings keeps them apart by prefix.
            Dictionary<string, string> entries = m_settings.DisplaySettings();
            foreach (KeyValuePair<string, string> entry in m_settings.LprSettings())
            {
                entries.Add(entry.Key, entry.Value);
            }
            Load(entries);
            m_stored = State();
        }

        /// <summary>What the rows are built from: each parking's departments (counters page) and readers (parking page).</summary>
        Dictionary<int, Dictionary<ParkingCounterInfo, List<ParkingDeviceRecord>>> Parkings()
        {
            DictParkingCounterInfo counters = Counters.ParkingCounters;
            // Parkings without counters get no rows. Every department of a parking shares that
            // parking's device list.
            return ParkingAreas.ParkingDevices.Where(p => counters.ContainsKey(p.Key)).ToDictionary(p => p.Key,
                p => counters[p.Key].ToDictionary(c => c, c => p.Value));
        }

        static string Describe(Dictionary<int, Dictionary<ParkingCounterInfo, List<ParkingDeviceRecord>>> parkings)
        {
            return string.Join("|", parkings.Select(p => p.Key + ":" + string.Join(",", p.Value.Keys.Select(c => c.DepartmentId))
                + ":" + string.Join(",", p.Value.Values.FirstOrDefault()?.Select(d => d.DoorName + ParkingSetupData.Reader(d, true) + ParkingSetupData.Reader(d, false)) ?? new string[0])));
        }

        void Load(Dictionary<string, string> entries)
        {
            m_parkings = Parkings();
            // This snapshot lets Activate tell whether the parkings, departments or readers have
            // changed since the last load.
            m_shown = Describe(m_parkings);
            m_panel.SetDepartmentNames(ParkingAreas.ParkingNames);
            m_panel.Populate(m_parkings, m_boards);
            foreach (KeyValuePair<string, string> entry in entries)
            {
                string[] parts = entry.Key.Split('_');
                bool builtIn = parts[0] == "ZIO";
                // ZIO_1_5_2_12_IN_3 gives parking 1, board address "5", input 2, department 12,
                // entrance. ICPD keys have one extra leading part and carry the port in part 8.
                // Built-in boards are looked up with port 0.
                int parking = int.Parse(builtIn ? parts[1] : parts[2]);
                MgrIOBoard board = ParkingSetupData.FindBoard(m_boards, builtIn ? parts[2] : parts[3], builtIn ? 0 : int.Parse(parts[8]));
                int input = int.Parse(builtIn ? parts[3] : parts[4]);
                int department = int.Parse(builtIn ? parts[4] : parts[5]);
                bool entrance = (builtIn ? parts[5] : parts[6]) == "IN";
                ParkingDeviceRecord device = m_parkings.ContainsKey(parking)
                    ? m_parkings[parking].Values.SelectMany(d => d).FirstOrDefault(d => d.SerialNumber == int.Parse(entry.Value)) : null;
                KeyValuePair<int, string>? reader = device == null ? null : ParkingSetupData.Reader(device, entrance);
                // Entries naming an unknown board, a reader no longer present, or an input past
                // the board's count are skipped. They are gone after the next write.
                if (board == null || !reader.HasValue || input >= board.NumInputs)
                {
                    continue;
                }
                MgrAccessIOBoard selected = new MgrAccessIOBoard(board);
                selected.AddAccessIOInfo(parking, input, device.SerialNumber, reader.Value.Key, department, entrance);
                m_panel.SelectBoard(parking, selected, reader.Value.Value);
            }
        }

        /// <summary>The keys the page stores: each department's reader row with a board and an input.</summary>
        Dictionary<string, string> Entries()
        {
            Dictionary<string, string> entries = new Dictionary<string, string>();
            foreach (KeyValuePair<int, Dictionary<ParkingCounterInfo, List<ParkingDeviceRecord>>> parking in m_parkings)
            {
                foreach (KeyValuePair<ParkingCounterInfo, List<ParkingDeviceRecord>> department in parking.Value)
                {
                    foreach (ParkingDeviceRecord device in department.Value)
                    {
                        foreach (bool entrance in new[] { true, false })
                        {
                            KeyValuePair<int, string>? reader = ParkingSetupData.Reader(device, entrance);
                            if (!reader.HasValue)
                            {
                                continue;
                            }
                            int departmentId = department.Key.DepartmentId;
                            string boardName = m_panel.GetBoardName(parking.Key, departmentId, reader.Value.Value);
                            int input = m_panel.GetCoilIndexFor(parking.Key, departmentId, reader.Value.Value);
                            // The first board in the list is never matched here.
                            MgrIOBoard board = m_boards.Skip(1).FirstOrDefault(b => b.BoardName == boardName);
                            if (board == null || input < 0)
                            {
                                continue;
                            }
                            string direction = entrance ? "IN" : "OUT";
                            string key = board.IsZallerenIOBoard
                                ? string.Format("ZIO_{0}_{1}_{2}_{3}_{4}_{5}", parking.Key, board.UniqueAddress, input, departmentId, direction, reader.Value.Key)
                                : string.Format("ICPD_{0}_{1}_{2}_{3}_{4}_{5}_0_{6}", board.ModuleType, parking.Key, board.UniqueAddress, input, departmentId, direction, board.PortNumber);
                            // Two rows that yield the same key leave only the last device's
                            // serial.
                            entries[key] = device.SerialNumber.ToString();
                        }
                    }
                }
            }
            return entries;
        }

        public void Activate()
        {
            if (Describe(Parkings()) != m_shown)
            {
                // Reloading from the panel's current keys keeps the choices across a change of
                // parkings. Rows that no longer exist are dropped.
                Load(Entries());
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

        public void WriteSettings()
        {
            Dictionary<string, string> entries = Entries();
            // The prefixes send each key back to the section Init reads it from.
            m_settings.DisplaySettings(ParkingSetupData.Section(entries, "ZIO_"));
            m_settings.LprSettings(ParkingSetupData.Section(entries, "ICPD_"));
            m_stored = State();
        }

        string State()
        {
            return ParkingSetupData.EntriesText(Entries());
        }
    }
}
