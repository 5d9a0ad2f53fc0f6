using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorvaTro.DAO;
using Net2MgrBase.Controller;
using ParkingControls;
using Parking_R2_Mgr.DAO;

namespace Parking_R2_Mgr.Controller
{
    /// <summary>
    /// Controller for the licence-plate cameras page (Pro): cameras on, the image folder and how long images are
    /// kept, the camera server's port and credentials, the ignore times, the confidence threshold, the camera make,
    /// and per parking reader the camera that reads its plates. Stored as the service reads them (UseSsl,
    /// LogFolder, RetentionHours, ServerPort, ServiceUserName/Password, EntranceHoldoffSeconds, CardHoldoffSeconds,
    /// PollIntervalSeconds, ParkingAreaCount) and ACR_{ACU serial}_{IN|OUT}_{reader sub-address} = camera name.
    /// </summary>
    class CameraSettingsCtrl : I_Controller
    {
        const string CameraKeyFmt = "ACR_{0}_{1}_{2}";

        CameraSettingsPanel m_panel;
        SettingsStore m_settings;
        string m_parkings;
        string m_stored;

        public bool MustBeConcealed { get; set; }

        /// <summary>The parking page, whose entrance and exit readers get a camera row here.</summary>
        public ParkingAreaSetupCtrl ParkingAreas { private get; set; }

        public CameraSettingsCtrl(Form baseForm, SettingsStore settings, ToolTip tooltip)
        {
            m_settings = settings;
            m_panel = new CameraSettingsPanel(tooltip);
            baseForm.Controls.Add(m_panel);
            m_panel.Location = new Point(38, 68);
            m_panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_panel.Visible = false;
        }

        public void Init()
        {
            // the rows first: filling them selects the first camera make
            LoadCameras(m_settings.ControllerMap());
            m_panel.CameraType = m_settings.ParkingAreaCount();
            m_panel.AnprEnabled = m_settings.UseSsl();
            m_panel.ImageFolder = m_settings.LogFolder();
            m_panel.ImageRetainTime = m_settings.RetentionHours();
            m_panel.TcpPort = m_settings.ServerPort();
            m_panel.UserName = m_settings.ServiceUserName();
            m_panel.Password = m_settings.ServicePassword();
            m_panel.IgnoreTime = m_settings.EntranceHoldoffSeconds();
            m_panel.OppositeIgnoreTime = m_settings.CardHoldoffSeconds();
            m_panel.ConfidenceThreshold = m_settings.PollIntervalSeconds();
            m_stored = State();
        }

        /// <summary>
        /// One row per entrance and exit reader of the parkings, with its camera from the map. The reader of a
        /// device's "to" side is its sub-address 1, of the "from" side 2.
        /// </summary>
        void LoadCameras(Dictionary<string, string> cameraMap)
        {
            List<AcuCameraName> cameras = ParkingRows(cameraMap);
            m_parkings = Readers(cameras);
            m_panel.Cameras = cameras;
        }

        List<AcuCameraName> ParkingRows(Dictionary<string, string> cameraMap)
        {
            List<AcuCameraName> cameras = new List<AcuCameraName>();
            foreach (ParkingDeviceRecord device in ParkingAreas.ParkingDevices.SelectMany(p => p.Value))
            {
                foreach (bool entrance in new[] { true, false })
                {
                    KeyValuePair<int, string>? reader = ParkingSetupData.Reader(device, entrance);
                    if (reader.HasValue)
                    {
                        int subAddress = reader.Value.Value == device.ToReaderName ? 1 : 2;
                        string camera;
                        cameraMap.TryGetValue(string.Format(CameraKeyFmt, device.SerialNumber, entrance ? "IN" : "OUT", subAddress), out camera);
                        cameras.Add(new AcuCameraName() { AcuSerial = device.SerialNumber, SubAddress = subAddress, AcuName = reader.Value.Value,
                            CameraName = camera ?? "", IsEntranceCamera = entrance, InUse = camera != null });
                    }
                }
            }
            return cameras;
        }

        static string Readers(List<AcuCameraName> cameras)
        {
            return string.Join("|", cameras.Select(c => c.AcuSerial + "_" + c.SubAddress + "_" + c.IsEntranceCamera));
        }

        Dictionary<string, string> CameraMap()
        {
            return m_panel.Cameras.Where(c => c.InUse && !string.IsNullOrWhiteSpace(c.CameraName)).ToDictionary(
                c => string.Format(CameraKeyFmt, c.AcuSerial, c.IsEntranceCamera ? "IN" : "OUT", c.SubAddress), c => c.CameraName);
        }

        /// <summary>When the parking page's readers changed, the rows follow them, keeping the cameras already given.</summary>
        public void Activate()
        {
            if (Readers(ParkingRows(new Dictionary<string, string>())) != m_parkings)
            {
                // filling the rows selects the first camera make
                int cameraType = m_panel.CameraType;
                LoadCameras(CameraMap());
                m_panel.CameraType = cameraType;
            }
            m_panel.Visible = true;
        }

        public void DeActivate()
        {
            m_panel.Visible = false;
        }

        /// <summary>A concealed page never reports changes.</summary>
        public bool IsChanged()
        {
            return !MustBeConcealed && State() != m_stored;
        }

        public bool IsValid()
        {
            return true;
        }

        public void WriteSettings()
        {
            m_settings.UseSsl(m_panel.AnprEnabled);
            m_settings.ParkingAreaCount(m_panel.CameraType);
            m_settings.LogFolder(m_panel.ImageFolder);
            m_settings.RetentionHours(m_panel.ImageRetainTime);
            m_settings.ServerPort(m_panel.TcpPort);
            m_settings.ServiceUserName(m_panel.UserName);
            m_settings.ServicePassword(m_panel.Password);
            m_settings.EntranceHoldoffSeconds(m_panel.IgnoreTime);
            m_settings.CardHoldoffSeconds(m_panel.OppositeIgnoreTime);
            m_settings.PollIntervalSeconds(m_panel.ConfidenceThreshold);
            m_settings.ControllerMap(CameraMap());
            m_stored = State();
        }

        string State()
        {
            return string.Join("|", m_panel.AnprEnabled, m_panel.CameraType, m_panel.ImageFolder, m_panel.ImageRetainTime, m_panel.TcpPort,
                m_panel.UserName, m_panel.Password, m_panel.IgnoreTime, m_panel.OppositeIgnoreTime, m_panel.ConfidenceThreshold)
                + "|" + ParkingSetupData.EntriesText(CameraMap());
        }
    }
}
