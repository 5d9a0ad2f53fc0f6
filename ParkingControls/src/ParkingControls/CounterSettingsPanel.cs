/*
 * Builds and reads a per-parking-area department access editor. BuildPanels creates one tagged
 * panel per parking index. Each panel holds one group box per department, and each group box has a
 * checkbox and a maximum-count spinner that start from the existing counter settings. The Get*
 * methods walk those panels and group boxes in order and turn each checked group box back into a
 * ParkingCounterInfo through GetControlConfig. Checkbox and spinner edits raise the settingChanged
 * delegate that callers subscribe to with AddSettingsChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using log4net;
using LorvaTro.DAO;
using B;
using Resources = Parking_R2_Mgr.Resources;

namespace ParkingControls
{
    public class CounterSettingsPanel : System.Windows.Forms.UserControl
    {
        protected static readonly ILog Log = LogManager.GetLogger("ParkR2Mgr");

        /// <summary>
        /// Backing delegate for change notifications; it is null until a handler is added, so every
        /// raise uses the null-conditional invoke.
        /// </summary>
        private EventHandler settingChanged;

        private IContainer components;
        private Panel _pnl;
        private Label _localLabel;
        private GroupBox groupBox1;
        private Panel pnlBasePanel;
        private Panel pnlParentContainer;

        public void AddSettingsChanged(EventHandler value)
        {
            // Lock-free add: it combines the handler with a snapshot, then swaps the result in
            // only if the field still holds that snapshot. If another thread changed the field in
            // between, it retries with the newer value.
            EventHandler eventHandler = settingChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref settingChanged, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public void RemoveSettingsChanged(EventHandler value)
        {
            // Same compare-and-swap retry loop as AddSettingsChanged, using Delegate.Remove;
            // removing a handler that was never added leaves the list unchanged.
            EventHandler eventHandler = settingChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                eventHandler = System.Threading.Interlocked.CompareExchange(ref settingChanged, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public bool GetContentEnabled()
        {
            return pnlParentContainer.Enabled;
        }

        public void SetContentEnabled(bool value)
        {
            // Disabling the container also disables every generated panel, group box, checkbox and
            // spinner inside it.
            pnlParentContainer.Enabled = value;
        }

        // Set Details of current page
        private String panelTitleFormat = Resources.Lang.companyFmt;
        /// <summary>
        /// panelWidth sets each parking panel's width (554 - 2*1 = 552) and each group box's width
        /// (554 - 4*1 = 550).
        /// </summary>
        private int panelWidth = 554;
        /// <summary>
        /// Vertical offset of the first group box inside each parking panel, which leaves room for
        /// the title label added by ApplyPanelHeaders at (5,5).
        /// </summary>
        private int panelMinimumHeight = 32;
        private int margin = 1;

        public CounterSettingsPanel(ToolTip toolTip1)
        {
            InitializeComponent();
            SetLanguage(toolTip1);
        }

        /// <summary>
        /// Replaces the title label of every panel whose Tag parses as a non-negative index.
        /// dctDepartmentNames must contain every such index, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public void ApplyPanelHeaders(Dictionary<int, string> dctDepartmentNames)
        {
            foreach (Control ctrl in pnlParentContainer.Controls)
            {
                int deptIndex;
                if (GetDepartmentIndex(ctrl, out deptIndex))
                {
                    foreach (Label lbl in ctrl.Controls.OfType<Label>())
                    {
                        ctrl.Controls.Remove(lbl);
                    }
                    // The label text comes from the name keyed by the panel's Tag, not by the
                    // panel's position among the container's controls.
                    Label newLabel = GenerateTitleLabel(dctDepartmentNames[deptIndex]);
                    ctrl.Controls.Add(newLabel);
                }
            }
        }

        private bool GetDepartmentIndex(Control ctrl, out int deptIndex)
        {
            deptIndex = -1;
            // A null Tag yields a null string, which TryParse rejects. Panels from BuildPanels
            // carry an int Tag, whose ToString parses back to the same value.
            if (ctrl is Panel && int.TryParse(ctrl.Tag?.ToString(), out deptIndex))
            {
                return deptIndex >= 0;
            }
            return false;
        }

        private Label GenerateTitleLabel(String title)
        {
            return new Label()
            {
                Text = title,
                Location = new Point(5, 5),
                Font = new System.Drawing.Font(Resources.Lang.spoqaHanSansNEORegular, 15.75F, FontStyle.Bold, GraphicsUnit.Point, (byte)0),
                AutoSize = true
            };
        }

        /// <returns>key : parking index, list : Department List</returns>
        public Dictionary<int, List<AccessLevel>> GetDepartmentsByPanel()
        {
            // Keys are positions (0, 1, 2...) among the container's panels. Every panel gets an
            // entry, even when none of its departments are checked and its list is empty.
            Dictionary<int, List<AccessLevel>> deptes = new Dictionary<int, List<AccessLevel>>();
            int index = 0;
            foreach (Panel collection in pnlParentContainer.Controls.OfType<Panel>())
            {
                List<AccessLevel> cList = new List<AccessLevel>();
                deptes.Add(index, cList);

                foreach (GroupBox gb in collection.Controls.OfType<GroupBox>())
                {
                    ParkingCounterInfo cInfo = GetControlConfig(gb, index);
                    if (cInfo != null)
                    {
                        cList.Add(new AccessLevel(cInfo.DepartmentId, cInfo.DepartmentName));
                    }
                }

                index++;
            }
            return deptes;
        }

        public List<AccessLevel> GetDistinctDepartments()
        {
            List<AccessLevel> departmentList = new List<AccessLevel>();
            int index = 0;
            HashSet<int> departmentId = new HashSet<int>();
            // Scans all panels, and the first occurrence of each DepartmentId supplies the name.
            // The result is then sorted by name, so a department checked in two parking areas
            // appears once.
            foreach (Panel collection in pnlParentContainer.Controls.OfType<Panel>())
            {
                foreach (GroupBox gb in collection.Controls.OfType<GroupBox>())
                {
                    ParkingCounterInfo cInfo = GetControlConfig(gb, index);
                    if (cInfo != null && !departmentId.Contains(cInfo.DepartmentId))
                    {
                        departmentId.Add(cInfo.DepartmentId);
                        departmentList.Add(new AccessLevel(cInfo.DepartmentId, cInfo.DepartmentName));
                    }
                }
                index++;
            }

            departmentList.Sort((a, b) => { return a.GetName().CompareTo(b.GetName()); });
            return departmentList;
        }

        public List<ParkingCounterInfo> GetCountersForPanel(int parkingIdx)
        {
            List<ParkingCounterInfo> counterInfo = new List<ParkingCounterInfo>();
            int index = 0;
            foreach (Control collection in pnlParentContainer.Controls.OfType<Panel>())
            {
                // parkingIdx is matched against the panel's position in the Controls collection,
                // not against its Tag; an out-of-range index returns an empty list.
                if (index == parkingIdx)
                {
                    foreach (GroupBox gb in collection.Controls.OfType<GroupBox>())
                    {
                        ParkingCounterInfo cInfo = GetControlConfig(gb, index);
                        if (cInfo != null)
                        {
                            counterInfo.Add(cInfo);
                        }
                    }
                }
                index++;
            }
            return counterInfo;
        }

        public void ClearCounterPanel()
        {
            ControlHelper.RemoveControls(pnlParentContainer);
        }

        /// <summary>
        /// cList is indexed 0..Count-1 as parking indexes. Each entry is the list of counter
        /// settings searched for that parking area's departments.
        /// </summary>
        public void BuildPanels(List<AccessLevel> departmentList, DictParkingCounterInfo cList)
        {
            // Dispose existing layout
            ClearCounterPanel();

            // Add Panels
            // GroupBoxes in Panel as layout
            // Controls in GroupBoxes as drawing in earlier version
            ControlHelper.SuspendAllLayout(this);
            // The container starts at two margins tall and grows by each panel's height plus one
            // margin.
            pnlParentContainer.Height = margin * 2;

            int positionY = margin;
            for (int i = 0; i < cList.Count; i++)
            {
                // Panel margin top
                int positionPanelY = panelMinimumHeight;
                // Create Panel
                var panel = new Panel();

                panel.SuspendLayout();
                // Alternating white and whitesmoke backgrounds separate neighbouring parking
                // areas.
                panel.BackColor = i % 2 == 0 ? System.Drawing.Color.White : System.Drawing.Color.WhiteSmoke;
                panel.Location = new System.Drawing.Point(margin, positionY);
                panel.Size = new Size(panelWidth - 2 * margin, margin);
                panel.BorderStyle = BorderStyle.None;
                // The int Tag is what GetDepartmentIndex later parses to label the panel.
                panel.Tag = i;

                // Create Company GroupBox in Panel
                foreach (AccessLevel ci in departmentList)
                {
                    // A null result from GetCounterInfo means the department has no setting for
                    // this parking index, so its group box is built unchecked and disabled.
                    var companyGB = MakeCompanyGroupBox(ci, GetCounterInfo(i, ci.GetId(), cList[i]));
                    companyGB.Location = new Point(margin, positionPanelY);
                    positionPanelY += companyGB.Height + margin;
                    panel.Controls.Add(companyGB);
                }

                panel.Height = positionPanelY + margin;
                pnlParentContainer.Height += panel.Height + margin;

                pnlParentContainer.Controls.Add(panel);
                positionY += panel.Height + margin;


                pnlParentContainer.Controls.Add(panel);
            }
            ControlHelper.ResumeAllLayout(this);
        }

        private void SetLanguage(ToolTip toolTip1)
        {

            _localLabel.Text = Resources.Lang.hdrCompanySettings;

        }

        /// <summary>
        /// Turns one group box back into a counter setting, or returns null when its checkbox is
        /// unchecked. The cast throws unless the Tag is an AccessLevel, which MakeCompanyGroupBox
        /// always sets.
        /// </summary>
        private ParkingCounterInfo GetControlConfig(Control panel, int pIndex)
        {
            AccessLevel compInfo = (AccessLevel)panel.Tag;

            int max = 0;
            int min = 0;
            int elev = 0;

            // Spinner roles come from their Tag: null means elevator, true means maximum, false
            // means minimum. Group boxes from MakeCompanyGroupBox hold only the true-tagged
            // spinner, so elev and min stay 0 for them.
            foreach (Control ctrl in panel.Controls)
            {
                Type typ = ctrl.GetType();
                // Exact type comparison means subclasses of CheckBox or NumericUpDown are ignored.
                if (typ == typeof(CheckBox))
                {
                    if ((ctrl as CheckBox).Checked)
                    {
                        continue;
                    }

                    // Department which was not intended to be counted
                    return null;
                }
                else if (typ == typeof(NumericUpDown))
                {
                    // Elevator Status
                    if (ctrl.Tag == null)
                    {
                        // Casting the decimal Value to int truncates any fractional part; the
                        // spinners here keep the default of zero decimal places.
                        elev = (int)((NumericUpDown)ctrl).Value;
                    }
                    // Min or MAX
                    else if ((bool)ctrl.Tag)
                    {
                        max = (int)((NumericUpDown)ctrl).Value;
                    }
                    else
                    {
                        min = (int)((NumericUpDown)ctrl).Value;
                    }
                }
            }

            return new ParkingCounterInfo(pIndex, compInfo.GetId(), elev, compInfo.GetName(), max, min, 0);
        }

        private ParkingCounterInfo GetCounterInfo(int parkingIndex, int deptId, List<ParkingCounterInfo> counterInfo)
        {
            // Linear search returning the first entry that matches both department and parking
            // index, or null when none does.
            foreach (ParkingCounterInfo info in counterInfo)
            {
                if (info.DepartmentId == deptId
                    && info.ParkingIdx == parkingIndex)
                {
                    return info;
                }
            }
            return null;
        }

        private GroupBox MakeCompanyGroupBox(AccessLevel info, ParkingCounterInfo counterInfo)
        {
            GroupBox gbox = new GroupBox();
            gbox.SuspendLayout();

            #region SUB CONTROL GENERATE
            CheckBox checkBox = new CheckBox();
            NumericUpDown numericUpDown = new NumericUpDown();
            Label limitOp = new Label();

            gbox.Controls.Add(limitOp);
            gbox.Controls.Add(numericUpDown);
            gbox.Controls.Add(checkBox);
            #endregion

            #region GROUP BOX SETTING
            // This location is a placeholder; BuildPanels overwrites it to stack the group boxes.
            gbox.Location = new System.Drawing.Point(3, 12);
            gbox.Size = new System.Drawing.Size(panelWidth - 4 * margin, 86);
            gbox.TabStop = false;
            gbox.Text = String.Format(panelTitleFormat, info.GetName());
            // The AccessLevel in Tag lets GetControlConfig recover the department's id and name.
            gbox.Tag = info;
            #endregion

            #region CHECKBOX SETTING
            checkBox.AutoSize = true;
            checkBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            checkBox.Location = new System.Drawing.Point(260, 14);
            checkBox.Size = new System.Drawing.Size(250, 23);
            checkBox.Text = Resources.Lang.regulateAccess;
            checkBox.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            checkBox.UseVisualStyleBackColor = true;
            // Checked is set before CheckedChanged is attached, so building the panel raises no
            // change notification.
            checkBox.Checked = counterInfo != null;
            checkBox.CheckedChanged += checkBox_CheckedChanged;

            #endregion

            #region NUMERIC UP DOWN SETTING
            numericUpDown.BeginInit();
            numericUpDown.Location = new System.Drawing.Point(394, 43);
            numericUpDown.Size = new System.Drawing.Size(64, 27);
            numericUpDown.Enabled = counterInfo != null;
            // Caps the spinner at 5000. A stored MaxAllowed above this makes the Value assignment
            // throw ArgumentOutOfRangeException.
            numericUpDown.Maximum = new decimal(new int[] {
                5000,
                0,
                0,
                0});
            numericUpDown.Value = counterInfo == null ? 0 : counterInfo.MaxAllowed;

            ((System.ComponentModel.ISupportInitialize)(numericUpDown)).EndInit();

            // As with the checkbox, the ValueChanged handler is attached only after the initial
            // value is set, so loading does not raise settingChanged.
            numericUpDown.ValueChanged += numericUpDown_ValueChanged;
            // Tag true marks this spinner as the maximum for GetControlConfig.
            numericUpDown.Tag = true;
            #endregion

            #region LABEL FOR NUMERIC UP DOWN SETTING
            limitOp.AutoSize = true;
            limitOp.Location = new System.Drawing.Point(78, 45);
            limitOp.Size = new System.Drawing.Size(282, 19);
            limitOp.Text = Resources.Lang.maxAllowedNumber;
            // The label and spinner start enabled only when a stored setting exists, matching the
            // checkbox state.
            limitOp.Enabled = counterInfo != null;
            #endregion

            return gbox;
        }


        private void numericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            // Any spinner change in any group box raises the same control-wide notification with
            // no detail. Listeners must re-read the settings through the Get* methods.
            settingChanged?.Invoke(this, EventArgs.Empty);
        }

        void checkBox_CheckedChanged(object sender, System.EventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            // Toggles every non-checkbox sibling in the same group box to match the checkbox.
            // Unchecking also resets the spinner to 0, which, if the value was non-zero, raises
            // settingChanged once through ValueChanged before the raise below.
            foreach (Control cnt in (cb.Parent as GroupBox).Controls)
            {
                if (cnt.GetType() != typeof(CheckBox))
                {
                    cnt.Enabled = cb.Checked;
                }
                if (cnt.GetType() == typeof(NumericUpDown) && !cb.Checked)
                {
                    (cnt as NumericUpDown).Value = 0;
                }
            }

            settingChanged?.Invoke(this, EventArgs.Empty);
        }


        protected override void Dispose(bool disposing)
        {
            // components holds designer-created components; disposing them alongside the base
            // control releases their resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            this._pnl = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pnlBasePanel = new System.Windows.Forms.Panel();
            this.pnlParentContainer = new System.Windows.Forms.Panel();
            this._localLabel = new System.Windows.Forms.Label();
            this._pnl.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.pnlBasePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _pnl
            // 
            this._pnl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this._pnl.Controls.Add(this.groupBox1);
            this._pnl.Controls.Add(this._localLabel);
            this._pnl.Location = new System.Drawing.Point(0, 0);
            this._pnl.Name = "pnl";
            this._pnl.Size = new System.Drawing.Size(574, 388);
            this._pnl.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.groupBox1.Controls.Add(this.pnlBasePanel);
            this.groupBox1.Location = new System.Drawing.Point(0, 48);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(574, 337);
            this.groupBox1.TabIndex = 63;
            this.groupBox1.TabStop = false;
            // 
            // pnlBasePanel
            // 
            this.pnlBasePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlBasePanel.AutoScroll = true;
            this.pnlBasePanel.BackColor = System.Drawing.SystemColors.Control;
            this.pnlBasePanel.Controls.Add(this.pnlParentContainer);
            this.pnlBasePanel.Location = new System.Drawing.Point(1, 11);
            this.pnlBasePanel.Name = "pnlBasePanel";
            this.pnlBasePanel.Size = new System.Drawing.Size(572, 322);
            this.pnlBasePanel.TabIndex = 64;
            // 
            // pnlParentContainer
            // 
            this.pnlParentContainer.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.pnlParentContainer.BackColor = System.Drawing.SystemColors.Control;
            this.pnlParentContainer.Location = new System.Drawing.Point(8, 0);
            this.pnlParentContainer.Name = "pnlParentContainer";
            this.pnlParentContainer.Size = new System.Drawing.Size(556, 125);
            this.pnlParentContainer.TabIndex = 0;
            // 
            // _localLabel
            // 
            this._localLabel.AutoSize = true;
            this._localLabel.Font = new System.Drawing.Font(Resources.Lang.spoqaHanSansNEORegular, 26.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._localLabel.Location = new System.Drawing.Point(12, 4);
            this._localLabel.Name = "_localLabel";
            this._localLabel.Size = new System.Drawing.Size(268, 42);
            this._localLabel.TabIndex = 62;
            this._localLabel.Text = "회사 설정";
            // 
            // CounterSettingsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._pnl);
            this.Font = new System.Drawing.Font(Resources.Lang.spoqaHanSansNEORegular, 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "CompanySettingsUC";
            this.Size = new System.Drawing.Size(574, 388);
            this._pnl.ResumeLayout(false);
            this._pnl.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.pnlBasePanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }



        #endregion
    }
}
