/*
 * Edits the global parking rules held in a SettingsStore: access-blocking delays, exit limits,
 * relay energize times, anti-passback, hold-offs and whether unregulated users are always
 * admitted. Init copies each stored value into an EntranceRegulationPanel, IsChanged compares the
 * panel against the store field by field, and WriteSettings copies the values back. Init has to
 * run before IsChanged, since until then the panel holds its own initial values rather than the
 * stored ones. The always-access flag is not a plain setting but the first parseable entry of the
 * stored unknown-license actions list.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Net2MgrBase.Controller;
using log4net;
using Net2Base.Generic;
using LorvaTro;
using ParkingControls;

namespace Parking_R2_Mgr.Controller
{
    class GlobalParkingsSettingsCtrl : I_Controller
    {
        EntranceRegulationPanel m_panel;
        SettingsStore m_settings;

        public bool MustBeConcealed { get; set; }

        /// <summary>
        /// The panel is created hidden on the given form, at a fixed spot and anchored on all
        /// sides; Activate and DeActivate only show and hide it.
        /// </summary>
        public GlobalParkingsSettingsCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip)
        {
            m_panel = new EntranceRegulationPanel(tooltip);
            m_settings = settings;
            baseForm.Controls.Add(m_panel);
            m_panel.Location = new System.Drawing.Point(38, 68);
            m_panel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            m_panel.Visible = false;
        }

        public void Activate()
        {
            //  nothing special...
            m_panel.Show();

        }

        public void DeActivate()
        {
            //  nothing special...
            m_panel.Hide();
        }

        public void Init()
        {
            m_panel.BlockAccessDelay = m_settings.GetBlockAccessDelay();
            m_panel.BlockAccessAfterLeave = m_settings.GetBlockAccessAfterLeave();
            m_panel.ProhibitMultipleExits = m_settings.GetProhibitMultipleExits();
            m_panel.ProhibitExitsDelay = m_settings.GetProhibitExitsDelay();
            m_panel.Relay1EnergizeTime = m_settings.GetRelay1EnergizeTime();
            m_panel.Relay2EnergizeTime = m_settings.GetRelay2EnergizeTime();
            m_panel.AlwaysAccess = GetGrantUnregulatedUsersAccessFromSettings();
            m_panel.AntiPassBackEnabled = m_settings.GetAntiPassBackEnabled();
            m_panel.AntiPassBackStrict = m_settings.GetAntiPassBackStrict();
            m_panel.SameUserHoldoff = m_settings.GetSameUserHoldoff();
            m_panel.Net2EntryHoldoff = m_settings.GetNet2EntryHoldoff();
        }

        public bool IsChanged()
        {
            // Parsed once up front because this value comes from scanning a list rather than from
            // a single getter.
            bool grantUnregdUsers = GetGrantUnregulatedUsersAccessFromSettings();
            return
                m_panel.Relay2EnergizeTime != m_settings.GetRelay2EnergizeTime()
                ||
                m_panel.Relay1EnergizeTime != m_settings.GetRelay1EnergizeTime()
                ||
                m_panel.BlockAccessAfterLeave != m_settings.GetBlockAccessAfterLeave()
                ||
                m_panel.BlockAccessDelay != m_settings.GetBlockAccessDelay()
                ||
                m_panel.ProhibitMultipleExits != m_settings.GetProhibitMultipleExits()
                ||
                m_panel.ProhibitExitsDelay != m_settings.GetProhibitExitsDelay()
                ||
                m_panel.AlwaysAccess != grantUnregdUsers
                ||
                m_panel.AntiPassBackEnabled != m_settings.GetAntiPassBackEnabled()
                ||
                m_panel.AntiPassBackStrict != m_settings.GetAntiPassBackStrict()
                ||
                m_panel.SameUserHoldoff != m_settings.GetSameUserHoldoff()
                ||
                m_panel.Net2EntryHoldoff != m_settings.GetNet2EntryHoldoff();
        }

        /// <summary>
        /// No field on this panel is rejected, so this screen never blocks saving.
        /// </summary>
        public bool IsValid()
        {
            return true;
        }

        public void WriteSettings()
        {
            m_settings.SetProhibitMultipleExits(m_panel.ProhibitMultipleExits);
            m_settings.SetProhibitExitsDelay(m_panel.ProhibitExitsDelay);
            m_settings.SetBlockAccessDelay(m_panel.BlockAccessDelay);
            m_settings.SetBlockAccessAfterLeave(m_panel.BlockAccessAfterLeave);
            m_settings.SetRelay1EnergizeTime(m_panel.Relay1EnergizeTime);
            m_settings.SetRelay2EnergizeTime(m_panel.Relay2EnergizeTime);
            m_settings.SetSameUserHoldoff(m_panel.SameUserHoldoff);
            m_settings.SetNet2EntryHoldoff(m_panel.Net2EntryHoldoff);

            m_settings.SetAntiPassBackEnabled(m_panel.AntiPassBackEnabled);
            m_settings.SetAntiPassBackStrict(m_panel.AntiPassBackStrict);

            // Replaces the unknown-license actions with a single "true" or "false" entry, which
            // GetGrantUnregulatedUsersAccessFromSettings reads back as the first parseable entry.
            List<string> lst = new List<string>();
            lst.Add(m_panel.AlwaysAccess ? "true" : "false");
            m_settings.SetUnknownLicenseActions(lst);
        }


        /// <summary>
        /// Scans the first NumUnknownLicenseActions entries and returns the first one that
        /// bool.TryParse accepts; for example, ["x", "False", "true"] gives false from the second
        /// entry. Returns false when nothing parses or the count is 0. The i &lt; settingVal.Count
        /// test stops a count larger than the list from indexing past its end.
        /// </summary>
        bool GetGrantUnregulatedUsersAccessFromSettings()
        {
            List<string> settingVal = m_settings.GetUnknownLicenseActions();
            for (int n = m_settings.NumUnknownLicenseActions, i = 0; i < n; i++)
            {
                if (i < settingVal.Count && bool.TryParse(settingVal[i], out bool val))
                {
                    return val;
                }
            }
            return false;
        }

    }
}
