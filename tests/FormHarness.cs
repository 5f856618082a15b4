/*
 * Helpers that let tests create MainForm, reach its private fields, properties, methods and nested
 * types by name, add rows, run queued UI work, launch ffmpeg and make scratch directories. The
 * assembly attribute makes xUnit run tests one at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Reaches MainForm's private members and nested classes the way the program's own code does, and
/// pumps the form's queued BeginInvoke calls.
/// </summary>
internal static class FormHarness
{
	/// <summary>
	/// Lookups by name also find private and static members.
	/// </summary>
	private const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	public static MainForm NewForm()
	{
		MainForm form = new MainForm();
		// Reading Handle forces the list's window handle, and its form's, to exist; queued
		// BeginInvoke calls need it. The value itself is unused.
		IntPtr handle = List(form).Handle;
		return form;
	}

	public static ListView List(MainForm form)
	{
		return (ListView)Get(form, "itemsListView");
	}

	public static ListViewItem AddRow(MainForm form, params string[] cells)
	{
		ListViewItem item = new ListViewItem(cells[0]);
		// Every row gets ten cells: the item text plus nine subitems. Missing cells are blank and
		// any past the tenth are dropped; AddRow(form, "1", "clip.mp4") fills cells 0 and 1 and
		// leaves 2 to 9 empty.
		for (int index = 1; index < 10; index++)
		{
			item.SubItems.Add(index < cells.Length ? cells[index] : string.Empty);
		}
		List(form).Items.Add(item);
		return item;
	}

	public static object Nested(string name)
	{
		// The true argument allows a non-public parameterless constructor.
		return Activator.CreateInstance(typeof(MainForm).GetNestedType(name, All), true);
	}

	public static object Get(object target, string name)
	{
		// Fields are tried before properties.
		FieldInfo field = target.GetType().GetField(name, All);
		if (field != null)
		{
			return field.GetValue(target);
		}
		return target.GetType().GetProperty(name, All).GetValue(target);
	}

	public static void Set(object target, string name, object value)
	{
		// Set handles fields only, not properties.
		target.GetType().GetField(name, All).SetValue(target, value);
	}

	public static object Call(object target, string name, params object[] arguments)
	{
		return target.GetType().GetMethod(name, All).Invoke(target, arguments);
	}

	public static DataReceivedEventArgs Line(string data)
	{
		// DataReceivedEventArgs has no public constructor, so a fake output line is built through
		// its non-public string constructor.
		ConstructorInfo constructor = typeof(DataReceivedEventArgs).GetConstructor(All, null, new[] { typeof(string) }, null);
		return (DataReceivedEventArgs)constructor.Invoke(new object[] { data });
	}

	/// <summary>
	/// Runs the form's message loop until the condition holds or ten seconds pass.
	/// </summary>
	public static bool PumpUntil(Func<bool> condition)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!condition() && watch.ElapsedMilliseconds < 10000)
		{
			// DoEvents runs queued messages, including the form's BeginInvoke calls.
			Application.DoEvents();
			System.Threading.Thread.Sleep(10);
		}
		// One last pass before the final check, so work queued just as the loop ended is applied.
		Application.DoEvents();
		return condition();
	}

	/// <summary>
	/// A real ffmpeg run, reading its error stream as the program's handlers do.
	/// </summary>
	public static Process Ffmpeg(string arguments)
	{
		// -nostdin keeps ffmpeg from reading the console; EnableRaisingEvents lets the process
		// raise Exited.
		return new Process
		{
			StartInfo = new ProcessStartInfo
			{
				FileName = "ffmpeg",
				Arguments = "-hide_banner -nostdin " + arguments,
				CreateNoWindow = true,
				RedirectStandardError = true,
				RedirectStandardOutput = true,
				UseShellExecute = false
			},
			EnableRaisingEvents = true
		};
	}

	public static string TempDirectory()
	{
		// Each call makes a new, uniquely named directory; none are deleted.
		string path = Path.Combine(Path.GetTempPath(), "bdmtool-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}
}
