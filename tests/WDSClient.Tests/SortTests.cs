/*
 * These tests check how the series list sorts when a header is clicked and how a dragged series is
 * moved, using search results for "austria". The column-click handler is called directly with
 * ColumnClickEventArgs.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WDSClient.Tests
{
	public class SortTests
	{
		private static string[] Column(FormDriver driver, int column) =>
			driver.SeriesList.Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToArray();

		private static void ClickHeader(FormDriver driver, int column) =>
			driver.Call("listView_label_ColumnClick", driver.SeriesList, new ColumnClickEventArgs(column));

		[Fact]
		public void ClickingLastvalueSortsNumericallyUpThenDownAndMarksTheHeader()
		{
			using (FormDriver driver = new FormDriver())
			{
				CatalogueTests.Search(driver, "austria");
				Assert.Equal(new[] { "AT.CPI.M", "AT.GDP.A", "AT.GDP.Q", "AT.UNR.M" }, Column(driver, 0));
				ClickHeader(driver, 5);
				// The sort is numeric; a text sort would give 107.75, 391500, 8.55, 99200.
				Assert.Equal(new[] { "8.55", "107.75", "99200", "391500" }, Column(driver, 5));
				Assert.Equal("lastvalue ▲", driver.SeriesList.Columns[5].Text);
				ClickHeader(driver, 5);
				Assert.Equal(new[] { "391500", "99200", "107.75", "8.55" }, Column(driver, 5));
				Assert.Equal("lastvalue ▼", driver.SeriesList.Columns[5].Text);
				ClickHeader(driver, 0);
				// Clicking another header clears the arrow from the previously sorted column.
				Assert.Equal("lastvalue", driver.SeriesList.Columns[5].Text);
				Assert.Equal("identifier ▲", driver.SeriesList.Columns[0].Text);
			}
		}

		[Fact]
		public void AnyHeaderCanBeClickedAndATextColumnSortsBothWays()
		{
			using (FormDriver driver = new FormDriver())
			{
				driver.ListNationalAccounts();
				// Column 9 is clicked only to show it doesn't fail; clicking column 1 twice sorts
				// it descending, putting Q before A.
				ClickHeader(driver, 9);
				ClickHeader(driver, 1);
				ClickHeader(driver, 1);
				Assert.Equal(new[] { "AT.GDP.Q", "AT.GDP.A" }, Column(driver, 0));
			}
		}

		[Fact]
		public void DroppingASeriesOnAnotherMovesIt()
		{
			using (FormDriver driver = new FormDriver())
			{
				CatalogueTests.Search(driver, "austria");
				// Moving index 0 to 3 takes the first item out and inserts it last, and the others
				// shift up one place.
				driver.Call("Swapinlistbox", 0, 3);
				Assert.Equal(new[] { "AT.GDP.A", "AT.GDP.Q", "AT.UNR.M", "AT.CPI.M" }, Column(driver, 0));
			}
		}
	}
}
