/*
 * Tests how ProcessHandler reads converter output, building the form's private types by name
 * through FormHarness. Each test wires a DownloadContext, ProgressState and handler the way
 * StartDownload does, then feeds a line or runs a real ffmpeg. It then checks the row cells, the
 * handler's State and activeProgress.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public class ConversionTests
{
	private static object NewHandler(MainForm form, ListViewItem item, Process process)
	{
		object context = FormHarness.Nested("DownloadContext");
		FormHarness.Set(context, "Form", form);
		FormHarness.Set(context, "Item", item);
		FormHarness.Set(context, "Name", "clip20261213");
		FormHarness.Set(context, "Title", "clip.mp4");
		object progress = FormHarness.Nested("ProgressState");
		FormHarness.Set(context, "Progress", progress);
		// The progress entry is added the way StartDownload adds it, so a later Count of 0 shows
		// the end of the run took it out.
		FormHarness.Call(FormHarness.Get(form, "activeProgress"), "Add", progress);
		object handler = FormHarness.Nested("ProcessHandler");
		FormHarness.Set(handler, "Context", context);
		FormHarness.Set(handler, "Process", process);
		// ExitHandler holds the very delegate subscribed to Exited, as StartDownload stores it.
		EventHandler exited = (EventHandler)System.Delegate.CreateDelegate(typeof(EventHandler), handler, "OnProcessExited");
		FormHarness.Set(handler, "ExitHandler", exited);
		process.Exited += exited;
		process.ErrorDataReceived += (DataReceivedEventHandler)System.Delegate.CreateDelegate(typeof(DataReceivedEventHandler), handler, "OnDataReceived");
		return handler;
	}

	[Fact]
	public void ProgressLineShowsBitrateAndSpeedInTheRow()
	{
		using (MainForm form = FormHarness.NewForm())
		{
			ListViewItem item = FormHarness.AddRow(form, "1", "clip.mp4");
			object handler = NewHandler(form, item, new Process());

			// No process runs here; the line goes straight in, and its bitrate "384.9kbits/s" and
			// speed "40.1x" are the values the row should show.
			FormHarness.Call(handler, "OnDataReceived", null, FormHarness.Line("frame=   50 fps=0.0 q=-0.0 size=      94kB time=00:00:02.00 bitrate= 384.9kbits/s speed=40.1x"));

			// Row updates arrive through posted UI calls, so messages are pumped until the
			// progress cell fills.
			Assert.True(FormHarness.PumpUntil(() => item.SubItems[3].Text != string.Empty));
			Assert.Equal("Br:384.9kbit/s", item.SubItems[2].Text);
			Assert.Equal("fps:40.1X", item.SubItems[3].Text);
		}
	}

	[Fact]
	public void FailedConversionAsksForARetry()
	{
		using (MainForm form = FormHarness.NewForm())
		{
			ListViewItem item = FormHarness.AddRow(form, "1", "clip.mp4");
			object handler = NewHandler(form, item, new Process());

			FormHarness.Call(handler, "OnDataReceived", null, FormHarness.Line("Conversion failed!"));

			Assert.Equal(3, FormHarness.Get(handler, "State"));
			Assert.Equal("失败，请重试!", item.SubItems[4].Text);
		}
	}

	[Fact]
	public void FinishedFfmpegRunCompletesTheRow()
	{
		using (MainForm form = FormHarness.NewForm())
		{
			ListViewItem item = FormHarness.AddRow(form, "1", "clip.mp4", string.Empty, "00:00:01");
			// lavfi's testsrc makes one second of 32x32 video at 5 fps sent to the null muxer, so
			// ffmpeg ends quickly and writes no file.
			Process process = FormHarness.Ffmpeg("-f lavfi -i testsrc=duration=1:size=32x32:rate=5 -f null -");
			object handler = NewHandler(form, item, process);
			process.Start();
			process.BeginErrorReadLine();

			Assert.True(FormHarness.PumpUntil(() => item.SubItems[4].Text == "完成"));
			Assert.Equal("clip.mp4", item.SubItems[1].Text);
			Assert.Equal(string.Empty, item.SubItems[3].Text);
			Assert.Equal(0, FormHarness.Get(FormHarness.Get(form, "activeProgress"), "Count"));
			// Reads Process's private onExited delegate; a single entry shows finishing left no
			// extra Exited subscriber.
			EventHandler exited = (EventHandler)typeof(Process).GetField("onExited", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(process);
			Assert.Single(exited.GetInvocationList());
		}
	}

	[Fact]
	public void MissingInputFileStopsTheRunUnfinished()
	{
		using (MainForm form = FormHarness.NewForm())
		{
			ListViewItem item = FormHarness.AddRow(form, "1", "clip.mp4");
			Process process = FormHarness.Ffmpeg("-i no-such-input.mp4 -f null -");
			object handler = NewHandler(form, item, process);
			process.Start();
			process.BeginErrorReadLine();
			FormHarness.PumpUntil(() => process.HasExited);
			// Pumps one more second so updates posted after the exit reach the row before the
			// checks.
			Stopwatch settle = Stopwatch.StartNew();
			FormHarness.PumpUntil(() => settle.ElapsedMilliseconds > 1000);

			Assert.Equal(1, FormHarness.Get(handler, "State"));
			Assert.NotEqual("完成", item.SubItems[4].Text);
			Assert.Equal(0, FormHarness.Get(FormHarness.Get(form, "activeProgress"), "Count"));
		}
	}
}
