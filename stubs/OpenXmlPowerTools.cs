// Stand-in for OpenXmlPowerTools' spreadsheet writer (not served here), with only what
// WDSClientUserInterface.writeToPivot_opt uses. Write hands the workbook on to EPPlus, which
// saves it as an .xlsx file.
using System.Collections.Generic;
using System.IO;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace OpenXmlPowerTools
{
	public enum CellDataType { String }

	public enum HorizontalCellAlignment { Right }

	public class WorkbookDfn
	{
		public IEnumerable<WorksheetDfn> Worksheets { get; set; }
	}

	public class WorksheetDfn
	{
		public string Name { get; set; }
		public IEnumerable<RowDfn> Rows { get; set; }
	}

	public class RowDfn
	{
		public IEnumerable<CellDfn> Cells { get; set; }
	}

	public class CellDfn
	{
		public object Value { get; set; }
		public CellDataType? CellDataType { get; set; }
		public HorizontalCellAlignment? HorizontalCellAlignment { get; set; }
	}

	public static class SpreadsheetWriter
	{
		public static void Write(string path, WorkbookDfn workbook)
		{
			using (ExcelPackage package = new ExcelPackage())
			{
				foreach (WorksheetDfn sheetDfn in workbook.Worksheets)
				{
					ExcelWorksheet sheet = package.Workbook.Worksheets.Add(sheetDfn.Name);
					int row = 1;
					foreach (RowDfn rowDfn in sheetDfn.Rows)
					{
						int column = 1;
						foreach (CellDfn cellDfn in rowDfn.Cells)
						{
							ExcelRange cell = sheet.Cells[row, column++];
							cell.Value = cellDfn.CellDataType == CellDataType.String ? cellDfn.Value?.ToString() : cellDfn.Value;
							if (cellDfn.HorizontalCellAlignment != null)
							{
								cell.Style.HorizontalAlignment = (ExcelHorizontalAlignment)System.Enum.Parse(typeof(ExcelHorizontalAlignment), cellDfn.HorizontalCellAlignment.ToString());
							}
						}
						row++;
					}
				}
				package.SaveAs(new FileInfo(path));
			}
		}
	}
}
