using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorvaTro.DAO;
using Net2MgrBase.Controller;
using ParkingControls;
using Parking_R2_Mgr.DAO;
using Parking_R2_Mgr.Resources;

namespace Parking_R2_Mgr.Controller
{
    /// <summary>
    /// Controller for the "parking full" lamps page: per parking, a lamp output for each entrance that lights while
    /// the parking is full (with its lamp-on time), or else a lamp output per department. Stored as the keys the
    /// service's I/O handling reads, the department id as value (-ACU serial for an entrance's lamp): built-in board
    /// ZFULL_{parking}_{board address}_{output}, ICP CON module ICPL_{type}_{parking}_{address}_{coil}_{port};
    /// the lamp-on time as L_{parking} = seconds.
    /// </summary>
    class LampSettingsCtrl : I_Controller
    {
        const string LampOnTimeKeyFmt = "L_{0}";

        LampSettingsPanel m_panel;
        SettingsStore m_settings;
        ParkingDataService m_net2;
        List<MgrIOBoard> m_boards;
        Dictionary<int, Dictionary<AccessLevel, OutputIOBoard>> m_entranceLamps;
        Dictionary<int, Dictionary<AccessLevel, OutputIOBoard>> m_departmentLamps;
        Dictionary<int, int> m_lampOnTimes;
        string m_shown;
        string m_stored;

        public bool MustBeConcealed { get; set; }

        /// <summary>The parking page, whose parkings and entrances this page follows.</summary>
        public ParkingAreaSetupCtrl ParkingAreas { private get; set; }

        /// <summary>The counters page, whose departments of each parking this page follows.</summary>
        public CounterSettingsCtrl Counters { private get; set; }

        /// <summary>The ICP CON page, whose modules are boards here.</summary>
        public ICPConSelectionCtrl IcpCon { private get; set; }

        public LampSettingsCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip, ParkingDataService net2)
        {
            m_settings = settings;
            m_net2 = net2;
            m_panel = new LampSettingsPanel(tooltip);
            baseForm.Controls.Add(m_panel);
            m_panel.Location = new Point(38, 68);
            m_panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_panel.Visible = false;
        }

        public void Init()
        {
            // Load gives every lamp m_boards[0] as its default, so the list must hold at least one
            // board.
            m_boards = ParkingSetupData.IoBoards(m_net2, IcpCon.AllICPConModules);
            Dictionary<string, string> entries = m_settings.NotificationSettings();
            // All three sections go into one map. Add throws on a key present in two of them.
            foreach (KeyValuePair<string, string> entry in m_settings.EntranceSettings().Concat(m_settings.OverrideSettings()))
            {
                entries.Add(entry.Key, entry.Value);
            }
            Load(entries);
            m_stored = State();
        }

        /// <summary>Per parking, the entrances (keyed -ACU serial) and the counted departments.</summary>
        Dictionary<int, List<AccessLevel>[]> Outputs()
        {
            DictParkingCounterInfo counters = Counters.ParkingCounters;
            // An entrance is keyed by the negated ACU serial, so serial 1234 becomes -1234. Load
            // tells entrances from department ids by this sign. Only devices with an entry-side
            // reader get a lamp.
            return ParkingAreas.ParkingDevices.ToDictionary(p => p.Key, p => new[] {
                p.Value.Where(d => ParkingSetupData.Reader(d, true).HasValue).Select(d => new AccessLevel(-d.SerialNumber, ParkingSetupData.Reader(d, true).Value.Value)).ToList(),
                counters.ContainsKey(p.Key) ? counters[p.Key].Select(c => new AccessLevel(c.DepartmentId, c.DepartmentName)).ToList() : new List<AccessLevel>() });
        }

        static string Describe(Dictionary<int, List<AccessLevel>[]> outputs)
        {
            // Both entrance and department ids are listed, so a new entrance or department
            // triggers a reload.
            return string.Join("|", outputs.Select(p => p.Key + ":" + string.Join(",", p.Value[0].Concat(p.Value[1]).Select(a => a.Id))));
        }

        /// <summary>Every dictionary holds the keys 0..n-1; the panel rebuilds when ActiveOutputs is set, so that comes last.</summary>
        void Load(Dictionary<string, string> entries)
        {
            Dictionary<int, List<AccessLevel>[]> outputs = Outputs();
            m_shown = Describe(outputs);
            m_entranceLamps = outputs.ToDictionary(p => p.Key, p => p.Value[0].ToDictionary(a => a, a => new OutputIOBoard(m_boards[0])));
            m_departmentLamps = outputs.ToDictionary(p => p.Key, p => p.Value[1].ToDictionary(a => a, a => new OutputIOBoard(m_boards[0])));
            // 0 means no lamp-on time, and Entries then writes no L_ key.
            m_lampOnTimes = outputs.ToDictionary(p => p.Key, p => 0);
            foreach (KeyValuePair<string, string> entry in entries)
            {
                string[] parts = entry.Key.Split('_');
                if (parts[0] == "L")
                {
                    int parkingIdx = int.Parse(parts[1]);
                    // An on-time for a parking not on the page is ignored.
                    if (m_lampOnTimes.ContainsKey(parkingIdx))
                    {
                        m_lampOnTimes[parkingIdx] = int.Parse(entry.Value);
                    }
                    continue;
                }
                bool builtIn = parts[0] == "ZFULL";
                int parking = int.Parse(builtIn ? parts[1] : parts[2]);
                // An ICPL key carries the port in part 5. Built-in boards are looked up with port
                // 0.
                MgrIOBoard board = ParkingSetupData.FindBoard(m_boards, builtIn ? parts[2] : parts[3], builtIn ? 0 : int.Parse(parts[5]));
                int output = int.Parse(builtIn ? parts[3] : parts[4]);
                int id = int.Parse(entry.Value);
                // Both lamp dictionaries share the same parking keys, so checking one covers both.
                if (board == null || !m_entranceLamps.ContainsKey(parking) || output >= board.NumOutputs)
                {
                    continue;
                }
                Dictionary<AccessLevel, OutputIOBoard> lamps = id < 0 ? m_entranceLamps[parking] : m_departmentLamps[parking];
                // An id that is no longer on the page matches nothing, and that lamp is dropped.
                AccessLevel key = lamps.Keys.FirstOrDefault(a => a.Id == id);
                if (key != null)
                {
                    lamps[key] = new OutputIOBoard(board, output);
                }
            }
            m_panel.IoBoards = m_boards;
            m_panel.OutputsByCompany = m_entranceLamps;
            m_panel.LampOnTimes = m_lampOnTimes;
            m_panel.ActiveOutputs = m_departmentLamps;
            m_panel.SetCompanyTitles(ParkingAreas.ParkingNames);
        }

        /// <summary>The keys the page stores; the panel changes the lamp outputs and on-times it was given in place.</summary>
        Dictionary<string, string> Entries()
        {
            Dictionary<string, string> entries = new Dictionary<string, string>();
            foreach (int parking in m_entranceLamps.Keys)
            {
                foreach (KeyValuePair<AccessLevel, OutputIOBoard> lamp in m_entranceLamps[parking].Concat(m_departmentLamps[parking]))
                {
                    MgrIOBoard board = lamp.Value.IOBoard;
                    // Lamps left unconnected or without an output are not stored.
                    if (board == null || board.BoardName == Lang.notConnected || lamp.Value.CoilIndex < 0)
                    {
                        continue;
                    }
                    string key = board.IsZallerenIOBoard
                        ? string.Format("ZFULL_{0}_{1}_{2}", parking, board.UniqueAddress, lamp.Value.CoilIndex)
                        : string.Format("ICPL_{0}_{1}_{2}_{3}_{4}", board.ModuleType, parking, board.UniqueAddress, lamp.Value.CoilIndex, board.PortNumber);
                    // The entrance of ACU 1234 on built-in board address 5, output 2, in parking 0
                    // gives ZFULL_0_5_2 = -1234. Two lamps on one output leave only the last id.
                    entries[key] = lamp.Key.Id.ToString();
                }
                if (m_lampOnTimes[parking] > 0)
                {
                    entries[string.Format(LampOnTimeKeyFmt, parking)] = m_lampOnTimes[parking].ToString();
                }
            }
            return entries;
        }

        public void Activate()
        {
            if (Describe(Outputs()) != m_shown)
            {
                // Reloading from the current keys keeps lamp choices and on-times across a change
                // of parkings or departments.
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
            // Each prefix goes back to the section Init reads it from.
            m_settings.NotificationSettings(ParkingSetupData.Section(entries, "ZFULL_"));
            m_settings.EntranceSettings(ParkingSetupData.Section(entries, "ICPL_"));
            m_settings.OverrideSettings(ParkingSetupData.Section(entries, "L_"));
            m_stored = State();
        }

        string State()
        {
            return ParkingSetupData.EntriesText(Entries());
        }
    }
}
