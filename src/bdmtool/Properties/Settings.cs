using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace bdmtool.Properties
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.5.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

		public static Settings GetInstance()
		{
			return defaultInstance;
		}

		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("文件名")]
		public string fileName
		{
			get
			{
				return (string)this[ResourceStrings.LookupString(-139128246)];
			}
		}

		public Settings()
		{
		}
	}
}
