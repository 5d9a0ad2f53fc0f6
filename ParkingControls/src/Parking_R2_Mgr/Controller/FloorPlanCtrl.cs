using System.Drawing;
using System.Windows.Forms;
using Net2MgrBase.Controller;
using ParkingControls;

namespace Parking_R2_Mgr.Controller
{
    /// <summary>
    /// Controller for the floor plan page (Pro): whether the floor plan widgets are shown to browsers, and the folder
    /// that holds the floor plans. Stored as NetworkEnabled and BaseFolder, as the service reads them.
    /// </summary>
    class FloorPlanCtrl : I_Controller
    {
        FloorPlanPanel m_panel;
        SettingsStore m_settings;

        public bool MustBeConcealed { get; set; }

        public FloorPlanCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip)
        {
            m_settings = settings;
            m_panel = new FloorPlanPanel(tooltip);
            baseForm.Controls.Add(m_panel);
            m_panel.Location = new Point(38, 68);
            m_panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_panel.Visible = false;
        }

        public void Init()
        {
            m_panel.SetFloorPlanEnabled(m_settings.NetworkEnabled());
            m_panel.SetBaseFolder(m_settings.BaseFolder());
        }

        public void Activate()
        {
            m_panel.Visible = true;
        }

        public void DeActivate()
        {
            m_panel.Visible = false;
        }

        /// <summary>A concealed page never reports changes.</summary>
        public bool IsChanged()
        {
            return !MustBeConcealed && (m_panel.IsFloorPlanEnabled() != m_settings.NetworkEnabled() || m_panel.GetBaseFolder() != m_settings.BaseFolder());
        }

        public bool IsValid()
        {
            return true;
        }

        public void WriteSettings()
        {
            m_settings.NetworkEnabled(m_panel.IsFloorPlanEnabled());
            m_settings.BaseFolder(m_panel.GetBaseFolder());
        }
    }
}
