namespace Client
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using global::System.Globalization;
    using global::System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0"), DebuggerNonUserCode]
	internal class LocalizedStrings
	{
		private static ResourceManager resourceManager;

		private static CultureInfo culture;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					resourceManager = new ResourceManager(Text.EncodedStrings.GetString5(), typeof(LocalizedStrings).Assembly);
				}
				return resourceManager;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
        {
            #region Getter / Setter

            get
            {
				return culture;
			}
			set
			{
				culture = value;
			}

            #endregion
        }

		internal LocalizedStrings()
		{
		}
	}
}
