/*
 * Checks that a timestamp is scaled by its time base and that inverting swaps the two parts.
 */
using FFmpeg.AutoGen;
using Xunit;

public class FfmpegHelpersTests
{
	[Fact]
	public void TimestampsScaleByTheirTimeBase()
	{
		AVRational timeBase = new AVRational { num = 1, den = 90000 };

		// 180000 × 1/90000 = 2 seconds.
		Assert.Equal("2", FfmpegHelpers.FormatTimeWithBase(180000, timeBase));
		AVRational inverted = FfmpegHelpers.InvertRational(timeBase);
		Assert.Equal(90000, inverted.num);
		Assert.Equal(1, inverted.den);
	}
}
