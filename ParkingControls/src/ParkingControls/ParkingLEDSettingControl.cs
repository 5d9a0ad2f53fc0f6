/*
 * Builds a scrollable editor that assigns each parking door's detection-loop readers to an I/O
 * board and input. Load walks the devices by controller, gives each controller a panel with a
 * header, and gives each door that uses a direction a DoorLoopGroup whose rows cover its entrance
 * and exit readers. The two dictionaries, doors by name and rows by reader name, are the lookup
 * for SetSelectedBoard and the getters, so before Load they find nothing and return null or -1.
 * Row changes raise Changed unless suppressEvents is set; board index 0 means no board and resets
 * the input to -1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using B;
using Parking_R2_Mgr.DAO;
using Parking_R2_Mgr.Resources;
using App.Resources;

namespace ParkingControls
{
  /// <summary>
  /// Rows for one door, keyed by reader name, so each reader of a door can appear in at most one
  /// row.
  /// </summary>
  internal class DoorLoopGroup
  {
    public Dictionary<string, LoopInputRow> RowsByReader { get; set; }

    public string DeviceName { get; set; }

    public DoorLoopGroup(string deviceName) => this.DeviceName = deviceName;

    public void ClearRows()
    {
      if (this.RowsByReader == null)
        return;
      this.RowsByReader.Clear();
    }

    /// <summary>
    /// Adds one row for the device's entrance reader and one for its exit reader, checking the From
    /// side first, then a group box at top in parent, and returns its height. rowCount starts at 1
    /// for the header line, so height = rowCount × 34 + 28: both readers give 3 × 34 + 28 = 130,
    /// none gives 62. A reader that is both entrance and exit makes Dictionary.Add throw
    /// ArgumentException.
    /// </summary>
    public int BuildGroup(Control parent, ParkingDeviceRecord device, List<MgrIOBoard> boards, int top, int width, int index)
    {
      int rowCount = 1;
      this.RowsByReader = new Dictionary<string, LoopInputRow>();
      string loopTitle = (string) null;
      string entranceReader = (string) null;
      if (device.FromDirIsParkingEntrance)
      {
        loopTitle = Lang.loopOutside;
        entranceReader = device.FromReaderName;
      }
      else if (device.ToDirIsParkingEntrance)
      {
        loopTitle = Lang.loopOutside;
        entranceReader = device.ToReaderName;
      }
      if (entranceReader != null)
      {
        this.RowsByReader.Add(entranceReader, new LoopInputRow(loopTitle, entranceReader, boards));
        ++rowCount;
      }
      string exitReader = (string) null;
      if (device.FromDirIsParkingExit)
      {
        loopTitle = Lang.loopInside;
        exitReader = device.FromReaderName;
      }
      else if (device.ToDirIsParkingExit)
      {
        loopTitle = Lang.loopInside;
        exitReader = device.ToReaderName;
      }
      if (exitReader != null)
      {
        this.RowsByReader.Add(exitReader, new LoopInputRow(loopTitle, exitReader, boards));
        ++rowCount;
      }
      GroupBox groupBox = new GroupBox();
      groupBox.SuspendLayout();
      parent.Controls.Add((Control) groupBox);
      int height = rowCount * 34 + 28;
      groupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      groupBox.Location = new Point(2, top);
      groupBox.Size = new Size(width, height);
      groupBox.TabStop = false;
      groupBox.Text = Lang.controller + StringTable.GetString265() + device.DoorName;
      // Load passes the controller key as index, so every group of a controller shares its panel's
      // color.
      groupBox.BackColor = index % 2 == 0 ? Color.White : Color.WhiteSmoke;
      int tableWidth = width - 4;
      new ReaderHeaderTable(groupBox, Lang.detectionLoop, Lang.peripheral, Lang.ioBoardHdr, Lang.input, this.RowsByReader.Values.ToList<LoopInputRow>(), tableWidth);
      return height;
    }
  }

  public class LoopIoRelationsView : UserControl
  {
    /// <summary>
    /// Keyed by door name; a repeated door name in Load makes Add throw ArgumentException.
    /// </summary>
    private Dictionary<string, DoorLoopGroup> doorGroups;
    /// <summary>
    /// True while Load or SetSelectedBoard changes controls, so the handlers skip raising Changed.
    /// </summary>
    private bool suppressEvents;
    private IContainer components;
    private Panel mainPanel;
    private Label titleLabel;
    private GroupBox relationsGroupBox;
    private Panel scrollPanel;
    private Panel contentPanel;
    private static int spacing = 1;
    /// <summary>
    /// Top offset of the first group in each controller panel, leaving room for the header label.
    /// </summary>
    private int controllerHeaderHeight = 32;

    public event EventHandler Changed;

    /// <summary>
    /// Load reads the header for every controller key that has a used device; a missing key throws
    /// KeyNotFoundException.
    /// </summary>
    public Dictionary<int, string> HeaderTexts { private get; set; }

    public LoopIoRelationsView(ToolTip toolTip)
    {
      this.DoubleBuffered = true;
      this.doorGroups = new Dictionary<string, DoorLoopGroup>();
      this.InitializeComponent();
      this.ApplyLanguage(toolTip);
    }

    public void Reset()
    {
      foreach (KeyValuePair<string, DoorLoopGroup> keyValuePair in this.doorGroups)
        keyValuePair.Value.ClearRows();
      this.doorGroups.Clear();
      ControlHelper.A((Control) this.contentPanel);
    }

    /// <summary>
    /// Rebuilds the view: one panel per controller with at least one door using a direction, and
    /// one group per such door, stacked with no gap. With one board or none no rows are built, but
    /// the finally block still clears suppressEvents and raises Changed once.
    /// </summary>
    public new void Load(Dictionary<int, List<ParkingDeviceRecord>> devicesByController, List<MgrIOBoard> boards)
    {
      this.Reset();
      ControlHelper.B((Control) this);
      this.contentPanel.Height = LoopIoRelationsView.spacing;
      int width = this.contentPanel.Width;
      int groupWidth = width - 2 * LoopIoRelationsView.spacing;
      this.suppressEvents = true;
      try
      {
        if (boards.Count <= 1)
          return;
        int panelTop = 0;
        int currentController = -1;
        int groupTop = 0;
        Panel controllerPanel = (Panel) null;
        foreach (KeyValuePair<int, List<ParkingDeviceRecord>> controllerEntry in devicesByController)
        {
          int key = controllerEntry.Key;
          foreach (ParkingDeviceRecord parkingDeviceRecord in controllerEntry.Value)
          {
            if (parkingDeviceRecord.FromDirectionIsUsed || parkingDeviceRecord.ToDirectionIsUsed)
            {
              string doorName = parkingDeviceRecord.DoorName;
              DoorLoopGroup group = new DoorLoopGroup(doorName);
              this.doorGroups.Add(doorName, group);
              // Devices of one controller share a panel. When the key changes, the previous
              // panel's height plus spacing moves the next panel down and grows the content panel;
              // a header of 32 and one group of 130 give a panel of 163, so the next panel starts
              // at 164.
              if (currentController != key)
              {
                if (controllerPanel != null)
                {
                  panelTop += controllerPanel.Height + LoopIoRelationsView.spacing;
                  this.contentPanel.Height += controllerPanel.Height + LoopIoRelationsView.spacing;
                }
                currentController = key;
                groupTop = this.controllerHeaderHeight;
                controllerPanel = this.CreateControllerPanel(key, panelTop, width);
                Label headerLabel = this.CreateControllerLabel(this.HeaderTexts[key]);
                controllerPanel.Controls.Add((Control) headerLabel);
                this.contentPanel.Controls.Add((Control) controllerPanel);
              }
              groupTop += group.BuildGroup((Control) controllerPanel, parkingDeviceRecord, boards, groupTop, groupWidth, key);
              controllerPanel.Height = groupTop + LoopIoRelationsView.spacing;
              foreach (KeyValuePair<string, LoopInputRow> rowEntry in group.RowsByReader)
              {
                rowEntry.Value.BoardCombo.Leave += new EventHandler(this.OnBoardComboChanged);
                rowEntry.Value.BoardCombo.SelectedIndexChanged += new EventHandler(this.OnBoardComboChanged);
                rowEntry.Value.InputNumeric.ValueChanged += new EventHandler(this.OnInputValueChanged);
                // Selecting index 0 while suppressed runs OnBoardComboChanged, which resets the
                // input to -1 and disables it without raising Changed.
                if (rowEntry.Value.BoardCombo.Items.Count > 0)
                  rowEntry.Value.BoardCombo.SelectedIndex = 0;
              }
            }
          }
        }
        // Adds the last panel, which the loop only counts when a later controller starts.
        if (controllerPanel != null)
          this.contentPanel.Height += controllerPanel.Height + LoopIoRelationsView.spacing;
      }
      finally
      {
        ControlHelper.b((Control) this);
        this.suppressEvents = false;
        EventHandler eventHandler = this.Changed;
        eventHandler?.Invoke(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Ignored when any name is null. An unknown door or reader changes nothing; an unknown board
    /// name selects index 0. The input must fit the numeric's range after the selection, or
    /// NumericUpDown throws.
    /// </summary>
    public void SetSelectedBoard(string doorName, string readerName, string boardName, int input)
    {
      if (doorName == null || readerName == null || boardName == null)
        return;
      this.suppressEvents = true;
      if (this.doorGroups.ContainsKey(doorName))
      {
        DoorLoopGroup group = this.doorGroups[doorName];
        if (group.RowsByReader.ContainsKey(readerName))
        {
          int position = 0;
          int selectedIndex = 0;
          foreach (object obj in group.RowsByReader[readerName].BoardCombo.Items)
          {
            if (((MgrIOBoard) obj).BoardName.Equals(boardName))
            {
              selectedIndex = position;
              break;
            }
            ++position;
          }
          // Setting the index already selected raises no SelectedIndexChanged, so the input range
          // is then not refreshed.
          group.RowsByReader[readerName].BoardCombo.SelectedIndex = selectedIndex;
          group.RowsByReader[readerName].SetInputIndex(input);
        }
      }
      this.suppressEvents = false;
    }

    /// <summary>
    /// Returns null for an unknown door or reader or a blank reader name, and a StringTable value
    /// when the row has no board selected; a null doorName makes ContainsKey throw
    /// ArgumentNullException.
    /// </summary>
    public string GetBoardName(string doorName, string readerName)
    {
      if (this.doorGroups.ContainsKey(doorName) && !string.IsNullOrWhiteSpace(readerName))
      {
        DoorLoopGroup group = this.doorGroups[doorName];
        if (group.RowsByReader.ContainsKey(readerName))
        {
          MgrIOBoard selectedItem = (MgrIOBoard) group.RowsByReader[readerName].BoardCombo.SelectedItem;
          return selectedItem != null ? selectedItem.BoardName : StringTable.GetString19();
        }
      }
      return (string) null;
    }

    /// <summary>
    /// Reads the row's numeric, so -1 means no input; an unknown door or reader also gives -1.
    /// </summary>
    public int GetInputValue(string doorName, string readerName)
    {
      if (this.doorGroups.ContainsKey(doorName) && this.doorGroups[doorName].RowsByReader.ContainsKey(readerName))
        return this.doorGroups[doorName].RowsByReader[readerName].GetInputIndex();
      return -1;
    }

    /// <summary>
    /// Unlike GetInputValue, returns the row's InputIndex field rather than the numeric value; -1
    /// for an unknown door or reader.
    /// </summary>
    public int GetInputIndex(string doorName, string readerName)
    {
      if (this.doorGroups.ContainsKey(doorName))
      {
        DoorLoopGroup group = this.doorGroups[doorName];
        if (group.RowsByReader.ContainsKey(readerName))
          return group.RowsByReader[readerName].InputIndex;
      }
      return -1;
    }

    private void ApplyLanguage(ToolTip toolTip) => this.titleLabel.Text = Lang.loopIoRelHdr;

    /// <summary>
    /// Starts at header height; Load grows it as groups are added. Even controller keys get white,
    /// odd ones WhiteSmoke.
    /// </summary>
    private Panel CreateControllerPanel(int index, int top, int width)
    {
      Panel control = new Panel();
      control.SuspendLayout();
      control.BackColor = index % 2 == 0 ? Color.White : Color.WhiteSmoke;
      control.Location = new Point(0, top);
      control.Size = new Size(width, this.controllerHeaderHeight);
      control.BorderStyle = BorderStyle.None;
      control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      return control;
    }

    private Label CreateControllerLabel(string text)
    {
      return new Label()
      {
        Text = text,
        Location = new Point(5, 5),
        Font = new Font(StringTable.GetString27(), 15.75f, FontStyle.Bold, GraphicsUnit.Point, (byte) 0),
        AutoSize = true
      };
    }

    /// <summary>
    /// Finds the row owning the sender by scanning all groups. Board index 0 resets the input to
    /// -1; any other board clamps its range. It also runs on Leave, so leaving the combo re-clamps
    /// and may raise Changed again.
    /// </summary>
    private void OnBoardComboChanged(object sender, EventArgs e)
    {
      foreach (KeyValuePair<string, DoorLoopGroup> groupEntry in this.doorGroups)
      {
        foreach (KeyValuePair<string, LoopInputRow> rowEntry in groupEntry.Value.RowsByReader)
        {
          if (rowEntry.Value.BoardCombo == sender)
          {
            if (rowEntry.Value.BoardCombo.SelectedIndex == 0)
              rowEntry.Value.ResetInput();
            else
              rowEntry.Value.RefreshInputRange();
            if (!this.suppressEvents)
            {
              EventHandler eventHandler = this.Changed;
              eventHandler?.Invoke(this, e);
            }
            return;
          }
        }
      }
    }

    private void OnInputValueChanged(object sender, EventArgs e)
    {
      if (this.suppressEvents)
        return;
      EventHandler eventHandler = this.Changed;
      eventHandler?.Invoke(this, e);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// The nesting is mainPanel, relationsGroupBox, the auto-scrolling scrollPanel, then
    /// contentPanel; Load sets contentPanel's height, so scrollPanel scrolls when the groups
    /// overflow.
    /// </summary>
    private void InitializeComponent()
    {
      this.mainPanel = new Panel();
      this.relationsGroupBox = new GroupBox();
      this.scrollPanel = new Panel();
      this.contentPanel = new Panel();
      this.titleLabel = new Label();
      this.mainPanel.SuspendLayout();
      this.relationsGroupBox.SuspendLayout();
      this.scrollPanel.SuspendLayout();
      this.SuspendLayout();
      this.mainPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.mainPanel.BackColor = SystemColors.Control;
      this.mainPanel.Controls.Add((Control) this.relationsGroupBox);
      this.mainPanel.Controls.Add((Control) this.titleLabel);
      this.mainPanel.Font = new Font(StringTable.GetString27(), 12f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.mainPanel.Location = new Point(0, 0);
      this.mainPanel.Name = StringTable.GetString85();
      this.mainPanel.Size = new Size(574, 388);
      this.mainPanel.TabIndex = 46;
      this.relationsGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.relationsGroupBox.Controls.Add((Control) this.scrollPanel);
      this.relationsGroupBox.Location = new Point(0, 48);
      this.relationsGroupBox.Name = StringTable.GetString114();
      this.relationsGroupBox.Size = new Size(574, 337);
      this.relationsGroupBox.TabIndex = 61;
      this.relationsGroupBox.TabStop = false;
      this.scrollPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      this.scrollPanel.AutoScroll = true;
      this.scrollPanel.BackColor = SystemColors.Control;
      this.scrollPanel.Controls.Add((Control) this.contentPanel);
      this.scrollPanel.Location = new Point(1, 11);
      this.scrollPanel.Name = StringTable.GetString115();
      this.scrollPanel.Size = new Size(572, 322);
      this.scrollPanel.TabIndex = 112;
      this.contentPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.contentPanel.Location = new Point(0, 0);
      this.contentPanel.Name = StringTable.GetString269();
      this.contentPanel.Size = new Size(572, 51);
      this.contentPanel.TabIndex = 2;
      this.titleLabel.AutoSize = true;
      this.titleLabel.Font = new Font(StringTable.GetString27(), 26.25f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.titleLabel.Location = new Point(12, 4);
      this.titleLabel.Name = StringTable.GetString266();
      this.titleLabel.Size = new Size(284, 42);
      this.titleLabel.TabIndex = 60;
      this.titleLabel.Text = StringTable.GetString270();
      this.AutoScaleDimensions = new SizeF(6f, 13f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add((Control) this.mainPanel);
      this.Name = StringTable.GetString271();
      this.Size = new Size(574, 388);
      this.mainPanel.ResumeLayout(false);
      this.mainPanel.PerformLayout();
      this.relationsGroupBox.ResumeLayout(false);
      this.scrollPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
