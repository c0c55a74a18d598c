/*
 * These tests drive the main form through a FormDriver and check the data grid. Checking series in
 * the list adds one grid column per series after a leading "Period" column. They also cover the
 * list and header context menus, how period rows follow the series' frequency, what Refresh clears
 * and reloads, and the data access class's gap rows and pivot output. Each UI test creates its
 * driver in a using block, so the form is disposed even when an assert fails.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using WindowsFormsWDSClient;
using Xunit;

namespace WDSClient.Tests
{
	public class GridTests
	{
		/// <summary>
		/// Grid column names in display order; the first is "Period" whenever any series is shown.
		/// </summary>
		private static string[] Columns(FormDriver driver) => driver.Grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).ToArray();

		/// <summary>
		/// The first cell of each row holds the period as a string, so this yields the row dates.
		/// </summary>
		private static string[] Periods(FormDriver driver) => driver.Grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray();

		[Fact]
		public void CheckingAndUncheckingSeriesAddsAndRemovesTheirColumns()
		{
			using (FormDriver driver = new FormDriver())
			{
				driver.ListNationalAccounts();
				// Checking items 0 and 1 in that order gives the columns A then Q.
				driver.Check(0, 1);
				Assert.Equal(new[] { "Period", "wds:AT.GDP.A", "wds:AT.GDP.Q" }, Columns(driver));
				driver.SeriesList.Items[0].Checked = false;
				Assert.Equal(new[] { "Period", "wds:AT.GDP.Q" }, Columns(driver));
				// Select-all appends the re-checked A after Q, so column order follows the order
				// of checking, not the list order.
				driver.Get<CheckBox>("selectAll").Checked = true;
				Assert.True(driver.SeriesList.Items.Cast<ListViewItem>().All(i => i.Checked));
				Assert.Equal(new[] { "Period", "wds:AT.GDP.Q", "wds:AT.GDP.A" }, Columns(driver));
			}
		}

		[Fact]
		public void TheListMenuSelectsDeselectsAndDeletesAllSeries()
		{
			using (FormDriver driver = new FormDriver())
			{
				driver.ListNationalAccounts();
				// The item text must match the menu text exactly, including the count "2 time
				// series"; 3 columns are Period plus the two series.
				driver.Click("listView_label_contexMenu_ItemClicked", new MenuItem("Select all (2 time series)"));
				Assert.Equal(3, driver.Grid.ColumnCount);
				// Deselecting all removes the Period column as well, leaving 0 columns.
				driver.Click("listView_label_contexMenu_ItemClicked", new MenuItem("Deselect all (2 time series)"));
				Assert.Equal(0, driver.Grid.ColumnCount);
				driver.Click("listView_label_contexMenu_ItemClicked", new MenuItem("Delete all (2 time series)"));
				Assert.Empty(driver.SeriesList.Items);
			}
		}

		[Fact]
		public void TheHeaderMenuDeletesOneColumnOrAll()
		{
			using (FormDriver driver = new FormDriver())
			{
				driver.ListNationalAccounts();
				driver.Check(0, 1);
				// The delete asks for confirmation, so AnswerDialogs answers "Yes" while the click
				// runs; deleting the column also unchecks its list item.
				FormDriver.AnswerDialogs(() => driver.Click("dataGridView1Column_contexMenu_ItemClicked", new MenuItem("Delete Column: wds:AT.GDP.A")), "Yes");
				Assert.Equal(new[] { "Period", "wds:AT.GDP.Q" }, Columns(driver));
				Assert.False(driver.SeriesList.Items[0].Checked);
				// The label's count "1 columns" matches the one series column left.
				FormDriver.AnswerDialogs(() => driver.Click("dataGridView1Column_contexMenu_ItemClicked", new MenuItem("Delete all (1 columns)")), "Yes");
				Assert.Equal(0, driver.Grid.ColumnCount);
				Assert.Empty(driver.Get<List<string>>("s_dataGridLabelList"));
			}
		}

		[Fact]
		public void AnAnnualSeriesGetsARowForItsMissingYear()
		{
			using (FormDriver driver = new FormDriver())
			{
				driver.ListNationalAccounts();
				driver.Check(0);
				// Six yearly rows for 2015 to 2020: row 3 (2018) is an inserted gap row with an
				// empty value, while row 2 (2017) holds 363000.
				Assert.Equal(new[] { "2015-01-01", "2016-01-01", "2017-01-01", "2018-01-01", "2019-01-01", "2020-01-01" }, Periods(driver));
				Assert.Equal("", driver.Grid.Rows[3].Cells[1].Value);
				Assert.Equal("363000", driver.Grid.Rows[2].Cells[1].Value);
			}
		}

		[Fact]
		public void AQuarterlySeriesBesideAnAnnualOneGetsEveryQuarterInBetween()
		{
			using (FormDriver driver = new FormDriver())
			{
				driver.ListNationalAccounts();
				driver.Check(0, 1);
				string[] periods = Periods(driver);
				// 24 rows = 6 years × 4 quarters; 2015 takes rows 0 to 3, so row 6 is 2016-07-01
				// and row 23 is 2020-10-01.
				Assert.Equal(24, periods.Length);
				Assert.Equal("2015-01-01", periods[0]);
				Assert.Equal("2016-07-01", periods[6]);
				Assert.Equal("2020-10-01", periods[23]);
			}
		}

		[Fact]
		public void RefreshEmptiesGridListAndCachesAndReloadsTheTopics()
		{
			using (FormDriver driver = new FormDriver())
			{
				driver.ListNationalAccounts();
				driver.Check(0, 1);
				driver.Click("CRefresh_Btn_Click");
				Assert.Equal(0, driver.Grid.ColumnCount);
				Assert.Empty(driver.SeriesList.Items);
				Assert.Empty(driver.Get<List<string>>("s_dataGridLabelList"));
				Assert.Empty(driver.Get<List<string>>("s_cache_dataGridLabelList"));
				Assert.Empty(driver.Get<List<List<string>>>("s_dispList_excel"));
				// Refresh reloads only the top-level topics; their child nodes stay empty.
				Assert.Equal(new[] { "Economy", "Labour market" }, driver.Catalogue.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Empty(driver.Catalogue.Nodes[0].Nodes);
				Assert.Equal("Application connected to wds.", driver.Status);
			}
		}

		[Fact]
		public void RefreshWithoutAPostgreSqlDsnLeavesTheCatalogueEmpty()
		{
			// Every user-level ODBC data source value is removed for this test and restored in
			// finally, so a failing assert still puts the registry back.
			using (RegistryKey sources = Registry.CurrentUser.OpenSubKey("Software\\ODBC\\ODBC.INI\\ODBC Data Sources", true))
			{
				string[] names = sources.GetValueNames();
				// Names and values are captured before deletion, since they are needed to restore
				// the entries.
				object[] drivers = names.Select(name => sources.GetValue(name)).ToArray();
				try
				{
					foreach (string name in names)
					{
						sources.DeleteValue(name);
					}
					using (FormDriver driver = new FormDriver())
					{
						Assert.Empty(driver.Get<ComboBox>("comboBox_Source").Items);
						driver.Click("CRefresh_Btn_Click");
						Assert.Empty(driver.Catalogue.Nodes);
					}
				}
				finally
				{
					for (int i = 0; i < names.Length; i++)
					{
						sources.SetValue(names[i], drivers[i]);
					}
				}
			}
		}

		[Fact]
		public void GetDataFromDbAddsGapRowsByPeriodType()
		{
			AccessDal dal = new AccessDal();
			// This local function hides the static Periods helper; column 1 of each returned row
			// is the period.
			string[] Periods(string periodType) => dal.getDataFromDB("AT.GDP.A", periodType, "wds").Select(r => r[1]).ToArray();
			// The same series yields a different number of rows per period type: 6 for "A"
			// (including the 2018 gap), 17 for "M" and 5 for "W".
			Assert.Equal(6, Periods("A").Length);
			Assert.Contains("2018-01-01", Periods("A"));
			Assert.Equal(17, Periods("M").Length);
			Assert.Contains("2018-12-01", Periods("M"));
			Assert.Equal(5, Periods("W").Length);
		}

		[Fact]
		public void GetPivotDataFromDbTransposesDimensionsIntoColumns()
		{
			// The result is a list of three entries: [0] header, [1] rows, [2] period type.
			List<object> result = new AccessDal().getPivotDataFromDB("AT.GDP.A", "wds:AT.GDP.A", new List<string>(), "wds");
			List<string> header = (List<string>)result[0];
			List<List<string>> rows = (List<List<string>>)result[1];
			Assert.Equal(new[] { "Jahr", "Quartal", "Monat", "Tag", "Wert", "Land", "Land_ISO", "Periodizität", "Indikator", "macrobondtimeseries" }, header);
			// There are 5 rows here, against 6 from getDataFromDB with "A", so the pivot adds no
			// gap row; rows[3] is 2019, with the date split into year, quarter, month and day
			// columns.
			Assert.Equal(5, rows.Count);
			Assert.Equal(new[] { "2019", "1", "01", "01", "382000", "Österreich", "AT", "Jährlich", "Bruttoinlandsprodukt", "wds:AT.GDP.A" }, rows[3]);
			Assert.Equal("A", result[2]);
		}
	}
}
