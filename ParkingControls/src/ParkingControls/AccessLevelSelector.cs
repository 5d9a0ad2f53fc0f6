/*
 * Builds a grid of checkboxes: one group box for each entry passed to LoadAccessLevels, and inside
 * every group one checkbox for each entry of AccessLevels. The checked state is exposed as a map
 * from group key to the list of checked level keys. AccessLevels must be assigned before
 * LoadAccessLevels, because every group reads it for its layout and checkboxes. m_DicDep holds the
 * same checkboxes by group and level key, so SelectedAccessLevels reads and writes through it, and
 * writing only affects boxes that already exist.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static App.Resources.StringTable;

namespace ParkingControls
{
    public class AccessLevelSelector : UserControl
    {
        /// <summary>
        /// The outer key is the group entry's A() value and the inner key the level entry's A()
        /// value. Both are added with Dictionary.Add, so a repeated key in either list throws
        /// ArgumentException while loading.
        /// </summary>
        private Dictionary<int, Dictionary<int, CheckBox>> m_DicDep;

        /// <summary>
        /// Write-only from outside; SetGroupBox reads it for the checkbox set of every group.
        /// </summary>
        public List<A.AccessLevel> AccessLevels
        {
            private get { return m_lstAL; }
            set { m_lstAL = value; }
        }

        /// <summary>
        /// Reading builds a fresh map each time; writing only ticks boxes, as SetData shows.
        /// </summary>
        public Dictionary<int, List<int>> SelectedAccessLevels
        {
            get { return GetData(); }
            set { SetData(value); }
        }

        public AccessLevelSelector(ToolTip tip)
        {
            InitializeComponent();

            m_DicDep = new Dictionary<int, Dictionary<int, CheckBox>>();

            Translate(tip);
        }

        public void Clear()
        {
            // Loop through the dictionary and remove all departments
            foreach (var department in m_DicDep)
            {
                department.Value.Clear(); // Clear the inner dictionary (ALs for each department)
            }

            // Clear the outer dictionary itself
            m_DicDep.Clear();

            // Clear any other UI elements if needed
            B.ControlHelper.A(panMain);
        }

        /// <summary>
        /// Groups are stacked 3 px apart starting at y = 3, with alternating backgrounds. For
        /// example, two groups of height 120 leave y at 3 + 123 + 123 = 249, which becomes
        /// panMain's height so the scrolling parent panel can reach the last group.
        /// </summary>
        public void LoadAccessLevels(List<A.AccessLevel> params_)
        {
            // Clear runs first so the new group keys can be added to m_DicDep without colliding
            // with earlier ones.
            Clear();

            B.ControlHelper.B(this);

            int y = 3;
            int w = panMain.Width;

            bool evenEntry = true;
            foreach(A.AccessLevel a in params_)
            {

                GroupBox gb = SetGroupBox(a, w, evenEntry);
                gb.Location = new Point(3, y);

                panMain.Controls.Add(gb);

                y += gb.Height + 3;

                evenEntry = !evenEntry;
            }

            panMain.Height = y;
            
            B.ControlHelper.b(this);
        }
        const int m_nAlStartTop = 34;
        private GroupBox SetGroupBox(A.AccessLevel param_, int w, bool evenEntry)
        {
            m_DicDep.Add(param_.A(), new Dictionary<int, CheckBox>());

            GroupBox gb = new GroupBox();
            gb.SuspendLayout();
            gb.Tag = param_.A();
            gb.BackColor = evenEntry? Color.White : Color.WhiteSmoke;
            gb.Text = param_.a();
            gb.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);

            TableLayoutPanel tbl = new TableLayoutPanel();
            tbl.SuspendLayout();
            // Ceiling of count / 3 for a three-column grid: 7 levels give 7 / 3 + 1 = 3 rows of 28
            // px, so the table is 84 px high.
            int nAlRows = AccessLevels.Count % 3 == 0 ? AccessLevels.Count / 3 : AccessLevels.Count / 3 + 1;
            tbl.ColumnCount = 3;
            tbl.RowCount = nAlRows;
            tbl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.333F));
            tbl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.333F));
            tbl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.333F));

            tbl.Location = new System.Drawing.Point(6, 26);
            tbl.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);

            for(int i = 0; i < nAlRows; ++i)
            {
                tbl.RowStyles.Add(new RowStyle(SizeType.Absolute, 28F))
;            }

            tbl.Size = new Size(w - 18, nAlRows * 28);

            int x = 3;
            int col = 0, row = 0;
            foreach(A.AccessLevel a in AccessLevels)
            {
                CheckBox cb = new CheckBox();
                cb.AutoSize = true;
                cb.Location = new Point(x, m_nAlStartTop);
                cb.Size = new Size(97, 23);
                cb.Text = a.a();
                cb.UseVisualStyleBackColor = true;
                // A level whose A() value is 0 is pre-checked and disabled in every group.
                cb.Checked = a.A() == 0;
                cb.Enabled = a.A() != 0;

                m_DicDep[param_.A()].Add(a.A(), cb);

                tbl.Controls.Add(cb, col, row);

                col++;
                if(col > 2)
                {
                    col = 0;
                    row++;

                    x = (col * 184) + 3;
                }
            }

            gb.Controls.Add(tbl);

            // Group height is the table height plus the top offset plus 2; with 3 rows that is 84
            // + 34 + 2 = 120.
            gb.Size = new Size(w - 6, tbl.Height + m_nAlStartTop + 2);
            tbl.Width = gb.Width - 12;
            
            return gb;
        }

        private void Translate(ToolTip param_)
        {
            lbTitle.Text = Parking_R2_Mgr.Resources.Lang.hdrDepALSetup;
            lbDepALsel.Text = Parking_R2_Mgr.Resources.Lang.selectALs;
        }

        /// <summary>
        /// A group appears only if at least one of its boxes is checked, because its list is
        /// created on the first checked box; groups with nothing checked are left out rather than
        /// mapped to an empty list.
        /// </summary>
        private Dictionary<int, List<int>> GetData()
        {
            Dictionary<int, List<int>> result = new Dictionary<int, List<int>>();

            foreach(var dep in m_DicDep)
            {
                int depid = dep.Key;

                bool fstep = false;
                foreach(var alitem in dep.Value)
                {
                    int alid = alitem.Key;
                    if(alitem.Value.Checked)
                    {
                        if (!fstep)
                        {
                            result.Add(depid, new List<int>());
                            fstep = true;
                        }

                        result[depid].Add(alid);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Only ever sets Checked to true, so boxes not named keep their state, and group or level
        /// keys without a checkbox are skipped.
        /// </summary>
        private void SetData(Dictionary<int, List<int>> dictionary)
        {
            B.ControlHelper.B(this);

            foreach (var item in dictionary)
            {
                int depId = item.Key;
                if (m_DicDep.ContainsKey(depId))
                {
                    foreach (int alId in item.Value)
                    {
                        if (m_DicDep[depId].ContainsKey(alId))
                        {
                            m_DicDep[depId][alId].Checked = true;
                        }
                    }
                }
            }

            B.ControlHelper.b(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panPreAL = new Panel();
            this.lbDepALsel = new Label();
            this.tabControl1_Page2 = new Panel();
            this.panMain = new Panel();
            this.lbTitle = new Label();
            this.panPreAL.SuspendLayout();
            this.tabControl1_Page2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panPreAL
            // 
            this.panPreAL.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.panPreAL.Controls.Add(this.lbDepALsel);
            this.panPreAL.Controls.Add(this.tabControl1_Page2);
            this.panPreAL.Controls.Add(this.lbTitle);
            this.panPreAL.Location = new System.Drawing.Point(0, 0);
            this.panPreAL.Name = GetString30();
            this.panPreAL.Size = new System.Drawing.Size(574, 388);
            this.panPreAL.TabIndex = 2;
            // 
            // lbDepALsel
            // 
            this.lbDepALsel.AutoSize = true;
            this.lbDepALsel.Font = new System.Drawing.Font(GetString27(), 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbDepALsel.Location = new System.Drawing.Point(3, 54);
            this.lbDepALsel.Name = GetString130();
            this.lbDepALsel.Size = new System.Drawing.Size(420, 19);
            this.lbDepALsel.TabIndex = 64;
            this.lbDepALsel.Text = GetString131();
            // 
            // tabControl1_Page2
            // 
            this.tabControl1_Page2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.tabControl1_Page2.AutoScroll = true;
            this.tabControl1_Page2.BackColor = System.Drawing.SystemColors.Control;
            this.tabControl1_Page2.Controls.Add(this.panMain);
            this.tabControl1_Page2.Location = new System.Drawing.Point(1, 76);
            this.tabControl1_Page2.Name = GetString115();
            this.tabControl1_Page2.Size = new System.Drawing.Size(572, 309);
            this.tabControl1_Page2.TabIndex = 63;
            // 
            // panMain
            // 
            this.panMain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panMain.BackColor = System.Drawing.SystemColors.Control;
            this.panMain.Location = new System.Drawing.Point(1, 1);
            this.panMain.Name = GetString132();
            this.panMain.Size = new System.Drawing.Size(570, 261);
            this.panMain.TabIndex = 0;
            // 
            // lbTitle
            // 
            this.lbTitle.AutoSize = true;
            this.lbTitle.Font = new System.Drawing.Font(GetString27(), 26.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbTitle.Location = new System.Drawing.Point(12, 4);
            this.lbTitle.Name = GetString133();
            this.lbTitle.Size = new System.Drawing.Size(457, 42);
            this.lbTitle.TabIndex = 62;
            this.lbTitle.Text = GetString134();
            // 
            // AccessLevelSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panPreAL);
            this.Font = new System.Drawing.Font(GetString27(), 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = GetString135();
            this.Size = new System.Drawing.Size(574, 388);
            this.panPreAL.ResumeLayout(false);
            this.panPreAL.PerformLayout();
            this.tabControl1_Page2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        private Panel panPreAL;
        private Label lbTitle;
        private Label lbDepALsel;
        private Panel tabControl1_Page2;
        private System.ComponentModel.IContainer components;
        private List<A.AccessLevel> m_lstAL;
        private Panel panMain;
    }
}
