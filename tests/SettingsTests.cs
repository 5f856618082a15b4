/*
 * Sets three menu checks and the output folder, calls SaveUserData, then reads the user file back
 * and checks the stored choices. The second test checks that IniFile keeps keys per section, lets
 * later writes replace earlier ones, and reads everything back in a fresh instance.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using bdmtool;
using Xunit;

public class SettingsTests
{
	[Fact]
	public void SaveUserDataWritesTheChoicesToTheUserFile()
	{
		using (MainForm form = FormHarness.NewForm())
		{
			((ToolStripMenuItem)FormHarness.Get(form, "autoNameMenuItem")).Checked = true;
			((ToolStripMenuItem)FormHarness.Get(form, "keepTimestampMenuItem")).Checked = true;
			((ToolStripMenuItem)FormHarness.Get(form, "skipExistingMenuItem")).Checked = true;
			((TextBox)FormHarness.Get(form, "OutputDirectoryBox")).Text = "/videos";

			FormHarness.Call(form, "SaveUserData");

			User user;
			using (FileStream stream = File.OpenRead((string)FormHarness.Get(form, "userFilePath")))
			{
				// The user file must hold a BinaryFormatter-serialised User for this read to work.
				user = (User)new BinaryFormatter().Deserialize(stream);
			}
			Assert.True(user.GetAutoName1());
			Assert.False(user.GetAutoName2());
			Assert.True(user.GetEffectiveLocalAutoName2());
			Assert.True(user.GetToolFileNameExsiTx());
			Assert.False(user.GetToolItemAutoDown());
			Assert.Equal("/videos", user.GetPath());
		}
	}

	[Fact]
	public void IniStoreKeepsValuesBySection()
	{
		string path = Path.Combine(FormHarness.TempDirectory(), "config.ini");
		IniFile store = new IniFile(path);
		// Before any write the file is absent, and reading a missing key gives an empty string.
		Assert.False(store.Exists());
		Assert.Equal(string.Empty, store.Read("main", "dir"));

		store.Write("main", "dir", "/videos");
		store.Write("colors", "done", "White");
		store.Write("main", "mode", "1");
		// A second write to the same key replaces the first, so "/other" is expected.
		store.Write("main", "dir", "/other");

		// A fresh instance reads from disk, so values kept only in memory would fail here.
		IniFile reopened = new IniFile(path);
		Assert.True(reopened.Exists());
		Assert.Equal("/other", reopened.Read("main", "dir"));
		Assert.Equal("1", reopened.Read("main", "mode"));
		Assert.Equal("White", reopened.Read("colors", "done"));
		// "dir" exists only under "main", so under "colors" it reads empty.
		Assert.Equal(string.Empty, reopened.Read("colors", "dir"));
	}
}
