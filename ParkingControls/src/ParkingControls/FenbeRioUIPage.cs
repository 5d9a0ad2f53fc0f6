/*
 * Builds a WinForms page for assigning each parking reader an IO board and an input index on that
 * board. IoBoardMappingPanel.Populate walks parkings, then departments, then device records; it
 * creates one panel per parking and one DepartmentGroup per department, and each group builds
 * CoilInputRow controls laid out by a CoilHeaderTable inside a group box. The nested map from
 * parking id to department id to DepartmentGroup (whose rows are keyed by reader name) is the
 * state that SelectBoard, GetBoardName, GetCoilIndexFor and OnControlLeave all search. Callers set
 * department names, call Populate, then push saved values with SelectBoard and read them back
 * through the getters, listening to ConfigurationChanged for edits. ShowNotEnoughInputs instead
 * shows a warning whose button raises ShowAnywayRequested.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App.Resources;
using B;
using Parking_R2_Mgr.DAO;
using Parking_R2_Mgr.Resources;

namespace ParkingControls
{
    /// <summary>
    /// Table row/control holder for a single reader coil
    /// </summary>
    internal class CoilInputRow
    {
        /// <summary>
        /// Creates a new object instance, the controls are disabled when <paramref name="paramName"/> is blank
        /// </summary>
        public CoilInputRow(string parameterLabel, string paramName, List<MgrIOBoard> ioBoards)
        {
            // All four controls share one enabled state, so a row with a blank reader name is
            // shown greyed out and cannot be edited.
            var channelNameEnabled = !string.IsNullOrWhiteSpace(paramName);
            DirectionLabel = new Label()
            { Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, Text = parameterLabel, AutoSize = false, Margin = new Padding(3, 5, 3, 0), Enabled = channelNameEnabled };
            ReaderNameLabel = new Label()
            { Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, Text = paramName, AutoSize = false, Margin = new Padding(3, 5, 3, 0), Enabled = channelNameEnabled };
            IoBoardCombo = new ComboBox()
            { DropDownStyle = ComboBoxStyle.DropDownList, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, FormattingEnabled = true, Margin = new Padding(0), Enabled = channelNameEnabled };
            // The combo holds the MgrIOBoard objects themselves, in list order; other code reads
            // SelectedItem back as MgrIOBoard and treats index 0 specially, so the order of
            // ioBoards matters.
            IoBoardCombo.Items.AddRange(ioBoards.ToArray());
            // Minimum is -1 so the box can hold the "off" value that DisableCoil writes; Maximum
            // starts at the NumericUpDown default until RefreshCoilRange narrows it to the
            // selected board.
            CoilIndexBox = new NumericUpDown()
            { Minimum = -1, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, Margin = new Padding(10, 0, 0, 0), Enabled = channelNameEnabled };
        }

        /// <summary>
        /// Display reader name
        /// </summary>
        public Label ReaderNameLabel;

        /// <summary>
        /// Label holding the direction of the reader
        /// </summary>
        public Label DirectionLabel;

        /// <summary>
        /// Combobox holding relay IO board choice
        /// </summary>
        public ComboBox IoBoardCombo;

        /// <summary>
        /// Numeric up down holding the IO board coil index
        /// </summary>
        public NumericUpDown CoilIndexBox;

        /// <summary>
        /// Sets the coil index to the value provided
        /// </summary>
        public void SetCoilIndex(int ioIndex)
        {
            // The value must lie within Minimum and Maximum, so callers clamp first (SelectBoard
            // uses Math.Min against Maximum).
            CoilIndexBox.Value = ioIndex;
        }

        /// <summary>
        /// Returns the input selected
        /// </summary>
        public int GetCoilIndex()
        {
            // A disabled coil reads back as -1, the same value GetCoilIndexFor returns for an
            // unknown reader.
            return (int)CoilIndexBox.Value;
        }

        /// <summary>
        /// Sets the value of this input to off (-1) and disables the control for parity
        /// </summary>
        public void DisableCoil()
        {
            // Setting Value can raise ValueChanged, which the panel wires to its
            // ConfigurationChanged relay.
            CoilIndexBox.Value = (decimal)-1;
            CoilIndexBox.Enabled = false;
        }

        /// <summary>
        /// Enables this control when selecting a real input, e.g. 0..n
        /// </summary>
        public void RefreshCoilRange()
                {
            // Expects the combo to have a selection; OnControlLeave calls this only when the
            // selected index is not 0.
            CoilIndexBox.Enabled = true;
            var ioBoard = (MgrIOBoard)IoBoardCombo.SelectedItem;
            // The value is lowered before Maximum is set, so Value never exceeds the current
            // Maximum. With 8 inputs and a value of 12, Value becomes 7 and Maximum becomes 7;
            // with 16 inputs and a value of 3, Value stays 3 and Maximum becomes 15.
            if ((int)CoilIndexBox.Value >= ioBoard.NumInputs)
            {
                CoilIndexBox.Value = ioBoard.NumInputs > 0 ? (decimal)(ioBoard.NumInputs - 1) : -1;
            }
            // A board reporting zero inputs leaves a range of just -1, so only "off" can be
            // chosen.
            CoilIndexBox.Maximum = ioBoard.NumInputs > 0 ? (decimal)(ioBoard.NumInputs - 1) : -1;
        }
    }

    /// <summary>
    /// Holds a container panel representing a control table panel and the series of labels, comboboxes and numeric input boxes represeting
    /// an access point. Adds its resources to the container on construction.
    /// </summary>
    class CoilHeaderTable
    {
        /// <summary>
        /// Panel containing table cells
        /// </summary>
        public TableLayoutPanel Grid;

        /// <summary>
        /// Label for parameter column
        /// </summary>
        public Label DestinationLabel;

        /// <summary>
        /// Label for name column
        /// </summary>
        public Label PeripheralLabel;

        /// <summary>
        /// Label for relay device column
        /// </summary>
        public Label IoBoardLabel;

        /// <summary>
        /// Label for relay id column
        /// </summary>
        public Label InputLabel;

        /// <summary>
        /// Holds an IO Relay Card Table object. Initialized at construction.
        /// </summary>
        public CoilHeaderTable(Control ctrl, string frLabelTxt, string frNameTxt, string rlLabelTxt, string rlNameTxt, List<CoilInputRow> ioRefs, int width)
        {
            // One 34-pixel row for the header plus one per reader row, matching the row styles
            // added below; three readers give 4 * 34 = 136.
            int height = (ioRefs.Count + 1) * 34;
            width = width - 2;  // Margins
            DestinationLabel =
                new Label()
                {
                    Margin = new Padding(3, 5, 3, 0),
                    Text = frLabelTxt,
                    AutoSize = true,
                    Font = new Font(StringTable.GetString27(), 12f, FontStyle.Bold)
                };
            PeripheralLabel =
                new Label()
                {
                    Margin = new Padding(3, 5, 3, 0),
                    Text = frNameTxt,
                    AutoSize = true,
                    Font = new Font(StringTable.GetString27(), 12f, FontStyle.Bold)
                };
            IoBoardLabel =
                new Label()
                {
                    Margin = new Padding(0, 5, 3, 0),
                    Text = rlLabelTxt,
                    AutoSize = true,
                    Font = new Font(StringTable.GetString27(), 12f, FontStyle.Bold)
                };
            InputLabel =
                new Label()
                {
                    Margin = new Padding(8, 5, 3, 0),
                    Text = rlNameTxt,
                    AutoSize = true,
                    Font = new Font(StringTable.GetString27(), 12f, FontStyle.Bold)
                };

            // Layout is suspended here and the grid is attached to ctrl before it is filled.
            this.Grid = new TableLayoutPanel();
            this.Grid.SuspendLayout();
            ctrl.Controls.Add(this.Grid);
            this.Grid.Size = new Size(width, height);
            this.Grid.Location = new Point(1, 25);
            this.Grid.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // Two fixed columns (100 for the direction label, 94 for the index box) surround two
            // columns that split the remaining width equally between reader name and board combo.
            this.Grid.ColumnCount = 4;
            this.Grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100));
            this.Grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            this.Grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            this.Grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 94));
            this.Grid.RowCount = 1 + ioRefs.Count;
            // The loop runs to <= Count so the header row also gets a row style.
            for (int i = 0; i <= ioRefs.Count; i++)
            {
                this.Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 34));
            }
            this.Grid.Controls.Add(this.DestinationLabel, 0, 0);
            this.Grid.Controls.Add(this.PeripheralLabel, 1, 0);
            this.Grid.Controls.Add(this.IoBoardLabel, 2, 0);
            this.Grid.Controls.Add(this.InputLabel, 3, 0);

            // Reader rows start at grid row 1 because row 0 holds the header labels.
            for (int i = 0; i < ioRefs.Count; i++)
            {
                this.Grid.Controls.Add(ioRefs[i].DirectionLabel, 0, i + 1);
                this.Grid.Controls.Add(ioRefs[i].ReaderNameLabel, 1, i + 1);
                this.Grid.Controls.Add(ioRefs[i].IoBoardCombo, 2, i + 1);
                this.Grid.Controls.Add(ioRefs[i].CoilIndexBox, 3, i + 1);
            }
        }
    }

    /// <summary>
    /// Holds the rows of one department, keyed by reader name, and builds the group box that shows
    /// them. BuildGroup replaces the row dictionary each time it runs, and the panel later finds
    /// rows through GetRows by reader name.
    /// </summary>
    class DepartmentGroup
    {
        /// <summary>
        /// Holds the reader rows of one department
        /// </summary>
        public DepartmentGroup(string departmentName)
        {
            DepartmentName = departmentName;
        }

        /// <summary>
        /// Null until BuildGroup first runs; ClearRows checks for that.
        /// </summary>
        private Dictionary<string, CoilInputRow> _cardsForAccessPoints;
        public Dictionary<string, CoilInputRow> GetRows() { return _cardsForAccessPoints; }
        public void SetRows(Dictionary<string, CoilInputRow> value) { _cardsForAccessPoints = value; }

        /// <summary>
        /// ParentName of entity whose access control points are represented by this object
        /// </summary>
        private string DepartmentName;
        public string GetDepartmentName() { return DepartmentName; }
        public void SetDepartmentName(string value) { DepartmentName = value; }

        public void ClearRows()
        {
            if (this.GetRows() != null) { this.GetRows().Clear(); }
        }

        /// <summary>
        /// Turns device records into rows and draws them in a new group box at (xPosition,
        /// yPosition) inside ctrl, returning the box height so the caller can stack the next box
        /// below it. idx only chooses the background shade: even gives White, odd gives WhiteSmoke.
        /// </summary>
        public int BuildGroup(Control ctrl, string frName, List<Parking_R2_Mgr.DAO.ParkingDeviceRecord> accessPoints, List<MgrIOBoard> ioBoards, int yPosition, int xPosition, int width, int idx)
        {
            // Each call starts a new dictionary, so rows from an earlier build are no longer
            // reachable through GetRows.
            this.SetRows(new Dictionary<string, CoilInputRow>());
            // Starts at 1 to count the header row of the table.
            int numRows = 1;
            foreach (Parking_R2_Mgr.DAO.ParkingDeviceRecord apr in accessPoints)
            {
                string type = null;
                string val = null;
                // Each record can add up to two rows: one for its entrance reader and one for its
                // exit reader. For each, the From side is checked before the To side, so when both
                // sides match, the From reader is used.
                if (apr.FromDirIsParkingEntrance)
                {
                    type = Lang.toInside;
                    val = apr.FromReaderName;
                }
                else if (apr.ToDirIsParkingEntrance)
                {
                    type = Lang.toInside;
                    val = apr.ToReaderName;
                }

                if(val != null) {
                    // Rows are keyed by reader name, and Dictionary.Add throws if the same reader
                    // name comes up twice in one department.
                    this.GetRows().Add(val, new CoilInputRow(type, val, ioBoards));
                    numRows++;
                }

                // Resetting val keeps the entrance reader from being added again as an exit row;
                // type is not reset, but it is only used when val is set again.
                val = null;
                if (apr.FromDirIsParkingExit)
                {
                    type = Lang.toOutside;
                    val = apr.FromReaderName;
                }
                else if (apr.ToDirIsParkingExit)
                {
                    type = Lang.toOutside;
                    val = apr.ToReaderName;
                }

                if(val != null)
                {
                    this.GetRows().Add(val, new CoilInputRow(type, val, ioBoards));
                    numRows++;
                }
            }

            // 34 per card, 28 for GB paddings.
            GroupBox gb = new GroupBox();
            gb.SuspendLayout();
            ctrl.Controls.Add(gb);
            // Each row takes 34 pixels and the group box padding takes 28. Two readers give
            // numRows = 3, so the height is 3 * 34 + 28 = 130.
            int actualHeight = numRows * 34 + 28;
            gb.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            gb.Location = new System.Drawing.Point(xPosition, yPosition);
            gb.Size = new System.Drawing.Size(width, actualHeight);
            gb.TabStop = false;
            gb.BackColor = ((idx % 2) == 0 ? Color.White : Color.WhiteSmoke);
            gb.Text = Lang.lblCompany + StringTable.GetString265() + frName;

            // The table adds its grid to gb itself in its constructor, so the object does not need
            // to be kept.
            new CoilHeaderTable(
                gb,
                Lang.destination, 
                Lang.peripheral, 
                Lang.ioBoardHdr, 
                Lang.input,
                this.GetRows().Values.ToList(),
                width - 4);
            return actualHeight;
        }
    }

    /// <summary>
    /// Provides facilities for specifying to which IO board must a parking device be connected for relay operation
    /// </summary>
    public partial class IoBoardMappingPanel : UserControl
    {
        /// <summary>
        /// The dictionary is created before InitializeComponent, and LocalizeForm runs after it
        /// because it sets text on a designer-created label.
        /// </summary>
        public IoBoardMappingPanel(ToolTip toolTip)
        {
            this.DoubleBuffered = true;
            // Outer key is the parking id, inner key is the department id. Populate fills it,
            // ResetGroupBoxes empties it, and every lookup method reads it.
            _departmentRelaySetters = new Dictionary<int, Dictionary<int, DepartmentGroup>>();
            InitializeComponent();
            LocalizeForm(toolTip);
        }

        public event EventHandler ConfigurationChanged;
        public event EventHandler ShowAnywayRequested;
        /// <summary>
        /// Key is PARKING ID, value is parking name
        /// </summary>
        private Dictionary<int, string> _departmentNameMap;
        private Dictionary<int, string> GetDepartmentNameMap() { return this._departmentNameMap;  }
        public void SetDepartmentNames(Dictionary<int, string> value) { this._departmentNameMap = value; }

        private Dictionary<int, Dictionary<int, DepartmentGroup>> _departmentRelaySetters;

        /// <summary>
        /// True only while Populate runs, so that the many selection and value changes made while
        /// building rows do not each raise ConfigurationChanged.
        /// </summary>
        private bool suppressConfigurationChanged;

        /// <summary>
        /// Sets a particular access control point's relay.
        /// Board name is expected to be non-null and to be an exact, case-sensitive match for the name of an IO device in the IO device selection combo-box.
        /// </summary>
        public void SelectBoard(int parkingId, MgrAccessIOBoard bgRelay, string relayName)
        {
            // A missing parking, blank reader name, unknown department or unknown reader all leave
            // the page unchanged, with no error.
            if (this._departmentRelaySetters.ContainsKey(parkingId) &&
                        !string.IsNullOrWhiteSpace(relayName) &&
                        this._departmentRelaySetters[parkingId].ContainsKey(bgRelay.DepartmentId))
            {
                var ioRelay = this._departmentRelaySetters[parkingId][bgRelay.DepartmentId];
                if (ioRelay.GetRows().ContainsKey(relayName))
                {
                    // If no combo item matches the board name, idx stays 0 and the first item,
                    // which OnControlLeave treats as "no board", is selected.
                    int ptr = 0, idx = 0;
                    foreach (var a in ioRelay.GetRows()[relayName].IoBoardCombo.Items)
                    {
                        // string.Equals is an ordinal, case-sensitive comparison.
                        if (((MgrIOBoard)a).BoardName.Equals(bgRelay.BoardName))
                        {
                            idx = ptr;
                            break;
                        }

                        ptr++;
                    }
                    // When this changes the selection, SelectedIndexChanged runs OnControlLeave
                    // first, which either disables the coil or updates its Maximum for the chosen
                    // board.
                    ioRelay.GetRows()[relayName].IoBoardCombo.SelectedIndex = idx;
                    // Clamps the saved index to the current Maximum before setting it. A saved
                    // index of 20 on an 8-input board becomes 7.
                    ioRelay.GetRows()[relayName].SetCoilIndex((int)Math.Min(ioRelay.GetRows()[relayName].CoilIndexBox.Maximum, bgRelay.CoilIndex));
                }
            }
        }

        /// <summary>
        /// Returns the name of the IO Board configured to be the attachment device for a particular access control point. 
        /// Returns config error value if selection is empty.
        /// </summary>
        public string GetBoardName(int parkingId, int departmentId, string channelName)
        {
            // Uses the same parking, department and reader lookup chain as SelectBoard.
            if (this._departmentRelaySetters.ContainsKey(parkingId) &&
                        !string.IsNullOrWhiteSpace(channelName) &&
                        this._departmentRelaySetters[parkingId].ContainsKey(departmentId))
            {
                var ioRelay = this._departmentRelaySetters[parkingId][departmentId];
                if (ioRelay.GetRows().ContainsKey(channelName))
                {
                    var ioBoard = (MgrIOBoard)ioRelay.GetRows()[channelName].IoBoardCombo.SelectedItem;
                    // A row with no selection returns a fixed StringTable value rather than null,
                    // so callers can tell it apart from an unknown reader.
                    if (ioBoard == null) { return StringTable.GetString19(); }
                    return ioBoard.BoardName;
                }
            }
            // null means the parking, department or reader was not found, or the reader name was
            // blank.
            return null;
        }

        /// <summary>
        /// Returns the coil index configured for a particular access control point, -1 if it is not found.
        /// </summary>
        public int GetCoilIndexFor(int parkingId, int departmentId, string channelName)
        {
            if (this._departmentRelaySetters.ContainsKey(parkingId) &&
                        !string.IsNullOrWhiteSpace(channelName) &&
                        this._departmentRelaySetters[parkingId].ContainsKey(departmentId))
            {
                var ioRelay = this._departmentRelaySetters[parkingId][departmentId];
                if (ioRelay.GetRows().ContainsKey(channelName))
                {
                    // Returns -1 when the row's coil is disabled, so callers cannot tell that case
                    // apart from a missing row.
                    return ioRelay.GetRows()[channelName].GetCoilIndex();
                }
            }
            return -1;
        }

        /// <summary>
        /// Removes all groupbox controls
        /// </summary>
        public void ResetGroupBoxes()
        {
            // Each department's rows and each parking's department map are emptied before the
            // outer map is cleared.
            foreach (var e in this._departmentRelaySetters)
            {
                foreach (var parking in e.Value)
                {
                    parking.Value.ClearRows();
                }
                e.Value.Clear();
            }
            this._departmentRelaySetters.Clear();
            // ControlHelper.RemoveExceptFirst takes the generated panels off pnlContainer.
            ControlHelper.RemoveExceptFirst(this.pnlContainer);
        }

        /// <summary>
        /// Shows a warning that there are not enough IO inputs, with a button to show the page anyway
        /// </summary>
        public void ShowNotEnoughInputs()
        {
            try
            {
                // Tracked rows are dropped first, so the lookup methods find nothing while the
                // warning is shown.
                this.ResetGroupBoxes();
                // The matching AllowRedrawing is in finally, so redrawing is turned back on even
                // if building the warning throws.
                ControlHelper.PreventRedrawing(this); 
                int yPos = 2;       // TOP MARGIN 
                int width = this.pnlContainer.Width - 4;    // LEFT AND RIGHT MARGINS

                Panel warning = new Panel();
                warning.SuspendLayout();
                warning.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                warning.Width = width;
                warning.Location = new Point(2, yPos);
                warning.BackColor = Color.White;
                warning.BorderStyle = BorderStyle.FixedSingle;
                // The message takes rows 1 to 110, and the 31-pixel button is placed at top 114,
                // below it inside the 155-pixel panel.
                warning.Height = 155;
                Label message = new Label()
                {
                    Font = new Font(StringTable.GetString27(), 14, FontStyle.Bold),
                    Text = Parking_R2_Mgr.Resources.Lang.notEnoughIOInputs,
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                    Size = new Size(width - 20, 110),
                    Location = new Point(10, 1),
                    TextAlign = ContentAlignment.MiddleLeft
                };
                Button showMeAnyway = new Button()
                {
                    Size = new Size(145, 31),
                    Text = Parking_R2_Mgr.Resources.Lang.showNeverTheLess,
                    Top = 114,
                    Left = width - 164
                };
                showMeAnyway.Click += ShowResults;
                warning.Controls.Add(message);
                warning.Controls.Add(showMeAnyway);
                this.pnlContainer.Controls.Add(warning);
            }
            finally
            {
                ControlHelper.AllowRedrawing(this);
            }
        }

        private void ShowResults(object s, EventArgs ea)
        {
            // Forwards the click so the host page can decide to show the mapping anyway.
            ShowAnywayRequested?.Invoke(this, ea);
        }

        /// <summary>
        /// Creates and tracks a relay pane for each department
        /// </summary>
        public void Populate(Dictionary<int, Dictionary<LorvaTro.DAO.ParkingCounterInfo, List<ParkingDeviceRecord>>> parkings, List<MgrIOBoard> inputDevices)
        {
            // Set before anything else, and cleared in finally, so that no path through this
            // method leaves events suppressed.
            suppressConfigurationChanged = true;
            try
            {
                this.ResetGroupBoxes();
                // Rows from an earlier build are dropped before new ones are made, so each parking
                // id is added to the map only once per call.
                ControlHelper.PreventRedrawing(this);

                // Fewer than two devices leaves the page empty, since index 0 stands for "no
                // board" and at least one real board must follow it. The finally block still runs
                // and raises ConfigurationChanged.
                if (inputDevices.Count < 2) { return; }

                int width1 = this.pnlContainer.Width - 4;    // LEFT AND RIGHT MARGINS
                int width2 = width1 - 4;    // LEFT AND RIGHT PADDINGS
                int yPos = 2;       // TOP MARGIN

                foreach (var setter in parkings)
                {
                    int parkingId = setter.Key;
                    Dictionary<int, DepartmentGroup> departments = new Dictionary<int, DepartmentGroup>();
                    this._departmentRelaySetters.Add(parkingId, departments);

                    Panel departmentPanel = new Panel();
                    departmentPanel.SuspendLayout();
                    departmentPanel.Width = width1;
                    departmentPanel.Location = new Point(2, yPos);
                    // Panels alternate shade by whether the parking id is even or odd, not by
                    // their position on the page.
                    departmentPanel.BackColor = ((parkingId % 2) == 0 ? Color.White : Color.WhiteSmoke);
                    departmentPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

                    // SetDepartmentNames must already hold an entry for every parking id passed
                    // in; a missing id throws KeyNotFoundException.
                    Label lblDepartmentName = this.CreateDepartmentLabel(this.GetDepartmentNameMap()[parkingId]);
                    departmentPanel.Controls.Add(lblDepartmentName);

                    // 32 pixels are kept at the top of the panel for the parking name label, and
                    // each department box is stacked below it.
                    int deptSepHeight = 32;
                    foreach (var setter2 in setter.Value)
                    {
                        DepartmentGroup fr = new DepartmentGroup(setter2.Key.DepartmentName);
                        departments.Add(setter2.Key.DepartmentId, fr);

                        // Each box height is added to the running offset, plus a 2-pixel gap.
                        // Boxes of 164 and 130 give 32 + 164 + 2 + 130 + 2 = 330.
                        deptSepHeight += fr.BuildGroup(
                            departmentPanel,
                            setter2.Key.DepartmentName,
                            setter2.Value,
                            inputDevices,
                            deptSepHeight,
                            2,
                            width2,
                            parkingId);
                        deptSepHeight += 2;

                        foreach (var h in fr.GetRows())
                        {
                            // Leave and SelectedIndexChanged both go to OnControlLeave, which
                            // updates the coil control and reports the change.
                            h.Value.IoBoardCombo.Leave += OnControlLeave;
                            h.Value.IoBoardCombo.SelectedIndexChanged += OnControlLeave;
                            h.Value.CoilIndexBox.ValueChanged += OnConfigurationChanged;
                            // Selecting index 0 runs OnControlLeave, which disables the coil, so
                            // every row starts as "no board / -1" until SelectBoard loads saved
                            // values.
                            if(h.Value.IoBoardCombo.Items.Count > 0) {
                                h.Value.IoBoardCombo.SelectedIndex = 0;
                            }
                        }
                    }
                    departmentPanel.Height = deptSepHeight;
                    // The next parking panel starts 3 pixels below this one.
                    yPos += deptSepHeight;  // Adjust position for next panel
                    yPos += 3;              // 3 for SEP
                    this.pnlContainer.Controls.Add(departmentPanel);
                }
                return;
            }
            finally
            {
                // Events are re-enabled before the single ConfigurationChanged below is raised.
                // That event fires after every Populate call, including the early return for too
                // few devices.
                suppressConfigurationChanged = false;
                ControlHelper.AllowRedrawing(this);
                ConfigurationChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Must localize in code.
        /// </summary>
        private void LocalizeForm(ToolTip toolTip)
        {
            // The toolTip parameter is not used here; only the header label text is set.
            lblIntercomEmailSmtp.Text = Parking_R2_Mgr.Resources.Lang.depIoRelHdr;
        }

        private Label CreateDepartmentLabel(string depName)
        {
            return new Label()
            {
                Text = depName,
                Location = new Point(5, 5),
                Font = new Font(StringTable.GetString27(), 15.75f, FontStyle.Bold),
                AutoSize = true
            };
        }

        /// <summary>
        /// Handles value changes from the coil index boxes.
        /// </summary>
        private void OnConfigurationChanged(object s, EventArgs ea)
        {
            if (!suppressConfigurationChanged)
            {
                ConfigurationChanged?.Invoke(this, ea);
            }
        }

        /// <summary>
        /// The handler only has the sender, so it searches every row of every department for the
        /// combo that raised the event. If no row matches, nothing happens.
        /// </summary>
        private void OnControlLeave(object s, EventArgs ea)
        {
            foreach (var e in this._departmentRelaySetters)
            {
                foreach (var f in e.Value)
                {
                    foreach (var g in f.Value.GetRows())
                    {
                        if ((object)g.Value.IoBoardCombo == s)
                        {
                            // Index 0 means no board: the coil is set to -1 and locked. Any other
                            // index enables the coil and limits it to that board's input count.
                            if (g.Value.IoBoardCombo.SelectedIndex == 0) { g.Value.DisableCoil(); }
                            else { g.Value.RefreshCoilRange(); }
                            if (!suppressConfigurationChanged)
                            {
                                ConfigurationChanged?.Invoke(this, ea);
                            }
                            // Returns after the first match, since each combo belongs to exactly
                            // one row.
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds a table panel with header labels and the rows of loop inputs. Adds the table to the container once it is filled.
    /// </summary>
    internal class ReaderHeaderTable
    {
        /// <summary>
        /// Panel containing table cells
        /// </summary>
        public TableLayoutPanel Grid;

        /// <summary>
        /// Label for destination column
        /// </summary>
        public Label DestinationLabel;

        /// <summary>
        /// Label for peripheral column
        /// </summary>
        public Label PeripheralLabel;

        /// <summary>
        /// Label for IO board column
        /// </summary>
        public Label IoBoardLabel;

        /// <summary>
        /// Label for input column
        /// </summary>
        public Label InputLabel;

        /// <summary>
        /// Lays out loop input rows in the same four columns as CoilHeaderTable, but with a
        /// 140-pixel first column. Unlike CoilHeaderTable, it attaches the grid to ctrl only after
        /// every row is in place.
        /// </summary>
        public ReaderHeaderTable(Control ctrl, string destinationTxt, string peripheralTxt, string ioBoardTxt, string inputTxt, List<LoopInputRow> rows, int width)
        {
            // Height is computed at 32 pixels per row, header included, while each row style below
            // is 34.
            int height = (rows.Count + 1) * 32;
            width = width - 2;  // Margins
            DestinationLabel = new Label()
            {
                Text = destinationTxt,
                Margin = new Padding(3, 5, 3, 0),
                AutoSize = true,
                Font = new Font(StringTable.GetString27(), 12f, FontStyle.Bold)
            };
            PeripheralLabel = new Label()
            {
                Text = peripheralTxt,
                Margin = new Padding(3, 5, 3, 0),
                AutoSize = true,
                Font = new Font(StringTable.GetString27(), 12f, FontStyle.Bold)
            };
            IoBoardLabel = new Label()
            {
                Text = ioBoardTxt,
                Margin = new Padding(0, 5, 3, 0),
                AutoSize = true,
                Font = new Font(StringTable.GetString27(), 12f, FontStyle.Bold)
            };
            InputLabel = new Label()
            {
                Text = inputTxt,
                Margin = new Padding(8, 5, 3, 0),
                AutoSize = true,
                Font = new Font(StringTable.GetString27(), 12f, FontStyle.Bold)
            };

            this.Grid = new TableLayoutPanel();
            this.Grid.SuspendLayout();
            this.Grid.Size = new Size(width, height);
            this.Grid.Location = new Point(1, 25);
            this.Grid.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.Grid.ColumnCount = 4;
            this.Grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 140));
            this.Grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            this.Grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            this.Grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 94));
            this.Grid.RowCount = 1 + rows.Count;
            for (int i = 0; i <= rows.Count; i++)
            {
                this.Grid.RowStyles.Add(new RowStyle(SizeType.Absolute, 34));
            }
            this.Grid.Controls.Add(this.DestinationLabel, 0, 0);
            this.Grid.Controls.Add(this.PeripheralLabel, 1, 0);
            this.Grid.Controls.Add(this.IoBoardLabel, 2, 0);
            this.Grid.Controls.Add(this.InputLabel, 3, 0);

            // Grid row 0 holds the header labels, so row i of the list goes to grid row i + 1.
            for (int i = 0; i < rows.Count; i++)
            {
                this.Grid.Controls.Add(rows[i].TitleLabel, 0, i + 1);
                this.Grid.Controls.Add(rows[i].ReaderNameLabel, 1, i + 1);
                this.Grid.Controls.Add(rows[i].BoardCombo, 2, i + 1);
                this.Grid.Controls.Add(rows[i].InputNumeric, 3, i + 1);
            }
            ctrl.Controls.Add(this.Grid);
        }
    }
}
