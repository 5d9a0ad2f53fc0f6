using System.CodeDom.Compiler;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace ParkingControls
{
	[CompilerGenerated]
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.13.0.0")]
	internal sealed class AppSettings : ApplicationSettingsBase
	{
		private static AppSettings defaultInstance = (AppSettings)Synchronized(new AppSettings());

		public static AppSettings Default
		{
			get
			{
				return defaultInstance;
			}
		}

		public AppSettings()
		{
		}
	}
}
