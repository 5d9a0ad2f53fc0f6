/*
 * Shows one labelled row: a check box, a caption, an in/out direction label and a value text box.
 * The check box drives the row's state: when checked, the text box and direction label are
 * enabled; when unchecked, they are disabled and the text is replaced. Setting Value also sets the
 * check box from whether the text is blank. Listeners learn of edits through Changed.
 */
using App.Resources;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ParkingControls
{
    public class EntryDirectionPanel : UserControl
    {
        /// <summary>
        /// Kept apart from the label text so the check box handler can re-apply it.
        /// </summary>
        private bool isInGoing;

        private int rowIndex;

        private int spacing;

        private IContainer components;

        private TableLayoutPanel tableLayoutPanel;

        private TextBox valueTextBox;

        private Label captionLabel;

        private Label directionLabel;

        private CheckBox enabledCheckBox;

        /// <summary>
        /// Raised when the check box toggles and when the text box loses focus, not on each
        /// keystroke.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// RowIndex and Spacing are only stored here; nothing in this control reads them.
        /// </summary>
        public int RowIndex
        {
            get
            {
                return rowIndex;
            }
            set
            {
                rowIndex = value;
            }
        }

        public string Caption
        {
            get
            {
                return captionLabel.Text;
            }
            set
            {
                captionLabel.Text = value;
            }
        }

        public string Value
        {
            get
            {
                return valueTextBox.Text;
            }
            set
            {
                valueTextBox.Text = value;
                // Runs after the text is set, so a blank value that unchecks the box then has its
                // text replaced by the handler. No CheckedChanged fires if the state is unchanged.
                enabledCheckBox.Checked = !string.IsNullOrWhiteSpace(value);
            }
        }

        public bool Checked
        {
            get
            {
                return enabledCheckBox.Checked;
            }
            set
            {
                enabledCheckBox.Checked = value;
            }
        }

        public int Spacing
        {
            get
            {
                return spacing;
            }
            set
            {
                spacing = value;
            }
        }

        public bool IsInGoing
        {
            get
            {
                return isInGoing;
            }
            set
            {
                // The label's enabled state follows the check box, not the value being set.
                directionLabel.Text = (value ? Parking_R2_Mgr.Resources.Lang.inGoing : Parking_R2_Mgr.Resources.Lang.outGoing);
                directionLabel.Enabled = enabledCheckBox.Checked;
                isInGoing = value;
            }
        }

        public EntryDirectionPanel()
        {
            InitializeComponent();
        }

        private void ValueTextBox_Leave(object sender, EventArgs e)
        {
            EventHandler eventHandler = Changed;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Toggling here goes through EnabledCheckBox_CheckedChanged, so Changed is raised too.
        /// </summary>
        private void CaptionLabel_Click(object sender, EventArgs e)
        {
            enabledCheckBox.Checked = !enabledCheckBox.Checked;
        }

        private void EnabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as CheckBox).Checked)
            {
                valueTextBox.Enabled = true;
                // Re-assigning refreshes the direction label's text.
                IsInGoing = isInGoing;
                directionLabel.Enabled = true;
            }
            else
            {
                valueTextBox.Enabled = false;
                // Unchecking discards the typed text, so Value no longer holds it.
                valueTextBox.Text = StringTable.GetString19();
                directionLabel.Enabled = false;
            }
            EventHandler eventHandler = Changed;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Columns are 16px check box, 70% caption, 100px direction, 30% value; the text box starts
        /// disabled.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel = new TableLayoutPanel();
            valueTextBox = new TextBox();
            captionLabel = new Label();
            directionLabel = new Label();
            enabledCheckBox = new CheckBox();
            tableLayoutPanel.SuspendLayout();
            SuspendLayout();
            tableLayoutPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel.BackColor = SystemColors.Control;
            tableLayoutPanel.ColumnCount = 4;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 16f));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 70f));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100f));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30f));
            tableLayoutPanel.Controls.Add(valueTextBox, 3, 0);
            tableLayoutPanel.Controls.Add(captionLabel, 1, 0);
            tableLayoutPanel.Controls.Add(directionLabel, 2, 0);
            tableLayoutPanel.Controls.Add(enabledCheckBox, 0, 0);
            tableLayoutPanel.Location = new Point(0, 0);
            tableLayoutPanel.Margin = new Padding(0);
            tableLayoutPanel.Name = StringTable.GetString20();
            tableLayoutPanel.RowCount = 1;
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            tableLayoutPanel.Size = new Size(529, 30);
            tableLayoutPanel.TabIndex = 0;
            valueTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            valueTextBox.Enabled = false;
            valueTextBox.Location = new Point(406, 1);
            valueTextBox.Margin = new Padding(1);
            valueTextBox.Name = StringTable.GetString21();
            valueTextBox.Size = new Size(122, 27);
            valueTextBox.TabIndex = 4;
            valueTextBox.Leave += ValueTextBox_Leave;
            captionLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            captionLabel.AutoSize = true;
            captionLabel.Location = new Point(17, 1);
            captionLabel.Margin = new Padding(1);
            captionLabel.Name = StringTable.GetString22();
            captionLabel.Size = new Size(287, 28);
            captionLabel.TabIndex = 7;
            captionLabel.Text = StringTable.GetString23();
            captionLabel.TextAlign = ContentAlignment.MiddleLeft;
            captionLabel.Click += CaptionLabel_Click;
            directionLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            directionLabel.AutoSize = true;
            directionLabel.Location = new Point(306, 1);
            directionLabel.Margin = new Padding(1);
            directionLabel.Name = StringTable.GetString24();
            directionLabel.Size = new Size(98, 28);
            directionLabel.TabIndex = 8;
            directionLabel.Text = StringTable.GetString25();
            directionLabel.TextAlign = ContentAlignment.MiddleLeft;
            enabledCheckBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            enabledCheckBox.AutoSize = true;
            enabledCheckBox.Location = new Point(1, 1);
            enabledCheckBox.Margin = new Padding(1);
            enabledCheckBox.Name = StringTable.GetString26();
            enabledCheckBox.Size = new Size(14, 28);
            enabledCheckBox.TabIndex = 9;
            enabledCheckBox.TextAlign = ContentAlignment.MiddleCenter;
            enabledCheckBox.UseVisualStyleBackColor = true;
            enabledCheckBox.CheckedChanged += EnabledCheckBox_CheckedChanged;
            AutoScaleDimensions = new SizeF(8f, 19f);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = SystemColors.Control;
            Controls.Add(tableLayoutPanel);
            Font = new Font(StringTable.GetString27(), 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            Margin = new Padding(0);
            Name = StringTable.GetString28();
            Size = new Size(529, 30);
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
