/*
 * Wraps two groups of inputs behind get/set pairs: a ticker interval in seconds that can be
 * switched off, and a retention count in days plus a daily check time. The enable checkbox decides
 * whether the interval input and its labels are usable, both on user clicks and through
 * SetTickerEnabled. FillTranslation replaces designer texts with language resources, and only the
 * constructor taking a ToolTip calls it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Net2Base.DAO;
using App.Resources;

namespace ParkingControls
{
    public class RetentionSettingsControl : UserControl
    {
        private IContainer components;
        private Panel pnlMain;
        private Label lblHeader;
        private GroupBox gbxRetentionTime;
        private Label lblSec;
        private NumericUpDown nudRetentionTime;
        private Label lblRetentionTime;
        private GroupBox gbxParkingData;
        private Label lblLocalDbRetentionTime;
        private NumericUpDown nudLocalDBRetentionTime;
        private CheckBox cbxEnable;
        private Label lblDays;
        private Label lblCheckOn;
        private Label lblRemark;
        private DateTimePicker dtmCheckOnTime;

        public bool IsTickerEnabled()
        {
            return cbxEnable.Checked;
        }

        public void SetTickerEnabled(bool value)
        {
            // Checked raises CheckedChanged only when it changes, so the lines below also apply
            // the state when it was already equal.
            cbxEnable.Checked = value;
            lblRetentionTime.Enabled = value;
            nudRetentionTime.Enabled = value;
            lblSec.Enabled = value;
        }

        public int GetTickerInterval()
        {
            // A disabled ticker reads as 0 whatever the input shows; SetTickerInterval turns 0
            // back into 300, the input's minimum.
            if (cbxEnable.Checked)
                return (int)nudRetentionTime.Value;
            else
                return 0;
        }

        public void SetTickerInterval(int value)
        {
            // The input accepts 300 to 28800; any other nonzero value makes the NumericUpDown
            // Value setter throw ArgumentOutOfRangeException.
            if (value != 0)
                nudRetentionTime.Value = value;
            else
                nudRetentionTime.Value = 5 * 60;
        }

        public int GetLocalRetentionDays()
        {
            return (int)nudLocalDBRetentionTime.Value;
        }

        public void SetLocalRetentionDays(int value)
        {
            // Values above 600, the input's Maximum, throw ArgumentOutOfRangeException.
            nudLocalDBRetentionTime.Value = value;
        }

        public Time GetRetentionTime()
        {
            var dtm = dtmCheckOnTime.Value;
            return new Time(dtm.Hour, dtm.Minute, dtm.Second);
        }

        public void SetRetentionTime(Time value)
        {
            // The date part is ignored by GetRetentionTime, and seconds always become 0.
            dtmCheckOnTime.Value = new DateTime(2021, 3, 10, value.Hour, value.Min, 0);
        }

        public RetentionSettingsControl(ToolTip mTooltip)
        {
            InitializeComponent();
            FillTranslation(mTooltip);
        }

        private void FillTranslation(ToolTip mTooltip)
        {
            cbxEnable.Text = Parking_R2_Mgr.Resources.Lang.enableTickerBox;
            lblRetentionTime.Text = Parking_R2_Mgr.Resources.Lang.lblRetentionTime;
            gbxRetentionTime.Text = Parking_R2_Mgr.Resources.Lang.gbxRetentionTime;
            lblSec.Text = Parking_R2_Mgr.Resources.Lang.lblSec;

            gbxParkingData.Text = Parking_R2_Mgr.Resources.Lang.gbxParkingData;
            lblCheckOn.Text = Parking_R2_Mgr.Resources.Lang.lblCheckOn;
            lblLocalDbRetentionTime.Text = Parking_R2_Mgr.Resources.Lang.lblLocalDbRetentionTime;
            lblDays.Text = Parking_R2_Mgr.Resources.Lang.lblDays;
            lblRemark.Text = Parking_R2_Mgr.Resources.Lang.lblRemark;

            lblHeader.Text = Parking_R2_Mgr.Resources.Lang.hdrTickerBoxAndPresence;

        }

        /// <summary>
        /// Skips FillTranslation, so the designer-set texts stay.
        /// </summary>
        public RetentionSettingsControl()
        {
            InitializeComponent();
        }

        private void cbxEnable_CheckedChanged(object sender, EventArgs e)
        {
            lblRetentionTime.Enabled = cbxEnable.Checked;
            nudRetentionTime.Enabled = cbxEnable.Checked;
            lblSec.Enabled = cbxEnable.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlMain = new Panel();
            this.gbxParkingData = new GroupBox();
            this.dtmCheckOnTime = new DateTimePicker();
            this.lblRemark = new Label();
            this.lblCheckOn = new Label();
            this.lblDays = new Label();
            this.lblLocalDbRetentionTime = new Label();
            this.nudLocalDBRetentionTime = new NumericUpDown();
            this.gbxRetentionTime = new GroupBox();
            this.cbxEnable = new CheckBox();
            this.lblSec = new Label();
            this.nudRetentionTime = new NumericUpDown();
            this.lblRetentionTime = new Label();
            this.lblHeader = new Label();
            this.pnlMain.SuspendLayout();
            this.gbxParkingData.SuspendLayout();
            ((ISupportInitialize)(this.nudLocalDBRetentionTime)).BeginInit();
            this.gbxRetentionTime.SuspendLayout();
            ((ISupportInitialize)(this.nudRetentionTime)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pnlMain.Controls.Add(this.gbxParkingData);
            this.pnlMain.Controls.Add(this.gbxRetentionTime);
            this.pnlMain.Controls.Add(this.lblHeader);
            this.pnlMain.Location = new Point(0, 0);
            this.pnlMain.Name = StringTable.GetString30();
            this.pnlMain.Size = new Size(574, 388);
            this.pnlMain.TabIndex = 3;
            // 
            // gbxParkingData
            // 
            this.gbxParkingData.Anchor = AnchorStyles.Top;
            this.gbxParkingData.Controls.Add(this.dtmCheckOnTime);
            this.gbxParkingData.Controls.Add(this.lblRemark);
            this.gbxParkingData.Controls.Add(this.lblCheckOn);
            this.gbxParkingData.Controls.Add(this.lblDays);
            this.gbxParkingData.Controls.Add(this.lblLocalDbRetentionTime);
            this.gbxParkingData.Controls.Add(this.nudLocalDBRetentionTime);
            this.gbxParkingData.Location = new Point(7, 189);
            this.gbxParkingData.Name = StringTable.GetString294();
            this.gbxParkingData.Size = new Size(560, 117);
            this.gbxParkingData.TabIndex = 70;
            this.gbxParkingData.TabStop = false;
            this.gbxParkingData.Text = StringTable.GetString295();
            // 
            // dtmCheckOnTime
            // 
            this.dtmCheckOnTime.CustomFormat = StringTable.GetString121();
            this.dtmCheckOnTime.Format = DateTimePickerFormat.Custom;
            this.dtmCheckOnTime.Location = new Point(176, 69);
            this.dtmCheckOnTime.Name = StringTable.GetString124();
            this.dtmCheckOnTime.ShowUpDown = true;
            this.dtmCheckOnTime.Size = new Size(79, 27);
            this.dtmCheckOnTime.TabIndex = 72;
            // 
            // lblRemark
            // 
            this.lblRemark.Font = new Font(StringTable.GetString27(), 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblRemark.Location = new Point(347, 52);
            this.lblRemark.Name = StringTable.GetString296();
            this.lblRemark.Size = new Size(184, 52);
            this.lblRemark.TabIndex = 7;
            this.lblRemark.Text = StringTable.GetString297();
            // 
            // lblCheckOn
            // 
            this.lblCheckOn.AutoSize = true;
            this.lblCheckOn.Location = new Point(6, 75);
            this.lblCheckOn.Name = StringTable.GetString298();
            this.lblCheckOn.Size = new Size(150, 19);
            this.lblCheckOn.TabIndex = 4;
            this.lblCheckOn.Text = StringTable.GetString299();
            // 
            // lblDays
            // 
            this.lblDays.AutoSize = true;
            this.lblDays.Location = new Point(262, 38);
            this.lblDays.Name = StringTable.GetString300();
            this.lblDays.Size = new Size(71, 19);
            this.lblDays.TabIndex = 2;
            this.lblDays.Text = StringTable.GetString301();
            // 
            // lblLocalDbRetentionTime
            // 
            this.lblLocalDbRetentionTime.AutoSize = true;
            this.lblLocalDbRetentionTime.Location = new Point(6, 37);
            this.lblLocalDbRetentionTime.Name = StringTable.GetString302();
            this.lblLocalDbRetentionTime.Size = new Size(109, 19);
            this.lblLocalDbRetentionTime.TabIndex = 1;
            this.lblLocalDbRetentionTime.Text = StringTable.GetString303();
            // 
            // nudLocalDBRetentionTime
            // 
            this.nudLocalDBRetentionTime.Location = new Point(176, 36);
            this.nudLocalDBRetentionTime.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
            this.nudLocalDBRetentionTime.Minimum = new decimal(new int[] { 1, 0, 0, -2147483648 });
            this.nudLocalDBRetentionTime.Name = StringTable.GetString304();
            this.nudLocalDBRetentionTime.Size = new Size(80, 27);
            this.nudLocalDBRetentionTime.TabIndex = 0;
            this.nudLocalDBRetentionTime.Value = new decimal(new int[] { 60, 0, 0, 0 });
            // 
            // gbxRetentionTime
            // 
            this.gbxRetentionTime.Anchor = AnchorStyles.Top;
            this.gbxRetentionTime.Controls.Add(this.cbxEnable);
            this.gbxRetentionTime.Controls.Add(this.lblSec);
            this.gbxRetentionTime.Controls.Add(this.nudRetentionTime);
            this.gbxRetentionTime.Controls.Add(this.lblRetentionTime);
            this.gbxRetentionTime.Location = new Point(7, 81);
            this.gbxRetentionTime.Name = StringTable.GetString305();
            this.gbxRetentionTime.Size = new Size(560, 102);
            this.gbxRetentionTime.TabIndex = 69;
            this.gbxRetentionTime.TabStop = false;
            this.gbxRetentionTime.Text = StringTable.GetString306();
            // 
            // cbxEnable
            // 
            this.cbxEnable.Anchor = AnchorStyles.Top;
            this.cbxEnable.AutoSize = true;
            this.cbxEnable.CheckAlign = ContentAlignment.MiddleRight;
            this.cbxEnable.Location = new Point(188, 26);
            this.cbxEnable.Name = StringTable.GetString307();
            this.cbxEnable.Size = new Size(344, 23);
            this.cbxEnable.TabIndex = 67;
            this.cbxEnable.Text = StringTable.GetString308();
            this.cbxEnable.UseVisualStyleBackColor = true;
            this.cbxEnable.CheckedChanged += new EventHandler(this.cbxEnable_CheckedChanged);
            // 
            // lblSec
            // 
            this.lblSec.AutoSize = true;
            this.lblSec.Location = new Point(457, 61);
            this.lblSec.Name = StringTable.GetString158();
            this.lblSec.Size = new Size(31, 19);
            this.lblSec.TabIndex = 65;
            this.lblSec.Text = StringTable.GetString145();
            // 
            // nudRetentionTime
            // 
            this.nudRetentionTime.Location = new Point(375, 59);
            this.nudRetentionTime.Maximum = new decimal(new int[] { 28800, 0, 0, 0 });
            this.nudRetentionTime.Minimum = new decimal(new int[] { 300, 0, 0, 0 });
            this.nudRetentionTime.Name = StringTable.GetString309();
            this.nudRetentionTime.Size = new Size(76, 27);
            this.nudRetentionTime.TabIndex = 64;
            this.nudRetentionTime.Value = new decimal(new int[] { 300, 0, 0, 0 });
            // 
            // lblRetentionTime
            // 
            this.lblRetentionTime.AutoSize = true;
            this.lblRetentionTime.Location = new Point(70, 61);
            this.lblRetentionTime.Name = StringTable.GetString310();
            this.lblRetentionTime.Size = new Size(223, 19);
            this.lblRetentionTime.TabIndex = 0;
            this.lblRetentionTime.Text = StringTable.GetString311();
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new Font(StringTable.GetString27(), 26.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.Location = new Point(12, 4);
            this.lblHeader.Name = StringTable.GetString312();
            this.lblHeader.Size = new Size(353, 42);
            this.lblHeader.TabIndex = 62;
            this.lblHeader.Text = StringTable.GetString313();
            // 
            // RetentionSettingsControl
            // 
            this.AutoScaleDimensions = new SizeF(8F, 19F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pnlMain);
            this.Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new Padding(4);
            this.Name = StringTable.GetString314();
            this.Size = new Size(574, 388);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.gbxParkingData.ResumeLayout(false);
            this.gbxParkingData.PerformLayout();
            ((ISupportInitialize)(this.nudLocalDBRetentionTime)).EndInit();
            this.gbxRetentionTime.ResumeLayout(false);
            this.gbxRetentionTime.PerformLayout();
            ((ISupportInitialize)(this.nudRetentionTime)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
