/*
 * Tests browsing the catalogue tree, switching the source and searching, each on a new FormDriver:
 * handlers are called by name, then the status text, selection tree and series list are checked
 * against the test database's nodes and series.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace WDSClient.Tests
{
	public class CatalogueTests
	{
		private static string[] Texts(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();

		/// <summary>
		/// Series are compared by each list item's Name, not by its shown Text.
		/// </summary>
		private static string[] Series(FormDriver driver) => driver.SeriesList.Items.Cast<ListViewItem>().Select(i => i.Name).ToArray();

		[Fact]
		public void SwitchingTheSourceReloadsTheCatalogueFromIt()
		{
			using (FormDriver driver = new FormDriver())
			{
				driver.ClickNode("Economy");
				ComboBox source = driver.Get<ComboBox>("comboBox_Source");
				// Setting SelectedIndex runs the form's change handling as a pick would; the
				// asserts expect a reconnect and a catalogue reloaded from the top, without the
				// Economy children loaded before.
				source.SelectedIndex = source.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf("wds2");
				Assert.Equal("Application connected to wds2.", driver.Status);
				Assert.Equal("wds2", driver.Get<string>("s_odbc_name"));
				Assert.Equal(new[] { "Economy", "Labour market" }, Texts(driver.Catalogue.Nodes));
				Assert.Empty(driver.Catalogue.Nodes[0].Nodes);
			}
		}

		[Fact]
		public void BrowsingLoadsChildrenFillsTheSelectionAndListsTheSeriesOfALeaf()
		{
			using (FormDriver driver = new FormDriver())
			{
				driver.ClickNode("Economy");
				Assert.Equal(new[] { "National accounts", "Prices" }, Texts(driver.Catalogue.Nodes[0].Nodes));
				TreeNode selection = driver.Get<TreeView>("treeView_selection").Nodes[0];
				// The selection's first node lists the dimensions with their members, for example
				// Land with Österreich and Deutschland.
				Assert.Equal(new[] { "Land", "Periodizität", "Indikator" }, Texts(selection.Nodes));
				Assert.Equal(new[] { "Österreich", "Deutschland" }, Texts(selection.Nodes[0].Nodes));
				Assert.Empty(driver.SeriesList.Items);

				driver.ClickNode("Economy", "National accounts", "Time series");
				Assert.Equal(new[] { "AT.GDP.A", "AT.GDP.Q" }, Series(driver));
				Assert.Equal("2 time series.", driver.Status);
			}
		}

		[Fact]
		public void ANodeHoldingSeriesListsThemOnTheFirstClick()
		{
			using (FormDriver driver = new FormDriver())
			{
				// A node marked ∩ holds series itself: one click lists them, and it shows in
				// italics.
				driver.ClickNode("Economy", "Prices", "∩ Consumer prices");
				Assert.Equal(new[] { "AT.CPI.M", "DE.CPI.M" }, Series(driver));
				Assert.Equal(FontStyle.Italic, driver.Catalogue.Nodes[0].Nodes[1].Nodes[0].NodeFont.Style);
			}
		}

		[Fact]
		public void ASecondClickOnADeepNodeListsTheSeriesOfAllItsChildren()
		{
			using (FormDriver driver = new FormDriver())
			{
				// On Regions the first click lists nothing; the repeated click lists the series of
				// every child.
				driver.ClickNode("Economy", "National accounts", "Regions");
				Assert.Empty(driver.SeriesList.Items);
				driver.ClickNode("Economy", "National accounts", "Regions");
				Assert.Equal(new[] { "AT.VIE.GDP.A", "DE.BY.GDP.A" }, Series(driver));
			}
		}

		/// <summary>
		/// Types the text, sends Return to the KeyDown handler with the form as sender, then pumps
		/// messages until the go button is enabled again; after 20 seconds it stops without
		/// failing, leaving that to the asserts.
		/// </summary>
		internal static void Search(FormDriver driver, string text)
		{
			driver.Get<TextBox>("search_input").Text = text;
			driver.Call("search_input_KeyDown", driver.Form, new KeyEventArgs(Keys.Return));
			Button go = driver.Get<Button>("simple_search_go");
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!go.Enabled && DateTime.Now < end)
			{
				Application.DoEvents();
			}
		}

		[Fact]
		public void SearchListsTheMatchingSeriesAndCountsThem()
		{
			using (FormDriver driver = new FormDriver())
			{
				Search(driver, "PRICE");
				Assert.Equal(new[] { "AT.CPI.M", "DE.CPI.M" }, Series(driver));
				Assert.Equal("2 time series have been found!", driver.Status);
			}
		}

		[Fact]
		public void AnEmptySearchSaysThatNoInputIsAvailable()
		{
			using (FormDriver driver = new FormDriver())
			{
				// Whitespace only counts as no input; a dialog is reported as its title, a colon
				// and its text.
				var dialogs = FormDriver.AnswerDialogs(() => Search(driver, "  "));
				Assert.Equal(new[] { "Information: No input is available!" }, dialogs);
			}
		}

		[Fact]
		public void SearchThatFindsNothingSaysSo()
		{
			using (FormDriver driver = new FormDriver())
			{
				Search(driver, "no such series");
				Assert.Empty(driver.SeriesList.Items);
				Assert.Equal("0 time series have been found!", driver.Status);
			}
		}
	}
}
