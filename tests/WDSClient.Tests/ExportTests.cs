/*
 * Exports the two national-accounts series through the form's handlers and reads back the text
 * file Excel's Application writes per workbook once visible: cells as tab-separated rows, then
 * button and macro lines. Each test gets its own output folder through EXCEL_STANDIN_DIR.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace WDSClient.Tests
{
	/// <summary>The exports, read back from what the Excel stand-in writes out.</summary>
	public sealed class ExportTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance per test and the Guid keeps each folder apart, so Export
		/// sees only this test's file.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), "wds-excel-" + Guid.NewGuid());

		public ExportTests()
		{
			Environment.SetEnvironmentVariable("EXCEL_STANDIN_DIR", folder);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("EXCEL_STANDIN_DIR", null);
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
		}

		private string[] Export(string handler, string item)
		{
			using (FormDriver driver = new FormDriver())
			{
				driver.ListNationalAccounts();
				driver.Check(0, 1);
				// No dialog may appear; the form is disposed before the folder is read, and Single
				// requires exactly one workbook file.
				Assert.Empty(FormDriver.AnswerDialogs(() => driver.ChooseMenuItem(handler, item)));
			}
			return File.ReadAllLines(Directory.GetFiles(folder).Single());
		}

		/// <summary>
		/// For example the row of 2020-10-01 splits into that date, an empty cell and 99200.
		/// </summary>
		private static string[] Cells(string[] lines, string first) => lines.First(l => l.StartsWith(first)).Split('\t');

		private static void AssertButtonAndMacro(string[] lines, string cell, params string[] macroLines)
		{
			// Exactly one button is expected, renamed WDSClientInExcel, in the given cell and
			// calling a numbered click macro whose Sub must be in the module.
			string button = lines.Single(l => l.StartsWith("Button "));
			Match number = Regex.Match(button, "^Button WDSClientInExcel in " + cell + ": .*, OnAction WDSClientInExcel_Click_(\\d+)$");
			Assert.True(number.Success, button);
			Assert.Contains("Sub WDSClientInExcel_Click_" + number.Groups[1].Value + " ", lines);
			foreach (string line in macroLines)
			{
				// Lines are compared whole, so each expected macro line must end in one space in
				// the module.
				Assert.Contains(line + " ", lines);
			}
		}

		[Fact]
		public void DataToANewWorkbookWritesButtonTablePeriodsFooterAndMacro()
		{
			string[] lines = Export("data_contextMenuStrip_writeToExcel_ItemClicked", "Write to new workbook");
			// lines[k] is sheet row k: row 1 holds no values, row 2 the header and row 3 the first
			// period, where AT.GDP.Q is empty.
			Assert.Equal(new[] { "Sheet Sheet1:", "\t\t", "Period\tAT.GDP.A\tAT.GDP.Q", "2015-01-01\t344000\t" }, lines.Take(4));
			Assert.Equal(new[] { "2020-10-01", "", "99200" }, Cells(lines, "2020-10-01"));
			Assert.Equal("\t\t", lines[27]);
			Assert.StartsWith("Extracted from WDS", lines[28]);
			AssertButtonAndMacro(lines, "A1", "labels_list(0) = \"AT.GDP.A\"", "labels_list(1) = \"AT.GDP.Q\"",
				"periodFrom = \"2015-01-01\"", "periodTo = \"2020-10-01\"", "exportType = \"data\"", "odbc_name = \"wds\"");
		}

		[Fact]
		public void MetaToANewSheetWritesTheTransposedMetadata()
		{
			string[] lines = Export("meta_contextMenuStrip_writeToExcel_ItemClicked", "Write to new sheet");
			// The new sheet follows an empty Sheet1; the metadata is transposed, field names down
			// column A and one series per column.
			Assert.Equal(new[] { "Sheet Sheet1:", "Sheet Sheet2:", "\t\t", "identifier\tAT.GDP.A\tAT.GDP.Q" }, lines.Take(4));
			Assert.Equal(new[] { "frequency", "A", "Q" }, Cells(lines, "frequency"));
			Assert.Equal(new[] { "startdate", "2015-01-01", "2019-01-01" }, Cells(lines, "startdate"));
			AssertButtonAndMacro(lines, "A1", "labels_list(0) = \"AT.GDP.A\"", "periodFrom = \"\"", "exportType = \"meta\"");
		}

		[Fact]
		public void DataAtTheCursorPutsTheButtonOnTheActiveCell()
		{
			string[] lines = Export("data_contextMenuStrip_writeToExcel_ItemClicked", "Write to current cursor-position");
			Assert.Equal("Period\tAT.GDP.A\tAT.GDP.Q", lines[2]);
			// A new sheet's active cell is A1, so the table lands as in a new workbook and the
			// macro records row 1, column 1.
			AssertButtonAndMacro(lines, "A1", "buttonRowNum = \"1\"", "buttonColNum = \"1\"");
		}

		[Fact]
		public void PivotWithTheValueLastWritesOneRowPerObservation()
		{
			string[] lines = Export("pivot_contextMenuStrip_writeToExcel_ItemClicked", "Value column as last column");
			Assert.Equal("\tJahr\tQuartal\tMonat\tLand\tLand_ISO\tPeriodizität\tIndikator\tmacrobondtimeseries\tWert", lines[1]);
			Assert.Equal("\t2019\t1\t01\tÖsterreich\tAT\tJährlich\tBruttoinlandsprodukt\tAT.GDP.A\t382000", lines[5]);
			Assert.Equal("\t2020\t4\t10\tÖsterreich\tAT\tVierteljährlich\tBruttoinlandsprodukt\tAT.GDP.Q\t99200", lines[14]);
			Assert.StartsWith("Extracted from WDS", lines[16]);
			AssertButtonAndMacro(lines, "A1", "labels_list(0) = \"AT.GDP.A\"", "labels_list(1) = \"AT.GDP.Q\"", "exportType = \"pivot\"");
		}

		[Fact]
		public void AnExportThatExcelDeniesTheVbaProjectQuitsTheExcelItStarted()
		{
			// With this at 0 reading VBProject throws; for both handlers the test expects one
			// untitled dialog and as many running Excel instances as before, so the export must
			// Quit the one it started.
			Environment.SetEnvironmentVariable("EXCEL_STANDIN_ACCESSVBOM", "0");
			try
			{
				using (FormDriver driver = new FormDriver())
				{
					driver.ListNationalAccounts();
					driver.Check(0, 1);
					foreach (string handler in new[] { "data_contextMenuStrip_writeToExcel_ItemClicked", "pivot_contextMenuStrip_writeToExcel_ItemClicked" })
					{
						int running = Microsoft.Office.Interop.Excel.Application.Running.Count;
						Assert.Equal(new[] { ": Excel-Macros have been disabled. Please enable and export again." },
							FormDriver.AnswerDialogs(() => driver.ChooseMenuItem(handler, "Write to new workbook")));
						Assert.Equal(running, Microsoft.Office.Interop.Excel.Application.Running.Count);
					}
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("EXCEL_STANDIN_ACCESSVBOM", null);
			}
		}

		[Fact]
		public void AnExportOfAnEmptyGridSaysNoDataSelected()
		{
			using (FormDriver driver = new FormDriver())
			{
				foreach (string handler in new[] { "DatatoExcel_Click", "MetatoExcel_Click", "DatatoPivot_Click" })
				{
					// Each handler gets a new Button as sender with nothing listed, and must show
					// only this dialog.
					Assert.Equal(new[] { "WDS-Client Info.: No data selected!\n\n" }, FormDriver.AnswerDialogs(() => driver.Click(handler, new System.Windows.Forms.Button())));
				}
			}
		}
	}
}
