/*
 * A controller for report retention and email report settings that sits on the base form. Init
 * copies stored values into the panel, WriteSettings copies them back, and IsChanged compares the
 * two. An email report id of zero means the ticker is off, and a positive id is shown as the
 * ticker interval.
 */
using System.Windows.Forms;
using System.Drawing;

using ParkingControls;
 
 
namespace Parking_R2_Mgr.Controller
{
    class ReportSetupCtrl : Net2MgrBase.Controller.I_Controller
    {
        RetentionSettingsControl m_panel;
        SettingsStore m_settings;

        public bool MustBeConcealed { get; set; }

        public ReportSetupCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip)
        {
            m_settings = settings;

            m_panel = new RetentionSettingsControl(tooltip);
            baseForm.Controls.Add(m_panel);
            m_panel.Location = new Point(38, 68);
            m_panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_panel.Visible = false;
        }

        public void WriteSettings()
        { 

            // A concealed controller or a disabled ticker stores zero, which Init later reads as
            // ticker off.
            if (m_panel.IsTickerEnabled() && !MustBeConcealed)
            {
                m_settings.setEmailReportId(m_panel.GetTickerInterval());
            }
            else
            {
                m_settings.setEmailReportId(0);        
            }               
            
            // Written even when concealed, so the zero days that Init shows in that case are
            // saved.
            m_settings.setReportCreationPeriod(m_panel.GetLocalRetentionDays());
            m_settings.setReportEmailDailyTime(m_panel.GetRetentionTime());                      
        }

        public void Init()
        {
            if (m_settings.getEmailReportId() > 0)
            {
                m_panel.SetTickerInterval(m_settings.getEmailReportId());
                m_panel.SetTickerEnabled(true);
            }
            else
            {
                m_panel.SetTickerEnabled(false);    
            }

            // Concealment shows zero retention days instead of the stored period.
            m_panel.SetLocalRetentionDays(MustBeConcealed ? 0 :  m_settings.getReportCreationPeriod());
 
            m_panel.SetRetentionTime(m_settings.getReportEmailDailyTime());            
        }

        public void Activate()
        {
            m_panel.Visible = true;
        }

        public void DeActivate()
        {
            m_panel.Visible = false;
        }

        public bool IsValid()
        {
            return true;
        }

        public bool IsChanged()
        {
            bool changed = false;

            // Concealment hides all differences, even though WriteSettings still saves the days
            // and time.
            if (MustBeConcealed) 
                return false;

            if (m_panel.IsTickerEnabled())
            {
                // With the ticker on, a change means the interval differs from the stored id. With
                // it off, any non-zero stored id is a change.
                changed = m_settings.getEmailReportId() != m_panel.GetTickerInterval();
            }
            else
            {
                changed = m_settings.getEmailReportId() != 0;
            }
            
            // Times are compared by Hour and Min only, so other fields of the time value never
            // count as a change.
            changed = changed || m_settings.getReportEmailDailyTime().Hour != m_panel.GetRetentionTime().Hour ||
                                m_settings.getReportEmailDailyTime().Min != m_panel.GetRetentionTime().Min ||
                                m_settings.getReportCreationPeriod() != m_panel.GetLocalRetentionDays(); 

            return changed;
        }
    }
}
