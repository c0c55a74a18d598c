// Stand-in for Excel (Microsoft.Office.Interop.Excel), a host program that is not here: only
// the types and members that WDS-Client calls. It keeps what is written (cell values, buttons
// and the VBA modules of Microsoft.Vbe.Interop) and, when the program sets Visible or
// UserControl to true, writes every workbook it holds as text into the folder named by the
// environment variable EXCEL_STANDIN_DIR (else the working folder): per sheet the used cells
// as tab-separated rows from A1, then the buttons and the modules. An instance counts as running
// until Quit. EXCEL_STANDIN_ACCESSVBOM set to 0 stands for Excel's trust in the VBA project
// object model switched off: reading a workbook's VBProject then throws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Vbe.Interop;

namespace Microsoft.Office.Interop.Excel
{
	public enum XlHAlign { xlHAlignRight }

	public enum XlWindowState { xlMaximized }

	public class Application
	{
		/// <summary>
		/// Numbering is shared by every Application in the process, so a later instance goes on
		/// from Book2 or higher; a new Excel instance starts at Book1 again.
		/// </summary>
		private static int s_workbookCount;
		private bool visible;
		private bool userControl;

		internal static readonly List<Application> Running = new List<Application>();

		public Application()
		{
			Workbooks = new Workbooks(this);
			Running.Add(this);
		}

		public Workbooks Workbooks { get; }
		public List<AddIn> AddIns { get; } = new List<AddIn>();
		public bool ScreenUpdating { get; set; } = true;
		public XlWindowState WindowState { get; set; }
		public bool DisplayFullScreen { get; set; }
		public Workbook ActiveWorkbook { get; internal set; }
		public Range ActiveCell => ActiveWorkbook == null ? null : ((Worksheet)ActiveWorkbook.ActiveSheet).ActiveCell;

		public bool Visible
		{
			get { return visible; }
			set { visible = value; if (value) Save(); }
		}

		public bool UserControl
		{
			get { return userControl; }
			set { userControl = value; if (value) Save(); }
		}

		public void Quit() { Running.Remove(this); }

		internal string NextWorkbookName() => "Book" + (++s_workbookCount);

		private void Save()
		{
			string folder = Environment.GetEnvironmentVariable("EXCEL_STANDIN_DIR");
			if (string.IsNullOrEmpty(folder)) folder = Directory.GetCurrentDirectory();
			Directory.CreateDirectory(folder);
			foreach (Workbook workbook in Workbooks)
			{
				File.WriteAllText(Path.Combine(folder, workbook.Name + ".txt"), workbook.ToText());
			}
		}
	}

	public class AddIn
	{
		public string Name { get; set; }
		public bool Installed { get; set; }
	}

	public class Workbooks : IEnumerable<Workbook>
	{
		private readonly Application app;
		private readonly List<Workbook> list = new List<Workbook>();

		internal Workbooks(Application app) { this.app = app; }

		public Workbook Add()
		{
			Workbook workbook = new Workbook(app.NextWorkbookName());
			list.Add(workbook);
			app.ActiveWorkbook = workbook;
			return workbook;
		}

		public IEnumerator<Workbook> GetEnumerator() => list.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
	}

	public class Workbook
	{
		internal Workbook(string name)
		{
			Name = name;
			Worksheets = new Sheets(this);
			Worksheets.Add();
		}

		public string Name { get; }
		public Sheets Worksheets { get; }
		public object ActiveSheet { get; internal set; }
		private readonly VBProject vbProject = new VBProject();

		public VBProject VBProject => Environment.GetEnvironmentVariable("EXCEL_STANDIN_ACCESSVBOM") == "0"
			? throw new System.Runtime.InteropServices.COMException("Programmatic access to Visual Basic Project is not trusted")
			: vbProject;

		internal string ToText()
		{
			StringBuilder text = new StringBuilder();
			foreach (Worksheet sheet in Worksheets)
			{
				sheet.AppendText(text);
			}
			foreach (VBComponent component in vbProject.VBComponents)
			{
				text.Append("Module ").Append(component.Name).Append(":\n").Append(component.CodeModule.Code).Append('\n');
			}
			return text.ToString();
		}
	}

	public class Sheets : IEnumerable<Worksheet>
	{
		private readonly Workbook workbook;
		private readonly List<Worksheet> list = new List<Worksheet>();

		internal Sheets(Workbook workbook) { this.workbook = workbook; }

		public Worksheet Add()
		{
			// New sheets are appended and named by count; Excel, given no Before or After, inserts
			// the new sheet before the active one.
			Worksheet sheet = new Worksheet("Sheet" + (list.Count + 1));
			list.Add(sheet);
			workbook.ActiveSheet = sheet;
			return sheet;
		}

		public IEnumerator<Worksheet> GetEnumerator() => list.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
	}

	/// <summary>Looks a range up by two arguments, as Cells[row, column] or Range[cell1, cell2].</summary>
	public class RangeIndexer
	{
		private readonly Func<object, object, Range> get;

		internal RangeIndexer(Func<object, object, Range> get) { this.get = get; }

		public Range this[object first, object second] => get(first, second);
	}

	public class _Worksheet
	{
		/// <summary>
		/// Column widths turn into points at a fixed 6 points per character, where Excel derives
		/// them from the standard font.
		/// </summary>
		private const double DefaultColumnWidth = 8.43, DefaultRowHeight = 15, PointsPerCharacter = 6;
		internal readonly Dictionary<(int Row, int Column), object> values = new Dictionary<(int Row, int Column), object>();
		internal readonly Dictionary<int, double> columnWidths = new Dictionary<int, double>();
		internal readonly Dictionary<int, double> rowHeights = new Dictionary<int, double>();
		private readonly Buttons buttons;

		internal _Worksheet(string name)
		{
			Name = name;
			buttons = new Buttons(this);
			ActiveCell = new Range(this, 1, 1, 1, 1);
		}

		public string Name { get; }
		public Range ActiveCell { get; internal set; }
		public RangeIndexer Cells => new RangeIndexer((row, column) => new Range(this, Convert.ToInt32(row), Convert.ToInt32(column), 1, 1));
		public RangeIndexer Columns => new RangeIndexer((column, unused) => new Range(this, 1, Convert.ToInt32(column), 1048576, 1));
		public RangeIndexer Rows => new RangeIndexer((row, unused) => new Range(this, Convert.ToInt32(row), 1, 1, 16384));
		public RangeIndexer Range => new RangeIndexer(Span);

		/// <summary>
		/// The index is ignored and the whole collection returned; Excel returns the single button
		/// at a given index.
		/// </summary>
		public Buttons Buttons(object index) => buttons;

		private Range Span(object cell1, object cell2)
		{
			Range first = cell1 as Range ?? Parse(cell1.ToString().Split(':')[0]);
			Range last = cell2 as Range ?? (cell2 is string ? Parse((string)cell2) : Parse(cell1.ToString().Split(':').Last()));
			return new Range(this, first.Row, first.Column, last.Row - first.Row + 1, last.Column - first.Column + 1);
		}

		/// <summary>
		/// Reads only plain addresses like B12; a dollar address like $B$12, which Excel accepts,
		/// throws here in int.Parse.
		/// </summary>
		private Range Parse(string address)
		{
			int column = 0, i = 0;
			for (; i < address.Length && char.IsLetter(address[i]); i++)
			{
				column = column * 26 + char.ToUpperInvariant(address[i]) - 'A' + 1;
			}
			return new Range(this, int.Parse(address.Substring(i)), column, 1, 1);
		}

		internal double ColumnWidth(int column) => columnWidths.TryGetValue(column, out double width) ? width : DefaultColumnWidth;
		internal double ColumnPoints(int column) => ColumnWidth(column) * PointsPerCharacter;
		internal double RowPoints(int row) => rowHeights.TryGetValue(row, out double height) ? height : DefaultRowHeight;

		/// <summary>The cell whose area holds the point, as a button's top left cell.</summary>
		internal string CellAt(double left, double top)
		{
			int column = 1, row = 1;
			for (double x = ColumnPoints(1); x <= left; x += ColumnPoints(++column)) { }
			for (double y = RowPoints(1); y <= top; y += RowPoints(++row)) { }
			return Address(row, column);
		}

		internal static string Address(int row, int column)
		{
			string letters = "";
			for (; column > 0; column = (column - 1) / 26)
			{
				letters = (char)('A' + (column - 1) % 26) + letters;
			}
			return letters + row;
		}

		internal void AppendText(StringBuilder text)
		{
			text.Append("Sheet ").Append(Name).Append(":\n");
			List<(int Row, int Column)> used = values.Where(cell => cell.Value != null && cell.Value.ToString().Length != 0).Select(cell => cell.Key).ToList();
			int lastRow = used.Count == 0 ? 0 : used.Max(cell => cell.Row);
			int lastColumn = used.Count == 0 ? 0 : used.Max(cell => cell.Column);
			for (int row = 1; row <= lastRow; row++)
			{
				for (int column = 1; column <= lastColumn; column++)
				{
					if (column > 1) text.Append('\t');
					values.TryGetValue((row, column), out object value);
					text.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
				}
				text.Append('\n');
			}
			foreach (Button button in buttons.List)
			{
				text.Append("Button ").Append(button.Name).Append(" in ").Append(button.TopLeftCell).Append(": caption \"")
					.Append(button.Text?.Replace("\n", "\\n")).Append("\", OnAction ").Append(button.OnAction).Append('\n');
			}
		}
	}

	public class Worksheet : _Worksheet
	{
		internal Worksheet(string name) : base(name) { }
	}

	public class Range
	{
		private readonly _Worksheet sheet;

		internal Range(_Worksheet sheet, int row, int column, int rows, int columns)
		{
			this.sheet = sheet;
			Row = row;
			Column = column;
			RowCount = rows;
			ColumnCount = columns;
		}

		public int Row { get; }
		public int Column { get; }
		internal int RowCount { get; }
		internal int ColumnCount { get; }
		public XlHAlign HorizontalAlignment { get; set; }

		/// <summary>A cell relative to this range's top left corner.</summary>
		public Range this[object row, object column] => new Range(sheet, Row + Convert.ToInt32(row) - 1, Column + Convert.ToInt32(column) - 1, 1, 1);

		public RangeIndexer Resize => new RangeIndexer((rows, columns) => new Range(sheet, Row, Column, Convert.ToInt32(rows), Convert.ToInt32(columns)));

		/// <summary>
		/// Reads the top left cell. A 2-D array lands cell by cell from the top left corner, cut to
		/// the range; any other value fills every cell of the range.
		/// </summary>
		public object Value
		{
			// Gives the top left cell alone; Excel returns a 2-D array for a range of several
			// cells.
			get { sheet.values.TryGetValue((Row, Column), out object value); return value; }
			set
			{
				object[,] array = value as object[,];
				// Cells past the array's end keep what they held; Excel fills them with #N/A.
				int rows = array == null ? RowCount : Math.Min(RowCount, array.GetLength(0));
				int columns = array == null ? ColumnCount : Math.Min(ColumnCount, array.GetLength(1));
				for (int r = 0; r < rows; r++)
				{
					for (int c = 0; c < columns; c++)
					{
						sheet.values[(Row + r, Column + c)] = array == null ? value : array[r, c];
					}
				}
			}
		}

		public object ColumnWidth
		{
			get { return sheet.ColumnWidth(Column); }
			// Sets the width of the first column only; Excel sets every column of the range.
			set { sheet.columnWidths[Column] = Convert.ToDouble(value); }
		}

		public object RowHeight
		{
			get { return sheet.RowPoints(Row); }
			// Sets the first row only; Excel sets every row of the range.
			set { sheet.rowHeights[Row] = Convert.ToDouble(value); }
		}

		public object Left => Enumerable.Range(1, Column - 1).Sum(c => sheet.ColumnPoints(c));
		public object Top => Enumerable.Range(1, Row - 1).Sum(r => sheet.RowPoints(r));
		public object Width => Enumerable.Range(Column, ColumnCount).Sum(c => sheet.ColumnPoints(c));
		public object Height => Enumerable.Range(Row, RowCount).Sum(r => sheet.RowPoints(r));
	}

	public class Buttons
	{
		private readonly _Worksheet sheet;
		internal readonly List<Button> List = new List<Button>();

		internal Buttons(_Worksheet sheet) { this.sheet = sheet; }

		public Button Add(double left, double top, double width, double height)
		{
			// Width and height are ignored; Excel sizes the button by them.
			Button button = new Button { Name = "Button " + (List.Count + 1), TopLeftCell = sheet.CellAt(left, top) };
			List.Add(button);
			return button;
		}
	}

	public class Button
	{
		public string Name { get; set; }
		public string Text { get; set; }
		public string OnAction { get; set; }
		public Font Font { get; } = new Font();
		public object PrintObject { get; set; }
		public object AutoScaleFont { get; set; }
		public object HorizontalAlignment { get; set; }
		public object VerticalAlignment { get; set; }
		internal string TopLeftCell { get; set; }
	}

	public class Font
	{
		public object Bold { get; set; }
		public object Color { get; set; }
		public object Size { get; set; }
	}
}

namespace Microsoft.Vbe.Interop
{
	public enum vbext_ComponentType { vbext_ct_StdModule }

	public class VBProject
	{
		public VBComponents VBComponents { get; } = new VBComponents();
	}

	public class VBComponents : IEnumerable<VBComponent>
	{
		private readonly List<VBComponent> list = new List<VBComponent>();

		/// <summary>
		/// The type is ignored and a standard module is always made.
		/// </summary>
		public VBComponent Add(vbext_ComponentType type)
		{
			VBComponent component = new VBComponent { Name = "Module" + (list.Count + 1) };
			list.Add(component);
			return component;
		}

		public IEnumerator<VBComponent> GetEnumerator() => list.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
	}

	public class VBComponent
	{
		public string Name { get; set; }
		public CodeModule CodeModule { get; } = new CodeModule();
	}

	public class CodeModule
	{
		internal string Code { get; private set; } = "";

		public void AddFromString(string code) { Code += code; }
	}
}
