/*
 * Checks that ScanResultsForm's resources hold its window icon under "$this.Icon".
 */
using System.ComponentModel;
using System.Drawing;
using Xunit;

public class ResourceTests
{
	[Fact]
	public void ScanWindowFindsItsIcon()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(ScanResultsForm));

		Assert.IsType<Icon>(resources.GetObject("$this.Icon"));
	}
}
