/*
 * Checks that a new form leaves start, retry, the segments menu and the analysis timer disabled
 * without a passing session, and that loading a session file stored for another machine code
 * deletes the file, clears the user name and leaves start disabled.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using bdmtool;
using Xunit;

public class LicenceTests
{
	[Fact]
	public void StartLeavesEveryJobStartOffUntilTheSessionPasses()
	{
		using (MainForm form = FormHarness.NewForm())
		{
			Assert.False(((Button)FormHarness.Get(form, "startButton")).Enabled);
			Assert.False(((Button)FormHarness.Get(form, "retryButton")).Enabled);
			Assert.False(((ToolStripMenuItem)FormHarness.Get(form, "segmentsMenuItem")).Enabled);
			Assert.False(((Timer)FormHarness.Get(form, "analysisTimer")).Enabled);
		}
	}

	[Fact]
	public void SessionFileOfAnotherMachineIsRefusedAndDeleted()
	{
		using (MainForm form = FormHarness.NewForm())
		{
			string sessionPath = (string)FormHarness.Get(form, "sessionPath");
			User user = new User();
			user.SetCode("another machine");
			user.SetUserName("someone");
			using (FileStream stream = new FileStream(sessionPath, FileMode.Create))
			{
				// The session is written with BinaryFormatter, the format LoadSession reads.
				new BinaryFormatter().Serialize(stream, user);
			}

			FormHarness.Call(form, "LoadSession");

			Assert.False(File.Exists(sessionPath));
			Assert.Equal(string.Empty, FormHarness.Get(form, "userName"));
			Assert.False((bool)FormHarness.Call(form, "IsSessionValid"));
			Assert.False(((Button)FormHarness.Get(form, "startButton")).Enabled);
		}
	}
}
