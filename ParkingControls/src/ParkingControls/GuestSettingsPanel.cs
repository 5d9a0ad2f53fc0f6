/*
 * A WinForms panel for editing two groups of settings: guest auto-add and user plate assignment.
 * Callers fill the two drop-downs through the SetFreeExitItems overloads and read or write each
 * value through Get/Set pairs. The chosen items are cached as an id (markerPos) and a name
 * (lpMarkerText). A value set before its list is filled is reapplied when the items arrive, and
 * reads fall back to the cached value when nothing is selected. Each checkbox enables its
 * dependent controls, and only a change to the marker text box raises SettingsChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Resources;
using Resources = Parking_R2_Mgr.Resources;

namespace ParkingControls
{
    public class GuestSettingsPanel : UserControl
    {
        #region Public events

        /// <summary>
        /// Kept private so that subscribers can attach and detach only through the two methods
        /// below.
        /// </summary>
        private event EventHandler SettingsChanged;

        public void AddSettingsChanged(EventHandler handler)
        {
            SettingsChanged += handler;
        }

        public void RemoveSettingsChanged(EventHandler handler)
        {
            SettingsChanged -= handler;
        }

        #endregion


        #region Private members

        /// <summary>
        /// A value of -1 means no id is stored, so UpdateFieldListSelectedIndex skips its search
        /// and selects the first item.
        /// </summary>
        int markerPos = -1;
        string userMarkerText;
        /// <summary>
        /// A null or whitespace value skips the name search in UpdateUsersFieldListSelectedIndex,
        /// which then selects the first item.
        /// </summary>
        string lpMarkerText;

        private IContainer components = null;
        private Label lblHdrANPRCameraSupport;
        private GroupBox gbxGuests;
        private Label lblFreeExit;
        private ComboBox cbxMarketField;
        private Label lblMarkerExpire;
        private NumericUpDown numMarkerExpire;
        private Label lblUsersMarker;
        private ComboBox cbxFreeExit;
        private Label lblMarkerField;
        private TextBox txtUserMarker;
        private GroupBox gbxUsers;
        private CheckBox cbxAssignLP;
        private Label lblAddUserLpTimeout;
        private NumericUpDown numAddUserLpTimeout;
        private CheckBox cbxAutoAddGuest;
        private Label lblMarkerExpireUnits;
        private Label lblAddUserLpTimeoutUnits;

        #endregion

        #region Constructor

        /// <summary>
        /// tt must not be null, because both tooltips are attached to it here.
        /// </summary>
        public GuestSettingsPanel(ToolTip tt)
        {
            // Must run first, because it creates every control touched below; the Lang texts then
            // replace the designer's StringTable texts.
            InitializeComponent();

            // Localization
            gbxGuests.Text = Resources.Lang.gbxGuests;

            cbxAutoAddGuest.Text = Resources.Lang.cbxEnableAutoAddGuests;
            lblFreeExit.Text = Resources.Lang.lblFreeExit;
            lblMarkerField.Text = Resources.Lang.lblMarkerField;
            lblUsersMarker.Text = Resources.Lang.lblMarker;
            lblMarkerExpire.Text = Resources.Lang.lblAutoAddGuestTimeout;
            lblMarkerExpireUnits.Text = Resources.Lang.lblSec;

            lblHdrANPRCameraSupport.Text = Resources.Lang.lblHdrANPRCameraSupport;

            gbxUsers.Text = Resources.Lang.gbxUsers;
            lblAddUserLpTimeoutUnits.Text = Resources.Lang.lblSec;
            cbxAssignLP.Text = Resources.Lang.cbxAssignLP;
            lblAddUserLpTimeout.Text = Resources.Lang.lblAddUserLpTimeout;

            // Tool tips
            tt.SetToolTip(cbxAutoAddGuest, Resources.Lang.ttEnableAutoAddGuests);
            tt.SetToolTip(cbxAssignLP, Resources.Lang.ttAssignLP);

        }

        #endregion

        #region Public accessors

        public bool GetAutoAddGuests()
        {
            return cbxAutoAddGuest.Checked;
        }

        public void SetAutoAddGuests(bool value)
        {
            cbxAutoAddGuest.Checked = value;
        }

        public bool GetAssignLp()
        {
            return cbxAssignLP.Checked;
        }

        public void SetAssignLp(bool value)
        {
            cbxAssignLP.Checked = value;
        }

        public string GetMarkerValue()
        {
            return UserMarkerTxt;
        }

        public void SetMarkerValue(string value)
        {
            // Setting the text box raises its TextChanged event, so this also fires
            // SettingsChanged whenever the text actually changes.
            UserMarkerTxtChanged(value);
        }

        public int GetAutoAddGuestTimeout()
        {
            // The decimal value is truncated to an int; the control shows no decimal places, so
            // only whole seconds are entered.
            return (int)numMarkerExpire.Value;
        }

        public void SetAutoAddGuestTimeout(int value)
        {
            // NumericUpDown throws ArgumentOutOfRangeException for values outside its 20–240 range
            // set in InitializeComponent.
            numMarkerExpire.Value = value;
        }

        public int GetAddUserLpTimeout()
        {
            return (int)numAddUserLpTimeout.Value;
        }

        public void SetAddUserLpTimeout(int value)
        {
            // The accepted range here is 10–240; values outside it throw.
            numAddUserLpTimeout.Value = value;
        }

        public int GetSelectedMarker()
        {
            return MarkerFieldPosition;
        }

        public void SetSelectedMarker(int value)
        {
            // The id is stored even when the list is empty, and it is selected later when
            // SetFreeExitItems(List<AccessLevel>) fills cbxFreeExit.
            MarkerFieldPosition = value;
        }

        public string GetSelectedFreeExit()
        {
            return MarkerText;
        }

        public void SetSelectedFreeExit(string value)
        {
            MarkerText = value;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Each overload is chosen by element type: AccessLevel items go to cbxFreeExit and
        /// FreeExitItem items go to cbxMarketField.
        /// </summary>
        public void SetFreeExitItems(List<AccessLevel> lst)
        {
            SetFieldList(lst);
        }

        public void SetFreeExitItems(List<FreeExitItem> lst)
        {
            SetUsersFieldList(lst);
        }

        #endregion

        #region Private methods

        #region Events

        private void OnEnableAutoAddGuestChecked(object sender, EventArgs e)
        {
            bool isChecked = cbxAutoAddGuest.Checked;

            lblFreeExit.Enabled = isChecked;
            cbxFreeExit.Enabled = isChecked;
            lblMarkerField.Enabled = isChecked;
            cbxMarketField.Enabled = isChecked;
            lblUsersMarker.Enabled = isChecked;
            txtUserMarker.Enabled = isChecked;
            lblMarkerExpire.Enabled = isChecked;
            numMarkerExpire.Enabled = isChecked;
            lblMarkerExpireUnits.Enabled = isChecked;
        }
        /// <summary>
        /// Wired to txtUserMarker.TextChanged, so it fires for typing and for SetMarkerValue alike.
        /// </summary>
        private void OnUserMarkerTextChanged(object sender, EventArgs e)
        {
            SettingsChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Dynamic fields list

        /// <summary>
        /// Finds the position of the item whose id equals markerPos. With ids 3, 7, 9 and markerPos
        /// 7, index 1 is selected; with no match the index stays 0 (first item).
        /// </summary>
        private void UpdateFieldListSelectedIndex()
        {
            int i = 0;
            int selectedIndex = 0;

            if (markerPos >= 0)
            {
                foreach (AccessLevel f in cbxFreeExit.Items)
                {
                    if (f.GetId() == markerPos)
                    {
                        selectedIndex = i;
                        break;
                    }

                    i++;
                }
            }

            // An empty list gets -1, because any other index would throw.
            cbxFreeExit.SelectedIndex = cbxFreeExit.Items.Count > 0 ? selectedIndex : -1;
        }

        private void SetFieldList(List<AccessLevel> lst)
        {
            cbxFreeExit.Items.Clear();
            // The old items are replaced entirely; a null list throws when ToArray is called.
            cbxFreeExit.Items.AddRange(lst.ToArray());

            UpdateFieldListSelectedIndex();
        }

        #endregion

        #region Users dynamic fields list

        /// <summary>
        /// Same scheme as the id search, but matches on GetName with case-sensitive string equality
        /// against lpMarkerText.
        /// </summary>
        private void UpdateUsersFieldListSelectedIndex()
        {
            int i = 0;
            int selectedIndex = 0;

            if (!string.IsNullOrWhiteSpace(lpMarkerText))
            {
                foreach (FreeExitItem f in cbxMarketField.Items)
                {
                    if (f.GetName() == lpMarkerText)
                    {
                        selectedIndex = i;
                        break;
                    }

                    i++;
                }
            }

            // An empty list gets -1; otherwise the matched index, or 0 when no name matched.
            cbxMarketField.SelectedIndex = cbxMarketField.Items.Count > 0 ? selectedIndex : -1;
        }

        private void SetUsersFieldList(List<FreeExitItem> lst)
        {
            cbxMarketField.Items.Clear();
            cbxMarketField.Items.AddRange(lst.ToArray());

            UpdateUsersFieldListSelectedIndex();
        }

        #endregion

        private void UserMarkerTxtChanged(string un)
        {
            userMarkerText = un;
            txtUserMarker.Text = un;
        }

        /// <summary>
        /// Reading this also refreshes the cached userMarkerText from the box.
        /// </summary>
        private string UserMarkerTxt
        {
            get
            {
                userMarkerText = txtUserMarker.Text;
                return userMarkerText;
            }
        }

        /// <summary>
        /// The getter prefers the live selection and updates the cache from it; with nothing
        /// selected it returns the last stored id, or -1 if none was ever stored.
        /// </summary>
        private int MarkerFieldPosition
        {
            get
            {
                if (cbxFreeExit.Items.Count > 0)
                {
                    // The cast holds because SetFieldList is the only place that adds items to
                    // this box.
                    AccessLevel item = (AccessLevel)cbxFreeExit.SelectedItem;

                    if (item != null)
                        markerPos = item.GetId();
                }

                return markerPos;
            }
            set
            {
                // The cache is set before reselecting, because UpdateFieldListSelectedIndex
                // searches for markerPos.
                markerPos = value;
                UpdateFieldListSelectedIndex();
            }
        }

        /// <summary>
        /// Works like MarkerFieldPosition, but for item names in cbxMarketField; with nothing
        /// selected it returns the cached name, which may be null.
        /// </summary>
        private string MarkerText
        {
            get
            {
                if (cbxMarketField.Items.Count > 0)
                {
                    FreeExitItem item = (FreeExitItem)cbxMarketField.SelectedItem;

                    if (item != null)
                        lpMarkerText = item.GetName();
                }

                return lpMarkerText;
            }
            set
            {
                lpMarkerText = value;
                UpdateUsersFieldListSelectedIndex();
            }
        }




        /// <summary>
        /// Only the timeout row depends on this checkbox.
        /// </summary>
        private void OnEnableAssignLPChecked(object sender, EventArgs e)
        {
            bool isChecked = cbxAssignLP.Checked;

            lblAddUserLpTimeout.Enabled = isChecked;
            numAddUserLpTimeout.Enabled = isChecked;
            lblAddUserLpTimeoutUnits.Enabled = isChecked;
        }

        #endregion

        #region Component designer

        /// <summary>
        /// base.Dispose also disposes the child controls added to this panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// SuspendLayout and BeginInit are paired with ResumeLayout and EndInit at the end, so the
        /// NumericUpDown Minimum, Maximum and Value are applied together and layout runs once.
        /// </summary>
        private void InitializeComponent()
        {
            lblHdrANPRCameraSupport = new Label();
            gbxGuests = new GroupBox();
            cbxAutoAddGuest = new CheckBox();
            lblMarkerField = new Label();
            txtUserMarker = new TextBox();
            lblMarkerExpire = new Label();
            numMarkerExpire = new NumericUpDown();
            lblUsersMarker = new Label();
            cbxFreeExit = new ComboBox();
            lblFreeExit = new Label();
            cbxMarketField = new ComboBox();
            gbxUsers = new GroupBox();
            cbxAssignLP = new CheckBox();
            lblAddUserLpTimeout = new Label();
            numAddUserLpTimeout = new NumericUpDown();
            lblAddUserLpTimeoutUnits = new Label();
            lblMarkerExpireUnits = new Label();
            gbxGuests.SuspendLayout();
            ((ISupportInitialize)numMarkerExpire).BeginInit();
            gbxUsers.SuspendLayout();
            ((ISupportInitialize)numAddUserLpTimeout).BeginInit();
            SuspendLayout();
            // 
            // lblHdrANPRCameraSupport
            // 
            lblHdrANPRCameraSupport.AutoSize = true;
            lblHdrANPRCameraSupport.Font = new Font(StringTable.GetString27(), 26.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblHdrANPRCameraSupport.Location = new Point(12, 4);
            lblHdrANPRCameraSupport.Name = StringTable.GetString31();
            lblHdrANPRCameraSupport.Size = new Size(495, 42);
            lblHdrANPRCameraSupport.TabIndex = 72;
            lblHdrANPRCameraSupport.Text = StringTable.GetString198();
            // 
            // gbxGuests
            // 
            gbxGuests.Anchor = AnchorStyles.Top;
            gbxGuests.Controls.Add(lblMarkerExpireUnits);
            gbxGuests.Controls.Add(cbxAutoAddGuest);
            gbxGuests.Controls.Add(lblMarkerField);
            gbxGuests.Controls.Add(txtUserMarker);
            gbxGuests.Controls.Add(lblMarkerExpire);
            gbxGuests.Controls.Add(numMarkerExpire);
            gbxGuests.Controls.Add(lblUsersMarker);
            gbxGuests.Controls.Add(cbxFreeExit);
            gbxGuests.Controls.Add(lblFreeExit);
            gbxGuests.Controls.Add(cbxMarketField);
            gbxGuests.Location = new Point(7, 62);
            gbxGuests.Name = StringTable.GetString199();
            gbxGuests.Size = new Size(560, 191);
            gbxGuests.TabIndex = 73;
            gbxGuests.TabStop = false;
            gbxGuests.Text = StringTable.GetString200();
            // 
            // cbxAutoAddGuest
            // 
            cbxAutoAddGuest.Anchor = AnchorStyles.Top;
            cbxAutoAddGuest.AutoSize = true;
            cbxAutoAddGuest.CheckAlign = ContentAlignment.MiddleRight;
            cbxAutoAddGuest.Location = new Point(177, 26);
            cbxAutoAddGuest.Name = StringTable.GetString201();
            cbxAutoAddGuest.Size = new Size(370, 23);
            cbxAutoAddGuest.TabIndex = 75;
            cbxAutoAddGuest.Text = StringTable.GetString202();
            cbxAutoAddGuest.UseVisualStyleBackColor = true;
            cbxAutoAddGuest.CheckedChanged += new EventHandler(OnEnableAutoAddGuestChecked);
            // 
            // lblMarkerField
            // 
            lblMarkerField.AutoSize = true;
            lblMarkerField.Enabled = false;
            lblMarkerField.Location = new Point(6, 93);
            lblMarkerField.Name = StringTable.GetString203();
            lblMarkerField.Size = new Size(219, 19);
            lblMarkerField.TabIndex = 8;
            lblMarkerField.Text = StringTable.GetString204();
            // 
            // txtUserMarker
            // 
            txtUserMarker.Enabled = false;
            txtUserMarker.Location = new Point(240, 123);
            txtUserMarker.Name = StringTable.GetString205();
            txtUserMarker.Size = new Size(307, 27);
            txtUserMarker.TabIndex = 7;
            txtUserMarker.TextChanged += new EventHandler(OnUserMarkerTextChanged);
            // 
            // lblMarkerExpire
            // 
            lblMarkerExpire.AutoSize = true;
            lblMarkerExpire.Enabled = false;
            lblMarkerExpire.Location = new Point(6, 158);
            lblMarkerExpire.Name = StringTable.GetString206();
            lblMarkerExpire.Size = new Size(409, 19);
            lblMarkerExpire.TabIndex = 6;
            lblMarkerExpire.Text = StringTable.GetString207();
            // 
            // numMarkerExpire
            // 
            numMarkerExpire.Enabled = false;
            numMarkerExpire.Location = new Point(432, 156);
            numMarkerExpire.Maximum = new decimal(new int[] { 240, 0, 0, 0 });
            numMarkerExpire.Minimum = new decimal(new int[] { 20, 0, 0, 0 });
            numMarkerExpire.Name = StringTable.GetString208();
            numMarkerExpire.Size = new Size(59, 27);
            numMarkerExpire.TabIndex = 5;
            numMarkerExpire.Value = new decimal(new int[] { 20, 0, 0, 0 });
            // 
            // lblUsersMarker
            // 
            lblUsersMarker.AutoSize = true;
            lblUsersMarker.Location = new Point(8, 126);
            lblUsersMarker.Name = StringTable.GetString209();
            lblUsersMarker.Size = new Size(58, 19);
            lblUsersMarker.TabIndex = 4;
            lblUsersMarker.Text = StringTable.GetString210();
            // 
            // cbxFreeExit
            // 
            cbxFreeExit.DropDownStyle = ComboBoxStyle.DropDownList;
            cbxFreeExit.Enabled = false;
            cbxFreeExit.FormattingEnabled = true;
            cbxFreeExit.Location = new Point(240, 57);
            cbxFreeExit.Name = StringTable.GetString211();
            cbxFreeExit.Size = new Size(307, 27);
            cbxFreeExit.TabIndex = 3;
            // 
            // lblFreeExit
            // 
            lblFreeExit.AutoSize = true;
            lblFreeExit.Enabled = false;
            lblFreeExit.Location = new Point(8, 60);
            lblFreeExit.Name = StringTable.GetString212();
            lblFreeExit.Size = new Size(168, 19);
            lblFreeExit.TabIndex = 2;
            lblFreeExit.Text = StringTable.GetString213();
            // 
            // cbxMarketField
            // 
            cbxMarketField.DropDownStyle = ComboBoxStyle.DropDownList;
            cbxMarketField.Enabled = false;
            cbxMarketField.FormattingEnabled = true;
            cbxMarketField.Location = new Point(240, 90);
            cbxMarketField.Name = StringTable.GetString214();
            cbxMarketField.Size = new Size(307, 27);
            cbxMarketField.TabIndex = 0;
            // 
            // gbxUsers
            // 
            gbxUsers.Anchor = AnchorStyles.Top;
            gbxUsers.Controls.Add(lblAddUserLpTimeoutUnits);
            gbxUsers.Controls.Add(cbxAssignLP);
            gbxUsers.Controls.Add(lblAddUserLpTimeout);
            gbxUsers.Controls.Add(numAddUserLpTimeout);
            gbxUsers.Location = new Point(7, 271);
            gbxUsers.Name = StringTable.GetString215();
            gbxUsers.Size = new Size(560, 95);
            gbxUsers.TabIndex = 75;
            gbxUsers.TabStop = false;
            gbxUsers.Text = StringTable.GetString216();
            // 
            // cbxAssignLP
            // 
            cbxAssignLP.Anchor = AnchorStyles.Top;
            cbxAssignLP.AutoSize = true;
            cbxAssignLP.CheckAlign = ContentAlignment.MiddleRight;
            cbxAssignLP.Location = new Point(170, 26);
            cbxAssignLP.Name = StringTable.GetString217();
            cbxAssignLP.Size = new Size(379, 23);
            cbxAssignLP.TabIndex = 75;
            cbxAssignLP.Text = StringTable.GetString218();
            cbxAssignLP.UseVisualStyleBackColor = true;
            cbxAssignLP.CheckedChanged += new EventHandler(OnEnableAssignLPChecked);
            // 
            // lblAddUserLpTimeout
            // 
            lblAddUserLpTimeout.AutoSize = true;
            lblAddUserLpTimeout.Enabled = false;
            lblAddUserLpTimeout.Location = new Point(8, 63);
            lblAddUserLpTimeout.Name = StringTable.GetString219();
            lblAddUserLpTimeout.Size = new Size(336, 19);
            lblAddUserLpTimeout.TabIndex = 6;
            lblAddUserLpTimeout.Text = StringTable.GetString220();
            // 
            // numAddUserLpTimeout
            // 
            numAddUserLpTimeout.Enabled = false;
            numAddUserLpTimeout.Location = new Point(432, 61);
            numAddUserLpTimeout.Maximum = new decimal(new int[] { 240, 0, 0, 0 });
            numAddUserLpTimeout.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
            numAddUserLpTimeout.Name = StringTable.GetString221();
            numAddUserLpTimeout.Size = new Size(59, 27);
            numAddUserLpTimeout.TabIndex = 5;
            numAddUserLpTimeout.Value = new decimal(new int[] { 10, 0, 0, 0 });
            // 
            // lblAddUserLpTimeoutUnits
            // 
            lblAddUserLpTimeoutUnits.AutoSize = true;
            lblAddUserLpTimeoutUnits.Location = new Point(506, 63);
            lblAddUserLpTimeoutUnits.Name = StringTable.GetString222();
            lblAddUserLpTimeoutUnits.Size = new Size(31, 19);
            lblAddUserLpTimeoutUnits.TabIndex = 76;
            lblAddUserLpTimeoutUnits.Text = StringTable.GetString223();
            // 
            // lblMarkerExpireUnits
            // 
            lblMarkerExpireUnits.AutoSize = true;
            lblMarkerExpireUnits.Location = new Point(506, 158);
            lblMarkerExpireUnits.Name = StringTable.GetString158();
            lblMarkerExpireUnits.Size = new Size(31, 19);
            lblMarkerExpireUnits.TabIndex = 77;
            lblMarkerExpireUnits.Text = StringTable.GetString223();
            // 
            // GuestSettingsPanel
            // 
            AutoScaleDimensions = new SizeF(8F, 19F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(gbxUsers);
            Controls.Add(lblHdrANPRCameraSupport);
            Controls.Add(gbxGuests);
            Font = new Font(StringTable.GetString27(), 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Margin = new Padding(4);
            Name = StringTable.GetString224();
            Size = new Size(574, 388);
            gbxGuests.ResumeLayout(false);
            gbxGuests.PerformLayout();
            ((ISupportInitialize)numMarkerExpire).EndInit();
            gbxUsers.ResumeLayout(false);
            gbxUsers.PerformLayout();
            ((ISupportInitialize)numAddUserLpTimeout).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
