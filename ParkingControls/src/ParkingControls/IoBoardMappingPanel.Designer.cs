using App.Resources;

namespace ParkingControls
{
    partial class IoBoardMappingPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlRootContainer = new System.Windows.Forms.Panel();
            this.grpIOContainer = new System.Windows.Forms.GroupBox();
            this.pnlContainer = new System.Windows.Forms.Panel();
            this.lblIntercomEmailSmtp = new System.Windows.Forms.Label();
            this.pnlRootContainer.SuspendLayout();
            this.grpIOContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlRootContainer
            // 
            this.pnlRootContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlRootContainer.BackColor = System.Drawing.SystemColors.Control;
            this.pnlRootContainer.Controls.Add(this.grpIOContainer);
            this.pnlRootContainer.Controls.Add(this.lblIntercomEmailSmtp);
            this.pnlRootContainer.Font = new System.Drawing.Font(StringTable.GetString27(), 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlRootContainer.Location = new System.Drawing.Point(0, 0);
            this.pnlRootContainer.Name = StringTable.GetString85();
            this.pnlRootContainer.Size = new System.Drawing.Size(574, 388);
            this.pnlRootContainer.TabIndex = 45;
            // 
            // grpIOContainer
            // 
            this.grpIOContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpIOContainer.Controls.Add(this.pnlContainer);
            this.grpIOContainer.Location = new System.Drawing.Point(0, 48);
            this.grpIOContainer.Name = StringTable.GetString114();
            this.grpIOContainer.Size = new System.Drawing.Size(574, 337);
            this.grpIOContainer.TabIndex = 61;
            this.grpIOContainer.TabStop = false;
            // 
            // pnlContainer
            // 
            this.pnlContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlContainer.AutoScroll = true;
            this.pnlContainer.BackColor = System.Drawing.SystemColors.Control;
            this.pnlContainer.Location = new System.Drawing.Point(1, 11);
            this.pnlContainer.Name = StringTable.GetString115();
            this.pnlContainer.Size = new System.Drawing.Size(572, 322);
            this.pnlContainer.TabIndex = 113;
            // 
            // lblIntercomEmailSmtp
            // 
            this.lblIntercomEmailSmtp.AutoSize = true;
            this.lblIntercomEmailSmtp.Font = new System.Drawing.Font(StringTable.GetString27(), 26.25F);
            this.lblIntercomEmailSmtp.Location = new System.Drawing.Point(12, 4);
            this.lblIntercomEmailSmtp.Name = StringTable.GetString266();
            this.lblIntercomEmailSmtp.Size = new System.Drawing.Size(440, 42);
            this.lblIntercomEmailSmtp.TabIndex = 60;
            this.lblIntercomEmailSmtp.Text = StringTable.GetString267();
            // 
            // IoBoardMappingPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlRootContainer);
            this.Name = StringTable.GetString268();
            this.Size = new System.Drawing.Size(574, 388);
            this.pnlRootContainer.ResumeLayout(false);
            this.pnlRootContainer.PerformLayout();
            this.grpIOContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnlRootContainer;
        private System.Windows.Forms.Label lblIntercomEmailSmtp;
        private System.Windows.Forms.GroupBox grpIOContainer;
        private System.Windows.Forms.Panel pnlContainer;
    }
}
