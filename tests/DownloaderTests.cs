/*
 * Drives MainForm's nested output handlers with real ffmpeg runs and checks what they write into
 * one list row. Run builds an ItemStyleContext holding the form, row, mode and the two row
 * colours, then an ItemContext whose Parent is that style and whose Process is ffmpeg. It binds
 * the context's OnProcessOutput to the error stream and pumps the form's message loop until the
 * status cell is filled. The size test uses an ItemProcessContext and OnSizeOutput in the same
 * way.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

public class DownloaderTests
{
	private static ListViewItem Run(string arguments)
	{
		MainForm form = FormHarness.NewForm();
		ListViewItem item = FormHarness.AddRow(form, "1", "clip.mp4");
		object style = FormHarness.Nested("ItemStyleContext");
		FormHarness.Set(style, "Owner", form);
		FormHarness.Set(style, "Item", item);
		FormHarness.Set(style, "mode", 2);
		FormHarness.Set(style, "doneBack", Color.LightGreen);
		FormHarness.Set(style, "errorBack", Color.LightPink);
		object context = FormHarness.Nested("ItemContext");
		FormHarness.Set(context, "Parent", style);
		Process process = FormHarness.Ffmpeg(arguments);
		FormHarness.Set(context, "Process", process);
		// CreateDelegate binds the context's private instance method, so the handler runs against
		// the fields set above.
		process.ErrorDataReceived += (DataReceivedEventHandler)System.Delegate.CreateDelegate(typeof(DataReceivedEventHandler), context, "OnProcessOutput");
		process.Start();
		process.BeginErrorReadLine();
		// A filled status cell (index 4) marks the end of the run; PumpUntil stops after ten
		// seconds, so a hang fails the asserts instead of blocking.
		FormHarness.PumpUntil(() => item.SubItems[4].Text != string.Empty);
		return item;
	}

	[Fact]
	public void DownloaderThatEndsWellMarksTheRowDone()
	{
		ListViewItem item = Run("-f lavfi -i testsrc=duration=2:size=32x32:rate=5 -f null -");

		Assert.Equal("完成", item.SubItems[4].Text);
		// A two-second source at five frames per second may last report either one or two seconds.
		Assert.Matches("^00:00:0[12]$", item.SubItems[3].Text);
		Assert.NotEqual(string.Empty, item.SubItems[7].Text);
		Assert.Equal(Color.LightGreen, item.BackColor);
	}

	[Fact]
	public void DownloaderThatFailsMarksTheRowAsError()
	{
		// The input file does not exist, so ffmpeg fails.
		ListViewItem item = Run("-i no-such-input.mp4 -f null -");

		Assert.Equal("错误", item.SubItems[4].Text);
		Assert.Equal(Color.LightPink, item.BackColor);
	}

	[Fact]
	public void ToolErrorStreamShowsTheSizeBesideTheName()
	{
		MainForm form = FormHarness.NewForm();
		ListViewItem item = FormHarness.AddRow(form, "1", "clip.avi");
		object context = FormHarness.Nested("ItemProcessContext");
		FormHarness.Set(context, "Owner", form);
		FormHarness.Set(context, "Item", item);
		string output = System.IO.Path.Combine(FormHarness.TempDirectory(), "clip.avi");
		Process process = FormHarness.Ffmpeg("-f lavfi -i testsrc=duration=1:size=32x32:rate=5 -c:v mpeg4 \"" + output + "\"");
		FormHarness.Set(context, "Process", process);
		process.ErrorDataReceived += (DataReceivedEventHandler)System.Delegate.CreateDelegate(typeof(DataReceivedEventHandler), context, "OnSizeOutput");
		process.Start();
		process.BeginErrorReadLine();
		// WaitForExit waits for the process and its redirected stream; the queued row updates are
		// then applied by PumpUntil.
		process.WaitForExit();

		// Size cell, index 2, is expected to end with a byte unit.
		Assert.True(FormHarness.PumpUntil(() => item.SubItems[2].Text.EndsWith("B")));
		Assert.Equal("clip.avi", item.SubItems[1].Text);
	}
}
