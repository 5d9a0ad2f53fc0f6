/*
 * Builds a scrollable WinForms editor in which each parking area is a stacked group box. Each
 * group box lists reader directions with entrance and exit checkboxes, plus an hour/minute
 * auto-clear setting. Callers add groups through AddParkingGroup, starting at index 0, which
 * resets the layout, and continuing with 1, 2, and so on. Any row checkbox change runs
 * UpdateCheckBoxes: it clears every device's parking flags, rebuilds them from the checked boxes,
 * and greys out, in every other group, a location chosen in one group. Results are read back
 * through BuildDeviceRecordMap, GetAreaNameMap and AutoClearSettings. The auto-clear dictionary
 * stays null, and its getter returns null, until a caller assigns it.
 */
namespace ParkingControls {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Linq;
  using System.Windows.Forms;
  using log4net;
  using Parking_R2_Mgr.DAO;
  using Net2Base.DAO;
  using Lang = Parking_R2_Mgr.Resources.Lang;
  using LorvaTro.DAO;
  public class ParkingAreaSetupControl : UserControl {
    /// <summary>
    /// One table row for one direction of one device. IsToDirection picks whether the row reads and
    /// writes the To or the From flags of DeviceRecord. A device with both directions used produces
    /// two adjacent rows that share the same DeviceRecord.
    /// </summary>
    private class ParkingDirectionRow {
      public CheckBox EntranceCheckBox;
      public CheckBox ExitCheckBox;
      public Label ReaderLabel;
      public ParkingDeviceRecord DeviceRecord;
      public bool IsToDirection;
    }
    /// <summary>
    /// Controls and name of one parking area. RemoveButton stays null for index 0, because that
    /// group is never given a remove button.
    /// </summary>
    private class ParkingGroupEntry {
      public List<ParkingDirectionRow> Rows;
      public Button RemoveButton;
      public NumericUpDown HourUpDown;
      public NumericUpDown MinuteUpDown;
      public string AreaName;
      public CheckBox AutoClearCheckBox;
    }
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger("Parking_R2_Mgr");
    /// <summary>
    /// Keyed by parking index, which is also stored in the group box Tag. RemoveParkingGroup
    /// re-keys the remaining entries consecutively from 0.
    /// </summary>
    private Dictionary<int, ParkingGroupEntry> parkingGroups;
    /// <summary>
    /// Null until AutoClearSettings is assigned. GetInfo then clears and refills this same
    /// dictionary, so the caller's dictionary is rewritten in place.
    /// </summary>
    private Dictionary<int, ParkingAutoClearInfo> autoClearInfo;
    private const String GroupBoxName = "groupbox";
    /// <summary>
    /// Layout in pixels: a gap between groups, the height of one table row, and the space reserved
    /// for a group box caption.
    /// </summary>
    private static int groupMargin = 1;
    private static int rowHeight = 30;
    private static int groupHeaderHeight = 26;
    private const int AutoClearPanelHeight = 42;
    private const int AutoClearPanelTop = 28;
    private const int ControlSpacing = 3;
    /// <summary>
    /// True while AddParkingGroup builds controls, so that setting initial Checked values does not
    /// trigger the rule pass in UpdateCheckBoxes.
    /// </summary>
    private bool isFilling;
    /// <summary>
    /// Y position for the next group box; after every add or remove it equals
    /// groupsAreaPanel.Height.
    /// </summary>
    private int nextTop;
    private ToolTip toolTip;
    private IContainer components;
    private Panel contentPanel;
    private Label titleLabel;
    private GroupBox topAreaGroupBox;
    private Panel topAreaScrollPanel;
    private Panel groupsAreaPanel;
    private GroupBox addInfoAreaGroupBox;
    private Button removeParkingButton;
    private Button addButton;
    private Button editParkingButton;
    private Label addInfoLabel;
    private TableLayoutPanel doorsTable;
    private Label entranceLocationLabel;
    private Label isExitLabel;
    private CheckBox codeIsExitCheckBox;
    private CheckBox isExitAllCheckBox;
    private CheckBox skipOutsideWorldCheckBox;
    private CheckBox isEntranceAllCheckBox;
    private CheckBox skipOutsideWorldEntranceCheckBox;
    private Label label4;
    private Label label1;
    private Label label3;
    private Label label8;
    private Label isEntranceLabel;
    public event EventHandler AddParkingRequested;
    public event EventHandler OnChanged;
    public int GroupCount {
      get {
        return parkingGroups.Count;
      }
    }
    /// <summary>
    /// Each read rebuilds the entries from the current up-down and checkbox values, so unsaved
    /// edits are included.
    /// </summary>
    public Dictionary<int, ParkingAutoClearInfo> AutoClearSettings {
      get {
        return GetInfo();
      }
      set {
        SetInfo(value);
      }
    }
    /// <summary>
    /// The tooltip is used by CreateEditButton and CreateRemoveButton, so it must be non-null
    /// before any group is added.
    /// </summary>
    public ParkingAreaSetupControl(ToolTip toolTip) {
      InitializeComponent();
      this.toolTip = toolTip;
      this.LocalizeTexts();
      parkingGroups = new Dictionary<int, ParkingGroupEntry>();
    }
    /// <summary>
    /// CreateParkingGroup uses Dictionary.Add with groupIndex, so a repeated index without a
    /// preceding index-0 call throws; callers add 0 first, then ascending indexes.
    /// </summary>
    public void AddParkingGroup(List < ParkingDeviceRecord > filteredList,int groupIndex, string currentParkingName) {
      // Past index 0 the groups still to be re-added keep their saved entries.
      Dictionary<int, ParkingAutoClearInfo> saved = groupIndex == 0 || autoClearInfo == null ? null : new Dictionary<int, ParkingAutoClearInfo>(autoClearInfo);
      // Captures the current control values before the panel changes. For index 0 these come from
      // the old groups, which are discarded just below.
      GetInfo();
      if(saved != null) {
        foreach(KeyValuePair<int,ParkingAutoClearInfo> pair in saved) {
          if(!autoClearInfo.ContainsKey(pair.Key)) {
            autoClearInfo[pair.Key]=pair.Value;
          }
        }
      }
      // Drawing stays suspended while the group is built and placed, so the panel repaints once.
      global::B.ControlHelper.SuspendDrawing(this);
      isFilling = true;
      int groupWidth=groupsAreaPanel.Width;
      if(groupIndex == 0) {
        global::B.ControlHelper.ClearControls(groupsAreaPanel);
        groupsAreaPanel.Height=0;
        nextTop=groupMargin;
        parkingGroups.Clear();
      }
      GroupBox groupBox = CreateParkingGroup(filteredList,groupIndex,groupWidth, currentParkingName);
      groupBox.Location=new Point(groupMargin,nextTop);
      // Stacks groups downward. Starting from nextTop 1, a group 230 high lands at y 1, and
      // nextTop becomes 1 + 230 + 1 = 232, which also becomes the panel height so the outer
      // AutoScroll panel can scroll to it.
      nextTop=nextTop + groupBox.Height + groupMargin;
      groupsAreaPanel.Height=nextTop;
      groupsAreaPanel.Controls.Add(groupBox);
      global::B.ControlHelper.ResumeDrawing(this);
      isFilling=false;
      // Runs only after isFilling is cleared, so one full rule pass covers the new group together
      // with the existing ones; ApplyAutoClearInfo then restores saved times.
      UpdateCheckBoxes();
      this.ApplyAutoClearInfo();
    }
    private void LocalizeTexts() {
      titleLabel.Text = Lang.hdrParkingAreaSetup;
      addButton.Text = Lang.btnConfigureNewParking;
    }
    private void SetInfo(Dictionary < int,ParkingAutoClearInfo > info) {
      autoClearInfo=info;
      // With no groups yet, there is nothing to fill; AddParkingGroup applies the info once groups
      // exist.
      if(parkingGroups.Count > 0) {
        this.ApplyAutoClearInfo();
      }
    }
    private Dictionary<int, ParkingAutoClearInfo> GetInfo() {
      if(autoClearInfo == null) {
        return null;
      }
      autoClearInfo.Clear();
      foreach(KeyValuePair<int,ParkingGroupEntry> pair in parkingGroups) {
        ParkingAutoClearInfo parkingAutoClearInfo = new ParkingAutoClearInfo();
        // Converts the decimal up-down values to int; the up-down maximums keep hour within 0–23
        // and minute within 0–59.
        parkingAutoClearInfo.AutoClearTime=new Time((int)pair.Value.HourUpDown.Value,(int)pair.Value.MinuteUpDown.Value);
        parkingAutoClearInfo.Enabled=pair.Value.AutoClearCheckBox.Checked;
        parkingAutoClearInfo.ParkingIndex=pair.Key;
        autoClearInfo.Add(pair.Key,parkingAutoClearInfo);
      }
      return autoClearInfo;
    }
    /// <summary>
    /// A group with no saved entry gets auto-clear unchecked, overriding the checked default set in
    /// CreateParkingGroup. Changing the checkbox fires OnAutoClearCheckedChanged, which enables or
    /// disables that group's up-downs.
    /// </summary>
    private void ApplyAutoClearInfo() {
      if(autoClearInfo != null) {
        foreach(KeyValuePair<int,ParkingGroupEntry> pair in parkingGroups) {
          if(autoClearInfo.ContainsKey(pair.Key)) {
            ParkingAutoClearInfo parkingAutoClearInfo = autoClearInfo[pair.Key];
            pair.Value.HourUpDown.Value=parkingAutoClearInfo.AutoClearTime.Hour;
            pair.Value.MinuteUpDown.Value=parkingAutoClearInfo.AutoClearTime.Min;
            pair.Value.AutoClearCheckBox.Checked=parkingAutoClearInfo.Enabled;
          }
          else {
            pair.Value.AutoClearCheckBox.Checked=false;
          }
        }
      }
    }
    /// <summary>
    /// Produces, for each parking index, the devices that have at least one parking flag set. Every
    /// index is present even when its list is empty.
    /// </summary>
    public Dictionary < int,List < ParkingDeviceRecord >> BuildDeviceRecordMap() {
      Dictionary<int, List<ParkingDeviceRecord>> dictionary = new Dictionary<int, List<ParkingDeviceRecord>>();
      foreach(KeyValuePair<int,ParkingGroupEntry> pair in parkingGroups) {
        List<ParkingDeviceRecord> list = new List<ParkingDeviceRecord>();
        dictionary.Add(pair.Key,list);
        foreach(ParkingDirectionRow item in pair.Value.Rows) {
          ParkingDeviceRecord recordCopy = item.DeviceRecord;
          if(recordCopy.ToDirIsParkingEntrance || recordCopy.ToDirIsParkingExit || recordCopy.FromDirIsParkingEntrance || recordCopy.FromDirIsParkingExit) {
            // A device with both directions used sits in two rows, so matching on SerialNumber
            // keeps it in the list once.
            if(list.FindIndex((ParkingDeviceRecord record) => { return record.SerialNumber == recordCopy.SerialNumber; }) == -1) {
              list.Add(recordCopy);
            }
          }
        }
      }
      return dictionary;
    }
    /// <summary>
    /// Removes the group owning the clicked button. It then re-keys the remaining groups, shifts
    /// later group boxes up, and re-runs the checkbox rules.
    /// </summary>
    private void RemoveParkingGroup(Button button) {
      GroupBox groupBox = button.Parent as GroupBox;
      int num = -1;
      foreach(KeyValuePair<int,ParkingGroupEntry> pair in parkingGroups) {
        if(pair.Value.RemoveButton == button) {
          num=pair.Key;
          break;
        }
      }
      // num stays -1 when no group owns the button. Group 0 has no remove button, so a found group
      // always has a key above 0.
      if(num > 0 && groupBox != null) {
        int num2 = 0;
        int top = groupBox.Top;
        int num3 = groupBox.Height + groupMargin;
        groupsAreaPanel.Controls.Remove(groupBox);
        // New keys follow the old dictionary's enumeration order, skipping the removed key. With
        // keys 0, 1, 2 and key 1 removed, old 2 becomes 1.
        Dictionary<int, ParkingGroupEntry> dictionary = new Dictionary<int, ParkingGroupEntry>();
        foreach(KeyValuePair<int,ParkingGroupEntry> pair in parkingGroups) {
          if(pair.Key != num) {
            dictionary.Add(num2,pair.Value);
            num2++;
          }
        }
        parkingGroups=dictionary;
        num2=0;
        // Entry 0 is skipped because its Tag and color are already right. Later boxes get a new
        // Tag so GetParkingIndex and RenameGroupBox resolve the new key, and their alternating
        // background is recomputed.
        foreach(KeyValuePair<int,ParkingGroupEntry> pair2 in parkingGroups) {
          if(num2 == 0) {
            num2++;
            continue;
          }
          GroupBox groupBox2 = pair2.Value.RemoveButton.Parent as GroupBox;
          groupBox2.Tag=num2;
          groupBox2.BackColor=((num2 % 2 == 0) ? Color.White : Color.WhiteSmoke);
          num2++;
          // Only boxes below the removed one move up, by its height plus the margin.
          if(groupBox2.Top > top) {
            groupBox2.Top=groupBox2.Top - num3;
          }
        }
        groupsAreaPanel.Height-=num3;
        nextTop-=num3;
      }
      // Called even when nothing was removed. Locations that the removed group had greyed out in
      // other groups are freed by this pass.
      UpdateCheckBoxes();
    }
    internal Dictionary < int,string > GetAreaNameMap() {
      return parkingGroups.ToDictionary((KeyValuePair<int, ParkingGroupEntry> pair) => { return pair.Key; },(KeyValuePair<int, ParkingGroupEntry> pair) => { return pair.Value.AreaName; });
    }
    private void OnRemoveButtonClick(object sender, EventArgs e) {
      RemoveParkingGroup(sender as Button);
    }
    /// <summary>
    /// GetParkingIndex returns -1 when the sender's parent has no integer Tag; the method then
    /// ignores the click.
    /// </summary>
    private void OnEditButtonClick(object sender, EventArgs e) {
      int num = GetParkingIndex(sender);
      if(num < 0) {
        return;
      }
      ParkingNameDialog dialog = new ParkingNameDialog(parkingGroups[num].AreaName);
      DialogResult dialogResult = dialog.ShowDialog();
      if(dialogResult == DialogResult.OK) {
        string text = dialog.EnteredName;
        parkingGroups[num].AreaName=text;
        RenameGroupBox(num,text);
      }
    }
    private void RenameGroupBox(int parkingIndex, string newParkingName) {
      // Matches by string form because Tag holds a boxed int; FindGroupBoxes searches the whole
      // control tree by the name "groupbox".
      GroupBox groupBox = FindGroupBoxes().Where((GroupBox box) => { return box.Tag != null && box.Tag.ToString().Equals(parkingIndex.ToString()); }).FirstOrDefault();
      if(groupBox != null) {
        groupBox.Text=newParkingName;
      }
    }
    private int GetParkingIndex(object sender) {
      int result = -1;
      if(sender is Button && ((Button)sender).Parent is GroupBox) {
        object tag = ((Button)sender).Parent.Tag;
        int result2;
        if(tag != null && Int32.TryParse(tag.ToString(),out result2)) {
          result=result2;
        }
      }
      return result;
    }
    private GroupBox[] FindGroupBoxes() {
      return Controls.Find("groupbox",true).Where((Control c) => { return c is GroupBox; }).Select((Control c) => { return (GroupBox)c; })
        .ToArray();
    }
    /// <summary>
    /// Registers the entry in parkingGroups before building its controls. Rows follow devicesList
    /// order, with each device contributing its To row before its From row; ApplySelections relies
    /// on that adjacency.
    /// </summary>
    private GroupBox CreateParkingGroup(List < ParkingDeviceRecord > devicesList,int parkingIndex,int width, string parkingName) {
      int num = 0;
      ParkingGroupEntry entry = new ParkingGroupEntry();
      List<ParkingDirectionRow> list = new List<ParkingDirectionRow>();
      entry.Rows=list;
      entry.AreaName=parkingName;
      parkingGroups.Add(parkingIndex,entry);
      GroupBox groupBox = new GroupBox();
      groupBox.SuspendLayout();
      groupBox.Tag=parkingIndex;
      groupBox.Name="groupbox";
      groupBox.Anchor=((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
      groupBox.BackColor=((parkingIndex % 2 == 0) ? Color.White : Color.WhiteSmoke);
      groupBox.Location=new Point(groupMargin,groupMargin);
      groupBox.Width=width - 2 * groupMargin;
      groupBox.Text=parkingName;
      groupBox.Font=new Font("Microsoft Sans Serif",15.75f,FontStyle.Bold,GraphicsUnit.Point,0);
      // The edit and remove buttons sit 60 and 30 pixels from the right edge. These fields end up
      // pointing at the most recently created group's buttons.
      editParkingButton=CreateEditButton(parkingIndex,new Point(groupBox.Width - 60,1));
      groupBox.Controls.Add(editParkingButton);
      if(parkingIndex > 0) {
        removeParkingButton=CreateRemoveButton(new Point(groupBox.Width - 30,1));
        groupBox.Controls.Add(removeParkingButton);
        entry.RemoveButton=removeParkingButton;
      }
      Label label = CreateHeaderLabel(Lang.lblEntranceLocation,true);
      Label label2 = CreateHeaderLabel(Lang.lblIsEntrance,false);
      Label label3 = CreateHeaderLabel(Lang.lblIsExit,false);
      Panel panel = new Panel();
      panel.SuspendLayout();
      panel.Anchor=((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
      panel.Location=new Point(groupMargin,AutoClearPanelTop);
      panel.Width=width - 4 * groupMargin;
      panel.Height= AutoClearPanelHeight;
      panel.Font=new Font("Microsoft Sans Serif",12f,FontStyle.Regular,GraphicsUnit.Point,0);
      panel.Paint += OnPanelPaint;
      int num2 = panel.Width;
      NumericUpDown numericUpDown = new NumericUpDown();
      numericUpDown.Anchor=(AnchorStyles.Top | AnchorStyles.Right);
      numericUpDown.Size = new Size(45, 27);
      // Auto-clear controls are laid right to left with a 3-pixel gap. For a panel 568 wide:
      // minute box at x 517, "min" label at 476, hour box at 428, hour label at 381.
      int num3 = num2 - 3 - numericUpDown.Width - 3;
      numericUpDown.Location = new Point(num3, 7);
      // The decimal(int[]) form takes low, middle and high 32-bit parts plus a flags word, so this
      // is 59; the hour box below gets 23.
      numericUpDown.Maximum = new decimal(new int[] {
      59,
      0,
      0,
      0});
      Label label4 = new Label();
      label4.Anchor=(AnchorStyles.Top | AnchorStyles.Right);
      label4.Text=Lang.lblMin;
      label4.Width=38;
      num3=num3 - label4.Width - 3;
      label4.Location=new Point(num3,11);
      NumericUpDown numericUpDown2 = new NumericUpDown();
      numericUpDown2.Anchor=(AnchorStyles.Top | AnchorStyles.Right);
      numericUpDown2.Size=new Size(45,27);
      num3=num3 - numericUpDown2.Width -3;
      numericUpDown2.Location=new Point(num3,7);
      numericUpDown2.Maximum=new decimal(new int[4]
      {
        23,
        0,
        0,
        0
      });
      numericUpDown2.Size = new Size(45, 27);
      Label label5 = new Label();
      label5.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
      label5.Text = Lang.lblHour;
      label5.Width = 44;
      num3 -= label5.Width + 3;
      label5.Location = new Point(num3, 11);
      Label label6 = new Label();
      label6.AutoSize = false;
      label6.Text=Lang.cbxEnableAutoClear;
      label6.TextAlign=ContentAlignment.MiddleLeft;
      label6.Location=new Point(3,1);
      label6.Size=new Size(235,40);
      CheckBox checkBox = new CheckBox();
      checkBox.CheckAlign=ContentAlignment.MiddleRight;
      // Defaults to enabled; ApplyAutoClearInfo turns it off for groups with no saved entry.
      checkBox.Checked=true;
      checkBox.Location=new Point(250,12);
      checkBox.Size=new Size(23,23);
      checkBox.Text="";
      checkBox.UseVisualStyleBackColor=true;
      checkBox.CheckedChanged += OnAutoClearCheckedChanged;
      panel.Controls.Add(numericUpDown2);
      panel.Controls.Add(label5);
      panel.Controls.Add(numericUpDown);
      panel.Controls.Add(label4);
      panel.Controls.Add(label6);
      panel.Controls.Add(checkBox);
      entry.AutoClearCheckBox=checkBox;
      entry.HourUpDown=numericUpDown2;
      entry.MinuteUpDown=numericUpDown;
      TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
      tableLayoutPanel.SuspendLayout();
      // The table starts at y 71, just below the auto-clear panel that spans y 28 to 70.
      tableLayoutPanel.Location=new Point(groupMargin, 70 + groupMargin);
      tableLayoutPanel.Anchor=((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
      tableLayoutPanel.Width=width - 4 * groupMargin;
      tableLayoutPanel.ColumnCount=3;
      ColumnStyle item = new ColumnStyle(SizeType.Percent,100f);
      tableLayoutPanel.ColumnStyles.Add(item);
      item=new ColumnStyle(SizeType.Absolute,80f);
      tableLayoutPanel.ColumnStyles.Add(item);
      item=new ColumnStyle(SizeType.Absolute,70f);
      tableLayoutPanel.ColumnStyles.Add(item);
      tableLayoutPanel.Font=new Font("Microsoft Sans Serif",12f,FontStyle.Regular,GraphicsUnit.Point,0);
      // One header row plus one row per used direction; RowStyles are added as rows are filled.
      tableLayoutPanel.RowCount=CountRows(devicesList) + 1;
      RowStyle item2=new RowStyle(SizeType.Absolute,(float)rowHeight);
      tableLayoutPanel.RowStyles.Add(item2);
      tableLayoutPanel.Controls.Add(label,0,num);
      tableLayoutPanel.Controls.Add(label2,1,num);
      tableLayoutPanel.Controls.Add(label3,2,num);
      num++;
      foreach(ParkingDeviceRecord item3 in devicesList) {
        ParkingDirectionRow row2 = null;
        if(item3.ToDirectionIsUsed) {
          row2=new ParkingDirectionRow();
          list.Add(row2);
          item2=new RowStyle(SizeType.Absolute,(float)rowHeight);
          tableLayoutPanel.RowStyles.Add(item2);
          Label toLocationLabel = CreateReaderLabel(item3.ToReaderName);
          CheckBox checkBox2 = CreateRowCheckBox();
          CheckBox checkBox3 = CreateRowCheckBox();
          row2.EntranceCheckBox=checkBox2;
          row2.ExitCheckBox=checkBox3;
          row2.ReaderLabel=toLocationLabel;
          row2.DeviceRecord=item3;
          row2.IsToDirection=true;
          // The handler is already attached, so this raises OnRowCheckBoxChanged. isFilling keeps
          // that call from resetting the records while the group is still being built.
          checkBox2.Checked=item3.ToDirIsParkingEntrance;
          checkBox3.Checked=item3.ToDirIsParkingExit;
          tableLayoutPanel.Controls.Add(toLocationLabel,0,num);
          tableLayoutPanel.Controls.Add(checkBox2,1,num);
          tableLayoutPanel.Controls.Add(checkBox3,2,num);
          num++;
        }
        if(item3.FromDirectionIsUsed) {
          ParkingDirectionRow row3 = new ParkingDirectionRow();
          list.Add(row3);
          item2=new RowStyle(SizeType.Absolute,30f);
          tableLayoutPanel.RowStyles.Add(item2);
          Label fromLocationLabel = CreateReaderLabel(item3.FromReaderName);
          CheckBox checkBox4 = CreateRowCheckBox();
          CheckBox checkBox5 = CreateRowCheckBox();
          row3.EntranceCheckBox=checkBox4;
          row3.ExitCheckBox=checkBox5;
          row3.ReaderLabel=fromLocationLabel;
          row3.DeviceRecord=item3;
          row3.IsToDirection=false;
          checkBox4.Checked=item3.FromDirIsParkingEntrance;
          checkBox5.Checked=item3.FromDirIsParkingExit;
          tableLayoutPanel.Controls.Add(fromLocationLabel,0,num);
          tableLayoutPanel.Controls.Add(checkBox4,1,num);
          tableLayoutPanel.Controls.Add(checkBox5,2,num);
          num++;
        }
      }
      tableLayoutPanel.Height=num * rowHeight;
      groupBox.Controls.Add(panel);
      groupBox.Controls.Add(tableLayoutPanel);
      // Example: two devices with both directions used give 5 rows, so the table is 150 high and
      // the box is 26 + 150 + 2 + 42 + 10 = 230.
      groupBox.Height = groupHeaderHeight + tableLayoutPanel.Height + 2 * groupMargin + 42 + 10;
      return groupBox;
    }
    private Label CreateHeaderLabel(String text, bool alignLeft) {
      return new Label {
        AutoSize = false,
        Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
        Font = new Font("Microsoft Sans Serif", 12f, FontStyle.Bold, GraphicsUnit.Point, 0),
        Text = text,
        TextAlign = alignLeft ? ContentAlignment.MiddleLeft : ContentAlignment.MiddleCenter
      };
    }
    private Button CreateRemoveButton(Point location) {
      Button button = CreateButton(location);
      button.BackgroundImage=ImageResources.Bitmap09;
      button.Click += OnRemoveButtonClick;
      toolTip.SetToolTip((Control)button,Lang.removeParking);
      return button;
    }
    /// <summary>
    /// The Tag set here is not what GetParkingIndex reads; that method uses the parent group box
    /// Tag, which RemoveParkingGroup keeps up to date.
    /// </summary>
    private Button CreateEditButton(int parkingIndex, Point location) {
      Button button = CreateButton(location);
      button.Tag=parkingIndex;
      button.BackgroundImage=ImageResources.Bitmap02;
      button.Click += OnEditButtonClick;
      toolTip.SetToolTip((Control)button,Lang.editParkingName);
      return button;
    }
    private Button CreateButton(Point location) {
      return new Button {
        Cursor = Cursors.Hand,
        Location = location,
        Size = new Size(25, 25),
        BackgroundImageLayout = ImageLayout.Stretch,
        UseVisualStyleBackColor = true,
        Anchor = (AnchorStyles.Top | AnchorStyles.Right)
      };
    }
    /// <summary>
    /// Draws a light gray border around the auto-clear panel on each paint.
    /// </summary>
    private void OnPanelPaint(object sender, PaintEventArgs e) {
      Panel panel = sender as Panel;
      ControlPaint.DrawBorder(e.Graphics,panel.ClientRectangle,Color.LightGray,ButtonBorderStyle.Solid);
    }
    /// <summary>
    /// Finds the group owning the checkbox and ties its hour and minute boxes' Enabled state to the
    /// checkbox.
    /// </summary>
    private void OnAutoClearCheckedChanged(object sender, EventArgs e) {
      foreach(KeyValuePair<int,ParkingGroupEntry> pair in parkingGroups) {
        if(sender == pair.Value.AutoClearCheckBox) {
          pair.Value.HourUpDown.Enabled = (sender as CheckBox).Checked;
          pair.Value.MinuteUpDown.Enabled = (sender as CheckBox).Checked;
          break;
        }
      }
    }
    /// <summary>
    /// The rules are a full recompute, not an incremental change: every flag is cleared by
    /// ResetRows, then rebuilt by ApplySelections from whichever boxes are still checked.
    /// </summary>
    private void UpdateCheckBoxes() {
      if(!isFilling) {
        ResetRows();
        ApplySelections();
      }
      // Raised on every call, including while filling and after a removal.
      OnChanged?.Invoke(this, EventArgs.Empty);
    }
    /// <summary>
    /// Restores black labels and enabled boxes and clears all four flags on every record. For rows
    /// whose area controller type is ParkingController, it disables entrance if the side is
    /// OutsideWorld, and otherwise disables exit.
    /// </summary>
    private void ResetRows() {
      foreach(KeyValuePair<int,ParkingGroupEntry> pair in parkingGroups) {
        foreach(ParkingDirectionRow item in pair.Value.Rows) {
          item.ReaderLabel.ForeColor=Color.Black;
          item.DeviceRecord.ToDirIsParkingEntrance=false;
          item.DeviceRecord.FromDirIsParkingEntrance=false;
          item.DeviceRecord.ToDirIsParkingExit=false;
          item.DeviceRecord.FromDirIsParkingExit=false;
          item.ExitCheckBox.Enabled=true;
          item.EntranceCheckBox.Enabled=true;
          if(item.IsToDirection) {
            if(item.DeviceRecord.ToAreaControllerType == DeviceRecord.ControllerType.ParkingController) {
              if(item.DeviceRecord.ToOutsideWorld) {
                item.EntranceCheckBox.Enabled=false;
                item.EntranceCheckBox.Checked=false;
                item.DeviceRecord.ToDirIsParkingEntrance=false;
              }
              else {
                item.ExitCheckBox.Enabled=false;
                item.ExitCheckBox.Checked=false;
                item.DeviceRecord.ToDirIsParkingExit=false;
              }
            }
          }
          else if(item.DeviceRecord.FromAreaControllerType == DeviceRecord.ControllerType.ParkingController) {
            if(item.DeviceRecord.FromOutsideWorld) {
              item.EntranceCheckBox.Enabled=false;
              item.EntranceCheckBox.Checked=false;
              item.DeviceRecord.FromDirIsParkingEntrance=false;
            }
            else {
              item.ExitCheckBox.Enabled=false;
              item.ExitCheckBox.Checked=false;
              item.DeviceRecord.ToDirIsParkingExit=false;
            }
          }
        }
      }
    }
    /// <summary>
    /// A checked entrance blocks that row's exit box, and the reverse also holds. The same box on
    /// the other direction of the same device is also blocked. The location is then greyed out in
    /// every other group. Clearing a checked box here raises CheckedChanged, which re-enters
    /// UpdateCheckBoxes from inside this loop.
    /// </summary>
    private void ApplySelections() {
      foreach(KeyValuePair<int,ParkingGroupEntry> pair in parkingGroups) {
        int key = pair.Key;
        int num = 0;
        int count = pair.Value.Rows.Count;
        foreach(ParkingDirectionRow item in pair.Value.Rows) {
          if(item.EntranceCheckBox.Checked) {
            item.ReaderLabel.ForeColor=Color.Blue;
            item.ExitCheckBox.Checked=false;
            item.ExitCheckBox.Enabled=false;
            if(item.IsToDirection) {
              item.DeviceRecord.ToDirIsParkingEntrance=true;
            }
            else {
              item.DeviceRecord.FromDirIsParkingEntrance=true;
            }
            // Adjacent rows share a DeviceRecord only when they are the To and From rows of one
            // device, so only one device entrance per group is allowed across both directions.
            if(num < count - 1) {
              ParkingDirectionRow row = pair.Value.Rows[num + 1];
              if(item.DeviceRecord == row.DeviceRecord) {
                row.EntranceCheckBox.Checked=false;
                row.EntranceCheckBox.Enabled=false;
                DisableLocationInOtherGroups(key,num + 1);
              }
            }
            if(num > 0) {
              ParkingDirectionRow row2 = pair.Value.Rows[num - 1];
              if(item.DeviceRecord == row2.DeviceRecord) {
                row2.EntranceCheckBox.Checked=false;
                row2.EntranceCheckBox.Enabled=false;
                DisableLocationInOtherGroups(key,num - 1);
              }
            }
            // Claims this row position for the current group in every other group.
            DisableLocationInOtherGroups(key,num);
          }
          else if(item.ExitCheckBox.Checked) {
            item.ReaderLabel.ForeColor=Color.Blue;
            item.EntranceCheckBox.Checked=false;
            item.EntranceCheckBox.Enabled=false;
            if(item.IsToDirection) {
              item.DeviceRecord.ToDirIsParkingExit=true;
            }
            else {
              item.DeviceRecord.FromDirIsParkingExit=true;
            }
            if(num < count - 1) {
              ParkingDirectionRow row3 = pair.Value.Rows[num + 1];
              if(item.DeviceRecord == row3.DeviceRecord) {
                row3.ExitCheckBox.Checked=false;
                row3.ExitCheckBox.Enabled=false;
                DisableLocationInOtherGroups(key,num + 1);
              }
            }
            if(num > 0) {
              ParkingDirectionRow row4 = pair.Value.Rows[num - 1];
              if(item.DeviceRecord == row4.DeviceRecord) {
                row4.ExitCheckBox.Checked=false;
                row4.ExitCheckBox.Enabled=false;
                DisableLocationInOtherGroups(key,num - 1);
              }
            }
            DisableLocationInOtherGroups(key,num);
          }
          num++;
        }
      }
    }
    /// <summary>
    /// Indexes every other group's Rows by position. This expects all groups to be built from the
    /// same device list, so that position i is the same reader direction in each group; a shorter
    /// group would throw.
    /// </summary>
    private void DisableLocationInOtherGroups(int validParkingIndex, int locationIndex) {
      foreach(KeyValuePair<int,ParkingGroupEntry> pair in parkingGroups) {
        if(pair.Key != validParkingIndex) {
          ParkingDirectionRow row = pair.Value.Rows[locationIndex];
          row.EntranceCheckBox.Checked=false;
          row.EntranceCheckBox.Enabled=false;
          row.ExitCheckBox.Checked=false;
          row.ExitCheckBox.Enabled=false;
          // Dark gray marks a location taken by another group; ApplySelections marks chosen rows
          // blue, and ResetRows resets rows to black.
          row.ReaderLabel.ForeColor=Color.DarkGray;
          row.DeviceRecord.ToDirIsParkingEntrance=false;
          row.DeviceRecord.ToDirIsParkingExit=false;
          row.DeviceRecord.FromDirIsParkingEntrance=false;
          row.DeviceRecord.FromDirIsParkingExit=false;
        }
      }
    }
    /// <summary>
    /// Counts used directions. Three devices, one with both directions and two with one each, give
    /// 4 rows.
    /// </summary>
    private int CountRows(List < ParkingDeviceRecord > devicesList) {
      int num = 0;
      foreach(ParkingDeviceRecord item in devicesList) {
        if(item.ToDirectionIsUsed) {
          num++;
        }
        if(item.FromDirectionIsUsed) {
          num++;
        }
      }
      return num;
    }
    private CheckBox CreateRowCheckBox() {
      CheckBox checkBox = new CheckBox();
      checkBox.Anchor=((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left | AnchorStyles.Right);
      checkBox.CheckAlign=ContentAlignment.MiddleCenter;
      checkBox.Text = "";
      checkBox.UseVisualStyleBackColor=true;
      // Every row checkbox funnels into UpdateCheckBoxes through this handler.
      checkBox.CheckedChanged += OnRowCheckBoxChanged;
      checkBox.Width=13;
      checkBox.Height=14;
      return checkBox;
    }
    private Label CreateReaderLabel(string text) {
      Label label = new Label();
      label.AutoSize=false;
      label.Anchor=((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left | AnchorStyles.Right);
      label.Text=text;
      label.TextAlign=ContentAlignment.MiddleLeft;
      // Lets a click on the reader name toggle the row, see OnReaderLabelClick.
      label.Click+= OnReaderLabelClick;
      return label;
    }
    private void OnAddButtonClick(object sender, EventArgs e) {
      AddParkingRequested?.Invoke(this, EventArgs.Empty);
    }
    private void OnRowCheckBoxChanged(object sender, EventArgs e) {
      UpdateCheckBoxes();
    }
    /// <summary>
    /// Toggles entrance if that box is enabled, otherwise exit; when both are disabled, the click
    /// does nothing. The Checked change then runs the rule pass.
    /// </summary>
    private void OnReaderLabelClick(object sender, EventArgs e) {
      foreach(KeyValuePair<int,ParkingGroupEntry> pair in parkingGroups) {
        foreach(ParkingDirectionRow item in pair.Value.Rows) {
          if(item.ReaderLabel == sender) {
            if(item.EntranceCheckBox.Enabled) {
              item.EntranceCheckBox.Checked=!item.EntranceCheckBox.Checked;
            }
            else if(item.ExitCheckBox.Enabled) {
              item.ExitCheckBox.Checked=!item.ExitCheckBox.Checked;
            }
            return;
          }
        }
      }
    }
    /// <summary>
    /// Disposes the components container when one was created.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if(disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    /// <summary>
    /// Fixed layout for the title, the scrolling groups area and the add button. The add button
    /// raises AddParkingRequested; groups added at index 0 reset groupsAreaPanel's height and the
    /// group map before the first dynamic group is placed.
    /// </summary>
    private void InitializeComponent() {
      contentPanel = new System.Windows.Forms.Panel();
      addButton = new System.Windows.Forms.Button();
      topAreaGroupBox = new System.Windows.Forms.GroupBox();
      topAreaScrollPanel = new System.Windows.Forms.Panel();
      groupsAreaPanel = new System.Windows.Forms.Panel();
      addInfoAreaGroupBox = new System.Windows.Forms.GroupBox();
      addInfoLabel = new System.Windows.Forms.Label();
      editParkingButton = new System.Windows.Forms.Button();
      removeParkingButton = new System.Windows.Forms.Button();
      doorsTable = new System.Windows.Forms.TableLayoutPanel();
      isEntranceLabel = new System.Windows.Forms.Label();
      entranceLocationLabel = new System.Windows.Forms.Label();
      isExitLabel = new System.Windows.Forms.Label();
      skipOutsideWorldCheckBox = new System.Windows.Forms.CheckBox();
      isEntranceAllCheckBox = new System.Windows.Forms.CheckBox();
      skipOutsideWorldEntranceCheckBox = new System.Windows.Forms.CheckBox();
      label4 = new System.Windows.Forms.Label();
      label1 = new System.Windows.Forms.Label();
      label3 = new System.Windows.Forms.Label();
      label8 = new System.Windows.Forms.Label();
      codeIsExitCheckBox = new System.Windows.Forms.CheckBox();
      isExitAllCheckBox = new System.Windows.Forms.CheckBox();
      titleLabel = new System.Windows.Forms.Label();
      contentPanel.SuspendLayout();
      topAreaGroupBox.SuspendLayout();
      topAreaScrollPanel.SuspendLayout();
      groupsAreaPanel.SuspendLayout();
      addInfoAreaGroupBox.SuspendLayout();
      doorsTable.SuspendLayout();
      SuspendLayout();
      contentPanel.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      contentPanel.Controls.Add(addButton);
      contentPanel.Controls.Add(topAreaGroupBox);
      contentPanel.Controls.Add(titleLabel);
      contentPanel.Location=new System.Drawing.Point(0,0);
      contentPanel.Name="content";
      contentPanel.Size=new System.Drawing.Size(574,388);
      contentPanel.TabIndex=1;
      addButton.Anchor=System.Windows.Forms.AnchorStyles.Bottom;
      addButton.Font=new System.Drawing.Font("Microsoft Sans Serif",12f,System.Drawing.FontStyle.Regular,System.Drawing.GraphicsUnit.Point,0);
      addButton.Location=new System.Drawing.Point(155,350);
      addButton.Name="addBtn";
      addButton.Size=new System.Drawing.Size(272,32);
      addButton.TabIndex=68;
      addButton.Text="addBtn";
      addButton.UseVisualStyleBackColor=true;
      addButton.Click+= OnAddButtonClick;
      topAreaGroupBox.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      topAreaGroupBox.BackColor=System.Drawing.SystemColors.Control;
      topAreaGroupBox.Controls.Add(topAreaScrollPanel);
      topAreaGroupBox.Font=new System.Drawing.Font("Microsoft Sans Serif",12f,System.Drawing.FontStyle.Regular,System.Drawing.GraphicsUnit.Point,0);
      topAreaGroupBox.Location=new System.Drawing.Point(0,48);
      topAreaGroupBox.Name="topArea";
      topAreaGroupBox.Size=new System.Drawing.Size(574,297);
      topAreaGroupBox.TabIndex=67;
      topAreaGroupBox.TabStop=false;
      topAreaScrollPanel.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
      topAreaScrollPanel.AutoScroll=true;
      topAreaScrollPanel.BackColor=System.Drawing.SystemColors.Control;
      topAreaScrollPanel.Controls.Add(groupsAreaPanel);
      topAreaScrollPanel.Font=new System.Drawing.Font("Microsoft Sans Serif",12f,System.Drawing.FontStyle.Regular,System.Drawing.GraphicsUnit.Point,0);
      topAreaScrollPanel.Location=new System.Drawing.Point(1,11);
      topAreaScrollPanel.Name="topAreaScroll";
      topAreaScrollPanel.Size=new System.Drawing.Size(572,284);
      topAreaScrollPanel.TabIndex=66;
      groupsAreaPanel.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      groupsAreaPanel.BackColor=System.Drawing.SystemColors.Control;
      groupsAreaPanel.Controls.Add(addInfoAreaGroupBox);
      groupsAreaPanel.Font=new System.Drawing.Font("Microsoft Sans Serif",12f,System.Drawing.FontStyle.Regular,System.Drawing.GraphicsUnit.Point,0);
      groupsAreaPanel.Location=new System.Drawing.Point(0,0);
      groupsAreaPanel.Name="groupsArea";
      groupsAreaPanel.Size=new System.Drawing.Size(572,199);
      groupsAreaPanel.TabIndex=0;
      addInfoAreaGroupBox.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      addInfoAreaGroupBox.BackColor=System.Drawing.SystemColors.Control;
      addInfoAreaGroupBox.Controls.Add(addInfoLabel);
      addInfoAreaGroupBox.Controls.Add(editParkingButton);
      addInfoAreaGroupBox.Controls.Add(removeParkingButton);
      addInfoAreaGroupBox.Controls.Add(doorsTable);
      addInfoAreaGroupBox.Location=new System.Drawing.Point(1,1);
      addInfoAreaGroupBox.Name="addInfoArea";
      addInfoAreaGroupBox.Size=new System.Drawing.Size(570,151);
      addInfoAreaGroupBox.TabIndex=0;
      addInfoAreaGroupBox.TabStop=false;
      addInfoAreaGroupBox.Text="DEFAULT LOCATION";
      addInfoLabel.Location=new System.Drawing.Point(5,20);
      addInfoLabel.Name="addInfoLabel";
      addInfoLabel.Size=new System.Drawing.Size(215,40);
      addInfoLabel.TabIndex=2;
      addInfoLabel.Text="infoLabel";
      editParkingButton.BackgroundImage=ImageResources.Bitmap02;
      editParkingButton.BackgroundImageLayout=System.Windows.Forms.ImageLayout.Stretch;
      editParkingButton.Cursor=System.Windows.Forms.Cursors.Hand;
      editParkingButton.Location=new System.Drawing.Point(489,1);
      editParkingButton.Name="deleteParking";
      editParkingButton.Size=new System.Drawing.Size(23,23);
      editParkingButton.TabIndex=2;
      editParkingButton.UseVisualStyleBackColor=true;
      removeParkingButton.BackgroundImage=ImageResources.Bitmap09;
      removeParkingButton.BackgroundImageLayout=System.Windows.Forms.ImageLayout.Stretch;
      removeParkingButton.Cursor=System.Windows.Forms.Cursors.Hand;
      removeParkingButton.Location=new System.Drawing.Point(518,1);
      removeParkingButton.Name="editParking";
      removeParkingButton.Size=new System.Drawing.Size(23,23);
      removeParkingButton.TabIndex=1;
      removeParkingButton.UseVisualStyleBackColor=true;
      doorsTable.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      doorsTable.BackColor=System.Drawing.SystemColors.Control;
      doorsTable.ColumnCount=4;
      doorsTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent,100f));
      doorsTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute,80f));
      doorsTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute,70f));
      doorsTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute,40f));
      doorsTable.Controls.Add(isEntranceLabel,1,0);
      doorsTable.Controls.Add(entranceLocationLabel,0,0);
      doorsTable.Controls.Add(isExitLabel,2,0);
      doorsTable.Controls.Add(skipOutsideWorldCheckBox,3,3);
      doorsTable.Controls.Add(isEntranceAllCheckBox,1,2);
      doorsTable.Controls.Add(skipOutsideWorldEntranceCheckBox,1,3);
      doorsTable.Controls.Add(label4,0,2);
      doorsTable.Controls.Add(label1,0,1);
      doorsTable.Controls.Add(label3,0,3);
      doorsTable.Controls.Add(label8,2,3);
      doorsTable.Controls.Add(codeIsExitCheckBox,2,1);
      doorsTable.Controls.Add(isExitAllCheckBox,2,2);
      doorsTable.Location=new System.Drawing.Point(2,63);
      doorsTable.Name="doorsTable";
      doorsTable.RowCount=4;
      doorsTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute,30f));
      doorsTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute,30f));
      doorsTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute,30f));
      doorsTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute,30f));
      doorsTable.Size=new System.Drawing.Size(568,121);
      doorsTable.TabIndex=0;
      isEntranceLabel.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
      isEntranceLabel.AutoSize=true;
      isEntranceLabel.Font=new System.Drawing.Font("Microsoft Sans Serif",12f,System.Drawing.FontStyle.Bold,System.Drawing.GraphicsUnit.Point,0);
      isEntranceLabel.Location=new System.Drawing.Point(381,0);
      isEntranceLabel.Name="isEntrance";
      isEntranceLabel.Size=new System.Drawing.Size(74,30);
      isEntranceLabel.TabIndex=10;
      isEntranceLabel.Text="isEntrance";
      isEntranceLabel.TextAlign=System.Drawing.ContentAlignment.MiddleRight;
      entranceLocationLabel.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      entranceLocationLabel.AutoSize=true;
      entranceLocationLabel.Font=new System.Drawing.Font("Microsoft Sans Serif",12f,System.Drawing.FontStyle.Bold,System.Drawing.GraphicsUnit.Point,0);
      entranceLocationLabel.Location=new System.Drawing.Point(3,0);
      entranceLocationLabel.Name="entranceLocation";
      entranceLocationLabel.Size=new System.Drawing.Size(372,30);
      entranceLocationLabel.TabIndex=0;
      entranceLocationLabel.Text="entranceLocation";
      entranceLocationLabel.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
      isExitLabel.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      isExitLabel.AutoSize=true;
      isExitLabel.Font=new System.Drawing.Font("Microsoft Sans Serif",12f,System.Drawing.FontStyle.Bold,System.Drawing.GraphicsUnit.Point,0);
      isExitLabel.Location=new System.Drawing.Point(461,0);
      isExitLabel.Name="isExit";
      isExitLabel.Size=new System.Drawing.Size(64,30);
      isExitLabel.TabIndex=9;
      isExitLabel.Text="isExit";
      isExitLabel.TextAlign=System.Drawing.ContentAlignment.MiddleRight;
      skipOutsideWorldCheckBox.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      skipOutsideWorldCheckBox.CheckAlign=System.Drawing.ContentAlignment.MiddleRight;
      skipOutsideWorldCheckBox.ForeColor=System.Drawing.Color.Black;
      skipOutsideWorldCheckBox.Location=new System.Drawing.Point(531,93);
      skipOutsideWorldCheckBox.Name="skipOutsideWorld";
      skipOutsideWorldCheckBox.Size=new System.Drawing.Size(34,23);
      skipOutsideWorldCheckBox.TabIndex=7;
      skipOutsideWorldCheckBox.Text="skipOutsideWorld";
      skipOutsideWorldCheckBox.UseVisualStyleBackColor=true;
      isEntranceAllCheckBox.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      isEntranceAllCheckBox.CheckAlign=System.Drawing.ContentAlignment.MiddleCenter;
      isEntranceAllCheckBox.ForeColor=System.Drawing.Color.DimGray;
      isEntranceAllCheckBox.Location=new System.Drawing.Point(381,63);
      isEntranceAllCheckBox.Name="isEntranceAll";
      isEntranceAllCheckBox.Size=new System.Drawing.Size(74,24);
      isEntranceAllCheckBox.TabIndex=4;
      isEntranceAllCheckBox.UseVisualStyleBackColor=true;
      skipOutsideWorldEntranceCheckBox.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      skipOutsideWorldEntranceCheckBox.CheckAlign=System.Drawing.ContentAlignment.MiddleRight;
      skipOutsideWorldEntranceCheckBox.Location=new System.Drawing.Point(381,93);
      skipOutsideWorldEntranceCheckBox.Name="skipOutsideWorldEntrance";
      skipOutsideWorldEntranceCheckBox.Size=new System.Drawing.Size(74,23);
      skipOutsideWorldEntranceCheckBox.TabIndex=6;
      skipOutsideWorldEntranceCheckBox.UseVisualStyleBackColor=true;
      label4.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      label4.Location=new System.Drawing.Point(3,60);
      label4.Name="label4";
      label4.Size=new System.Drawing.Size(372,30);
      label4.TabIndex=10;
      label4.Text="label4";
      label4.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
      label1.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      label1.Location=new System.Drawing.Point(3,30);
      label1.Name="label1";
      label1.Size=new System.Drawing.Size(372,30);
      label1.TabIndex=11;
      label1.Text="label1";
      label1.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
      label3.Location=new System.Drawing.Point(3,90);
      label3.Name="label3";
      label3.Size=new System.Drawing.Size(238,31);
      label3.TabIndex=12;
      label3.Text="label3";
      label3.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
      label8.Location=new System.Drawing.Point(461,90);
      label8.Name="label8";
      label8.Size=new System.Drawing.Size(54,28);
      label8.TabIndex=15;
      label8.Text="label8";
      label8.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;
      codeIsExitCheckBox.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      codeIsExitCheckBox.CheckAlign=System.Drawing.ContentAlignment.MiddleCenter;
      codeIsExitCheckBox.Location=new System.Drawing.Point(461,33);
      codeIsExitCheckBox.Name="codeIsExit";
      codeIsExitCheckBox.Size=new System.Drawing.Size(64,24);
      codeIsExitCheckBox.TabIndex=3;
      codeIsExitCheckBox.UseVisualStyleBackColor=true;
      isExitAllCheckBox.Anchor=(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
      isExitAllCheckBox.CheckAlign=System.Drawing.ContentAlignment.MiddleCenter;
      isExitAllCheckBox.Location=new System.Drawing.Point(461,63);
      isExitAllCheckBox.Name="isExitAll";
      isExitAllCheckBox.Size=new System.Drawing.Size(64,24);
      isExitAllCheckBox.TabIndex=5;
      isExitAllCheckBox.UseVisualStyleBackColor=true;
      titleLabel.AutoSize=true;
      titleLabel.Font=new System.Drawing.Font("Microsoft Sans Serif",26.25f,System.Drawing.FontStyle.Regular,System.Drawing.GraphicsUnit.Point,0);
      titleLabel.Location=new System.Drawing.Point(12,4);
      titleLabel.Name="title";
      titleLabel.Size=new System.Drawing.Size(285,42);
      titleLabel.TabIndex=62;
      titleLabel.Text="pageTitle";
      AutoScaleDimensions=new System.Drawing.SizeF(6f,13f);
      AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;
      Controls.Add(contentPanel);
      Name="ParkingAreaSetupPageWidget";
      Size=new System.Drawing.Size(574,388);
      contentPanel.ResumeLayout(false);
      contentPanel.PerformLayout();
      topAreaGroupBox.ResumeLayout(false);
      topAreaScrollPanel.ResumeLayout(false);
      groupsAreaPanel.ResumeLayout(false);
      addInfoAreaGroupBox.ResumeLayout(false);
      doorsTable.ResumeLayout(false);
      doorsTable.PerformLayout();
      ResumeLayout(false);
    }
  }
}
