/*
 * Keeps the per-department choice of access levels in an AccessLevelSelector panel in step with a
 * SettingsStore data map, where each chosen level is one entry with a key of the form
 * "DAL_{department}_{index}". Assigning AllDepartmentsWithUserManagement reloads the panel. It
 * then restores the selection from a captured copy, or from the stored map if no copy exists yet.
 * DeActivate captures the selection when the panel hides. IsChanged and WriteSettings read the
 * live panel while it is visible and the captured copy otherwise. Init does nothing; Activate
 * marks the control initialized, and until then IsChanged reports false and WriteSettings writes
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Net2MgrBase.Controller;
using Parking_R2_Mgr.DAO;
using log4net;
using LorvaTro.DAO;
using LorvaTro;
using ParkingControls;

namespace Parking_R2_Mgr.Controller
{
    class DepartmentAccessLevelRelationCtrl : I_Controller
    {
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger("DARC");

        AccessLevelSelector m_panel;
        SettingsStore m_settings;

        /// <summary>
        /// Copy of the panel selection taken when the screen is left or reloaded, so it survives while the
        /// panel is hidden and is reused if the department list is reloaded.
        /// </summary>
        Dictionary<int, List<int>> m_dictDepAlRel;
        /// <summary>
        /// Clone of the last list loaded into the panel, which IsSame compares against so that an
        /// identical list does not reload it; null until the first load.
        /// </summary>
        List<AccessLevel> m_lstAls;
        public event BoolValueChangeHandler OnValidityChanged;
        /// <summary>
        /// Raised with true before and with false after the panel is reloaded with a new
        /// access-level list.
        /// </summary>
        public event BoolValueChangeHandler OnActivityStartStop;

        /// <summary>
        /// Write-only; each assignment goes through AddCurrentAccessLevels, which skips the reload
        /// when the list matches the previous one entry for entry.
        /// </summary>
        public List<AccessLevel> AllDepartmentsWithUserManagement
        {
            set
            {
                AddCurrentAccessLevels(value);
            }
        }
        public List<AccessLevel> AllKnownAccessLevels
        {
            set
            {
                m_panel.AccessLevels = value;
            }
        }

        public bool IsInitialized { get; set; }
        public bool MustBeConcealed { get; set; }


        /// <summary>
        /// Creates the selector hidden on the given form, at a fixed position and anchored on all
        /// four sides so it resizes with the form; Activate shows it.
        /// </summary>
        public DepartmentAccessLevelRelationCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip)
        {
            m_panel = new AccessLevelSelector(tooltip);
            m_settings = settings;
            baseForm.Controls.Add(m_panel);
            m_panel.Location = new System.Drawing.Point(38, 68);
            m_panel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            m_panel.Visible = false;
        }

        public void Init()
        {
        }


        public void Activate()
        {
            // Set here rather than in Init, so the settings are only compared or written once this
            // screen has actually been opened.
            IsInitialized = true;
            m_panel.Show();
            if (OnValidityChanged != null)
            {
                // Reports valid every time it is shown; nothing on this panel is rejected.
                OnValidityChanged(this, true);
            }

        }

        public void DeActivate()
        {
            m_panel.Hide();
            // Taken after hiding so that IsChanged and WriteSettings still have the selection
            // while Visible is false.
            m_dictDepAlRel = m_panel.SelectedAccessLevels;
        }

        public bool IsChanged()
        {
            // A screen that was never opened, or is concealed, never counts as changed.
            if (!IsInitialized || MustBeConcealed)
            {
                return false;
            }

            Dictionary<int, List<int>> dictDepAlRel = m_panel.Visible ? m_panel.SelectedAccessLevels : m_dictDepAlRel;

            Dictionary<int, List<int>> dictSetDepAlRel = GetDepartmentAccessLevelRelationFromSettings();

            // Compares per department as sets, so the order of levels is ignored: panel {7:[3,9]}
            // against stored {7:[9,3]} is unchanged, while {7:[3]} differs on the count check.
            if (dictDepAlRel.Count != dictSetDepAlRel.Count)
            {
                return true;
            }
            foreach (KeyValuePair<int, List<int>> kvp in dictDepAlRel)
            {
                if (!dictSetDepAlRel.ContainsKey(kvp.Key))
                {
                    return true;
                }
                if (kvp.Value.Count != dictSetDepAlRel[kvp.Key].Count)
                {
                    return true;
                }
                foreach (int an in kvp.Value)
                {
                    if (!dictSetDepAlRel[kvp.Key].Contains(an))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsValid()
        {
            if(!IsInitialized || MustBeConcealed)
            {
                m_logger.Debug("DepartmentAccessLevelRelationCtrl is NOT initialized or may not be shown..");
            }

            // True once initialized or while concealed; the debug line is logged in either of the
            // cases where initialization is missing or the panel is concealed.
            return IsInitialized || MustBeConcealed;

        }

        public void WriteSettings()
        {
            if (!IsInitialized)
            {
                m_logger.Debug("DepartmentAccessLevelRelationCtrl is NOT initialized so nothing is written..");
                return;
            }

            // When hidden and concealed, an empty map is written, so no relations are stored. When
            // hidden otherwise, the copy captured by DeActivate is written.
            Dictionary<int, List<int>> dictDepAlRel = 
                m_panel.Visible ? 
                m_panel.SelectedAccessLevels
                : 
                MustBeConcealed ? 
                    new Dictionary<int,List<int>>()
                    : 
                    m_dictDepAlRel;

            Dictionary<string, string> dictDal = new Dictionary<string, string>();

            // Example: department 7 with levels 3 and 9 gives "DAL_7_0"="3" and "DAL_7_1"="9". The
            // index restarts at 0 for each department, so keys never collide.
            string keyFormat = "DAL_{0}_{1}";   //{0} = departmentId, {1} = departmentAccessLevelsCountIdx; 

            foreach (KeyValuePair<int, List<int>> kvp in dictDepAlRel)
            {
                int departmentAccessLevelsCountIdx = 0;
                int departmentId = kvp.Key;
                foreach (int al in kvp.Value)
                {
                    string key = string.Format(keyFormat, departmentId, departmentAccessLevelsCountIdx++);
                    string value = al.ToString();
                    dictDal.Add(key, value);
                }
            }
            m_settings.SetDataMap(dictDal);
        }

        /// <summary>
        /// Equal only when both lists have the same length and every position passes IsIdenticalTo,
        /// so a reordered list counts as different and reloads the panel.
        /// </summary>
        bool IsSame(List<AccessLevel> lstNewNI)
        {
            if (m_lstAls == null || m_lstAls.Count != lstNewNI.Count)
            {
                return false;
            }

            for(int i = 0; i < lstNewNI.Count; i++)
            {
                if(!lstNewNI[i].IsIdenticalTo(m_lstAls[i]))
                {
                    return false;
                }
            }
            return true;
        }

        List<AccessLevel> CloneListNI(List<AccessLevel> lstOrgNI)
        {
            List<AccessLevel> lst = new List<AccessLevel>();

            foreach (AccessLevel ni in lstOrgNI)
            {
                lst.Add(ni.Clone());
            }

            return lst;
        }

        void AddCurrentAccessLevels(List<AccessLevel> lstAls)
        {
            if (IsSame(lstAls))
            {
                return;
            }

            if (OnActivityStartStop != null)
            {
                OnActivityStartStop(this, true);
            }
            // Captures edits on the visible panel before LoadAccessLevels replaces its content.
            // This is skipped on the first load, when nothing has been loaded yet.
            if (m_panel.Visible && m_lstAls != null)
            {
                m_dictDepAlRel = m_panel.SelectedAccessLevels;
            }
            m_lstAls = CloneListNI(lstAls);
            m_panel.LoadAccessLevels(lstAls);
            // With no captured copy, the stored map becomes the initial selection.
            if (m_dictDepAlRel == null)
            {
                m_panel.SelectedAccessLevels = GetDepartmentAccessLevelRelationFromSettings();
            }
            else
            {
                m_panel.SelectedAccessLevels = m_dictDepAlRel;
            }

            if (OnActivityStartStop != null)
            {
                OnActivityStartStop(this, false);
            }
        }

        /// <summary>
        /// Reverses the WriteSettings key format: the department id is the second "_"-separated
        /// part of the key, and the value is one access-level id. For example, "DAL_7_1"="9" adds 9
        /// to department 7. int.Parse throws on a key or value not in that form.
        /// </summary>
        Dictionary<int, List<int>> GetDepartmentAccessLevelRelationFromSettings()
        {
            Dictionary<int, List<int>> dictDepAlRel = new Dictionary<int, List<int>>();

            foreach(KeyValuePair<string, string> kvp in m_settings.GetDataMap())
            {
                int departmentId = int.Parse(kvp.Key.Split('_')[1]);
                int accessLevelId = int.Parse(kvp.Value);
                if (!dictDepAlRel.ContainsKey(departmentId))
                {
                    dictDepAlRel.Add(departmentId, new List<int>());
                }
                dictDepAlRel[departmentId].Add(accessLevelId);
            }

            return dictDepAlRel;
        }
    }
}
