using System;
using System.Diagnostics;
using System.IO;

internal static class SegmentSplitter
{
	/// <summary>
	/// Cuts input from start (in seconds) into output with the ffmpeg in the program's folder,
	/// copying the streams, and waits for it to finish.
	/// </summary>
	internal static void SplitSegment(string start, string input, string output)
	{
		ProcessStartInfo startInfo = new ProcessStartInfo
		{
			FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe"),
			Arguments = "-y -ss " + start + " -i \"" + input + "\" -c copy \"" + output + "\"",
			CreateNoWindow = true,
			UseShellExecute = false
		};
		using (Process process = Process.Start(startInfo))
		{
			process.WaitForExit();
		}
	}
}
