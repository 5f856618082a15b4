/*
 * Reads the console output of a conversion process line by line, turns bitrate and speed readings
 * into list row text, and finalizes the row when the process exits. OnDataReceived runs off the UI
 * thread, so every change to itemsListView goes through Invoke or BeginInvoke, with small holder
 * objects carrying the values the UI-thread method needs. DownloadContext is shared by these
 * callbacks: Speed, Comment and Total fill in while output arrives, and FinalizeItem reads them
 * once OnProcessExited sees a clean exit.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

internal sealed partial class MainForm : Form
{
	private delegate bool ItemFilter(FilterInput input);
	internal delegate void LogHandler(string message);

	/// <summary>
	/// Declared with cdecl and ANSI string marshalling so a delegate of this shape can be handed to
	/// native code as a callback pointer, which must be kept alive while native code holds it.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
	private unsafe delegate void NativeCallback(void* avClass, int level, string format, byte* args, ListViewItem item);

	private sealed class SpeedInfo
	{
		public double Value;

		public LineProcessor Processor;
	}

	private sealed partial class ProcessHandler
	{
		internal void OnDataReceived(object sender, DataReceivedEventArgs e)
		{
			// Progress is reset to zero for every incoming line, including lines that return
			// early, and is raised again further down only for lines that get past the error
			// checks.
			this.Context.Progress.SetProgress(0f);
			try
			{
				LineContext lineContext = new LineContext();
				lineContext.Parent = this;
				// A null Data marks the end of the output stream; empty lines are ignored as well.
				if (string.IsNullOrEmpty(e.Data))
				{
					return;
				}
				if (e.Data.Contains(": No such file or directory"))
				{
					// Any State other than 0 stops OnProcessExited from finalizing the row.
					this.State = 1;
					if (!this.Process.HasExited)
					{
						this.Process.Kill();
					}
					return;
				}
				if (e.Data.Contains("Conversion failed!"))
				{
					this.State = 3;
					// Invoke blocks until MarkRetry has run on the UI thread; the Action is
					// created once and cached in the context, so later lines reuse it.
					this.Context.Form.itemsListView.Invoke(this.Context.ShowError ?? (this.Context.ShowError = new Action(this.Context.MarkRetry)));
					return;
				}
				if (e.Data.Contains("already exists. Exiting."))
				{
					this.State = 3;
					this.Context.Form.itemsListView.Invoke(this.Context.ShowWarning ?? (this.Context.ShowWarning = new Action(this.Context.MarkFileExists)));
					return;
				}
				lineContext.Line = e.Data;
				if (lineContext.Line.Contains("imponderable value"))
				{
					this.Context.Form.itemsListView.BeginInvoke(new Action(lineContext.KeepWarning));
					return;
				}
				lineContext.Line = new Regex(".000000:.:.*.:").Replace(lineContext.Line, "");
				if (lineContext.Line.StartsWith("frame=") && lineContext.Line.Contains("kbits/s"))
				{
					ResultUpdater updater = new ResultUpdater();
					updater.Parent = lineContext;
					this.Lines = updater.Parent.Line.Split(new char[]
					{
						' '
					});
					// In a progress line, the second-to-last space-separated token carries the
					// bitrate and the last one carries the speed.
					int rateIndex = this.Lines.Length - 2;
					updater.SizeText = string.Empty;
					if (this.Lines[rateIndex].Contains("kbits/s"))
					{
						string rateText = this.Lines[rateIndex];
						// The first number in the bitrate token, matched by numberPattern, becomes
						// Speed; float.Parse throws if nothing matches, and the catch below logs
						// that.
						this.Context.Speed = float.Parse(Regex.Match(this.Lines[rateIndex], this.Context.Form.numberPattern).Value);
						if (rateText.Contains("kbits/s"))
						{
							updater.SizeText = "Br:" + this.Context.Speed.ToString() + "kbit/s";
						}
						else if (rateText.Contains("Mbits/s"))
						{
							updater.SizeText = "Br:" + this.Context.Speed.ToString() + "Mbits/s";
							this.Context.Speed /= 1024f;
						}
						else if (rateText.Contains("mbits/s"))
						{
							updater.SizeText = "Br:" + this.Context.Speed.ToString() + "Kbit/s";
							this.Context.Speed *= 1024f;
						}
						else if (rateText.Contains("bits/s"))
						{
							updater.SizeText = "Br:" + this.Context.Speed.ToString() + "Bit/s";
							this.Context.Speed /= 1048576f;
						}
					}
					updater.ResultText = string.Empty;
					int speedIndex = this.Lines.Length - 1;
					if (this.Lines[speedIndex].Contains("speed="))
					{
						// Example: for the token speed=1.5x, startIndex is 6 and length is 10 - 1
						// - 6 = 3, so the trailing character is dropped and ResultText becomes
						// fps:1.5X.
						int startIndex = this.Lines[speedIndex].IndexOf("speed=") + 6;
						int length = this.Lines[speedIndex].Length - 1 - startIndex;
						updater.ResultText = "fps:" + this.Lines[speedIndex].Substring(startIndex, length) + "X";
					}
					// The second token is kept as Comment, which FinalizeItem shows in place of
					// the size when no total was collected.
					this.Context.Comment = this.Lines[1];
					this.Context.Form.itemsListView.BeginInvoke(new Action(updater.UpdateRow));
				}
				this.Context.Progress.SetProgress(this.Context.Speed);
				if (lineContext.Line.StartsWith("Output #0"))
				{
					this.Context.Form.itemsListView.BeginInvoke(this.Context.ShowStart ?? (this.Context.ShowStart = new Action(this.Context.MarkRunning)));
				}
				// Only the first token carrying MiB, KiB or kbits/s is added to Total, because
				// each branch ends the loop after that one token.
				if (lineContext.Line.StartsWith("Exiting normally") && lineContext.Line.Contains("received signal"))
				{
					this.Context.Progress.SetProgress(0f);
					string[] parts = lineContext.Line.Split(new char[]
					{
						' '
					});
					foreach (string part in parts)
					{
						if (part.Contains("MiB") || part.Contains("kbits/s") || part.Contains("KiB"))
						{
							float value = float.Parse(Regex.Match(part, this.Context.Form.numberPattern).Value);
							// A token containing kbits/s gets that unit; for any other token the
							// last three characters are taken, so 12MiB yields MiB.
							string unit = part.Contains("kbits/s") ? "kbits/s" : part.Substring(part.Length - 3, 3);
							if (!(unit == "MiB"))
							{
								if (unit == "kbits/s")
								{
									this.Context.Total += value;
									break;
								}
								if (unit == "KiB")
								{
									this.Context.Total = this.Context.Total + value * 1024f;
									break;
								}
								this.Context.Total = 0f;
								break;
							}
							else
							{
								this.Context.Total = this.Context.Total + value / 1024f;
								break;
							}
						}
					}
				}
				// The exit handler is attached once, on the first line that reaches this point;
				// the stored delegate prevents a second subscription.
				if (this.ExitHandler == null)
				{
					this.Process.Exited += this.ExitHandler = new EventHandler(this.OnProcessExited);
				}
			}
			catch (Exception ex)
			{
				Diagnostics.Log.Error("处理信息出错:" + ex);
			}
		}

		internal void OnProcessExited(object sender, EventArgs e)
		{
			this.Context.Form.activeProgress.Remove(this.Context.Progress);
			// Finalizing needs State still 0, meaning no error line was seen, and a zero exit
			// code.
			if (this.Process.HasExited && this.State == 0 && this.Process.ExitCode == 0)
			{
				this.Context.Form.itemsListView.Invoke(this.Context.ShowDone ?? (this.Context.ShowDone = new Action(this.Context.FinalizeItem)));
			}
		}
	}

	private sealed class ItemStatusUpdater
	{
		public string TimeText;

		public string FileName;

		public ItemContext Context;

		internal void SetTimeText()
		{
			this.Context.Parent.Item.SubItems[3].Text = this.TimeText;
		}

		internal void MarkDone()
		{
			ItemStyleContext style = this.Context.Parent;
			ListViewItem item = style.Item;
			item.SubItems[4].Text = "完成";
			item.BackColor = style.doneBack;
			item.ForeColor = style.doneFore;
			item.SubItems[7].Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			// The row style and mode come from the shared ItemStyleContext; ItemRefresher calls
			// the same split with mode 1.
			style.Owner.SplitDownloadedFile(item, this.Context.Process, style.mode);
			Diagnostics.Log.Info("导出成功：" + item.SubItems[1].Text + "，文件：" + this.FileName);
			if (style.Owner.showMessagesMenuItem.Checked)
			{
				MessageBox.Show(item.SubItems[1].Text + " 处理完成！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		internal void MarkFailed()
		{
			ItemStyleContext style = this.Context.Parent;
			ListViewItem item = style.Item;
			Diagnostics.Log.Info("导出失败：" + item.SubItems[1].Text + "，路径：" + this.FileName);
			item.SubItems[4].Text = "错误";
			item.BackColor = style.errorBack;
			item.ForeColor = style.errorFore;
			if (style.Owner.showMessagesMenuItem.Checked)
			{
				MessageBox.Show(item.SubItems[1].Text + " 处理失败！", "失败", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}
	}

	private sealed class ItemRefresher
	{
		public MainForm Form;

		public ListViewItem Item;

		public Process Process;

		internal void Run()
		{
			this.Form.SplitDownloadedFile(this.Item, this.Process, 1);
		}
	}

	private sealed class ItemSizeUpdater
	{
		public ListViewItem Item;

		public string Size;

		internal void ApplySize()
		{
			this.Item.SubItems[2].Text = this.Size;
		}
	}

	private sealed class DownloadContext
	{
		public ProgressState Progress;

		public MainForm Form;

		public ListViewItem Item;

		public int Attempts;

		public string Url;

		public Color DoneBackColor;

		public Color DoneForeColor;

		public string Name;

		public string Title;

		public float Speed;

		public string Comment;

		public float Total;

		public Action ShowError;

		public Action ShowWarning;

		public Action ShowStart;

		public Action ShowDone;

		internal void MarkRetry()
		{
			this.Item.SubItems[4].Text = "失败，请重试!";
		}

		internal void MarkFileExists()
		{
			this.Item.SubItems[4].Text = "失败，文件已存在!";
			MessageBox.Show("转换时出错，导出的文件已存在，无法再去覆盖原文件，请尝试换一个导出名称试试。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		internal void MarkRunning()
		{
			this.Item.SubItems[2].Text = string.Empty;
			this.Item.SubItems[4].Text = "正在转换...";
		}

		internal void FinalizeItem()
		{
			// Total is shown as MiB once it reaches 1024, e.g. 2048 becomes 2 MiB; a zero Total
			// with a non-empty Comment shows Comment instead; anything else is labeled kbits/s.
			if (this.Total >= 1024f)
			{
				this.Item.SubItems[2].Text = (this.Total / 1024f).ToString() + " MiB";
			}
			else if (this.Total == 0f && !string.IsNullOrEmpty(this.Comment))
			{
				this.Item.SubItems[2].Text = this.Comment;
			}
			else
			{
				this.Item.SubItems[2].Text = this.Total.ToString() + " kbits/s";
			}
			if (Regex.IsMatch(this.Name, this.Form.undatedPattern))
			{
				this.Item.SubItems[1].Text = this.Title + "未定义日期";
			}
			else
			{
				// The part from the last backslash on, backslash included, is appended to Title;
				// e.g. for a\b.mp4 the index is 1 and \b.mp4 is appended, while a backslash at
				// index 0, or none at all, leaves only Title.
				int index = this.Name.LastIndexOf("\\");
				if (index > 0)
				{
					this.Item.SubItems[1].Text = this.Title + this.Name.Substring(index);
				}
				else
				{
					this.Item.SubItems[1].Text = this.Title;
				}
			}
			this.Item.SubItems[3].Text = string.Empty;
			this.Item.SubItems[4].Text = "完成";
			this.Item.BackColor = this.DoneBackColor;
			this.Item.ForeColor = this.DoneForeColor;
			// pendingWarning is shown once and then cleared, so the next finished item does not
			// show it again.
			if (this.Form.pendingWarning != string.Empty)
			{
				MessageBox.Show(this.Form.pendingWarning, "警告", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				this.Form.pendingWarning = string.Empty;
			}
		}
	}

	private sealed class ProgressInfo
	{
		public string Text;

		public double Value;

		public ItemProcessContext Context;
	}
}
