/*
 * Shows one row panel per dictionary entry, each holding a group box per DepartmentTimeManagement
 * record, with a checkbox that turns time regulation on and a picker for the maximum parking time.
 * BuildRows creates the rows, SetRowTitles puts a company name label at the top of each row, and
 * ReadRowTimes copies the current checkbox and picker state back into the records stored in the
 * group boxes' Tag. Checkbox and picker changes are reported to handlers registered through
 * AddChangedHandler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Parking_R2_Mgr.DAO;
using static App.Resources.StringTable;

namespace ParkingControls
{
    public class DepartmentTimeEditor : UserControl
    {
        /// <summary>
        /// Handlers live in a plain delegate, are added and removed through the two methods below,
        /// and are invoked with this control as sender.
        /// </summary>
        private EventHandler m_ValueChanged;

        public void AddChangedHandler(EventHandler handler)
        {
            m_ValueChanged += handler;
        }

        public void RemoveChangedHandler(EventHandler handler)
        {
            m_ValueChanged -= handler;
        }

        /// <summary>
        /// While panMain is disabled, every row control inside it is unusable as well.
        /// </summary>
        public bool RowsEnabled
        {
            get { return panMain.Enabled; }
            set { panMain.Enabled = value; }
        }

        public Dictionary<int, List<DepartmentTimeManagement>> Rows
        {
            set { BuildRows(value); }
        }

        public DepartmentTimeEditor(ToolTip tip)
        {
            InitializeComponent();
            Translate(tip);
        }

        public void ClearRows()
        {
            B.ControlHelper.A(panMain);
        }

        /// <summary>
        /// Rows are looked up as params_[i] for i from 0 to Count - 1, so the keys must be exactly
        /// 0 to Count - 1, otherwise the indexer throws KeyNotFoundException.
        /// </summary>
        public void BuildRows(Dictionary<int, List<DepartmentTimeManagement>> params_)
        {
            ClearRows();

            B.ControlHelper.B(this);

            panMain.Height = 2;
            int pos = 1;
            for (int i = 0; i < params_.Count; ++i)
            {
                // Groups start at y = 32, leaving room for the label SetRowTitles places at (5,
                // 5). Each group box is 86 px plus a 1 px gap, so two records put y at 32 + 87 +
                // 87 = 206, the row becomes 207 px and panMain grows by 208.
                int y = m_nGroupHeight;

                Panel pan_ = new Panel();
                pan_.SuspendLayout();
                pan_.BackColor = i % 2 == 0 ? Color.White : Color.WhiteSmoke;
                pan_.Location = new Point(1, pos);
                pan_.Size = new Size(m_nGroupWidth - 2, 1);
                pan_.BorderStyle = BorderStyle.None;
                // SetRowTitles uses this row index to look up the company name.
                pan_.Tag = i;

                foreach (DepartmentTimeManagement g in params_[i])
                {
                    GroupBox gb = SetGroupBox(g);
                    gb.Location = new Point(1, y);
                    y += gb.Height + 1;

                    pan_.Controls.Add(gb);
                }

                pan_.Height = y + 1;

                panMain.Height += (pan_.Height + 1);
                panMain.Controls.Add(pan_);

                pos += pan_.Height + 1;

                panMain.Controls.Add(pan_);
            }

            B.ControlHelper.b(this);
        }

        /// <summary>
        /// Row panels are 2 px narrower than this width and group boxes 4 px narrower.
        /// </summary>
        const int m_nGroupWidth = 554;
        const int m_nGroupHeight = 32;

        const int m_nStartLeft = 1;

        private GroupBox SetGroupBox(DepartmentTimeManagement params_)
        {
            GroupBox gb = new GroupBox();
            gb.SuspendLayout();

            CheckBox cb = new CheckBox();
            DateTimePicker dtp = new DateTimePicker();
            Label lb = new Label();

            gb.Controls.Add(lb);
            gb.Controls.Add(dtp);
            gb.Controls.Add(cb);

            gb.Location = new Point(3, 12);
            gb.Size = new Size(m_nGroupWidth-4, 86);
            gb.TabStop = false;
            // Tag keeps the record itself so GetData can write the edited values back into it.
            gb.Text = string.Format(m_DepTitleFormat, params_.DepartmentName);
            gb.Tag = params_;

            cb.AutoSize = true;
            cb.CheckAlign = ContentAlignment.MiddleRight;
            cb.Location = new Point(260, 14);
            cb.Size = new Size(250, 23);
            cb.Text = Parking_R2_Mgr.Resources.Lang.regulateParkingTime;
            cb.TextAlign = ContentAlignment.MiddleRight;
            cb.UseVisualStyleBackColor = true;
            cb.Checked = params_.IsEnabled;
            cb.CheckedChanged += Cb_CheckedChanged;

            dtp.Location = new Point(394, 43);
            dtp.Size = new Size(64, 27);
            dtp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            dtp.Format = DateTimePickerFormat.Custom;
            dtp.CustomFormat = GetString121();
            dtp.ShowUpDown = true;
            dtp.Enabled = params_.IsEnabled;
            // The stored duration is shown as that offset from today's midnight.
            dtp.Value = DateTime.Today.Add(params_.MaxAllowedTime);
            dtp.ValueChanged += Dtp_ValueChanged;

            lb.AutoSize = true;
            lb.Location = new Point(78, 45);
            lb.Size = new Size(282, 19);
            lb.Text = Parking_R2_Mgr.Resources.Lang.maxAllowedParkingTime;
            lb.Enabled = params_.IsEnabled;

            return gb;
        }

        /// <summary>
        /// p_nIndex counts Panel children of panMain in collection order; an index with no matching
        /// panel gives an empty list. Each returned record is the one held in its group box's Tag,
        /// updated from the current checkbox and picker.
        /// </summary>
        public List <DepartmentTimeManagement> ReadRowTimes(int p_nIndex)
        {
            List<DepartmentTimeManagement> m_Result = new List<DepartmentTimeManagement>();

            int i = 0;
            foreach (Panel pan_ in panMain.Controls.OfType<Panel>())
            {
                if (i == p_nIndex)
                {
                    foreach (GroupBox gb in pan_.Controls.OfType<GroupBox>())
                    {
                        DepartmentTimeManagement data_ = GetData(gb, i);
                        if(data_ != null)
                        {
                            m_Result.Add(data_);
                        }
                    }
                }

                i++;
            }

            return m_Result;
        }

        /// <summary>
        /// Child controls are matched by exact type, so subclasses of CheckBox or DateTimePicker
        /// are not read. MaxAllowedTime takes the picker's TimeOfDay; a picker showing 01:30 gives
        /// 1 h 30 min.
        /// </summary>
        DepartmentTimeManagement GetData(Control param_, int nIndex)
        {
            DepartmentTimeManagement g = (DepartmentTimeManagement)param_.Tag;

            foreach (Control ctl_ in param_.Controls)
            {
                Type t = ctl_.GetType();
                if (t == typeof(CheckBox))
                {
                    g.IsEnabled = (ctl_ as CheckBox).Checked;
                }
                else if (t == typeof(DateTimePicker))
                {
                    g.MaxAllowedTime = ((DateTimePicker)ctl_).Value.TimeOfDay;
                }
            }

            return g;
        }

        /// <summary>
        /// Only panels whose Tag parses to a non-negative integer get a title, and their old labels
        /// are removed first so repeated calls leave one title. companyNames must hold every such
        /// tag, since a missing key throws KeyNotFoundException.
        /// </summary>
        public void SetRowTitles(Dictionary<int, string> companyNames)
        {

            foreach (Control control in panMain.Controls)
            {
                if (IsPanelWithTag(control, out int tagValue))
                {
                    Label label;
                    foreach (var label_ in control.Controls.OfType<Label>())
                        control.Controls.Remove(label_);

                    label = GetCompanyLabel(companyNames[tagValue]);
                    control.Controls.Add(label);
                }

            }
        }
        /// <summary>
        /// A null Tag yields a null string, which TryParse rejects, so the method returns false.
        /// </summary>
        private bool IsPanelWithTag(Control control, out int tagValue)
        {
            tagValue = -1;  // Default value for tag

            // Check if the Control is a Panel
            if (control is Panel panel)
            {
                // Attempt to convert the Tag to an integer
                if (int.TryParse(panel.Tag?.ToString(), out tagValue))
                {
                    return tagValue >= 0;
                }
            }

            return false;
        }

        // Method to create the company name label
        private Label GetCompanyLabel(string companyName)
        {
            return new Label
            {
                Text = companyName,
                Location = new Point(5, 5), // Position the label with some padding
                Font = new Font(GetString27(), 15.75f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0))),
                AutoSize = true
            };
        }

        /// <summary>
        /// Keeps the picker and label enabled in step with the checkbox. Unchecking also sets the
        /// picker to today's midnight, so the time read back later is zero. That assignment can
        /// raise Dtp_ValueChanged as well, so handlers may get two notifications for one click.
        /// </summary>
        private void Cb_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb_ = sender as CheckBox;

            foreach (Control ctl_ in (cb_.Parent as GroupBox).Controls)
            {
                if(ctl_.GetType() != typeof(CheckBox))
                {
                    ctl_.Enabled = cb_.Checked;
                }

                if(ctl_.GetType() == typeof(DateTimePicker) && !cb_.Checked)
                {
                    (ctl_ as DateTimePicker).Value = DateTime.Today;
                }

                if(ctl_.GetType() == typeof(Label))
                {
                    (ctl_ as Label).Enabled = cb_.Checked;
                }
            }

            m_ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Dtp_ValueChanged(object sender, EventArgs e)
        {
            m_ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        string m_DepTitleFormat = Parking_R2_Mgr.Resources.Lang.companyFmt;

        private void Translate(ToolTip param_)
        {
            lbTitle.Text = Parking_R2_Mgr.Resources.Lang.hdrTimemanagementSetup;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed frame: a title label, then a group box holding the auto-scrolling
        /// panScroll, which contains panMain, where BuildRows adds its rows and the designer row
        /// panRow is also placed.
        /// </summary>
        private void InitializeComponent()
        {
            this.panPre = new Panel();
            this.gbMain = new GroupBox();
            this.panScroll = new Panel();
            this.panMain = new Panel();
            this.panRow = new Panel();
            this.dtpRow = new DateTimePicker();
            this.cbRow = new CheckBox();
            this.lbRow = new Label();
            this.lbTitle = new Label();
            this.panPre.SuspendLayout();
            this.gbMain.SuspendLayout();
            this.panScroll.SuspendLayout();
            this.panMain.SuspendLayout();
            this.panRow.SuspendLayout();
            this.SuspendLayout();
            // 
            // panPre
            // 
            this.panPre.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panPre.Controls.Add(this.gbMain);
            this.panPre.Controls.Add(this.lbTitle);
            this.panPre.Location = new Point(0, 0);
            this.panPre.Name = GetString30();
            this.panPre.Size = new Size(574, 388);
            this.panPre.TabIndex = 2;
            // 
            // gbMain
            // 
            this.gbMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            this.gbMain.Controls.Add(this.panScroll);
            this.gbMain.Location = new Point(0, 48);
            this.gbMain.Name = GetString122();
            this.gbMain.Size = new Size(574, 318);
            this.gbMain.TabIndex = 72;
            this.gbMain.TabStop = false;
            // 
            // panScroll
            // 
            this.panScroll.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panScroll.AutoScroll = true;
            this.panScroll.BackColor = SystemColors.Control;
            this.panScroll.Controls.Add(this.panMain);
            this.panScroll.Location = new Point(1, 11);
            this.panScroll.Name = GetString115();
            this.panScroll.Size = new Size(572, 292);
            this.panScroll.TabIndex = 64;
            // 
            // panMain
            // 
            this.panMain.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panMain.BackColor = SystemColors.Control;
            this.panMain.Controls.Add(this.panRow);
            this.panMain.Location = new Point(8, 0);
            this.panMain.Name = GetString116();
            this.panMain.Size = new Size(570, 38);
            this.panMain.TabIndex = 0;
            // 
            // panRow
            // 
            this.panRow.Controls.Add(this.dtpRow);
            this.panRow.Controls.Add(this.cbRow);
            this.panRow.Controls.Add(this.lbRow);
            this.panRow.Location = new Point(3, 3);
            this.panRow.Name = GetString123();
            this.panRow.Size = new Size(563, m_nGroupHeight);
            this.panRow.TabIndex = 0;
            // 
            // dtpRow
            // 
            this.dtpRow.CustomFormat = GetString121();
            this.dtpRow.Format = DateTimePickerFormat.Custom;
            this.dtpRow.Location = new Point(454, 3);
            this.dtpRow.Name = GetString124();
            this.dtpRow.ShowUpDown = true;
            this.dtpRow.Size = new Size(79, 27);
            this.dtpRow.TabIndex = 73;
            this.dtpRow.Value = new DateTime(2025, 5, 13, 0, 0, 0, 0);
            // 
            // cbRow
            // 
            this.cbRow.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.cbRow.CheckAlign = ContentAlignment.MiddleCenter;
            this.cbRow.Location = new Point(339, 3);
            this.cbRow.Name = GetString125();
            this.cbRow.Size = new Size(64, 24);
            this.cbRow.TabIndex = 4;
            this.cbRow.UseVisualStyleBackColor = true;
            // 
            // lbRow
            // 
            this.lbRow.AutoSize = true;
            this.lbRow.Location = new Point(1, 7);
            this.lbRow.Name = GetString126();
            this.lbRow.Size = new Size(49, 19);
            this.lbRow.TabIndex = 0;
            this.lbRow.Text = GetString126();
            // 
            // lbTitle
            // 
            this.lbTitle.AutoSize = true;
            this.lbTitle.Font = new Font(GetString27(), 26.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lbTitle.Location = new Point(12, 4);
            this.lbTitle.Name = GetString127();
            this.lbTitle.Size = new Size(375, 42);
            this.lbTitle.TabIndex = 62;
            this.lbTitle.Text = GetString128();
            // 
            // DepartmentTimeEditor
            // 
            this.AutoScaleDimensions = new SizeF(8F, 19F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panPre);
            this.Font = new Font(GetString27(), 12f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new Padding(4);
            this.Name = GetString129();
            this.Size = new Size(574, 388);
            this.panPre.ResumeLayout(false);
            this.panPre.PerformLayout();
            this.gbMain.ResumeLayout(false);
            this.panScroll.ResumeLayout(false);
            this.panMain.ResumeLayout(false);
            this.panRow.ResumeLayout(false);
            this.panRow.PerformLayout();
            this.ResumeLayout(false);
        }

        private IContainer components;
        private Panel panPre;
        private Label lbTitle;
        private GroupBox gbMain;
        private Panel panScroll;
        private Panel panMain;
        private Panel panRow;
        private Label lbRow;
        private CheckBox cbRow;
        private DateTimePicker dtpRow;
    }
}
