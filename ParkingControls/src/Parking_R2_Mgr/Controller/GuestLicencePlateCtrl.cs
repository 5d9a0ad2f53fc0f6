/*
 * Edits the guest licence-plate settings, copying them between a GuestSettingsPanel and a
 * SettingsStore: a marker value, two timeouts, the selected marker and free-exit item, and the
 * auto-add and assign flags. Init loads the panel, IsChanged compares it with the store and
 * WriteSettings writes it back. Every panel edit re-runs CheckValidity, which raises
 * OnValidityChanged only when the result flips. While MustBeConcealed is set, the screen is always
 * valid, never counts as changed, and saving stores both flags as false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Net2MgrBase.Controller;
using log4net;
using Net2Base.Generic;
using ParkingControls;

namespace Parking_R2_Mgr.Controller
{
    public class GuestLicencePlateCtrl : I_Controller
    {
        GuestSettingsPanel m_panel;
        SettingsStore m_settings;
        /// <summary>
        /// Starts true, so the event first fires only when the screen turns invalid.
        /// </summary>
        bool m_valid = true;
        public bool MustBeConcealed { get; set; }
        public event BoolValueChangeHandler OnValidityChanged;


        /// <summary>
        /// Both write-only properties pass their list to the panel's SetFreeExitItems.
        /// </summary>
        public List<AccessLevel> AllAccessLevels
        {
            set
            {
                m_panel.SetFreeExitItems(value);
            }
        }

        public List<FreeExitItem> AllNet2UserFields
        {
            set
            {
                m_panel.SetFreeExitItems(value);
            }
        }

        public GuestLicencePlateCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip)
        {
            m_settings = settings;

            m_panel = new GuestSettingsPanel(tooltip);
            // Subscribed before the panel is ever shown, so every edit re-evaluates validity.
            m_panel.AddSettingsChanged(new EventHandler(HandleSomeChanged));
            baseForm.Controls.Add(m_panel);
            m_panel.Location = new System.Drawing.Point(38, 68);
            m_panel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            m_panel.Visible = false;
        }

        public void Activate()
        {
            m_panel.Visible = true;
            // Rechecked on each show, since MustBeConcealed may have changed while the panel was
            // hidden.
            CheckValidity();
        }

        public void DeActivate()
        {
            m_panel.Visible = false;

        }

        public bool IsValid()
        {
            return MustBeConcealed || m_valid;
        }
        
        void HandleSomeChanged(object sender, EventArgs e)
        {
            CheckValidity();
        }


        public void Init()
        {
            m_panel.SetMarkerValue(m_settings.GuestMarkerValue);
            m_panel.SetAutoAddGuestTimeout(m_settings.GuestAutoAddTimeout);
            m_panel.SetAddUserLpTimeout(m_settings.GuestAddUserLpTimeout);
            m_panel.SetSelectedMarker(m_settings.GuestSelectedMarker);
            m_panel.SetSelectedFreeExit(m_settings.GuestSelectedFreeExit);
            m_panel.SetAutoAddGuests(m_settings.AutoAddGuests);
            m_panel.SetAssignLp(m_settings.AssignLp);
        }



        public bool IsChanged()
        {
            if (MustBeConcealed)
            {
                return false;
            }
            return
                m_panel.GetMarkerValue() != m_settings.GuestMarkerValue
                || m_panel.GetAutoAddGuestTimeout() != m_settings.GuestAutoAddTimeout
                || m_panel.GetAddUserLpTimeout() != m_settings.GuestAddUserLpTimeout
                || m_panel.GetSelectedMarker() != m_settings.GuestSelectedMarker
                || m_panel.GetSelectedFreeExit() != m_settings.GuestSelectedFreeExit
                || m_panel.GetAutoAddGuests() != m_settings.AutoAddGuests
                || m_panel.GetAssignLp() != m_settings.AssignLp;
        }

        public void WriteSettings()
        {
            m_settings.GuestMarkerValue = m_panel.GetMarkerValue();
            m_settings.GuestAutoAddTimeout = m_panel.GetAutoAddGuestTimeout();
            m_settings.GuestAddUserLpTimeout = m_panel.GetAddUserLpTimeout();
            m_settings.GuestSelectedMarker = m_panel.GetSelectedMarker();
            m_settings.GuestSelectedFreeExit = m_panel.GetSelectedFreeExit();
            // When concealed, both flags are forced off in the store, while the other values are
            // still written from the panel.
            m_settings.AssignLp = MustBeConcealed ? false : m_panel.GetAssignLp();
            m_settings.AutoAddGuests = MustBeConcealed ? false : m_panel.GetAutoAddGuests();

        }


        private void CheckValidity()
        {
            // Valid when concealed, when a non-blank marker is entered, or when auto-add is off;
            // auto-add on with a marker of only spaces is invalid.
            bool valid = MustBeConcealed || !String.IsNullOrWhiteSpace(m_panel.GetMarkerValue()) || !m_panel.GetAutoAddGuests();
            if (valid != m_valid)
            {
                m_valid = valid;
                if (OnValidityChanged != null)
                {
                    OnValidityChanged(this, valid);
                }
            }
        }


    }
}
