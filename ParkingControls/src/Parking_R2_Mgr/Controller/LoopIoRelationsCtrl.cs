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
    /// Controller for the detection loops page: per parking reader, the board input of its loop (outside the
    /// entrance, inside the exit). Stored as the keys the service's I/O handling reads, the ACU serial as value:
    /// built-in board ZLOOP_{board address}_{reader id}_{IN|OUT}_{input}, ICP CON module
    /// ICPLOOP_{type}_{address}_{parking}_{IN|OUT}_{input}_{port} (IN the inside loop, OUT the outside loop).
    /// </summary>
    class LoopIoRelationsCtrl : I_Controller
    {
        LoopIoRelationsView m_panel;
        SettingsStore m_settings;
        ParkingDataService m_net2;
        List<MgrIOBoard> m_boards;
        Dictionary<int, List<ParkingDeviceRecord>> m_devices;
        string m_parkings;
        string m_stored;

        public bool MustBeConcealed { get; set; }

        /// <summary>The parking page, whose entrances and exits this page follows.</summary>
        public ParkingAreaSetupCtrl ParkingAreas { private get; set; }

        /// <summary>The ICP CON page, whose modules are boards here.</summary>
        public ICPConSelectionCtrl IcpCon { private get; set; }

        public LoopIoRelationsCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip, ParkingDataService net2)
        {
            m_settings = settings;
            m_net2 = net2;
            m_panel = new LoopIoRelationsView(tooltip);
            baseForm.Controls.Add(m_panel);
            m_panel.Location = new Point(38, 68);
            m_panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_panel.Visible = false;
        }

        public void Init()
        {
            // IcpCon and ParkingAreas must be set before Init. The main window adds this page
            // after both, so their Init has already run.
            m_boards = ParkingSetupData.IoBoards(m_net2, IcpCon.AllICPConModules);
            Dictionary<string, string> entries = m_settings.SecuritySettings();
            foreach (KeyValuePair<string, string> entry in m_settings.ShiftSettings())
            {
                // Add throws ArgumentException if a key appears in both sections.
                entries.Add(entry.Key, entry.Value);
            }
            Load(entries);
            // The baseline is taken after the load, so entries skipped by Load do not count as a
            // change.
            m_stored = State();
        }

        /// <summary>Builds the rows for the parkings the parking page shows, then selects each stored loop input.</summary>
        void Load(Dictionary<string, string> entries)
        {
            m_devices = ParkingAreas.ParkingDevices;
            m_parkings = Parkings();
            m_panel.HeaderTexts = ParkingAreas.ParkingNames;
            m_panel.Load(m_devices, m_boards);
            foreach (KeyValuePair<string, string> entry in entries)
            {
                string[] parts = entry.Key.Split('_');
                // Take the built-in key "ZLOOP_3_12_IN_2": it gives board address 3, reader 12,
                // direction IN, input 2 and port 0. An ICP CON key takes the address from part 2,
                // the direction from part 4, the input from part 5 and the port from part 6.
                bool builtIn = parts[0] == "ZLOOP";
                MgrIOBoard board = ParkingSetupData.FindBoard(m_boards, builtIn ? parts[1] : parts[2], builtIn ? 0 : int.Parse(parts[6]));
                int input = int.Parse(builtIn ? parts[4] : parts[5]);
                // Key parts and values must be numeric where parsed. int.Parse throws
                // FormatException otherwise, and that stops the whole load.
                ParkingDeviceRecord device = m_devices.SelectMany(p => p.Value).FirstOrDefault(d => d.SerialNumber == int.Parse(entry.Value));
                // An entry whose board, ACU or input no longer exists is skipped, so the next save
                // drops it.
                if (board == null || device == null || input >= board.NumInputs)
                {
                    continue;
                }
                // An OUT key belongs to the entrance reader, which is the same direction Entries
                // writes.
                KeyValuePair<int, string>? reader = ParkingSetupData.Reader(device, (builtIn ? parts[3] : parts[4]) == "OUT");
                if (reader.HasValue)
                {
                    m_panel.SetSelectedBoard(device.DoorName, reader.Value.Value, board.BoardName, input);
                }
            }
        }

        /// <summary>The keys the page stores: each reader row with a board and an input.</summary>
        Dictionary<string, string> Entries()
        {
            Dictionary<string, string> entries = new Dictionary<string, string>();
            foreach (KeyValuePair<int, List<ParkingDeviceRecord>> parking in m_devices)
            {
                foreach (ParkingDeviceRecord device in parking.Value)
                {
                    foreach (bool entrance in new[] { true, false })
                    {
                        KeyValuePair<int, string>? reader = ParkingSetupData.Reader(device, entrance);
                        if (!reader.HasValue)
                        {
                            continue;
                        }
                        string boardName = m_panel.GetBoardName(device.DoorName, reader.Value.Value);
                        int input = m_panel.GetInputValue(device.DoorName, reader.Value.Value);
                        // The first board in m_boards never produces a key, even when its name is
                        // selected.
                        MgrIOBoard board = m_boards.Skip(1).FirstOrDefault(b => b.BoardName == boardName);
                        // A negative input means no input is picked for that reader.
                        if (board == null || input < 0)
                        {
                            continue;
                        }
                        string direction = entrance ? "OUT" : "IN";
                        string key = board.IsZallerenIOBoard
                            ? string.Format("ZLOOP_{0}_{1}_{2}_{3}", board.UniqueAddress, reader.Value.Key, direction, input)
                            : string.Format("ICPLOOP_{0}_{1}_{2}_{3}_{4}_{5}", board.ModuleType, board.UniqueAddress, parking.Key, direction, input, board.PortNumber);
                        // The ACU serial is the value. A second reader producing the same key
                        // overwrites the first.
                        entries[key] = device.SerialNumber.ToString();
                    }
                }
            }
            return entries;
        }

        string Parkings()
        {
            // This is a fingerprint of the parkings, doors and both readers. Any change there
            // makes Activate rebuild the rows.
            return string.Join("|", ParkingAreas.ParkingDevices.Select(p => p.Key + ":" + string.Join(",", p.Value.Select(d => d.DoorName
                + ParkingSetupData.Reader(d, true) + ParkingSetupData.Reader(d, false)))));
        }

        public void Activate()
        {
            if (Parkings() != m_parkings)
            {
                // The rows are rebuilt from the current selections, not the stored ones, so
                // unsaved picks survive for readers that still exist.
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
            // ZLOOP keys go to the security section and ICPLOOP keys to the shift section, the
            // same split Init reads back.
            m_settings.SecuritySettings(ParkingSetupData.Section(entries, "ZLOOP_"));
            m_settings.ShiftSettings(ParkingSetupData.Section(entries, "ICPLOOP_"));
            m_stored = State();
        }

        string State()
        {
            return ParkingSetupData.EntriesText(Entries());
        }
    }
}
