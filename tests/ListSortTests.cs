/*
 * Checks MainForm's list sorting on column clicks: column 0 compares as numbers, so 9, 10, 100,
 * and a second click reverses it. Column 1 compares as text, so "10" comes before "9".
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class ListSortTests
{
	private static string[] Column(ListView list, int column)
	{
		return list.Items.Cast<ListViewItem>().Select(item => item.SubItems[column].Text).ToArray();
	}

	[Fact]
	public void ColumnClickSortsNumbersAsNumbersAndTogglesTheOrder()
	{
		using (MainForm form = FormHarness.NewForm())
		{
			ListView list = FormHarness.List(form);
			FormHarness.AddRow(form, "10", "b");
			FormHarness.AddRow(form, "9", "c");
			FormHarness.AddRow(form, "100", "a");

			// OnColumnClick is protected on ListView; invoking it raises ColumnClick as a real
			// click would.
			FormHarness.Call(list, "OnColumnClick", new ColumnClickEventArgs(0));
			Assert.Equal(new[] { "9", "10", "100" }, Column(list, 0));

			FormHarness.Call(list, "OnColumnClick", new ColumnClickEventArgs(0));
			Assert.Equal(new[] { "100", "10", "9" }, Column(list, 0));
		}
	}

	[Fact]
	public void OtherColumnsSortAsText()
	{
		using (MainForm form = FormHarness.NewForm())
		{
			ListView list = FormHarness.List(form);
			FormHarness.AddRow(form, "1", "10");
			FormHarness.AddRow(form, "2", "9");

			FormHarness.Call(list, "OnColumnClick", new ColumnClickEventArgs(1));
			Assert.Equal(new[] { "10", "9" }, Column(list, 1));
		}
	}
}
