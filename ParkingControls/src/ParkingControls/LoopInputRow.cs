/*
 * Holds the four controls of one row that ties a reader's detection loop to an input on an I/O
 * board, without placing them; the caller lays them out. The input numeric uses -1 to mean no
 * input: ResetInput sets it and disables the box, while RefreshInputRange re-enables it and clamps
 * it to the selected board's inputs. A blank reader name disables the labels and the board list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Parking_R2_Mgr.DAO;

namespace ParkingControls
{
  internal class LoopInputRow
  {
    /// <summary>
    /// Set to 0 by the constructor; it is separate from the numeric's value, which GetInputIndex
    /// reads.
    /// </summary>
    public int InputIndex;
    public NumericUpDown InputNumeric;
    public Label TitleLabel;
    public Label ReaderNameLabel;

    public ComboBox BoardCombo { get; set; }

    /// <summary>
    /// The value must lie between -1 and the numeric's current Maximum, or NumericUpDown throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public void SetInputIndex(int value) => this.InputNumeric.Value = (Decimal) value;

    public int GetInputIndex() => (int) this.InputNumeric.Value;

    public void ResetInput()
    {
      this.InputNumeric.Value = Decimal.MinusOne;
      this.InputNumeric.Enabled = false;
    }

    /// <summary>
    /// Needs a selected board. The value is lowered before Maximum: for a board with 8 inputs a
    /// value of 9 becomes 7 and Maximum becomes 7; a board with 0 inputs leaves only -1.
    /// </summary>
    public void RefreshInputRange()
    {
      this.InputNumeric.Enabled = true;
      MgrIOBoard selectedItem = (MgrIOBoard) this.BoardCombo.SelectedItem;
      if ((Decimal) (int) this.InputNumeric.Value >= (Decimal) selectedItem.NumInputs)
        this.InputNumeric.Value = (Decimal) (selectedItem.NumInputs > 0 ? selectedItem.NumInputs - 1 : -1);
      this.InputNumeric.Maximum = (Decimal) (selectedItem.NumInputs > 0 ? selectedItem.NumInputs - 1 : -1);
    }

    public int GetRowHeight => 32;

    public LoopInputRow(string title, string readerName, List<MgrIOBoard> boards)
    {
      this.InputIndex = 0;
      bool enabled = !string.IsNullOrWhiteSpace(readerName);
      this.TitleLabel = new Label()
      {
        Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
        Text = title,
        AutoSize = true,
        Margin = new Padding(3, 5, 0, 0),
        Enabled = enabled
      };
      this.ReaderNameLabel = new Label()
      {
        Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
        Text = readerName,
        AutoSize = false,
        Margin = new Padding(3, 5, 3, 0),
        Enabled = enabled
      };
      this.BoardCombo = new ComboBox()
      {
        DropDownStyle = ComboBoxStyle.DropDownList,
        Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
        FormattingEnabled = true,
        Margin = new Padding(0)
      };
      this.BoardCombo.Items.AddRange((object[]) boards.ToArray());
      this.BoardCombo.Enabled = enabled;
      this.InputNumeric = new NumericUpDown()
      {
        Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
        Minimum = Decimal.MinusOne,
        Margin = new Padding(10, 0, 0, 0)
      };
    }
  }
}
