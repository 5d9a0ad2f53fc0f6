/*
 * Provides a user control for building a list of modules. The checkbox enables both group boxes.
 * The upper group collects a module type, an address, a name and a port. Add turns these into a
 * row panel whose Tag holds a MgrICPConModule, and stacks that row inside pnlSelIcpContent.
 * GetModules reads the rows back through those Tags. Edits, adds and checkbox toggles all notify
 * the handlers registered through AddChangedHandler. SetIcpConDefs fills the combo box that
 * btnAdd_Click reads the selected type from.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Modbus.Icpcon;

using Parking_R2_Mgr.DAO;
using Parking_R2_Mgr.Resources;

namespace ParkingControls
{
        public partial class IcpConPanel : UserControl
    {
        /// <summary>
        /// Multicast delegate holding the change subscribers; it is raised directly by the handlers
        /// below rather than through an event keyword.
        /// </summary>
        private EventHandler _event;

        /// <summary>
        /// Lock-free add: builds a combined delegate from the value just read and stores it only if
        /// the field still holds that value; if another thread swapped it meanwhile,
        /// CompareExchange returns the newer value and the loop retries with it.
        /// </summary>
        public void AddChangedHandler(System.EventHandler e) {
            System.EventHandler f;
            System.EventHandler g = this._event;
            do {
                f = g;
                System.EventHandler h = (System.EventHandler)System.Delegate.Combine((System.Delegate)f, (System.Delegate)e);
                g = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this._event, h, f);
            } while (g != f);
        }

        /// <summary>
        /// Same compare-and-retry loop as AddChangedHandler; removing a handler that is not
        /// subscribed leaves the delegate as it was.
        /// </summary>
        public void RemoveChangedHandler(System.EventHandler e) {
            System.EventHandler f;
            System.EventHandler g = this._event;
            do {
                f = g;
                System.EventHandler h = (System.EventHandler)System.Delegate.Remove((System.Delegate)f, (System.Delegate)e);
                g = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this._event, h, f);
            } while (g != f);
        }

        public void SetIcpConDefs(IcpconDefs value) {
            this.setIcpconDef(value);
        }

        public void SetModules(List<MgrICPConModule> value) {
            this.setMgrICPConModule(value);
        }

        public List<MgrICPConModule> GetModules() {
            return this.getMgrICPConModule();
        }
        
        public bool IsAddEnabled() {
            return this.btnAdd.Enabled;
        }
        
        public void SetAddEnabled(bool value) {
            this.btnAdd.Enabled = value;
        }
        
        public string GetModuleName() {
            return this.txtName.Text;
        }

        public string GetIpAddress() {
            return this.txtIpAddress.Text;
        }

        /// <summary>
        /// Truncates the decimal; the designer limits it to 100–1000, so it always fits an int.
        /// </summary>
        public int GetPortNumber() {
            return ((int)(this.udpPortNum.Value));
        }

        public bool IsEnableChecked() {
            return this.cbxEnableICPConSupport.Checked;
        }
        
        public void SetEnableChecked(bool value) {
            this.cbxEnableICPConSupport.Checked = value;
        }
        #region ----- constructor -----
        /// <summary>
        /// Row colour toggle shared by add and delete; true means the next row added is white.
        /// </summary>
        private bool isEven = true;
        public IcpConPanel(System.Windows.Forms.ToolTip toolTip) {
            this.InitializeComponent();
            this.langSetting(toolTip);
        }

        /// <summary>
        /// Replaces the designer's fixed texts with localized strings; the list header for names
        /// reuses the same string as the input label.
        /// </summary>
        private void langSetting(System.Windows.Forms.ToolTip toolTip) {
            this.lblIcpConHeader.Text = Lang.lblIcpConHeader;
            this.cbxEnableICPConSupport.Text = Lang.cbxEnableICPConSupport;
            this.gbxDefineICPCon.Text = Lang.gbxDefineICPCon;
            this.lblICPConModule.Text = Lang.lblICPConModule;
            this.lblIPAddress.Text = Lang.lblIPAddress;
            this.lblName.Text = Lang.lblName;
            this.btnAdd.Text = Lang.btnAdd;
            this.lblPortNum.Text = Lang.lblPortNum;
            this.gbxSelectedICPCon.Text = Lang.gbxSelectedICPCon;
            this.lblSelName.Text = Lang.lblName;
            this.lblSelType.Text = Lang.lblType;
            this.lblSelIPAddr.Text = Lang.lblIpAddrHdr;
        }
        #endregion   
        
        #region ----- UI event handler -----
        /// <summary>
        /// Modules must hold at least one entry, because setting SelectedIndex to 0 on an empty
        /// ComboBox throws ArgumentOutOfRangeException; the selection change also raises the change
        /// notification through cEditValue.
        /// </summary>
        private void setIcpconDef(IcpconDefs icpconDef) {
            this.cbxModuleList.Items.Clear();
            this.cbxModuleList.Items.AddRange(icpconDef.Modules.ToArray());
            this.cbxModuleList.SelectedIndex = 0;
        }
                
        /// <summary>
        /// Height is reset to 2 so the first row lands at y = 1, since addSelIcpCon places each row
        /// at Height - 1.
        /// </summary>
        private void setMgrICPConModule(List<MgrICPConModule> items) {
            global::B.ControlHelper.clearControl(this.pnlSelIcpContent);
            this.pnlSelIcpContent.Height = 2;
            foreach (MgrICPConModule mod in items) {
                this.addSelIcpCon(mod.ModuleName, mod.IPAddress, mod.PortNumber, mod.ICPConInfo);
            }
        }

        /// <summary>
        /// Returns an empty list whenever support is unchecked, even if rows exist; otherwise only
        /// Panel children with a Tag count, in their collection order.
        /// </summary>
        private List<MgrICPConModule> getMgrICPConModule() {
            List<MgrICPConModule> mgrIcpCon = new List<MgrICPConModule>();
            if (cbxEnableICPConSupport.Checked == false) {
                return mgrIcpCon;
            }

            MgrICPConModule content;
            foreach (Control ctrl in this.pnlSelIcpContent.Controls) {
                if (ctrl.GetType() == typeof(Panel) &&
                    ctrl.Tag != null)
                {
                    content = (MgrICPConModule)ctrl.Tag;
                    mgrIcpCon.Add(content);
                }
            }
            return mgrIcpCon;
        }
        
        /// <summary>
        /// Shows each combo item as its name followed by input and output counts, e.g. a module
        /// with 8 inputs and 4 outputs displays as "Name (8:4)".
        /// </summary>
        private void cbxModuleList_Format(object sender, ListControlConvertEventArgs e) {
            IcpconInfo icpconInfo = (IcpconInfo)e.ListItem;

            e.Value = string.Format(
                "{0} ({1}:{2})",
                icpconInfo.Name,
                icpconInfo.CountIn,
                icpconInfo.CountOut
                );
        }
        
        /// <summary>
        /// Shared by the name box, address box, port spinner and combo box; the original sender is
        /// dropped and this control is passed instead.
        /// </summary>
        private void cEditValue(object sender, EventArgs e) {
            if (_event != null) {
                _event(this, EventArgs.Empty);
            }
        }
 
        /// <summary>
        /// Inputs are taken as typed, with no checks here; subscribers are notified only after the
        /// row exists, so GetModules already includes it.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e) {
            string name = this.txtName.Text;
            string ip = this.txtIpAddress.Text;
            int port = (int)this.udpPortNum.Value;
            IcpconInfo icp = (IcpconInfo)this.cbxModuleList.SelectedItem;
            
            this.addSelIcpCon(name, ip, port, icp);

            if (_event != null) {
                _event(this, EventArgs.Empty);
            }
        }
        
        
        /// <summary>
        /// The row's data and its visible labels are built from the same arguments, so the Tag and
        /// the displayed text stay in step.
        /// </summary>
        private void addSelIcpCon(string name, string ip, int port, IcpconInfo icp) {
            MgrICPConModule mgrInfo = new MgrICPConModule(icp);
            mgrInfo.IPAddress = ip;
            mgrInfo.ModuleName = name;
            mgrInfo.PortNumber = port;

            Panel pnlContent = new Panel();
            pnlContent.Size = new System.Drawing.Size(557, 36);
            // Trace: Height 2 puts the first row at y 1 and grows Height to 39; the second row
            // then goes to y 38, leaving one pixel between rows.
            pnlContent.Location = new System.Drawing.Point(1, pnlSelIcpContent.Height - 1);
            pnlContent.Tag = mgrInfo;
            pnlContent.BackColor = isEven ? Color.White : Color.WhiteSmoke;
            pnlContent.Anchor = ( AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            // Flipped after each row so consecutive rows alternate white and light grey.
            isEven = !isEven;

            Label selName = new Label();
            selName.Size = new System.Drawing.Size(211, 19);
            selName.Location = new System.Drawing.Point(5, 9);
            selName.Text = name;

            Label selType = new Label();
            selType.AutoSize = true;
            selType.Location = new Point(236, 9);
            selType.Text = icp.Name;
            selType.Anchor = (  AnchorStyles.Right | AnchorStyles.Top );

            Label selIp = new Label();
            selIp.Size = new System.Drawing.Size(130, 19);
            selIp.Location = new Point(358, 9);
            selIp.Text = ip;
            selIp.Anchor = ( AnchorStyles.Right | AnchorStyles.Top );

            Label selPortNum = new Label();
            selPortNum.Size = new System.Drawing.Size(33, 19);
            selPortNum.Location = new Point(485, 9);
            selPortNum.Text = port.ToString();
            selPortNum.Anchor = ( AnchorStyles.Right | AnchorStyles.Top );

            Button btnDel = new Button();
            btnDel.BackgroundImage = ImageResources.Bitmap09;
            btnDel.BackgroundImageLayout = ImageLayout.Stretch;
            btnDel.Location = new System.Drawing.Point(523, 2);
            btnDel.Size = new System.Drawing.Size(32, 32);
            btnDel.Click += new EventHandler(this.btnDelIcpCon);
            btnDel.Anchor = ( AnchorStyles.Right | AnchorStyles.Top);

            pnlContent.Controls.Add(selName);
            pnlContent.Controls.Add(selType);
            pnlContent.Controls.Add(selIp);
            pnlContent.Controls.Add(selPortNum);
            pnlContent.Controls.Add(btnDel);

            pnlSelIcpContent.Controls.Add(pnlContent);
            // Growing the inner panel is what lets the AutoScroll parent pnlSelIcpConList show a
            // scrollbar once rows exceed its height.
            pnlSelIcpContent.Height = pnlSelIcpContent.Height + pnlContent.Height + 1;
        }

        /// <summary>
        /// The clicked button's parent is its row panel. Rows below the removed one move up by its
        /// height plus one, the same step addSelIcpCon uses, and the inner panel shrinks by that
        /// amount.
        /// </summary>
        private void btnDelIcpCon(object sender, EventArgs e) {
            Panel content = (Panel)((Button)sender).Parent;
            int itemupper = content.Top;
            this.pnlSelIcpContent.Controls.Remove(content);
            // Colours are recomputed from white for every remaining control in collection order,
            // so the alternation stays even after a gap.
            isEven = true;
            
            foreach (Control ctrl in this.pnlSelIcpContent.Controls) {
                ctrl.BackColor = isEven ? Color.White : Color.WhiteSmoke;
                isEven = !isEven;
                if (ctrl.GetType() == typeof(Panel) &&
                    ctrl.Top > itemupper)
                {
                    ctrl.Top = ctrl.Top - content.Height - 1;
                }
            }
            this.pnlSelIcpContent.Height = this.pnlSelIcpContent.Height - (content.Height + 1);
        }

   
        /// <summary>
        /// Both groups follow the checkbox, so nothing can be entered or deleted while support is
        /// off.
        /// </summary>
        private void cbxEnableICPConSupport_CheckedChanged(object sender, EventArgs e) {
            this.gbxDefineICPCon.Enabled = this.cbxEnableICPConSupport.Checked;
            this.gbxSelectedICPCon.Enabled = this.cbxEnableICPConSupport.Checked;

            if (_event != null) {
                _event(this, EventArgs.Empty);
            }
        }
        #endregion

    }
}
