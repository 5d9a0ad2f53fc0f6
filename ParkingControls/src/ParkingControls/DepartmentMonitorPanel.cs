/*
 * A Windows Forms user control that lists departments, each with an editable monitor number and an
 * icon showing whether the number is unset, unique or shared with another row.
 * SetDepartmentMonitors rebuilds the rows from a list, keeps that list, and maps each row's
 * NumericUpDown to its PictureBox. GetDepartmentMonitors writes the current spinner values back
 * into the same list objects and returns that list. Editing a number or toggling the enable
 * checkbox invokes the handlers attached through AddMonitorChanged, and the checkbox also enables
 * or disables the group box holding the rows.
 */
using Parking_R2_Mgr.DAO;
using Parking_R2_Mgr.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ParkingControls
{
    public class DepartmentMonitorPanel : UserControl
    {
        /// <summary>
        /// Maps each row spinner to its status icon. The spinner's Tag holds the department id, so
        /// this dictionary is the only way rows are found. BuildRows fills it and ClearRows empties
        /// it.
        /// </summary>
        private Dictionary<NumericUpDown, PictureBox> monitorPictures;
        /// <summary>
        /// The list last passed to SetDepartmentMonitors, or null before the first call.
        /// CollectMonitors updates its items in place.
        /// </summary>
        private List<DepartmentMonitorId> departmentMonitors;
        private EventHandler monitorChanged;
        private IContainer components;
        private Panel mainPanel;
        private Label titleLabel;
        private Label enableLabel;
        private CheckBox enableCheckBox;
        private GroupBox monitorGroupBox;
        private Panel scrollPanel;
        private Panel rowsPanel;
        private Label monitorIdHeaderLabel;
        private Label departmentHeaderLabel;
        private Label validHeaderLabel;
        private Panel firstRowPanel;
        private Label firstRowLabel;
        private PictureBox firstRowPictureBox;
        private NumericUpDown firstRowNumericUpDown;

        /// <summary>
        /// Combines the handler with the current delegate, then swaps it in only if the field is
        /// unchanged. If another thread replaced it meanwhile, the loop retries so no concurrent
        /// add or remove is lost.
        /// </summary>
        public void AddMonitorChanged(EventHandler handler)
        {
            EventHandler eventHandler = monitorChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref monitorChanged, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }

        /// <summary>
        /// Same compare-and-swap retry loop as AddMonitorChanged, but removing the handler.
        /// </summary>
        public void RemoveMonitorChanged(EventHandler handler)
        {
            EventHandler eventHandler = monitorChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref monitorChanged, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }

        public List<DepartmentMonitorId> GetDepartmentMonitors()
        {
            return CollectMonitors();
        }

        public void SetDepartmentMonitors(List<DepartmentMonitorId> monitors)
        {
            BuildRows(monitors);
        }

        public bool GetEnableChecked()
        {
            return enableCheckBox.Checked;
        }

        public void SetEnableChecked(bool value)
        {
            enableCheckBox.Checked = value;
        }

        public DepartmentMonitorPanel(ToolTip toolTip)
        {
            InitializeComponent();
            monitorPictures = new Dictionary<NumericUpDown, PictureBox>();
            ApplyTexts(toolTip);
        }

        /// <summary>
        /// Overwrites each item's MonitorId with its spinner value. A department with no matching
        /// spinner gets 0.
        /// </summary>
        private List<DepartmentMonitorId> CollectMonitors()
        {
            if (departmentMonitors == null)
            {
                return null;
            }
            foreach (DepartmentMonitorId item in departmentMonitors)
            {
                item.MonitorId = GetMonitorId(item.DepartmentId);
            }
            return departmentMonitors;
        }

        /// <summary>
        /// Linear search on the int Tag set in BuildRows; the first match wins.
        /// </summary>
        private int GetMonitorId(int departmentId)
        {
            foreach (KeyValuePair<NumericUpDown, PictureBox> item in monitorPictures)
            {
                if ((int)item.Key.Tag == departmentId)
                {
                    return (int)item.Key.Value;
                }
            }
            return 0;
        }

        /// <summary>
        /// Emptying the map first means later lookups and duplicate checks ignore the old rows.
        /// </summary>
        public void ClearRows()
        {
            monitorPictures.Clear();
            global::B.ControlHelper.A(rowsPanel);
        }

        private void BuildRows(List<DepartmentMonitorId> cps)
        {
            ClearRows();
            global::B.ControlHelper.B(this);
            departmentMonitors = cps;
            HashSet<int> hashSet = new HashSet<int>();
            // Rows are 6 pixels narrower than rowsPanel, and num is the next row's top, starting
            // at 3 and advancing 35 (32 height plus 3 gap). For example, three rows sit at y=3, 38
            // and 73, and rowsPanel ends 108 high.
            int need = rowsPanel.Width - 6;
            int num = 3;
            bool flag = false;
            foreach (DepartmentMonitorId cp in cps)
            {
                Panel panel = new Panel();
                panel.SuspendLayout();
                panel.Location = new Point(3, num);
                panel.Size = new Size(need, 32);
                // Rows alternate colours, with the first row WhiteSmoke and the next White.
                panel.BackColor = (flag ? Color.White : Color.WhiteSmoke);
                panel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                flag = !flag;
                num += 35;
                rowsPanel.Controls.Add(panel);
                Label label = new Label();
                label.Location = new Point(1, 6);
                // The label is need-240 wide. With rowsPanel 570 wide, need is 564, so the label
                // is 324 wide, the spinner sits at x=356 and the icon at x=465.
                label.Size = new Size(need - 522 + 282, 19);
                label.Text = cp.DepartmentName;
                label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                NumericUpDown numericUpDown = new NumericUpDown();
                numericUpDown.BeginInit();
                numericUpDown.Location = new Point(need - 208, 3);
                numericUpDown.Size = new Size(64, 27);
                numericUpDown.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                numericUpDown.Maximum = new decimal(9999, 0, 0, false, 0);
                numericUpDown.Tag = cp.DepartmentId;
                // The value is assigned after Maximum is set and before the handler is attached,
                // so building rows never raises monitorChanged. A MonitorId outside 0..9999 makes
                // NumericUpDown throw ArgumentOutOfRangeException.
                numericUpDown.Value = cp.MonitorId;
                numericUpDown.ValueChanged += OnMonitorValueChanged;
                numericUpDown.EndInit();
                // Only later repeats of a nonzero number are flagged. For example, with numbers 5,
                // 5, 0, the first row gets Bitmap04, the second Bitmap03 and the third no image.
                bool flagError = false;
                if (cp.MonitorId > 0)
                {
                    flagError = hashSet.Contains(cp.MonitorId);
                    if (!flagError)
                    {
                        hashSet.Add(cp.MonitorId);
                    }
                }
                PictureBox pictureBox = new PictureBox();
                pictureBox.Image = (Image)((cp.MonitorId == 0) ? null : (flagError ? ImageResources.Bitmap03 : ImageResources.Bitmap04));
                pictureBox.Location = new Point(need - 99, 2);
                pictureBox.Size = new Size(27, 27);
                pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
                pictureBox.TabStop = false;
                pictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                monitorPictures.Add(numericUpDown, pictureBox);
                panel.Controls.Add(label);
                panel.Controls.Add(numericUpDown);
                panel.Controls.Add(pictureBox);
            }
            // Growing rowsPanel to fit every row lets the AutoScroll scrollPanel scroll through
            // them.
            rowsPanel.Height = num;
            global::B.ControlHelper.b(this);
        }

        private void ApplyTexts(ToolTip toolTip)
        {
            titleLabel.Text = Lang.hdrNet2EntryMonitorSettings;
            monitorIdHeaderLabel.Text = Lang.lblMonitorId;
            enableLabel.Text = Lang.lblEnableNet2Entry;
            departmentHeaderLabel.Text = Lang.lblDepartmentCompany;
            monitorGroupBox.Text = Lang.gbxNet2EntryMonitor;
            validHeaderLabel.Text = Lang.lblValid;
        }

        /// <summary>
        /// Updates only this row's icon: no image for 0, Bitmap03 if another row holds the same
        /// number, otherwise Bitmap04. Other rows sharing the old or new number keep their icons.
        /// Spinners not in the map are ignored, and monitorChanged is raised after the icon update.
        /// </summary>
        private void OnMonitorValueChanged(object sender, EventArgs e)
        {
            NumericUpDown numericUpDown = sender as NumericUpDown;
            if (!monitorPictures.ContainsKey(numericUpDown))
            {
                return;
            }
            int num = (int)numericUpDown.Value;
            if (num == 0)
            {
                monitorPictures[numericUpDown].Image = null;
            }
            else if (IsDuplicate(num))
            {
                monitorPictures[numericUpDown].Image = ImageResources.Bitmap03;
            }
            else
            {
                monitorPictures[numericUpDown].Image = ImageResources.Bitmap04;
            }
            monitorChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Counts every spinner, including the caller's own, so more than one match means another
        /// row shares the number. For example, values 7, 7, 3 give a count of 2 for 7, which
        /// returns true.
        /// </summary>
        private bool IsDuplicate(int value)
        {
            int num = 0;
            foreach (KeyValuePair<NumericUpDown, PictureBox> item in monitorPictures)
            {
                if ((int)item.Key.Value == value)
                {
                    num++;
                }
            }
            return num > 1;
        }

        /// <summary>
        /// The group box starts disabled, and it stays disabled until this box is checked.
        /// </summary>
        private void OnEnableCheckedChanged(object sender, EventArgs e)
        {
            monitorGroupBox.Enabled = enableCheckBox.Checked;
            monitorChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed layout with the group box disabled. rowsPanel starts with one
        /// placeholder row whose spinner has no handler and is not in monitorPictures.
        /// </summary>
        private void InitializeComponent()
        {
            mainPanel = new System.Windows.Forms.Panel();
            enableCheckBox = new System.Windows.Forms.CheckBox();
            enableLabel = new System.Windows.Forms.Label();
            monitorGroupBox = new System.Windows.Forms.GroupBox();
            validHeaderLabel = new System.Windows.Forms.Label();
            monitorIdHeaderLabel = new System.Windows.Forms.Label();
            departmentHeaderLabel = new System.Windows.Forms.Label();
            scrollPanel = new System.Windows.Forms.Panel();
            rowsPanel = new System.Windows.Forms.Panel();
            firstRowPanel = new System.Windows.Forms.Panel();
            firstRowPictureBox = new System.Windows.Forms.PictureBox();
            firstRowNumericUpDown = new System.Windows.Forms.NumericUpDown();
            firstRowLabel = new System.Windows.Forms.Label();
            titleLabel = new System.Windows.Forms.Label();
            mainPanel.SuspendLayout();
            monitorGroupBox.SuspendLayout();
            scrollPanel.SuspendLayout();
            rowsPanel.SuspendLayout();
            firstRowPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)firstRowPictureBox).BeginInit();
            ((System.ComponentModel.ISupportInitialize)firstRowNumericUpDown).BeginInit();
            SuspendLayout();
            mainPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            mainPanel.Controls.Add(enableCheckBox);
            mainPanel.Controls.Add(enableLabel);
            mainPanel.Controls.Add(monitorGroupBox);
            mainPanel.Controls.Add(titleLabel);
            mainPanel.Location = new System.Drawing.Point(0, 0);
            mainPanel.Name = "CarFilterGroup_Common";
            mainPanel.Size = new System.Drawing.Size(574, 388);
            mainPanel.TabIndex = 2;
            enableCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Top;
            enableCheckBox.AutoSize = true;
            enableCheckBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            enableCheckBox.Location = new System.Drawing.Point(546, 57);
            enableCheckBox.Name = "chkEmbeddingMonitor";
            enableCheckBox.Size = new System.Drawing.Size(15, 14);
            enableCheckBox.TabIndex = 69;
            enableCheckBox.UseVisualStyleBackColor = true;
            enableCheckBox.CheckedChanged += new System.EventHandler(OnEnableCheckedChanged);
            enableLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            enableLabel.Location = new System.Drawing.Point(142, 54);
            enableLabel.Name = "label3";
            enableLabel.Size = new System.Drawing.Size(398, 19);
            enableLabel.TabIndex = 70;
            enableLabel.Text = "Net2 입차 모니터 정보 사용하기";
            enableLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            monitorGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom;
            monitorGroupBox.Controls.Add(validHeaderLabel);
            monitorGroupBox.Controls.Add(monitorIdHeaderLabel);
            monitorGroupBox.Controls.Add(departmentHeaderLabel);
            monitorGroupBox.Controls.Add(scrollPanel);
            monitorGroupBox.Enabled = false;
            monitorGroupBox.Location = new System.Drawing.Point(0, 68);
            monitorGroupBox.Name = "gbxEmbeddingMonitor";
            monitorGroupBox.Size = new System.Drawing.Size(574, 318);
            monitorGroupBox.TabIndex = 71;
            monitorGroupBox.TabStop = false;
            monitorGroupBox.Text = "Net2 입차 모니터";
            validHeaderLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            validHeaderLabel.AutoSize = true;
            validHeaderLabel.Font = new System.Drawing.Font("굴림", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            validHeaderLabel.Location = new System.Drawing.Point(446, 23);
            validHeaderLabel.Name = "label2";
            validHeaderLabel.Size = new System.Drawing.Size(46, 19);
            validHeaderLabel.TabIndex = 67;
            validHeaderLabel.Text = "운영 /";
            monitorIdHeaderLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            monitorIdHeaderLabel.AutoSize = true;
            monitorIdHeaderLabel.Font = new System.Drawing.Font("굴림", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            monitorIdHeaderLabel.Location = new System.Drawing.Point(340, 23);
            monitorIdHeaderLabel.Name = "lblEntryMonitorNo";
            monitorIdHeaderLabel.Size = new System.Drawing.Size(88, 19);
            monitorIdHeaderLabel.TabIndex = 66;
            monitorIdHeaderLabel.Text = "연계차량번호";
            departmentHeaderLabel.AutoSize = true;
            departmentHeaderLabel.Font = new System.Drawing.Font("굴림", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            departmentHeaderLabel.Location = new System.Drawing.Point(6, 23);
            departmentHeaderLabel.Name = "lblDepartmentCompanyText";
            departmentHeaderLabel.Size = new System.Drawing.Size(209, 19);
            departmentHeaderLabel.TabIndex = 65;
            departmentHeaderLabel.Text = "회사";
            scrollPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            scrollPanel.AutoScroll = true;
            scrollPanel.BackColor = System.Drawing.SystemColors.Control;
            scrollPanel.Controls.Add(rowsPanel);
            scrollPanel.Location = new System.Drawing.Point(1, 45);
            scrollPanel.Name = "panel3";
            scrollPanel.Size = new System.Drawing.Size(572, 267);
            scrollPanel.TabIndex = 64;
            rowsPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            rowsPanel.BackColor = System.Drawing.SystemColors.Control;
            rowsPanel.Controls.Add(firstRowPanel);
            rowsPanel.Location = new System.Drawing.Point(1, 1);
            rowsPanel.Name = "panelEmbeddingCompanyAll";
            rowsPanel.Size = new System.Drawing.Size(570, 38);
            rowsPanel.TabIndex = 0;
            firstRowPanel.Controls.Add(firstRowPictureBox);
            firstRowPanel.Controls.Add(firstRowNumericUpDown);
            firstRowPanel.Controls.Add(firstRowLabel);
            firstRowPanel.Location = new System.Drawing.Point(3, 3);
            firstRowPanel.Name = "panelEmbeddingCompanyFirst";
            firstRowPanel.Size = new System.Drawing.Size(563, 32);
            firstRowPanel.TabIndex = 0;
            firstRowPictureBox.Image = (System.Drawing.Image)ImageResources.Bitmap04;
            firstRowPictureBox.Location = new System.Drawing.Point(442, 2);
            firstRowPictureBox.Name = "pictureBox26";
            firstRowPictureBox.Size = new System.Drawing.Size(27, 27);
            firstRowPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            firstRowPictureBox.TabIndex = 2;
            firstRowPictureBox.TabStop = false;
            firstRowNumericUpDown.Location = new System.Drawing.Point(333, 3);
            firstRowNumericUpDown.Maximum = new decimal(new int[4] { 9999, 0, 0, 0 });
            firstRowNumericUpDown.Name = "nudEmbeddingMonitorNoAll";
            firstRowNumericUpDown.Size = new System.Drawing.Size(84, 27);
            firstRowNumericUpDown.TabIndex = 1;
            firstRowLabel.AutoSize = true;
            firstRowLabel.Location = new System.Drawing.Point(1, 7);
            firstRowLabel.Name = "labelEmbeddingCompanyValue";
            firstRowLabel.Size = new System.Drawing.Size(49, 19);
            firstRowLabel.TabIndex = 0;
            firstRowLabel.Text = "labelEmbeddingCompanyValue";
            titleLabel.AutoSize = true;
            titleLabel.Font = new System.Drawing.Font("굴림", 26.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            titleLabel.Location = new System.Drawing.Point(12, 4);
            titleLabel.Name = "lblEmbeddingMonitorId";
            titleLabel.Size = new System.Drawing.Size(413, 42);
            titleLabel.TabIndex = 62;
            titleLabel.Text = "Net2 입차 안내 정보 설정";
            base.AutoScaleDimensions = new System.Drawing.SizeF(8f, 19f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(mainPanel);
            Font = new System.Drawing.Font("굴림", 12f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            Margin = new System.Windows.Forms.Padding(4);
            Name = "EmbeddingMonitor_CarPark";
            Size = new System.Drawing.Size(574, 388);
            mainPanel.ResumeLayout(false);
            mainPanel.PerformLayout();
            monitorGroupBox.ResumeLayout(false);
            monitorGroupBox.PerformLayout();
            scrollPanel.ResumeLayout(false);
            rowsPanel.ResumeLayout(false);
            firstRowPanel.ResumeLayout(false);
            firstRowPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)firstRowPictureBox).EndInit();
            ((System.ComponentModel.ISupportInitialize)firstRowNumericUpDown).EndInit();
            ResumeLayout(false);
        }
    }
}
