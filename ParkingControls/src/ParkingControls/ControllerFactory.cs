using System.Windows.Forms;
using B;

namespace ParkingControls
{
    internal class ControllerFactory : ControllerBase
    {
        /// <summary>
        /// Creates a new setup-screen controller on every call; no instance is cached or shared.
        /// </summary>
        private static Parking_R2_Mgr.Controller.MainParkingR2ConfigFormCtrl CreateConfigFormController()
        {
            return new Parking_R2_Mgr.Controller.MainParkingR2ConfigFormCtrl();
        }

        /// <summary>
        /// Starts the setup program on the data folder given as the first argument.
        /// </summary>
        [System.STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Parking_R2_Mgr.Controller.MainParkingR2ConfigFormCtrl.DataFolder = args.Length > 0 ? args[0] : ".";
            Application.Run(CreateConfigFormController().MainForm);
        }
    }
}
