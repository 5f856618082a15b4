using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class Resources
{
	private static ResourceManager resourceManager;

	private static CultureInfo resourceCulture;

	internal Resources()
	{
	}

	internal static ResourceManager GetResourceManager()
	{
		if (resourceManager == null)
		{
			resourceManager = new ResourceManager(ResourceStrings.LookupString(-139128257), typeof(Resources).Assembly);
		}
		return resourceManager;
	}

	internal static CultureInfo GetCulture()
	{
		return resourceCulture;
	}

	internal static void SetCulture(CultureInfo culture)
	{
		resourceCulture = culture;
	}
}
