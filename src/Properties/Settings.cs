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

		/// <summary>
		/// Where GetOnlineTime asks for the time; this machine unless the program's config says else.
		/// </summary>
		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("http://127.0.0.1/")]
		public string timeServiceUrl
		{
			get
			{
				return (string)this["timeServiceUrl"];
			}
		}

		/// <summary>
		/// The host PingHost sends its echo to.
		/// </summary>
		[ApplicationScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("127.0.0.1")]
		public string pingHost
		{
			get
			{
				return (string)this["pingHost"];
			}
		}

		public Settings()
		{
		}
	}
}
