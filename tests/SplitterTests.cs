/*
 * Builds a four-second clip, cuts it from start "1" to its end with SegmentSplitter, and checks
 * the result's length with ffprobe.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

public class SplitterTests
{
	private static double Duration(string path)
	{
		ProcessStartInfo startInfo = new ProcessStartInfo("ffprobe", "-v error -show_entries format=duration -of csv=p=0 \"" + path + "\"")
		{
			RedirectStandardOutput = true,
			UseShellExecute = false
		};
		using (Process process = Process.Start(startInfo))
		{
			// ffprobe prints a dot decimal point, hence the invariant culture.
			return double.Parse(process.StandardOutput.ReadToEnd().Trim(), System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	[Fact]
	public void SegmentIsCutFromItsStartToTheEnd()
	{
		string directory = FormHarness.TempDirectory();
		string input = Path.Combine(directory, "clip.mkv");
		// -g 1 makes every frame a keyframe, so the cut can begin right at one second.
		Process source = FormHarness.Ffmpeg("-f lavfi -i testsrc=duration=4:size=32x32:rate=5 -c:v mpeg4 -g 1 \"" + input + "\"");
		source.Start();
		source.BeginErrorReadLine();
		source.WaitForExit();
		string output = Path.Combine(directory, "clip_1.mkv");

		SegmentSplitter.SplitSegment("1", input, output);

		// 4 − 1 = 3 seconds expected, with half a second allowed either way.
		Assert.InRange(Duration(output), 2.5, 3.5);
	}
}
