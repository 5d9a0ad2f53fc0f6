namespace ParkingControls {
    using System;

    public class CameraSettingsPanel : System.Windows.Forms.UserControl {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.GroupBox gbxGeneralCameraSettings;
        private System.Windows.Forms.Button btnImageFolder;
        private System.Windows.Forms.Label lblImageFolder;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.CheckBox cbxEnableAnpr;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.NumericUpDown nudImageRetainTime;
        private System.Windows.Forms.Label lblImageRetainTime;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.NumericUpDown nudTcpPort;
        private System.Windows.Forms.Label lblTcpPort;
        private System.Windows.Forms.GroupBox gbxCameraBrand;
        private System.Windows.Forms.GroupBox gbxAcu;
        private System.Windows.Forms.TableLayoutPanel tlpAcuHeader;
        private System.Windows.Forms.Label lblAcuName;
        private System.Windows.Forms.Label lblDirection;
        private System.Windows.Forms.Label lblCameraName;
        private System.Windows.Forms.Panel pnlAcuScroll;
        private System.Windows.Forms.Panel pnlAcuRows;
        private System.Windows.Forms.NumericUpDown nudIgnoreTime;
        private System.Windows.Forms.Label lblIgnoreTime;
        private System.Windows.Forms.NumericUpDown nudConfidenceThreshold;
        private System.Windows.Forms.Label lblConfidenceThreshold;
        private System.Windows.Forms.NumericUpDown nudOppositeIgnoreTime;
        private System.Windows.Forms.Label lblOppositeIgnoreTime;
        private System.Windows.Forms.Label lblOppositeCameraInfo;
        private System.Windows.Forms.ComboBox cmbCameraBrand;

        private System.Collections.Generic.List<EntryDirectionPanel> acuRows = new System.Collections.Generic.List<EntryDirectionPanel>();

        public event EventHandler SettingsChanged;

        public string ImageFolder {
            get {
                return this.lblImageFolder.Text;
            }
            set {
                this.lblImageFolder.Text = value;
                this.folderBrowserDialog.SelectedPath = value;
            }
        }

        public int IgnoreTime {
            get {
                return (int)this.nudIgnoreTime.Value;
            }
            set {
                this.nudIgnoreTime.Value = (decimal)value;
            }
        }

        public int ConfidenceThreshold {
            get {
                return (int)this.nudConfidenceThreshold.Value;
            }
            set {
                this.nudConfidenceThreshold.Value = (decimal)value;
            }
        }

        public int OppositeIgnoreTime {
            get {
                return (int)this.nudOppositeIgnoreTime.Value;
            }
            set {
                this.nudOppositeIgnoreTime.Value = (decimal)value;
            }
        }

        public bool AnprEnabled {
            get {
                return this.cbxEnableAnpr.Checked;
            }
            set {
                if ((value != this.cbxEnableAnpr.Checked)) {
                    this.cbxEnableAnpr.Checked = value;
                    return;
                }
                this.cbxEnableAnpr_CheckedChanged(this, System.EventArgs.Empty);
            }
        }

        public int CameraType {
            get {
                return this.GetCameraTypeFromSelection();
            }
            set {
                this.SelectCameraType(value);
            }
        }

        public int TcpPort {
            get {
                return (int)this.nudTcpPort.Value;
            }
            set {
                this.nudTcpPort.Value = (decimal)value;
            }
        }

        public System.Collections.Generic.List<LorvaTro.DAO.AcuCameraName> Cameras {
            get {
                return this.BuildCameraList();
            }
            set {
                this.PopulateCameras(value);
            }
        }

        public string UserName {
            get {
                return this.txtUserName.Text;
            }
            set {
                this.txtUserName.Text = value;
                if (string.IsNullOrWhiteSpace(value)) {
                    this.Password = App.Resources.StringTable.GetString19();
                    return;
                }
            }
        }

        public string Password {
            get {
                return this.txtPassword.Text;
            }
            set {
                if (string.IsNullOrWhiteSpace(this.UserName)) {
                    this.txtPassword.Text = App.Resources.StringTable.GetString19();
                    return;
                }
                this.txtPassword.Text = value;
            }
        }

        public int ImageRetainTime {
            get {
                return (int)this.nudImageRetainTime.Value;
            }
            set {
                this.nudImageRetainTime.Value = (decimal)value;
            }
        }

        public CameraSettingsPanel(System.Windows.Forms.ToolTip toolTip) {
            this.InitializeComponent();
            this.ApplyLocalization(toolTip);
        }

        private int GetCameraTypeFromSelection() {
            int index = this.cmbCameraBrand.SelectedIndex;
            if ((index == 0)) {
                return 5;
            }
            if ((index == 1)) {
                return 6;
            }
            if ((index == 2)) {
                return 3;
            }
            if ((index == 3)) {
                return 1;
            }
            if ((index == 4)) {
                return 2;
            }
            if ((index == 5)) {
                return 0;
            }
            if ((index == 6)) {
                return 4;
            }
            if ((index == 7)) {
                return 999;
            }
            throw new Exception(string.Format(App.Resources.StringTable.GetString29(), index));
        }

        private void SelectCameraType(int cameraType) {
            if ((cameraType == 0)) {
                this.cmbCameraBrand.SelectedIndex = 5;
                return;
            }
            if ((cameraType == 1)) {
                this.cmbCameraBrand.SelectedIndex = 3;
                return;
            }
            if ((cameraType == 2)) {
                this.cmbCameraBrand.SelectedIndex = 4;
                return;
            }
            if ((cameraType == 3)) {
                this.cmbCameraBrand.SelectedIndex = 2;
                return;
            }
            if ((cameraType == 4)) {
                this.cmbCameraBrand.SelectedIndex = 6;
                return;
            }
            if ((cameraType == 5)) {
                this.cmbCameraBrand.SelectedIndex = 0;
                return;
            }
            if ((cameraType == 6)) {
                this.cmbCameraBrand.SelectedIndex = 1;
                return;
            }
            if ((cameraType == 999)) {
                this.cmbCameraBrand.SelectedIndex = 7;
                return;
            }
        }

        private void ApplyLocalization(System.Windows.Forms.ToolTip toolTip) {
            this.lblHeader.Text = Parking_R2_Mgr.Resources.Lang.hdrANPRCameraSupport;
            this.cbxEnableAnpr.Text = Parking_R2_Mgr.Resources.Lang.cbxEnableANPRCameraSupport;
            this.btnImageFolder.Text = Parking_R2_Mgr.Resources.Lang.btnImageFolder;
            this.gbxGeneralCameraSettings.Text = Parking_R2_Mgr.Resources.Lang.gbxGeneralCameraSettings;
            this.lblImageRetainTime.Text = Parking_R2_Mgr.Resources.Lang.lblImageRetainTime;
            this.lblUserName.Text = Parking_R2_Mgr.Resources.Lang.lblUserName;
            this.lblTcpPort.Text = Parking_R2_Mgr.Resources.Lang.lblTCPPort;
            this.lblPassword.Text = Parking_R2_Mgr.Resources.Lang.lblPassWord;
            this.lblIgnoreTime.Text = Parking_R2_Mgr.Resources.Lang.lblIgnoreTime;
            this.gbxAcu.Text = Parking_R2_Mgr.Resources.Lang.gbxLumoACU;
            this.lblAcuName.Text = Parking_R2_Mgr.Resources.Lang.lblAcuName;
            this.lblDirection.Text = Parking_R2_Mgr.Resources.Lang.lblDirection;
            this.lblCameraName.Text = Parking_R2_Mgr.Resources.Lang.lblCameraName;
            this.gbxCameraBrand.Text = Parking_R2_Mgr.Resources.Lang.gbCameraBrand;
            this.lblConfidenceThreshold.Text = Parking_R2_Mgr.Resources.Lang.lblConfidenceThreshold;
            this.lblOppositeCameraInfo.Text = Parking_R2_Mgr.Resources.Lang.lblOppCamInfo;
            this.lblOppositeIgnoreTime.Text = Parking_R2_Mgr.Resources.Lang.lblOppositeCamerIgnoreTime;
            toolTip.SetToolTip(this.lblConfidenceThreshold, Parking_R2_Mgr.Resources.Lang.ttConfidenceThreshold);
            toolTip.SetToolTip(this.lblOppositeIgnoreTime, Parking_R2_Mgr.Resources.Lang.ttOppositeCamera);
        }

        private void btnImageFolder_Click(object sender, System.EventArgs e) {
            if ((this.folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)) {
                this.ImageFolder = this.folderBrowserDialog.SelectedPath;
                this.SettingsChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        private void cbxEnableAnpr_CheckedChanged(object sender, System.EventArgs e) {
            this.gbxGeneralCameraSettings.Enabled = this.cbxEnableAnpr.Checked;
            this.gbxCameraBrand.Enabled = this.cbxEnableAnpr.Checked;
            this.gbxAcu.Enabled = this.cbxEnableAnpr.Checked;
            this.SettingsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private System.Collections.Generic.List<LorvaTro.DAO.AcuCameraName> BuildCameraList() {
            System.Collections.Generic.List<LorvaTro.DAO.AcuCameraName> result = new System.Collections.Generic.List<LorvaTro.DAO.AcuCameraName>();
            foreach (EntryDirectionPanel row in this.acuRows) {
                LorvaTro.DAO.AcuCameraName camera = new LorvaTro.DAO.AcuCameraName();
                camera.AcuName = row.Caption;
                camera.AcuSerial = row.RowIndex;
                camera.CameraName = row.Value;
                camera.IsEntranceCamera = row.IsInGoing;
                camera.InUse = row.Checked;
                camera.SubAddress = row.Spacing;
                result.Add(camera);
            }
            return result;
        }

        private void PopulateCameras(System.Collections.Generic.List<LorvaTro.DAO.AcuCameraName> cameras) {
            global::B.ControlHelper.A(this.pnlAcuRows);
            global::B.ControlHelper.B(this);
            int spacing = 3;
            int top = spacing;
            this.pnlAcuRows.Height = spacing;
            int width = this.pnlAcuRows.Width;
            this.acuRows.Clear();
            try {
                foreach (LorvaTro.DAO.AcuCameraName acuobj in cameras) {
                    int rowHeight = this.AddCameraRow(acuobj, top, width);
                    if ((rowHeight > 0)) {
                        this.pnlAcuRows.Height = (this.pnlAcuRows.Height + (rowHeight + spacing));
                        top = (top + (rowHeight + spacing));
                    }
                }
                this.pnlAcuRows.Height = (this.pnlAcuRows.Height + 3);
            }
            finally {
                global::B.ControlHelper.b(this);
                this.cmbCameraBrand.SelectedIndex = 0;
            }
        }

        private int AddCameraRow(LorvaTro.DAO.AcuCameraName camera, int top, int width) {
            EntryDirectionPanel row = new EntryDirectionPanel();
            row.Width = width;
            row.Location = new System.Drawing.Point(0, top);
            row.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right);
            row.Caption = camera.AcuName;
            row.IsInGoing = camera.IsEntranceCamera;
            row.RowIndex = camera.AcuSerial;
            row.Value = camera.CameraName;
            row.Spacing = camera.SubAddress;
            EntryDirectionPanel entry = row;
            entry.Changed += new System.EventHandler(this.Setting_Changed);
            this.pnlAcuRows.Controls.Add(entry);
            this.acuRows.Add(entry);
            return entry.Height;
        }

        
        private void Credentials_Leave(object sender, System.EventArgs e) {
            if (sender == this.txtUserName && string.IsNullOrWhiteSpace(this.txtUserName.Text))
            {
                this.txtPassword.Text = App.Resources.StringTable.GetString19();
            }
            this.SettingsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        private void Setting_Changed(object sender, System.EventArgs e) {
            this.SettingsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        protected override void Dispose(bool disposing) {
            if ((disposing && this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.pnlMain = new System.Windows.Forms.Panel();
            this.lblHeader = new System.Windows.Forms.Label();
            this.gbxCameraBrand = new System.Windows.Forms.GroupBox();
            this.cmbCameraBrand = new System.Windows.Forms.ComboBox();
            this.gbxAcu = new System.Windows.Forms.GroupBox();
            this.tlpAcuHeader = new System.Windows.Forms.TableLayoutPanel();
            this.lblAcuName = new System.Windows.Forms.Label();
            this.lblDirection = new System.Windows.Forms.Label();
            this.lblCameraName = new System.Windows.Forms.Label();
            this.pnlAcuScroll = new System.Windows.Forms.Panel();
            this.pnlAcuRows = new System.Windows.Forms.Panel();
            this.cbxEnableAnpr = new System.Windows.Forms.CheckBox();
            this.gbxGeneralCameraSettings = new System.Windows.Forms.GroupBox();
            this.lblOppositeCameraInfo = new System.Windows.Forms.Label();
            this.nudOppositeIgnoreTime = new System.Windows.Forms.NumericUpDown();
            this.lblOppositeIgnoreTime = new System.Windows.Forms.Label();
            this.nudConfidenceThreshold = new System.Windows.Forms.NumericUpDown();
            this.lblConfidenceThreshold = new System.Windows.Forms.Label();
            this.nudIgnoreTime = new System.Windows.Forms.NumericUpDown();
            this.lblIgnoreTime = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.nudTcpPort = new System.Windows.Forms.NumericUpDown();
            this.lblTcpPort = new System.Windows.Forms.Label();
            this.nudImageRetainTime = new System.Windows.Forms.NumericUpDown();
            this.lblImageRetainTime = new System.Windows.Forms.Label();
            this.btnImageFolder = new System.Windows.Forms.Button();
            this.lblImageFolder = new System.Windows.Forms.Label();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.pnlMain.SuspendLayout();
            this.gbxCameraBrand.SuspendLayout();
            this.gbxAcu.SuspendLayout();
            this.tlpAcuHeader.SuspendLayout();
            this.pnlAcuScroll.SuspendLayout();
            this.gbxGeneralCameraSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudOppositeIgnoreTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudConfidenceThreshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIgnoreTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTcpPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudImageRetainTime)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlMain.Controls.Add(this.lblHeader);
            this.pnlMain.Controls.Add(this.gbxCameraBrand);
            this.pnlMain.Controls.Add(this.gbxAcu);
            this.pnlMain.Controls.Add(this.cbxEnableAnpr);
            this.pnlMain.Controls.Add(this.gbxGeneralCameraSettings);
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Name = App.Resources.StringTable.GetString30();
            this.pnlMain.Size = new System.Drawing.Size(574, 388);
            this.pnlMain.TabIndex = 5;
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new System.Drawing.Font(App.Resources.StringTable.GetString27(), 26.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lblHeader.Location = new System.Drawing.Point(12, 4);
            this.lblHeader.Name = App.Resources.StringTable.GetString31();
            this.lblHeader.Size = new System.Drawing.Size(362, 42);
            this.lblHeader.TabIndex = 62;
            this.lblHeader.Text = App.Resources.StringTable.GetString32();
            // 
            // gbxCameraBrand
            // 
            this.gbxCameraBrand.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.gbxCameraBrand.Controls.Add(this.cmbCameraBrand);
            this.gbxCameraBrand.Location = new System.Drawing.Point(7, 230);
            this.gbxCameraBrand.Name = App.Resources.StringTable.GetString33();
            this.gbxCameraBrand.Size = new System.Drawing.Size(560, 45);
            this.gbxCameraBrand.TabIndex = 73;
            this.gbxCameraBrand.TabStop = false;
            this.gbxCameraBrand.Text = App.Resources.StringTable.GetString34();
            // 
            // cmbCameraBrand
            // 
            this.cmbCameraBrand.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbCameraBrand.FormattingEnabled = true;
            this.cmbCameraBrand.Items.AddRange(new object[] {
                        App.Resources.StringTable.GetString35(),
                        App.Resources.StringTable.GetString36(),
                        App.Resources.StringTable.GetString37(),
                        App.Resources.StringTable.GetString38(),
                        App.Resources.StringTable.GetString39(),
                        App.Resources.StringTable.GetString40(),
                        App.Resources.StringTable.GetString41(),
                        "Test"});
            this.cmbCameraBrand.Location = new System.Drawing.Point(135, 13);
            this.cmbCameraBrand.Name = App.Resources.StringTable.GetString42();
            this.cmbCameraBrand.Size = new System.Drawing.Size(296, 27);
            this.cmbCameraBrand.TabIndex = 4;
            this.cmbCameraBrand.SelectedIndexChanged += new System.EventHandler(this.Setting_Changed);
            // 
            // gbxAcu
            // 
            this.gbxAcu.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.gbxAcu.Controls.Add(this.tlpAcuHeader);
            this.gbxAcu.Controls.Add(this.pnlAcuScroll);
            this.gbxAcu.Location = new System.Drawing.Point(7, 275);
            this.gbxAcu.Name = App.Resources.StringTable.GetString43();
            this.gbxAcu.Size = new System.Drawing.Size(560, 108);
            this.gbxAcu.TabIndex = 72;
            this.gbxAcu.TabStop = false;
            this.gbxAcu.Text = App.Resources.StringTable.GetString44();
            // 
            // tlpAcuHeader
            // 
            this.tlpAcuHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpAcuHeader.ColumnCount = 4;
            this.tlpAcuHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tlpAcuHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 70F));
            this.tlpAcuHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
            this.tlpAcuHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30F));
            this.tlpAcuHeader.Controls.Add(this.lblAcuName, 1, 0);
            this.tlpAcuHeader.Controls.Add(this.lblDirection, 2, 0);
            this.tlpAcuHeader.Controls.Add(this.lblCameraName, 3, 0);
            this.tlpAcuHeader.Location = new System.Drawing.Point(6, 23);
            this.tlpAcuHeader.Name = App.Resources.StringTable.GetString45();
            this.tlpAcuHeader.RowCount = 1;
            this.tlpAcuHeader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpAcuHeader.Size = new System.Drawing.Size(550, 25);
            this.tlpAcuHeader.TabIndex = 1;
            // 
            // lblAcuName
            // 
            this.lblAcuName.AutoSize = true;
            this.lblAcuName.Font = new System.Drawing.Font(App.Resources.StringTable.GetString27(), 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.lblAcuName.Location = new System.Drawing.Point(19, 3);
            this.lblAcuName.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.lblAcuName.Name = App.Resources.StringTable.GetString22();
            this.lblAcuName.Size = new System.Drawing.Size(81, 19);
            this.lblAcuName.TabIndex = 0;
            this.lblAcuName.Text = App.Resources.StringTable.GetString46();
            // 
            // lblDirection
            // 
            this.lblDirection.AutoSize = true;
            this.lblDirection.Font = new System.Drawing.Font(App.Resources.StringTable.GetString27(), 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.lblDirection.Location = new System.Drawing.Point(322, 3);
            this.lblDirection.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.lblDirection.Name = App.Resources.StringTable.GetString47();
            this.lblDirection.Size = new System.Drawing.Size(68, 19);
            this.lblDirection.TabIndex = 2;
            this.lblDirection.Text = App.Resources.StringTable.GetString48();
            // 
            // lblCameraName
            // 
            this.lblCameraName.AutoSize = true;
            this.lblCameraName.Font = new System.Drawing.Font(App.Resources.StringTable.GetString27(), 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.lblCameraName.Location = new System.Drawing.Point(422, 3);
            this.lblCameraName.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.lblCameraName.Name = App.Resources.StringTable.GetString49();
            this.lblCameraName.Size = new System.Drawing.Size(106, 19);
            this.lblCameraName.TabIndex = 3;
            this.lblCameraName.Text = App.Resources.StringTable.GetString50();
            // 
            // pnlAcuScroll
            // 
            this.pnlAcuScroll.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlAcuScroll.AutoScroll = true;
            this.pnlAcuScroll.BackColor = System.Drawing.SystemColors.Control;
            this.pnlAcuScroll.Controls.Add(this.pnlAcuRows);
            this.pnlAcuScroll.Location = new System.Drawing.Point(6, 51);
            this.pnlAcuScroll.Name = App.Resources.StringTable.GetString51();
            this.pnlAcuScroll.Size = new System.Drawing.Size(550, 51);
            this.pnlAcuScroll.TabIndex = 0;
            // 
            // pnlAcuRows
            // 
            this.pnlAcuRows.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlAcuRows.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlAcuRows.BackColor = System.Drawing.SystemColors.Control;
            this.pnlAcuRows.Location = new System.Drawing.Point(3, 3);
            this.pnlAcuRows.Name = App.Resources.StringTable.GetString52();
            this.pnlAcuRows.Size = new System.Drawing.Size(544, 28);
            this.pnlAcuRows.TabIndex = 1;
            // 
            // cbxEnableAnpr
            // 
            this.cbxEnableAnpr.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.cbxEnableAnpr.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbxEnableAnpr.Location = new System.Drawing.Point(12, 30);
            this.cbxEnableAnpr.Name = App.Resources.StringTable.GetString53();
            this.cbxEnableAnpr.Size = new System.Drawing.Size(553, 23);
            this.cbxEnableAnpr.TabIndex = 71;
            this.cbxEnableAnpr.Text = App.Resources.StringTable.GetString54();
            this.cbxEnableAnpr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbxEnableAnpr.UseVisualStyleBackColor = true;
            this.cbxEnableAnpr.CheckedChanged += new System.EventHandler(this.cbxEnableAnpr_CheckedChanged);
            // 
            // gbxGeneralCameraSettings
            // 
            this.gbxGeneralCameraSettings.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.gbxGeneralCameraSettings.Controls.Add(this.lblOppositeCameraInfo);
            this.gbxGeneralCameraSettings.Controls.Add(this.nudOppositeIgnoreTime);
            this.gbxGeneralCameraSettings.Controls.Add(this.lblOppositeIgnoreTime);
            this.gbxGeneralCameraSettings.Controls.Add(this.nudConfidenceThreshold);
            this.gbxGeneralCameraSettings.Controls.Add(this.lblConfidenceThreshold);
            this.gbxGeneralCameraSettings.Controls.Add(this.nudIgnoreTime);
            this.gbxGeneralCameraSettings.Controls.Add(this.lblIgnoreTime);
            this.gbxGeneralCameraSettings.Controls.Add(this.txtPassword);
            this.gbxGeneralCameraSettings.Controls.Add(this.lblPassword);
            this.gbxGeneralCameraSettings.Controls.Add(this.txtUserName);
            this.gbxGeneralCameraSettings.Controls.Add(this.lblUserName);
            this.gbxGeneralCameraSettings.Controls.Add(this.nudTcpPort);
            this.gbxGeneralCameraSettings.Controls.Add(this.lblTcpPort);
            this.gbxGeneralCameraSettings.Controls.Add(this.nudImageRetainTime);
            this.gbxGeneralCameraSettings.Controls.Add(this.lblImageRetainTime);
            this.gbxGeneralCameraSettings.Controls.Add(this.btnImageFolder);
            this.gbxGeneralCameraSettings.Controls.Add(this.lblImageFolder);
            this.gbxGeneralCameraSettings.Location = new System.Drawing.Point(7, 48);
            this.gbxGeneralCameraSettings.Name = App.Resources.StringTable.GetString55();
            this.gbxGeneralCameraSettings.Size = new System.Drawing.Size(560, 180);
            this.gbxGeneralCameraSettings.TabIndex = 69;
            this.gbxGeneralCameraSettings.TabStop = false;
            this.gbxGeneralCameraSettings.Text = App.Resources.StringTable.GetString56();
            // 
            // lblOppositeCameraInfo
            // 
            this.lblOppositeCameraInfo.AutoSize = true;
            this.lblOppositeCameraInfo.Font = new System.Drawing.Font(App.Resources.StringTable.GetString27(), 10F);
            this.lblOppositeCameraInfo.Location = new System.Drawing.Point(291, 117);
            this.lblOppositeCameraInfo.Name = App.Resources.StringTable.GetString57();
            this.lblOppositeCameraInfo.Size = new System.Drawing.Size(244, 17);
            this.lblOppositeCameraInfo.TabIndex = 16;
            this.lblOppositeCameraInfo.Text = App.Resources.StringTable.GetString58();
            // 
            // nudOppositeIgnoreTime
            // 
            this.nudOppositeIgnoreTime.Location = new System.Drawing.Point(232, 112);
            this.nudOppositeIgnoreTime.Maximum = new decimal(new int[] {
                        300,
                        0,
                        0,
                        0});
            this.nudOppositeIgnoreTime.Name = App.Resources.StringTable.GetString59();
            this.nudOppositeIgnoreTime.Size = new System.Drawing.Size(53, 27);
            this.nudOppositeIgnoreTime.TabIndex = 15;
            // 
            // lblOppositeIgnoreTime
            // 
            this.lblOppositeIgnoreTime.Location = new System.Drawing.Point(3, 114);
            this.lblOppositeIgnoreTime.Name = App.Resources.StringTable.GetString60();
            this.lblOppositeIgnoreTime.Size = new System.Drawing.Size(222, 19);
            this.lblOppositeIgnoreTime.TabIndex = 14;
            this.lblOppositeIgnoreTime.Text = App.Resources.StringTable.GetString61();
            this.lblOppositeIgnoreTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // nudConfidenceThreshold
            // 
            this.nudConfidenceThreshold.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.nudConfidenceThreshold.Location = new System.Drawing.Point(496, 80);
            this.nudConfidenceThreshold.Minimum = new decimal(new int[] {
                        1,
                        0,
                        0,
                        -2147483648});
            this.nudConfidenceThreshold.Name = App.Resources.StringTable.GetString62();
            this.nudConfidenceThreshold.Size = new System.Drawing.Size(53, 27);
            this.nudConfidenceThreshold.TabIndex = 13;
            this.nudConfidenceThreshold.Value = new decimal(new int[] {
                        1,
                        0,
                        0,
                        -2147483648});
            // 
            // lblConfidenceThreshold
            // 
            this.lblConfidenceThreshold.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblConfidenceThreshold.Location = new System.Drawing.Point(307, 82);
            this.lblConfidenceThreshold.Name = App.Resources.StringTable.GetString63();
            this.lblConfidenceThreshold.Size = new System.Drawing.Size(183, 19);
            this.lblConfidenceThreshold.TabIndex = 12;
            this.lblConfidenceThreshold.Text = App.Resources.StringTable.GetString64();
            this.lblConfidenceThreshold.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // nudIgnoreTime
            // 
            this.nudIgnoreTime.Location = new System.Drawing.Point(232, 80);
            this.nudIgnoreTime.Maximum = new decimal(new int[] {
                        3600,
                        0,
                        0,
                        0});
            this.nudIgnoreTime.Name = App.Resources.StringTable.GetString65();
            this.nudIgnoreTime.Size = new System.Drawing.Size(53, 27);
            this.nudIgnoreTime.TabIndex = 11;
            this.nudIgnoreTime.Value = new decimal(new int[] {
                        30,
                        0,
                        0,
                        0});
            // 
            // lblIgnoreTime
            // 
            this.lblIgnoreTime.Location = new System.Drawing.Point(2, 82);
            this.lblIgnoreTime.Name = App.Resources.StringTable.GetString66();
            this.lblIgnoreTime.Size = new System.Drawing.Size(223, 19);
            this.lblIgnoreTime.TabIndex = 10;
            this.lblIgnoreTime.Text = App.Resources.StringTable.GetString67();
            this.lblIgnoreTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtPassword
            // 
            this.txtPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPassword.Location = new System.Drawing.Point(397, 144);
            this.txtPassword.Name = App.Resources.StringTable.GetString68();
            this.txtPassword.PasswordChar = '#';
            this.txtPassword.Size = new System.Drawing.Size(152, 27);
            this.txtPassword.TabIndex = 9;
            this.txtPassword.Leave += new System.EventHandler(this.Credentials_Leave);
            // 
            // lblPassword
            // 
            this.lblPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPassword.Location = new System.Drawing.Point(303, 147);
            this.lblPassword.Name = App.Resources.StringTable.GetString69();
            this.lblPassword.Size = new System.Drawing.Size(94, 19);
            this.lblPassword.TabIndex = 8;
            this.lblPassword.Text = App.Resources.StringTable.GetString70();
            this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(135, 144);
            this.txtUserName.Name = App.Resources.StringTable.GetString71();
            this.txtUserName.Size = new System.Drawing.Size(150, 27);
            this.txtUserName.TabIndex = 7;
            this.txtUserName.Leave += new System.EventHandler(this.Credentials_Leave);
            // 
            // lblUserName
            // 
            this.lblUserName.Location = new System.Drawing.Point(11, 147);
            this.lblUserName.Name = App.Resources.StringTable.GetString72();
            this.lblUserName.Size = new System.Drawing.Size(118, 19);
            this.lblUserName.TabIndex = 6;
            this.lblUserName.Text = App.Resources.StringTable.GetString73();
            this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // nudTcpPort
            // 
            this.nudTcpPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.nudTcpPort.Location = new System.Drawing.Point(494, 48);
            this.nudTcpPort.Maximum = new decimal(new int[] {
                        65000,
                        0,
                        0,
                        0});
            this.nudTcpPort.Minimum = new decimal(new int[] {
                        1024,
                        0,
                        0,
                        0});
            this.nudTcpPort.Name = App.Resources.StringTable.GetString74();
            this.nudTcpPort.Size = new System.Drawing.Size(55, 27);
            this.nudTcpPort.TabIndex = 5;
            this.nudTcpPort.Value = new decimal(new int[] {
                        8090,
                        0,
                        0,
                        0});
            // 
            // lblTcpPort
            // 
            this.lblTcpPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTcpPort.Location = new System.Drawing.Point(336, 50);
            this.lblTcpPort.Name = App.Resources.StringTable.GetString75();
            this.lblTcpPort.Size = new System.Drawing.Size(152, 19);
            this.lblTcpPort.TabIndex = 4;
            this.lblTcpPort.Text = App.Resources.StringTable.GetString76();
            this.lblTcpPort.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // nudImageRetainTime
            // 
            this.nudImageRetainTime.Location = new System.Drawing.Point(232, 48);
            this.nudImageRetainTime.Maximum = new decimal(new int[] {
                        10000,
                        0,
                        0,
                        0});
            this.nudImageRetainTime.Name = App.Resources.StringTable.GetString77();
            this.nudImageRetainTime.Size = new System.Drawing.Size(53, 27);
            this.nudImageRetainTime.TabIndex = 3;
            this.nudImageRetainTime.Value = new decimal(new int[] {
                        248,
                        0,
                        0,
                        0});
            // 
            // lblImageRetainTime
            // 
            this.lblImageRetainTime.Location = new System.Drawing.Point(11, 50);
            this.lblImageRetainTime.Name = App.Resources.StringTable.GetString78();
            this.lblImageRetainTime.Size = new System.Drawing.Size(215, 19);
            this.lblImageRetainTime.TabIndex = 2;
            this.lblImageRetainTime.Text = App.Resources.StringTable.GetString79();
            this.lblImageRetainTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnImageFolder
            // 
            this.btnImageFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnImageFolder.Font = new System.Drawing.Font(App.Resources.StringTable.GetString27(), 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnImageFolder.Location = new System.Drawing.Point(477, 18);
            this.btnImageFolder.Name = App.Resources.StringTable.GetString80();
            this.btnImageFolder.Size = new System.Drawing.Size(72, 23);
            this.btnImageFolder.TabIndex = 1;
            this.btnImageFolder.Text = App.Resources.StringTable.GetString81();
            this.btnImageFolder.UseVisualStyleBackColor = true;
            this.btnImageFolder.Click += new System.EventHandler(this.btnImageFolder_Click);
            // 
            // lblImageFolder
            // 
            this.lblImageFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblImageFolder.Location = new System.Drawing.Point(6, 19);
            this.lblImageFolder.Name = App.Resources.StringTable.GetString82();
            this.lblImageFolder.Size = new System.Drawing.Size(465, 24);
            this.lblImageFolder.TabIndex = 0;
            this.lblImageFolder.Text = App.Resources.StringTable.GetString83();
            // 
            // folderBrowserDialog
            // 
            this.folderBrowserDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
            // 
            // CameraSettingsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlMain);
            this.Font = new System.Drawing.Font(App.Resources.StringTable.GetString27(), 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = App.Resources.StringTable.GetString84();
            this.Size = new System.Drawing.Size(574, 388);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.gbxCameraBrand.ResumeLayout(false);
            this.gbxAcu.ResumeLayout(false);
            this.tlpAcuHeader.ResumeLayout(false);
            this.tlpAcuHeader.PerformLayout();
            this.pnlAcuScroll.ResumeLayout(false);
            this.gbxGeneralCameraSettings.ResumeLayout(false);
            this.gbxGeneralCameraSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudOppositeIgnoreTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudConfidenceThreshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudIgnoreTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudTcpPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudImageRetainTime)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
