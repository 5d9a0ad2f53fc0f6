namespace ParkingControls
{
    partial class IcpConPanel
    {
        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary> 
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InitializeComponent() {
            this.pnlRoot = new System.Windows.Forms.Panel();
            this.cbxEnableICPConSupport = new System.Windows.Forms.CheckBox();
            this.gbxSelectedICPCon = new System.Windows.Forms.GroupBox();
            this.lblPortNum = new System.Windows.Forms.Label();
            this.lblSelType = new System.Windows.Forms.Label();
            this.lblSelIPAddr = new System.Windows.Forms.Label();
            this.lblSelName = new System.Windows.Forms.Label();
            this.pnlSelIcpConList = new System.Windows.Forms.Panel();
            this.pnlSelIcpContent = new System.Windows.Forms.Panel();
            this.pnlSelIcpInfo = new System.Windows.Forms.Panel();
            this.lblSelDI = new System.Windows.Forms.Label();
            this.lblSelTypeVal = new System.Windows.Forms.Label();
            this.lblSelIPAddrVal = new System.Windows.Forms.Label();
            this.lblSelNameVal = new System.Windows.Forms.Label();
            this.lblSelDelete = new System.Windows.Forms.Button();
            this.gbxDefineICPCon = new System.Windows.Forms.GroupBox();
            this.udpPortNum = new System.Windows.Forms.NumericUpDown();
            this.lblName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.cbxModuleList = new System.Windows.Forms.ComboBox();
            this.lblIPAddress = new System.Windows.Forms.Label();
            this.txtIpAddress = new System.Windows.Forms.TextBox();
            this.lblICPConModule = new System.Windows.Forms.Label();
            this.lblIcpConHeader = new System.Windows.Forms.Label();
            this.pnlRoot.SuspendLayout();
            this.gbxSelectedICPCon.SuspendLayout();
            this.pnlSelIcpConList.SuspendLayout();
            this.pnlSelIcpContent.SuspendLayout();
            this.pnlSelIcpInfo.SuspendLayout();
            this.gbxDefineICPCon.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udpPortNum)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlRoot
            // 
            this.pnlRoot.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlRoot.BackColor = System.Drawing.SystemColors.Control;
            this.pnlRoot.Controls.Add(this.cbxEnableICPConSupport);
            this.pnlRoot.Controls.Add(this.gbxSelectedICPCon);
            this.pnlRoot.Controls.Add(this.gbxDefineICPCon);
            this.pnlRoot.Controls.Add(this.lblIcpConHeader);
            this.pnlRoot.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlRoot.Location = new System.Drawing.Point(0, 0);
            this.pnlRoot.Name = "pnlRoot";
            this.pnlRoot.Size = new System.Drawing.Size(574, 388);
            this.pnlRoot.TabIndex = 47;
            // 
            // cbxEnableICPConSupport
            // 
            this.cbxEnableICPConSupport.Anchor = (System.Windows.Forms.AnchorStyles.Top);
            this.cbxEnableICPConSupport.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbxEnableICPConSupport.Location = new System.Drawing.Point(256, 35);
            this.cbxEnableICPConSupport.Name = "cbxEnableICPConSupport";
            this.cbxEnableICPConSupport.Size = new System.Drawing.Size(298, 23);
            this.cbxEnableICPConSupport.TabIndex = 0;
            this.cbxEnableICPConSupport.Text = "ICP-CON 사용";
            this.cbxEnableICPConSupport.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbxEnableICPConSupport.UseVisualStyleBackColor = true;
            this.cbxEnableICPConSupport.CheckedChanged += new System.EventHandler(this.cbxEnableICPConSupport_CheckedChanged);
            // 
            // gbxSelectedICPCon
            // 
            this.gbxSelectedICPCon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.gbxSelectedICPCon.Controls.Add(this.lblPortNum);
            this.gbxSelectedICPCon.Controls.Add(this.lblSelType);
            this.gbxSelectedICPCon.Controls.Add(this.lblSelIPAddr);
            this.gbxSelectedICPCon.Controls.Add(this.lblSelName);
            this.gbxSelectedICPCon.Controls.Add(this.pnlSelIcpConList);
            this.gbxSelectedICPCon.Enabled = false;
            this.gbxSelectedICPCon.Location = new System.Drawing.Point(7, 185);
            this.gbxSelectedICPCon.Name = "gbxSelectedICPCon";
            this.gbxSelectedICPCon.Size = new System.Drawing.Size(560, 199);
            this.gbxSelectedICPCon.TabIndex = 1;
            this.gbxSelectedICPCon.TabStop = false;
            this.gbxSelectedICPCon.Text = "선택된 ICP-CON 정보";
            // 
            // lblPortNum
            // 
            this.lblPortNum.AutoSize = true;
            this.lblPortNum.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPortNum.Location = new System.Drawing.Point(487, 23);
            this.lblPortNum.Name = "lblPortNum";
            this.lblPortNum.Size = new System.Drawing.Size(52, 19);
            this.lblPortNum.TabIndex = 4;
            this.lblPortNum.Text = "포트번호";
            // 
            // lblSelType
            // 
            this.lblSelType.AutoSize = true;
            this.lblSelType.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelType.Location = new System.Drawing.Point(239, 23);
            this.lblSelType.Name = "lblSelType";
            this.lblSelType.Size = new System.Drawing.Size(46, 19);
            this.lblSelType.TabIndex = 3;
            this.lblSelType.Text = "장치명";
            // 
            // lblSelIPAddr
            // 
            this.lblSelIPAddr.AutoSize = true;
            this.lblSelIPAddr.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelIPAddr.Location = new System.Drawing.Point(360, 23);
            this.lblSelIPAddr.Name = "lblSelIPAddr";
            this.lblSelIPAddr.Size = new System.Drawing.Size(82, 19);
            this.lblSelIPAddr.TabIndex = 2;
            this.lblSelIPAddr.Text = "IP 주소 / 포트번호";
            // 
            // lblSelName
            // 
            this.lblSelName.AutoSize = true;
            this.lblSelName.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelName.Location = new System.Drawing.Point(8, 23);
            this.lblSelName.Name = "lblSelName";
            this.lblSelName.Size = new System.Drawing.Size(108, 19);
            this.lblSelName.TabIndex = 1;
            this.lblSelName.Text = "ICP-CON 명칭";
            // 
            // pnlSelIcpConList
            // 
            this.pnlSelIcpConList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSelIcpConList.AutoScroll = true;
            this.pnlSelIcpConList.Controls.Add(this.pnlSelIcpContent);
            this.pnlSelIcpConList.Location = new System.Drawing.Point(1, 47);
            this.pnlSelIcpConList.Name = "pnlSelIcpConList";
            this.pnlSelIcpConList.Size = new System.Drawing.Size(559, 146);
            this.pnlSelIcpConList.TabIndex = 0;
            // 
            // pnlSelIcpContent
            // 
            this.pnlSelIcpContent.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSelIcpContent.BackColor = System.Drawing.SystemColors.Control;
            this.pnlSelIcpContent.Controls.Add(this.pnlSelIcpInfo);
            this.pnlSelIcpContent.Location = new System.Drawing.Point(0, 0);
            this.pnlSelIcpContent.Name = "pnlSelIcpContent";
            this.pnlSelIcpContent.Size = new System.Drawing.Size(559, 83);
            this.pnlSelIcpContent.TabIndex = 0;
            // 
            // pnlSelIcpInfo
            // 
            this.pnlSelIcpInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSelIcpInfo.BackColor = System.Drawing.SystemColors.Control;
            this.pnlSelIcpInfo.Controls.Add(this.lblSelDI);
            this.pnlSelIcpInfo.Controls.Add(this.lblSelTypeVal);
            this.pnlSelIcpInfo.Controls.Add(this.lblSelIPAddrVal);
            this.pnlSelIcpInfo.Controls.Add(this.lblSelNameVal);
            this.pnlSelIcpInfo.Controls.Add(this.lblSelDelete);
            this.pnlSelIcpInfo.Location = new System.Drawing.Point(1, 1);
            this.pnlSelIcpInfo.Name = "pnlSelIcpInfo";
            this.pnlSelIcpInfo.Size = new System.Drawing.Size(557, 36);
            this.pnlSelIcpInfo.TabIndex = 0;
            // 
            // lblSelDI
            // 
            this.lblSelDI.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSelDI.AutoSize = true;
            this.lblSelDI.Location = new System.Drawing.Point(485, 9);
            this.lblSelDI.Name = "lblSelDI";
            this.lblSelDI.Size = new System.Drawing.Size(33, 19);
            this.lblSelDI.TabIndex = 4;
            this.lblSelDI.Text = "모듈";
            // 
            // lblSelTypeVal
            // 
            this.lblSelTypeVal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSelTypeVal.AutoSize = true;
            this.lblSelTypeVal.Location = new System.Drawing.Point(236, 9);
            this.lblSelTypeVal.Name = "lblSelTypeVal";
            this.lblSelTypeVal.Size = new System.Drawing.Size(99, 19);
            this.lblSelTypeVal.TabIndex = 3;
            this.lblSelTypeVal.Text = "ICP-CON 타입";
            // 
            // lblSelIPAddrVal
            // 
            this.lblSelIPAddrVal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSelIPAddrVal.AutoSize = true;
            this.lblSelIPAddrVal.Location = new System.Drawing.Point(358, 9);
            this.lblSelIPAddrVal.Name = "lblSelIPAddrVal";
            this.lblSelIPAddrVal.Size = new System.Drawing.Size(126, 19);
            this.lblSelIPAddrVal.TabIndex = 2;
            this.lblSelIPAddrVal.Text = "IP 주소 / 포트번호";
            // 
            // lblSelNameVal
            // 
            this.lblSelNameVal.Location = new System.Drawing.Point(5, 9);
            this.lblSelNameVal.Name = "lblSelNameVal";
            this.lblSelNameVal.Size = new System.Drawing.Size(211, 19);
            this.lblSelNameVal.TabIndex = 1;
            this.lblSelNameVal.Text = "ICP-CON 명칭";
            // 
            // lblSelDelete
            // 
            this.lblSelDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSelDelete.BackgroundImage = global::ParkingControls.ImageResources.Bitmap09;
            this.lblSelDelete.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.lblSelDelete.Location = new System.Drawing.Point(523, 2);
            this.lblSelDelete.Name = "lblSelDelete";
            this.lblSelDelete.Size = new System.Drawing.Size(32, 32);
            this.lblSelDelete.TabIndex = 0;
            this.lblSelDelete.UseVisualStyleBackColor = true;
            // 
            // gbxDefineICPCon
            // 
            this.gbxDefineICPCon.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.gbxDefineICPCon.Controls.Add(this.udpPortNum);
            this.gbxDefineICPCon.Controls.Add(this.lblName);
            this.gbxDefineICPCon.Controls.Add(this.txtName);
            this.gbxDefineICPCon.Controls.Add(this.btnAdd);
            this.gbxDefineICPCon.Controls.Add(this.cbxModuleList);
            this.gbxDefineICPCon.Controls.Add(this.lblIPAddress);
            this.gbxDefineICPCon.Controls.Add(this.txtIpAddress);
            this.gbxDefineICPCon.Controls.Add(this.lblICPConModule);
            this.gbxDefineICPCon.Enabled = false;
            this.gbxDefineICPCon.Location = new System.Drawing.Point(7, 48);
            this.gbxDefineICPCon.Name = "gbxDefineICPCon";
            this.gbxDefineICPCon.Size = new System.Drawing.Size(560, 135);
            this.gbxDefineICPCon.TabIndex = 0;
            this.gbxDefineICPCon.TabStop = false;
            this.gbxDefineICPCon.Text = "ICP-CON 정보 입력";
            // 
            // udpPortNum
            // 
            this.udpPortNum.Location = new System.Drawing.Point(461, 61);
            this.udpPortNum.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.udpPortNum.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.udpPortNum.Name = "udpPortNum";
            this.udpPortNum.Size = new System.Drawing.Size(89, 27);
            this.udpPortNum.TabIndex = 11;
            this.udpPortNum.Value = new decimal(new int[] {
            502,
            0,
            0,
            0});
            this.udpPortNum.ValueChanged += new System.EventHandler(this.cEditValue);
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(12, 98);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(51, 19);
            this.lblName.TabIndex = 10;
            this.lblName.Text = "포트번호";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(156, 95);
            this.txtName.MaxLength = 30;
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(290, 27);
            this.txtName.TabIndex = 3;
            this.txtName.TextChanged += new System.EventHandler(this.cEditValue);
            // 
            // btnAdd
            // 
            this.btnAdd.Enabled = false;
            this.btnAdd.Location = new System.Drawing.Point(461, 94);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(89, 27);
            this.btnAdd.TabIndex = 4;
            this.btnAdd.Text = "추가하기";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // cbxModuleList
            // 
            this.cbxModuleList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxModuleList.FormattingEnabled = true;
            this.cbxModuleList.Location = new System.Drawing.Point(156, 31);
            this.cbxModuleList.Name = "cbxModuleList";
            this.cbxModuleList.Size = new System.Drawing.Size(290, 27);
            this.cbxModuleList.TabIndex = 1;
            this.cbxModuleList.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.cbxModuleList_Format);
            this.cbxModuleList.SelectedValueChanged += new System.EventHandler(this.cEditValue);
            // 
            // lblIPAddress
            // 
            this.lblIPAddress.AutoSize = true;
            this.lblIPAddress.Location = new System.Drawing.Point(12, 66);
            this.lblIPAddress.Name = "lblIPAddress";
            this.lblIPAddress.Size = new System.Drawing.Size(137, 19);
            this.lblIPAddress.TabIndex = 4;
            this.lblIPAddress.Text = "IP 주소 / 호스트명";
            // 
            // txtIpAddress
            // 
            this.txtIpAddress.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtIpAddress.Location = new System.Drawing.Point(156, 63);
            this.txtIpAddress.MaxLength = 30;
            this.txtIpAddress.Name = "txtIpAddress";
            this.txtIpAddress.Size = new System.Drawing.Size(290, 27);
            this.txtIpAddress.TabIndex = 2;
            this.txtIpAddress.TextChanged += new System.EventHandler(this.cEditValue);
            // 
            // lblICPConModule
            // 
            this.lblICPConModule.AutoSize = true;
            this.lblICPConModule.Location = new System.Drawing.Point(12, 34);
            this.lblICPConModule.Name = "lblICPConModule";
            this.lblICPConModule.Size = new System.Drawing.Size(111, 19);
            this.lblICPConModule.TabIndex = 0;
            this.lblICPConModule.Text = "ICP-CON 모듈";
            // 
            // lblIcpConHeader
            // 
            this.lblIcpConHeader.AutoSize = true;
            this.lblIcpConHeader.Font = new System.Drawing.Font("굴림", 26.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIcpConHeader.Location = new System.Drawing.Point(12, 4);
            this.lblIcpConHeader.Name = "lblIcpConHeader";
            this.lblIcpConHeader.Size = new System.Drawing.Size(213, 42);
            this.lblIcpConHeader.TabIndex = 60;
            this.lblIcpConHeader.Text = "ICP-CON 사용";
            // 
            // cConfICPCon
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlRoot);
            this.Font = new System.Drawing.Font("굴림", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "cConfICPCon";
            this.Size = new System.Drawing.Size(574, 388);
            this.pnlRoot.ResumeLayout(false);
            this.pnlRoot.PerformLayout();
            this.gbxSelectedICPCon.ResumeLayout(false);
            this.gbxSelectedICPCon.PerformLayout();
            this.pnlSelIcpConList.ResumeLayout(false);
            this.pnlSelIcpContent.ResumeLayout(false);
            this.pnlSelIcpInfo.ResumeLayout(false);
            this.pnlSelIcpInfo.PerformLayout();
            this.gbxDefineICPCon.ResumeLayout(false);
            this.gbxDefineICPCon.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udpPortNum)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnlRoot;
        private System.Windows.Forms.CheckBox cbxEnableICPConSupport;
        private System.Windows.Forms.GroupBox gbxSelectedICPCon;
        private System.Windows.Forms.Label lblPortNum;
        private System.Windows.Forms.Label lblSelType;
        private System.Windows.Forms.Label lblSelIPAddr;
        private System.Windows.Forms.Label lblSelName;
        private System.Windows.Forms.Panel pnlSelIcpConList;
        private System.Windows.Forms.Panel pnlSelIcpContent;
        private System.Windows.Forms.Panel pnlSelIcpInfo;
        private System.Windows.Forms.Label lblSelDI;
        private System.Windows.Forms.Label lblSelTypeVal;
        private System.Windows.Forms.Label lblSelIPAddrVal;
        private System.Windows.Forms.Label lblSelNameVal;
        private System.Windows.Forms.Button lblSelDelete;
        private System.Windows.Forms.GroupBox gbxDefineICPCon;
        private System.Windows.Forms.NumericUpDown udpPortNum;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.ComboBox cbxModuleList;
        private System.Windows.Forms.Label lblIPAddress;
        private System.Windows.Forms.TextBox txtIpAddress;
        private System.Windows.Forms.Label lblICPConModule;
        private System.Windows.Forms.Label lblIcpConHeader;
    }
}
