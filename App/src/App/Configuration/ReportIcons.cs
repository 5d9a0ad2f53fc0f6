using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using App.Keys;

namespace App.Configuration
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
	[DebuggerNonUserCode]
	internal class ReportIcons
	{
		private static System.Resources.ResourceManager resourceManager;

		private static System.Globalization.CultureInfo resourceCulture;

		internal ReportIcons()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager Resources
		{
			get
			{
				if (resourceManager == null)
				{
					resourceManager = new System.Resources.ResourceManager(StringTable.GetEntry17(), typeof(ReportIcons).Assembly);
				}
				return resourceManager;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		internal static System.Drawing.Bitmap IconPrimary()
		{
			return (System.Drawing.Bitmap)Resources.GetObject(StringTable.GetEntry18(), resourceCulture);
		}

		internal static System.Drawing.Bitmap IconSecondary()
		{
			return (System.Drawing.Bitmap)Resources.GetObject(StringTable.GetEntry19(), resourceCulture);
		}

		internal static System.Drawing.Bitmap IconTertiary()
		{
			return (System.Drawing.Bitmap)Resources.GetObject(StringTable.GetEntry20(), resourceCulture);
		}

		internal static System.Drawing.Bitmap IconQuaternary()
		{
			return (System.Drawing.Bitmap)Resources.GetObject(StringTable.GetEntry21(), resourceCulture);
		}

		internal static System.Drawing.Bitmap IconQuinary()
		{
			return (System.Drawing.Bitmap)Resources.GetObject(StringTable.GetEntry22(), resourceCulture);
		}

		internal static System.Drawing.Bitmap IconSenary()
		{
			return (System.Drawing.Bitmap)Resources.GetObject(StringTable.GetEntry23(), resourceCulture);
		}

		internal static System.Drawing.Bitmap IconSeptenary()
		{
			return (System.Drawing.Bitmap)Resources.GetObject(StringTable.GetEntry24(), resourceCulture);
		}

		internal static System.Drawing.Bitmap IconOctonary()
		{
			return (System.Drawing.Bitmap)Resources.GetObject(StringTable.GetEntry25(), resourceCulture);
		}

		internal static System.Drawing.Bitmap IconNonary()
		{
			return (System.Drawing.Bitmap)Resources.GetObject(StringTable.GetEntry26(), resourceCulture);
		}
	}
}
