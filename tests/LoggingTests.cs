/*
 * Checks that Diagnostics.Log.Error appends a line holding "ERROR" and the message to Log/app.log
 * beside the binaries.
 */
using System;
using System.IO;
using Xunit;

public class LoggingTests
{
	[Fact]
	public void LoggerWritesToTheLogFile()
	{
		string marker = "log check " + Guid.NewGuid();

		Diagnostics.Log.Error(marker);

		string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "app.log");
		// FileShare.ReadWrite lets the file be read while the logger may still hold it open.
		using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
		{
			Assert.Contains("ERROR " + marker, reader.ReadToEnd());
		}
	}
}
