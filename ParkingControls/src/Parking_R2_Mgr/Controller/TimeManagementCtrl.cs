/*
 * Edits the maximum presence time per department for each parking, stored as parking counter info
 * in a ParkingDataService under the store's database name. Assigning AllParkingDepartments builds
 * one panel row per parking index, prefilled with the minutes already stored. Each panel edit
 * marks the screen changed and rechecks validity. WriteSettings reads the current counter info,
 * overwrites the minutes of departments found in the panel and stores the result. While
 * ParkingServerIsRunning is set, rows are disabled and validity and writing are bypassed;
 * HandleNet2Connected records whether any department exists, which Activate reports to the user.
 */
using System;
using System.Collections.Generic;
using Net2MgrBase.Controller;
using log4net;
using System.Windows.Forms;
using Net2Base.Generic;
using System.Linq;
using LorvaTro.DAO;
using Parking_R2_Mgr.DAO;
using LorvaTro;
using Parking_R2_Mgr.Resources;
using ParkingControls;

namespace Parking_R2_Mgr.Controller
{
    class TimeManagementCtrl : I_Controller
    {
        private static readonly log4net.ILog m_logger = log4net.LogManager.GetLogger("TMC");

        /// <summary>
        /// Starts false, so the first CheckValidity that finds the rows valid raises
        /// OnValidityChanged(true).
        /// </summary>
        bool m_valid = false;
        /// <summary>
        /// Set by any panel edit and cleared only after a successful write. It is not compared with
        /// stored values, so editing back to the old value still counts as changed.
        /// </summary>
        bool m_someChanged = false;

        DepartmentTimeEditor m_panel;
        SettingsStore m_settings;
        ParkingDataService m_net2;
        /// <summary>
        /// Number of parkings last passed to AddCompanies; CheckValidity reads rows 0 through this
        /// count minus one.
        /// </summary>
        int m_numParkings;
        bool m_noDepartmentsFound;
        public event BoolValueChangeHandler OnValidityChanged;
        public event BoolValueChangeHandler OnActivityStartStop;

        public Dictionary<int, List<AccessLevel>> AllParkingDepartments
        {
            set
            {
                AddCompanies(value);
            }
        }

        Dictionary<int, string> m_parkingNames;
        /// <summary>
        /// Setting the names also passes them to the panel as row titles.
        /// </summary>
        public Dictionary<int, string> ParkingNames
        {
            get
            {
                return m_parkingNames;
            }
            set
            {
                m_parkingNames = value;
                m_panel.SetRowTitles(value);
            }
        }

        public bool ParkingServerIsRunning { private get;  set; }
        public bool MustBeConcealed { get; set; }

        public TimeManagementCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip, ParkingDataService net2)
        {
            m_panel = new DepartmentTimeEditor(tooltip);
            m_panel.AddChangedHandler(new EventHandler(HandleSomeChanged));
            m_settings = settings;
            baseForm.Controls.Add(m_panel);
            m_panel.Location = new System.Drawing.Point(38, 68);
            m_panel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            m_panel.Visible = false;
            m_net2 = net2;
        }

        public void Init()
        {
        }

        public void Activate()
        {
            m_logger.Debug("TimeManagementCtrl activated");
            m_panel.Show();
            // Rows can't be edited while the parking server runs, matching WriteSettings, which
            // skips writing then.
            m_panel.RowsEnabled = !ParkingServerIsRunning;

            if (m_noDepartmentsFound)
            {
                FlexibleMessageBox.Show(Parking_R2_Mgr.Resources.Lang.NoDepartmentsFound, Parking_R2_Mgr.Resources.Lang.hdrProblem);
            }
            CheckValidity();
        }

        public void DeActivate()
        {
            m_panel.Hide();
            m_logger.Debug("TimeManagementCtrl deactivated");
        }

        public bool IsChanged()
        {
            return m_someChanged;
        }



        void HandleSomeChanged(object sender, EventArgs e)
        {
            m_someChanged = true;
            CheckValidity();
        }

        private void CheckValidity()
        {
            bool valid = true;
            if (!ParkingServerIsRunning)
            {
                // Only enabled departments are checked; one enabled department with 0 or fewer
                // minutes makes the whole screen invalid. The break only leaves that parking's
                // list, and valid stays false through the remaining rows.
                for (int i = 0; i < m_numParkings; i++)
                {
                    List<DepartmentTimeManagement> lstDtm = m_panel.ReadRowTimes(i);
                    foreach (DepartmentTimeManagement dtm in lstDtm)
                    {
                        if (dtm.IsEnabled)
                        {
                            if (dtm.MaxAllowedTime.TotalMinutes <= 0)
                            {
                                valid = false;
                                break;
                            }
                        }
                    }
                }
            }
            if (valid != m_valid)
            {
                m_logger.DebugFormat("TimeManagementCtrl() -> Validity changed from: {0} to {1}", m_valid, valid);
                m_valid = valid;
                if (OnValidityChanged != null)
                {
                    OnValidityChanged(this, valid);
                }
            }
        }


        public bool IsValid()
        {
            // A running server makes the screen valid regardless of its rows.
            return m_valid || ParkingServerIsRunning;
        }

        /// <summary>
        /// Clears the flag without raising OnValidityChanged; the next CheckValidity that finds the
        /// rows valid raises true because the value differs.
        /// </summary>
        public void Invalidate()
        {
            m_valid = false;
            m_logger.Info("TimeManagementCtrl marked from externally as invalid");
        }

        public void WriteSettings()
        {
            try
            {
                if (!ParkingServerIsRunning)
                {
                    m_logger.Debug("TimeManagementCtrl written");
                    // Without a connection nothing is written and m_someChanged stays set, so the
                    // screen keeps reporting changes.
                    if (m_net2.IsConnected())
                    {
                        DictParkingCounterInfo dictPci = null;
                        dictPci = GetNewParkingCounterInfo();
                        
                        m_net2.SetPersistentItem(m_settings.DatabaseName, DictParkingCounterInfo.ClassName, dictPci);
                        m_someChanged = false;
                    }
                }
                else
                {
                    m_logger.Debug("TimeManagementCtrl() -> ignoring write because the service is running or the panel is not active");
                }
            }
            catch (Exception ex)
            {
                // A failure while reading or storing the counter info is shown in a message box
                // instead of propagating, and m_someChanged keeps its value.
                FlexibleMessageBox.Show("TimeManagementCtrl() -> Could not save the configuration!, Possible cause: " + ex.Message);
            }
        }


        /// <summary>
        /// Starts from the stored counter info, so each record's other fields are kept. Parkings
        /// are read by index 0 to Count-1, pairing dictPci[i] with panel row i, and departments are
        /// matched by id. The int cast truncates, so 90.7 minutes becomes 90. Departments with no
        /// panel entry keep their stored minutes and are only logged.
        /// </summary>
        DictParkingCounterInfo GetNewParkingCounterInfo()
        {
            DictParkingCounterInfo dictPci = m_net2.GetParkingCounterInfo(m_settings.DatabaseName);
            int count = dictPci.Count;
            for (int i = 0; i < count; i++)
            {
                List<DepartmentTimeManagement> lstDtm = m_panel.ReadRowTimes(i);
                foreach (ParkingCounterInfo pci in dictPci[i])
                {
                    DepartmentTimeManagement dtm = lstDtm.Find(x => x.DepartmentId == pci.DepartmentId);
                    if (dtm != null)
                    {
                        pci.MaxAllowedPresenceTimeInMinutes = (int)dtm.MaxAllowedTime.TotalMinutes;
                    }
                    else
                    {
                        string validityString = m_valid ? "Is valid" : "NOT valid";
                        m_logger.Info("The panel doesn't hold info (yet?) for department: " + pci.DepartmentName + ", m_valid: '" + validityString + "'");
                    }
                }
            }
            return dictPci;
        }


        void AddCompanies(Dictionary<int, List<AccessLevel>> dictCompanies)
        {
            if (OnActivityStartStop != null)
            {
                OnActivityStartStop(this, true);
            }
            // Recorded before the rows are built, so that CheckValidity covers exactly these
            // parkings.
            m_numParkings = dictCompanies.Count;
            Dictionary<int, List<DepartmentTimeManagement>> dictDtmByParkingIdx = AddInitialCompanies(dictCompanies);

            m_panel.Rows = dictDtmByParkingIdx;
            if (OnActivityStartStop != null)
            {
                OnActivityStartStop(this, false);
            }
        }

        /// <summary>
        /// For each parking index and department, looks up the stored record with the same
        /// department id. If there is no record for the parking or department, the time starts at 0
        /// minutes, which CheckValidity rejects if that department is enabled.
        /// </summary>
        Dictionary<int, List<DepartmentTimeManagement>> AddInitialCompanies(Dictionary<int, List<AccessLevel>> dictDepartmentNiiByParkingIdx)
        {
            Dictionary<int, List<DepartmentTimeManagement>> dictDtmByParkingIdx = new Dictionary<int, List<DepartmentTimeManagement>>();
            DictParkingCounterInfo dictPci = m_net2.GetParkingCounterInfo(m_settings.DatabaseName);

            foreach (KeyValuePair<int, List<AccessLevel>> kvp in dictDepartmentNiiByParkingIdx)
            {
                int parkingIdx = kvp.Key;
                List<DepartmentTimeManagement> departmentTimeManagements = new List<DepartmentTimeManagement>();
                
                foreach (AccessLevel departmentNii in kvp.Value)
                {
                    int maxAllowedTime = 0;
                    if (dictPci.ContainsKey(parkingIdx))
                    {
                        ParkingCounterInfo pci = dictPci[parkingIdx].FirstOrDefault(x => x.DepartmentId == departmentNii.Id);
                        if(pci != null)
                        {
                            maxAllowedTime = pci.MaxAllowedPresenceTimeInMinutes;
                        }
                    }
                    departmentTimeManagements.Add(new DepartmentTimeManagement(departmentNii.Id, departmentNii.Name, maxAllowedTime, parkingIdx));
                }

                dictDtmByParkingIdx.Add(parkingIdx, departmentTimeManagements);
            }
            return dictDtmByParkingIdx;
        }


        /// <summary>
        /// Queries departments on each connection; an empty result makes each later Activate show a
        /// no-departments message.
        /// </summary>
        public void HandleNet2Connected()
        {
            List<AccessLevel> lstCompanyNii = m_net2.GetDepartments();
            m_noDepartmentsFound = lstCompanyNii.Count == 0;
        }

    }
}
