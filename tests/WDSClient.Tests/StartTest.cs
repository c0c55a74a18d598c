/*
 * This test checks the form's state just after start: "wds" is listed and selected as the data
 * source, the two top-level topics are shown, the status reports the connection, and the title is
 * set.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WDSClient.Tests
{
	public class StartTest
	{
		[Fact]
		public void StartListsTheDsnsPreselectsWdsAndShowsTheTopics()
		{
			using (FormDriver driver = new FormDriver())
			{
				ComboBox source = driver.Get<ComboBox>("comboBox_Source");
				Assert.Contains("wds", source.Items.Cast<object>().Select(i => i.ToString()));
				Assert.Equal("wds", source.SelectedItem.ToString());
				Assert.Equal(new[] { "Economy", "Labour market" }, driver.Catalogue.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Equal("Application connected to wds.", driver.Status);
				Assert.Equal("WDS-Client", driver.Form.Text);
			}
		}
	}
}
