/*
 * A form that takes a media URL and runs an external executable from the startup folder against
 * it, then lists the streams that executable reports in a grid. Clicking the analyze button starts
 * two scans, each built by StartScan as one ScanJob plus one ProcessWatcher around a separate
 * process. Standard output lines collect into the job's lists on a background thread, and standard
 * error lines set the shared errorStatus. When a process exits, FillRows turns each matched line
 * into a ScanEntry whose AddRow is queued on the UI thread, and UpdateRows then sets the status
 * text. The processIds list, errorStatus, videoName and the elapsed timer are shared by all
 * running scans.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

internal sealed class ScanResultsForm : Form {
    private MainForm mainForm;
    /// <summary>
    /// Reset to 0 by StartScan and advanced once per elapsedTimer tick, at 1000 ms intervals.
    /// </summary>
    private int elapsedSeconds;
    /// <summary>
    /// Counts clicks on the URL box and stops at 6. The value 5 shows a hint once and lets the
    /// analyze button pick the alternate query, and analyzing resets it to 0.
    /// </summary>
    private int clickCount;
    private System.ComponentModel.IContainer components;
    private Label urlLabel;
    private TextBox urlTextBox;
    private Button analyzeButton;
    private DataGridView resultsGrid;
    private Label outputLabel;
    private Label statusLabel;
    private Panel gridPanel;
    private Panel statusPanel;
    private Button pasteButton;
    private Timer elapsedTimer;
    private Label elapsedCaptionLabel;
    private Label elapsedLabel;
    private DataGridViewTextBoxColumn noColumn;
    private DataGridViewTextBoxColumn nameColumn;
    private DataGridViewTextBoxColumn formatColumn;
    private DataGridViewTextBoxColumn bitrateColumn;
    private DataGridViewTextBoxColumn sizeColumn;
    private DataGridViewTextBoxColumn qualityColumn;
    private DataGridViewLinkColumn linkColumn;
    private DataGridViewTextBoxColumn jsonColumn;
    private DataGridViewTextBoxColumn m3u8Column;
    /// <summary>
    /// The initial URL. It is copied into the text box on Load, not in the constructor.
    /// </summary>
    internal string targetText = string.Empty;
    /// <summary>
    /// ffmpegPath is built from the startup folder, while ffprobePath is built from the current
    /// directory, which can be a different folder.
    /// </summary>
    private readonly string ffmpegPath = string.Concat(Application.StartupPath, "\\Second_ff_mpeg.exe");
    private string ffprobePath = string.Concat(System.IO.Directory.GetCurrentDirectory(), "\\Second_ffprobe.exe");
    /// <summary>
    /// OnOutputData keeps an output line when it contains a hyphen followed by one of these tokens,
    /// such as "-720p" or "-HEVC". Regex matching is case-sensitive by default, so "-hevc" does not
    /// match.
    /// </summary>
    private string formatPattern = "-(8k|12k|16k|2k|4k|360p|480p|720p|768p|1080i|1080p|2160p|AV1|avif|bmp|BRRip|CAM|DivX|DVDRip|DVDSCR|"
    + "gif|H264|H265|HDR|HDTV|HEVC|heif|iNTERNAL|jpe|jpeg|jpg|JPH|jphc|jxr|LINE|mp4|MPEG|Mpeg2|mpeg4|MPG|mpm"
    + "|mps|MVC|MVC-FTA|ogv|PNG|SDR|tga|tiff|TSRip|VHSRip|VP8|VP9|WEB-DL|WEBRip|webp|WMP|WMV|XviD)";
    private string extraPattern = ResourceStrings.LookupString(-139129742);
    /// <summary>
    /// Finds the first WxH pair with 3–4 digit sides, such as "1920x1080". A pair like "64x64" does
    /// not match.
    /// </summary>
    private string resolutionPattern = "([0-9]{3,4}x[0-9]{3,4})";
    /// <summary>
    /// This pattern is unanchored, so any token that contains a digit matches, for example "v2".
    /// </summary>
    private string numberPattern = "\\d{1,4}";
    /// <summary>
    /// Written from the output-reading thread and read on the UI thread by AddRow and UpdateRows.
    /// </summary>
    private string videoName = string.Empty;
    /// <summary>
    /// Cleared by StartScan and set by OnErrorData. UpdateRows shows it when a finished scan
    /// produced no rows.
    /// </summary>
    private string errorStatus = string.Empty;
    private int selectedIndex = -1;
    /// <summary>
    /// Holds the ids of running scan processes. StartScan adds each id, and an exit callback
    /// removes it on the UI thread. The stop branch and ResetRunButton read this list.
    /// </summary>
    private List<int> processIds = new List<int>();
    /// <summary>
    /// InitializeComponent must run first so the controls exist. The target is only shown once Load
    /// fires.
    /// </summary>
    internal ScanResultsForm(MainForm owner, string target) {
        InitializeComponent();
        mainForm = owner;
        targetText = target;
    }
    private void ScanResultsForm_Load(object sender, EventArgs e) {
        urlTextBox.Text = targetText;
        UpdateClipboardMode();
    }
    /// <summary>
    /// Returns true, and enables copying without headers, whenever advancedSetting is anything
    /// other than string.Empty, including null. Any exception, for example from a null mainForm, is
    /// logged and counts as disabled.
    /// </summary>
    private bool UpdateClipboardMode() {
        bool enabled = false;
        try
        {
            if (mainForm.advancedSetting == string.Empty)
            {
                resultsGrid.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
                enabled = false;
            }
            else
            {
                resultsGrid.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
                enabled = true;
            }
        } catch (Exception ex) {
            enabled = false;
            Diagnostics.Log.Error("  解析参数粘贴模式错误:" + ex.Message);
        }
        return enabled;
    }
    private void PasteButton_Click(object sender, EventArgs e) {
        // The box is emptied first so that Paste leaves only the clipboard text, rather than
        // inserting it at the caret.
        urlTextBox.Text = string.Empty;
        urlTextBox.Paste();
    }
    private string BuildExtraArguments(string query) {
        return string.Empty;
    }
    /// <summary>
    /// Wraps a value in double quotes for a command line. Embedded quotes become %22, and trailing
    /// backslashes are doubled so they cannot escape the closing quote. For example, C:\dir\ has
    /// one trailing backslash and becomes "C:\dir\\". A null value becomes "".
    /// </summary>
    private static string QuoteArgument(string value) {
        string escaped = (value ?? string.Empty).Replace("\"", "%22");
        int trailing = escaped.Length - escaped.TrimEnd('\\').Length;
        return "\"" + escaped + new string('\\', trailing) + "\"";
    }
    /// <summary>
    /// Each call owns a new ScanJob with fresh lists, but it also resets the shared errorStatus,
    /// elapsed counter and grid. The process arguments are the query, a looked-up separator, and
    /// the quoted URL. Both output streams are redirected and read asynchronously, so the handlers
    /// run on thread-pool threads.
    /// </summary>
    private void StartScan(string command, string query) {
        ScanJob job = new ScanJob();
        job.form = this;
        job.query = query;
        job.command = command;
        job.hostName = string.Empty;
        errorStatus = string.Empty;
        elapsedSeconds = 0;
        elapsedTimer.Start();
        job.rowCount = 0;
        resultsGrid.Rows.Clear();
        job.outputLines = new List<string>();
        job.errorLines = new List<string>();
        job.matchLines = new List<string>();
        job.extraLines = new List<string>();
        job.hostNames = new List<string>();
        try {
            ProcessWatcher watcher = new ProcessWatcher();
            watcher.job = job;
            watcher.process = new Process {
                StartInfo = new ProcessStartInfo {
                    FileName = ffmpegPath,
                    Arguments = watcher.job.query + ResourceStrings.LookupString(-139096729) + QuoteArgument(watcher.job.command),
                    CreateNoWindow = true,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    StandardErrorEncoding = Encoding.Default,
                    StandardOutputEncoding = Encoding.Default
                }
            };
            // Standard error goes to the watcher, which also handles Exited, and standard output
            // goes to the job.
            watcher.process.ErrorDataReceived += watcher.OnErrorData;
            watcher.process.OutputDataReceived += watcher.job.OnOutputData;
            // Without this setting the Exited event is never raised, so no rows would be filled.
            watcher.process.EnableRaisingEvents = true;
            watcher.process.Exited += watcher.OnProcessExited;
            watcher.process.Start();
            // Asynchronous reading can only begin after Start, and it must begin on both streams
            // so that neither pipe fills and blocks the process.
            watcher.process.BeginOutputReadLine();
            watcher.process.BeginErrorReadLine();
            // The id is stored so the stop branch can find and kill this process. If Start throws,
            // no id is recorded.
            processIds.Add(watcher.process.Id);
        } catch (Exception ex) {
            Diagnostics.Log.Error(ResourceStrings.LookupString(-139130297) + ex);
        }
    }
    /// <summary>
    /// Runs on the exit thread. All entries share one RowContext whose addresses come from the last
    /// error lines. Each matched line becomes a ScanEntry, a summary string is appended to
    /// hostNames, and AddRow is queued on the UI thread. The returned RowCount is read before those
    /// queued rows are added.
    /// </summary>
    private int FillRows(string target, int rowIndex, List<string> matchLines, List<string> hostNames, List<string> errorLines) {
        ScanEntry entry;
        int index;
        RowContext context = new RowContext();
        context.form = this;
        context.rowIndex = rowIndex;
        context.target = target;
        context.primaryAddress = string.Empty;
        context.backupAddress = string.Empty;
        if (errorLines.Count > 0) {
            int checkedLines = 0;
            // Walks forward over the last two lines, so a later line wins over an earlier one of the
            // same kind. Each line must hold at least two space-separated tokens, or indexing [1]
            // throws.
            for (int line = Math.Max(0, errorLines.Count - 2); line < errorLines.Count; line++) {
                // The first token is the address and the second is the kind that decides which
                // context field it fills.
                string address = errorLines[line].Trim().Split(' ')[0];
                string kind = errorLines[line].Trim().Split(' ')[1];
                if (kind.Contains(ResourceStrings.LookupString(-139130280))) {
                    context.primaryAddress = address;
                } else if (kind.Contains(ResourceStrings.LookupString(-139128895))) {
                    context.backupAddress = address;
                }
                if (checkedLines >= 1) {
                    break;
                }
                checkedLines++;
            }
        }
        // Entries share the context, so the increment in AddRow numbers rows consecutively in
        // queue order. Starting from rowIndex 0, three lines give rows 1, 2 and 3.
        for (index = 0; index < matchLines.Count; index++) {
            string line = matchLines[index];
            entry = new ScanEntry();
            entry.context = context;
            // The first marker found decides. A line containing several markers takes the earliest
            // branch.
            if (line.Contains(ResourceStrings.LookupString(-139130270))) {
                entry.isDirect = true;
            } else if (line.Contains(ResourceStrings.LookupString(-139130259))) {
                entry.isDirect = false;
            } else if (line.Contains(ResourceStrings.LookupString(-139130242))) {
                entry.isDirect = true;
            } else {
                entry.isDirect = false;
            }
            string[] parts = line.Split(' ');
            entry.address = line.Trim().Split(' ')[0];
            // The kind is lowercased, and it is empty when the line has a single token.
            entry.kind = parts.Length > 1 ? parts[1].ToLower() : string.Empty;
            if (entry.kind.Contains(ResourceStrings.LookupString(-139132679))) {
                entry.kind = ResourceStrings.LookupString(-139128906);
            }
            // The last token is used as the quality text when no resolution is found, provided it
            // contains a digit.
            entry.trailingToken = parts[parts.Length - 1];
            entry.isFallback = false;
            // statusText holds the resolution, such as "1280x720", or a placeholder when none is
            // found.
            entry.match = Regex.Match(line, resolutionPattern);
            entry.statusText = entry.match.Value;
            if (!entry.match.Success) {
                entry.statusText = ResourceStrings.LookupString(-139128906);
                if (Regex.IsMatch(entry.trailingToken, numberPattern)) {
                    entry.isFallback = true;
                }
            }
            string separator = ResourceStrings.LookupString(-139090420);
            // When no resolution matched, the last part of this summary is empty.
            hostNames.Add(entry.address + separator + entry.kind + separator + entry.match.Value);
            // Grid changes must happen on the UI thread, so the row appears later, in the order
            // the calls were queued.
            resultsGrid.BeginInvoke(new Action(entry.AddRow));
        }
        return resultsGrid.RowCount;
    }
    private bool IsSupportedUrl(string url) {
        bool supported = false;
        try {
            if (string.IsNullOrEmpty(url)) {
                supported = false;
            } else if (url.StartsWith("https://")
            || url.StartsWith("http://")
            || url.StartsWith("ftp://")
            || url.StartsWith("rtmp://")) {
                supported = true;
            }
            return supported;
        } catch (Exception ex) {
            Diagnostics.Log.Error("视频地址不可用:" + ex.ToString());
            return false;
        }
    }
    private void ElapsedTimer_Tick(object sender, EventArgs e) {
        // The label shows the value before incrementing it. After StartScan resets the counter,
        // the first tick shows 0 and the next shows 1.
        elapsedLabel.Text = elapsedSeconds++ + " 秒";
    }
    /// <summary>
    /// Does nothing without an advanced setting. Column 6 is the link column, given the AddRange
    /// order in InitializeComponent. The format text in column 2 and the link in column 7 build the
    /// message. The last argument is 1 when a link exists and 0 otherwise.
    /// </summary>
    private void ResultsGrid_CellContentClick(object sender, DataGridViewCellEventArgs e) {
        if (!UpdateClipboardMode()) {
            MessageBox.Show("请先对【⚙ 高级选项】进行设置，然后才可右键点【拷贝】  ", "提示 ", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }
        resultsGrid.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
        if (e.ColumnIndex == 6) {
            string format = resultsGrid.CurrentRow.Cells[2].Value.ToString();
            string link = resultsGrid.CurrentRow.Cells[7].Value.ToString();
            string message = format + "  的内容已复制到系统剪贴板" + link;
            if (link != string.Empty) {
                // 复制
                mainForm.ShowCopyMessage(1, message, 1);
                return;
            } 
                // 复制
                mainForm.ShowCopyMessage(1, message, 0);
        }
    }
    private void UrlTextBox_Click(object sender, EventArgs e) {
        // Capping the count at 6 means the hint at 5 appears only once until analyzing resets it.
        if (clickCount < 6)
        {
            clickCount++;
        }
        if (clickCount == 5) {
            MessageBox.Show("使用TurboDL下载器下载其他站点视频后,\r\n复制该下载链接可在这里分析,复制即出分析结果", "提示框", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }
    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// Builds the controls and the grid columns, whose order fixes the cell indexes 0–8 used
    /// elsewhere. The analyze button's text also serves as its state. In the start state it
    /// validates the URL and runs two scans: a 10-second libx264 preview cut to
    /// preview_cut_video.mp4 in the startup folder, then the codec query. In the stop state it
    /// kills any listed process for which ProcessHelper.WaitForExit returns false within 3000 ms,
    /// then clears processIds.
    /// </summary>
    private void InitializeComponent() {
        components = new System.ComponentModel.Container();
        DataGridViewCellStyle linkCellStyle = new DataGridViewCellStyle();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScanResultsForm));
        urlLabel = new Label();
        urlTextBox = new TextBox();
        analyzeButton = new Button();
        resultsGrid = new DataGridView();
        outputLabel = new Label();
        statusLabel = new Label();
        gridPanel = new Panel();
        statusPanel = new Panel();
        elapsedLabel = new Label();
        elapsedCaptionLabel = new Label();
        pasteButton = new Button();
        elapsedTimer = new Timer(components);
        noColumn = new DataGridViewTextBoxColumn();
        nameColumn = new DataGridViewTextBoxColumn();
        formatColumn = new DataGridViewTextBoxColumn();
        bitrateColumn = new DataGridViewTextBoxColumn();
        sizeColumn = new DataGridViewTextBoxColumn();
        qualityColumn = new DataGridViewTextBoxColumn();
        linkColumn = new DataGridViewLinkColumn();
        jsonColumn = new DataGridViewTextBoxColumn();
        m3u8Column = new DataGridViewTextBoxColumn();
        ((System.ComponentModel.ISupportInitialize)resultsGrid).BeginInit();
        gridPanel.SuspendLayout();
        statusPanel.SuspendLayout();
        SuspendLayout();
        urlLabel.AutoSize = true;
        urlLabel.Location = new System.Drawing.Point(18, 14);
        urlLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        urlLabel.Name = "lab1";
        urlLabel.Size = new System.Drawing.Size(89, 18);
        urlLabel.TabIndex = 1;
        urlLabel.Text = "视频地址：";
        urlTextBox.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
        urlTextBox.Location = new System.Drawing.Point(104, 9);
        urlTextBox.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        urlTextBox.Name = "txt";
        urlTextBox.Size = new System.Drawing.Size(1059, 28);
        urlTextBox.TabIndex = 2;
        urlTextBox.Click += UrlTextBox_Click;
        analyzeButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
        analyzeButton.BackColor = System.Drawing.Color.Brown;
        analyzeButton.ForeColor = System.Drawing.Color.White;
        analyzeButton.Location = new System.Drawing.Point(1295, 6);
        analyzeButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        analyzeButton.Name = "btn";
        analyzeButton.Size = new System.Drawing.Size(146, 34);
        analyzeButton.TabIndex = 3;
        analyzeButton.Text = "解析参数";
        analyzeButton.UseVisualStyleBackColor = false;
        analyzeButton.Click += (sender, e) => {
            if (!IsSupportedUrl(urlTextBox.Text.Trim())) {
                MessageBox.Show("视频地址非法。视频地址仅支持https://、http://、ftp://、rtmp://开头的地址  ", "提示 ", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (analyzeButton.Text == "解析参数") {
                string query;
                string previewQuery = string.Format("-c:v libx264 -an -t {0}  {1}preview_cut_video.mp4", 10, Application.StartupPath + "\\");
                query = "mpeg1video";
                if (clickCount == 5 && urlTextBox.Text.Contains("/api/views.do?")) {
                    query = "video/mp4";
                    BuildExtraArguments(query);
                }
                clickCount = 0;
                StartScan(urlTextBox.Text, previewQuery);
                StartScan(urlTextBox.Text, query);
                analyzeButton.Text = "停止分析";
            } else if (analyzeButton.Text == "停止分析") {
                try {
                    analyzeButton.Text = "分析中断..";
                    analyzeButton.Enabled = false;
                    statusLabel.Text = "正在中断分析...,请耐心等待...";
                    Process process = null;
                    foreach (int processId in processIds.ToArray()) {
                        try {
                            process = Process.GetProcessById(processId);
                        } catch (Exception ex) {
                            if (ex.Message.Contains(ResourceStrings.LookupString(-139132725))) {
                                Diagnostics.Log.Error("解析参数结束了:" + ex.Message);
                            }
                            continue;
                        }
                        if (!process.HasExited && !ProcessHelper.WaitForExit(process, 3000)) {
                            try {
                                process.Kill();
                                analyzeButton.Text = "解析参数";
                            } catch (Exception killError) {
                                Diagnostics.Log.Error("错误1:" + killError.Message);
                                MessageBox.Show(killError.Message);
                            }
                        }
                    }
                    processIds.Clear();
                    analyzeButton.Text = "解析参数";
                    MessageBox.Show("分析已停止", "提示框", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                } catch (Exception stopError) {
                    Diagnostics.Log.Error("错误1:" + stopError.Message);
                    MessageBox.Show(stopError.Message);
                }
            }
            analyzeButton.Enabled = true;
        };
        resultsGrid.AllowUserToAddRows = false;
        resultsGrid.AllowUserToDeleteRows = false;
        resultsGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        resultsGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllHeaders;
        resultsGrid.BackgroundColor = System.Drawing.Color.White;
        resultsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        resultsGrid.Columns.AddRange(new DataGridViewColumn[]{noColumn, nameColumn, formatColumn, bitrateColumn, sizeColumn, qualityColumn, linkColumn, jsonColumn, m3u8Column});
        resultsGrid.Dock = DockStyle.Fill;
        resultsGrid.Location = new System.Drawing.Point(0, 0);
        resultsGrid.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        resultsGrid.Name = "dgv";
        resultsGrid.ReadOnly = true;
        resultsGrid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
        resultsGrid.RowTemplate.Height = 23;
        resultsGrid.Size = new System.Drawing.Size(1422, 548);
        resultsGrid.TabIndex = 4;
        resultsGrid.CellContentClick += new DataGridViewCellEventHandler(ResultsGrid_CellContentClick);
        outputLabel.AutoSize = true;
        outputLabel.ForeColor = System.Drawing.Color.Green;
        outputLabel.Location = new System.Drawing.Point(8, 15);
        outputLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        outputLabel.Name = "lab2";
        outputLabel.Size = new System.Drawing.Size(62, 18);
        outputLabel.TabIndex = 5;
        outputLabel.Text = "输出：";
        statusLabel.AutoSize = true;
        statusLabel.ForeColor = System.Drawing.Color.Green;
        statusLabel.Location = new System.Drawing.Point(78, 15);
        statusLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        statusLabel.Name = "lab4";
        statusLabel.Size = new System.Drawing.Size(107, 18);
        statusLabel.TabIndex = 6;
        statusLabel.Text = "状态:未开始分析";
        gridPanel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
        gridPanel.Controls.Add(resultsGrid);
        gridPanel.Location = new System.Drawing.Point(18, 52);
        gridPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        gridPanel.Name = "panel1";
        gridPanel.Size = new System.Drawing.Size(1422, 548);
        gridPanel.TabIndex = 7;
        statusPanel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
        statusPanel.BackColor = System.Drawing.Color.FromArgb(32, 41, 48);
        statusPanel.Controls.Add(elapsedLabel);
        statusPanel.Controls.Add(elapsedCaptionLabel);
        statusPanel.Controls.Add(statusLabel);
        statusPanel.Controls.Add(outputLabel);
        statusPanel.Location = new System.Drawing.Point(22, 609);
        statusPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        statusPanel.Name = "lab3";
        statusPanel.Size = new System.Drawing.Size(1420, 51);
        statusPanel.TabIndex = 8;
        elapsedLabel.AutoSize = true;
        elapsedLabel.ForeColor = System.Drawing.Color.Green;
        elapsedLabel.Location = new System.Drawing.Point(728, 15);
        elapsedLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        elapsedLabel.Name = "timespan";
        elapsedLabel.Size = new System.Drawing.Size(0, 18);
        elapsedLabel.TabIndex = 8;
        elapsedCaptionLabel.AutoSize = true;
        elapsedCaptionLabel.ForeColor = System.Drawing.Color.Green;
        elapsedCaptionLabel.Location = new System.Drawing.Point(658, 15);
        elapsedCaptionLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        elapsedCaptionLabel.Name = "lab5";
        elapsedCaptionLabel.Size = new System.Drawing.Size(62, 18);
        elapsedCaptionLabel.TabIndex = 7;
        elapsedCaptionLabel.Text = "耗时：";
        pasteButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
        pasteButton.BackColor = System.Drawing.Color.Green;
        pasteButton.ForeColor = System.Drawing.Color.White;
        pasteButton.Location = new System.Drawing.Point(1174, 6);
        pasteButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        pasteButton.Name = "setting";
        pasteButton.Size = new System.Drawing.Size(112, 34);
        pasteButton.TabIndex = 9;
        pasteButton.Text = "粘贴网址";
        pasteButton.UseVisualStyleBackColor = false;
        pasteButton.Click += new EventHandler(PasteButton_Click);
        elapsedTimer.Interval = 1000;
        elapsedTimer.Tick += new EventHandler(ElapsedTimer_Tick);
        noColumn.HeaderText = "序号";
        noColumn.MinimumWidth = 8;
        noColumn.Name = "no";
        noColumn.ReadOnly = true;
        nameColumn.HeaderText = "名称";
        nameColumn.MinimumWidth = 8;
        nameColumn.Name = "name";
        nameColumn.ReadOnly = true;
        formatColumn.HeaderText = "编码格式";
        formatColumn.MinimumWidth = 8;
        formatColumn.Name = "ListColVideoFormat";
        formatColumn.ReadOnly = true;
        bitrateColumn.HeaderText = "码率/帧率";
        bitrateColumn.MinimumWidth = 8;
        bitrateColumn.Name = "ListColVideoBit";
        bitrateColumn.ReadOnly = true;
        sizeColumn.HeaderText = "分辨率";
        sizeColumn.MinimumWidth = 8;
        sizeColumn.Name = "size";
        sizeColumn.ReadOnly = true;
        qualityColumn.HeaderText = "质量";
        qualityColumn.MinimumWidth = 8;
        qualityColumn.Name = "zl";
        qualityColumn.ReadOnly = true;
        linkCellStyle.SelectionBackColor = System.Drawing.Color.White;
        linkColumn.DefaultCellStyle = linkCellStyle;
        linkColumn.HeaderText = "拷贝直链";
        linkColumn.MinimumWidth = 8;
        linkColumn.Name = "link";
        linkColumn.ReadOnly = true;
        linkColumn.ToolTipText = "点击当前单元格，然后按鼠标右键";
        jsonColumn.HeaderText = "ueqJson";
        jsonColumn.MinimumWidth = 8;
        jsonColumn.Name = "ueqJson";
        jsonColumn.ReadOnly = true;
        jsonColumn.Visible = false;
        m3u8Column.HeaderText = "Is_Canzm3u8";
        m3u8Column.MinimumWidth = 8;
        m3u8Column.Name = "Is_Canzm3u8";
        m3u8Column.ReadOnly = true;
        m3u8Column.Visible = false;
        AutoScaleDimensions = new System.Drawing.SizeF(9f, 18f);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = System.Drawing.Color.White;
        ClientSize = new System.Drawing.Size(1458, 664);
        Controls.Add(pasteButton);
        Controls.Add(statusPanel);
        Controls.Add(gridPanel);
        Controls.Add(analyzeButton);
        Controls.Add(urlTextBox);
        Controls.Add(urlLabel);
        Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        Name = "GetMoreVideoURL";
        StartPosition = FormStartPosition.CenterParent;
        Text = "获取视频分析";
        Load+= new EventHandler(ScanResultsForm_Load);
        ((System.ComponentModel.ISupportInitialize)resultsGrid).EndInit();
        gridPanel.ResumeLayout(false);
        statusPanel.ResumeLayout(false);
        statusPanel.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
    /// <summary>
    /// Shared by every ScanEntry from one FillRows call. rowIndex increases as each AddRow runs,
    /// and the two addresses are appended to non-direct links.
    /// </summary>
    private sealed class RowContext {
        public ScanResultsForm form;
        public int rowIndex;
        public string target;
        public string backupAddress;
        public string primaryAddress;
    }
    /// <summary>
    /// One watcher per started process. It handles that process's error stream and exit.
    /// </summary>
    private sealed class ProcessWatcher {
        public Process process;
        public ScanJob job;
        public Action updateRowsAction;
        /// <summary>
        /// Runs on a thread-pool thread, and null or empty lines are skipped. The first marker
        /// found sets the form-wide errorStatus, so with two scans the latest line wins. A matching
        /// https line instead stores the text before the last marker's occurrence as hostName and
        /// kills the process, which then raises Exited.
        /// </summary>
        internal void OnErrorData(object sender, DataReceivedEventArgs e) {
            try {
                string line = e.Data;
                if (!string.IsNullOrEmpty(line)) {
                    if (line.Contains(ResourceStrings.LookupString(-139093201))) {
                        job.form.errorStatus = ResourceStrings.LookupString(-139132580);
                    } else if (line.Contains(ResourceStrings.LookupString(-139093769))) {
                        job.form.errorStatus = ResourceStrings.LookupString(-139132509);
                    } else if (line.Contains(ResourceStrings.LookupString(-139132472))) {
                        job.form.errorStatus = ResourceStrings.LookupString(-139132456);
                    } else if (line.Contains(ResourceStrings.LookupString(-139129343))) {
                        job.form.errorStatus = ResourceStrings.LookupString(-139129327);
                    } else if (line.Contains(ResourceStrings.LookupString(-139129274))) {
                        job.form.errorStatus = ResourceStrings.LookupString(-139129248);
                    } else if (line.Contains(ResourceStrings.LookupString(-139091462)) && line.StartsWith("https://") && line.Contains(ResourceStrings.LookupString(-139094130))) {
                        int end = line.LastIndexOf(ResourceStrings.LookupString(-139094130));
                        job.hostName = line.Substring(0, end);
                        process.Kill();
                    }
                }
            } catch (Exception ex) {
                Diagnostics.Log.Error(ResourceStrings.LookupString(-139129223) + ex.Message);
            }
        }
        /// <summary>
        /// Each started process has its own watcher, so with two scans this runs twice. Each run
        /// waits for the last output lines, fills rows from its own job and drops its process id;
        /// the button is reset once no scan is left.
        /// </summary>
        internal void OnProcessExited(object sender, EventArgs e) {
            try {
                // WaitForExit with no timeout also waits for the redirected output handlers to
                // finish, so the job's line lists are complete before FillRows reads them.
                process.WaitForExit();
                if (job.resetButtonAction == null) {
                    job.resetButtonAction = new Action(job.ResetRunButton);
                }
                // Queued before resetButtonAction on the same UI queue, so ResetRunButton sees
                // this id already removed.
                job.form.BeginInvoke(new Action(() => job.form.processIds.Remove(process.Id)));
                job.form.BeginInvoke(job.resetButtonAction);
                job.form.elapsedTimer.Stop();
                // Row numbering continues from job.rowCount.
                job.form.FillRows(job.command, job.rowCount, job.matchLines, job.hostNames, job.errorLines);
                if (updateRowsAction == null) {
                    updateRowsAction = new Action(UpdateRows);
                }
                // Queued after the AddRow calls that FillRows queued, so the status reads a
                // RowCount that already includes them.
                job.form.BeginInvoke(updateRowsAction);
            } catch (Exception ex) {
                Diagnostics.Log.Error(ResourceStrings.LookupString(-139129186) + ex.Message);
            }
        }
        /// <summary>
        /// If a hostName was captured, adds one extra row with it in the format column. Then it
        /// sets the status: a row count when rows exist, otherwise errorStatus if set, otherwise a
        /// default message.
        /// </summary>
        internal void UpdateRows() {
            ScanResultsForm form = job.form;
            if (job.hostName != string.Empty) {
                int rowIndex = form.resultsGrid.Rows.Add();
                DataGridViewCellCollection cells = form.resultsGrid.Rows[rowIndex].Cells;
                job.rowCount = rowIndex + 1;
                // rowCount takes the row's place in the grid, so it follows the rows AddRow numbered.
                cells[0].Value = job.rowCount;
                cells[1].Value = form.videoName;
                cells[2].Value = job.hostName;
                cells[6].Value = ResourceStrings.LookupString(-139129153);
                cells[4].Value = ResourceStrings.LookupString(-139129142);
                cells[7].Value = string.Empty;
            }
            if (process.HasExited && form.resultsGrid.RowCount > 0) {
                form.statusLabel.Text = ResourceStrings.LookupString(-139129131) + form.resultsGrid.RowCount + ResourceStrings.LookupString(-139129104);
                return;
            }
            if (process.HasExited && form.resultsGrid.RowCount == 0) {
                if (!string.IsNullOrEmpty(form.errorStatus)) {
                    form.statusLabel.Text = form.errorStatus;
                    return;
                }
                form.statusLabel.Text = ResourceStrings.LookupString(-139129091);
                return;
            }
            if (!string.IsNullOrEmpty(form.errorStatus)) {
                form.statusLabel.Text = form.errorStatus;
                return;
            }
            form.statusLabel.Text = ResourceStrings.LookupString(-139129064);
        }
    }
    /// <summary>
    /// Per-process state. Its lists are filled from the standard-output thread and read after exit.
    /// </summary>
    private sealed class ScanJob {
        public ScanResultsForm form;
        public string hostName;
        public string query;
        public List<string> outputLines;
        public List<string> errorLines;
        public List<string> matchLines;
        public List<string> extraLines;
        public string command;
        public int rowCount;
        public List<string> hostNames;
        public Action showStatusAction;
        public Action resetButtonAction;
        /// <summary>
        /// For each non-empty line, queues the parsing status and rewrites the line with a regex. A
        /// line holding both markers is split into outputLines and goes no further. Other lines can
        /// land in errorLines, matchLines, or both.
        /// </summary>
        internal void OnOutputData(object sender, DataReceivedEventArgs e) {
            try {
                string line = string.Empty;
                if (!string.IsNullOrEmpty(e.Data)) {
                    // The delegate is created once per job and reused for every later line.
                    form.BeginInvoke(showStatusAction ?? (showStatusAction = new Action(ShowParsingStatus)));
                    line = new Regex(ResourceStrings.LookupString(-139094015)).Replace(e.Data, ResourceStrings.LookupString(-139096729));
                    if (query.Contains(ResourceStrings.LookupString(-139132737))) {
                        form.videoName = line;
                    }
                }
                if (!string.IsNullOrEmpty(line) && line.Contains(ResourceStrings.LookupString(-139132725)) && line.Contains(ResourceStrings.LookupString(-139132716))) {
                    outputLines.AddRange(line.Replace('|', ' ').Split(' '));
                    return;
                }
                if (line != null && !line.StartsWith(ResourceStrings.LookupString(-139132706)) && !line.StartsWith(ResourceStrings.LookupString(-139087068))) {
                    if (line.Contains(ResourceStrings.LookupString(-139132696))) {
                        errorLines.Add(line);
                    }
                    // A line is kept if it matches formatPattern or contains the marker. It is
                    // also kept if both the URL and the line match extraPattern.
                    if (Regex.IsMatch(line, form.formatPattern)
                        || line.Contains(ResourceStrings.LookupString(-139132679))
                        || Regex.IsMatch(command, form.extraPattern) && Regex.IsMatch(line, form.extraPattern)) {
                        matchLines.Add(line);
                    }
                }
            } catch (Exception ex) {
                Diagnostics.Log.Error(ResourceStrings.LookupString(-139132659) + ex.Message);
            }
        }
        internal void ShowParsingStatus() {
            form.statusLabel.Text = ResourceStrings.LookupString(-139132622);
        }
        /// <summary>
        /// With two scans, the button returns to its start text only after both exit callbacks have
        /// removed their ids.
        /// </summary>
        internal void ResetRunButton() {
            if (form.processIds.Count == 0) {
                form.analyzeButton.Text = "解析参数";
            }
        }
    }
    /// <summary>
    /// One entry per matched output line. AddRow turns it into a grid row.
    /// </summary>
    private sealed class ScanEntry {
        public string statusText;
        public string kind;
        public Match match;
        public bool isFallback;
        public string trailingToken;
        public bool isDirect;
        public string address;
        public RowContext context;
        /// <summary>
        /// Maps the shorter side to a band. A 1920 by 1080 source gives 1080, which falls in the
        /// 1080–1439 band. Anything below 480 gets the last label.
        /// </summary>
        private static string QualityLabel(int size) {
            if (size >= 480 && size < 720) {
                return ResourceStrings.LookupString(-139129031);
            }
            if (size >= 720 && size < 1080) {
                return ResourceStrings.LookupString(-139129020);
            }
            if (size >= 1080 && size < 1440) {
                return ResourceStrings.LookupString(-139129003);
            }
            if (size >= 1440 && size < 2160) {
                return ResourceStrings.LookupString(-139128984);
            }
            if (size >= 2160 && size < 4320) {
                return ResourceStrings.LookupString(-139128963);
            }
            if (size >= 4320) {
                return ResourceStrings.LookupString(-139128944);
            }
            return ResourceStrings.LookupString(-139128921);
        }
        internal void AddRow() {
            DataGridView grid = context.form.resultsGrid;
            int rowIndex = grid.Rows.Add();
            DataGridViewCellCollection cells = grid.Rows[rowIndex].Cells;
            // The shared counter is incremented before use, so numbering starts at
            // context.rowIndex + 1.
            context.rowIndex++;
            cells[0].Value = context.rowIndex;
            cells[1].Value = context.form.videoName;
            cells[2].Value = context.target;
            cells[3].Value = statusText;
            cells[4].Value = kind;
            if (!string.IsNullOrEmpty(match.Value)) {
                string separator = ResourceStrings.LookupString(-139129039);
                // Width and height are read from either side of the first occurrence of a
                // looked-up separator.
                int width = int.Parse(match.Value.Substring(0, match.Value.IndexOf(separator)));
                int height = int.Parse(match.Value.Substring(match.Value.IndexOf(separator) + 1));
                // If either side is 10 or less, the quality cell is left unset. For sides 1280 and
                // 720, the shorter side, 720, picks the 720–1079 band.
                if (width > 10 && height > 10) {
                    cells[5].Value = QualityLabel(width < height ? width : height);
                }
            } else if (isFallback) {
                cells[5].Value = trailingToken;
            } else {
                cells[5].Value = ResourceStrings.LookupString(-139128906);
            }
            cells[6].Value = ResourceStrings.LookupString(-139129153);
            // A direct link is the address alone. Otherwise the address is joined with the backup
            // or primary address, depending on the kind.
            if (isDirect) {
                cells[7].Value = address;
            } else if (kind.Contains(ResourceStrings.LookupString(-139128895))) {
                cells[7].Value = address + ResourceStrings.LookupString(-139071158) + context.backupAddress;
            } else {
                cells[7].Value = address + ResourceStrings.LookupString(-139071158) + context.primaryAddress;
            }
            // The hidden column 8 records whether the link is direct.
            cells[8].Value = isDirect;
        }
    }
}
