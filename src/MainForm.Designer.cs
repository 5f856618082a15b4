using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

internal sealed partial class MainForm : Form
{
	private IContainer components;
	private MenuStrip menuStrip;
	private ToolStripMenuItem settingsMenu;
	private ToolStripMenuItem namingMenu;
	private ToolStripMenuItem optionsMenu;
	private ToolStripMenuItem playMenu;
	private ToolStripMenuItem openMenu;
	private ToolStripMenuItem toolsMenu;
	private ToolStripMenuItem scanMenuItem;
	private ToolStripMenuItem segmentsMenuItem;
	private ToolStripMenuItem detailsMenuItem;
	private ToolStripMenuItem logErrorsMenuItem;
	private ToolStripMenuItem showMessagesMenuItem;
	private ToolStripMenuItem timestampMenuItem;
	private ToolStripMenuItem autoNameMenuItem;
	private ToolStripMenuItem keepNamesMenuItem;
	private ToolStripMenuItem keepTimestampMenuItem;
	private ToolStripMenuItem appendNameMenuItem;
	private ToolStripMenuItem confirmOverwriteMenuItem;
	private ToolStripMenuItem skipExistingMenuItem;
	private ToolStripMenuItem autoDownloadMenuItem;
	private ToolStripMenuItem dataFlagMenuItem;
	private ToolStripMenuItem checkDoneMenuItem;
	private ToolStripMenuItem extraOptionMenuItem;
	private ToolStripMenuItem qualityLowMenuItem;
	private ToolStripMenuItem qualityHighMenuItem;
	private ToolStripMenuItem fastModeMenuItem;
	private ToolStripMenuItem highQualityMenuItem;
	private ToolStripMenuItem stereoMenuItem;
	private ToolStripMenuItem lowLatencyMenuItem;
	private ToolStripMenuItem compactModeMenuItem;
	private ToolStripMenuItem exclusiveModeMenuItem;
	private ToolStripMenuItem modeTwoMenuItem;
	private ToolStripMenuItem presetZeroMenuItem;
	private ToolStripMenuItem presetOneMenuItem;
	private ToolStripMenuItem presetTwoMenuItem;
	private ToolStripMenuItem presetThreeMenuItem;
	private ToolStripMenuItem openInternalMenuItem;
	private ToolStripMenuItem openDefaultMenuItem;
	private ToolStripMenuItem openExternalMenuItem;
	private Label sourceLabel;
	private TextBox sourceTextBox;
	private Label nameLabel;
	private TextBox nameTextBox;
	private Label outputLabel;
	private TextBox OutputDirectoryBox;
	private Label searchLabel;
	private TextBox searchTextBox;
	private Label expiryLabel;
	private TextBox expiryTextBox;
	private ComboBox extensionComboBox;
	private ComboBox modeComboBox;
	private ComboBox formatComboBox;
	private Button startButton;
	private Button retryButton;
	private FlickerFreeListView itemsListView;
	private ContextMenuStrip listMenu;
	private ToolStripMenuItem openFileMenuItem;
	private ToolStripMenuItem saveRecordsMenuItem;
	private System.Windows.Forms.Timer statusTimer;
	private System.Windows.Forms.Timer analysisTimer;

	public MainForm()
	{
		ProcessChecker.CheckDuplicateInstance();
		InitializeComponent();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private static ToolStripMenuItem CheckItem(string text)
	{
		return new ToolStripMenuItem(text) { CheckOnClick = true };
	}

	private static Label CaptionLabel(string text, int top)
	{
		return new Label { Text = text, AutoSize = true, Location = new Point(12, top + 4) };
	}

	private void InitializeComponent()
	{
		components = new Container();
		menuStrip = new MenuStrip();
		logErrorsMenuItem = CheckItem("记录错误");
		showMessagesMenuItem = CheckItem("完成提示");
		autoDownloadMenuItem = CheckItem("剪贴板自动下载");
		dataFlagMenuItem = CheckItem("保存数据");
		checkDoneMenuItem = CheckItem("完成检查");
		extraOptionMenuItem = CheckItem("附加选项");
		modeTwoMenuItem = CheckItem("模式二");
		autoNameMenuItem = CheckItem("自动命名");
		keepNamesMenuItem = CheckItem("名称加时间");
		keepTimestampMenuItem = CheckItem("按记录命名");
		appendNameMenuItem = CheckItem("追加标题");
		timestampMenuItem = CheckItem("加时间戳");
		confirmOverwriteMenuItem = CheckItem("重名确认");
		skipExistingMenuItem = CheckItem("同名前缀检查");
		qualityLowMenuItem = CheckItem("低画质");
		qualityHighMenuItem = CheckItem("高画质");
		fastModeMenuItem = CheckItem("快速模式");
		highQualityMenuItem = CheckItem("高质量");
		stereoMenuItem = CheckItem("立体声");
		lowLatencyMenuItem = CheckItem("低延迟");
		compactModeMenuItem = CheckItem("精简模式");
		exclusiveModeMenuItem = CheckItem("独占模式");
		presetZeroMenuItem = CheckItem("预设一");
		presetOneMenuItem = CheckItem("预设二");
		presetTwoMenuItem = CheckItem("预设三");
		presetThreeMenuItem = CheckItem("预设四");
		openInternalMenuItem = CheckItem("内置播放器");
		openDefaultMenuItem = CheckItem("默认程序");
		openExternalMenuItem = CheckItem("外部播放器");
		namingMenu = new ToolStripMenuItem("命名", null, autoNameMenuItem, keepNamesMenuItem, keepTimestampMenuItem, appendNameMenuItem, timestampMenuItem, confirmOverwriteMenuItem, skipExistingMenuItem);
		optionsMenu = new ToolStripMenuItem("选项", null, logErrorsMenuItem, showMessagesMenuItem, autoDownloadMenuItem, dataFlagMenuItem, checkDoneMenuItem, extraOptionMenuItem, modeTwoMenuItem);
		playMenu = new ToolStripMenuItem("播放", null, qualityLowMenuItem, qualityHighMenuItem, fastModeMenuItem, highQualityMenuItem, stereoMenuItem, lowLatencyMenuItem, compactModeMenuItem, exclusiveModeMenuItem, presetZeroMenuItem, presetOneMenuItem, presetTwoMenuItem, presetThreeMenuItem);
		openMenu = new ToolStripMenuItem("打开方式", null, openInternalMenuItem, openDefaultMenuItem, openExternalMenuItem);
		settingsMenu = new ToolStripMenuItem("设置", null, namingMenu, optionsMenu, playMenu, openMenu);
		scanMenuItem = new ToolStripMenuItem("视频地址分析", null, (sender, e) => new ScanResultsForm(this, sourceTextBox.Text).ShowDialog(this));
		segmentsMenuItem = new ToolStripMenuItem("分段下载", null, (sender, e) => new Thread(() => DownloadSegments()) { IsBackground = true }.Start());
		segmentsMenuItem.Enabled = false;
		detailsMenuItem = new ToolStripMenuItem("详细信息", null, (sender, e) => new DetailsForm(this).ShowDialog(this));
		toolsMenu = new ToolStripMenuItem("工具", null, scanMenuItem, segmentsMenuItem, detailsMenuItem);
		menuStrip.Items.AddRange(new ToolStripItem[] { settingsMenu, toolsMenu });
		sourceLabel = CaptionLabel("视频地址", 36);
		sourceTextBox = new TextBox { Location = new Point(100, 36), Size = new Size(560, 24) };
		nameLabel = CaptionLabel("文件名", 68);
		nameTextBox = new TextBox { Location = new Point(100, 68), Size = new Size(300, 24) };
		extensionComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(410, 68), Size = new Size(80, 24) };
		extensionComboBox.Items.AddRange(new object[] { "mp4", "mkv", "flv", "ts", "mp3" });
		modeComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(500, 68), Size = new Size(80, 24) };
		modeComboBox.Items.AddRange(new object[] { "模式一", "模式二" });
		formatComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(590, 68), Size = new Size(70, 24) };
		formatComboBox.Items.AddRange(new object[] { "默认" });
		outputLabel = CaptionLabel("输出目录", 100);
		OutputDirectoryBox = new TextBox { Location = new Point(100, 100), Size = new Size(560, 24) };
		searchLabel = CaptionLabel("播放过滤", 132);
		searchTextBox = new TextBox { Location = new Point(100, 132), Size = new Size(300, 24) };
		expiryLabel = CaptionLabel("到期时间", 132);
		expiryLabel.Location = new Point(420, 136);
		expiryTextBox = new TextBox { Location = new Point(500, 132), Size = new Size(160, 24), ReadOnly = true };
		startButton = new Button { Text = "开始", Location = new Point(680, 34), Size = new Size(90, 40), Enabled = false };
		startButton.Click += (sender, e) => StartAnalysis(1, string.Empty, 0);
		retryButton = new Button { Text = "重试", Location = new Point(680, 90), Size = new Size(90, 40), Enabled = false };
		retryButton.Click += (sender, e) => StartAnalysis(1, string.Empty, 1);
		openFileMenuItem = new ToolStripMenuItem("打开文件", null, (sender, e) => OpenSelectedFile());
		saveRecordsMenuItem = new ToolStripMenuItem("保存记录", null, (sender, e) => SaveSelectedRecords());
		listMenu = new ContextMenuStrip(components);
		listMenu.Items.AddRange(new ToolStripItem[] { openFileMenuItem, saveRecordsMenuItem });
		itemsListView = new FlickerFreeListView
		{
			View = View.Details,
			FullRowSelect = true,
			Location = new Point(12, 168),
			Size = new Size(760, 300),
			Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
			ContextMenuStrip = listMenu
		};
		itemsListView.Columns.AddRange(new ColumnHeader[]
		{
			new ColumnHeader { Text = "序号" },
			new ColumnHeader { Text = "文件" },
			new ColumnHeader { Text = "大小" },
			new ColumnHeader { Text = "进度" },
			new ColumnHeader { Text = "状态" },
			new ColumnHeader { Text = "命名" },
			new ColumnHeader { Text = "其他" },
			new ColumnHeader { Text = "完成时间" },
			new ColumnHeader { Text = "目录" },
			new ColumnHeader { Text = "标题" }
		});
		itemsListView.ColumnClick += OnColumnClick;
		statusTimer = new System.Windows.Forms.Timer(components) { Interval = 3600000 };
		statusTimer.Tick += OnCheckExpiry;
		analysisTimer = new System.Windows.Forms.Timer(components) { Interval = 1000 };
		analysisTimer.Tick += OnClipboardPaste;
		AutoScaleMode = AutoScaleMode.Font;
		ClientSize = new Size(784, 480);
		Controls.AddRange(new Control[] { itemsListView, startButton, retryButton, expiryTextBox, expiryLabel, searchTextBox, searchLabel, OutputDirectoryBox, outputLabel, formatComboBox, modeComboBox, extensionComboBox, nameTextBox, nameLabel, sourceTextBox, sourceLabel, menuStrip });
		MainMenuStrip = menuStrip;
		StartPosition = FormStartPosition.CenterScreen;
		Text = "视频下载转换工具";
		Load += OnFormLoad;
		FormClosing += (sender, e) =>
		{
			SaveUserData();
			SaveSettings();
		};
	}
}
