using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using bdmtool;
using bdmtool.Properties;
using FFmpeg.AutoGen;

internal sealed partial class MainForm : Form
{
	private IniFile configStore = new IniFile(AppDomain.CurrentDomain.BaseDirectory + "config.ini");
	private Database database = new Database(AppDomain.CurrentDomain.BaseDirectory + "records.db");
	private StartupLoader startupLoader = new StartupLoader();
	private string userFilePath = AppDomain.CurrentDomain.BaseDirectory + "user.dat";
	private string sessionPath = AppDomain.CurrentDomain.BaseDirectory + "session.dat";
	private string downloaderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");
	private string playerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffplay.exe");
	private string timeServiceUrl = Settings.GetInstance().timeServiceUrl;
	private string pingHost = Settings.GetInstance().pingHost;
	private Ping pinger = new Ping();
	private PingOptions pingOptions = new PingOptions();
	/// <summary>
	/// A number such as the 251.4 of "251.4kbits/s".
	/// </summary>
	private string numberPattern = "\\d+(\\.\\d+)?";
	/// <summary>
	/// A name with no digit in it carries no date.
	/// </summary>
	private string undatedPattern = "^\\D*$";
	private string pendingWarning = string.Empty;
	private List<ProgressState> activeProgress = new List<ProgressState>();
	private string outputName = string.Empty;
	private string sourceUrl = string.Empty;
	private int cancelFlag;
	private int bufferSize;
	private AVIOInterruptCB_callback interruptCallback;
	private int versionCode;
	private int openMode;
	private int secondOption;
	private int thirdOption;
	private int fourthOption;
	private int connectionState;
	private int formatId;
	private int points;
	private User currentUser;
	private string userName = string.Empty;
	private string userCode = string.Empty;
	private string expiryText = string.Empty;
	private DateTime userStartTime;
	private string machineCode = string.Empty;
	private int useCount;
	private int vipLevel;
	private string statusText = string.Empty;
	private string expiryNotice = string.Empty;
	private int expiryLevel;
	private bool recordsSaved;
	private string selectedFilePath = string.Empty;
	private string clipboardTitle = string.Empty;
	private string clipboardExtra = string.Empty;
	/// <summary>
	/// The advanced setting ScanResultsForm needs before it lets a link be copied.
	/// </summary>
	internal string advancedSetting = string.Empty;
	internal string detailsName = string.Empty;
	internal string detailsDate = string.Empty;
	internal string detailsStatus = string.Empty;
	internal int detailsRecordId;
	internal string detailsMessage = string.Empty;
	internal int detailsMode;

	/// <summary>
	/// The converter, where FfmpegLoader keeps it.
	/// </summary>
	private string toolPath
	{
		get
		{
			return FfmpegLoader.GetFfmpegToolPath();
		}
	}

	private void LoadLayout()
	{
		itemsListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
	}

	/// <summary>
	/// FFmpeg's interrupt callback: a nonzero answer stops the blocking call, once cancelFlag is 1.
	/// </summary>
	private unsafe int OnInterrupt(void* opaque)
	{
		return cancelFlag == 1 ? 1 : 0;
	}

	/// <summary>
	/// Doubles single quotes, so the text can stand inside a quoted SQL value.
	/// </summary>
	private string NormalizeRecordText(string text)
	{
		return text.Replace("'", "''");
	}

	private bool InternetGetConnectedState(ref int flags, int reserved)
	{
		return NativeMethods.InternetGetConnectedState(ref flags, reserved);
	}

	/// <summary>
	/// Tells the user what was copied; with state 1 the link that ends the message goes to the
	/// clipboard first.
	/// </summary>
	internal void ShowCopyMessage(int kind, string message, int? state)
	{
		const string copied = "已复制到系统剪贴板";
		if (state == 1 && message.Contains(copied))
		{
			Clipboard.SetText(message.Substring(message.IndexOf(copied) + copied.Length));
		}
		MessageBox.Show(message, "提示", MessageBoxButtons.OK, state == 1 ? MessageBoxIcon.Asterisk : MessageBoxIcon.Exclamation);
	}

	private void OnColumnClick(object sender, ColumnClickEventArgs e)
	{
		itemsListView.Sorting = itemsListView.Sorting == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
		itemsListView.ListViewItemSorter = new ListItemComparer(e.Column, itemsListView.Sorting);
	}

	/// <summary>
	/// Checks the inputs, names the output, adds its row and runs it: with arguments through the
	/// tool, a stream (mode box 0) through the downloader, anything else as a download the
	/// ProcessHandler follows.
	/// </summary>
	private void StartAnalysis(int mode, string arguments, int attempts)
	{
		if (!ValidateInputs())
		{
			return;
		}
		PrepareSource();
		if (!PrepareOutputName(mode))
		{
			return;
		}
		ListViewItem item = new ListViewItem((itemsListView.Items.Count + 1).ToString());
		item.SubItems.AddRange(new string[]
		{
			outputName + ResourceStrings.LookupString(-139098983) + extensionComboBox.Text,
			string.Empty,
			string.Empty,
			string.Empty,
			nameTextBox.Text.Trim(),
			string.Empty,
			string.Empty,
			OutputDirectoryBox.Text,
			ExtractTitle(string.Empty)
		});
		itemsListView.Items.Add(item);
		if (!string.IsNullOrEmpty(arguments))
		{
			RunItemDownload(item, arguments, mode);
		}
		else if (modeComboBox.SelectedIndex == 0)
		{
			StartBatchProcess(item, mode);
		}
		else
		{
			StartDownload(item, attempts);
		}
	}

	private void StartDownload(ListViewItem item, int attempts)
	{
		DownloadContext context = new DownloadContext();
		context.Form = this;
		context.Item = item;
		context.Attempts = attempts;
		context.Url = sourceUrl;
		context.Name = outputName;
		context.Title = item.SubItems[1].Text;
		context.DoneBackColor = ColorTranslator.FromHtml(configStore.Read(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091116)));
		context.DoneForeColor = ColorTranslator.FromHtml(configStore.Read(ResourceStrings.LookupString(-139091393), ResourceStrings.LookupString(-139091049)));
		context.Progress = new ProgressState();
		activeProgress.Add(context.Progress);
		ProcessHandler handler = new ProcessHandler();
		handler.Context = context;
		handler.Process = new Process
		{
			StartInfo = new ProcessStartInfo
			{
				FileName = downloaderPath,
				Arguments = "-n" + clipboardExtra + " -i \"" + context.Url + "\"" + clipboardTitle + " \"" + Path.Combine(item.SubItems[8].Text, item.SubItems[1].Text) + "\"",
				CreateNoWindow = true,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false
			},
			EnableRaisingEvents = true
		};
		handler.Process.Exited += handler.ExitHandler = new EventHandler(handler.OnProcessExited);
		handler.Process.ErrorDataReceived += handler.OnDataReceived;
		try
		{
			handler.Process.Start();
			handler.Process.BeginErrorReadLine();
			handler.Process.BeginOutputReadLine();
		}
		catch (Exception ex)
		{
			activeProgress.Remove(context.Progress);
			item.SubItems[4].Text = "错误";
			Diagnostics.Log.Error(ex);
		}
	}

	private sealed class FilterInput
	{
	}

	private sealed class LineProcessor
	{
	}

	private sealed class ProgressState
	{
		public float Value;

		internal void SetProgress(float value)
		{
			this.Value = value;
		}
	}

	private sealed partial class ProcessHandler
	{
		public DownloadContext Context;

		public Process Process;

		public int State;

		public string[] Lines;

		public EventHandler ExitHandler;
	}

	private sealed class LineContext
	{
		public ProcessHandler Parent;

		public string Line;

		/// <summary>
		/// Keeps the line as the warning FinalizeItem shows once the row is done.
		/// </summary>
		internal void KeepWarning()
		{
			this.Parent.Context.Form.pendingWarning = this.Line.Trim();
		}
	}

	private sealed class ResultUpdater
	{
		public LineContext Parent;

		public string SizeText;

		public string ResultText;

		internal void UpdateRow()
		{
			ListViewItem item = this.Parent.Parent.Context.Item;
			item.SubItems[2].Text = this.SizeText;
			item.SubItems[3].Text = this.ResultText;
		}
	}

	private sealed class ItemProcessContext
	{
		public MainForm Owner;

		public ListViewItem Item;

		public int mode;

		public Process Process;

		public Color doneBack;

		public Color doneFore;

		/// <summary>
		/// The tool's error stream: each "size=" it reports goes to the row.
		/// </summary>
		internal void OnSizeOutput(object sender, DataReceivedEventArgs e)
		{
			if (string.IsNullOrEmpty(e.Data))
			{
				return;
			}
			Match size = Regex.Match(e.Data, "size=\\s*(\\S+)");
			if (size.Success)
			{
				ItemSizeUpdater updater = new ItemSizeUpdater();
				updater.Item = this.Item;
				updater.Size = size.Groups[1].Value;
				this.Owner.itemsListView.BeginInvoke(new Action(updater.ApplySize));
			}
		}

		/// <summary>
		/// The tool's output stream: "out_time=" progress goes to the row; at its end a tool that
		/// exited well marks the row done and hands the file to the splitter.
		/// </summary>
		internal void OnProgressOutput(object sender, DataReceivedEventArgs e)
		{
			if (e.Data != null)
			{
				Match time = Regex.Match(e.Data, "out_time=(\\d+:\\d\\d:\\d\\d)");
				if (time.Success)
				{
					ProgressInfo info = new ProgressInfo();
					info.Context = this;
					info.Text = time.Groups[1].Value;
					info.Value = TimeSpan.Parse(info.Text).TotalSeconds;
					this.Owner.itemsListView.BeginInvoke(new Action(() => info.Context.Item.SubItems[3].Text = info.Text));
				}
				return;
			}
			if (!ProcessHelper.WaitForExit(this.Process, 5000) || this.Process.ExitCode != 0)
			{
				return;
			}
			ItemRefresher refresher = new ItemRefresher();
			refresher.Form = this.Owner;
			refresher.Item = this.Item;
			refresher.Process = this.Process;
			this.Owner.itemsListView.BeginInvoke(new Action(() =>
			{
				this.Item.SubItems[4].Text = "完成";
				this.Item.BackColor = this.doneBack;
				this.Item.ForeColor = this.doneFore;
				refresher.Run();
			}));
		}
	}

	private sealed class ItemStyleContext
	{
		public MainForm Owner;

		public ListViewItem Item;

		public int mode;

		public Color startBack;

		public Color errorBack;

		public Color doneBack;

		public Color startFore;

		public Color errorFore;

		public Color doneFore;
	}

	private sealed class ItemContext
	{
		public ItemStyleContext Parent;

		public Process Process;

		/// <summary>
		/// The downloader's error stream: the "time=" it has reached goes to the row; when the
		/// stream ends, its exit code marks the row done or failed.
		/// </summary>
		internal void OnProcessOutput(object sender, DataReceivedEventArgs e)
		{
			ItemStatusUpdater updater = new ItemStatusUpdater();
			updater.Context = this;
			updater.FileName = System.IO.Path.Combine(this.Parent.Item.SubItems[8].Text, this.Parent.Item.SubItems[1].Text);
			if (e.Data != null)
			{
				Match time = Regex.Match(e.Data, "time=(\\d+:\\d\\d:\\d\\d)");
				if (time.Success)
				{
					updater.TimeText = time.Groups[1].Value;
					this.Parent.Owner.itemsListView.BeginInvoke(new Action(updater.SetTimeText));
				}
				return;
			}
			bool done = ProcessHelper.WaitForExit(this.Process, 5000) && this.Process.ExitCode == 0;
			this.Parent.Owner.itemsListView.BeginInvoke(done ? new Action(updater.MarkDone) : new Action(updater.MarkFailed));
		}
	}
}
