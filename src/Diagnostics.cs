/*
 * Exercises the shared log4net logger. The assembly attribute below tells log4net to read
 * log4net.config, and WriteLogSamples writes one message at each of the five levels, then logs two
 * caught exceptions.
 */
using System;
using System.Reflection;
using log4net;

[assembly: log4net.Config.XmlConfigurator(ConfigFile = "log4net.config")]

internal sealed class Diagnostics
{
	/// <summary>
	/// Logger named after Diagnostics and shared by every caller through this static field.
	/// </summary>
	public static ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	public Diagnostics()
	{
	}

	public static void DoNothing()
	{
	}

	public void WriteLogSamples()
	{
		DoNothing();
		Log.Info(ResourceStrings.LookupString(-139127276));
		Log.Debug(ResourceStrings.LookupString(-139127261));
		Log.Warn(ResourceStrings.LookupString(-139127246));
		Log.Error(ResourceStrings.LookupString(-139127231));
		Log.Fatal(ResourceStrings.LookupString(-139127216));
		// Calling ToString on a null reference raises a NullReferenceException, which is logged at
		// Info level.
		try
		{
			((object)null).ToString();
		}
		catch (Exception ex)
		{
			Log.Info(ex);
		}
		try
		{
			// ThrowTestException always throws, so the Error call below always runs.
			ThrowTestException();
		}
		catch (Exception ex2)
		{
			Log.Error(ex2);
		}
	}

	public static void ThrowTestException()
	{
		throw new Exception(ResourceStrings.LookupString(-139127201));
	}
}
