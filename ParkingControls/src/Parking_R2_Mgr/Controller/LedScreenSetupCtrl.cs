/*
 * A controller that places an LED screen configuration editor on the base form, checks the URLs of
 * enabled entries, and writes the entries to the settings store. Setting ParkingNames loads one
 * panel entry per parking index, and that key set drives validation, change detection and saving.
 * SetLedScreen fills an entry, but prefers a copy that DeActivate remembered, so edits survive
 * leaving the page until WriteSettings clears them. Validity is computed in Init and again on each
 * panel edit, and OnValidityChanged is raised only when the result flips. IsChanged and
 * WriteSettings do nothing until Init has run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using LorvaTro.DAO;

using ParkingControls;


namespace Parking_R2_Mgr.Controller
{
    class LedScreenSetupCtrl : Net2MgrBase.Controller.I_Controller
    {
        SettingsStore m_settings;
        LedScreenConfigEditor m_panel;
        bool m_isValid;
        bool m_initialized;
        Form m_baseForm;
        Regex m_urlRegex;
        Dictionary<int, string> m_parkingNames;
        Dictionary<int, LedScreenConfigType> m_unsavedSettings;

        public event Net2MgrBase.Controller.BoolValueChangeHandler OnValidityChanged;

        public bool MustBeConcealed { get; set; }
        /// <summary>
        /// Replaces the key set that every later loop iterates, and reloads the panel with one
        /// entry per key.
        /// </summary>
        public Dictionary<int, string> ParkingNames
        {
            set
            {
                m_parkingNames = value;
                m_panel.LoadEntries(value);
            }
        }

        /// <summary>
        /// A remembered entry overrides the passed one. If that entry is null, or the passed one
        /// is, the panel entry is left as it is.
        /// </summary>
        public void SetLedScreen(int parkingIdx, LedScreenConfigType ledScreen)
        {
            if (m_unsavedSettings.ContainsKey(parkingIdx))
            {
                ledScreen = m_unsavedSettings[parkingIdx];
            }
            if (ledScreen != null)
            {
                m_panel.UpdateEntry(parkingIdx, ledScreen);
            }
        }

        public LedScreenSetupCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip)
        {
            m_settings = settings;

            m_panel = new LedScreenConfigEditor(tooltip);
            baseForm.Controls.Add(m_panel);
            m_baseForm = baseForm;
            // Every edit in the panel re-runs validation through HandleOnChange.
            m_panel.ConfigChanged += HandleOnChange;
            m_panel.Location = new Point(38, 68);
            m_panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_panel.Visible = false;

            m_urlRegex = new Regex(@"^https?:\/\/(?:www\.)?[-a-zA-Z0-9@:%._\+~#=]{1,256}\.[a-zA-Z0-9()]{1,6}\b(?:[-a-zA-Z0-9()@:%_\+.~#?&\/=]*)$");
            m_unsavedSettings = new Dictionary<int, LedScreenConfigType>();  // Remembering settings while the controller is deactivated, avoids parsing and validating the file for every change
        }

        public void Init()
        {
            m_initialized = true;
            // Seeds the last known validity so the first edit only raises an event if it changes
            // the result.
            m_isValid = GetValidness();
        }

        /// <summary>
        /// Two invalid edits in a row raise the event once, on the first.
        /// </summary>
        void HandleOnChange(object sender, EventArgs e)
        {
            bool isValid = GetValidness();
            if (isValid != m_isValid)
            {
                m_isValid = isValid;
                if (OnValidityChanged != null)
                    OnValidityChanged(this, isValid);
            }
        }

        /// <summary>
        /// Only enabled entries are checked, and their URLs are lowercased first. Null or disabled
        /// entries pass whatever their URL holds, and with no parking names everything is valid.
        /// </summary>
        bool GetValidness()
        {
            if (m_parkingNames != null)
            {
                foreach (int parkingIdx in m_parkingNames.Keys)
                {
                    LedScreenConfigType ledScreenSettings = m_panel.GetEntry(parkingIdx);
                    if (ledScreenSettings != null && ledScreenSettings.Enabled)
                    {
                        string url = ledScreenSettings.URL.ToLower();
                        if (!m_urlRegex.IsMatch(url))
                            return false;
                    }
                }
            }
            return true;
        }

        public void Activate()
        {
            m_panel.Visible = true;
        }

        /// <summary>
        /// Copies every panel entry, including null ones, so SetLedScreen later prefers these edits
        /// over the values passed to it.
        /// </summary>
        public void DeActivate()
        {
            // Remember unsaved changes, avoids parsing and validating the file for every change
            foreach (int parkingIdx in m_parkingNames.Keys)
            {
                LedScreenConfigType ledScreenSettings = m_panel.GetEntry(parkingIdx);
                m_unsavedSettings[parkingIdx] = ledScreenSettings;
            }
            m_panel.Visible = false;
        }

        public bool IsValid()
        {
            // A concealed controller always reports itself valid.
            return MustBeConcealed || m_isValid;
        }

        public bool IsChanged()
        {
            if (MustBeConcealed || !m_initialized || m_parkingNames == null)
                return false;

            foreach (int parkingIdx in m_parkingNames.Keys)
            {
                LedScreenConfigType ledScreenSettingsOrg = m_settings.ledScreenConfig(parkingIdx);
                LedScreenConfigType ledScreenSettingsNew = m_panel.GetEntry(parkingIdx);
                // A parking index with no stored config counts as a change even if its panel entry
                // is empty.
                if (ledScreenSettingsOrg == null || !ledScreenSettingsOrg.Equals(ledScreenSettingsNew))
                    return true;
            }
            return false;
        }

        public void WriteSettings()
        {
            if (!m_initialized)
                return;

            if (m_parkingNames != null && !MustBeConcealed)
            {
                // All stored LED settings are removed first, so only the indexes currently in the
                // panel with non-null entries remain after saving.
                m_settings.deleteLedScreenSettings();
                foreach (int parkingIdx in m_parkingNames.Keys)
                {
                    LedScreenConfigType ledScreenSettings = m_panel.GetEntry(parkingIdx);
                    if (ledScreenSettings != null)
                    {
                        m_settings.SetLedScreenConfig(parkingIdx, ledScreenSettings);
                    }
                }
            }
            // Runs even when concealed or when no names are set, once Init has run.
            m_unsavedSettings.Clear();  // Clear up after last save
        }
    }
}
