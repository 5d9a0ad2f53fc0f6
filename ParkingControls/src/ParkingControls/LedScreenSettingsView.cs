/*
 * A user control for editing LED screen connection settings: an enable switch, a URL, a
 * self-signed certificate option, a user name, a password and an alive interval in seconds. Each
 * public property reads or writes its child control directly, so the control keeps no separate
 * copy of the values. The constructor builds the controls, sets localized texts and tooltips, then
 * runs the enable handler once so the settings group matches the checkbox. Changed is raised only
 * when the enable box toggles or the URL text changes; edits to the other fields raise nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Parking_R2_Mgr.Resources;
using App.Resources;

namespace ParkingControls
{
  public class LedScreenSettingsView : UserControl
  {
    private IContainer components;
    private Label titleLabel;
    private GroupBox settingsGroupBox;
    private CheckBox allowSelfSignedCertCheckBox;
    private Label secondsLabel;
    private NumericUpDown aliveIntervalNumeric;
    private TextBox urlTextBox;
    private Label aliveIntervalLabel;
    private Label urlLabel;
    private CheckBox enableLedCheckBox;
    private TextBox passwordTextBox;
    private Label passwordLabel;
    private TextBox userNameTextBox;
    private Label userNameLabel;

    public event EventHandler Changed;

    public string Title
    {
      set => this.titleLabel.Text = value;
    }

    public bool EnableLed
    {
      get => this.enableLedCheckBox.Checked;
      set => this.enableLedCheckBox.Checked = value;
    }

    public string Url
    {
      get => this.urlTextBox.Text;
      set => this.urlTextBox.Text = value;
    }

    public bool AllowSelfSignedCert
    {
      get => this.allowSelfSignedCertCheckBox.Checked;
      set => this.allowSelfSignedCertCheckBox.Checked = value;
    }

    public string UserName
    {
      get => this.userNameTextBox.Text;
      set => this.userNameTextBox.Text = value;
    }

    public string Password
    {
      get => this.passwordTextBox.Text;
      set => this.passwordTextBox.Text = value;
    }

    /// <summary>
    /// The numeric is limited to 60–3600 with a default of 300, so setting a value outside that
    /// range makes NumericUpDown throw ArgumentOutOfRangeException.
    /// </summary>
    public int AliveInterval
    {
      get => (int) this.aliveIntervalNumeric.Value;
      set => this.aliveIntervalNumeric.Value = (Decimal) value;
    }

    public LedScreenSettingsView(ToolTip toolTip)
    {
      this.InitializeComponent();
      this.ApplyLanguage(toolTip);
      // Calling the handler directly applies the initial enabled state to the group box; no caller
      // can have subscribed to Changed yet, so that raise reaches nobody.
      this.OnEnableLedChanged(this.enableLedCheckBox, EventArgs.Empty);
    }

    private void ApplyLanguage(ToolTip toolTip)
    {
      this.enableLedCheckBox.Text = Lang.enableLEDScreen;
      this.urlLabel.Text = Lang.url;
      this.allowSelfSignedCertCheckBox.Text = Lang.allowSelfSignedCert;
      this.userNameLabel.Text = Lang.userName;
      this.passwordLabel.Text = Lang.password;
      this.aliveIntervalLabel.Text = Lang.aliveInterval;
      toolTip.SetToolTip((Control) this.urlTextBox, Lang.ttURL);
      toolTip.SetToolTip((Control) this.allowSelfSignedCertCheckBox, Lang.ttAllowSelfSignedCert);
      toolTip.SetToolTip((Control) this.userNameTextBox, Lang.ttUserName);
      toolTip.SetToolTip((Control) this.passwordTextBox, Lang.ttPassword);
      toolTip.SetToolTip((Control) this.aliveIntervalNumeric, Lang.ttAliveInterval);
    }

    private void OnEnableLedChanged(object sender, EventArgs e)
    {
      // Disabling the group box disables every field inside it, leaving only the enable checkbox
      // editable.
      this.settingsGroupBox.Enabled = this.enableLedCheckBox.Checked;
      EventHandler eventHandler = this.Changed;
      eventHandler?.Invoke(this, EventArgs.Empty);
    }

    private void OnUrlChanged(object sender, EventArgs e)
    {
      EventHandler eventHandler = this.Changed;
      eventHandler?.Invoke(this, EventArgs.Empty);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Only urlTextBox.TextChanged and enableLedCheckBox.CheckedChanged are wired here;
    /// ApplyLanguage later replaces the StringTable texts of the labels and checkboxes, but not
    /// those of the title, the seconds label or the group caption.
    /// </summary>
    private void InitializeComponent()
    {
      this.titleLabel = new Label();
      this.settingsGroupBox = new GroupBox();
      this.passwordTextBox = new TextBox();
      this.passwordLabel = new Label();
      this.userNameTextBox = new TextBox();
      this.userNameLabel = new Label();
      this.allowSelfSignedCertCheckBox = new CheckBox();
      this.secondsLabel = new Label();
      this.aliveIntervalNumeric = new NumericUpDown();
      this.urlTextBox = new TextBox();
      this.aliveIntervalLabel = new Label();
      this.urlLabel = new Label();
      this.enableLedCheckBox = new CheckBox();
      this.settingsGroupBox.SuspendLayout();
      this.aliveIntervalNumeric.BeginInit();
      this.SuspendLayout();
      this.titleLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.titleLabel.Font = new Font(StringTable.GetString27(), 15.75f, FontStyle.Bold, GraphicsUnit.Point, (byte) 0);
      this.titleLabel.Location = new Point(5, 5);
      this.titleLabel.Name = StringTable.GetString272();
      this.titleLabel.Size = new Size(586, 29);
      this.titleLabel.TabIndex = 0;
      this.titleLabel.Text = StringTable.GetString273();
      this.settingsGroupBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.settingsGroupBox.Controls.Add((Control) this.passwordTextBox);
      this.settingsGroupBox.Controls.Add((Control) this.passwordLabel);
      this.settingsGroupBox.Controls.Add((Control) this.userNameTextBox);
      this.settingsGroupBox.Controls.Add((Control) this.userNameLabel);
      this.settingsGroupBox.Controls.Add((Control) this.allowSelfSignedCertCheckBox);
      this.settingsGroupBox.Controls.Add((Control) this.secondsLabel);
      this.settingsGroupBox.Controls.Add((Control) this.aliveIntervalNumeric);
      this.settingsGroupBox.Controls.Add((Control) this.urlTextBox);
      this.settingsGroupBox.Controls.Add((Control) this.aliveIntervalLabel);
      this.settingsGroupBox.Controls.Add((Control) this.urlLabel);
      this.settingsGroupBox.Location = new Point(3, 59);
      this.settingsGroupBox.Name = StringTable.GetString274();
      this.settingsGroupBox.Size = new Size(594, 188);
      this.settingsGroupBox.TabIndex = 1;
      this.settingsGroupBox.TabStop = false;
      this.settingsGroupBox.Text = StringTable.GetString275();
      this.passwordTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.passwordTextBox.Location = new Point(145, 115);
      this.passwordTextBox.Name = StringTable.GetString68();
      this.passwordTextBox.PasswordChar = '*';
      this.passwordTextBox.Size = new Size(443, 27);
      this.passwordTextBox.TabIndex = 5;
      this.passwordLabel.AutoSize = true;
      this.passwordLabel.Location = new Point(6, 118);
      this.passwordLabel.Name = StringTable.GetString276();
      this.passwordLabel.Size = new Size(75, 19);
      this.passwordLabel.TabIndex = 9;
      this.passwordLabel.Text = StringTable.GetString277();
      this.userNameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.userNameTextBox.Location = new Point(145, 79);
      this.userNameTextBox.Name = StringTable.GetString71();
      this.userNameTextBox.Size = new Size(443, 27);
      this.userNameTextBox.TabIndex = 4;
      this.userNameLabel.AutoSize = true;
      this.userNameLabel.Location = new Point(6, 82);
      this.userNameLabel.Name = StringTable.GetString72();
      this.userNameLabel.Size = new Size(83, 19);
      this.userNameLabel.TabIndex = 7;
      this.userNameLabel.Text = StringTable.GetString278();
      this.allowSelfSignedCertCheckBox.AutoSize = true;
      this.allowSelfSignedCertCheckBox.Location = new Point(145, 53);
      this.allowSelfSignedCertCheckBox.Name = StringTable.GetString279();
      this.allowSelfSignedCertCheckBox.Size = new Size(208, 23);
      this.allowSelfSignedCertCheckBox.TabIndex = 3;
      this.allowSelfSignedCertCheckBox.Text = StringTable.GetString280();
      this.allowSelfSignedCertCheckBox.UseVisualStyleBackColor = true;
      this.secondsLabel.AutoSize = true;
      this.secondsLabel.Location = new Point(244, 153);
      this.secondsLabel.Name = StringTable.GetString281();
      this.secondsLabel.Size = new Size(62, 19);
      this.secondsLabel.TabIndex = 4;
      this.secondsLabel.Text = StringTable.GetString282();
      this.aliveIntervalNumeric.Location = new Point(145, 151);
      this.aliveIntervalNumeric.Maximum = new Decimal(new int[4]
      {
        3600,
        0,
        0,
        0
      });
      this.aliveIntervalNumeric.Minimum = new Decimal(new int[4]
      {
        60,
        0,
        0,
        0
      });
      this.aliveIntervalNumeric.Name = StringTable.GetString283();
      this.aliveIntervalNumeric.Size = new Size(84, 27);
      this.aliveIntervalNumeric.TabIndex = 6;
      this.aliveIntervalNumeric.TextAlign = HorizontalAlignment.Right;
      this.aliveIntervalNumeric.Value = new Decimal(new int[4]
      {
        300,
        0,
        0,
        0
      });
      this.urlTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.urlTextBox.Location = new Point(145, 20);
      this.urlTextBox.Name = StringTable.GetString284();
      this.urlTextBox.Size = new Size(443, 27);
      this.urlTextBox.TabIndex = 2;
      this.urlTextBox.TextChanged += new EventHandler(this.OnUrlChanged);
      this.aliveIntervalLabel.AutoSize = true;
      this.aliveIntervalLabel.Location = new Point(6, 153);
      this.aliveIntervalLabel.Name = StringTable.GetString285();
      this.aliveIntervalLabel.Size = new Size(98, 19);
      this.aliveIntervalLabel.TabIndex = 1;
      this.aliveIntervalLabel.Text = StringTable.GetString286();
      this.urlLabel.AutoSize = true;
      this.urlLabel.Location = new Point(6, 23);
      this.urlLabel.Name = StringTable.GetString287();
      this.urlLabel.Size = new Size(39, 19);
      this.urlLabel.TabIndex = 0;
      this.urlLabel.Text = StringTable.GetString288();
      this.enableLedCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.enableLedCheckBox.AutoSize = true;
      this.enableLedCheckBox.Location = new Point(443, 37);
      this.enableLedCheckBox.Name = StringTable.GetString289();
      this.enableLedCheckBox.RightToLeft = RightToLeft.Yes;
      this.enableLedCheckBox.Size = new Size(148, 23);
      this.enableLedCheckBox.TabIndex = 1;
      this.enableLedCheckBox.Text = StringTable.GetString290();
      this.enableLedCheckBox.UseVisualStyleBackColor = true;
      this.enableLedCheckBox.CheckedChanged += new EventHandler(this.OnEnableLedChanged);
      this.AutoScaleDimensions = new SizeF(8f, 19f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add((Control) this.enableLedCheckBox);
      this.Controls.Add((Control) this.settingsGroupBox);
      this.Controls.Add((Control) this.titleLabel);
      this.Font = new Font(StringTable.GetString27(), 12f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.Margin = new Padding(4);
      this.Name = StringTable.GetString291();
      this.Size = new Size(600, 250);
      this.settingsGroupBox.ResumeLayout(false);
      this.settingsGroupBox.PerformLayout();
      this.aliveIntervalNumeric.EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
