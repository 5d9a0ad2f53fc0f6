/*
 * Shows a panel on the base form for configuring ICP CON modules and saves the chosen modules to a
 * settings store. Init loads the enable flag, the module definitions and the stored modules into
 * the panel. IsChanged compares the panel against the stored list. WriteSettings saves each module
 * as a key of type, IP and port, with the module name as the value, and ReadICPConModules parses
 * those keys back. Every change event on the panel recomputes whether its Add action is enabled.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Modbus.Icpcon;
using Net2MgrBase.Controller;
using Parking_R2_Mgr.DAO;
using NetworkUtils;
using ParkingControls;

namespace Parking_R2_Mgr.Controller {
    public class ICPConSelectionCtrl : I_Controller {
        /// <summary>
        /// Port used for a stored key that has no port segment.
        /// </summary>
        private const int IcpConPortNumber = 502;

        private IcpConPanel m_panel;

        private readonly IcpconDefs m_allModuleDefs = new IcpconDefs();
        private SettingsStore m_settings;
        public List<MgrICPConModule> AllICPConModules => m_panel.GetModules();

        public bool MustBeConcealed { get; set; }

        public ICPConSelectionCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip) {
            m_settings = settings;
            m_panel = new IcpConPanel(tooltip);
            baseForm.Controls.Add(m_panel);
            m_panel.AddChangedHandler(HandleOnChange);
            m_panel.Location = new Point(38, 68);
            m_panel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                | AnchorStyles.Left) | AnchorStyles.Right));
            // The panel stays hidden until Activate is called.
            m_panel.Visible = false;
        }

        public void Activate() {
            m_panel.Visible = true;
        }

        public void DeActivate() {
            m_panel.Visible = false;
        }

        public void Init() {
            m_panel.SetEnableChecked(m_settings.GetIcpConUsed());
            m_panel.SetIcpConDefs(m_allModuleDefs);
            m_panel.SetModules(GetSelectedICPConModules());
        }

        public bool IsChanged() {
            List<MgrICPConModule> lstCurMods = m_panel.GetModules();
            List<MgrICPConModule> lstSelectedMods = GetSelectedICPConModules();
            // A different count or a different enable flag is reported as a change without
            // comparing modules.
            if (lstCurMods.Count != lstSelectedMods.Count
                || m_panel.IsEnableChecked() != m_settings.GetIcpConUsed())
                return true;

            // A module matches on name, IP and module type only, so a change to the port alone is
            // not reported here.
            foreach (MgrICPConModule mod in lstCurMods) {
                if (lstSelectedMods.FirstOrDefault(x => x.ModuleName.Equals(mod.ModuleName)
                        && x.IPAddress.Equals(mod.IPAddress)
                        && x.ICPConInfo.IcpconModuleType == mod.ICPConInfo.IcpconModuleType) == null)
                    return true;
            }
            return false;
        }

        public bool IsValid() {
            return true;
        }

        public void WriteSettings() {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            // When the feature is disabled, an empty dictionary is saved, which replaces the
            // stored module list.
            if (m_panel.IsEnableChecked()) {
                foreach (MgrICPConModule mod in m_panel.GetModules()) {
                    // For example, type value 3 with port 502 gives "IcpMod_3_<ip>_502". Two
                    // modules with the same type, IP and port produce the same key, and
                    // Dictionary.Add throws on it.
                    string key = string.Format("IcpMod_{0}_{1}_{2}", (int)mod.ICPConInfo.IcpconModuleType,
                            mod.IPAddress, mod.PortNumber);
                    string value = mod.ModuleName;
                    dict.Add(key, value);
                }
            }

            m_settings.SetIcpConUsed(m_panel.IsEnableChecked());
            m_settings.SetIcpConConfiguredList(dict);
        }

        /// <summary>
        /// Decides whether the panel's Add action is enabled, based on the module name, IP and port
        /// currently entered.
        /// </summary>
        private bool DetermineValidness() {
            // With the feature disabled, the entry fields are not checked.
            if (!m_panel.IsEnableChecked())
                return true;

            string modName = m_panel.GetModuleName();
            string ipAddress = m_panel.GetIpAddress();
            int portNumber = m_panel.GetPortNumber();

            // Both fields empty counts as valid. Only one of them filled, or an IP that
            // IPValidator rejects, counts as invalid.
            if (string.IsNullOrEmpty(modName) && string.IsNullOrEmpty(ipAddress))
                return true;
            if (string.IsNullOrEmpty(modName) || string.IsNullOrEmpty(ipAddress)
                || !IPValidator.IsValidIP(ipAddress))
                return false;

            List<MgrICPConModule> existingIcpConModules = m_panel.GetModules();
            // A new entry is rejected if it reuses an existing module name, or an existing IP and
            // port pair.
            if (existingIcpConModules.FirstOrDefault(x => x.ModuleName.Equals(modName)) != null)
                return false;
            if (existingIcpConModules.FirstOrDefault(x => x.IPAddress.Equals(ipAddress)
                    && x.PortNumber == portNumber) != null)
                return false;

            return true;
        }

        private void HandleOnChange(object sender, EventArgs e) {
            m_panel.SetAddEnabled(DetermineValidness());
        }

        private List<MgrICPConModule> GetSelectedICPConModules() {
            List<MgrICPConModule> lstMod = new List<MgrICPConModule>();
            ReadICPConModules(lstMod);
            return lstMod;
        }

        private void ReadICPConModules(List<MgrICPConModule> lstMod) {
            foreach (KeyValuePair<string, string> entry in m_settings.GetIcpConConfiguredList()) {
                // Token 0 is the "IcpMod" prefix, token 1 the numeric module type, token 2 the IP
                // and token 3 the optional port. The name lives in the value, so underscores in it
                // do not affect parsing.
                string[] tokens = entry.Key.Split('_');

                // int.Parse throws if the type segment is not numeric.
                IcpconModuleTypes type = (IcpconModuleTypes)int.Parse(tokens[1]);
                string ipAddress = tokens[2];
                int portNumber = (tokens.Length > 3) ? int.Parse(tokens[3]) : IcpConPortNumber;
                string modName = entry.Value;

                MgrICPConModule mod = new MgrICPConModule(m_allModuleDefs.GetModuleInfoByType(type))
                {
                    IPAddress = ipAddress, ModuleName = modName, PortNumber = portNumber
                };

                lstMod.Add(mod);
            }
        }
    }
}
