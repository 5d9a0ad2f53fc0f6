using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Net2MgrBase.Controller;
using ParkingControls;
using Parking_R2_Mgr.DAO;

namespace Parking_R2_Mgr.Controller
{
    /// <summary>
    /// Controller for the web operators page: whether browsers may use the parking at all, and per operator of the
    /// access-control server and per department, the rights to see the counters, allow a passing, adjust a counter
    /// and manage users (Pro). Stored as the service reads them: R_{operator}_{adjust T|F}_{passing T|F}_{users T|F}_{department}
    /// = department id, one key for each department the operator sees (the department closes the key, so that two
    /// departments with the same rights get two keys); the web clients switch is ReadDataEnabled.
    /// </summary>
    class OperatorRightsCtrl : I_Controller
    {
        const string RightsKeyFmt = "R_{0}_{1}_{2}_{3}_{4}";

        OperatorRightsControl m_panel;
        SettingsStore m_settings;
        ParkingDataService m_net2;
        Dictionary<int, OperatorInfo> m_operators;
        string m_stored;

        public bool MustBeConcealed { get; set; }

        /// <summary>The user management right is a Pro feature: below that level its boxes cannot be ticked.</summary>
        public bool UserManagementAllowed { private get; set; }

        public OperatorRightsCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip, ParkingDataService net2)
        {
            m_settings = settings;
            m_net2 = net2;
            m_panel = new OperatorRightsControl(tooltip);
            baseForm.Controls.Add(m_panel);
            m_panel.Location = new Point(38, 68);
            m_panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_panel.Visible = false;
        }

        /// <summary>The operators come from the access-control server, their rights from the settings.</summary>
        public void Init()
        {
            Dictionary<string, bool[]> stored = new Dictionary<string, bool[]>();
            foreach (KeyValuePair<string, string> entry in m_settings.RelaySettings())
            {
                string[] parts = entry.Key.Split('_');
                stored[parts[1] + "_" + entry.Value] = new[] { IsSet(parts, 2), IsSet(parts, 3), IsSet(parts, 4) };
            }
            List<AccessLevel> departments = m_net2.GetDepartments();
            m_operators = new Dictionary<int, OperatorInfo>();
            foreach (DataRow row in new B.OperatorGateway(m_net2).OperatorRows().Tables[0].Rows)
            {
                OperatorInfo op = new OperatorInfo() { OperatorID = Convert.ToInt32(row[0]), OperatorName = Convert.ToString(row[1]) };
                foreach (AccessLevel department in departments)
                {
                    bool[] rights;
                    op.AllDepartmentRights[department.Id] = stored.TryGetValue(op.OperatorID + "_" + department.Id, out rights)
                        ? new DepartmentRights(department.Id, department.Name, rights[1], rights[0], true, rights[2])
                        : new DepartmentRights(department.Id, department.Name);
                }
                m_operators.Add(op.OperatorID, op);
            }
            m_panel.IsEditable = UserManagementAllowed;
            m_panel.LoadOperators(m_operators);
            m_panel.AllowWebClients = m_settings.ReadDataEnabled();
            m_stored = State();
        }

        static bool IsSet(string[] parts, int index)
        {
            return parts.Length > index && parts[index].Equals("T", StringComparison.InvariantCultureIgnoreCase);
        }

        static string TF(bool value)
        {
            return value ? "T" : "F";
        }

        /// <summary>The panel changes the operators' rights in place.</summary>
        Dictionary<string, string> Entries()
        {
            Dictionary<string, string> entries = new Dictionary<string, string>();
            foreach (OperatorInfo op in m_operators.Values)
            {
                foreach (DepartmentRights dr in op.AllDepartmentRights.Values)
                {
                    Rights r = dr.Rights;
                    if (r.ViewValues || r.AllowPassing || r.AdjustCounter || r.UserManagement)
                    {
                        entries.Add(string.Format(RightsKeyFmt, op.OperatorID, TF(r.AdjustCounter), TF(r.AllowPassing),
                            TF(r.UserManagement && UserManagementAllowed), dr.DepartmentID), dr.DepartmentID.ToString());
                    }
                }
            }
            return entries;
        }

        public void Activate()
        {
            m_panel.Visible = true;
        }

        public void DeActivate()
        {
            m_panel.Visible = false;
        }

        public bool IsChanged()
        {
            return State() != m_stored;
        }

        public bool IsValid()
        {
            return true;
        }

        public void WriteSettings()
        {
            m_settings.RelaySettings(Entries());
            m_settings.ReadDataEnabled(m_panel.AllowWebClients);
            m_stored = State();
        }

        string State()
        {
            return m_panel.AllowWebClients + "|" + ParkingSetupData.EntriesText(Entries());
        }
    }
}
