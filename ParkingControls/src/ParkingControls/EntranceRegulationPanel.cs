/*
 * A WinForms user control that shows entrance-reader options and exposes them as typed properties.
 * It keeps no state of its own: each property reads or writes one of its child controls. The
 * constructor builds the layout first, then replaces the designer texts with localized strings and
 * attaches tooltips to the caller's ToolTip. Two checkboxes each enable or disable their numeric
 * box through CheckedChanged handlers. A three-way radio group for the anti-passback level is
 * exposed as two related booleans.
 */
using App.Resources;
using Parking_R2_Mgr.Resources;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ParkingControls
{
	public class EntranceRegulationPanel : UserControl
	{
		private IContainer components;

		private Panel panel3;

		private Label label2;

		private GroupBox groupBox1;

		private Label label3;

		private CheckBox cbxRegulatedEntry;

		private Label label4;

		private NumericUpDown nudEntryDelay;

		private Label label5;

		private Label label7;

		private CheckBox cbxMapMode;

		private Label label10;

		private GroupBox groupBox3;

		private Label label25;

		private Label label27;

		private GroupBox groupBox4;

		private NumericUpDown nudRelay2EnergizeTime;

		private Label label18;

		private Label label22;

		private NumericUpDown nudRelay1EnergizeTime;

		private Label label23;

		private Label label28;

		private RadioButton rbtAlways;

		private RadioButton rbtWholeDay;

		private Label label6;

		private GroupBox groupBox2;

		private NumericUpDown nudAntiPassBackMism;

		private Panel panel2;

		private RadioButton rbtNone;

		private RadioButton rbtMedium;

		private RadioButton rbtStrict;

		private Label label21;

		private NumericUpDown nudDoubleSwipe;

		private Label label30;

		private NumericUpDown nudNet2EntryHoldoff;

		private Label label31;

		public bool ProhibitMultipleExits
		{
			get
			{
				return this.cbxRegulatedEntry.Checked;
			}
			set
			{
				this.cbxRegulatedEntry.Checked = value;
			}
		}

		public bool BlockAccessAfterLeave
		{
			get
			{
				return this.cbxMapMode.Checked;
			}
			set
			{
				this.cbxMapMode.Checked = value;
			}
		}

		/// <summary>
		/// The numeric box has no explicit Minimum, so it uses the default of 0, with a maximum of
		/// 1440.
		/// </summary>
		public int ProhibitExitsDelay
		{
			get
			{
				return (int)this.nudEntryDelay.Value;
			}
			set
			{
				this.nudEntryDelay.Value = (Decimal)value;
			}
		}

		public int Relay1EnergizeTime
		{
			get
			{
				// The box shows whole seconds while this property works in milliseconds. The
				// setter uses integer division, so 2500 becomes 2 and reads back as 2000.
				return (int)this.nudRelay1EnergizeTime.Value * 1000;
			}
			set
			{
				this.nudRelay1EnergizeTime.Value = (Decimal)(value / 1000);
			}
		}

		public int Relay2EnergizeTime
		{
			get
			{
				return (int)this.nudRelay2EnergizeTime.Value * 1000;
			}
			set
			{
				this.nudRelay2EnergizeTime.Value = (Decimal)(value / 1000);
			}
		}

		public bool AlwaysAccess
		{
			get
			{
				return this.rbtAlways.Checked;
			}
			set
			{
				// The two radio buttons share a container and uncheck each other, so false selects
				// rbtWholeDay and exactly one of the pair stays selected.
				if (value)
				{
					this.rbtAlways.Checked = true;
					return;
				}
				this.rbtWholeDay.Checked = true;
			}
		}

		public int SameUserHoldoff
		{
			get
			{
				return (int)this.nudAntiPassBackMism.Value;
			}
			set
			{
				this.nudAntiPassBackMism.Value = (Decimal)value;
			}
		}

		public bool AntiPassBackStrict
		{
			get
			{
				return this.rbtStrict.Checked;
			}
			// False does not always turn anti-passback off. If strict is checked,
			// AntiPassBackEnabled is still true, so the level drops to medium. Only when neither
			// medium nor strict is checked does it select none.
			set
			{
				if (value)
				{
					this.rbtStrict.Checked = true;
					return;
				}
				if (this.AntiPassBackEnabled)
				{
					this.rbtMedium.Checked = true;
					return;
				}
				this.rbtNone.Checked = true;
			}
		}

		public bool AntiPassBackEnabled
		{
			get
			{
				return this.rbtMedium.Checked || this.rbtStrict.Checked;
			}
			// True keeps strict if it is already selected and otherwise picks medium. Because the
			// two setters read each other, order matters: setting Enabled=true then Strict=false
			// gives medium, while setting Strict=true then Enabled=false gives none.
			set
			{
				if (!value)
				{
					this.rbtNone.Checked = true;
					return;
				}
				if (this.AntiPassBackStrict)
				{
					this.rbtStrict.Checked = true;
					return;
				}
				this.rbtMedium.Checked = true;
			}
		}

		public int BlockAccessDelay
		{
			get
			{
				return (int)this.nudDoubleSwipe.Value;
			}
			set
			{
				this.nudDoubleSwipe.Value = (Decimal)value;
			}
		}

		/// <summary>
		/// The box allows 5 to 1440. A value outside that range makes NumericUpDown.Value throw.
		/// </summary>
		public int Net2EntryHoldoff
		{
			get
			{
				return (int)this.nudNet2EntryHoldoff.Value;
			}
			set
			{
				this.nudNet2EntryHoldoff.Value = (Decimal)value;
			}
		}

		public EntranceRegulationPanel(ToolTip tlp)
		{
			this.InitializeComponent();
			// SetLanguage needs the controls that InitializeComponent creates, so it must run
			// second.
			this.SetLanguage(tlp);
		}

		private void cbxRegulatedEntry_CheckedChanged(object sender, EventArgs e)
		{
			// The box starts disabled and the checkbox starts unchecked, so this handler keeps
			// them in step. It runs only when the check state changes.
			this.nudEntryDelay.Enabled = this.cbxRegulatedEntry.Checked;
		}

		private void SetLanguage(ToolTip tlp)
		{
			this.groupBox1.Text = Lang.rbxEntranceRegulation;
			this.label3.Text = Lang.lblMin;
			this.cbxRegulatedEntry.Text = Lang.cbxProhibitMultipleExits;
			this.cbxMapMode.Text = Lang.lblBlockAccessAfterLeave;
			this.label2.Text = Lang.hdrInitialSettings;
			this.label21.Text = Lang.lblWholeDay;
			this.label4.Text = Lang.lblFor;
			this.label5.Text = Lang.lblFor;
			this.groupBox3.Text = Lang.gbxRelay2EnergizeTime;
			this.label7.Text = Lang.lblRelay1EnergizeTime;
			this.label18.Text = Lang.lblRelay2EnergizeTime;
			this.label28.Text = Lang.lblAllowUnregAccess;
			this.label27.Text = Lang.lblAccess;
			this.rbtAlways.Text = Lang.rbtAlways;
			this.rbtWholeDay.Text = Lang.rbtNever;
			this.label10.Text = Lang.holdoff;
			this.label30.Text = Lang.holdoff;
			this.groupBox2.Text = Lang.sameUserHoldoff;
			this.groupBox4.Text = Lang.net2EntryHoldoff;
			this.label23.Text = Lang.lblAntiPassBack;
			this.rbtNone.Text = Lang.rbtNone;
			this.rbtMedium.Text = Lang.rbtMedium;
			this.rbtStrict.Text = Lang.rbtStrict;
			tlp.SetToolTip(this.label7, Lang.tt_lblRelay1EnergizeTime);
			tlp.SetToolTip(this.nudRelay1EnergizeTime, Lang.tt_lblRelay1EnergizeTime);
			tlp.SetToolTip(this.rbtMedium, Lang.tt_rbtEntrance);
			tlp.SetToolTip(this.rbtStrict, Lang.tt_rbtStrict);
		}

		private void cbxMapMode_CheckedChanged(object sender, EventArgs e)
		{
			this.nudDoubleSwipe.Enabled = this.cbxMapMode.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds and nests the controls and sets each numeric range, such as 1–1440 for the
		/// holdoffs and up to 20 seconds for the relays. It also wires the two CheckedChanged
		/// handlers. SetLanguage later overwrites most designer texts, but not the "sec" labels.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel3 = new Panel();
			this.groupBox4 = new GroupBox();
			this.label31 = new Label();
			this.label30 = new Label();
			this.nudNet2EntryHoldoff = new NumericUpDown();
			this.groupBox2 = new GroupBox();
			this.label25 = new Label();
			this.label10 = new Label();
			this.nudAntiPassBackMism = new NumericUpDown();
			this.groupBox3 = new GroupBox();
			this.nudRelay1EnergizeTime = new NumericUpDown();
			this.label7 = new Label();
			this.label22 = new Label();
			this.nudRelay2EnergizeTime = new NumericUpDown();
			this.label18 = new Label();
			this.groupBox1 = new GroupBox();
			this.panel2 = new Panel();
			this.label23 = new Label();
			this.rbtNone = new RadioButton();
			this.rbtMedium = new RadioButton();
			this.rbtStrict = new RadioButton();
			this.nudDoubleSwipe = new NumericUpDown();
			this.label27 = new Label();
			this.label28 = new Label();
			this.rbtAlways = new RadioButton();
			this.rbtWholeDay = new RadioButton();
			this.label21 = new Label();
			this.label5 = new Label();
			this.cbxMapMode = new CheckBox();
			this.label6 = new Label();
			this.nudEntryDelay = new NumericUpDown();
			this.label4 = new Label();
			this.label3 = new Label();
			this.cbxRegulatedEntry = new CheckBox();
			this.label2 = new Label();
			this.panel3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			((ISupportInitialize)this.nudNet2EntryHoldoff).BeginInit();
			this.groupBox2.SuspendLayout();
			((ISupportInitialize)this.nudAntiPassBackMism).BeginInit();
			this.groupBox3.SuspendLayout();
			((ISupportInitialize)this.nudRelay1EnergizeTime).BeginInit();
			((ISupportInitialize)this.nudRelay2EnergizeTime).BeginInit();
			this.groupBox1.SuspendLayout();
			this.panel2.SuspendLayout();
			((ISupportInitialize)this.nudDoubleSwipe).BeginInit();
			((ISupportInitialize)this.nudEntryDelay).BeginInit();
			this.SuspendLayout();
			this.panel3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.panel3.Controls.Add(this.groupBox4);
			this.panel3.Controls.Add(this.groupBox2);
			this.panel3.Controls.Add(this.groupBox3);
			this.panel3.Controls.Add(this.groupBox1);
			this.panel3.Controls.Add(this.label2);
			this.panel3.Font = new Font(StringTable.GetString27(), 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.panel3.Location = new Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new Size(574, 388);
			this.panel3.TabIndex = 2;
			this.groupBox4.Anchor = AnchorStyles.Top;
			this.groupBox4.Controls.Add(this.label31);
			this.groupBox4.Controls.Add(this.label30);
			this.groupBox4.Controls.Add(this.nudNet2EntryHoldoff);
			this.groupBox4.Location = new Point(3, 320);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new Size(568, 59);
			this.groupBox4.TabIndex = 70;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Net2 Reader Entry Holdoff";
			this.label31.AutoSize = true;
			this.label31.Location = new Point(479, 25);
			this.label31.Name = "label31";
			this.label31.Size = new Size(31, 19);
			this.label31.TabIndex = 80;
			this.label31.Text = "sec";
			this.label30.Location = new Point(233, 25);
			this.label30.Name = "label30";
			this.label30.Size = new Size(177, 19);
			this.label30.TabIndex = 79;
			this.label30.Text = "Min. duration between access";
			this.label30.TextAlign = ContentAlignment.TopRight;
			this.nudNet2EntryHoldoff.Location = new Point(417, 23);
			this.nudNet2EntryHoldoff.Maximum = new Decimal(new int[4] { 1440, 0, 0, 0 });
			this.nudNet2EntryHoldoff.Minimum = new Decimal(new int[4] { 5, 0, 0, 0 });
			this.nudNet2EntryHoldoff.Name = "nudNet2EntryHoldoff";
			this.nudNet2EntryHoldoff.Size = new Size(52, 27);
			this.nudNet2EntryHoldoff.TabIndex = 78;
			this.nudNet2EntryHoldoff.Value = new Decimal(new int[4] { 5, 0, 0, 0 });
			this.groupBox2.Anchor = AnchorStyles.Top;
			this.groupBox2.Controls.Add(this.label25);
			this.groupBox2.Controls.Add(this.label10);
			this.groupBox2.Controls.Add(this.nudAntiPassBackMism);
			this.groupBox2.Location = new Point(3, 255);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(568, 59);
			this.groupBox2.TabIndex = 69;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Same User Access Holdoff";
			this.label25.AutoSize = true;
			this.label25.Location = new Point(479, 25);
			this.label25.Name = "label25";
			this.label25.Size = new Size(31, 19);
			this.label25.TabIndex = 80;
			this.label25.Text = "sec";
			this.label10.Location = new Point(229, 25);
			this.label10.Name = "label10";
			this.label10.Size = new Size(181, 19);
			this.label10.TabIndex = 79;
			this.label10.Text = "Min. duration between access";
			this.label10.TextAlign = ContentAlignment.TopRight;
			this.nudAntiPassBackMism.Location = new Point(417, 23);
			this.nudAntiPassBackMism.Maximum = new Decimal(new int[4] { 1440, 0, 0, 0 });
			this.nudAntiPassBackMism.Minimum = new Decimal(new int[4] { 1, 0, 0, 0 });
			this.nudAntiPassBackMism.Name = "nudAntiPassBackMism";
			this.nudAntiPassBackMism.Size = new Size(52, 27);
			this.nudAntiPassBackMism.TabIndex = 78;
			this.nudAntiPassBackMism.Value = new Decimal(new int[4] { 1, 0, 0, 0 });
			this.groupBox3.Anchor = AnchorStyles.Top;
			this.groupBox3.Controls.Add(this.nudRelay1EnergizeTime);
			this.groupBox3.Controls.Add(this.label7);
			this.groupBox3.Controls.Add(this.label22);
			this.groupBox3.Controls.Add(this.nudRelay2EnergizeTime);
			this.groupBox3.Controls.Add(this.label18);
			this.groupBox3.Location = new Point(3, 190);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new Size(568, 59);
			this.groupBox3.TabIndex = 68;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Relay Pulse Time";
			this.nudRelay1EnergizeTime.Location = new Point(188, 23);
			this.nudRelay1EnergizeTime.Maximum = new Decimal(new int[4] { 20, 0, 0, 0 });
			this.nudRelay1EnergizeTime.Minimum = new Decimal(new int[4] { 1, 0, 0, int.MinValue });
			this.nudRelay1EnergizeTime.Name = "nudRelay1EnergizeTime";
			this.nudRelay1EnergizeTime.Size = new Size(52, 27);
			this.nudRelay1EnergizeTime.TabIndex = 67;
			this.nudRelay1EnergizeTime.Value = new Decimal(new int[4] { 1, 0, 0, 0 });
			this.label7.Location = new Point(6, 25);
			this.label7.Name = "label7";
			this.label7.Size = new Size(176, 19);
			this.label7.TabIndex = 66;
			this.label7.Text = "Relay 1 Energize Time";
			this.label22.AutoSize = true;
			this.label22.Location = new Point(479, 25);
			this.label22.Name = "label22";
			this.label22.Size = new Size(31, 19);
			this.label22.TabIndex = 65;
			this.label22.Text = "sec";
			this.nudRelay2EnergizeTime.Location = new Point(417, 23);
			this.nudRelay2EnergizeTime.Maximum = new Decimal(new int[4] { 20, 0, 0, 0 });
			this.nudRelay2EnergizeTime.Minimum = new Decimal(new int[4] { 1, 0, 0, 0 });
			this.nudRelay2EnergizeTime.Name = "nudAntiPassBack";
			this.nudRelay2EnergizeTime.Size = new Size(52, 27);
			this.nudRelay2EnergizeTime.TabIndex = 64;
			this.nudRelay2EnergizeTime.Value = new Decimal(new int[4] { 1, 0, 0, 0 });
			this.label18.Location = new Point(224, 25);
			this.label18.Name = "label18";
			this.label18.Size = new Size(186, 19);
			this.label18.TabIndex = 0;
			this.label18.Text = "Net2 Antipassback Delay";
			this.label18.TextAlign = ContentAlignment.TopRight;
			this.groupBox1.Anchor = AnchorStyles.Top;
			this.groupBox1.Controls.Add(this.panel2);
			this.groupBox1.Controls.Add(this.nudDoubleSwipe);
			this.groupBox1.Controls.Add(this.label27);
			this.groupBox1.Controls.Add(this.label28);
			this.groupBox1.Controls.Add(this.rbtAlways);
			this.groupBox1.Controls.Add(this.rbtWholeDay);
			this.groupBox1.Controls.Add(this.label21);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.cbxMapMode);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.nudEntryDelay);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.cbxRegulatedEntry);
			this.groupBox1.Location = new Point(3, 48);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(568, 136);
			this.groupBox1.TabIndex = 66;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Entrance";
			this.panel2.BackgroundImageLayout = ImageLayout.None;
			this.panel2.Controls.Add(this.label23);
			this.panel2.Controls.Add(this.rbtNone);
			this.panel2.Controls.Add(this.rbtMedium);
			this.panel2.Controls.Add(this.rbtStrict);
			this.panel2.Location = new Point(6, 106);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(556, 27);
			this.panel2.TabIndex = 79;
			this.label23.AutoSize = true;
			this.label23.Location = new Point(1, 3);
			this.label23.Name = "label23";
			this.label23.Size = new Size(104, 19);
			this.label23.TabIndex = 3;
			this.label23.Text = "AntiPassback :";
			this.rbtNone.AutoSize = true;
			this.rbtNone.Checked = true;
			this.rbtNone.Location = new Point(178, 1);
			this.rbtNone.Name = "rbtNone";
			this.rbtNone.Size = new Size(59, 23);
			this.rbtNone.TabIndex = 2;
			this.rbtNone.TabStop = true;
			this.rbtNone.Text = "none";
			this.rbtNone.UseVisualStyleBackColor = true;
			this.rbtMedium.AutoSize = true;
			this.rbtMedium.Location = new Point(285, 1);
			this.rbtMedium.Name = "rbtMedium";
			this.rbtMedium.Size = new Size(115, 23);
			this.rbtMedium.TabIndex = 1;
			this.rbtMedium.Text = "Medium High";
			this.rbtMedium.UseVisualStyleBackColor = true;
			this.rbtStrict.AutoSize = true;
			this.rbtStrict.Location = new Point(433, 1);
			this.rbtStrict.Name = "rbtStrict";
			this.rbtStrict.Size = new Size(60, 23);
			this.rbtStrict.TabIndex = 0;
			this.rbtStrict.Text = "HIGH";
			this.rbtStrict.UseVisualStyleBackColor = true;
			this.nudDoubleSwipe.Enabled = false;
			this.nudDoubleSwipe.Location = new Point(417, 57);
			this.nudDoubleSwipe.Maximum = new Decimal(new int[4] { 1440, 0, 0, 0 });
			this.nudDoubleSwipe.Minimum = new Decimal(new int[4] { 1, 0, 0, 0 });
			this.nudDoubleSwipe.Name = "nudDoubleSwipe";
			this.nudDoubleSwipe.Size = new Size(52, 27);
			this.nudDoubleSwipe.TabIndex = 78;
			this.nudDoubleSwipe.Value = new Decimal(new int[4] { 1, 0, 0, 0 });
			this.label27.AutoSize = true;
			this.label27.Location = new Point(416, 85);
			this.label27.Name = "label27";
			this.label27.Size = new Size(62, 19);
			this.label27.TabIndex = 73;
			this.label27.Text = "Relays";
			this.label28.AutoSize = true;
			this.label28.Location = new Point(6, 87);
			this.label28.Name = "label28";
			this.label28.Size = new Size(241, 19);
			this.label28.TabIndex = 72;
			this.label28.Text = "Allow unregistered access";
			this.rbtAlways.AutoSize = true;
			this.rbtAlways.Location = new Point(256, 83);
			this.rbtAlways.Name = "rbtAlways";
			this.rbtAlways.Size = new Size(76, 23);
			this.rbtAlways.TabIndex = 71;
			this.rbtAlways.Text = "Always";
			this.rbtAlways.TextAlign = ContentAlignment.MiddleRight;
			this.rbtAlways.UseVisualStyleBackColor = true;
			this.rbtWholeDay.AutoSize = true;
			this.rbtWholeDay.Checked = true;
			this.rbtWholeDay.Location = new Point(347, 83);
			this.rbtWholeDay.Name = "rbtWholeDay";
			this.rbtWholeDay.Size = new Size(63, 23);
			this.rbtWholeDay.TabIndex = 70;
			this.rbtWholeDay.TabStop = true;
			this.rbtWholeDay.Text = "Never";
			this.rbtWholeDay.TextAlign = ContentAlignment.MiddleRight;
			this.rbtWholeDay.UseVisualStyleBackColor = true;
			this.label21.AutoSize = true;
			this.label21.Font = new Font(StringTable.GetString27(), 9f);
			this.label21.Location = new Point(396, 12);
			this.label21.Name = "label21";
			this.label21.Size = new Size(87, 14);
			this.label21.TabIndex = 69;
			this.label21.Text = "(in seconds)";
			this.label5.AutoSize = true;
			this.label5.Location = new Point(365, 59);
			this.label5.Name = "label5";
			this.label5.Size = new Size(45, 19);
			this.label5.TabIndex = 68;
			this.label5.Text = "Every";
			this.cbxMapMode.CheckAlign = ContentAlignment.MiddleRight;
			this.cbxMapMode.Location = new Point(6, 58);
			this.cbxMapMode.Name = "cbxMapMode";
			this.cbxMapMode.Size = new Size(313, 23);
			this.cbxMapMode.TabIndex = 67;
			this.cbxMapMode.Text = "Always recycle user pass back";
			this.cbxMapMode.UseVisualStyleBackColor = true;
			this.cbxMapMode.CheckedChanged += new EventHandler(this.cbxMapMode_CheckedChanged);
			this.label6.AutoSize = true;
			this.label6.Location = new Point(475, 30);
			this.label6.Name = "label6";
			this.label6.Size = new Size(33, 19);
			this.label6.TabIndex = 66;
			this.label6.Text = "sec";
			this.nudEntryDelay.Enabled = false;
			this.nudEntryDelay.Location = new Point(417, 28);
			this.nudEntryDelay.Maximum = new Decimal(new int[4] { 1440, 0, 0, 0 });
			this.nudEntryDelay.Name = "nudEntryDelay";
			this.nudEntryDelay.Size = new Size(52, 27);
			this.nudEntryDelay.TabIndex = 65;
			this.label4.AutoSize = true;
			this.label4.Location = new Point(365, 30);
			this.label4.Name = "label4";
			this.label4.Size = new Size(45, 19);
			this.label4.TabIndex = 64;
			this.label4.Text = "Every";
			this.label3.AutoSize = true;
			this.label3.Location = new Point(473, 59);
			this.label3.Name = "label3";
			this.label3.Size = new Size(33, 19);
			this.label3.TabIndex = 63;
			this.label3.Text = "sec";
			this.cbxRegulatedEntry.CheckAlign = ContentAlignment.MiddleRight;
			this.cbxRegulatedEntry.Location = new Point(6, 29);
			this.cbxRegulatedEntry.Name = "cbxRegulatedEntry";
			this.cbxRegulatedEntry.Size = new Size(313, 23);
			this.cbxRegulatedEntry.TabIndex = 62;
			this.cbxRegulatedEntry.Text = "Block pass back";
			this.cbxRegulatedEntry.UseVisualStyleBackColor = true;
			this.cbxRegulatedEntry.CheckedChanged += new EventHandler(this.cbxRegulatedEntry_CheckedChanged);
			this.label2.AutoSize = true;
			this.label2.Font = new Font(StringTable.GetString27(), 26.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.label2.Location = new Point(12, 4);
			this.label2.Name = "label2";
			this.label2.Size = new Size(340, 42);
			this.label2.TabIndex = 62;
			this.label2.Text = "Entrance Reader Options";
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.Controls.Add(this.panel3);
			base.Name = "UC_EntranceWizardOptions";
			base.Size = new Size(574, 388);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			((ISupportInitialize)this.nudNet2EntryHoldoff).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((ISupportInitialize)this.nudAntiPassBackMism).EndInit();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			((ISupportInitialize)this.nudRelay1EnergizeTime).EndInit();
			((ISupportInitialize)this.nudRelay2EnergizeTime).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			((ISupportInitialize)this.nudDoubleSwipe).EndInit();
			((ISupportInitialize)this.nudEntryDelay).EndInit();
			this.ResumeLayout(false);
		}
	}
}
