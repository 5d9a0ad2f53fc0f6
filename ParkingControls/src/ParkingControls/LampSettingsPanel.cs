/*
 * Builds a scrolling WinForms editor for lamp outputs, with one panel per company index, and
 * writes every choice straight back into the dictionaries the caller supplied. Assigning
 * ActiveOutputs triggers RebuildPanels, so IoBoards, OutputsByCompany and LampOnTimes must be set
 * first. Each panel gets a table of rows from OutputsByCompany and a lamp-on time field. When the
 * boards have enough outputs it also gets nested groups from ActiveOutputs; otherwise it shows a
 * warning. companyGroups links each created control back to its company index, and the
 * ValueChanged and SelectedValueChanged handlers search it to find which dictionary entry to
 * update. The board handlers keep a company's table rows and nested rows exclusive, and each
 * change raises SelectionChanged.
 */
using A;
using App.Resources;
using B;
using Parking_R2_Mgr.DAO;
using Parking_R2_Mgr.Resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ParkingControls
{
    public class LampSettingsPanel : UserControl
    {

        #region properties and fields members
        /// <summary>
        /// Raised by every selection handler after it has written the change into the dictionaries.
        /// It is also raised by the pass RefreshOutputRows makes at the end of each rebuild, so a
        /// listener can hear it while RebuildPanels is still running.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Boards offered in every combo box. A row's selected index is its position in this list,
        /// and the enabling rules treat position 0 as the unselected choice. Must be set before
        /// ActiveOutputs.
        /// </summary>
        public List<MgrIOBoard> IoBoards { private get; set; }
        /// <summary>
        /// Per company index, the board and coil chosen for each AccessLevel in the upper table
        /// rows. The table handlers write into these entries in place. RebuildPanels reads
        /// OutputsByCompany[i] for every company, so it must hold each key from 0 to
        /// ActiveOutputs.Count - 1.
        /// </summary>
        public Dictionary<int, Dictionary<AccessLevel, OutputIOBoard>> OutputsByCompany
        {
            get { return outputsByCompany; }
            set { outputsByCompany = value; }
        }
        /// <summary>
        /// Setting this rebuilds the whole panel. Keys are read as 0..Count-1, and a missing key
        /// throws KeyNotFoundException. The nested per-company rows write their board and coil
        /// choices back into these entries.
        /// </summary>
        public Dictionary<int, Dictionary<AccessLevel, OutputIOBoard>> ActiveOutputs
        {
            get { return activeOutputs; }
            set
            {
                activeOutputs = value;
                RebuildPanels();
            }
        }
        /// <summary>
        /// Lamp-on seconds per company index, shown in and written by the on-time field; negative
        /// values are stored as 0. The property is write-only, but the handlers change the assigned
        /// dictionary itself, so a caller holding the same reference sees the results.
        /// </summary>
        public Dictionary<int, int> LampOnTimes
        {
            set { lampOnTimes = value; }
        }
        public Dictionary<int, List<AccessLevel>> OutputKeysByCompany
        {
            set { outputKeysByCompany = value; }
        }

        private Dictionary<int, Dictionary<AccessLevel, OutputIOBoard>> outputsByCompany;
        private Dictionary<int, Dictionary<AccessLevel, OutputIOBoard>> activeOutputs;
        private Dictionary<int, int> lampOnTimes;
        /// <summary>
        /// Maps each company index to its row panel. It is filled by AddCompanyPanel and used only
        /// by SetCompanyTitles to find where a title goes.
        /// </summary>
        Dictionary<int, Panel> companyPanels = new Dictionary<int, Panel>();
        /// <summary>
        /// Maps each company index to the controls built for it. The handlers scan this map to
        /// learn which company a sender belongs to.
        /// </summary>
        Dictionary<int, CompanyGroup> companyGroups;
        Dictionary<int, List<AccessLevel>> outputKeysByCompany;

        /// <summary>
        /// Base height of a company panel before its table is added. It is also the header offset
        /// before the first nested group in AddPerCompanyGroups.
        /// </summary>
        const int eventRowHeight = 34;
        /// <summary>
        /// Height returned for the warning panel, which the caller adds to the company panel's
        /// height.
        /// </summary>
        const int notEnoughBoardsHeight = 110;
        const int notEnoughBoardsMargin = 10;
        /// <summary>
        /// Fixed height of each nested group built by AddCompanyGroup; the caller adds one pixel of
        /// spacing per group.
        /// </summary>
        const int companyGroupHeight = 68;
        #endregion

        #region ctor
        /// <summary>
        /// companyGroups is created here, so ClearPanels and the first rebuild can use it as soon
        /// as ActiveOutputs is assigned.
        /// </summary>
        public LampSettingsPanel(ToolTip toolTip)
        {
            InitializeComponent();
            SetTexts(toolTip);
            companyGroups = new Dictionary<int, CompanyGroup>();
        }

        #endregion

        #region label helpers

        /// <summary>
        /// Title label placed at (5,5) in a company panel, above the group box that AddCompanyPanel
        /// puts at y = 32.
        /// </summary>
        Label CreateTitleLabel(string text)
        {
            return new Label() {
                AutoSize = true,
                Font = new Font(StringTable.GetString27(), 15.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0))),
                Location = new Point(5,5),
                Size = new Size(106, 29),
                Text = text
            };
        }

        #endregion

        /// <summary>
        /// Replaces the title label of each built company panel whose index appears in titles;
        /// indexes with no panel are ignored. Only labels held directly by the panel are replaced,
        /// so the labels inside its group boxes stay. Call this after ActiveOutputs is set, because
        /// every rebuild creates new panels without titles.
        /// </summary>
        public void SetCompanyTitles(Dictionary<int, string> titles)
        {
            foreach (var titlePair in titles)
            {
                foreach (var panelPair in companyPanels)
                {
                    if (titlePair.Key == panelPair.Key)
                    {
                        Panel pnl = panelPair.Value;
                        Label titleLbl;
                        foreach (Label lbl in pnl.Controls.OfType<Label>())
                        {
                            pnl.Controls.Remove(lbl);
                        }
                        titleLbl = CreateTitleLabel(titlePair.Value);
                        pnl.Controls.Add(titleLbl);
                    }
                }
            }
        }

        private void SetTexts(ToolTip toolTip)
        {
            crnrHeader.Text = Lang.hdrIOParkingFull;
        }

        /// <summary>
        /// Reapplies the designer anchor of pnlContainer, which has no Bottom. Its height therefore
        /// stays the value RebuildPanels computes instead of following the host's size.
        /// </summary>
        public void ResetPanelAnchor()
        {
            pnlContainer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        }

        /// <summary>
        /// Empties companyGroups so that handler lookups match only the controls built by the next
        /// rebuild.
        /// </summary>
        public void ClearPanels()
        {
            companyGroups.Clear();
            ControlHelper.A(pnlContainer);
        }

        /// <summary>
        /// Lays out one panel for each company index from 0 to activeOutputs.Count - 1, stacking
        /// them downward with a one-pixel gap. Each AddCompanyPanel call returns its height, which
        /// advances pnl_y. The container height is then set to the total. Finally RefreshOutputRows
        /// applies the enabling rules to the table rows, whose handlers were not yet wired when
        /// their initial selections were set.
        /// </summary>
        private void RebuildPanels()
        {
            // Cleared here rather than in ClearPanels, so SetCompanyTitles only sees panels from
            // this rebuild.
            companyPanels.Clear();
            ClearPanels();
            ControlHelper.B(this);
            pnlContainer.Height = 0;
            int availableWidth = pnlContainer.Width;
            // Example: company heights of 386 and 213 move pnl_y to 387 and then 601, giving a
            // container height of 602.
            int pnl_y = 0;
            for (int count = activeOutputs.Count, i = 0; i < count; i++)
            {
                Dictionary<AccessLevel, OutputIOBoard> companyOutputs = activeOutputs[i];
                // OutputsByCompany[i] and lampOnTimes[i] must exist for every index, or the
                // dictionary indexer throws.
                pnl_y += AddCompanyPanel(i, companyOutputs, pnl_y, availableWidth, OutputsByCompany[i], lampOnTimes[i]) + 1;
            }
            pnlContainer.Height = pnl_y + 1;
            RefreshOutputRows();
            ControlHelper.b(this);
        }

        /// <summary>
        /// Finds the position of the output's board in IoBoards, matching by unique address rather
        /// than by reference. Returns -1 when no board matches, which leaves the combo box with no
        /// selection.
        /// </summary>
        private int GetBoardIndex(OutputIOBoard output)
        {
            int index = 0;
            foreach (MgrIOBoard brd in IoBoards)
            {
                if (output.IOBoard.GetUniqueAddress() == brd.GetUniqueAddress())
                    return index;
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Builds one company's panel: a group box with a header row, one row per entry of
        /// tableEntries (label, board combo, coil field) and the lamp-on time field. Below that
        /// come either the nested groups for companyOutputs or a warning. Returns the panel's
        /// height without the extra pixel added to pnl.Height. Example with two table entries: yOff
        /// runs 22, 51, 95, 139, 143, 179, so the group box is 181 high and entryHeight becomes 34
        /// + 179 = 213 before the nested part.
        /// </summary>
        private int AddCompanyPanel(int i, Dictionary<AccessLevel, OutputIOBoard> companyOutputs,
            int yPos, int availableWidth, Dictionary<AccessLevel, OutputIOBoard> tableEntries, int lampOnTime)
        {
            int entryHeight = eventRowHeight;
            // Even company indexes get a white background and odd ones white smoke, on the panel
            // and on all its group boxes.
            Color alternatingRowBkgdClr = i % 2 == 0 ? Color.White : Color.WhiteSmoke;

            Panel pnl = new Panel();
            pnl.SuspendLayout();
            pnl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pnl.BackColor = alternatingRowBkgdClr;
            pnl.Location = new Point(0, yPos);
            pnl.Size = new Size(availableWidth, entryHeight);
            pnl.Tag = i;
            companyPanels.Add(i, pnl);

            int gbx_w = availableWidth - 2;
            GroupBox gbx = new GroupBox();
            gbx.SuspendLayout();
            gbx.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            gbx.BackColor = alternatingRowBkgdClr;
            gbx.Font = new Font(StringTable.GetString27(), 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            gbx.Location = new Point(1, 32);
            gbx.Size = new Size(gbx_w, 2);
            gbx.Text = Lang.gbxLampFullAllCompanies;

            // Example with availableWidth 570: gbx_w is 568 and inner_w 566. The output column
            // sits at x 476, and the board combo is 270 wide from x 200, ending 6 pixels before
            // the coil field.
            int inner_w = gbx_w - 2;
            int yOff = 22;
            int outputCol_x = inner_w - 90;
            Label lblEntranceHdr = new Label()
            {
                AutoSize = true,
                Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                Location = new Point(3, yOff),
                Text = Lang.lblEntranceHdr,
                Anchor = AnchorStyles.Top | AnchorStyles.Left
            };

            Label lblIOBoardHdr = new Label()
            {
                AutoSize = true,
                Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                Location = new Point(211, yOff),
                Text = Lang.ioBoardHdr,
                Anchor = AnchorStyles.Top | AnchorStyles.Left
            };

            Label lblOutputHdr = new Label()
            {
                AutoSize = true,
                Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                Location = new Point(outputCol_x, yOff),
                Text = Lang.lblOutput,
                Anchor = AnchorStyles.Top | AnchorStyles.Right
            };

            int numUpDwn_x = outputCol_x;
            int pickBrdCb_w = inner_w - 296;
            // Rows start 29 pixels below the headers and are 44 pixels apart. Each row label is 38
            // high and lifted 9 pixels so it centres on the 27-pixel controls.
            yOff += 29;

            // Registered before any row is built, so the lookups used by the handlers can find
            // this company.
            CompanyGroup group = new CompanyGroup();
            companyGroups.Add(i, group);

            foreach (var pair in tableEntries)
            {
                Label lblLvl2_row = new Label()
                {
                    AutoSize = false,
                    Size = new Size(190, 38),
                    TextAlign = ContentAlignment.MiddleLeft,
                    Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                    Location = new Point(3, yOff - 9),
                    Text = pair.Key.a(),
                    Anchor = AnchorStyles.Top | AnchorStyles.Left
                };

                ComboBox pickBrdCb = new ComboBox()
                {
                    Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                    Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                    FormattingEnabled = true,
                    Location = new Point(200, yOff),
                    Size = new Size(pickBrdCb_w, 27),
                    DropDownStyle = ComboBoxStyle.DropDownList
                };
                pickBrdCb.Items.AddRange(IoBoards.ToArray());
                // The selection is set before the handler is wired, so building the row fires no
                // handler; RefreshOutputRows runs the handler afterwards.
                pickBrdCb.SelectedIndex = GetBoardIndex(pair.Value);
                pickBrdCb.SelectedValueChanged += new System.EventHandler(this.pickBrdCb_SelectedValueChanged);

                // The initializer assigns Minimum and Maximum before Value, so CoilIndex must lie
                // in -1..NumOutputs of the row's current board, or NumericUpDown throws. The Tag
                // carries the AccessLevel under which the handler writes the value back.
                NumericUpDown coilNumUpDwn = new NumericUpDown()
                {
                    Anchor = AnchorStyles.Top | AnchorStyles.Right,
                    Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                    Minimum = -1,
                    Maximum = pair.Value.IOBoard.NumOutputs,
                    AutoSize = true,
                    Location = new Point(numUpDwn_x, yOff),
                    Size = new Size(84, 27),
                    Value = pair.Value.CoilIndex,
                    Tag = pair.Key
                };
                coilNumUpDwn.ValueChanged += new System.EventHandler(this.coilNumUpDwn_ValueChanged);

                OutputRow row = new OutputRow(pickBrdCb, coilNumUpDwn);
                // Only table rows get OutputKey; nested rows built in AddCompanyGroup identify
                // their key through the control Tags instead.
                row.OutputKey = pair.Key;
                group.OutputRows.Add(row);

                gbx.Controls.Add(lblLvl2_row);
                gbx.Controls.Add(pickBrdCb);
                gbx.Controls.Add(coilNumUpDwn);

                yOff += 44;
            }
            yOff += 4;

            Label lblLampOnTime = new Label()
            {
                AutoSize = false,
                Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                Location = new Point(64, yOff),
                Size = new Size(131, 27),
                TextAlign = ContentAlignment.MiddleRight,
                Text = Lang.lblLampOnTime
            };

            // No Maximum is set, so lampOnTime must lie between -1 and the NumericUpDown default
            // maximum of 100.
            NumericUpDown coilPwrOnIn = new NumericUpDown()
            {
                Minimum = -1,
                Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                Location = new Point(200, yOff),
                Size = new Size(84, 27),
                Value = lampOnTime
            };
            coilPwrOnIn.ValueChanged += new System.EventHandler(this.coilPwrOnIn_ValueChanged);
            // Stored so that GetCompanyIndex can map this field back to its company, and so the
            // board handlers can enable, disable or reset it.
            group.OnTimeNumeric = coilPwrOnIn;

            Label coilPwrLbl = new Label()
            {
                AutoSize = false,
                Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                Location = new Point(289, yOff),
                Size = new Size(90, 27),
                TextAlign = ContentAlignment.MiddleLeft,
                Text = Lang.lblSeconds
            };

            yOff += 36;
            // The group box started 2 pixels high, so it ends up yOff + 2 high. Starting at y =
            // 32, it ends exactly at the panel height of eventRowHeight + yOff.
            gbx.Height += yOff;
            entryHeight += yOff;

            gbx.Controls.Add(lblOutputHdr);
            gbx.Controls.Add(coilPwrLbl);
            gbx.Controls.Add(coilPwrOnIn);
            gbx.Controls.Add(lblLampOnTime);
            gbx.Controls.Add(lblIOBoardHdr);
            gbx.Controls.Add(lblEntranceHdr);
            pnl.Controls.Add(gbx);

            //check if there are enough boards
            int numCompanies = companyOutputs.Count;
            // Nested groups are built only when companyOutputs has no more entries than the
            // outputs counted on the boards; otherwise the warning replaces them. Example: boards
            // after the first with 8 and 8 outputs allow up to 16 entries.
            int numOutputs = GetAvailableOutputCount();
            if (numCompanies <= numOutputs)
            {
                // One pixel of spacing above the nested group box.
                entryHeight++;
                entryHeight += AddPerCompanyGroups(i, pnl, companyOutputs, entryHeight, availableWidth);
            }
            else
            {
                entryHeight += AddNotEnoughBoardsWarning(pnl, i, entryHeight, availableWidth, numCompanies, numOutputs);
            }

            // The panel is one pixel taller than the returned height, and RebuildPanels adds its
            // own pixel to the stacking offset.
            pnl.Height = entryHeight + 1;
            pnlContainer.Controls.Add(pnl);
            return entryHeight;
        }

        /// <summary>
        /// Sums NumOutputs over IoBoards starting at position 1, so the board at position 0 adds
        /// nothing. Example: boards with 4, 8 and 16 outputs give 24.
        /// </summary>
        private int GetAvailableOutputCount()
        {
            int numOutputs = 0;
            for (int i = 1; i < IoBoards.Count; i++)
            {
                numOutputs += IoBoards[i].NumOutputs;
            }
            return numOutputs;
        }

        /// <summary>
        /// Adds a bordered warning box one pixel below yPos that names the entry count and the
        /// output total, and returns its fixed height for the caller to add. No selection controls
        /// are built, so CoilRows stays empty for that company.
        /// </summary>
        private int AddNotEnoughBoardsWarning(Panel pnl, int i, int yPos, int availableWidth, int numCompanies, int numOutputs)
        {
            Panel warningPnl = new Panel();
            warningPnl.SuspendLayout();
            warningPnl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            warningPnl.BackColor = i % 2 == 0 ? Color.White : Color.WhiteSmoke;
            warningPnl.Location = new Point(1, yPos + 1);
            warningPnl.Size = new Size(availableWidth - 2, notEnoughBoardsHeight);
            warningPnl.BorderStyle = BorderStyle.FixedSingle;

            Label warningLbl = new Label()
            {
                Font = new Font(StringTable.GetString27(), 14F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0))),
                Text = string.Format(Lang.notEnoughIOBoards, numCompanies, numOutputs),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Size = new Size(availableWidth - 20, 108),
                Location = new Point(notEnoughBoardsMargin, 1),
                TextAlign = ContentAlignment.MiddleLeft
            };

            warningPnl.Controls.Add(warningLbl);
            pnl.Controls.Add(warningPnl);
            return notEnoughBoardsHeight;
        }

        /// <summary>
        /// Wraps one nested group per entry of tableEntries (the company's activeOutputs entry) in
        /// an outer group box at yPos. The first group starts 34 pixels down, and each adds 68 plus
        /// 1. Example: three entries give 34 + 3 × 69 = 241, which becomes both the box height and
        /// the return value.
        /// </summary>
        private int AddPerCompanyGroups(int i, Panel pnl,
            Dictionary<AccessLevel, OutputIOBoard> tableEntries,
            int yPos, int availableWidth)
        {
            int gbx_h = eventRowHeight;
            int gbx_w = availableWidth - 2;

            GroupBox gbx = new GroupBox();
            gbx.SuspendLayout();
            gbx.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            gbx.BackColor = i % 2 == 0 ? Color.White : Color.WhiteSmoke;
            gbx.Font = new Font(StringTable.GetString27(), 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            gbx.Location = new Point(1, yPos);
            gbx.Text = Lang.gbxLampFullPerComp;
            gbx.Size = new Size(gbx_w, gbx_h);
            pnl.Controls.Add(gbx);

            int cur_y = eventRowHeight;
            foreach (var pair in tableEntries)
            {
                cur_y += AddCompanyGroup(i, gbx, pair.Key, pair.Value, cur_y, gbx_w) + 1;
            }
            gbx_h = cur_y;
            gbx.Height = gbx_h;
            return gbx_h;
        }

        /// <summary>
        /// Builds one nested group for one AccessLevel of activeOutputs: a board combo and a coil
        /// field, both tagged with the key and registered in the company's CoilRows. Returns the
        /// fixed companyGroupHeight.
        /// </summary>
        private int AddCompanyGroup(int i, GroupBox parent, AccessLevel key, OutputIOBoard output, int yPos, int availableWidth)
        {
            GroupBox gbx = new GroupBox();
            gbx.SuspendLayout();
            int gbx_w = availableWidth - 2;
            gbx.BackColor = i % 2 == 0 ? Color.White : Color.WhiteSmoke;
            gbx.Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            gbx.Location = new Point(1, 19);
            gbx.Size = new Size(gbx_w, companyGroupHeight);
            gbx.Text = string.Format(Lang.gbxCompanyFmt, key.a());
            gbx.Location = new Point(1, yPos);
            gbx.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            int outputHdr_x = gbx_w - 92;
            Label lblOutputHdr = new Label()
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                AutoSize = true,
                Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                Location = new Point(outputHdr_x, 12),
                Size = new Size(54, 19),
                Text = Lang.lblOutput
            };

            Label lblBoardOutput = new Label()
            {
                AutoSize = true,
                Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                Location = new Point(6, 35),
                Size = new Size(171, 19),
                Text = Lang.lblIOBoardOutput
            };

            // With a 570-pixel container this box is 566 wide, so the coil field sits at x 474.
            // The combo spans 264 pixels from x 200, leaving 10 pixels before the coil field.
            int pickBrdCb_w = gbx_w - 302;
            ComboBox pickBrdCb = new ComboBox()
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0))),
                FormattingEnabled = true,
                Location = new Point(200, 32),
                Size = new Size(pickBrdCb_w, 27),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Tag = key
            };
            pickBrdCb.Items.AddRange(IoBoards.ToArray());

            int numUpDwn_x = gbx_w - 92;
            // This Maximum is only a starting limit; selecting a board resets it to that board's
            // NumOutputs - 1. CoilIndex must lie within -1..16 when the group is built.
            NumericUpDown coilNumUpDwn = new NumericUpDown()
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Minimum = -1,
                Maximum = 16,
                AutoSize = true,
                Location = new Point(numUpDwn_x, 32),
                Size = new Size(84, 27),
                Value = output.CoilIndex,
                Tag = key
            };

            // The row is added to CoilRows and the handlers are wired before the initial selection
            // is set below. If that assignment raises SelectedValueChanged,
            // companyBrdCb_SelectedValueChanged then finds the row, along with the company's
            // OutputRows and on-time field, which AddCompanyPanel has already built.
            OutputRow row = new OutputRow(pickBrdCb, coilNumUpDwn);
            companyGroups[i].CoilRows.Add(row);
            coilNumUpDwn.ValueChanged += new System.EventHandler(this.companyCoilNumUpDwn_ValueChanged);
            pickBrdCb.SelectedValueChanged += new System.EventHandler(this.companyBrdCb_SelectedValueChanged);

            // A coil of -1 and a board absent from IoBoards both select position 0.
            if (output.CoilIndex == -1)
            {
                pickBrdCb.SelectedIndex = 0;
            }
            else
            {
                MgrIOBoard selectedBrd = IoBoards.FirstOrDefault(brd => brd.GetUniqueAddress() == output.IOBoard.GetUniqueAddress());
                if (selectedBrd != null)
                    pickBrdCb.SelectedItem = selectedBrd;
                else
                    pickBrdCb.SelectedIndex = 0;
            }

            parent.Controls.Add(gbx);
            gbx.Controls.Add(lblOutputHdr);
            gbx.Controls.Add(lblBoardOutput);
            gbx.Controls.Add(coilNumUpDwn);
            gbx.Controls.Add(pickBrdCb);
            return companyGroupHeight;
        }

        /// <summary>
        /// Runs the table-row board handler for every table row, so the coil fields, on-time field
        /// and nested rows take the enabled state implied by the loaded selections. Rows with no
        /// selected board return early inside the handler.
        /// </summary>
        private void RefreshOutputRows()
        {
            foreach (var groupPair in companyGroups)
            {
                foreach (var row in groupPair.Value.OutputRows)
                {
                    pickBrdCb_SelectedValueChanged(row.BoardCombo, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Pairs one row's board combo with its coil field, so a handler can go from the combo that
        /// fired to the coil field beside it.
        /// </summary>
        class OutputRow
        {
            public ComboBox BoardCombo { get; set; }
            public NumericUpDown CoilNumeric { get; set; }
            public AccessLevel OutputKey { get; set; }

            public OutputRow(ComboBox pickBrdCb, NumericUpDown coilNumUpDwn)
            {
                this.BoardCombo = pickBrdCb;
                this.CoilNumeric = coilNumUpDwn;
            }
        }

        /// <summary>
        /// Holds the controls of one company: OutputRows edit OutputsByCompany, CoilRows edit
        /// ActiveOutputs, and OnTimeNumeric edits the lamp-on time. The board handlers keep the two
        /// row lists from being active together.
        /// </summary>
        class CompanyGroup
        {
            public NumericUpDown OnTimeNumeric { get; set; }
            public List<OutputRow> OutputRows { get; set; }
            public List<OutputRow> CoilRows { get; set; }

            public CompanyGroup()
            {
                this.CoilRows = new List<OutputRow>();
                this.OutputRows = new List<OutputRow>();
            }
        }

        /// <summary>
        /// Linear search over all companies. Returns null for a combo that is not registered, such
        /// as one built by an earlier rebuild.
        /// </summary>
        private OutputRow FindRow(ComboBox cb_)
        {
            foreach (var groupPair in companyGroups)
            {
                foreach (var row in groupPair.Value.OutputRows)
                {
                    if (row.BoardCombo == cb_)
                        return row;
                }
                foreach (var row in groupPair.Value.CoilRows)
                {
                    if (row.BoardCombo == cb_)
                        return row;
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan as FindRow, but yields the company index, or -1 when nothing matches.
        /// </summary>
        private int GetCompanyIndex(ComboBox cb_)
        {
            foreach (var groupPair in companyGroups)
            {
                foreach (var row in groupPair.Value.OutputRows)
                {
                    if (row.BoardCombo == cb_)
                        return groupPair.Key;
                }
                foreach (var row in groupPair.Value.CoilRows)
                {
                    if (row.BoardCombo == cb_)
                        return groupPair.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// Also matches the on-time field, which belongs to no row. Returns -1 when the field is
        /// not registered.
        /// </summary>
        private int GetCompanyIndex(NumericUpDown numUpDwn)
        {
            foreach (var groupPair in companyGroups)
            {
                if (groupPair.Value.OnTimeNumeric == numUpDwn)
                    return groupPair.Key;
                foreach (var row in groupPair.Value.OutputRows)
                {
                    if (row.CoilNumeric == numUpDwn)
                        return groupPair.Key;
                }
                foreach (var row in groupPair.Value.CoilRows)
                {
                    if (row.CoilNumeric == numUpDwn)
                        return groupPair.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// true if ALL are unselected or not valid (ie 0)
        /// false if SOME are selected
        /// </summary>
        private bool AreAllCompanyBoardsUnselected(int cmpnyInd)
        {
            // Position 0 counts as unselected, just like -1. A company with no nested rows, as
            // after the warning, returns true.
            foreach (var row in companyGroups[cmpnyInd].CoilRows)
            {
                if (row.BoardCombo.SelectedIndex > 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Handles a nested row's board choice. It writes the board into the activeOutputs entry
        /// whose key's A() value matches the combo's Tag, then fits the coil field to that board.
        /// If any nested row of the company has a board beyond position 0, the company's table rows
        /// and on-time field are reset and disabled and its lamp time becomes 0; otherwise they are
        /// re-enabled.
        /// </summary>
        private void companyBrdCb_SelectedValueChanged(object sender, EventArgs e)
        {
            ComboBox cb_ = sender as ComboBox;
            OutputRow tableEntry = FindRow(cb_);
            if (tableEntry == null)
                return;

            int cmpnyIndx = GetCompanyIndex(cb_);
            int outputname_indx = ((AccessLevel)cb_.Tag).A();
            MgrIOBoard cb_brd = cb_.SelectedItem as MgrIOBoard;

            foreach (var ouIndxPair in activeOutputs[cmpnyIndx])
            {
                if (ouIndxPair.Key.A() == outputname_indx)
                {
                    ouIndxPair.Value.IOBoard = cb_brd;
                    break;
                }
            }

            // Example: a board with 8 outputs and a chosen coil of 10 sets the coil to 7 and the
            // Maximum to 7.
            int numChosen = (int)tableEntry.CoilNumeric.Value;
            if (cb_brd.NumOutputs < numChosen)
                tableEntry.CoilNumeric.Value = cb_brd.NumOutputs - 1;
            tableEntry.CoilNumeric.Maximum = cb_brd.NumOutputs - 1;

            // A board named Lang.notConnected forces the coil to -1 and locks the field.
            if (cb_brd.BoardName.Equals(Lang.notConnected))
            {
                tableEntry.CoilNumeric.Value = -1;
                tableEntry.CoilNumeric.Enabled = false;
            }
            else
                tableEntry.CoilNumeric.Enabled = true;

            if (AreAllCompanyBoardsUnselected(cmpnyIndx))
            {
                foreach (var ns in companyGroups[cmpnyIndx].OutputRows)
                {
                    ns.BoardCombo.Enabled = true;
                    ns.CoilNumeric.Enabled = true;
                }
                companyGroups[cmpnyIndx].OnTimeNumeric.Enabled = true;
            }
            else
            {
                // These fields are wired, so where a value actually changes, these assignments
                // also run coilNumUpDwn_ValueChanged and pickBrdCb_SelectedValueChanged. Those
                // handlers write -1 and the position-0 board into OutputsByCompany.
                foreach (var ns in companyGroups[cmpnyIndx].OutputRows)
                {
                    ns.CoilNumeric.Value = -1;
                    ns.CoilNumeric.Enabled = false;
                    ns.BoardCombo.SelectedIndex = 0;
                    ns.BoardCombo.Enabled = false;
                }
                companyGroups[cmpnyIndx].OnTimeNumeric.Enabled = false;
                //if nothing is selected make it a negative one
                companyGroups[cmpnyIndx].OnTimeNumeric.Value = -1;
                // Where the value changes, the -1 assignment above runs coilPwrOnIn_ValueChanged,
                // which stores 0; this line sets 0 directly in either case.
                lampOnTimes[cmpnyIndx] = 0;
            }
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles a table row's board choice and stores the board in OutputsByCompany. It then
        /// checks whether any of the company's table entries has a board not named
        /// Lang.notConnected. If none does, the table coils and on-time field go to -1, the lamp
        /// time to 0, and the nested rows are enabled. If one does, the on-time field is enabled
        /// and every nested row is reset to position 0 and disabled. RefreshOutputRows also calls
        /// this with EventArgs.Empty.
        /// </summary>
        private void pickBrdCb_SelectedValueChanged(object sender, EventArgs e)
        {
            ComboBox cb_ = sender as ComboBox;
            int boardIndex = GetCompanyIndex(cb_);
            MgrIOBoard pickedIOBoard = cb_.SelectedItem as MgrIOBoard;
            // Returns quietly for combos not found in companyGroups, such as ones from a previous
            // rebuild, and while no board is selected.
            if (boardIndex < 0 || pickedIOBoard == null)
                return;

            OutputRow tableEntry = FindRow(cb_);
            // Position 0 leaves the coil field locked.
            tableEntry.CoilNumeric.Enabled = cb_.SelectedIndex > 0;

            OutputsByCompany[boardIndex][tableEntry.OutputKey].IOBoard = pickedIOBoard;

            //check to see if any are connected
            bool pickedIsKnown = false;
            foreach (var ndx_boardPair in OutputsByCompany[boardIndex])
            {
                if (!ndx_boardPair.Value.IOBoard.BoardName.Equals(Lang.notConnected))
                {
                    pickedIsKnown = true;
                    break;
                }
            }

            if (!pickedIsKnown)
            {
                foreach (var ns in companyGroups[boardIndex].OutputRows)
                {
                    ns.CoilNumeric.Enabled = false;
                    ns.CoilNumeric.Value = -1;
                }
                companyGroups[boardIndex].OnTimeNumeric.Value = -1;
                lampOnTimes[boardIndex] = 0;
            }
            companyGroups[boardIndex].OnTimeNumeric.Enabled = pickedIsKnown;

            // Example: a board with 4 outputs and a chosen coil of 6 gives a coil of 3 and a
            // Maximum of 3.
            int numChosen = (int)tableEntry.CoilNumeric.Value;
            if (pickedIOBoard.NumOutputs < numChosen)
                tableEntry.CoilNumeric.Value = pickedIOBoard.NumOutputs - 1;
            tableEntry.CoilNumeric.Maximum = pickedIOBoard.NumOutputs - 1;

            bool setPerCompanyEnabled = !pickedIsKnown;
            foreach (var ns in companyGroups[boardIndex].CoilRows)
            {
                if (setPerCompanyEnabled)
                {
                    ns.BoardCombo.Enabled = true;
                    ns.CoilNumeric.Enabled = ns.BoardCombo.SelectedIndex > 0;
                }
                else
                {
                    // Where the index changes, this assignment runs
                    // companyBrdCb_SelectedValueChanged for that nested row.
                    ns.BoardCombo.SelectedIndex = 0;
                    ns.BoardCombo.Enabled = false;
                    ns.CoilNumeric.Value = -1;
                    ns.CoilNumeric.Enabled = false;
                }
            }

            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes the chosen coil into the activeOutputs entry whose key's A() value matches the
        /// field's Tag; the loop stops at the first match.
        /// </summary>
        private void companyCoilNumUpDwn_ValueChanged(object sender, EventArgs e)
        {
            NumericUpDown NUpDwn_ = sender as NumericUpDown;
            int pickdValue = (int)NUpDwn_.Value;
            int outputname_indx = ((AccessLevel)NUpDwn_.Tag).A();

            int boardIndex = GetCompanyIndex(NUpDwn_);

            foreach (var pair in activeOutputs[boardIndex])
            {
                if (pair.Key.A() == outputname_indx)
                {
                    pair.Value.CoilIndex = pickdValue;
                    break;
                }
            }

            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Writes the coil straight into OutputsByCompany under the AccessLevel in the Tag. That
        /// key exists because the row was built from this dictionary's entries.
        /// </summary>
        private void coilNumUpDwn_ValueChanged(object sender, EventArgs e)
        {
            NumericUpDown NUpDwn_ = sender as NumericUpDown;
            int pickdValue = (int)NUpDwn_.Value;
            AccessLevel outputKey = (AccessLevel)NUpDwn_.Tag;

            int boardIndex = GetCompanyIndex(NUpDwn_);
            OutputsByCompany[boardIndex][outputKey].CoilIndex = pickdValue;

            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// GLOBAL Activation Time
        /// </summary>
        private void coilPwrOnIn_ValueChanged(object sender, EventArgs e)
        {
            NumericUpDown NUpDwn_ = sender as NumericUpDown;
            int pkdValue = (int)NUpDwn_.Value;
            int boardIndex = GetCompanyIndex(NUpDwn_);
            // Negative values are stored as 0: -1 gives 0, while 5 stays 5.
            lampOnTimes[boardIndex] = pkdValue >= 0 ? pkdValue : 0;

            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        #region initalization
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel pnlHost;
        private System.Windows.Forms.Label crnrHeader;
        private System.Windows.Forms.GroupBox gbxEventOutputs;
        private System.Windows.Forms.Panel pnlEventOutputs;
        /// <summary>
        /// Holds the company panels. It sits inside the auto-scrolling pnlEventOutputs, so the
        /// height RebuildPanels gives it sets the scroll range.
        /// </summary>
        private System.Windows.Forms.Panel pnlContainer;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlHost = new System.Windows.Forms.Panel();
            this.gbxEventOutputs = new System.Windows.Forms.GroupBox();
            this.pnlEventOutputs = new System.Windows.Forms.Panel();
            this.pnlContainer = new System.Windows.Forms.Panel();
            this.crnrHeader = new System.Windows.Forms.Label();
            this.pnlHost.SuspendLayout();
            this.gbxEventOutputs.SuspendLayout();
            this.pnlEventOutputs.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHost
            // 
            this.pnlHost.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.pnlHost.BackColor = System.Drawing.SystemColors.Control;
            this.pnlHost.Controls.Add(this.gbxEventOutputs);
            this.pnlHost.Controls.Add(this.crnrHeader);
            this.pnlHost.Font = new System.Drawing.Font(StringTable.GetString27(), 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlHost.Location = new System.Drawing.Point(0, 0);
            this.pnlHost.Name = StringTable.GetString85();
            this.pnlHost.Size = new System.Drawing.Size(574, 388);
            this.pnlHost.TabIndex = 46;
            // 
            // gbxEventOutputs
            // 
            this.gbxEventOutputs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbxEventOutputs.Controls.Add(this.pnlEventOutputs);
            this.gbxEventOutputs.Location = new System.Drawing.Point(1, 48);
            this.gbxEventOutputs.Name = StringTable.GetString114();
            this.gbxEventOutputs.Size = new System.Drawing.Size(572, 338);
            this.gbxEventOutputs.TabIndex = 61;
            this.gbxEventOutputs.TabStop = false;
            // 
            // pnlEventOutputs
            // 
            this.pnlEventOutputs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.pnlEventOutputs.AutoScroll = true;
            this.pnlEventOutputs.BackColor = System.Drawing.SystemColors.Control;
            this.pnlEventOutputs.Controls.Add(this.pnlContainer);
            this.pnlEventOutputs.Location = new System.Drawing.Point(0, 0);
            this.pnlEventOutputs.Name = StringTable.GetString115();
            this.pnlEventOutputs.Size = new System.Drawing.Size(570, 338);
            this.pnlEventOutputs.TabIndex = 62;
            // 
            // pnlContainer
            // 
            this.pnlContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.pnlContainer.BackColor = System.Drawing.Color.Gainsboro;
            this.pnlContainer.Location = new System.Drawing.Point(0, 0);
            this.pnlContainer.Name = StringTable.GetString132();
            this.pnlContainer.Size = new System.Drawing.Size(570, 30);
            this.pnlContainer.TabIndex = 0;
            // 
            // crnrHeader
            // 
            this.crnrHeader.AutoSize = true;
            this.crnrHeader.Font = new System.Drawing.Font(StringTable.GetString27(), 26.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.crnrHeader.Location = new System.Drawing.Point(12, 4);
            this.crnrHeader.Name = StringTable.GetString262();
            this.crnrHeader.Size = new System.Drawing.Size(486, 42);
            this.crnrHeader.TabIndex = 60;
            this.crnrHeader.Text = StringTable.GetString263();
            // 
            // LampSettingsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlHost);
            this.Font = new System.Drawing.Font(StringTable.GetString27(), 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = StringTable.GetString264();
            this.Size = new System.Drawing.Size(574, 388);
            this.pnlHost.ResumeLayout(false);
            this.pnlHost.PerformLayout();
            this.gbxEventOutputs.ResumeLayout(false);
            this.pnlEventOutputs.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        #endregion
    }
}
