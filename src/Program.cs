/*
 * Starts the WinForms application with crash logging and supplies small helpers for the OS version
 * check, duplicate-instance detection, log writing and list sorting. Main hooks both the UI-thread
 * and AppDomain exception events before running MainForm. Each handler formats the exception and
 * passes it to WriteCrashLog before showing a dialog.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

internal sealed class WindowsVersionHelper
{
	internal static int GetWindowsVersion()
	{
		int result;
		// Versions 6.2 and above map to 8 and anything lower maps to 7; e.g. 6.1 gives 7 and 10.0
		// gives 8.
		Version version = Environment.OSVersion.Version;
		Version value = new Version("6.2");
		if (version.CompareTo(value) >= 0)
		{
			result = 8;
		}
		else
		{
			result = 7;
		}
		return result;
	}
}

internal static class Program
{
	private static bool exited;

	[STAThread]
	private static void Main()
	{
		try
		{
			// The exception mode has to be set before any control is created; otherwise
			// SetUnhandledExceptionMode throws InvalidOperationException, which the catch below
			// logs.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += new ThreadExceptionEventHandler(Program.OnThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Program.OnUnhandledException);
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}
		catch (Exception ex)
		{
			Program.WriteCrashLog(string.Format("崩溃时间：" + DateTime.Now.ToString() + "\n崩溃代码：0x={0}\t{1}\n{2}", ex.GetType().Name, ex.Message, ex.StackTrace));
			MessageBox.Show("程序出现严重错误，请重启软件!\n若是无法启动，请联系作者反馈问题.", "致命错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
		// Set however Main ends, whether normally or through the catch.
		Program.exited = true;
	}

	public static void AppendLog(string message)
	{
		// Log.txt sits in the application base directory, while WriteCrashLog writes under the
		// current working directory, so the two logs can end up in different folders.
		using (FileStream fileStream = new FileStream(AppDomain.CurrentDomain.BaseDirectory + "Log.txt", FileMode.Append))
		{
			using (StreamWriter streamWriter = new StreamWriter(fileStream, Encoding.UTF8))
			{
				streamWriter.WriteLine(message);
			}
		}
	}

	public static void RegisterErrorHandlers()
	{
		try
		{
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += new ThreadExceptionEventHandler(Program.OnThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Program.OnUnhandledException);
		}
		catch (Exception ex)
		{
			Program.WriteCrashLog(string.Format("崩溃时间：" + DateTime.Now.ToString() + "\n崩溃代码：0x={0}\t{1}\n{2}", ex.GetType().Name, ex.Message, ex.StackTrace));
			MessageBox.Show("程序出现严重错误，请重启软件!\n若是无法启动，请联系作者反馈问题.", "致命错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
	}

	private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
	{
		string text;
		Exception exception = e.Exception;
		if (exception != null)
		{
			text = string.Format("崩溃时间：" + DateTime.Now.ToString() + "\n崩溃代码：0x={0}\t{1}\n{2}", exception.GetType().Name, exception.Message, exception.StackTrace);
		}
		else
		{
			text = string.Format("未捕获到错误码:\n   线程：{0}   ", e);
		}
		Program.WriteCrashLog(text);
		// Yes ends the process at once with code 0; No returns and lets the application continue.
		if (MessageBox.Show("出现错误" + exception.Message, "致命错误", MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.Yes)
		{
			Environment.Exit(0);
		}
	}

	private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
	{
		Exception ex = e.ExceptionObject as Exception;
		string text;
		if (ex != null)
		{
			text = string.Format("崩溃时间：" + DateTime.Now.ToString() + "\n崩溃代码：{0}\n{1}", ex.Message, ex.StackTrace);
		}
		else
		{
			text = string.Format("未捕获到错误码:\n   线程：{0}   ", e);
		}
		Program.WriteCrashLog(text);
		MessageBox.Show("程序出现严重错误，请重启软件!\n若是无法启动，请联系作者反馈问题.", "致命错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
	}

	private static void WriteCrashLog(string message)
	{
		// Log/Log.log is relative to the current directory and is opened for appending, with a
		// dashed line separating entries.
		if (!Directory.Exists("./Log/"))
		{
			Directory.CreateDirectory("./Log/");
		}
		using (StreamWriter streamWriter = new StreamWriter("Log/Log.log", true))
		{
			streamWriter.WriteLine(message);
			streamWriter.WriteLine("------------------------------------------");
			streamWriter.Close();
		}
	}
}

internal sealed class ProcessChecker
{
	internal static void CheckDuplicateInstance()
	{
		try
		{
			FileVersionInfo fileVersionInfo;
			string productName = "BillDwTool";
			using Process current = Process.GetCurrentProcess();
			Process[] processes = Process.GetProcesses();
			for (int i = 0; i < processes.Length; i++)
			{
				using Process process = processes[i];
				// The current process is skipped by Id so the running instance never matches
				// itself.
				if (process.Id == current.Id)
				{
					continue;
				}
				fileVersionInfo = null;
				try
				{
					// Reading MainModule throws for processes that cannot be inspected, such as
					// protected ones, and those processes are skipped.
					fileVersionInfo = process.MainModule.FileVersionInfo;
				}
				catch (Exception)
				{
					continue;
				}
				// Both FileDescription and ProductName must contain productName before the process
				// exits.
				if (fileVersionInfo.FileDescription != null && fileVersionInfo.FileDescription.Contains(productName) && fileVersionInfo.ProductName != null && fileVersionInfo.ProductName.Contains(productName))
				{
					Diagnostics.Log.Warn("程序重复启动，已复用，窗口将会自动关闭...");
					Environment.Exit(0);
				}
			}
		}
		catch (Exception ex)
		{
			Diagnostics.Log.Error(ex.Message);
		}
	}
}

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class StringBuilderExtensions
{
	internal static StringBuilder AppendTail(StringBuilder builder, string value, int startIndex)
	{
		// Appends value from startIndex to its end; e.g. abcdef with 2 appends cdef, and a
		// startIndex equal to the length appends nothing.
		return builder.Append(value, startIndex, value.Length - startIndex);
	}
}

internal sealed class ListItemComparer : System.Collections.IComparer
{
	private int column;

	private SortOrder order;

	public ListItemComparer(int column, SortOrder order)
	{
		this.column = column;
		this.order = order;
	}

	public int Compare(object x, object y)
	{
		int result;
		// Only column 0 is compared numerically, and only when both texts parse as int; e.g. 9
		// sorts before 10 numerically but after it as strings.
		if (this.column == 0)
		{
			int left;
			int right;
			if (int.TryParse(((ListViewItem)x).SubItems[this.column].Text, out left) && int.TryParse(((ListViewItem)y).SubItems[this.column].Text, out right))
			{
				result = left.CompareTo(right);
			}
			else
			{
				result = string.Compare(((ListViewItem)x).SubItems[this.column].Text, ((ListViewItem)y).SubItems[this.column].Text);
			}
		}
		else
		{
			result = string.Compare(((ListViewItem)x).SubItems[this.column].Text, ((ListViewItem)y).SubItems[this.column].Text);
		}
		// Any order other than Ascending, including None, reverses the result.
		if (this.order == SortOrder.Ascending)
		{
			return result;
		}
		return -result;
	}
}
