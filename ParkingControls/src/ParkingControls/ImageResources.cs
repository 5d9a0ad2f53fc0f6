using App.Resources;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace ParkingControls
{
	[DebuggerNonUserCode]
	[CompilerGenerated]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
	internal class ImageResources
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager Resources
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					ResourceManager resourceManager = new ResourceManager(StringTable.GetString4(), typeof(ImageResources).Assembly);
					resourceMan = resourceManager;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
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

		internal static Bitmap Bitmap01
		{
			get
			{
				return (Bitmap)Resources.GetObject(StringTable.GetString5(), resourceCulture);
			}
		}

		internal static Bitmap Bitmap02
		{
			get
			{
				return (Bitmap)Resources.GetObject(StringTable.GetString6(), resourceCulture);
			}
		}

		internal static Bitmap Bitmap03
		{
			get
			{
				return (Bitmap)Resources.GetObject(StringTable.GetString7(), resourceCulture);
			}
		}

		internal static Bitmap Bitmap04
		{
			get
			{
				return (Bitmap)Resources.GetObject(StringTable.GetString8(), resourceCulture);
			}
		}

		internal static Bitmap Bitmap05
		{
			get
			{
				return (Bitmap)Resources.GetObject(StringTable.GetString9(), resourceCulture);
			}
		}

		internal static Icon Icon01
		{
			get
			{
				return (Icon)Resources.GetObject(StringTable.GetString0(), resourceCulture);
			}
		}

		internal static Bitmap Bitmap06
		{
			get
			{
				return (Bitmap)Resources.GetObject(StringTable.GetString10(), resourceCulture);
			}
		}

		internal static Bitmap Bitmap07
		{
			get
			{
				return (Bitmap)Resources.GetObject(StringTable.GetString11(), resourceCulture);
			}
		}

		internal static Bitmap Bitmap08
		{
			get
			{
				return (Bitmap)Resources.GetObject(StringTable.GetString12(), resourceCulture);
			}
		}

		internal static Icon Icon02
		{
			get
			{
				return (Icon)Resources.GetObject(StringTable.GetString13(), resourceCulture);
			}
		}

		internal static Bitmap Bitmap09
		{
			get
			{
				return (Bitmap)Resources.GetObject(StringTable.GetString14(), resourceCulture);
			}
		}

		internal static Bitmap Bitmap10
		{
			get
			{
				return (Bitmap)Resources.GetObject(StringTable.GetString15(), resourceCulture);
			}
		}

		internal static Bitmap Bitmap11
		{
			get
			{
				return (Bitmap)Resources.GetObject(StringTable.GetString16(), resourceCulture);
			}
		}

		internal static Bitmap Bitmap12
		{
			get
			{
				return (Bitmap)Resources.GetObject(StringTable.GetString17(), resourceCulture);
			}
		}

		internal static Bitmap Bitmap13
		{
			get
			{
				return (Bitmap)Resources.GetObject(StringTable.GetString18(), resourceCulture);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal ImageResources()
		{
		}
	}
}
