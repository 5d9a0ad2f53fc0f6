/*
 * Builds a scrollable list of LED screen settings views, one per entry of an id-to-title
 * dictionary, and copies config objects into and out of them by id. LoadEntries rebuilds the views
 * and the id map together, so UpdateEntry and GetEntry only see screens from the last load. Each
 * view's Changed event forwards to ConfigChanged, which is also raised after every load.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Net2Base;
using System.ComponentModel;
using System.Drawing;
using App.Resources;
using B;

namespace ParkingControls
{
    public class LedScreenConfigEditor : UserControl
    {
        private ToolTip mTooltip;
        private IContainer components;
        private Panel pnlMain;
        private Label lblHeader;
        private GroupBox gbxLedScreens;
        private Panel pSettings;
        private Panel pSettingContainer;
        /// <summary>
        /// Maps each key given to LoadEntries to its view; LoadEntries and ClearEntries keep it in
        /// step with the children of pSettingContainer.
        /// </summary>
        private Dictionary<int, LedScreenSettingsView> m_Ih2LedScreen = new Dictionary<int, LedScreenSettingsView>();

        public event EventHandler ConfigChanged;

        public LedScreenConfigEditor(ToolTip mTooltip)
        {
            DoubleBuffered = true;
            InitializeComponent();
            this.mTooltip = mTooltip;
            FillTranslation(mTooltip);
        }

        public void LoadEntries(Dictionary<int,string> ledScreenDir)
        {    
            // Old views go first, so repeated loads neither stack views nor hit duplicate keys in
            // the map.
            ClearEntries();
            // Drawing is resumed in the finally block, even if building a view throws.
            ControlHelper.SuspendDrawing(this);
            try
            {
                const int iMARGIN = 10;
                int iLocation = 0;
                if (ledScreenDir!=null)
                {
                    foreach(var pair in ledScreenDir)
                    {
                        LedScreenSettingsView ledScreenConfig = new LedScreenSettingsView(mTooltip);
                        ledScreenConfig.Title = pair.Value;
                        // Views stack top-down: with two views 100 high, their tops are 0 and 110
                        // and the container ends 220 high.
                        ledScreenConfig.Top = iLocation;
                        ledScreenConfig.Left = 0;
                        ledScreenConfig.Width = pSettings.ClientSize.Width;
                        ledScreenConfig.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                        // This adds only the handlers ConfigChanged holds right now, so subscribe
                        // to ConfigChanged before calling LoadEntries.
                        ledScreenConfig.Changed += ConfigChanged;
                        pSettingContainer.Controls.Add(ledScreenConfig);
                        m_Ih2LedScreen.Add(pair.Key,ledScreenConfig);
                        iLocation += ledScreenConfig.Height + iMARGIN;
                    }
                }
                // Sizing the container to the stack lets the auto-scrolling pSettings show a
                // scrollbar; null or empty input gives 0.
                pSettingContainer.Height = iLocation;
            }
            finally
            {
                ControlHelper.ResumeDrawing(this);
                ConfigChanged?.Invoke(this,EventArgs.Empty);
            }
        }

        public void ClearEntries()
        {
            ControlHelper.ClearControls(pSettingContainer);
            m_Ih2LedScreen.Clear();
        }

        public void UpdateEntry(int ledId ,LorvaTro.DAO.LedScreenConfigType screenConfig)
        {
            // Ids that were not loaded are ignored; a known id needs a non-null screenConfig.
            if (m_Ih2LedScreen.ContainsKey(ledId))
            {
                var uc = m_Ih2LedScreen[ledId];
                uc.EnableLed = screenConfig.Enabled;
                uc.Url = screenConfig.URL;
                uc.AllowSelfSignedCert = screenConfig.AllowSelfSignedCert;
                uc.UserName = screenConfig.UserName;
                uc.Password = screenConfig.Password;
                uc.AliveInterval = screenConfig.AliveInterval;
            }
        }

        public LorvaTro.DAO.LedScreenConfigType GetEntry(int ledId)
        {
            // Stays null for an id that was not loaded, so callers must check.
            LorvaTro.DAO.LedScreenConfigType retval = null;
            if (m_Ih2LedScreen.ContainsKey(ledId))
            {
                var uc = m_Ih2LedScreen[ledId];
                retval = new LorvaTro.DAO.LedScreenConfigType
                {
                    Enabled = uc.EnableLed,
                    URL = uc.Url,
                    AllowSelfSignedCert = uc.AllowSelfSignedCert,
                    UserName = uc.UserName,
                    Password = uc.Password,
                    AliveInterval = uc.AliveInterval,
                };
            }
            return retval;
        }

        private void FillTranslation(ToolTip mTooltip)
        {
            lblHeader.Text = Parking_R2_Mgr.Resources.Lang.ledScreenConfig;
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
            this.gbxLedScreens = new GroupBox();
            this.pSettings = new Panel();
            this.pSettingContainer = new Panel();
            this.lblHeader = new Label();
            this.pnlMain.SuspendLayout();
            this.gbxLedScreens.SuspendLayout();
            this.pSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            this.pnlMain.BackColor = SystemColors.Control;
            this.pnlMain.Controls.Add(this.gbxLedScreens);
            this.pnlMain.Controls.Add(this.lblHeader);
            this.pnlMain.Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.pnlMain.Location = new Point(0, 0);
            this.pnlMain.Name = StringTable.GetString85();
            this.pnlMain.Size = new Size(574, 388);
            this.pnlMain.TabIndex = 46;
            // 
            // gbxLedScreens
            // 
            this.gbxLedScreens.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.gbxLedScreens.Controls.Add(this.pSettings);
            this.gbxLedScreens.Location = new Point(0, 48);
            this.gbxLedScreens.Name = StringTable.GetString114();
            this.gbxLedScreens.Size = new Size(574, 337);
            this.gbxLedScreens.TabIndex = 61;
            this.gbxLedScreens.TabStop = false;
            // 
            // pSettings
            // 
            this.pSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            this.pSettings.AutoScroll = true;
            this.pSettings.BackColor = SystemColors.Control;
            this.pSettings.Controls.Add(this.pSettingContainer);
            this.pSettings.Location = new Point(1, 11);
            this.pSettings.Name = StringTable.GetString115();
            this.pSettings.Size = new Size(572, 322);
            this.pSettings.TabIndex = 112;
            // 
            // pSettingContainer
            // 
            this.pSettingContainer.Anchor = AnchorStyles.Top;
            this.pSettingContainer.Location = new Point(0, 0);
            this.pSettingContainer.Name = StringTable.GetString269();
            this.pSettingContainer.Size = new Size(572, 51);
            this.pSettingContainer.TabIndex = 2;
            // 
            // lblHeader
            // 
            this.lblHeader.AutoSize = true;
            this.lblHeader.Font = new Font(StringTable.GetString27(), 26.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.Location = new Point(12, 4);
            this.lblHeader.Name = StringTable.GetString266();
            this.lblHeader.Size = new Size(273, 42);
            this.lblHeader.TabIndex = 60;
            this.lblHeader.Text = StringTable.GetString292();
            // 
            // LedScreenConfigEditor
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pnlMain);
            this.Name = StringTable.GetString293();
            this.Size = new Size(574, 388);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.gbxLedScreens.ResumeLayout(false);
            this.pSettings.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
