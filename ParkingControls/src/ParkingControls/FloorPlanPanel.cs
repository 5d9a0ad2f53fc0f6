/*
 * Lets the user turn floor plans on or off and choose a base folder with a folder browser.
 * Checking the box enables the folder group box. Both a check change and a confirmed folder pick
 * raise settingChanged, which outside code joins through AddChangeHandler. The folder is held only
 * as the label's text.
 */
using App.Resources;
using Parking_R2_Mgr.Resources;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ParkingControls
{
  public class FloorPlanPanel : UserControl
  {
    private IContainer components = (IContainer) null;
    private Label headerLabel;
    private GroupBox baseFolderGroupBox;
    private Button changeButton;
    private Label baseFolderLabel;
    private CheckBox enableCheckBox;
    private FolderBrowserDialog folderBrowserDialog;

    private event EventHandler settingChanged;

    public void AddChangeHandler(EventHandler handler)
    {
      this.settingChanged += handler;
    }

    public void RemoveChangeHandler(EventHandler handler)
    {
      this.settingChanged -= handler;
    }

    public bool IsFloorPlanEnabled()
    {
      return this.enableCheckBox.Checked;
    }

    public void SetFloorPlanEnabled(bool value)
    {
      // Assigning a different value fires CheckedChanged, which updates the group box and notifies
      // subscribers; assigning the current value raises nothing.
      this.enableCheckBox.Checked = value;
    }

    public string GetBaseFolder()
    {
      return this.baseFolderLabel.Text;
    }

    public void SetBaseFolder(string value)
    {
      this.baseFolderLabel.Text = value;
    }

    public FloorPlanPanel(ToolTip toolTip)
    {
      this.InitializeComponent();
      // Must run after InitializeComponent, which creates the controls whose designer texts this
      // call replaces with Lang strings.
      this.FloorPlanSettingUserControl_Load(toolTip);
    }

    private void FloorPlanSettingUserControl_Load(ToolTip _toolTipFloorPlanBaseFolder)
    {
      this.enableCheckBox.Text = Lang.enableFloorPlan;
      this.headerLabel.Text = Lang.hdrFloorPlan;
      this.baseFolderGroupBox.Text = Lang.gbxFloorPlanBaseFolder;
      this.changeButton.Text = Lang.btnChange;
    }

    private void enableCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      this.baseFolderGroupBox.Enabled = this.enableCheckBox.Checked;
      // Copying the delegate first keeps a handler that unsubscribes between check and call from
      // causing a null call.
      EventHandler eventHandler = this.settingChanged;
      if (eventHandler == null)
        return;
      eventHandler(this, EventArgs.Empty);
    }

    private void changeButton_Click(object sender, EventArgs e)
    {
      // The dialog opens at the current folder; cancelling leaves the label unchanged and raises
      // no event.
      this.folderBrowserDialog.SelectedPath = this.GetBaseFolder();
      if (this.folderBrowserDialog.ShowDialog() != DialogResult.OK)
        return;
      this.SetBaseFolder(this.folderBrowserDialog.SelectedPath);
      EventHandler eventHandler = this.settingChanged;
      if (eventHandler == null)
        return;
      eventHandler(this, EventArgs.Empty);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// The group box starts disabled to match the unchecked box.
    /// </summary>
    private void InitializeComponent()
    {
      this.headerLabel = new Label();
      this.baseFolderGroupBox = new GroupBox();
      this.changeButton = new Button();
      this.baseFolderLabel = new Label();
      this.enableCheckBox = new CheckBox();
      this.folderBrowserDialog = new FolderBrowserDialog();
      this.baseFolderGroupBox.SuspendLayout();
      this.SuspendLayout();
      this.headerLabel.AutoSize = true;
      this.headerLabel.Font = new Font(StringTable.GetString27(), 26.25f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.headerLabel.Location = new Point(12, 4);
      this.headerLabel.Name = StringTable.GetString94();
      this.headerLabel.Size = new Size(246, 42);
      this.headerLabel.TabIndex = 65;
      this.headerLabel.Text = StringTable.GetString396();
      this.baseFolderGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.baseFolderGroupBox.Controls.Add((Control) this.changeButton);
      this.baseFolderGroupBox.Controls.Add((Control) this.baseFolderLabel);
      this.baseFolderGroupBox.Enabled = false;
      this.baseFolderGroupBox.Location = new Point(7, 147);
      this.baseFolderGroupBox.Name = StringTable.GetString397();
      this.baseFolderGroupBox.Size = new Size(560, 97);
      this.baseFolderGroupBox.TabIndex = 72;
      this.baseFolderGroupBox.TabStop = false;
      this.baseFolderGroupBox.Text = StringTable.GetString398();
      this.changeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.changeButton.Font = new Font(StringTable.GetString27(), 12f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.changeButton.Location = new Point(485, 18);
      this.changeButton.Name = StringTable.GetString399();
      this.changeButton.Size = new Size(68, 34);
      this.changeButton.TabIndex = 1;
      this.changeButton.Text = StringTable.GetString400();
      this.changeButton.UseVisualStyleBackColor = true;
      this.changeButton.Click += new EventHandler(this.changeButton_Click);
      this.baseFolderLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.baseFolderLabel.Location = new Point(6, 20);
      this.baseFolderLabel.Name = StringTable.GetString401();
      this.baseFolderLabel.Size = new Size(473, 66);
      this.baseFolderLabel.TabIndex = 0;
      this.baseFolderLabel.Text = StringTable.GetString83();
      this.enableCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.enableCheckBox.AutoSize = true;
      this.enableCheckBox.CheckAlign = ContentAlignment.MiddleRight;
      this.enableCheckBox.Location = new Point(353, 60);
      this.enableCheckBox.Name = StringTable.GetString402();
      this.enableCheckBox.Size = new Size(203, 23);
      this.enableCheckBox.TabIndex = 73;
      this.enableCheckBox.Text = StringTable.GetString403();
      this.enableCheckBox.UseVisualStyleBackColor = true;
      this.enableCheckBox.CheckedChanged += new EventHandler(this.enableCheckBox_CheckedChanged);
      this.AutoScaleDimensions = new SizeF(8f, 19f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add((Control) this.baseFolderGroupBox);
      this.Controls.Add((Control) this.enableCheckBox);
      this.Controls.Add((Control) this.headerLabel);
      this.Font = new Font(StringTable.GetString27(), 12f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.Margin = new Padding(4);
      this.Name = StringTable.GetString404();
      this.Size = new Size(574, 388);
      this.baseFolderGroupBox.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
