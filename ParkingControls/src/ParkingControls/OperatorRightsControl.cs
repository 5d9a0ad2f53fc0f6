/*
 * Builds and runs a panel for granting rights per operator and per department, behind a master
 * checkbox that enables web clients. LoadOperators takes a dictionary of OperatorInfo, wraps each
 * entry in an OperatorRow and builds a collapsible panel for it with CreateRightsPanel. Each
 * department gets a DepartmentRow of four checkboxes. Clicking an operator name expands that panel
 * and collapses all the others, and ReorderOperatorPanels then restacks the list. Department
 * checkbox changes are written straight back into the DepartmentRights objects the caller passed
 * in. Header "all" checkboxes push their state down to the enabled department checkboxes, and
 * RightsChanged fires only when a user-management checkbox changes.
 */
#region Using Directives

#pragma warning disable 0108

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Parking_R2_Mgr.DAO;

using log4net;
using Parking_R2_Mgr.Resources;
using App.Resources;
using B;

#endregion Using Directives

namespace ParkingControls
{
	/// <summary>
	/// Operator Rights Control
	/// </summary>
	public class OperatorRightsControl : UserControl
	{
		#region Destructor, Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed</param>
		protected override void Dispose(bool disposing)
		{
			// Only on an explicit Dispose call are the designer components released; the finalizer
			// path skips managed resources.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion Destructor, Dispose

		#region Fields (OperatorRightsControl)

		/// <summary>
		/// The logger name comes from the string table and is shared by all instances of this
		/// control.
		/// </summary>
		protected static readonly ILog Log = LogManager.GetLogger(StringTable.GetString395());

		/// <summary>
		/// List of the operator rows
		/// </summary>
		private List<OperatorRow> operatorPanelWrapperList = new List<OperatorRow>();

		/// <summary>
		/// Designer-created controls. The template panel and its template labels and checkboxes
		/// stay in panelOperatorList permanently, because ClearRows removes only children tagged
		/// with FloorPlanState.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panelWebClientOperatorsRights;
		private System.Windows.Forms.GroupBox groupBoxOperatorRights;
		private System.Windows.Forms.Label labelRights;
		private System.Windows.Forms.Panel panelOperatorScroll;
		private System.Windows.Forms.Panel panelOperatorList;
		private System.Windows.Forms.Panel panelOperatorTemplate;
		private System.Windows.Forms.Label labelTemplateDepartmentName;
		private System.Windows.Forms.Label labelTemplateCompany;
		private System.Windows.Forms.Label labelTemplateAdjustCounter;
		private System.Windows.Forms.Label labelTemplateProvideAccess;
		private System.Windows.Forms.Label labelTemplateAllow;
		private System.Windows.Forms.Label labelTemplateOperatorCaption;
		private System.Windows.Forms.CheckBox checkBoxTemplateAdjustCounter;
		private System.Windows.Forms.CheckBox checkBoxTemplatePassing;
		private System.Windows.Forms.Label labelTemplateOperatorName;
		private System.Windows.Forms.CheckBox checkBoxTemplateView;
		private System.Windows.Forms.Label labelAllowWebApplication;
		private System.Windows.Forms.CheckBox checkBoxAllowWebClients;
		private System.Windows.Forms.CheckBox checkBoxTemplateUserManagement;
		private System.Windows.Forms.Label labelTemplateUserManagement;
		private System.Windows.Forms.CheckBox checkBoxTemplateUserManagementAll;
		private System.Windows.Forms.CheckBox checkBoxTemplateAdjustAll;
		private System.Windows.Forms.CheckBox checkBoxTemplatePassingAll;
		private System.Windows.Forms.CheckBox checkBoxTemplateViewAll;

		#endregion Fields (OperatorRightsControl)

		#region Nested structs or classes

		// The container for every user<->operator control
		private class OperatorRow
		{
			/// <summary>
			/// The OperatorInfo is held by reference, so edits made through its department rights
			/// reach the caller's object.
			/// </summary>
			private OperatorInfo operatorInfo;
			/// <summary>
			/// These four fields hold the operator's header "all" checkboxes. GetOperatorWrapper
			/// matches an event sender against them by reference.
			/// </summary>
			private CheckBox checkBoxViewValues;
			private CheckBox checkBoxAllowPassing;
			private CheckBox checkBoxAdjustCounter;
			private CheckBox checkBoxUserManagement;
			/// <summary>
			/// Holds one DepartmentRow per entry of Operator.AllDepartmentRights, in the order they
			/// are enumerated.
			/// </summary>
			private List<DepartmentRow> departementPanelWrapperList;

			/// <summary>
			/// Operator policy info
			/// </summary>
			public OperatorInfo Operator { get => operatorInfo; set => operatorInfo = value; }

			/// <summary>
			/// Allow view values checkbox
			/// </summary>
			public CheckBox ViewAllCheckBox { get => checkBoxViewValues; set => checkBoxViewValues = value; }

			/// <summary>
			/// Allow passing check box
			/// </summary>
			public CheckBox PassingAllCheckBox { get => checkBoxAllowPassing; set => checkBoxAllowPassing = value; }

			/// <summary>
			/// Allow changing the counter value check box
			/// </summary>
			public CheckBox AdjustAllCheckBox { get => checkBoxAdjustCounter; set => checkBoxAdjustCounter = value; }

			/// <summary>
			/// Allow user management check box
			/// </summary>
			public CheckBox UserManagementAllCheckBox { get => checkBoxUserManagement; set => checkBoxUserManagement = value; }

			/// <summary>
			/// List of the controls representing the operator departement rights
			/// </summary>
			public List<DepartmentRow> Departments { get => departementPanelWrapperList; private set => departementPanelWrapperList = value; }

			/// <summary>
			/// The department list is created here, so CreateRightsPanel can add rows without a
			/// null check.
			/// </summary>
			public OperatorRow()
			{
				this.Departments = new List<DepartmentRow>();
			}
		}

		// The container for departemement controls inside the operator control panel
		private class DepartmentRow
		{
			/// <summary>
			/// The DepartmentRights object is shared with the OperatorInfo.
			/// ArticlePropertyCheckboxChanged writes checkbox states into its Rights member.
			/// </summary>
			private DepartmentRights departmentRights;
			/// <summary>
			/// The four per-department checkboxes are matched by reference in GetDepartementWrapper
			/// to find which row raised an event.
			/// </summary>
			private CheckBox checkBoxViewValues;
			private CheckBox checkBoxAllowPassing;
			private CheckBox checkBoxAdjustCounter;
			private CheckBox checkBoxUserManagement;

			/// <summary>
			/// Department info
			/// </summary>
			public DepartmentRights Rights { get => departmentRights; set => departmentRights = value; }

			/// <summary>
			/// Allow view values checkbox
			/// </summary>
			public CheckBox ViewCheckBox { get => checkBoxViewValues; set => checkBoxViewValues = value; }

			/// <summary>
			/// Allow passing
			/// </summary>
			public CheckBox PassingCheckBox { get => checkBoxAllowPassing; set => checkBoxAllowPassing = value; }

			/// <summary>
			/// Allow changing the counter values
			/// </summary>
			public CheckBox AdjustCounterCheckBox { get => checkBoxAdjustCounter; set => checkBoxAdjustCounter = value; }

			/// <summary>
			/// Allow user management
			/// </summary>
			public CheckBox UserManagementCheckBox { get => checkBoxUserManagement; set => checkBoxUserManagement = value; }
		}

		#endregion Nested structs or classes

		#region Properties

		/// <summary>
		/// Raised only when a department's user-management checkbox changes, not for the other
		/// rights.
		/// </summary>
		public event EventHandler RightsChanged;

		/// <summary>
		/// Read only while CreateRightsPanel builds rows, so it must be set before LoadOperators.
		/// Changing it later leaves existing rows as they are.
		/// </summary>
		public bool IsEditable
		{
			private get; set;
		}

		/// <summary>
		/// Web clients allowed
		/// </summary>
		public bool AllowWebClients
		{
			// Reads the live checkbox state, so it reflects user clicks as well as values set in
			// code.
			get
			{
				return this.checkBoxAllowWebClients.Checked;
			}
			// The handler is called directly because assigning an unchanged Checked value does not
			// raise CheckedChanged. This way the group box's enabled state is synced even when the
			// value stays the same.
			set
			{
				this.checkBoxAllowWebClients.Checked = value;
				this.OnAllowWebClientChanged(this.checkBoxAllowWebClients, EventArgs.Empty);
			}
		}

		#endregion Properties

		#region Construction and Initializing methods

		/// <summary>
		/// Initializes a new instance of the <see cref="OperatorRightsControl"/> class.
		/// </summary>
		/// <param name="toolTip">Tool tip object</param>
		public OperatorRightsControl(ToolTip toolTip)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Must follow InitializeComponent, because it writes to the controls that call
			// creates.
			InitializeControlsText(toolTip);
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void ClearRows()
		{
			// The department lists are emptied first so no stale DepartmentRow keeps its checkbox
			// references after the panels are disposed.
			foreach (var operatorRights in this.operatorPanelWrapperList)
			{
				operatorRights.Departments.Clear();
			}
			this.operatorPanelWrapperList.Clear();
			// The loop runs backwards because RemoveAt shifts later indices down; a forward loop
			// would skip every other panel.
			for (int i = this.panelOperatorList.Controls.Count - 1; i >= 0; i--)
			{
				var oldPanel = this.panelOperatorList.Controls[i];
				// Only generated operator panels carry a FloorPlanState tag, so the designer
				// template panel survives this loop.
				if (oldPanel.Tag is FloorPlanState)
				{
					this.panelOperatorList.Controls.RemoveAt(i);
					oldPanel.Dispose();
				}
			}
			// The list stays disabled until LoadOperators re-enables the whole control.
			ControlHelper.DisableControl(this.panelOperatorList);
		}

		#endregion Construction and Initializing methods

		#region Public methods (OperatorRightsControl)

		/// <summary>
		/// Set the supplied operators rights in the rights panel
		/// </summary>
		/// <param name="operatorsRights">List of operator policies</param>
		public void LoadOperators(Dictionary<int, OperatorInfo> operatorsRights)
		{
			// Clearing first means repeated loads replace the rows instead of adding to them.
			this.ClearRows();

			// Set enable before calculating positions
			ControlHelper.EnableControl(this);

			// The list starts almost empty. ReorderOperatorPanels later sets its real height from
			// the stacked panels.
			this.panelOperatorList.Height = 2;
			int initY = 1;
			int count = 0;
			// Each panel is sized from the list's current width. The columns are right-anchored,
			// so they follow later resizes.
			var width = this.panelOperatorList.Width;
			// Panels are built in the dictionary's enumeration order; the keys are not used.
			foreach (var operatorRights in operatorsRights)
			{
				// Create an operator wrapper
				OperatorRow operatorPanelWrapper = new OperatorRow();
				// The OperatorInfo is stored before the panel is built, because CreateRightsPanel
				// reads its name and departments.
				operatorPanelWrapper.Operator = operatorRights.Value;
				this.operatorPanelWrapperList.Add(operatorPanelWrapper);

				// Create and add a panel to the operator control
				Panel panel = this.CreateRightsPanel(operatorPanelWrapper, count++, width);
				int height = panel.Height;
				// This stacking by initY is provisional. ReorderOperatorPanels(true) below
				// collapses every panel to 30 and sets each Top again with 5-pixel gaps.
				panel.Location = new Point(1, initY);
				initY += height + 1;
				this.panelOperatorList.Controls.Add(panel);
			}

			// This is the call that makes the freshly built panels collapsed and compact;
			// CreateRightsPanel only hides their controls.
			this.ReorderOperatorPanels(true);
			ControlHelper.UnlockControl(this);
		}

		#endregion Public methods (OperatorRightsControl)

		#region Private methods

		/// <summary>
		/// Initializes the controls' texts
		/// </summary>
		/// <param name="toolTip"></param>
		private void InitializeControlsText(ToolTip toolTip)
		{
			// Texts come from the Lang resources, replacing the string-table texts set by the
			// designer.
			this.groupBoxOperatorRights.Text = Lang.gbxOperatorRights;
			this.labelRights.Text = Lang.hdrWebClientOperatorRights;
			this.labelAllowWebApplication.Text = Lang.lblEnableWebClients;
			toolTip.SetToolTip(this.labelAllowWebApplication, Lang.ttWebApplication);
			toolTip.SetToolTip(this.checkBoxAllowWebClients, Lang.ttWebApplication);
		}

		/// <summary>
		/// Creates a control that contains the operator<->granted user rights
		/// </summary>
		/// <param name="operatorPanelWrapper"></param>
		/// <param name="panelPosition"></param>
		/// <param name="panelWidth"></param>
		/// <returns></returns>
		private Panel CreateRightsPanel(OperatorRow operatorPanelWrapper, int panelPosition, int panelWidth)
		{
			// Layout is suspended while the child controls are added and positioned.
			Panel thisPanel = new Panel();
			thisPanel.SuspendLayout();

			// The tag's isActive flag means "collapsed", and rowIndex ends up holding the expanded
			// height. The height assigned here is overwritten near the end of this method.
			FloorPlanState panelClickTag = new FloorPlanState() { isActive = true, rowIndex = thisPanel.Height };
			Label labelOperatorCaption = new Label();
			Label labelOperatorName = new Label();
			Label labelOperatorCompany = new Label();
			Label labelAllow = new Label();
			Label labelParkingOrDispense = new Label();
			Label labelAdjustCounter = new Label();
			Label labelAllowUserManagement = new Label();
			// The seven header labels are added before they are configured; their properties are
			// set below.
			thisPanel.Controls.Add(labelOperatorName);
			thisPanel.Controls.Add(labelOperatorCaption);
			thisPanel.Controls.Add(labelOperatorCompany);
			thisPanel.Controls.Add(labelAllow);
			thisPanel.Controls.Add(labelParkingOrDispense);
			thisPanel.Controls.Add(labelAdjustCounter);
			thisPanel.Controls.Add(labelAllowUserManagement);

			#region Operator name and Operator company

			// Right-side columns are positioned relative to the panel width. For example, a width
			// of 566 gives 44, which puts the view header checkbox at 44 + 194 = 238.
			int columnOffset = panelWidth - 522;

			thisPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			// 138 is the base height before any department rows. The loop below adds 23 per
			// department and then subtracts 20.
			thisPanel.Size = new System.Drawing.Size(panelWidth - 2, 138);
			// Rows alternate colours: even positions (0, 2, …) are white and odd ones are
			// WhiteSmoke, as LoadOperators passes count++.
			thisPanel.BackColor = (panelPosition % 2) == 0 ? System.Drawing.Color.White : System.Drawing.Color.WhiteSmoke;

			labelOperatorCaption.AutoSize = true;
			labelOperatorCaption.Location = new System.Drawing.Point(2, 3);
			labelOperatorCaption.Size = new System.Drawing.Size(111, 21);
			labelOperatorCaption.Text = Lang.lblOperatorName;
			labelOperatorCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));

			labelOperatorCompany.AutoSize = true;
			labelOperatorCompany.Location = new System.Drawing.Point(2, 87);
			labelOperatorCompany.Size = new System.Drawing.Size(152, 19);
			labelOperatorCompany.Text = Lang.lblCompany;
			labelOperatorCompany.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			labelOperatorCompany.Font = new System.Drawing.Font(StringTable.GetString27(), 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));

			// The name label is the clickable header. Its Tag points back to the panel so
			// HeaderNameClick can find the panel from the sender.
			labelOperatorName.Cursor = System.Windows.Forms.Cursors.Hand;
			labelOperatorName.Tag = thisPanel;
			labelOperatorName.Click += new System.EventHandler(HeaderNameClick);

			labelOperatorName.AutoSize = true;
			labelOperatorName.Location = new System.Drawing.Point(137, 3);
			labelOperatorName.Size = new System.Drawing.Size(49, 19);
			labelOperatorName.Text = operatorPanelWrapper.Operator.OperatorName;
			labelOperatorName.Font = new System.Drawing.Font(StringTable.GetString27(), 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			labelOperatorName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));

			#endregion Operator name and Operator company

			#region Column "Allow"

			// The header "all" checkboxes start unchecked and are not set from the department
			// states; toggling one pushes its new state to the department column below it.
			CheckBox checkBoxOperatorOnOff = new CheckBox();
			operatorPanelWrapper.ViewAllCheckBox = checkBoxOperatorOnOff;
			checkBoxOperatorOnOff.Size = new System.Drawing.Size(60, 22);
			checkBoxOperatorOnOff.Text = StringTable.GetString364();
			checkBoxOperatorOnOff.ForeColor = System.Drawing.Color.White;
			checkBoxOperatorOnOff.BackColor = System.Drawing.Color.DimGray;
			checkBoxOperatorOnOff.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			checkBoxOperatorOnOff.Location = new System.Drawing.Point(columnOffset + 194, 91);
			checkBoxOperatorOnOff.CheckedChanged += new System.EventHandler(HeaderCheckboxChanged);

			CheckBox checkBoxHeaderAllowPass = new CheckBox();
			operatorPanelWrapper.PassingAllCheckBox = checkBoxHeaderAllowPass;
			checkBoxHeaderAllowPass.Size = new System.Drawing.Size(60, 22);
			checkBoxHeaderAllowPass.ForeColor = System.Drawing.Color.White;
			checkBoxHeaderAllowPass.BackColor = System.Drawing.Color.DimGray;
			checkBoxHeaderAllowPass.Text = StringTable.GetString364();
			checkBoxHeaderAllowPass.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			checkBoxHeaderAllowPass.Location = new System.Drawing.Point(columnOffset + 275, 91);
			checkBoxHeaderAllowPass.CheckedChanged += new System.EventHandler(HeaderCheckboxChanged);

			CheckBox checkBoxHeaderAdjustCounter = new CheckBox();
			operatorPanelWrapper.AdjustAllCheckBox = checkBoxHeaderAdjustCounter;
			checkBoxHeaderAdjustCounter.Size = new System.Drawing.Size(60, 22);
			checkBoxHeaderAdjustCounter.ForeColor = System.Drawing.Color.White;
			checkBoxHeaderAdjustCounter.BackColor = System.Drawing.Color.DimGray;
			checkBoxHeaderAdjustCounter.Text = StringTable.GetString364();
			checkBoxHeaderAdjustCounter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			checkBoxHeaderAdjustCounter.Location = new System.Drawing.Point(columnOffset + 358, 91);
			checkBoxHeaderAdjustCounter.CheckedChanged += new System.EventHandler(HeaderCheckboxChanged);

			CheckBox checkBoxHeaderUserManagement = new CheckBox();
			operatorPanelWrapper.UserManagementAllCheckBox = checkBoxHeaderUserManagement;
			checkBoxHeaderUserManagement.Size = new System.Drawing.Size(60, 22);
			checkBoxHeaderUserManagement.ForeColor = System.Drawing.Color.White;
			checkBoxHeaderUserManagement.BackColor = System.Drawing.Color.DimGray;
			checkBoxHeaderUserManagement.Text = StringTable.GetString364();
			checkBoxHeaderUserManagement.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			checkBoxHeaderUserManagement.Location = new System.Drawing.Point(columnOffset + 451, 91);
			checkBoxHeaderUserManagement.CheckedChanged += new System.EventHandler(HeaderCheckboxChanged);
			// When the control is not editable, the user-management header checkbox is disabled,
			// so it cannot bulk-change that column.
			checkBoxHeaderUserManagement.Enabled = this.IsEditable;

			labelAllow.AutoSize = false;
			labelAllow.Location = new System.Drawing.Point(columnOffset + 184, 27);
			labelAllow.Size = new System.Drawing.Size(76, 48);
			labelAllow.Text = Lang.lblAllow;
			labelAllow.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			labelAllow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));

			labelParkingOrDispense.Location = new System.Drawing.Point(columnOffset + 266, 27);
			labelParkingOrDispense.Size = new System.Drawing.Size(75, 48);
			labelParkingOrDispense.Text = Lang.lblProvideAccess;
			labelParkingOrDispense.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			labelParkingOrDispense.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top  | System.Windows.Forms.AnchorStyles.Right)));

			labelAdjustCounter.Location = new System.Drawing.Point(columnOffset + 347, 3);
			labelAdjustCounter.Size = new System.Drawing.Size(85, 80);
			labelAdjustCounter.Text = Lang.lblModifyCounterValues;
			labelAdjustCounter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			labelAdjustCounter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));

			labelAllowUserManagement.Location = new System.Drawing.Point(columnOffset + 438, 3);
			labelAllowUserManagement.Size = new System.Drawing.Size(85, 80);
			labelAllowUserManagement.Text = Lang.allowUserManagement;
			labelAllowUserManagement.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			labelAllowUserManagement.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			labelAllowUserManagement.Enabled = this.IsEditable;

			thisPanel.Controls.Add(checkBoxOperatorOnOff);
			thisPanel.Controls.Add(checkBoxHeaderAllowPass);
			thisPanel.Controls.Add(checkBoxHeaderAdjustCounter);
			thisPanel.Controls.Add(checkBoxHeaderUserManagement);
			#endregion Column "Allow"

			#region Parking area names

			// The first department row starts at y=117, below the header checkboxes at y=91. Each
			// row moves 23 pixels down.
			int initOffset = 117;
			foreach (var departmentRights in operatorPanelWrapper.Operator.AllDepartmentRights)
			{
				// Wrap the control
				DepartmentRow departementPanelWrapper = new DepartmentRow();
				// The same DepartmentRights instance from the operator's dictionary is stored, not
				// a copy, so edits flow back to the caller.
				departementPanelWrapper.Rights = departmentRights.Value;
				operatorPanelWrapper.Departments.Add(departementPanelWrapper);

				Label labelParkingAreaName = new Label();
				thisPanel.Controls.Add(labelParkingAreaName);
				labelParkingAreaName.Location = new System.Drawing.Point(2, initOffset);
				// The name label stretches to columnOffset + 209, just left of the first checkbox
				// column at columnOffset + 217.
				labelParkingAreaName.Size = new System.Drawing.Size(columnOffset + 209, 19);
				labelParkingAreaName.Text = departmentRights.Value.DepartmentName;
				labelParkingAreaName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));

				#region CheckBoxes

				#region CheckBoxViewValues
				CheckBox checkBoxViewValues = new CheckBox();
				departementPanelWrapper.ViewCheckBox = checkBoxViewValues;
				checkBoxViewValues.AutoSize = true;
				checkBoxViewValues.Location = new System.Drawing.Point(columnOffset + 217, initOffset + 3);
				checkBoxViewValues.Size = new System.Drawing.Size(15, 14);
				checkBoxViewValues.UseVisualStyleBackColor = true;
				// Checked is set before the CheckedChanged handler is attached, so loading the
				// initial values does not run ArticlePropertyCheckboxChanged.
				checkBoxViewValues.Checked = departmentRights.Value.Rights.ViewValues;
				checkBoxViewValues.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
				checkBoxViewValues.CheckedChanged += new System.EventHandler(ArticlePropertyCheckboxChanged);
				#endregion CheckBoxViewValues

				#region CheckBoxAllowPassing
				CheckBox checkBoxAllowPassing = new CheckBox();
				departementPanelWrapper.PassingCheckBox = checkBoxAllowPassing;
				checkBoxAllowPassing.AutoSize = true;
				checkBoxAllowPassing.Location = new System.Drawing.Point(columnOffset + 298, initOffset + 3);
				checkBoxAllowPassing.Size = new System.Drawing.Size(15, 14);
				checkBoxAllowPassing.UseVisualStyleBackColor = true;
				checkBoxAllowPassing.Checked = departmentRights.Value.Rights.AllowPassing;
				checkBoxAllowPassing.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
				checkBoxAllowPassing.CheckedChanged += new System.EventHandler(ArticlePropertyCheckboxChanged);
				#endregion CheckBoxAllowPassing

				#region CheckBoxAdjustCounter

				CheckBox checkBoxAdjustCounter = new CheckBox();
				departementPanelWrapper.AdjustCounterCheckBox = checkBoxAdjustCounter;
				checkBoxAdjustCounter.AutoSize = true;
				checkBoxAdjustCounter.Location = new System.Drawing.Point(columnOffset + 381, initOffset + 3);
				checkBoxAdjustCounter.Size = new System.Drawing.Size(15, 14);
				checkBoxAdjustCounter.UseVisualStyleBackColor = true;
				checkBoxAdjustCounter.Checked = departmentRights.Value.Rights.AdjustCounter;
				checkBoxAdjustCounter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
				checkBoxAdjustCounter.CheckedChanged += new System.EventHandler(ArticlePropertyCheckboxChanged);

				#endregion CheckBoxAdjustCounter

				#region CheckBoxUserManagement

				CheckBox checkBoxUserManagement = new CheckBox();
				departementPanelWrapper.UserManagementCheckBox = checkBoxUserManagement;
				checkBoxUserManagement.AutoSize = true;
				checkBoxUserManagement.Location = new System.Drawing.Point(columnOffset + 474, initOffset + 3);
				checkBoxUserManagement.Size = new System.Drawing.Size(15, 14);
				checkBoxUserManagement.UseVisualStyleBackColor = true;
				// A stored user-management right is shown as unchecked when the control is not
				// editable, and the checkbox is then disabled too.
				checkBoxUserManagement.Checked = departmentRights.Value.Rights.UserManagement && this.IsEditable;
				checkBoxUserManagement.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
				checkBoxUserManagement.CheckedChanged += new System.EventHandler(ArticlePropertyCheckboxChanged);
				checkBoxUserManagement.Enabled = this.IsEditable;
				#endregion CheckBoxUserManagement

				// Can't enable viewing page rights, when at least one perm is set
				checkBoxViewValues.Enabled = !departmentRights.Value.Rights.AllowPassing && !departmentRights.Value.Rights.AdjustCounter && !departmentRights.Value.Rights.UserManagement;

				#region Final addition of controls
				thisPanel.Controls.Add(checkBoxViewValues);
				thisPanel.Controls.Add(checkBoxAdjustCounter);
				thisPanel.Controls.Add(checkBoxAllowPassing);
				thisPanel.Controls.Add(checkBoxUserManagement);
				#endregion Final addition of controls

				#endregion

				// Both the next row offset and the expanded height grow by 23 per department. For
				// example, 3 departments give 138 + 69 = 207, then 187 after the 20-pixel trim.
				initOffset += 23;
				thisPanel.Height += 23;
			}

			// Removes extra space below the last row. With no departments the expanded height is
			// 118.
			thisPanel.Height -= 20;

			#endregion Parking area names

			//Collapse the panel
			foreach (Control control in thisPanel.Controls)
			{
				// Every control except the name label is hidden. The height itself is reduced to
				// 30 later by ReorderOperatorPanels(true) or ClearOperatorRights.
				if (control != labelOperatorName)
				{
					control.Visible = false;
				}
			}

			// The full expanded height is stored in the tag so HeaderNameClick can restore it when
			// the panel opens.
			panelClickTag.rowIndex = thisPanel.Height;
			panelClickTag.captionLabel = labelOperatorName;
			thisPanel.Tag = panelClickTag;
			return thisPanel;
		}

		/// <summary>
		/// Collapse all opened operator rights controls
		/// </summary>
		private void ClearOperatorRights()
		{
			// Only panels tagged with FloorPlanState are collapsed; the designer template panel is
			// left untouched.
			foreach (Control thisControl in this.panelOperatorList.Controls)
			{
				var thisPanel = thisControl as Panel;
				if (thisPanel != null)
				{
					var clickTag = thisPanel.Tag as FloorPlanState;
					if (clickTag != null)
					{
						// Marks each panel collapsed, hides all but its caption label and sets the
						// collapsed height of 30.
						clickTag.isActive = true;
						foreach (Control innerControl in thisPanel.Controls)
						{
							if (innerControl != clickTag.captionLabel)
							{
								innerControl.Visible = false;
							}
						}
						thisPanel.Height = 30;
					}
				}
			}
		}

		/// <summary>
		/// Operator rights control has been clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		private void HeaderNameClick(object sender, EventArgs eventArgs)
		{
			// The label's Tag holds its panel, as set in CreateRightsPanel; the panel's Tag holds
			// the FloorPlanState.
			var labelOperatorName = sender as Label;
			var thisPanel = labelOperatorName.Tag as Panel;
			var clickTag = thisPanel.Tag as FloorPlanState;
			if (clickTag == null)
			{
				return;
			}

			// The state is saved first because ClearOperatorRights marks every panel collapsed,
			// including this one.
			var wasSettled = clickTag.isActive;

			// Collapsing all panels before toggling this one means at most one operator panel is
			// open at a time.
			this.ClearOperatorRights();
			// A collapsed panel opens, and an open panel stays collapsed, since
			// ClearOperatorRights already closed it.
			clickTag.isActive = !wasSettled;

			foreach (Control thisControl in thisPanel.Controls)
			{
				if (thisControl != labelOperatorName)
				{         
					thisControl.Visible = !clickTag.isActive;
				}
			}

			// Uses 30 when collapsed and the stored expanded height otherwise. For example, with 3
			// departments it switches between 30 and 187.
			thisPanel.Height = clickTag.isActive ? 30 : clickTag.rowIndex;

			// Restacking is needed because this panel's height changed and the panels below must
			// move.
			this.ReorderOperatorPanels();
		}

		/// <summary>
		/// Reorder the operator panels
		/// </summary>
		/// <param name="initializingRights"></param>
		private void ReorderOperatorPanels(bool initializingRights = false)
		{
			// Stacks every Panel child of the list from the top, with 5 pixels between panels,
			// whatever their tag.
			int position = 0;

			this.panelOperatorList.SuspendLayout();
			foreach (var control in this.panelOperatorList.Controls)
			{
				var operatorPanel = control as Panel;
				if (operatorPanel != null)
				{
					// During a load every Panel child is first forced to the collapsed height of
					// 30.
					if (initializingRights)
						operatorPanel.Height = 30;
					operatorPanel.Top = position;
					position += operatorPanel.Height + 5;
				}
			}

			// The list is sized to its content so the scrolling parent shows the right scroll
			// range. For example, two collapsed panels give tops 0 and 35, position 70 and height
			// 71.
			this.panelOperatorList.Height = position + 1;
			this.panelOperatorList.ResumeLayout();                
		}

		/// <summary>
		/// Header checkbox has been checked/unchecked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		private void HeaderCheckboxChanged(object sender, EventArgs eventArgs)
		{
			// An operator with no departments has nothing to propagate, so its header checkboxes
			// have no effect.
			var operatorWrapper = this.GetOperatorWrapper(sender);
			if (operatorWrapper == null || operatorWrapper.Departments.Count <= 0)
			{
				return;
			}

			var allChecked = true;

			if (sender == operatorWrapper.ViewAllCheckBox)
			{
				allChecked = operatorWrapper.ViewAllCheckBox.Checked;
				foreach (var departementPanelWrapper in operatorWrapper.Departments)
				{
					// Disabled department checkboxes are skipped. These include view checkboxes
					// locked by a write right and user-management checkboxes when not editable.
					// Each assignment raises ArticlePropertyCheckboxChanged for that department,
					// which updates its rights.
					if (departementPanelWrapper.ViewCheckBox.Enabled && departementPanelWrapper.ViewCheckBox.Checked != allChecked)
						departementPanelWrapper.ViewCheckBox.Checked = allChecked;
				}
			}
			else if (sender == operatorWrapper.PassingAllCheckBox)
			{
				allChecked = operatorWrapper.PassingAllCheckBox.Checked;
				foreach (var departementPanelWrapper in operatorWrapper.Departments)
				{
					if (departementPanelWrapper.PassingCheckBox.Enabled && departementPanelWrapper.PassingCheckBox.Checked != allChecked)
						departementPanelWrapper.PassingCheckBox.Checked = allChecked;
				}
			}
			else if (sender == operatorWrapper.AdjustAllCheckBox)
			{
				allChecked = operatorWrapper.AdjustAllCheckBox.Checked;
				foreach (var departementPanelWrapper in operatorWrapper.Departments)
				{
					if (departementPanelWrapper.AdjustCounterCheckBox.Enabled && departementPanelWrapper.AdjustCounterCheckBox.Checked != allChecked)
						departementPanelWrapper.AdjustCounterCheckBox.Checked = allChecked;
				}
			}
			else if (sender == operatorWrapper.UserManagementAllCheckBox)
			{
				allChecked = operatorWrapper.UserManagementAllCheckBox.Checked;
				foreach (var departementPanelWrapper in operatorWrapper.Departments)
				{
					if (departementPanelWrapper.UserManagementCheckBox.Enabled && departementPanelWrapper.UserManagementCheckBox.Checked != allChecked)
						departementPanelWrapper.UserManagementCheckBox.Checked = allChecked;
				}
			}
		}

		/// <summary>
		/// Wrap the sender holding container
		/// </summary>
		/// <param name="sender"></param>
		/// <returns></returns>
		private OperatorRow GetOperatorWrapper(object sender)
		{
			// Linear search by reference equality over every operator. It returns null if the
			// sender is not one of the header checkboxes.
			foreach (var operatorPanelWrapper in this.operatorPanelWrapperList)
			{
				if (operatorPanelWrapper.ViewAllCheckBox == sender ||
					operatorPanelWrapper.UserManagementAllCheckBox == sender ||
					operatorPanelWrapper.AdjustAllCheckBox == sender ||
					operatorPanelWrapper.PassingAllCheckBox == sender)
					return operatorPanelWrapper;
			}

			return null;
		}

		/// <summary>
		/// Finds the department row holding the sender checkbox
		/// </summary>
		/// <param name="sender"></param>
		/// <returns></returns>
		private DepartmentRow GetDepartementWrapper(object sender)
		{
			// Searches all departments of all operators and returns the first row that owns the
			// sender, or null.
			foreach (var operatorPanelWrapper in operatorPanelWrapperList)
			{
				foreach (var departementPanelWrapper in operatorPanelWrapper.Departments)
				{
					if (departementPanelWrapper.PassingCheckBox == sender ||
						departementPanelWrapper.AdjustCounterCheckBox == sender ||
						departementPanelWrapper.ViewCheckBox == sender ||
						departementPanelWrapper.UserManagementCheckBox == sender)
						return departementPanelWrapper;
				}
			}

			return null;
		}
		
		/// <summary>
		/// Department checkbox has been changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="eventArgs"></param>
		private void ArticlePropertyCheckboxChanged(object sender, EventArgs eventArgs)
		{
			var departementWrapper = this.GetDepartementWrapper(sender);
			if (departementWrapper != null)
			{
				// True when any write right (adjust counter, passing, user management) is checked.
				// A write right forces the view right on: checking the view box raises this
				// handler again, and that nested call finds view already checked and stops.
				var newStatus = departementWrapper.AdjustCounterCheckBox.Checked || departementWrapper.PassingCheckBox.Checked || departementWrapper.UserManagementCheckBox.Checked;

				// Ensure that the read bit is set
				if (!departementWrapper.ViewCheckBox.Checked)
					departementWrapper.ViewCheckBox.Checked = newStatus;

				// The read bit cannot be unset while a write bit is set
				departementWrapper.ViewCheckBox.Enabled = !newStatus;

				// Add to the operator rights, the new users rights
				departementWrapper.Rights.Rights.AdjustCounter = departementWrapper.AdjustCounterCheckBox.Checked;
				// These values are written into the shared DepartmentRights, so the caller's
				// OperatorInfo changes immediately, with no separate save step in this control.
				departementWrapper.Rights.Rights.AllowPassing = departementWrapper.PassingCheckBox.Checked;
				departementWrapper.Rights.Rights.ViewValues = departementWrapper.ViewCheckBox.Checked;
				// When the checkbox is disabled (not editable), the stored user-management right
				// is left as it was, even though the box shows unchecked.
				if (departementWrapper.UserManagementCheckBox.Enabled)
					departementWrapper.Rights.Rights.UserManagement = departementWrapper.UserManagementCheckBox.Checked;

				// Trigger user management checker
				if (sender == departementWrapper.UserManagementCheckBox)
				{
					// Only user-management changes notify listeners. Changes to the other rights
					// are stored silently.
					RightsChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Allow web clients checkbox changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAllowWebClientChanged(object sender, EventArgs e)
		{
			// The whole operator rights area, including every operator panel, is enabled only
			// while web clients are allowed.
			this.groupBoxOperatorRights.Enabled = checkBoxAllowWebClients.Checked;
		}

		#endregion Private methods

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
			this.panelWebClientOperatorsRights = new System.Windows.Forms.Panel();
			this.labelAllowWebApplication = new System.Windows.Forms.Label();
			this.checkBoxAllowWebClients = new System.Windows.Forms.CheckBox();
			this.groupBoxOperatorRights = new System.Windows.Forms.GroupBox();
			this.panelOperatorScroll = new System.Windows.Forms.Panel();
			this.panelOperatorList = new System.Windows.Forms.Panel();
			this.panelOperatorTemplate = new System.Windows.Forms.Panel();
			this.checkBoxTemplateUserManagement = new System.Windows.Forms.CheckBox();
			this.labelTemplateUserManagement = new System.Windows.Forms.Label();
			this.checkBoxTemplateView = new System.Windows.Forms.CheckBox();
			this.labelTemplateOperatorName = new System.Windows.Forms.Label();
			this.labelTemplateDepartmentName = new System.Windows.Forms.Label();
			this.labelTemplateCompany = new System.Windows.Forms.Label();
			this.labelTemplateAdjustCounter = new System.Windows.Forms.Label();
			this.labelTemplateProvideAccess = new System.Windows.Forms.Label();
			this.labelTemplateAllow = new System.Windows.Forms.Label();
			this.labelTemplateOperatorCaption = new System.Windows.Forms.Label();
			this.checkBoxTemplateAdjustCounter = new System.Windows.Forms.CheckBox();
			this.checkBoxTemplatePassing = new System.Windows.Forms.CheckBox();
			this.labelRights = new System.Windows.Forms.Label();
			this.checkBoxTemplateViewAll = new System.Windows.Forms.CheckBox();
			this.checkBoxTemplatePassingAll = new System.Windows.Forms.CheckBox();
			this.checkBoxTemplateAdjustAll = new System.Windows.Forms.CheckBox();
			this.checkBoxTemplateUserManagementAll = new System.Windows.Forms.CheckBox();
			this.panelWebClientOperatorsRights.SuspendLayout();
			this.groupBoxOperatorRights.SuspendLayout();
			this.panelOperatorScroll.SuspendLayout();
			this.panelOperatorList.SuspendLayout();
			this.panelOperatorTemplate.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelWebClientOperatorsRights
			// 
			this.panelWebClientOperatorsRights.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panelWebClientOperatorsRights.Controls.Add(this.labelAllowWebApplication);
			this.panelWebClientOperatorsRights.Controls.Add(this.checkBoxAllowWebClients);
			this.panelWebClientOperatorsRights.Controls.Add(this.groupBoxOperatorRights);
			this.panelWebClientOperatorsRights.Controls.Add(this.labelRights);
			this.panelWebClientOperatorsRights.Font = new System.Drawing.Font(StringTable.GetString27(), 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.panelWebClientOperatorsRights.Location = new System.Drawing.Point(0, 0);
			this.panelWebClientOperatorsRights.Name = StringTable.GetString85();
			this.panelWebClientOperatorsRights.Size = new System.Drawing.Size(574, 388);
			this.panelWebClientOperatorsRights.TabIndex = 3;
			// 
			// labelAllowWebApplication
			// 
			this.labelAllowWebApplication.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.labelAllowWebApplication.Location = new System.Drawing.Point(20, 54);
			this.labelAllowWebApplication.Name = StringTable.GetString365();
			this.labelAllowWebApplication.Size = new System.Drawing.Size(510, 19);
			this.labelAllowWebApplication.TabIndex = 68;
			this.labelAllowWebApplication.Text = StringTable.GetString366();
			this.labelAllowWebApplication.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// checkBoxAllowWebClients
			// 
			this.checkBoxAllowWebClients.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.checkBoxAllowWebClients.AutoSize = true;
			this.checkBoxAllowWebClients.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.checkBoxAllowWebClients.Location = new System.Drawing.Point(540, 57);
			this.checkBoxAllowWebClients.Name = StringTable.GetString367();
			this.checkBoxAllowWebClients.Size = new System.Drawing.Size(15, 14);
			this.checkBoxAllowWebClients.TabIndex = 67;
			this.checkBoxAllowWebClients.UseVisualStyleBackColor = true;
			this.checkBoxAllowWebClients.CheckedChanged += new System.EventHandler(this.OnAllowWebClientChanged);
			// 
			// groupBoxOperatorRights
			// 
			this.groupBoxOperatorRights.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxOperatorRights.Controls.Add(this.panelOperatorScroll);
			this.groupBoxOperatorRights.Location = new System.Drawing.Point(0, 68);
			this.groupBoxOperatorRights.Name = StringTable.GetString368();
			this.groupBoxOperatorRights.Size = new System.Drawing.Size(574, 318);
			this.groupBoxOperatorRights.TabIndex = 66;
			this.groupBoxOperatorRights.TabStop = false;
			this.groupBoxOperatorRights.Text = StringTable.GetString369();
			// 
			// panelOperatorScroll
			// 
			this.panelOperatorScroll.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panelOperatorScroll.AutoScroll = true;
			this.panelOperatorScroll.Controls.Add(this.panelOperatorList);
			this.panelOperatorScroll.Location = new System.Drawing.Point(1, 20);
			this.panelOperatorScroll.Name = StringTable.GetString115();
			this.panelOperatorScroll.Size = new System.Drawing.Size(572, 292);
			this.panelOperatorScroll.TabIndex = 0;
			// 
			// panelOperatorList
			// 
			this.panelOperatorList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panelOperatorList.Controls.Add(this.panelOperatorTemplate);
			this.panelOperatorList.Location = new System.Drawing.Point(3, 3);
			this.panelOperatorList.Name = StringTable.GetString132();
			this.panelOperatorList.Size = new System.Drawing.Size(566, 175);
			this.panelOperatorList.TabIndex = 0;
			// 
			// panelOperatorTemplate
			// 
			this.panelOperatorTemplate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.panelOperatorTemplate.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelOperatorTemplate.Controls.Add(this.checkBoxTemplateUserManagementAll);
			this.panelOperatorTemplate.Controls.Add(this.checkBoxTemplateAdjustAll);
			this.panelOperatorTemplate.Controls.Add(this.checkBoxTemplatePassingAll);
			this.panelOperatorTemplate.Controls.Add(this.checkBoxTemplateViewAll);
			this.panelOperatorTemplate.Controls.Add(this.checkBoxTemplateUserManagement);
			this.panelOperatorTemplate.Controls.Add(this.labelTemplateUserManagement);
			this.panelOperatorTemplate.Controls.Add(this.checkBoxTemplateView);
			this.panelOperatorTemplate.Controls.Add(this.labelTemplateOperatorName);
			this.panelOperatorTemplate.Controls.Add(this.labelTemplateDepartmentName);
			this.panelOperatorTemplate.Controls.Add(this.labelTemplateCompany);
			this.panelOperatorTemplate.Controls.Add(this.labelTemplateAdjustCounter);
			this.panelOperatorTemplate.Controls.Add(this.labelTemplateProvideAccess);
			this.panelOperatorTemplate.Controls.Add(this.labelTemplateAllow);
			this.panelOperatorTemplate.Controls.Add(this.labelTemplateOperatorCaption);
			this.panelOperatorTemplate.Controls.Add(this.checkBoxTemplateAdjustCounter);
			this.panelOperatorTemplate.Controls.Add(this.checkBoxTemplatePassing);
			this.panelOperatorTemplate.Location = new System.Drawing.Point(3, 3);
			this.panelOperatorTemplate.Name = StringTable.GetString370();
			this.panelOperatorTemplate.Size = new System.Drawing.Size(560, 169);
			this.panelOperatorTemplate.TabIndex = 0;
			// 
			// checkBoxTemplateUserManagement
			// 
			this.checkBoxTemplateUserManagement.AutoSize = true;
			this.checkBoxTemplateUserManagement.Location = new System.Drawing.Point(471, 137);
			this.checkBoxTemplateUserManagement.Name = StringTable.GetString371();
			this.checkBoxTemplateUserManagement.Size = new System.Drawing.Size(15, 14);
			this.checkBoxTemplateUserManagement.TabIndex = 15;
			this.checkBoxTemplateUserManagement.UseVisualStyleBackColor = true;
			// 
			// labelTemplateUserManagement
			// 
			this.labelTemplateUserManagement.Location = new System.Drawing.Point(438, 3);
			this.labelTemplateUserManagement.Name = StringTable.GetString372();
			this.labelTemplateUserManagement.Size = new System.Drawing.Size(85, 80);
			this.labelTemplateUserManagement.TabIndex = 14;
			this.labelTemplateUserManagement.Text = StringTable.GetString373();
			this.labelTemplateUserManagement.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// checkBoxTemplateView
			// 
			this.checkBoxTemplateView.AutoSize = true;
			this.checkBoxTemplateView.Location = new System.Drawing.Point(214, 137);
			this.checkBoxTemplateView.Name = StringTable.GetString374();
			this.checkBoxTemplateView.Size = new System.Drawing.Size(15, 14);
			this.checkBoxTemplateView.TabIndex = 13;
			this.checkBoxTemplateView.UseVisualStyleBackColor = true;
			// 
			// labelTemplateOperatorName
			// 
			this.labelTemplateOperatorName.AutoSize = true;
			this.labelTemplateOperatorName.Font = new System.Drawing.Font(StringTable.GetString27(), 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelTemplateOperatorName.Location = new System.Drawing.Point(157, 3);
			this.labelTemplateOperatorName.Name = StringTable.GetString375();
			this.labelTemplateOperatorName.Size = new System.Drawing.Size(59, 23);
			this.labelTemplateOperatorName.TabIndex = 12;
			this.labelTemplateOperatorName.Text = StringTable.GetString126();
			// 
			// labelTemplateDepartmentName
			// 
			this.labelTemplateDepartmentName.Location = new System.Drawing.Point(-1, 134);
			this.labelTemplateDepartmentName.Name = StringTable.GetString376();
			this.labelTemplateDepartmentName.Size = new System.Drawing.Size(209, 19);
			this.labelTemplateDepartmentName.TabIndex = 11;
			this.labelTemplateDepartmentName.Text = StringTable.GetString377();
			// 
			// labelTemplateCompany
			// 
			this.labelTemplateCompany.AutoSize = true;
			this.labelTemplateCompany.Location = new System.Drawing.Point(2, 61);
			this.labelTemplateCompany.Name = StringTable.GetString378();
			this.labelTemplateCompany.Size = new System.Drawing.Size(152, 19);
			this.labelTemplateCompany.TabIndex = 10;
			this.labelTemplateCompany.Text = StringTable.GetString379();
			// 
			// labelTemplateAdjustCounter
			// 
			this.labelTemplateAdjustCounter.Location = new System.Drawing.Point(347, 3);
			this.labelTemplateAdjustCounter.Name = StringTable.GetString380();
			this.labelTemplateAdjustCounter.Size = new System.Drawing.Size(85, 80);
			this.labelTemplateAdjustCounter.TabIndex = 9;
			this.labelTemplateAdjustCounter.Text = StringTable.GetString381();
			this.labelTemplateAdjustCounter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelTemplateProvideAccess
			// 
			this.labelTemplateProvideAccess.Location = new System.Drawing.Point(266, 27);
			this.labelTemplateProvideAccess.Name = StringTable.GetString382();
			this.labelTemplateProvideAccess.Size = new System.Drawing.Size(75, 56);
			this.labelTemplateProvideAccess.TabIndex = 8;
			this.labelTemplateProvideAccess.Text = StringTable.GetString383();
			this.labelTemplateProvideAccess.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelTemplateAllow
			// 
			this.labelTemplateAllow.Location = new System.Drawing.Point(184, 27);
			this.labelTemplateAllow.Name = StringTable.GetString384();
			this.labelTemplateAllow.Size = new System.Drawing.Size(76, 56);
			this.labelTemplateAllow.TabIndex = 7;
			this.labelTemplateAllow.Text = StringTable.GetString385();
			this.labelTemplateAllow.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelTemplateOperatorCaption
			// 
			this.labelTemplateOperatorCaption.AutoSize = true;
			this.labelTemplateOperatorCaption.Font = new System.Drawing.Font(StringTable.GetString27(), 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelTemplateOperatorCaption.Location = new System.Drawing.Point(2, 3);
			this.labelTemplateOperatorCaption.Name = StringTable.GetString386();
			this.labelTemplateOperatorCaption.Size = new System.Drawing.Size(136, 23);
			this.labelTemplateOperatorCaption.TabIndex = 5;
			this.labelTemplateOperatorCaption.Text = StringTable.GetString387();
			// 
			// checkBoxTemplateAdjustCounter
			// 
			this.checkBoxTemplateAdjustCounter.AutoSize = true;
			this.checkBoxTemplateAdjustCounter.Location = new System.Drawing.Point(378, 137);
			this.checkBoxTemplateAdjustCounter.Name = StringTable.GetString388();
			this.checkBoxTemplateAdjustCounter.Size = new System.Drawing.Size(15, 14);
			this.checkBoxTemplateAdjustCounter.TabIndex = 4;
			this.checkBoxTemplateAdjustCounter.UseVisualStyleBackColor = true;
			// 
			// checkBoxTemplatePassing
			// 
			this.checkBoxTemplatePassing.AutoSize = true;
			this.checkBoxTemplatePassing.Location = new System.Drawing.Point(295, 137);
			this.checkBoxTemplatePassing.Name = StringTable.GetString389();
			this.checkBoxTemplatePassing.Size = new System.Drawing.Size(15, 14);
			this.checkBoxTemplatePassing.TabIndex = 3;
			this.checkBoxTemplatePassing.UseVisualStyleBackColor = true;
			// 
			// labelRights
			// 
			this.labelRights.AutoSize = true;
			this.labelRights.Font = new System.Drawing.Font(StringTable.GetString27(), 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelRights.Location = new System.Drawing.Point(12, 4);
			this.labelRights.Name = StringTable.GetString195();
			this.labelRights.Size = new System.Drawing.Size(500, 36);
			this.labelRights.TabIndex = 62;
			this.labelRights.Text = StringTable.GetString390();
			// 
			// checkBoxTemplateViewAll
			// 
			this.checkBoxTemplateViewAll.AutoSize = true;
			this.checkBoxTemplateViewAll.Location = new System.Drawing.Point(214, 98);
			this.checkBoxTemplateViewAll.Name = StringTable.GetString391();
			this.checkBoxTemplateViewAll.Size = new System.Drawing.Size(45, 23);
			this.checkBoxTemplateViewAll.TabIndex = 20;
			this.checkBoxTemplateViewAll.Text = StringTable.GetString392();
			this.checkBoxTemplateViewAll.UseVisualStyleBackColor = true;
			// 
			// checkBoxTemplatePassingAll
			// 
			this.checkBoxTemplatePassingAll.AutoSize = true;
			this.checkBoxTemplatePassingAll.Location = new System.Drawing.Point(295, 98);
			this.checkBoxTemplatePassingAll.Name = StringTable.GetString125();
			this.checkBoxTemplatePassingAll.Size = new System.Drawing.Size(45, 23);
			this.checkBoxTemplatePassingAll.TabIndex = 21;
			this.checkBoxTemplatePassingAll.Text = StringTable.GetString392();
			this.checkBoxTemplatePassingAll.UseVisualStyleBackColor = true;
			// 
			// checkBoxTemplateAdjustAll
			// 
			this.checkBoxTemplateAdjustAll.AutoSize = true;
			this.checkBoxTemplateAdjustAll.Location = new System.Drawing.Point(378, 98);
			this.checkBoxTemplateAdjustAll.Name = StringTable.GetString346();
			this.checkBoxTemplateAdjustAll.Size = new System.Drawing.Size(45, 23);
			this.checkBoxTemplateAdjustAll.TabIndex = 22;
			this.checkBoxTemplateAdjustAll.Text = StringTable.GetString392();
			this.checkBoxTemplateAdjustAll.UseVisualStyleBackColor = true;
			// 
			// checkBoxTemplateUserManagementAll
			// 
			this.checkBoxTemplateUserManagementAll.BackColor = System.Drawing.Color.DimGray;
			this.checkBoxTemplateUserManagementAll.Font = new System.Drawing.Font(StringTable.GetString27(), 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.checkBoxTemplateUserManagementAll.ForeColor = System.Drawing.Color.White;
			this.checkBoxTemplateUserManagementAll.Location = new System.Drawing.Point(471, 86);
			this.checkBoxTemplateUserManagementAll.Name = StringTable.GetString349();
			this.checkBoxTemplateUserManagementAll.Size = new System.Drawing.Size(51, 35);
			this.checkBoxTemplateUserManagementAll.TabIndex = 23;
			this.checkBoxTemplateUserManagementAll.Text = StringTable.GetString393();
			this.checkBoxTemplateUserManagementAll.UseVisualStyleBackColor = false;
			// 
			// OperatorRightsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelWebClientOperatorsRights);
			this.Name = StringTable.GetString394();
			this.Size = new System.Drawing.Size(574, 388);
			this.panelWebClientOperatorsRights.ResumeLayout(false);
			this.panelWebClientOperatorsRights.PerformLayout();
			this.groupBoxOperatorRights.ResumeLayout(false);
			this.panelOperatorScroll.ResumeLayout(false);
			this.panelOperatorList.ResumeLayout(false);
			this.panelOperatorTemplate.ResumeLayout(false);
			this.panelOperatorTemplate.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion Windows Form Designer generated code
	}
}
