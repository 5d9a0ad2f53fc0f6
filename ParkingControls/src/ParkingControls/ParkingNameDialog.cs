/*
 * Modal dialog that asks for a parking name and returns the typed text through EnteredName. It
 * keeps OK disabled and shows an error icon while the text is empty or whitespace.
 */
using System;
using System.Windows.Forms;
using static App.Resources.StringTable;

namespace ParkingControls
{
    public class ParkingNameDialog : Form
    {
        TextBox           txtParkingName;
        Button            btnOk;
        Button            btnCancel;
        ErrorProvider     m_errorProvider;
        public ParkingNameDialog(string parkingName)
        {
            InitializeComponent();

            Translate();
            // Validation runs from TextChanged, which only fires if this assignment actually
            // changes the text, so it is also run explicitly afterwards.
            txtParkingName.Text = parkingName;
            txtParkingName_TextChanged(txtParkingName, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the text as typed, without trimming.
        /// </summary>
        public string EnteredName
        {
            get { return txtParkingName.Text; }
        }

        private void Translate()
        {
            this.Text = Parking_R2_Mgr.Resources.Lang.parkingName;
            btnCancel.Text = Parking_R2_Mgr.Resources.Lang.cancel;
        }

        /// <summary>
        /// Whitespace-only text counts as empty. Passing null to SetError removes the error icon.
        /// </summary>
        private void txtParkingName_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(EnteredName))
            {
                m_errorProvider.SetError(txtParkingName, Parking_R2_Mgr.Resources.Lang.parkingNameError);
                btnOk.Enabled = false;
            }
            else
            {
                m_errorProvider.SetError(txtParkingName, null);
                btnOk.Enabled = true;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// OK and Cancel set the dialog result, and AcceptButton and CancelButton map Enter and Esc
        /// to them. The name is capped at 36 characters.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.txtParkingName = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.m_errorProvider = new ErrorProvider(components);
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // txtParkingName
            // 
            this.txtParkingName.Location = new System.Drawing.Point(10, 12);
            this.txtParkingName.MaxLength = 36;
            this.txtParkingName.Name = GetString136();
            this.txtParkingName.Size = new System.Drawing.Size(261, 27);
            this.txtParkingName.TabIndex = 0;
            this.txtParkingName.TextChanged += new System.EventHandler(this.txtParkingName_TextChanged);
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(91, 49);
            this.btnOk.Name = GetString137();
            this.btnOk.Size = new System.Drawing.Size(87, 27);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = GetString8();
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(184, 49);
            this.btnCancel.Name = GetString138();
            this.btnCancel.Size = new System.Drawing.Size(87, 27);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = GetString139();
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_errorProvider.ContainerControl = this;
            // 
            // ParkingNameDialog
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(283, 84);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.txtParkingName);
            this.Font = new System.Drawing.Font(GetString27(), 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = GetString140();
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = GetString141();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #endregion
    }
}
