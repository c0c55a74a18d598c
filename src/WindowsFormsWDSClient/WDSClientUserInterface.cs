/*
 * Windows Forms client that browses time series behind an ODBC data source, shows chosen series
 * side by side in a grid, and exports data, metadata or pivot tables into Excel through COM
 * interop. Choosing a source loads the catalog tree. Clicking tree nodes or searching fills the
 * checkable series list, and checking a series fetches its data block, caches it and redraws the
 * grid. Four parallel lists of equal length hold each grid series' identifier, shown or hidden
 * mark, source and rows. Exports read the last grid table and add a refresh button whose VBA macro
 * calls an Excel add-in.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Odbc;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using Vbe = Microsoft.Vbe.Interop;

namespace WindowsFormsWDSClient
{
	public partial class WDSClientUserInterface : Form
	{
		/// <summary>
		/// Item type of the source combo box. ToString returns Text, so the box shows the data
		/// source name. Value holds the item's one-based position among the listed sources as a
		/// string.
		/// </summary>
		public class ComboboxItem
		{
			public string Text
			{
				get;
				set;
			}

			public string Value
			{
				get;
				set;
			}

			public override string ToString()
			{
				return Text;
			}
		}

		/// <summary>
		/// Horizontal scroll position of the series list to restore after a sort. It is read with
		/// GetScrollPos and consumed by RecoverHorizontalScroll.
		/// </summary>
		private int _hScrollValue;

		/// <summary>
		/// Scroll position captured once when the status bar is built. ClearSortInListView_label
		/// resets _hScrollValue to it.
		/// </summary>
		private int _hScrollValue_init;

		/// <summary>
		/// Predefined-macro mode: 1 when the registry value predefinedmacro is 1, otherwise 0. In
		/// mode 1, export buttons call one shared Sub name and no VBA module is injected. The mode
		/// also decides whether source prefixes are stripped from exported headers.
		/// </summary>
		public int s_predefinedmacro;

		/// <summary>
		/// True while many checkboxes change in one pass (select all, list refill).
		/// listView_label_ItemChecked then skips its grid redraw, and the caller redraws once at
		/// the end.
		/// </summary>
		private bool s_cache_current_select_all_clicked;

		/// <summary>
		/// Set when a search with more than 20 rows collapsed the catalog pane to height 0. Source
		/// changes and refresh use it to restore the splitter.
		/// </summary>
		private bool s_search_results_up;

		/// <summary>
		/// Saved catalog pane height to restore. 0 means nothing saved, and the callers then fall
		/// back to 300.
		/// </summary>
		private int s_splitContainer2_SplitterDistance;

		/// <summary>
		/// Left pane width used by refresh, derived from screen width. 0 falls back to 600.
		/// </summary>
		private int s_splitContainer1_SplitterDistance;

		/// <summary>
		/// Command of the running search. It is kept so the stop button can cancel it from the UI
		/// thread, and it is null when no search runs.
		/// </summary>
		private OdbcCommand s_simple_search_DbCommand;

		/// <summary>
		/// Connection of the running search, closed by the stop button. It is null when no search
		/// runs.
		/// </summary>
		private OdbcConnection s_simple_search_DbConnection;

		/// <summary>
		/// True during a column sort. Checkbox events raised by re-sorting items are then ignored,
		/// so sorting does not add or hide grid columns.
		/// </summary>
		protected bool sort_in_progress;

		/// <summary>
		/// Hourly timer that refreshes the date panel of the status bar.
		/// </summary>
		private System.Timers.Timer aTimer;

		/// <summary>
		/// Short date pattern of the thread culture when the form is created.
		/// </summary>
		public string s_SystemDateFormatShort = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;

		/// <summary>
		/// Long time pattern of the thread culture when the form is created.
		/// </summary>
		public string s_SystemDateFormatLang = Thread.CurrentThread.CurrentCulture.DateTimeFormat.LongTimePattern;

		/// <summary>
		/// Identifiers of the series in the grid, in column order. Index i here and in the next
		/// three lists describes the same series.
		/// </summary>
		private List<string> s_dataGridLabelList = new List<string>();

		/// <summary>
		/// Per grid series, "v" when shown or "d" when hidden. Unchecking only marks "d". Checking
		/// again moves the entry to the end, so its column reappears last.
		/// </summary>
		private List<string> s_dataGridLabelValidList = new List<string>();

		/// <summary>
		/// Data source name per grid series. The same identifier from two sources gives two
		/// entries.
		/// </summary>
		private List<string> s_dataGridLabelODBCList = new List<string>();

		/// <summary>
		/// Data block per grid series. Each row holds the period string at index 1 and the value at
		/// index 2, as dataGridView1_show reads them.
		/// </summary>
		private List<List<List<string>>> s_dataGridDataBlockList_list_list = new List<List<List<string>>>();

		/// <summary>
		/// Identifiers of every data block fetched from the database. Entry i matches entry i of
		/// the next two lists. Entries stay until refresh, so re-checking a series avoids a query.
		/// </summary>
		private List<string> s_cache_dataGridLabelList = new List<string>();

		/// <summary>
		/// Source name per cached block, so the cache is keyed by identifier and source together.
		/// </summary>
		private List<string> s_cache_dataGridLabelODBCList = new List<string>();

		/// <summary>
		/// Cached data blocks, parallel to the two lists above.
		/// </summary>
		private List<List<List<string>>> s_cache_dataGridDataBlockList_list_list = new List<List<List<string>>>();

		/// <summary>
		/// Last table built by dataGridView1_show. Row 0 is "Period" followed by "source:label"
		/// headers, and later rows hold a period and one value per series. All three exports start
		/// from it.
		/// </summary>
		private List<List<string>> s_dispList_excel = new List<List<string>>();

		/// <summary>
		/// Series listings returned for catalog paths. Entry i is the listing for the path list at
		/// index i of s_idValuesStrList_list.
		/// </summary>
		private List<List<List<string>>> s_showResultList_list_list = new List<List<List<string>>>();

		/// <summary>
		/// Path lists used as keys into s_showResultList_list_list.
		/// </summary>
		private List<List<string>> s_idValuesStrList_list = new List<List<string>>();

		/// <summary>
		/// Dimension texts of the selection tree now shown. This and the next three lists are
		/// compared with a new query result to skip rebuilding an identical tree.
		/// </summary>
		private List<string> s_dim_text_list = new List<string>();

		/// <summary>
		/// Dimension ids of the shown selection tree. Their count is the first check of that
		/// comparison.
		/// </summary>
		private List<string> s_dim_id_list = new List<string>();

		/// <summary>
		/// Value texts per dimension, compared in order.
		/// </summary>
		private List<List<string>> s_value_text_list_list = new List<List<string>>();

		/// <summary>
		/// Value ids per dimension, compared as sets.
		/// </summary>
		private List<List<string>> s_value_id_list_list = new List<List<string>>();

		/// <summary>
		/// Period type per identifier. Only the first type stored for an identifier is kept.
		/// </summary>
		private Dictionary<string, string> s_labelToPeriodTypeDic = new Dictionary<string, string>();

		/// <summary>
		/// Source whose catalog tree is loaded. Selecting a source with the same name, ignoring
		/// case, keeps the tree, and refresh empties this field to force a reload.
		/// </summary>
		private string s_source = "";

		/// <summary>
		/// Data source name used for every query. The registry list sets it, and the first
		/// command-line argument overrides it at Load.
		/// </summary>
		private string s_odbc_name = "wds";

		protected StatusBar mainStatusBar = new StatusBar();

		protected StatusBarPanel statusPanel = new StatusBarPanel();

		protected StatusBarPanel datetimePanel = new StatusBarPanel();

		/// <summary>
		/// Export target menu for data. The clicked item's text is passed unchanged as the export
		/// type that writeToExcel compares.
		/// </summary>
		protected ContextMenuStrip data_contextMenuStrip_writeToExcel = new ContextMenuStrip();

		/// <summary>
		/// The same three targets for metadata export.
		/// </summary>
		protected ContextMenuStrip meta_contextMenuStrip_writeToExcel = new ContextMenuStrip();

		/// <summary>
		/// Pivot layout menu. Its item texts are compared in
		/// pivot_contextMenuStrip_writeToExcel_ItemClicked.
		/// </summary>
		protected ContextMenuStrip pivot_contextMenuStrip_writeToExcel = new ContextMenuStrip();

		/// <summary>
		/// Suggestions for the search box. Each submitted search text is added.
		/// </summary>
		private AutoCompleteStringCollection autoComplete = new AutoCompleteStringCollection();

		/// <summary>
		/// Runs the simple search off the UI thread. It supports cancellation for the stop button.
		/// </summary>
		private BackgroundWorker myWorker = new BackgroundWorker();

		/// <summary>
		/// Index of the last sorted list column, or -1 before any sort. Clicking the same column
		/// again flips the order.
		/// </summary>
		private int sortColumn = -1;

		/// <summary>
		/// Base of the list-view message range. LVM_SCROLL is this base plus 20.
		/// </summary>
		private const int LVM_FIRST = 4096;

		/// <summary>
		/// List-view scroll message. RecoverHorizontalScroll sends the same number as a literal.
		/// </summary>
		private const int LVM_SCROLL = 4116;

		/// <summary>
		/// Horizontal bar selector for GetScrollPos. The calls pass the same value 0 as a literal.
		/// </summary>
		private const int SBS_HORZ = 0;

		/// <summary>
		/// True only while a drag started from the series list is running. DragEnter then accepts
		/// the drop, so only the list's own items can be dropped on it.
		/// </summary>
		private bool privateDrag;

		private IContainer components;

		private SplitContainer splitContainer1;

		private TreeView treeView_catalog;

		private TextBox search_input;

		private ListView listView_label;

		private ComboBox comboBox_Source;

		private GroupBox groupBox1;

		private Button DatatoExcel;

		private DataGridView dataGridView1;

		private Button simple_search_go;

		private Button simple_search_stop;

		private SplitContainer splitContainer2;

		private Button WDSClient_exit;

		private CheckBox selectAll;

		private Button MetatoExcel;

		private TabControl tabControl1;

		private TabPage tabPage1;

		private TabPage tabPage2;

		private Button DatatoPivot;

		private Button CRefresh;

		private TreeView treeView_selection;

		private ProgressBar progressBar;

		/// <summary>
		/// Stops Windows from swapping a busy window for a ghost copy. Long loops here call
		/// DoEvents and run on the UI thread.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "DisableProcessWindowsGhosting")]
		public static extern void DisableProcessWindowsGhosting();

		/// <summary>
		/// Returns the scroll box position of the given bar. Callers pass 0, the horizontal bar.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "GetScrollPos")]
		private static extern int GetScrollPos(IntPtr hWnd, int nBar);

		/// <summary>
		/// Sends a window message. Here it sends the list scroll message with a horizontal pixel
		/// delta in wParam.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern bool SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

		/// <summary>
		/// Suspends drawing of a window. Passing IntPtr.Zero resumes it.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "LockWindowUpdate")]
		private static extern bool LockWindowUpdate(IntPtr Handle);

		/// <summary>
		/// The order matters. InitializeComponent creates the controls and wires the combo's change
		/// handler. ComboBox_Source_init then selects a source, which raises that handler and loads
		/// the catalog. The status bar step installs the list sorter and header drawing, and
		/// Menu_init reads the macro mode from the registry.
		/// </summary>
		public WDSClientUserInterface()
		{
			InitializeComponent();
			ComboBox_Source_init();
			CreateStatusBar();
			AutoComplete_init();
			Menu_init();
			BackgroundWorker_init();
		}

		private void splitContainer1_Panel1_Paint(object sender, PaintEventArgs e)
		{
		}

		private void splitContainer1_Panel2_Paint(object sender, PaintEventArgs e)
		{
		}

		/// <summary>
		/// Element 0 of the command-line array is the program path, so element 1 is the first real
		/// argument, taken as the data source name.
		/// </summary>
		private void WDSClientUserInterface_Load(object sender, EventArgs e)
		{
			string[] commandLineArgs = Environment.GetCommandLineArgs();
			if (commandLineArgs != null && commandLineArgs.Length > 1)
			{
				s_odbc_name = commandLineArgs[1];
				statusPanel.Text = "Application connected to " + s_odbc_name + ".";
			}
		}

		private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
		}

		/// <summary>
		/// Also called directly after each progress change as a paint routine. DoEvents lets the
		/// bar repaint before the percentage is drawn over it. For Value 37 and Maximum 100 the
		/// text is "37%". At Value 100 the bar is filled green first.
		/// </summary>
		private void progressBar_Click(object sender, EventArgs e)
		{
			progressBar.Refresh();
			Application.DoEvents();
			Graphics graphics = progressBar.CreateGraphics();
			Font font = new Font("Arial", 8.25f, FontStyle.Regular);
			if (progressBar.Value == 100)
			{
				Rectangle rectangle = new Rectangle(0, 0, progressBar.Width, progressBar.Height);
				graphics.FillRectangle(Brushes.Green, rectangle);
			}
			// Percentage of Maximum, truncated. For Value 2 and Maximum 3, 66.6 becomes 66.
			int num = (int)((double)progressBar.Value / (double)progressBar.Maximum * 100.0);
			// The text starts 10 pixels left and 7 pixels above the centre, so a short label sits
			// roughly centred.
			graphics.DrawString(num.ToString() + "%", font, Brushes.Black, new PointF(progressBar.Width / 2 - 10, progressBar.Height / 2 - 7));
			font.Dispose();
			graphics.Dispose();
		}

		/// <summary>
		/// Disposes the designer components together with the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout and event wiring. Every handler below is attached here, so renaming a
		/// handler needs the matching change in this method.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WDSClientUserInterface));
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.CRefresh = new System.Windows.Forms.Button();
			this.selectAll = new System.Windows.Forms.CheckBox();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.treeView_catalog = new System.Windows.Forms.TreeView();
			this.listView_label = new System.Windows.Forms.ListView();
			this.simple_search_go = new System.Windows.Forms.Button();
			this.simple_search_stop = new System.Windows.Forms.Button();
			this.comboBox_Source = new System.Windows.Forms.ComboBox();
			this.search_input = new System.Windows.Forms.TextBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.treeView_selection = new System.Windows.Forms.TreeView();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.DatatoPivot = new System.Windows.Forms.Button();
			this.MetatoExcel = new System.Windows.Forms.Button();
			this.WDSClient_exit = new System.Windows.Forms.Button();
			this.DatatoExcel = new System.Windows.Forms.Button();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.tabPage2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.splitContainer1.Location = new System.Drawing.Point(9, 0);
			this.splitContainer1.Margin = new System.Windows.Forms.Padding(2);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.AutoScroll = true;
			this.splitContainer1.Panel1.Controls.Add(this.CRefresh);
			this.splitContainer1.Panel1.Controls.Add(this.selectAll);
			this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
			this.splitContainer1.Panel1.Controls.Add(this.simple_search_go);
			this.splitContainer1.Panel1.Controls.Add(this.simple_search_stop);
			this.splitContainer1.Panel1.Controls.Add(this.comboBox_Source);
			this.splitContainer1.Panel1.Controls.Add(this.search_input);
			this.splitContainer1.Panel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.splitContainer1.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Panel1_Paint);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
			this.splitContainer1.Panel2.Controls.Add(this.groupBox1);
			this.splitContainer1.Panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.splitContainer1.Panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Panel2_Paint);
			this.splitContainer1.Size = new System.Drawing.Size(718, 505);
			this.splitContainer1.SplitterDistance = 324;
			this.splitContainer1.SplitterWidth = 3;
			this.splitContainer1.TabIndex = 5;
			// 
			// CRefresh
			// 
			this.CRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.CRefresh.Image = ((System.Drawing.Image)(resources.GetObject("CRefresh.Image")));
			this.CRefresh.Location = new System.Drawing.Point(292, 11);
			this.CRefresh.Margin = new System.Windows.Forms.Padding(2);
			this.CRefresh.Name = "CRefresh";
			this.CRefresh.Size = new System.Drawing.Size(29, 19);
			this.CRefresh.TabIndex = 1;
			this.CRefresh.UseVisualStyleBackColor = true;
			this.CRefresh.Click += new System.EventHandler(this.CRefresh_Btn_Click);
			// 
			// selectAll
			// 
			this.selectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.selectAll.AutoSize = true;
			this.selectAll.Location = new System.Drawing.Point(4, 483);
			this.selectAll.Margin = new System.Windows.Forms.Padding(2);
			this.selectAll.Name = "selectAll";
			this.selectAll.Size = new System.Drawing.Size(114, 17);
			this.selectAll.TabIndex = 1;
			this.selectAll.Text = "Select/unselect all";
			this.selectAll.UseVisualStyleBackColor = true;
			this.selectAll.CheckedChanged += new System.EventHandler(this.selectAll_CheckedChanged);
			// 
			// splitContainer2
			// 
			this.splitContainer2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.splitContainer2.Location = new System.Drawing.Point(0, 60);
			this.splitContainer2.Margin = new System.Windows.Forms.Padding(0);
			this.splitContainer2.Name = "splitContainer2";
			this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.treeView_catalog);
			this.splitContainer2.Panel1.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.splitContainer2.Panel1MinSize = 0;
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.listView_label);
			this.splitContainer2.Panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.splitContainer2.Panel2MinSize = 0;
			this.splitContainer2.Size = new System.Drawing.Size(321, 418);
			this.splitContainer2.SplitterDistance = 222;
			this.splitContainer2.SplitterWidth = 3;
			this.splitContainer2.TabIndex = 6;
			// 
			// treeView_catalog
			// 
			this.treeView_catalog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeView_catalog.HideSelection = false;
			this.treeView_catalog.Location = new System.Drawing.Point(0, 0);
			this.treeView_catalog.Margin = new System.Windows.Forms.Padding(2);
			this.treeView_catalog.Name = "treeView_catalog";
			this.treeView_catalog.Size = new System.Drawing.Size(321, 222);
			this.treeView_catalog.TabIndex = 6;
			this.treeView_catalog.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_catalog_MouseClick);
			// 
			// listView_label
			// 
			this.listView_label.AllowColumnReorder = true;
			this.listView_label.AllowDrop = true;
			this.listView_label.BackColor = System.Drawing.SystemColors.Window;
			this.listView_label.CheckBoxes = true;
			this.listView_label.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView_label.FullRowSelect = true;
			this.listView_label.GridLines = true;
			this.listView_label.Location = new System.Drawing.Point(0, 0);
			this.listView_label.Margin = new System.Windows.Forms.Padding(2);
			this.listView_label.Name = "listView_label";
			this.listView_label.Size = new System.Drawing.Size(321, 193);
			this.listView_label.TabIndex = 0;
			this.listView_label.UseCompatibleStateImageBehavior = false;
			this.listView_label.View = System.Windows.Forms.View.Details;
			this.listView_label.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView_label_ColumnClick);
			this.listView_label.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listView_label_ItemChecked);
			this.listView_label.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listView_label_ItemDrag);
			this.listView_label.DragDrop += new System.Windows.Forms.DragEventHandler(this.listView_label_DragDrop);
			this.listView_label.DragEnter += new System.Windows.Forms.DragEventHandler(this.listView_label_DragEnter);
			this.listView_label.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listView_label_MouseClick);
			this.listView_label.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listView_label_MouseDown);
			// 
			// simple_search_go
			// 
			this.simple_search_go.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.simple_search_go.Image = ((System.Drawing.Image)(resources.GetObject("simple_search_go.Image")));
			this.simple_search_go.Location = new System.Drawing.Point(263, 37);
			this.simple_search_go.Margin = new System.Windows.Forms.Padding(2);
			this.simple_search_go.Name = "simple_search_go";
			this.simple_search_go.Size = new System.Drawing.Size(29, 19);
			this.simple_search_go.TabIndex = 3;
			this.simple_search_go.UseVisualStyleBackColor = true;
			this.simple_search_go.Click += new System.EventHandler(this.simple_search_go_Btn_Click);
			// 
			// simple_search_stop
			// 
			this.simple_search_stop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.simple_search_stop.Image = ((System.Drawing.Image)(resources.GetObject("simple_search_stop.Image")));
			this.simple_search_stop.Location = new System.Drawing.Point(292, 37);
			this.simple_search_stop.Margin = new System.Windows.Forms.Padding(2);
			this.simple_search_stop.Name = "simple_search_stop";
			this.simple_search_stop.Size = new System.Drawing.Size(29, 19);
			this.simple_search_stop.TabIndex = 4;
			this.simple_search_stop.UseVisualStyleBackColor = true;
			this.simple_search_stop.Click += new System.EventHandler(this.simple_search_stop_Btn_Click);
			// 
			// comboBox_Source
			// 
			this.comboBox_Source.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBox_Source.Location = new System.Drawing.Point(0, 11);
			this.comboBox_Source.Margin = new System.Windows.Forms.Padding(2);
			this.comboBox_Source.Name = "comboBox_Source";
			this.comboBox_Source.Size = new System.Drawing.Size(295, 21);
			this.comboBox_Source.TabIndex = 0;
			this.comboBox_Source.SelectedIndexChanged += new System.EventHandler(this.comboBox_Source_SelectedIndexChanged);
			this.comboBox_Source.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBoxKeyDown);
			this.comboBox_Source.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBoxKeyPress);
			// 
			// search_input
			// 
			this.search_input.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.search_input.Location = new System.Drawing.Point(0, 37);
			this.search_input.Margin = new System.Windows.Forms.Padding(2);
			this.search_input.Name = "search_input";
			this.search_input.Size = new System.Drawing.Size(263, 20);
			this.search_input.TabIndex = 2;
			this.search_input.KeyDown += new System.Windows.Forms.KeyEventHandler(this.search_input_KeyDown);
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Location = new System.Drawing.Point(-1, 2);
			this.tabControl1.Margin = new System.Windows.Forms.Padding(2);
			this.tabControl1.Multiline = true;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(393, 475);
			this.tabControl1.TabIndex = 2;
			this.tabControl1.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl1_Selected);
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.dataGridView1);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Margin = new System.Windows.Forms.Padding(2);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(2);
			this.tabPage1.Size = new System.Drawing.Size(385, 449);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Data";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Location = new System.Drawing.Point(0, 0);
			this.dataGridView1.Margin = new System.Windows.Forms.Padding(2);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.RowTemplate.Height = 24;
			this.dataGridView1.Size = new System.Drawing.Size(387, 455);
			this.dataGridView1.TabIndex = 0;
			this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
			this.dataGridView1.ColumnAdded += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView1_ColumnAdded);
			this.dataGridView1.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView1_ColumnHeaderMouseClick);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.treeView_selection);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Margin = new System.Windows.Forms.Padding(2);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(2);
			this.tabPage2.Size = new System.Drawing.Size(385, 449);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Selection";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// treeView_selection
			// 
			this.treeView_selection.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.treeView_selection.Location = new System.Drawing.Point(0, 0);
			this.treeView_selection.Margin = new System.Windows.Forms.Padding(2);
			this.treeView_selection.Name = "treeView_selection";
			this.treeView_selection.Size = new System.Drawing.Size(389, 452);
			this.treeView_selection.TabIndex = 0;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.DatatoPivot);
			this.groupBox1.Controls.Add(this.MetatoExcel);
			this.groupBox1.Controls.Add(this.WDSClient_exit);
			this.groupBox1.Controls.Add(this.DatatoExcel);
			this.groupBox1.Location = new System.Drawing.Point(2, 475);
			this.groupBox1.Margin = new System.Windows.Forms.Padding(2);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new System.Windows.Forms.Padding(2);
			this.groupBox1.Size = new System.Drawing.Size(388, 28);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			// 
			// DatatoPivot
			// 
			this.DatatoPivot.Location = new System.Drawing.Point(196, 7);
			this.DatatoPivot.Margin = new System.Windows.Forms.Padding(2);
			this.DatatoPivot.Name = "DatatoPivot";
			this.DatatoPivot.Size = new System.Drawing.Size(135, 19);
			this.DatatoPivot.TabIndex = 3;
			this.DatatoPivot.Text = "Export for Excel-Pivot";
			this.DatatoPivot.UseVisualStyleBackColor = true;
			this.DatatoPivot.Click += new System.EventHandler(this.DatatoPivot_Click);
			// 
			// MetatoExcel
			// 
			this.MetatoExcel.Location = new System.Drawing.Point(100, 7);
			this.MetatoExcel.Margin = new System.Windows.Forms.Padding(2);
			this.MetatoExcel.Name = "MetatoExcel";
			this.MetatoExcel.Size = new System.Drawing.Size(82, 19);
			this.MetatoExcel.TabIndex = 2;
			this.MetatoExcel.Text = "Meta to Excel";
			this.MetatoExcel.UseVisualStyleBackColor = true;
			this.MetatoExcel.Click += new System.EventHandler(this.MetatoExcel_Click);
			// 
			// WDSClient_exit
			// 
			this.WDSClient_exit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.WDSClient_exit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.WDSClient_exit.Location = new System.Drawing.Point(334, 7);
			this.WDSClient_exit.Margin = new System.Windows.Forms.Padding(2);
			this.WDSClient_exit.Name = "WDSClient_exit";
			this.WDSClient_exit.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.WDSClient_exit.Size = new System.Drawing.Size(49, 19);
			this.WDSClient_exit.TabIndex = 1;
			this.WDSClient_exit.Text = "Exit";
			this.WDSClient_exit.UseVisualStyleBackColor = true;
			this.WDSClient_exit.Click += new System.EventHandler(this.WDSClient_exit_Click);
			// 
			// DatatoExcel
			// 
			this.DatatoExcel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.DatatoExcel.Location = new System.Drawing.Point(1, 7);
			this.DatatoExcel.Margin = new System.Windows.Forms.Padding(2);
			this.DatatoExcel.Name = "DatatoExcel";
			this.DatatoExcel.Size = new System.Drawing.Size(82, 19);
			this.DatatoExcel.TabIndex = 0;
			this.DatatoExcel.Text = "Data to Excel";
			this.DatatoExcel.UseVisualStyleBackColor = true;
			this.DatatoExcel.Click += new System.EventHandler(this.DatatoExcel_Click);
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar.Location = new System.Drawing.Point(480, 513);
			this.progressBar.Margin = new System.Windows.Forms.Padding(2);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(60, 20);
			this.progressBar.TabIndex = 6;
			this.progressBar.Visible = false;
			this.progressBar.Click += new System.EventHandler(this.progressBar_Click);
			// 
			// WDSClientUserInterface
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.WDSClient_exit;
			this.ClientSize = new System.Drawing.Size(738, 534);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.splitContainer1);
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(2);
			this.MinimumSize = new System.Drawing.Size(754, 414);
			this.Name = "WDSClientUserInterface";
			this.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.Text = "WDS-Client";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.WDSClientUserInterface_Load);
			this.Resize += new System.EventHandler(this.WDSClientUserInterface_Resize);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
			this.splitContainer2.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.tabPage2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Marks every key as handled, arrows included, so the keyboard cannot change the selected
		/// source.
		/// </summary>
		private void comboBoxKeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;
			if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Replacing the typed character with NUL keeps text from being entered, so the source
		/// changes only by mouse choice.
		/// </summary>
		private void comboBoxKeyPress(object sender, KeyPressEventArgs e)
		{
			e.KeyChar = '\0';
		}

		/// <summary>
		/// The lookup succeeds for a known identifier and leaves its stored type. Only a missing
		/// key reaches the catch and stores the type, so the first type given wins.
		/// </summary>
		private void setPeriodTypeFromCache(string p_identifer, string p_periodType)
		{
			try
			{
				string text = s_labelToPeriodTypeDic[p_identifer];
			}
			catch (KeyNotFoundException)
			{
				s_labelToPeriodTypeDic[p_identifer] = p_periodType;
			}
		}

		/// <summary>
		/// Returns "" for an unknown identifier. dataGridView1_show then builds no period grid for
		/// that series.
		/// </summary>
		private string getPeriodTypeFromCache(string p_identifer)
		{
			string result = "";
			try
			{
				result = s_labelToPeriodTypeDic[p_identifer];
				return result;
			}
			catch (KeyNotFoundException)
			{
				return "";
			}
		}

		/// <summary>
		/// 3,600,000 ms is one hour. AutoReset makes the update repeat every hour.
		/// </summary>
		private void SetTimer()
		{
			aTimer = new System.Timers.Timer(3600000.0);
			aTimer.Elapsed += OnTimedEvent;
			// Elapsed is raised on the form's thread, where the status bar may be changed.
			aTimer.SynchronizingObject = this;
			aTimer.AutoReset = true;
			aTimer.Enabled = true;
		}

		/// <summary>
		/// Refreshes only the date text and tooltip. The time of day is not shown.
		/// </summary>
		private void OnTimedEvent(object source, ElapsedEventArgs e)
		{
			datetimePanel.ToolTipText = "DateTime: " + DateTime.Today.ToString();
			datetimePanel.Text = DateTime.Today.ToLongDateString();
		}

		/// <summary>
		/// Besides the status bar, sets window size, splitter defaults, list sorting and header
		/// colours, the initial scroll position, and starts the timer.
		/// </summary>
		private void CreateStatusBar()
		{
			int width = Screen.PrimaryScreen.Bounds.Width;
			int height = Screen.PrimaryScreen.Bounds.Height;
			// Screens wider than 1000 and taller than 800 pixels get a 1280 by 890 client area.
			if (width > 1000 && height > 800)
			{
				base.ClientSize = new Size(1280, 890);
			}
			statusPanel.BorderStyle = StatusBarPanelBorderStyle.Sunken;
			statusPanel.ToolTipText = "";
			statusPanel.AutoSize = StatusBarPanelAutoSize.Spring;
			mainStatusBar.Panels.Add(statusPanel);
			datetimePanel.BorderStyle = StatusBarPanelBorderStyle.Raised;
			datetimePanel.ToolTipText = "DateTime: " + DateTime.Today.ToString();
			datetimePanel.Text = DateTime.Today.ToLongDateString();
			datetimePanel.AutoSize = StatusBarPanelAutoSize.Contents;
			mainStatusBar.Panels.Add(datetimePanel);
			mainStatusBar.ShowPanels = true;
			Controls.Add(mainStatusBar);
			// Restored catalog height is the designer height plus 70, so 222 becomes 292.
			s_splitContainer2_SplitterDistance = splitContainer2.SplitterDistance + 70;
			// Half the screen width less 140. On a 1920-pixel screen that is (1920 - 140) / 2 =
			// 890.
			s_splitContainer1_SplitterDistance = (width - 140) / 2;
			DisableProcessWindowsGhosting();
			// Initial sorter. A column click replaces it with a ListViewItemComparer.
			ListViewColumnSorter value = new ListViewColumnSorter();
			listView_label.ListViewItemSorter = value;
			Color backColor = Color.LightGray;
			Color foreColor = Color.Black;
			// Switches the list to owner drawing with grey headers and black text. Item bodies are
			// still drawn by default.
			colorListViewHeader(ref listView_label, backColor, foreColor);
			// Horizontal position before any scrolling, used later as the reset value.
			_hScrollValue_init = GetScrollPos(listView_label.Handle, 0);
			SetTimer();
		}

		/// <summary>
		/// The menu texts act as keys. writeToExcel and the pivot handler compare the clicked texts
		/// exactly, and opt_font_big_small_Click finds Options at index 0 and the macro item at
		/// index 2.
		/// </summary>
		private void Menu_init()
		{
			data_contextMenuStrip_writeToExcel.Items.Clear();
			data_contextMenuStrip_writeToExcel.Items.Add("Write to current cursor-position");
			data_contextMenuStrip_writeToExcel.Items.Add("Write to new sheet");
			data_contextMenuStrip_writeToExcel.Items.Add("Write to new workbook");
			data_contextMenuStrip_writeToExcel.ItemClicked += data_contextMenuStrip_writeToExcel_ItemClicked;
			meta_contextMenuStrip_writeToExcel.Items.Clear();
			meta_contextMenuStrip_writeToExcel.Items.Add("Write to current cursor-position");
			meta_contextMenuStrip_writeToExcel.Items.Add("Write to new sheet");
			meta_contextMenuStrip_writeToExcel.Items.Add("Write to new workbook");
			meta_contextMenuStrip_writeToExcel.ItemClicked += meta_contextMenuStrip_writeToExcel_ItemClicked;
			pivot_contextMenuStrip_writeToExcel.Items.Clear();
			pivot_contextMenuStrip_writeToExcel.Items.Add("Value column before metadata columns");
			pivot_contextMenuStrip_writeToExcel.Items.Add("Value column as last column");
			pivot_contextMenuStrip_writeToExcel.ItemClicked += pivot_contextMenuStrip_writeToExcel_ItemClicked;
			MainMenu mainMenu = new MainMenu();
			base.Menu = mainMenu;
			MenuItem menuItem = new MenuItem("&Options");
			MenuItem menuItem2 = new MenuItem("&Bigger Font");
			MenuItem menuItem3 = new MenuItem("&Smaller Font");
			MenuItem menuItem4 = new MenuItem("&Use Predefined Macro");
			mainMenu.MenuItems.Add(menuItem);
			menuItem.MenuItems.Add(menuItem2);
			menuItem.MenuItems.Add(menuItem3);
			menuItem.MenuItems.Add(menuItem4);
			try
			{
				string text = "HKEY_CURRENT_USER\\SOFTWARE";
				string subkey = "Wdsclient";
				// Registry.GetValue returns the default 0 for a missing value and null for a
				// missing key. The cast of null throws, which is caught, and the mode stays 0.
				if ((int)Registry.GetValue(text + "\\" + subkey, "predefinedmacro", 0) == 1)
				{
					s_predefinedmacro = 1;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
			if (s_predefinedmacro == 1)
			{
				menuItem4.Checked = true;
			}
			menuItem2.Click += opt_font_big_small_Click;
			menuItem3.Click += opt_font_big_small_Click;
			menuItem4.Click += opt_predefined_macro_Click;
			MenuItem menuItem5 = new MenuItem("&Help");
			MenuItem menuItem6 = new MenuItem("&About");
			mainMenu.MenuItems.Add(menuItem5);
			menuItem5.MenuItems.Add(menuItem6);
			menuItem6.Click += help_about_Click;
		}

		/// <summary>
		/// The search box suggests and completes from the texts gathered in autoComplete.
		/// </summary>
		private void AutoComplete_init()
		{
			search_input.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			search_input.AutoCompleteSource = AutoCompleteSource.CustomSource;
			search_input.AutoCompleteCustomSource = autoComplete;
		}

		/// <summary>
		/// Cancellation support is needed by the stop button's CancelAsync. Results arrive in
		/// myWorker_RunWorkerCompleted on the UI thread.
		/// </summary>
		private void BackgroundWorker_init()
		{
			myWorker.DoWork += myWorker_DoWork;
			myWorker.RunWorkerCompleted += myWorker_RunWorkerCompleted;
			myWorker.WorkerReportsProgress = true;
			myWorker.WorkerSupportsCancellation = true;
		}

		/// <summary>
		/// Lists per-user ODBC data sources whose driver string names the PostgreSQL Unicode
		/// driver, then preselects the one named WDS, ignoring case, or else the first. With
		/// sources A (matching), B (other driver) and wds (matching), the items are A with Value
		/// "1" and wds with Value "2", and index 1 is selected.
		/// </summary>
		public void ComboBox_Source_init()
		{
			ComboboxItem comboboxItem = new ComboboxItem();
			int num = 1;
			int selectedIndex = 0;
			RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("Software\\ODBC\\ODBC.INI\\ODBC Data Sources");
			if (registryKey != null)
			{
				string[] valueNames = registryKey.GetValueNames();
				string[] array = valueNames;
				foreach (string text in array)
				{
					if (registryKey.GetValue(text, "").ToString().IndexOf("PostgreSQL Unicode") != -1)
					{
						comboboxItem.Text = text;
						if (text.ToUpper().Equals("WDS"))
						{
							// num counts only matching entries, so num - 1 is the new item's index
							// in the combo.
							selectedIndex = num - 1;
						}
						comboboxItem.Value = num.ToString();
						comboBox_Source.Items.Add(comboboxItem);
						comboboxItem = new ComboboxItem();
						num++;
					}
				}
			}
			// With no matching source the combo stays unselected, and s_odbc_name keeps its
			// default.
			if (comboBox_Source.Items.Count == 0)
			{
				return;
			}
			// Setting SelectedIndex raises comboBox_Source_SelectedIndexChanged, which loads the
			// catalog tree for this source.
			comboBox_Source.SelectedIndex = selectedIndex;
			string text2 = ((ComboboxItem)comboBox_Source.SelectedItem).Text;
			s_odbc_name = text2;
		}

		/// <summary>
		/// Resets search, list and select-all for the chosen source. The catalog is reloaded only
		/// when the name differs from s_source, ignoring case. An empty name clears the tree and
		/// s_source.
		/// </summary>
		private void comboBox_Source_SelectedIndexChanged(object sender, EventArgs e)
		{
			search_input.Text = "";
			statusPanel.Text = "";
			string text = ((ComboboxItem)comboBox_Source.SelectedItem).Text;
			s_odbc_name = text;
			ClearSortInListView_label();
			listView_label.Items.Clear();
			selectAll.Checked = false;
			// A search with many results had collapsed the catalog pane, so it is reopened at the
			// saved height, or 300.
			if (s_search_results_up && splitContainer2.SplitterDistance == 0)
			{
				if (s_splitContainer2_SplitterDistance != 0)
				{
					splitContainer2.SplitterDistance = s_splitContainer2_SplitterDistance;
				}
				else
				{
					splitContainer2.SplitterDistance = 300;
				}
			}
			s_search_results_up = false;
			if (text.Length == 0)
			{
				s_source = "";
				treeView_catalog.Nodes.Clear();
			}
			else
			{
				if (text.Equals(s_source, StringComparison.OrdinalIgnoreCase))
				{
					return;
				}
				s_source = text;
				s_odbc_name = s_source;
				treeView_catalog.Nodes.Clear();
				AccessDal accessDal = new AccessDal();
				List<TreeNode> list = new List<TreeNode>();
				// Top-level topic nodes of the catalog. An empty result leaves the status text
				// blank.
				list = accessDal.getTopicFromDB(s_odbc_name);
				if (list.Count != 0)
				{
					statusPanel.Text = "Application connected to " + s_odbc_name + ".";
				}
				else
				{
					statusPanel.Text = "";
				}
				// Bold is ORed into the current style, so repeated loads keep one bold font.
				Font font = new Font(treeView_catalog.Font, treeView_catalog.Font.Style | FontStyle.Bold);
				treeView_catalog.Font = font;
				for (int i = 0; i < list.Count; i++)
				{
					TreeNode node = list[i];
					treeView_catalog.Nodes.Add(node);
				}
			}
		}

		/// <summary>
		/// Reload used by refresh. Unlike the event handler, it returns early for an empty source
		/// name, or when no source is listed.
		/// </summary>
		private void comboBox_Source_SelectedIndexChanged()
		{
			search_input.Text = "";
			statusPanel.Text = "";
			string text = (comboBox_Source.SelectedItem == null) ? "" : ((ComboboxItem)comboBox_Source.SelectedItem).Text;
			if (text.Length == 0)
			{
				return;
			}
			s_odbc_name = text;
			ClearSortInListView_label();
			listView_label.Items.Clear();
			selectAll.Checked = false;
			if (s_search_results_up && splitContainer2.SplitterDistance == 0)
			{
				if (s_splitContainer2_SplitterDistance != 0)
				{
					splitContainer2.SplitterDistance = s_splitContainer2_SplitterDistance;
				}
				else
				{
					splitContainer2.SplitterDistance = 300;
				}
			}
			s_search_results_up = false;
			// Refresh empties s_source before calling, so after a refresh this check never stops
			// the reload.
			if (text.Equals(s_source, StringComparison.OrdinalIgnoreCase))
			{
				return;
			}
			treeView_catalog.Nodes.Clear();
			s_source = text;
			s_odbc_name = s_source;
			AccessDal accessDal = new AccessDal();
			List<TreeNode> list = new List<TreeNode>();
			list = accessDal.getTopicFromDB(s_odbc_name);
			if (list.Count != 0)
			{
				statusPanel.Text = "Application connected to " + s_odbc_name + ".";
			}
			else
			{
				statusPanel.Text = "";
			}
			Font font = new Font(treeView_catalog.Font, treeView_catalog.Font.Style | FontStyle.Bold);
			treeView_catalog.Font = font;
			for (int i = 0; i < list.Count; i++)
			{
				TreeNode node = list[i];
				treeView_catalog.Nodes.Add(node);
			}
		}

		/// <summary>
		/// A top-level node gives a path with an empty parent part, such as ",12". The leading
		/// comma is dropped, giving "12". A blank path returns an empty list without a query.
		/// </summary>
		private List<TreeNode> treeView_catalog_GetTreeNextLevel(string p_idValuesStr)
		{
			string text = p_idValuesStr.Trim();
			if (text.StartsWith(","))
			{
				text = text.Substring(1);
			}
			if (text.Length == 0)
			{
				return new List<TreeNode>();
			}
			base.Cursor = Cursors.WaitCursor;
			AccessDal accessDal = new AccessDal();
			Font font = treeView_catalog.Font;
			List<TreeNode> list = new List<TreeNode>();
			// Child nodes of the path, built in the tree's current font.
			list = accessDal.getNextLevelFromDB(text, s_odbc_name, font);
			base.Cursor = Cursors.Default;
			return list;
		}

		/// <summary>
		/// Shows the series listing for one or more catalog paths and caches each result under its
		/// path list. An empty cached result counts as a miss and is queried again.
		/// </summary>
		private void treeView_catalog_clickedShow(List<string> p_idValuesStrList)
		{
			if (p_idValuesStrList.Count != 0)
			{
				string p_callfrom_str = "tree";
				List<List<string>> list = new List<List<string>>();
				base.Cursor = Cursors.WaitCursor;
				// IndexOf compares list references, so only the same path list object matches a
				// cache entry.
				int num = s_idValuesStrList_list.IndexOf(p_idValuesStrList);
				if (num != -1)
				{
					list = s_showResultList_list_list[num];
				}
				if (list.Count != 0)
				{
					listView_label_show(list, p_callfrom_str);
					base.Cursor = Cursors.Default;
				}
				else
				{
					AccessDal accessDal = new AccessDal();
					list = accessDal.getShowTSFromDB(p_idValuesStrList, s_odbc_name);
					s_idValuesStrList_list.Add(p_idValuesStrList);
					s_showResultList_list_list.Add(list);
					listView_label_show(list, p_callfrom_str);
					base.Cursor = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Handles a catalog click. It builds the node's comma path, refreshes the selection tree
		/// from that path, then either shows the series listing or loads the node's children. For
		/// root "3", child "7" and clicked node "12", the parent path is "3,7", the full path
		/// "3,7,12" and the depth 3.
		/// </summary>
		private void treeView_catalog_MouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			TreeNode node = e.Node;
			if (node == null)
			{
				return;
			}
			ClearSortInListView_label();
			listView_label.Items.Clear();
			selectAll.Checked = false;
			statusPanel.Text = "";
			string text = node.Name;
			string text2 = "";
			string text3 = "";
			TreeNode treeNode = node;
			int num = 1;
			// Walks up to the root, prefixing each ancestor's Name, and counts levels in num.
			while (treeNode.Parent != null)
			{
				if (text2.Length == 0)
				{
					text2 = treeNode.Parent.Name;
				}
				else
				{
					text2 = treeNode.Parent.Name + "," + text2;
				}
				treeNode = treeNode.Parent;
				num++;
			}
			if (text2.Length == 0)
			{
				text3 = text;
			}
			else
			{
				text3 = text2 + "," + text;
			}
			base.Cursor = Cursors.WaitCursor;
			AccessDal accessDal = new AccessDal();
			// Expected as four lists: dimension texts, dimension ids, value texts per dimension
			// and value ids per dimension. Any other shape leaves the views as they are, except
			// the cleared series list.
			List<object> list = accessDal.getSelectionFromDB(text3, s_odbc_name);
			base.Cursor = Cursors.Default;
			List<string> list2 = new List<string>();
			List<string> list3 = new List<string>();
			List<List<string>> list4 = new List<List<string>>();
			List<List<string>> list5 = new List<List<string>>();
			if (list.Count == 4)
			{
				list2 = (List<string>)list[0];
				list3 = (List<string>)list[1];
				list4 = (List<List<string>>)list[2];
				list5 = (List<List<string>>)list[3];
			}
			else
			{
				return;
			}
			tabControl1.SelectedIndex = 1;
			bool flag = false;
			List<TreeNode> list7;
			// The tree is kept only when the dimension count matches, each dimension's value texts
			// match in order, and each value id list has the same length and no id outside the new
			// list.
			if (s_dim_id_list.Count == list3.Count)
			{
				bool flag2 = true;
				for (int i = 0; i < list4.Count; i++)
				{
					List<string> list8 = list4[i];
					List<string> list9 = s_value_text_list_list[i];
					bool flag3 = true;
					if (list8.Count == list9.Count)
					{
						for (int j = 0; j < list8.Count; j++)
						{
							if (!list8[j].Equals(list9[j]))
							{
								flag3 = false;
								break;
							}
						}
					}
					else
					{
						flag3 = false;
					}
					if (!flag3)
					{
						flag2 = false;
						break;
					}
				}
				if (flag2 && s_value_id_list_list.Count == list5.Count)
				{
					bool flag4 = true;
					for (int k = 0; k < s_value_id_list_list.Count; k++)
					{
						if (s_value_id_list_list[k].Count != list5[k].Count)
						{
							flag4 = false;
							break;
						}
						if (s_value_id_list_list[k].Except(list5[k]).ToList().Count != 0)
						{
							flag4 = false;
							break;
						}
					}
					if (flag4)
					{
						flag = true;
					}
				}
			}
			if (!flag)
			{
				treeView_selection.Nodes.Clear();
			}
			// Rebuilds the selection tree: a root "selection", one bold child per dimension named
			// by its id, and one regular-font grandchild per value showing its text.
			if (!flag && list3.Count != 0)
			{
				TreeNode treeNode2 = new TreeNode("0");
				treeNode2.Name = "0";
				treeNode2.Text = "selection";
				Font font = new Font(treeView_selection.Font, treeView_selection.Font.Style | FontStyle.Bold);
				treeView_selection.Font = font;
				for (int l = 0; l < list3.Count; l++)
				{
					string text4 = list3[l];
					string text5 = list2[l];
					TreeNode treeNode3 = new TreeNode(text4);
					treeNode3.Name = text4;
					treeNode3.Text = text5;
					List<string> list10 = list5[l];
					List<string> list11 = list4[l];
					for (int m = 0; m < list10.Count; m++)
					{
						TreeNode treeNode4 = new TreeNode(list10[m]);
						Font font2 = new Font(treeView_selection.Font, FontStyle.Regular);
						treeNode4.NodeFont = font2;
						treeNode4.Name = list10[m];
						treeNode4.Text = list11[m];
						treeNode3.Nodes.Add(treeNode4);
					}
					treeNode2.Nodes.Add(treeNode3);
				}
				treeView_selection.Nodes.Add(treeNode2);
				treeView_selection.ExpandAll();
			}
			// The new result becomes the reference for the next comparison, whether or not the
			// tree was rebuilt.
			s_dim_text_list = list2;
			s_dim_id_list = list3;
			s_value_text_list_list = list4;
			s_value_id_list_list = list5;
			// A node named "-1" stands for a series listing. Its parent path plus ",-1" is shown
			// at once.
			if (text.Equals("-1"))
			{
				List<string> list6 = new List<string>();
				list6.Add(text2 + "," + text);
				treeView_catalog_clickedShow(list6);
				return;
			}
			// For a node that already has children, the listing is shown only when the node is
			// expanded. When the first child is "-1" and the last has a negative id, the ",-1"
			// path is shown. Below depth 2, otherwise, every child path with a non-negative id is
			// shown together.
			if (node.Nodes.Count != 0)
			{
				if (node.IsExpanded)
				{
					node.Expand();
					// Child names must be integers here, or Convert.ToInt32 throws.
					int num2 = Convert.ToInt32(node.LastNode.Name);
					if (node.FirstNode.Name.Equals("-1") && num2 < 0)
					{
						List<string> list12 = new List<string>();
						list12.Add(text2 + "," + text + ",-1");
						treeView_catalog_clickedShow(list12);
						return;
					}
					if (!node.FirstNode.Name.Equals("-1") && num > 2)
					{
						List<string> list13 = new List<string>();
						TreeNode treeNode5 = node.FirstNode;
						while (treeNode5 != null)
						{
							if (Convert.ToInt32(treeNode5.Name) < 0)
							{
								treeNode5 = treeNode5.NextNode;
							}
							else
							{
								string item = text2 + "," + text + "," + treeNode5.Name;
								list13.Add(item);
								treeNode5 = treeNode5.NextNode;
							}
						}
						if (list13.Count != 0)
						{
							treeView_catalog_clickedShow(list13);
						}
					}
				}
				return;
			}
			// A node without children queries its next level. With at most four children, a first
			// child "-1" and a negative last id, the listing is shown before the children are
			// added and the node expanded.
			list7 = treeView_catalog_GetTreeNextLevel(text2 + "," + text);
			if (list7.Count != 0)
			{
				int count = list7.Count;
				if (count <= 4)
				{
					int num3 = Convert.ToInt32(list7[count - 1].Name);
					if (list7[0].Name.Equals("-1") && num3 < 0)
					{
						string item2 = text2 + "," + text + ",-1";
						List<string> list14 = new List<string>();
						list14.Add(item2);
						treeView_catalog_clickedShow(list14);
					}
				}
				for (int n = 0; n < list7.Count; n++)
				{
					node.Nodes.Add(list7[n]);
				}
				node.Expand();
			}
		}

		/// <summary>
		/// Keeps the grid lists in step with a checkbox. Subitem 9 is the ODBC column and subitem 2
		/// the frequency, used as period type. Checking moves a known entry to the end or adds a
		/// new one from cache or database. Unchecking marks the entry "d". Both redraw the grid
		/// unless a bulk change is running.
		/// </summary>
		private void listView_label_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			if (e == null || sort_in_progress)
			{
				return;
			}
			if (e.Item.Checked)
			{
				List<List<string>> list = new List<List<string>>();
				int index = e.Item.Index;
				string text = listView_label.Items[index].Name;
				string text2 = listView_label.Items[index].SubItems[9].Text;
				string periodType = listView_label.Items[index].SubItems[2].Text;
				// An item missing its identifier, frequency or source cannot be fetched, so the
				// user is told and nothing changes.
				if (text == null || text.Length == 0 || periodType == null || periodType.Length == 0 || text2 == null || text2.Length == 0)
				{
					MessageBox.Show("Timeserie meta data error:\n\n", "WDS Excel Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
				int indexOfMultiList = getIndexOfMultiList(s_dataGridLabelList, text, s_dataGridLabelODBCList, text2);
				if (indexOfMultiList != -1)
				{
					// The entry is appended marked "v", then the old slot is removed. The old
					// index is below the appended one, so removal does not shift the new entry.
					// The series' column moves to the end.
					list = s_dataGridDataBlockList_list_list[indexOfMultiList];
					s_dataGridLabelList.Add(text);
					s_dataGridLabelValidList.Add("v");
					s_dataGridLabelODBCList.Add(text2);
					s_dataGridDataBlockList_list_list.Add(list);
					s_dataGridLabelList.RemoveAt(indexOfMultiList);
					s_dataGridLabelValidList.RemoveAt(indexOfMultiList);
					s_dataGridLabelODBCList.RemoveAt(indexOfMultiList);
					s_dataGridDataBlockList_list_list.RemoveAt(indexOfMultiList);
				}
				else
				{
					indexOfMultiList = getIndexOfMultiList(s_cache_dataGridLabelList, text, s_cache_dataGridLabelODBCList, text2);
					if (indexOfMultiList != -1)
					{
						list = s_cache_dataGridDataBlockList_list_list[indexOfMultiList];
					}
					else
					{
						// A cache miss queries the database. getDataFromDB also stores the block
						// and its period type in the cache.
						list = getDataFromDB(text, periodType);
					}
					s_dataGridLabelList.Add(text);
					s_dataGridLabelValidList.Add("v");
					s_dataGridLabelODBCList.Add(text2);
					s_dataGridDataBlockList_list_list.Add(list);
				}
				if (s_dataGridLabelList.Count == 0)
				{
					return;
				}
				if (!s_cache_current_select_all_clicked)
				{
					dataGridView1_show(s_dataGridLabelList, s_dataGridLabelValidList, s_dataGridLabelODBCList, s_dataGridDataBlockList_list_list);
				}
				// Forces a collection after large data blocks are added or replaced.
				GC.Collect();
			}
			else
			{
				if (e.Item.Checked)
				{
					return;
				}
				string text3 = e.Item.Name;
				if (text3 != null && text3.Length != 0)
				{
					// Uncheck looks up the entry by the current source name, not by the item's
					// ODBC subitem.
					int indexOfMultiList2 = getIndexOfMultiList(s_dataGridLabelList, text3, s_dataGridLabelODBCList, s_odbc_name);
					if (indexOfMultiList2 != -1)
					{
						s_dataGridLabelValidList[indexOfMultiList2] = "d";
						if (!s_cache_current_select_all_clicked)
						{
							dataGridView1_show(s_dataGridLabelList, s_dataGridLabelValidList, s_dataGridLabelODBCList, s_dataGridDataBlockList_list_list);
						}
					}
				}
			}
		}

		/// <summary>
		/// Offers the three data targets under the button. An empty grid gives a message instead.
		/// </summary>
		public void DatatoExcel_Click(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			int columnCount = dataGridView1.ColumnCount;
			int rowCount = dataGridView1.RowCount;
			if (columnCount == 0 || rowCount == 0)
			{
				MessageBox.Show("No data selected!\n\n", "WDS-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else
			{
				data_contextMenuStrip_writeToExcel.Show(button, new Point(0, button.Height));
			}
		}

		/// <summary>
		/// Offers the metadata targets. It needs a non-empty grid, because the metadata labels come
		/// from the grid's table.
		/// </summary>
		public void MetatoExcel_Click(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			int columnCount = dataGridView1.ColumnCount;
			int rowCount = dataGridView1.RowCount;
			if (columnCount == 0 || rowCount == 0)
			{
				MessageBox.Show("No data selected!\n\n", "WDS-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else
			{
				meta_contextMenuStrip_writeToExcel.Show(button, new Point(0, button.Height));
			}
		}

		/// <summary>
		/// Offers the two pivot layouts under the button, only when the grid has data.
		/// </summary>
		public void DatatoPivot_Click(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			int columnCount = dataGridView1.ColumnCount;
			int rowCount = dataGridView1.RowCount;
			if (columnCount == 0 || rowCount == 0)
			{
				MessageBox.Show("No data selected!\n\n", "WDS-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			else
			{
				pivot_contextMenuStrip_writeToExcel.Show(button, new Point(0, button.Height));
			}
		}

		/// <summary>
		/// Returns "" when the key is missing or on any error, including a value that is not a
		/// string. A missing value inside an existing key returns null.
		/// </summary>
		public string HKLM_GetString(string path, string key)
		{
			try
			{
				RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(path);
				if (registryKey == null)
				{
					return "";
				}
				return (string)registryKey.GetValue(key);
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// Builds a one-sheet workbook with OpenXmlPowerTools. The last three input rows become
		/// single-cell rows. Other rows get an empty first cell, then their strings, with the first
		/// four right-aligned. The file is written to a fixed path, replacing any earlier file, and
		/// opened when Excel is registered.
		/// </summary>
		public void writeToPivot_opt(List<List<string>> p_dispList, object sender, EventArgs e)
		{
			OpenXmlPowerTools.WorkbookDfn workbookDfn = new OpenXmlPowerTools.WorkbookDfn();
			OpenXmlPowerTools.WorksheetDfn worksheetDfn = new OpenXmlPowerTools.WorksheetDfn();
			worksheetDfn.Name = "Tabelle1";
			List<OpenXmlPowerTools.WorksheetDfn> list = new List<OpenXmlPowerTools.WorksheetDfn>();
			list.Add(worksheetDfn);
			workbookDfn.Worksheets = list;
			List<OpenXmlPowerTools.RowDfn> list2 = new List<OpenXmlPowerTools.RowDfn>();
			List<string> list3 = new List<string>();
			List<OpenXmlPowerTools.CellDfn> list4 = new List<OpenXmlPowerTools.CellDfn>();
			for (int i = 0; i < p_dispList.Count; i++)
			{
				list3 = p_dispList[i];
				list4 = new List<OpenXmlPowerTools.CellDfn>();
				// The last three rows are the footer (blank, note, blank). Only their first item
				// is written.
				if (i >= p_dispList.Count - 3)
				{
					OpenXmlPowerTools.CellDfn cellDfn = new OpenXmlPowerTools.CellDfn();
					if (list3.Count == 0)
					{
						cellDfn.Value = "";
					}
					else
					{
						cellDfn.CellDataType = OpenXmlPowerTools.CellDataType.String;
						cellDfn.Value = list3[0];
					}
					list4.Add(cellDfn);
					list2.Add(new OpenXmlPowerTools.RowDfn
					{
						Cells = list4
					});
					continue;
				}
				for (int j = 0; j < list3.Count; j++)
				{
					OpenXmlPowerTools.CellDfn cellDfn = new OpenXmlPowerTools.CellDfn();
					if (j == 0)
					{
						cellDfn.Value = "";
						list4.Add(cellDfn);
						cellDfn = new OpenXmlPowerTools.CellDfn();
					}
					cellDfn.CellDataType = OpenXmlPowerTools.CellDataType.String;
					cellDfn.Value = list3[j];
					// j counts input items, so alignment covers the first four values, shifted one
					// cell right by the empty cell.
					if (j <= 3)
					{
						cellDfn.HorizontalCellAlignment = OpenXmlPowerTools.HorizontalCellAlignment.Right;
					}
					list4.Add(cellDfn);
				}
				list2.Add(new OpenXmlPowerTools.RowDfn
				{
					Cells = list4
				});
			}
			OpenXmlPowerTools.CellDfn cellDfn2 = new OpenXmlPowerTools.CellDfn();
			cellDfn2.Value = "";
			list4.Add(cellDfn2);
			list2.Add(new OpenXmlPowerTools.RowDfn
			{
				Cells = list4
			});
			worksheetDfn.Rows = list2;
			string text = "D:\\tmp\\test.xlsx";
			FileInfo fileInfo = new FileInfo(text);
			if (fileInfo.Exists)
			{
				fileInfo.Delete();
			}
			OpenXmlPowerTools.SpreadsheetWriter.Write(text, workbookDfn);
			if (Type.GetTypeFromProgID("Excel.Application") != null)
			{
				Process.Start(text);
			}
		}

		/// <summary>
		/// EPPlus variant of the pivot writer. With more than one row it fills a sheet whose column
		/// 1 holds only the footer. It saves to a fixed path and opens the file when Excel is
		/// registered.
		/// </summary>
		public void writeToPivot_sdk(List<List<string>> p_dispList, object sender, EventArgs e)
		{
			using (OfficeOpenXml.ExcelPackage excelPackage = new OfficeOpenXml.ExcelPackage())
			{
				if (p_dispList.Count > 1)
				{
					excelPackage.Workbook.Worksheets.Add("Worksheet1");
					OfficeOpenXml.ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets["Worksheet1"];
					int num = 1;
					int num2 = 1;
					List<string> list3 = new List<string>();
					for (int i = 0; i < p_dispList.Count; i++)
					{
						list3 = p_dispList[i];
						if (i >= p_dispList.Count - 3)
						{
							if (list3.Count == 0)
							{
								// Footer rows go to column 1, one row each, using their first
								// item.
								worksheet.Cells[num + i, num2].Value = "";
							}
							else
							{
								worksheet.Cells[num + i, num2].Value = list3[0];
							}
							continue;
						}
						for (int j = 0; j < list3.Count; j++)
						{
							string text = list3[j];
							// In data rows the fourth item has its decimal comma turned into a
							// point, so "1,5" becomes "1.5".
							if (i > 0 && j == 3)
							{
								text = text.Replace(",", ".");
							}
							if (j <= 3)
							{
								worksheet.Cells[i + num, j + num2].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Right;
							}
							if (j == 0)
							{
								worksheet.Cells[num + i, num2 + j].Value = "";
							}
							// Cells are one-based and shifted one column right, so item j lands in
							// column j + 2 and column 1 stays empty.
							worksheet.Cells[num + i, num2 + j + 1].Value = text;
						}
					}
					worksheet.Cells[p_dispList.Count, 1].Value = "";
					FileInfo file = new FileInfo("D:\\tmp\\test.xlsx");
					excelPackage.SaveAs(file);
					if (Type.GetTypeFromProgID("Excel.Application") != null)
					{
						Process.Start(file.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Writes the pivot table into a new Excel instance. The table starts at B1, the footer
		/// note sits in column A below it, and a refresh button with its macro is placed on A1. The
		/// input is the header row, the data rows, then blank, note and blank.
		/// </summary>
		public void writeToPivot(List<List<string>> p_dispList, object sender, EventArgs e)
		{
			Excel.Application app = null;
			Excel.Workbook wrkBook = null;
			Excel.Worksheet worksheet = null;
			try
			{
				// A new Excel instance is started. Without Excel this throws, and the outer catch
				// reports it.
				app = new Excel.Application();
				wrkBook = app.Workbooks.Add();
				app.ScreenUpdating = false;
				if (!checkWorkbook(app, wrkBook))
				{
					// The instance started above is hidden and left to nobody, so it is ended.
					app.Quit();
					return;
				}
				worksheet = (Excel.Worksheet)wrkBook.ActiveSheet;
				_ = app.ActiveCell;
				int num = 1;
				int num2 = 1;
				object missing = System.Reflection.Missing.Value;
				List<string> list = new List<string>();
				int count = p_dispList.Count;
				int num3 = 0;
				List<string> list2 = new List<string>();
				string p_periodFromStr = "";
				string p_periodToStr = "";
				if (p_dispList.Count > 0)
				{
					list = p_dispList[0];
					int num4 = -1;
					string text2 = "";
					// Looks up the time-series column by its fixed header, ignoring case. A new
					// value is collected whenever it differs from the previous row, so consecutive
					// repeats give one label.
					num4 = list.FindIndex((string x) => x.Equals("macrobondtimeseries", StringComparison.OrdinalIgnoreCase));
					if (num4 != -1)
					{
						for (int k = 1; k < p_dispList.Count; k++)
						{
							list = p_dispList[k];
							if (list.Count > num4)
							{
								string text3 = list[num4];
								if (!text3.Equals(text2))
								{
									list2.Add(text3);
									text2 = text3;
								}
							}
						}
					}
					// More than four rows means at least one data row. The range runs from the
					// first data row to index Count - 4, the last data row before the three footer
					// rows. For 10 rows the data rows are 1 to 6.
					if (p_dispList.Count > 4)
					{
						string p_odbc_nameStr = p_dispList[1][0];
						string p_labelStr = p_dispList[1][2];
						// "01" is the day part when there is no "Tag" column.
						string p_tagStr = "01";
						list = p_dispList[0];
						int num5 = list.IndexOf("Tag");
						if (num5 != -1)
						{
							p_tagStr = p_dispList[1][num5];
						}
						p_periodFromStr = p_odbc_nameStr + "-" + p_labelStr + "-" + p_tagStr;
						if (p_dispList[p_dispList.Count - 4].Count > 4)
						{
							p_odbc_nameStr = p_dispList[p_dispList.Count - 4][0];
							p_labelStr = p_dispList[p_dispList.Count - 4][2];
						}
						if (num5 != -1)
						{
							p_tagStr = p_dispList[p_dispList.Count - 4][num5];
						}
						p_periodToStr = p_odbc_nameStr + "-" + p_labelStr + "-" + p_tagStr;
					}
				}
				object syncRoot = new object();
				lock (syncRoot)
				{
					if (p_dispList.Count > 0)
					{
						foreach (List<string> item in p_dispList)
						{
							if (num3 < item.Count)
							{
								num3 = item.Count;
							}
						}
						int num6 = 5000000;
						// One array row per input row except the last, with one spare column,
						// capped at five million rows.
						object[,] array = ((count < num6) ? new object[count - 1, num3 + 1] : new object[num6, num3 + 1]);
						object[,] values = new object[3, 1];
						int num7 = 0;
						int num8 = 1;
						int num9 = 2;
						bool flag = false;
						progressBar.Value = 50;
						// Progress runs from 50 to 100 across the rows. With 200 rows each row
						// adds 0.25.
						float num10 = 50f / (float)p_dispList.Count;
						float num11 = 50f;
						int num12 = 50;
						for (int j = 0; j < p_dispList.Count; j++)
						{
							list = p_dispList[j];
							for (int l = 0; l < list.Count; l++)
							{
								string text4 = list[l];
								if (j > 0 && l == 3)
								{
									text4 = text4.Replace(",", ".");
								}
								if (l == 0)
								{
									((Excel.Range)worksheet.Cells[j + num, l + num2]).HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
								}
								// Rows before the last two, including the blank separator row, go
								// into the table array. The note row and the final blank go to the
								// footer array.
								if (j < p_dispList.Count - 2)
								{
									if (text4.Length != 0)
									{
										flag = true;
									}
									array[j - num8 + 1, l] = text4;
								}
								else
								{
									values[num7, 0] = text4;
									num7++;
								}
							}
							num11 += num10;
							num12 = (int)num11;
							if (num12 <= 100)
							{
								progressBar.Value = num12;
							}
							progressBar_Click(sender, e);
						}
						int length = array.GetLength(0);
						int length2 = array.GetLength(1);
						((Excel.Range)((Excel._Worksheet)worksheet).Cells[num8, num9]).Resize[length, length2].Value = array;
						progressBar.Value = 100;
						progressBar_Click(sender, e);
						app.Visible = true;
						if (flag)
						{
							Excel.Range rangeStart = ((Excel._Worksheet)worksheet).Cells[num8, num9];
							Excel.Range rangeEnd = ((Excel._Worksheet)worksheet).Cells[count - 1, num3 + 1];
							((Excel._Worksheet)worksheet).Range[rangeStart, rangeEnd].Value = array;
						}
						// The footer starts at row Count - 1, right under the table's last array
						// row, in column A.
						Excel.Range footerStart = ((Excel._Worksheet)worksheet).Cells[count - 1, 1];
						Excel.Range footerEnd = ((Excel._Worksheet)worksheet).Cells[count + 1, 1];
						((Excel._Worksheet)worksheet).Range[footerStart, footerEnd].Value = values;
						Excel.Range buttonCell = ((Excel._Worksheet)worksheet).Range["A1:A1", missing];
						((Excel._Worksheet)worksheet).Columns[1, missing].ColumnWidth = 14;
						((Excel._Worksheet)worksheet).Rows[1, missing].RowHeight = 32;
						addButtonWithMacro(buttonCell, list2, p_periodFromStr, p_periodToStr, num, num2, "pivot", s_odbc_name, app, wrkBook, worksheet);
					}
				}
				app.ScreenUpdating = true;
				app.Visible = true;
				app.UserControl = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message + " Line: " + ex.Source, "WDS-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			finally
			{
				releaseExcel(app, wrkBook);
			}
		}

		/// <summary>
		/// Writes the data or meta table into Excel with the refresh button in the start cell, the
		/// table from the row below it and the three footer rows (blank, extraction note, blank)
		/// under the table, all in the button's column. The start cell is A1 of a new workbook or
		/// a new sheet, or the active cell.
		/// </summary>
		public void writeToExcel(List<List<string>> p_dispList, string p_dataType, string p_exportType, string p_odbc_name, object sender, EventArgs e)
		{
			Excel.Application app = null;
			Excel.Workbook wrkBook = null;
			Excel.Worksheet worksheet = null;
			try
			{
				try
				{
					app = (Excel.Application)Marshal.GetActiveObject("Excel.Application");
				}
				catch
				{
					// No Excel is running: a new instance is started, as for the pivot export.
					app = new Excel.Application();
				}
				app.ScreenUpdating = false;
				wrkBook = (p_exportType.Equals("Write to new workbook") || app.ActiveWorkbook == null) ? app.Workbooks.Add() : app.ActiveWorkbook;
				if (!checkWorkbook(app, wrkBook))
				{
					// A running Excel gets its screen updating back; one started above, hidden and
					// not under the user's control, is ended.
					app.ScreenUpdating = true;
					if (!app.UserControl)
					{
						app.Quit();
					}
					return;
				}
				worksheet = p_exportType.Equals("Write to new sheet") ? (Excel.Worksheet)wrkBook.Worksheets.Add() : (Excel.Worksheet)wrkBook.ActiveSheet;
				int p_button_rownum = 1;
				int p_button_columnnum = 1;
				if (p_exportType.Equals("Write to current cursor-position"))
				{
					Excel.Range activeCell = app.ActiveCell;
					p_button_rownum = activeCell.Row;
					p_button_columnnum = activeCell.Column;
				}
				// The last three rows are the footer. The table is everything before them, as wide
				// as its widest row, and shorter rows leave blank cells. With five table rows and
				// start cell C4, the table fills C5 to row 9 and the footer fills C10 to C12.
				int rowCount = p_dispList.Count - 3;
				int columnCount = p_dispList.Take(rowCount).Max((List<string> x) => x.Count);
				object[,] array = new object[rowCount, columnCount];
				for (int i = 0; i < rowCount; i++)
				{
					for (int j = 0; j < p_dispList[i].Count; j++)
					{
						array[i, j] = p_dispList[i][j];
					}
				}
				object[,] values = new object[3, 1];
				for (int k = 0; k < 3; k++)
				{
					// FirstOrDefault gives null for the empty footer rows, which leaves those
					// cells blank.
					values[k, 0] = p_dispList[rowCount + k].FirstOrDefault();
				}
				((Excel.Range)((Excel._Worksheet)worksheet).Cells[p_button_rownum + 1, p_button_columnnum]).Resize[rowCount, columnCount].Value = array;
				((Excel.Range)((Excel._Worksheet)worksheet).Cells[p_button_rownum + 1 + rowCount, p_button_columnnum]).Resize[3, 1].Value = values;
				string p_periodFromStr = "";
				string p_periodToStr = "";
				// Data tables have the period in column 0, so the first and last data rows give
				// the range the macro passes on.
				if (p_dataType.Equals("data") && rowCount > 1)
				{
					p_periodFromStr = p_dispList[1][0];
					p_periodToStr = p_dispList[rowCount - 1][0];
				}
				Excel.Range buttonCell = ((Excel._Worksheet)worksheet).Cells[p_button_rownum, p_button_columnnum];
				// The labels are the header row without its first cell ("Period" or the first
				// metadata column name).
				addButtonWithMacro(buttonCell, p_dispList[0].Skip(1).ToList(), p_periodFromStr, p_periodToStr, p_button_rownum, p_button_columnnum, p_dataType, p_odbc_name, app, wrkBook, worksheet);
				app.ScreenUpdating = true;
				app.Visible = true;
				app.UserControl = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message + " Line: " + ex.Source, "WDS-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			finally
			{
				releaseExcel(app, wrkBook);
			}
		}

		/// <summary>
		/// Returns false, after telling the user, when there is no workbook or Excel refuses access
		/// to its VBA project. In predefined mode the macro add-in is reloaded.
		/// </summary>
		private bool checkWorkbook(Excel.Application app, Excel.Workbook wrkBook)
		{
			if (wrkBook == null)
			{
				MessageBox.Show("Error: To get Excel workbook. Please enable Excel-Macro.", "WDS-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
			try
			{
				// Reading VBProject throws when Excel denies programmatic access to the VBA
				// project. Injecting a macro would then fail, so the export stops.
				_ = wrkBook.VBProject;
			}
			catch
			{
				MessageBox.Show("Excel-Macros have been disabled. Please enable and export again.");
				return false;
			}
			if (s_predefinedmacro == 1)
			{
				foreach (Excel.AddIn addIn in app.AddIns)
				{
					// Turning the add-in off and on again reloads it, so the shared Sub the button
					// calls is present.
					if (addIn.Name.Equals("wds_macro.xlam", StringComparison.CurrentCultureIgnoreCase))
					{
						addIn.Installed = false;
						addIn.Installed = true;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Puts the refresh button on buttonCell and, unless the predefined macro is used, the
		/// module whose Sub it runs.
		/// </summary>
		private void addButtonWithMacro(Excel.Range buttonCell, List<string> list2, string p_periodFromStr, string p_periodToStr, int num, int num2, string p_exportType, string p_odbc_name, Excel.Application app, Excel.Workbook wrkBook, Excel.Worksheet worksheet)
		{
			object missing = System.Reflection.Missing.Value;
			Excel.Buttons buttons = ((Excel._Worksheet)worksheet).Buttons(missing);
			// The button is created with the cell's own position and size, so it covers exactly
			// that cell.
			double left = (double)buttonCell.Left;
			double top = (double)buttonCell.Top;
			double width = (double)buttonCell.Width;
			Excel.Button button = buttons.Add(left, top, width, (double)buttonCell.Height);
			app.WindowState = Excel.XlWindowState.xlMaximized;
			app.DisplayFullScreen = false;
			app.Visible = true;
			// A number from 0 to 99999 that links this button to its generated Sub. In predefined
			// mode it only makes the button name distinct.
			int num13 = new Random().Next(0, 100000);
			button.AutoScaleFont = true;
			button.HorizontalAlignment = true;
			button.VerticalAlignment = true;
			if (s_predefinedmacro == 1)
			{
				button.Name = "WDSClientInExcel_" + num13;
			}
			else
			{
				button.Name = "WDSClientInExcel";
			}
			button.Text = "BRAROLIX \nDaten-System";
			button.Font.Bold = true;
			button.Font.Color = Color.White;
			button.Font.Size = 10;
			button.PrintObject = true;
			RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey("Excel.Application\\CurVer");
			if (registryKey != null)
			{
				string text5 = "";
				try
				{
					text5 = (string)registryKey.GetValue("");
				}
				catch
				{
					text5 = "";
				}
				// CurVer holds a string such as "Excel.Application.16". Its last two characters
				// "16" parse to 16, above 12, so the text turns dark red. "Excel.Application.12"
				// keeps white text, and a non-numeric ending parses as 0.
				if (text5.IndexOf("Excel.Application.") != -1)
				{
					string text6 = text5.Substring(text5.Length - 2);
					int num14 = 0;
					try
					{
						num14 = int.Parse(text6);
					}
					catch
					{
						num14 = 0;
					}
					if (num14 > 12)
					{
						button.Font.Color = Color.DarkRed;
					}
				}
			}
			if (s_predefinedmacro == 1)
			{
				button.OnAction = "WDSClientInExcel_Click";
			}
			else
			{
				button.OnAction = "WDSClientInExcel_Click_" + num13;
			}
			// A label list of more than 1000 entries is cut to its first entry before it is
			// embedded in the macro.
			if (list2.Count > 1000)
			{
				list2.RemoveRange(1, list2.Count - 1);
			}
			// Only the per-button mode injects a module. Predefined mode relies on the add-in's
			// Sub.
			if (s_predefinedmacro == 0)
			{
				buttonMacro(button.Name, list2, p_periodFromStr, p_periodToStr, num, num2, num13, p_exportType, p_odbc_name, app, wrkBook, worksheet);
			}
		}

		/// <summary>
		/// Only the workbook and application references are released explicitly, and only when
		/// they are COM objects. The forced collection lets the remaining COM wrappers go.
		/// </summary>
		private static void releaseExcel(Excel.Application app, Excel.Workbook wrkBook)
		{
			if (wrkBook != null && Marshal.IsComObject(wrkBook))
			{
				Marshal.ReleaseComObject(wrkBook);
			}
			if (app != null && Marshal.IsComObject(app))
			{
				Marshal.ReleaseComObject(app);
			}
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

		/// <summary>
		/// Generates a VBA Sub named after the random number, with the labels, period range, button
		/// cell, export type and source written in as literals. When run it hands them to the
		/// add-in's CallAddIn. If the add-in object is not connected, the Sub connects it and
		/// exits, so a second click does the call. On error it opens the macro security dialog.
		/// </summary>
		private void buttonMacro(string buttonName, List<string> p_labels_list, string p_periodFromStr, string p_periodToStr, int p_button_rownum, int p_button_columnnum, int p_randomNumber, string p_exportType, string p_odbc_name, Excel.Application xlApp, Excel.Workbook wrkBook, Excel.Worksheet wrkSheet)
		{
			StringBuilder stringBuilder = new StringBuilder();
			string text = "WDSClientInExcel_Click_" + p_randomNumber;
			stringBuilder.Append("Sub " + text + " \n");
			stringBuilder.Append("On Error GoTo ErrHandler: \n");
			stringBuilder.Append("Dim wds_addIn As COMAddIn \n");
			stringBuilder.Append("Dim automationObject As Object \n");
			stringBuilder.Append("Set wds_addIn = Application.COMAddIns(\"WDSExcelAddIn\") \n");
			stringBuilder.Append("If (wds_addIn.Object Is Nothing) Then \n");
			stringBuilder.Append("    wds_addIn.Connect = True \n");
			stringBuilder.Append("    Exit Sub \n");
			stringBuilder.Append("End If \n");
			stringBuilder.Append("Set automationObject = wds_addIn.Object \n");
			int num = p_labels_list.Count;
			stringBuilder.Append("Dim labels_list(" + num.ToString() + ") As String \n");
			for (int i = 0; i < p_labels_list.Count; i++)
			{
				// Labels are embedded between double quotes as they are.
				stringBuilder.Append("labels_list(" + i + ") = \"" + p_labels_list[i] + "\" \n");
			}
			stringBuilder.Append("Dim periodFrom As String \n");
			stringBuilder.Append("periodFrom = \"" + p_periodFromStr + "\" \n");
			stringBuilder.Append("Dim periodTo As String \n");
			stringBuilder.Append("periodTo = \"" + p_periodToStr + "\" \n");
			stringBuilder.Append("Dim buttonRowNum As String \n");
			stringBuilder.Append("buttonRowNum = \"" + p_button_rownum + "\" \n");
			stringBuilder.Append("Dim buttonColNum As String \n");
			stringBuilder.Append("buttonColNum = \"" + p_button_columnnum + "\" \n");
			stringBuilder.Append("Dim exportType As String \n");
			stringBuilder.Append("exportType = \"" + p_exportType + "\" \n");
			stringBuilder.Append("Dim odbc_name As String \n");
			stringBuilder.Append("odbc_name = \"" + p_odbc_name + "\" \n");
			stringBuilder.Append("Dim oWB_name As String \n");
			stringBuilder.Append("oWB_name = Activeworkbook.FullName \n");
			stringBuilder.Append("Dim oSheet_name As String \n");
			stringBuilder.Append("oSheet_name = Activesheet.name \n");
			stringBuilder.Append("If (wds_addIn.Object Is Nothing) Then \n");
			stringBuilder.Append("    MsgBox \"WDSExcelAddIn is not available. Please close the WDSClient.exe, dann try it again.\" \n");
			stringBuilder.Append("    Exit Sub \n");
			stringBuilder.Append("End If \n");
			stringBuilder.Append("automationObject.CallAddIn labels_list, periodFrom, periodTo, buttonRowNum, buttonColNum, exportType, odbc_name, oWB_name, oSheet_name \n");
			stringBuilder.Append("Exit Sub \n");
			stringBuilder.Append("ErrHandler: \n");
			stringBuilder.Append("   oWB_name = Activeworkbook.Name \n");
			stringBuilder.Append("   msg = oWB_name + \" has no fullname. Please enable Excel-Macro and export again.\" \n");
			stringBuilder.Append("   Application.CommandBars.ExecuteMso(\"MacroSecurity\") \n");
			stringBuilder.Append("   MsgBox msg \n");
			stringBuilder.Append("End Sub \n");
			try
			{
				// Without VBA project access the module is saved as a .bas file in the user's
				// documents folder instead. The VB_Name attribute line lets it be imported as a
				// module.
				_ = wrkBook.VBProject;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				string[] contents = new string[2]
				{
					"Attribute VB_Name = \"Modul1\"",
					stringBuilder.ToString()
				};
				string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				using (StreamWriter streamWriter = new StreamWriter(folderPath + "\\" + text + ".bas"))
				{
					string[] array2 = contents;
					foreach (string value in array2)
					{
						streamWriter.WriteLine(value);
					}
					streamWriter.Close();
				}
				if (s_predefinedmacro == 1)
				{
					MessageBox.Show("\"Trust access to the VBA project object model\" has been disabled.\nPlease enable and export again\nOR import the macro stored in " + folderPath + "\\" + text + ".bas", "WDS-Client Info.");
				}
				else
				{
					MessageBox.Show("\"Trust access to the VBA project object model\" has been disabled.\nPlease enable and export again\n", "WDS-Client Info.");
				}
				return;
			}
			// Adds a standard module to the workbook and loads the generated source into it.
			wrkBook.VBProject.VBComponents.Add(Vbe.vbext_ComponentType.vbext_ct_StdModule).CodeModule.AddFromString(stringBuilder.ToString());
			GC.Collect();
		}

		/// <summary>
		/// Generates one generic Sub that reads everything from the sheet when clicked. It finds
		/// the clicked button's top-left cell, detects the table type, derives the period range and
		/// labels, and calls the add-in. On the same access failure it writes the .bas file, as
		/// buttonMacro does.
		/// </summary>
		private void buttonMacro_user(string buttonName, List<string> p_labels_list, string p_periodFromStr, string p_periodToStr, int p_button_rownum, int p_button_columnnum, int p_randomNumber, string p_exportType, string p_odbc_name, Excel.Application xlApp, Excel.Workbook wrkBook, Excel.Worksheet wrkSheet)
		{
			StringBuilder stringBuilder = new StringBuilder();
			string p_subName_str = "WDSClientInExcel_Click";
			stringBuilder.Append("Sub " + p_subName_str + " \n");
			stringBuilder.Append("On Error GoTo ErrHandler: \n");
			stringBuilder.Append("Dim wds_addIn As COMAddIn \n");
			stringBuilder.Append("Dim automationObject As Object \n");
			stringBuilder.Append("Set wds_addIn = Application.COMAddIns(\"WDSExcelAddIn\") \n");
			stringBuilder.Append("Set automationObject = wds_addIn.Object \n");
			stringBuilder.Append("Dim labels_list() As String \n");
			stringBuilder.Append("Dim periodFrom As String \n");
			stringBuilder.Append("periodFrom = \"\" \n");
			stringBuilder.Append("Dim periodTo As String \n");
			stringBuilder.Append("periodTo = \"\" \n");
			stringBuilder.Append("Dim buttonRowNum As String \n");
			stringBuilder.Append("Dim b As Object, rowNumber As Integer, ColumnNumber As Integer \n");
			// Application.Caller gives the name of the clicked button, so the Sub works for any
			// button placed on a table.
			stringBuilder.Append("Set b = ActiveSheet.Buttons(Application.Caller) \n");
			stringBuilder.Append("With b.TopLeftCell \n");
			stringBuilder.Append("rowNumber    = .Row \n");
			stringBuilder.Append("ColumnNumber = .Column \n");
			stringBuilder.Append("End With \n");
			stringBuilder.Append("buttonRowNum = CStr(rowNumber) \n");
			stringBuilder.Append("Dim buttonColNum As String \n");
			stringBuilder.Append("buttonColNum = CStr(ColumnNumber) \n");
			stringBuilder.Append("Dim exportType As String \n");
			stringBuilder.Append("exportType = \"\" \n");
			stringBuilder.Append("Dim odbc_name As String \n");
			stringBuilder.Append("odbc_name = \"wds\" \n");
			stringBuilder.Append("Dim oWB_name As String \n");
			stringBuilder.Append("oWB_name = Activeworkbook.FullName \n");
			stringBuilder.Append("Dim oSheet_name As String \n");
			stringBuilder.Append("oSheet_name = Activesheet.name \n");
			stringBuilder.Append("Dim data_type As String \n");
			stringBuilder.Append("data_type = Find_Type(rowNumber, columnNumber) \n");
			stringBuilder.Append("If Trim(data_type) <> \"\" Then \n");
			stringBuilder.Append("   exportType = data_type \n");
			stringBuilder.Append("Else  \n");
			stringBuilder.Append("   MsgBox \"Active sheet is not wds data sheet!\" \n");
			stringBuilder.Append("   Exit Sub \n");
			stringBuilder.Append("End If \n");
			stringBuilder.Append("Dim validDate() As String \n");
			stringBuilder.Append("Dim labelArray() As String \n");
			stringBuilder.Append("If data_type = \"data\" Then \n");
			stringBuilder.Append("   validDate = DataGetValidDate(columnNumber) \n");
			stringBuilder.Append("   periodFrom = validDate(0) \n");
			stringBuilder.Append("   periodTo = validDate(1) \n");
			stringBuilder.Append("   labelArray = DataGetTSLabel(rowNumber,columnNumber) \n");
			stringBuilder.Append("   labels_list = labelArray \n");
			stringBuilder.Append("End If \n");
			stringBuilder.Append("If data_type = \"pivot\" Then \n");
			stringBuilder.Append("   validDate = PivotGetValidDate(columnNumber+1,columnNumber+3) \n");
			stringBuilder.Append("   periodFrom = validDate(0) \n");
			stringBuilder.Append("   periodTo = validDate(1) \n");
			stringBuilder.Append("   labelArray = PivotGetTSLabel() \n");
			stringBuilder.Append("   labels_list = labelArray \n");
			stringBuilder.Append("End If \n");
			stringBuilder.Append("If data_type = \"meta\" Then \n");
			stringBuilder.Append("   labelArray = MetaGetTSLabel(rowNumber,columnNumber) \n");
			stringBuilder.Append("   labels_list = labelArray \n");
			stringBuilder.Append("End If \n");
			stringBuilder.Append("If (wds_addIn.Object Is Nothing) Then \n");
			stringBuilder.Append("    MsgBox \"WDSExcelAddIn is not available. Please close the WDSClient.exe, dann try it again.\" \n");
			stringBuilder.Append("    Exit Sub \n");
			stringBuilder.Append("End If \n");
			stringBuilder.Append("automationObject.CallAddIn labels_list, periodFrom, periodTo, buttonRowNum, buttonColNum, exportType, odbc_name, oWB_name, oSheet_name \n");
			stringBuilder.Append("Exit Sub \n");
			stringBuilder.Append("ErrHandler: \n");
			stringBuilder.Append("   oWB_name = Activeworkbook.Name \n");
			stringBuilder.Append("   msg = oWB_name + \" has no fullname. Please enable Excel-Macro and export again.\" \n");
			stringBuilder.Append("   Application.CommandBars.ExecuteMso(\"MacroSecurity\") \n");
			stringBuilder.Append("   MsgBox msg \n");
			stringBuilder.Append("End Sub \n");
			// The type is chosen by the first header found. "Period" within 101 rows and columns
			// from the button gives data, the time-series header anywhere in row 1 gives pivot,
			// and "identifier" in that range gives meta. Matches are whole-cell and
			// case-sensitive.
			stringBuilder.Append("Function Find_Type(rowNumber, columnNumber) As String \n");
			stringBuilder.Append("   Dim data_type As String \n");
			stringBuilder.Append("   Dim FindString As String \n");
			stringBuilder.Append("   Dim Rng As Range \n");
			stringBuilder.Append("   Dim searchWidth As Integer \n");
			stringBuilder.Append("   searchWidth = 100 \n");
			stringBuilder.Append("   FindString = \"Period\" \n");
			stringBuilder.Append("   If Trim(FindString) <> \"\" Then \n");
			stringBuilder.Append("      With ActiveSheet.Range(Cells(rowNumber, columnNumber), Cells(rowNumber + searchWidth, columnNumber + searchWidth)) \n");
			stringBuilder.Append("           Set Rng = .Find(What:=FindString, _ \n");
			stringBuilder.Append("                           After:=.Cells(.Cells.Count), _ \n");
			stringBuilder.Append("                           LookIn:=xlValues, _ \n");
			stringBuilder.Append("                           LookAt:=xlWhole, _ \n");
			stringBuilder.Append("                           SearchOrder:=xlByRows, _ \n");
			stringBuilder.Append("                           SearchDirection:=xlNext, _ \n");
			stringBuilder.Append("                           MatchCase:=True) \n");
			stringBuilder.Append("           If Not Rng Is Nothing Then \n");
			stringBuilder.Append("              data_type = \"data\" \n");
			stringBuilder.Append("              Find_Type = data_type \n");
			stringBuilder.Append("              Exit Function \n");
			stringBuilder.Append("           End If \n");
			stringBuilder.Append("       End With \n");
			stringBuilder.Append("   End If \n");
			stringBuilder.Append("   FindString = \"macrobondtimeseries\" \n");
			stringBuilder.Append("   If Trim(FindString) <> \"\" Then \n");
			stringBuilder.Append("      With Activesheet.Cells(1, 1).EntireRow \n");
			stringBuilder.Append("           Set Rng = .Find(What:=FindString, _ \n");
			stringBuilder.Append("                           After:=.Cells(.Cells.Count), _ \n");
			stringBuilder.Append("                           LookIn:=xlValues, _ \n");
			stringBuilder.Append("                           LookAt:=xlWhole, _ \n");
			stringBuilder.Append("                           SearchOrder:=xlByRows, _ \n");
			stringBuilder.Append("                           SearchDirection:=xlNext, _ \n");
			stringBuilder.Append("                           MatchCase:=True) \n");
			stringBuilder.Append("           If Not Rng Is Nothing Then \n");
			stringBuilder.Append("              data_type = \"pivot\" \n");
			stringBuilder.Append("              Find_Type = data_type \n");
			stringBuilder.Append("              Exit Function \n");
			stringBuilder.Append("           End If \n");
			stringBuilder.Append("       End With \n");
			stringBuilder.Append("   End If \n");
			stringBuilder.Append("   FindString = \"identifier\" \n");
			stringBuilder.Append("   If Trim(FindString) <> \"\" Then \n");
			stringBuilder.Append("       With ActiveSheet.Range(Cells(rowNumber, columnNumber), Cells(rowNumber + searchWidth, columnNumber + searchWidth)) \n");
			stringBuilder.Append("           Set Rng = .Find(What:=FindString, _ \n");
			stringBuilder.Append("                           After:=.Cells(.Cells.Count), _ \n");
			stringBuilder.Append("                           LookIn:=xlValues, _ \n");
			stringBuilder.Append("                           LookAt:=xlWhole, _ \n");
			stringBuilder.Append("                           SearchOrder:=xlByRows, _ \n");
			stringBuilder.Append("                           SearchDirection:=xlNext, _ \n");
			stringBuilder.Append("                           MatchCase:=True) \n");
			stringBuilder.Append("           If Not Rng Is Nothing Then \n");
			stringBuilder.Append("              data_type = \"meta\" \n");
			stringBuilder.Append("              Find_Type = data_type \n");
			stringBuilder.Append("              Exit Function \n");
			stringBuilder.Append("           End If \n");
			stringBuilder.Append("       End With \n");
			stringBuilder.Append("   End If \n");
			stringBuilder.Append("Find_Type = \"\" \n");
			stringBuilder.Append("End Function \n");
			// Scans the button's column of the used range. Cells of VBA type 7 (dates) set the
			// range: the first date found is the start and the last found is the end, both
			// formatted yyyy-mm-dd.
			stringBuilder.Append("Function DataGetValidDate(columnNumber As Integer) As String() \n");
			stringBuilder.Append("   Dim validDate(2) As String \n");
			stringBuilder.Append("   validDate(0) = \"\"  \n");
			stringBuilder.Append("   validDate(1) = \"\"  \n");
			stringBuilder.Append("   For Each c In ActiveSheet.UsedRange.Columns(columnNumber).Cells \n");
			stringBuilder.Append("       If VarType(c) = 7 Then \n");
			stringBuilder.Append("          If Len(validDate(0)) = 0 Then \n");
			stringBuilder.Append("             validDate(0) = Format(c.Value, \"yyyy-mm-dd\")  \n");
			stringBuilder.Append("          End If \n");
			stringBuilder.Append("          validDate(1) = Format(c.Value, \"yyyy-mm-dd\") \n");
			stringBuilder.Append("       End If \n");
			stringBuilder.Append("   Next c \n");
			stringBuilder.Append("   DataGetValidDate = validDate \n");
			stringBuilder.Append("End Function \n");
			// Considers rows down to the last filled row of column B. Both cells must be numbers
			// (VBA type 5), the first four characters long, the second one or two. 2020 and 3 give
			// "2020-03-01". String comparison keeps the smallest and largest such date.
			stringBuilder.Append("Function PivotGetValidDate(columnNumber1 As Integer, columnNumber2 As Integer) As String() \n");
			stringBuilder.Append("   Dim validDate(2) As String \n");
			stringBuilder.Append("   validDate(0) = \"\" \n");
			stringBuilder.Append("   validDate(1) = \"\" \n");
			stringBuilder.Append("   Dim i As Long \n");
			stringBuilder.Append("   Dim c1, c2 As Excel.Range \n");
			stringBuilder.Append("   Dim v1 As String \n");
			stringBuilder.Append("   Dim v2 As String \n");
			stringBuilder.Append("   Dim d1 As String \n");
			stringBuilder.Append("   Dim TestComp As Integer \n");
			stringBuilder.Append("   Column1LastRow = ActiveSheet.Range(\"B\" & Rows.Count).End(xlUp).Row \n");
			stringBuilder.Append("   For i = 1 To Column1LastRow \n");
			stringBuilder.Append("       Set c1 = ActiveSheet.Cells(i, columnNumber1) \n");
			stringBuilder.Append("       Set c2 = ActiveSheet.Cells(i, columnNumber2) \n");
			stringBuilder.Append("       If VarType(c1) = 5 And VarType(c2) = 5 Then \n");
			stringBuilder.Append("          v1 = c1.Value \n");
			stringBuilder.Append("          v2 = c2.Value \n");
			stringBuilder.Append("          If Not (Len(v1) <> 4 Or Len(v2) < 1 Or Len(v2) > 2) Then \n");
			stringBuilder.Append("             If Len(v2) = 1 Then \n");
			stringBuilder.Append("                v2 = \"0\" & v2 \n");
			stringBuilder.Append("             End If \n");
			stringBuilder.Append("             d1 = v1 & \"-\" & v2 & \"-01\" \n");
			stringBuilder.Append("             If Len(validDate(0)) = 0 Then \n");
			stringBuilder.Append("                validDate(0) = d1 \n");
			stringBuilder.Append("             End If \n");
			stringBuilder.Append("             If Len(validDate(1)) = 0 Then \n");
			stringBuilder.Append("                validDate(1) = d1 \n");
			stringBuilder.Append("             End If \n");
			stringBuilder.Append("             TestComp = StrComp(d1, validDate(0)) \n");
			stringBuilder.Append("             If TestComp = -1 Then \n");
			stringBuilder.Append("                validDate(0) = d1 \n");
			stringBuilder.Append("             End If \n");
			stringBuilder.Append("             TestComp = StrComp(d1, validDate(1)) \n");
			stringBuilder.Append("             If TestComp = 1 Then \n");
			stringBuilder.Append("                validDate(1) = d1 \n");
			stringBuilder.Append("             End If \n");
			stringBuilder.Append("          End If \n");
			stringBuilder.Append("       End If \n");
			stringBuilder.Append("   Next i \n");
			stringBuilder.Append("PivotGetValidDate = validDate \n");
			stringBuilder.Append("End Function \n");
			// Walks the row of the first "Period" header from the button's column, collecting
			// non-empty string cells. It stops at a second "Period" or after two empty cells in a
			// row. The labels are joined with commas and split back into an array.
			stringBuilder.Append("Function DataGetTSLabel(rowNumber,columnNumber) As String() \n");
			stringBuilder.Append("   Dim tsLabel() As String \n");
			stringBuilder.Append("   Dim label As String \n");
			stringBuilder.Append("   Dim label_str As String \n");
			stringBuilder.Append("   Dim v As String \n");
			stringBuilder.Append("   Dim emptyColumnCount As Integer \n");
			stringBuilder.Append("   Dim periodColumnCount As Integer \n");
			stringBuilder.Append("   Dim searchWidth As Integer \n");
			stringBuilder.Append("    searchWidth = 100 \n");
			stringBuilder.Append("   ' \n");
			stringBuilder.Append("   label_str = \"\" \n");
			stringBuilder.Append("   ' \n");
			stringBuilder.Append("   Dim FindString As String \n");
			stringBuilder.Append("   Dim Rng As Range \n");
			stringBuilder.Append("   FindString = \"Period\" \n");
			stringBuilder.Append("   If Trim(FindString) <> \"\" Then \n");
			stringBuilder.Append("      With ActiveSheet.Range(Cells(rowNumber, columnNumber), Cells(rowNumber + searchWidth, columnNumber + searchWidth)) \n");
			stringBuilder.Append("            Set Rng = .Find(What:=FindString, _ \n");
			stringBuilder.Append("                           After:=.Cells(.Cells.Count), _ \n");
			stringBuilder.Append("                           LookIn:=xlValues, _ \n");
			stringBuilder.Append("                           LookAt:=xlWhole, _ \n");
			stringBuilder.Append("                           SearchOrder:=xlByRows, _ \n");
			stringBuilder.Append("                           SearchDirection:=xlNext, _ \n");
			stringBuilder.Append("                           MatchCase:=True) \n");
			stringBuilder.Append("       End With \n");
			stringBuilder.Append("   End If \n");
			stringBuilder.Append("   ' \n");
			stringBuilder.Append("   emptyColumnCount = 0 \n");
			stringBuilder.Append("   periodColumnCount = 0 \n");
			stringBuilder.Append("   'rowNumber = Rng.EntireRow.Row \n");
			stringBuilder.Append("   ' \n");
			stringBuilder.Append("   For Each c In Rng.EntireRow.Cells \n");
			stringBuilder.Append("       If c.Column >= columnNumber Then \n");
			stringBuilder.Append("          If VarType(c) = 8 Then \n");
			stringBuilder.Append("              v = c.Value \n");
			stringBuilder.Append("              If v = \"Period\" Then \n");
			stringBuilder.Append("                 periodColumnCount = periodColumnCount + 1 \n");
			stringBuilder.Append("                 If periodColumnCount > 1 Then \n");
			stringBuilder.Append("                    Exit For \n");
			stringBuilder.Append("                 End If \n");
			stringBuilder.Append("              End If \n");
			stringBuilder.Append("              If v <> \"Period\" And Trim(v) <> \"\" Then \n");
			stringBuilder.Append("                 emptyColumnCount = 0 \n");
			stringBuilder.Append("                 label = v \n");
			stringBuilder.Append("                 If Len(label_str) = 0 Then \n");
			stringBuilder.Append("                    label_str = v \n");
			stringBuilder.Append("                 Else \n");
			stringBuilder.Append("                    label_str = label_str & \",\" & v \n");
			stringBuilder.Append("                 End If \n");
			stringBuilder.Append("              Else \n");
			stringBuilder.Append("                 If  Trim(v) = \"\" Then \n");
			stringBuilder.Append("                     emptyColumnCount = emptyColumnCount + 1 \n");
			stringBuilder.Append("                 End If \n");
			stringBuilder.Append("              End If \n");
			stringBuilder.Append("           Else \n");
			stringBuilder.Append("              emptyColumnCount = emptyColumnCount + 1 \n");
			stringBuilder.Append("           End If \n");
			stringBuilder.Append("           If emptyColumnCount >= 2 Then \n");
			stringBuilder.Append("              Exit For \n");
			stringBuilder.Append("           End If \n");
			stringBuilder.Append("       End If \n");
			stringBuilder.Append("   Next c \n");
			stringBuilder.Append("   tsLabel = Split(label_str, \",\") \n");
			stringBuilder.Append("   DataGetTSLabel = tsLabel \n");
			stringBuilder.Append("End Function \n");
			// Collects distinct values of the time-series column, ignoring case. Each value is
			// wrapped in commas before the InStr test, so "AB" is not taken as already present
			// inside "XABY". The outer commas are trimmed before the split.
			stringBuilder.Append("Function PivotGetTSLabel() As String() \n");
			stringBuilder.Append("   Dim tsLabel() As String \n");
			stringBuilder.Append("   Dim label As String \n");
			stringBuilder.Append("   Dim label_str As String \n");
			stringBuilder.Append("   Dim colNumber As Integer \n");
			stringBuilder.Append("   Dim v As String \n");
			stringBuilder.Append("   ' \n");
			stringBuilder.Append("   label_str = \"\" \n");
			stringBuilder.Append("   ' \n");
			stringBuilder.Append("   Dim FindString As String \n");
			stringBuilder.Append("   Dim Rng As Range \n");
			stringBuilder.Append("   FindString = \"macrobondtimeseries\" \n");
			stringBuilder.Append("   If Trim(FindString) <> \"\" Then \n");
			stringBuilder.Append("       With ActiveSheet.Cells(1, 1).EntireRow \n");
			stringBuilder.Append("           Set Rng = .Find(What:=FindString, _ \n");
			stringBuilder.Append("                           After:=.Cells(.Cells.Count), _ \n");
			stringBuilder.Append("                           LookIn:=xlValues, _ \n");
			stringBuilder.Append("                           LookAt:=xlWhole, _ \n");
			stringBuilder.Append("                           SearchOrder:=xlByRows, _ \n");
			stringBuilder.Append("                           SearchDirection:=xlNext, _ \n");
			stringBuilder.Append("                           MatchCase:=True) \n");
			stringBuilder.Append("       End With \n");
			stringBuilder.Append("   End If \n");
			stringBuilder.Append("   ' \n");
			stringBuilder.Append("   colNumber = Rng.EntireColumn.Column \n");
			stringBuilder.Append("   ' \n");
			stringBuilder.Append("   For Each c In ActiveSheet.UsedRange.Columns(colNumber).Cells \n");
			stringBuilder.Append("       If VarType(c) = 8 Then \n");
			stringBuilder.Append("          v = c.Value \n");
			stringBuilder.Append("          If v <> \"macrobondtimeseries\" And Trim(v) <> \"\" Then \n");
			stringBuilder.Append("             label = \",\" & v & \",\" \n");
			stringBuilder.Append("             If InStr(1, label_str, label, vbTextCompare) = 0 Then \n");
			stringBuilder.Append("             ' \n");
			stringBuilder.Append("                If Len(label_str) = 0 Then \n");
			stringBuilder.Append("                   label_str = \",\" & v & \",\" \n");
			stringBuilder.Append("                Else \n");
			stringBuilder.Append("                   label_str = label_str & v & \",\" \n");
			stringBuilder.Append("                End If \n");
			stringBuilder.Append("             End If \n");
			stringBuilder.Append("          End If \n");
			stringBuilder.Append("       End If \n");
			stringBuilder.Append("   Next c \n");
			stringBuilder.Append("   'MsgBox label_str \n");
			stringBuilder.Append("   If Len(label_str) > 1 Then \n");
			stringBuilder.Append("      If Left(label_str, 1) = \",\" Then \n");
			stringBuilder.Append("         label_str = Right(label_str, Len(label_str) - 1) \n");
			stringBuilder.Append("      End If \n");
			stringBuilder.Append("      If Right(label_str, 1) = \",\" Then \n");
			stringBuilder.Append("         label_str = Left(label_str, Len(label_str) - 1) \n");
			stringBuilder.Append("      End If \n");
			stringBuilder.Append("   End If \n");
			stringBuilder.Append("   tsLabel = Split(label_str, \",\") \n");
			stringBuilder.Append("   PivotGetTSLabel = tsLabel \n");
			stringBuilder.Append("End Function \n");
			// Same walk as DataGetTSLabel, keyed on the "identifier" header instead of "Period".
			stringBuilder.Append("Function MetaGetTSLabel(rowNumber,columnNumber) As String() \n");
			stringBuilder.Append("   Dim tsLabel() As String \n");
			stringBuilder.Append("   Dim label As String \n");
			stringBuilder.Append("   Dim label_str As String \n");
			stringBuilder.Append("   Dim v As String \n");
			stringBuilder.Append("   Dim emptyColumnCount As Integer \n");
			stringBuilder.Append("   Dim identifierColumnCount As Integer \n");
			stringBuilder.Append("   Dim searchWidth As Integer \n");
			stringBuilder.Append("   searchWidth = 100 \n");
			stringBuilder.Append("   ' \n");
			stringBuilder.Append("   label_str = \"\" \n");
			stringBuilder.Append("   ' \n");
			stringBuilder.Append("   Dim FindString As String \n");
			stringBuilder.Append("   Dim Rng As Range \n");
			stringBuilder.Append("   FindString = \"identifier\" \n");
			stringBuilder.Append("   If Trim(FindString) <> \"\" Then \n");
			stringBuilder.Append("      With  ActiveSheet.Range(Cells(rowNumber, columnNumber), Cells(rowNumber + searchWidth, columnNumber + searchWidth)) \n");
			stringBuilder.Append("            Set Rng = .Find(What:=FindString, _ \n");
			stringBuilder.Append("                           After:=.Cells(.Cells.Count), _ \n");
			stringBuilder.Append("                           LookIn:=xlValues, _ \n");
			stringBuilder.Append("                           LookAt:=xlWhole, _ \n");
			stringBuilder.Append("                           SearchOrder:=xlByRows, _ \n");
			stringBuilder.Append("                           SearchDirection:=xlNext, _ \n");
			stringBuilder.Append("                           MatchCase:=True) \n");
			stringBuilder.Append("       End With \n");
			stringBuilder.Append("   End If \n");
			stringBuilder.Append("   ' \n");
			stringBuilder.Append("   emptyColumnCount = 0 \n");
			stringBuilder.Append("   identifierColumnCount = 0 \n");
			stringBuilder.Append("   'rowNumber = Rng.EntireRow.Row \n");
			stringBuilder.Append("   ' \n");
			stringBuilder.Append("   For Each c In Rng.EntireRow.Cells \n");
			stringBuilder.Append("       If c.Column >= columnNumber Then \n");
			stringBuilder.Append("          If VarType(c) = 8 Then \n");
			stringBuilder.Append("             v = c.Value \n");
			stringBuilder.Append("             If v = \"identifier\" Then \n");
			stringBuilder.Append("                identifierColumnCount = identifierColumnCount + 1 \n");
			stringBuilder.Append("                If identifierColumnCount > 1 Then \n");
			stringBuilder.Append("                   Exit For \n");
			stringBuilder.Append("                End If \n");
			stringBuilder.Append("             End If \n");
			stringBuilder.Append("             If v <> \"identifier\" And Trim(v) <> \"\" Then \n");
			stringBuilder.Append("                emptyColumnCount = 0 \n");
			stringBuilder.Append("                label = v \n");
			stringBuilder.Append("                If Len(label_str) = 0 Then \n");
			stringBuilder.Append("                   label_str = v \n");
			stringBuilder.Append("                Else \n");
			stringBuilder.Append("                   label_str = label_str & \",\" & v \n");
			stringBuilder.Append("                End If \n");
			stringBuilder.Append("             Else \n");
			stringBuilder.Append("                If  Trim(v) = \"\" Then \n");
			stringBuilder.Append("                    emptyColumnCount = emptyColumnCount + 1 \n");
			stringBuilder.Append("                End If \n");
			stringBuilder.Append("             End If \n");
			stringBuilder.Append("          Else \n");
			stringBuilder.Append("             emptyColumnCount = emptyColumnCount + 1 \n");
			stringBuilder.Append("          End If \n");
			stringBuilder.Append("          If emptyColumnCount >= 2 Then \n");
			stringBuilder.Append("             Exit For \n");
			stringBuilder.Append("          End If \n");
			stringBuilder.Append("       End If \n");
			stringBuilder.Append("   Next c \n");
			stringBuilder.Append("   'MsgBox label_str \n");
			stringBuilder.Append("   tsLabel = Split(label_str, \",\") \n");
			stringBuilder.Append("   MetaGetTSLabel = tsLabel \n");
			stringBuilder.Append("End Function \n");
			try
			{
				_ = wrkBook.VBProject;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				string[] contents = new string[2]
				{
					"Attribute VB_Name = \"Modul1\"",
					stringBuilder.ToString()
				};
				string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				using (StreamWriter streamWriter = new StreamWriter(folderPath + "\\" + p_subName_str + ".bas"))
				{
					string[] array = contents;
					foreach (string value in array)
					{
						streamWriter.WriteLine(value);
					}
					streamWriter.Close();
				}
				if (s_predefinedmacro == 1)
				{
					MessageBox.Show("\"Trust access to the VBA project object model\" has been disabled.\nPlease enable and export again\n", "WDS-Client Info.");
				}
				else
				{
					MessageBox.Show("\"Trust access to the VBA project object model\" has been disabled.\nPlease enable and export again\nOR import the macro stored in " + folderPath + "\\" + p_subName_str + ".bas", "WDS-Client Info.");
				}
				return;
			}
			wrkBook.VBProject.VBComponents.Add(Vbe.vbext_ComponentType.vbext_ct_StdModule).CodeModule.AddFromString(stringBuilder.ToString());
			GC.Collect();
		}

		/// <summary>
		/// Fills the series list from a result whose row 0 holds column names. Ten display columns
		/// are mapped to result columns by name, and a missing name maps to index 0. Items already
		/// shown in the grid for the current source are re-checked, and the grid is redrawn once at
		/// the end.
		/// </summary>
		public void listView_label_show(List<List<string>> p_showResultList_list, string p_callfrom_str)
		{
			ClearSortInListView_label();
			listView_label.Items.Clear();
			listView_label.ShowItemToolTips = true;
			selectAll.Checked = false;
			if (p_callfrom_str.Equals("search", StringComparison.CurrentCultureIgnoreCase))
			{
				// Row 0 is the header, so a count above 1000 means at least 1000 series. Otherwise
				// Count - 1 series are reported.
				if (p_showResultList_list.Count > 1000)
				{
					statusPanel.Text = " More than 1000 time series have been found, Please narrow down your search!";
				}
				else
				{
					statusPanel.Text = (p_showResultList_list.Count - 1) + " time series have been found!";
				}
			}
			else
			{
				statusPanel.Text = (p_showResultList_list.Count - 1) + " time series.";
			}
			int num = 0;
			if (p_showResultList_list.Count > 1)
			{
				List<string> list = new List<string>
				{
					"identifier",
					"description",
					"frequency",
					"startdate",
					"enddate",
					"lastvalue",
					"unit",
					"updatets",
					"source",
					"ODBC"
				};
				List<int> list2 = new List<int>
				{
					180,
					200,
					70,
					80,
					80,
					80,
					100,
					100,
					100,
					80
				};
				List<int> list3 = new List<int>(new int[10]);
				string text = "";
				// Headers are created only for an empty list. Later calls reuse them and refresh
				// only the mapping, and "updatets" is shown as "lastupdate".
				if (listView_label.Columns.Count == 0)
				{
					int p_columnWidth_int = 0;
					for (int i = 0; i < list.Count; i++)
					{
						text = list[i];
						p_columnWidth_int = list2[i];
						int indexOfMultiList = p_showResultList_list[0].IndexOf(text);
						if (indexOfMultiList != -1)
						{
							list3[i] = indexOfMultiList;
						}
						if (text.Equals("updatets"))
						{
							text = "lastupdate";
						}
						listView_label.Columns.Add(text, p_columnWidth_int, HorizontalAlignment.Left);
					}
				}
				else
				{
					for (int j = 0; j < list.Count; j++)
					{
						text = list[j];
						int indexOfMultiList2 = p_showResultList_list[0].IndexOf(text);
						if (indexOfMultiList2 != -1)
						{
							list3[j] = indexOfMultiList2;
						}
					}
				}
				List<List<string>> list4 = new List<List<string>>();
				list4.AddRange(p_showResultList_list.GetRange(1, p_showResultList_list.Count - 1));
				s_cache_current_select_all_clicked = true;
				List<int> list5 = new List<int>();
				for (int k = 0; k < list4.Count; k++)
				{
					string text2 = list4[k][0];
					ListViewItem listViewItem = new ListViewItem(text2, k);
					int p_columnIndex_int = -1;
					listViewItem.Name = text2;
					text = "";
					// Columns 1 to 8 come from the result by the mapping. Description line breaks
					// become spaces and the text doubles as the tooltip. Column 9 is the current
					// source name.
					for (int l = 1; l < list.Count - 1; l++)
					{
						p_columnIndex_int = list3[l];
						text = list4[k][p_columnIndex_int];
						if (l == 1)
						{
							text = text.Replace('\n', ' ');
							listViewItem.ToolTipText = text;
						}
						listViewItem.SubItems.Add(text);
					}
					listViewItem.SubItems.Add(s_odbc_name);
					p_columnIndex_int = -1;
					// A series counts as already shown when its identifier and the current source
					// match a grid entry not marked "d", ignoring case.
					for (int num2 = 0; num2 < s_dataGridLabelList.Count; num2++)
					{
						if (text2.Equals(s_dataGridLabelList[num2], StringComparison.InvariantCultureIgnoreCase) && s_odbc_name.Equals(s_dataGridLabelODBCList[num2], StringComparison.InvariantCultureIgnoreCase) && s_dataGridLabelValidList[num2] != "d")
						{
							p_columnIndex_int = num2;
							break;
						}
					}
					if (p_columnIndex_int != -1)
					{
						list5.Add(k);
						num++;
					}
					listView_label.Items.Add(listViewItem);
				}
				List<int> list6 = new List<int>();
				// For every grid entry of the current source that matches a listed item, the entry
				// is marked "v" and the item queued for checking. Checking raises
				// listView_label_ItemChecked, which, with the bulk flag set, moves the entry to
				// the end without redrawing.
				for (int m = 0; m < s_dataGridLabelList.Count; m++)
				{
					string text3 = s_dataGridLabelList[m];
					string b = s_dataGridLabelODBCList[m];
					int num3 = 0;
					while (num3 < list5.Count)
					{
						if (!listView_label.Items[list5[num3]].Name.Equals(text3, StringComparison.InvariantCultureIgnoreCase) || !s_odbc_name.Equals(b, StringComparison.InvariantCultureIgnoreCase))
						{
							num3++;
							continue;
						}
						list6.Add(list5[num3]);
						s_dataGridLabelValidList[m] = "v";
						break;
					}
				}
				if (list6.Count != 0)
				{
					for (int n = 0; n < list6.Count; n++)
					{
						listView_label.Items[list6[n]].Checked = true;
					}
				}
			}
			// When every listed series was already shown, checking select-all runs
			// selectAll_CheckedChanged, which redraws the grid. Otherwise the grid is redrawn
			// directly.
			if (num != 0 && num + 1 == p_showResultList_list.Count)
			{
				selectAll.Checked = true;
			}
			else if (num != 0)
			{
				dataGridView1_show(s_dataGridLabelList, s_dataGridLabelValidList, s_dataGridLabelODBCList, s_dataGridDataBlockList_list_list);
			}
			s_cache_current_select_all_clicked = false;
		}

		/// <summary>
		/// Resets all views, the grid lists and every cache, then reloads the current source's
		/// catalog. Emptying s_source makes the reload happen even for the same source. The
		/// splitters return to their saved sizes or 300 and 600.
		/// </summary>
		public void CRefresh_Btn_Click(object sender, EventArgs e)
		{
			ClearSortInListView_label();
			listView_label.Clear();
			listView_label.Items.Clear();
			selectAll.Checked = false;
			s_cache_current_select_all_clicked = false;
			search_input.Text = "";
			s_source = "";
			treeView_catalog.Nodes.Clear();
			dataGridView1.Rows.Clear();
			dataGridView1.Columns.Clear();
			s_dataGridLabelList = new List<string>();
			s_dataGridLabelValidList = new List<string>();
			s_dataGridLabelODBCList = new List<string>();
			s_dataGridDataBlockList_list_list = new List<List<List<string>>>();
			treeView_selection.Nodes.Clear();
			s_cache_dataGridLabelList = new List<string>();
			s_cache_dataGridLabelODBCList = new List<string>();
			s_cache_dataGridDataBlockList_list_list = new List<List<List<string>>>();
			s_dispList_excel = new List<List<string>>();
			s_showResultList_list_list = new List<List<List<string>>>();
			s_idValuesStrList_list = new List<List<string>>();
			s_dim_text_list = new List<string>();
			s_dim_id_list = new List<string>();
			s_value_text_list_list = new List<List<string>>();
			s_value_id_list_list = new List<List<string>>();
			comboBox_Source_SelectedIndexChanged();
			if (s_splitContainer2_SplitterDistance != 0)
			{
				splitContainer2.SplitterDistance = s_splitContainer2_SplitterDistance;
			}
			else
			{
				splitContainer2.SplitterDistance = 300;
			}
			s_search_results_up = false;
			if (s_splitContainer1_SplitterDistance != 0)
			{
				splitContainer1.SplitterDistance = s_splitContainer1_SplitterDistance;
			}
			else
			{
				splitContainer1.SplitterDistance = 600;
			}
			statusPanel.Text = "Application connected to " + s_odbc_name + ".";
		}

		/// <summary>
		/// Starts the search on the worker with the trimmed text as its argument. A click while a
		/// search runs is ignored, and the button stays disabled until the worker completes.
		/// </summary>
		public void simple_search_go_Btn_Click(object sender, EventArgs e)
		{
			s_simple_search_DbCommand = null;
			s_simple_search_DbConnection = null;
			string text = search_input.Text.Trim();
			if (text.Length == 0)
			{
				MessageBox.Show("No input is available!", "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				search_input.Focus();
				return;
			}
			autoComplete.Add(search_input.Text);
			object[] argument = new object[1]
			{
				text
			};
			if (!myWorker.IsBusy)
			{
				statusPanel.Text = "Simple search is running...";
				simple_search_go.Enabled = false;
				myWorker.RunWorkerAsync(argument);
			}
		}

		/// <summary>
		/// Cancels from the UI thread. Closing the command and connection makes the blocked query
		/// fail, and getSimpleSearchFromDB then reports the search as cancelled.
		/// </summary>
		public void simple_search_stop_Btn_Click(object sender, EventArgs e)
		{
			simple_search_go.Enabled = true;
			myWorker.CancelAsync();
			if (s_simple_search_DbCommand != null)
			{
				s_simple_search_DbCommand.Cancel();
				s_simple_search_DbCommand.Dispose();
				s_simple_search_DbCommand = null;
			}
			if (s_simple_search_DbConnection != null)
			{
				s_simple_search_DbConnection.Close();
				s_simple_search_DbConnection = null;
			}
			statusPanel.Text = "Simple search is cancelled!";
		}

		/// <summary>
		/// Runs on the worker thread. It returns a header row of column names plus one row per
		/// record, an empty list on failure or cancellation, or a single ["Cancel"] row when the
		/// query fails.
		/// </summary>
		public List<List<string>> getSimpleSearchFromDB(string p_searchStr)
		{
			List<List<string>> list = new List<List<string>>();
			List<string> item = new List<string>();
			if (p_searchStr == null || p_searchStr.Length == 0)
			{
				base.Cursor = Cursors.Default;
				return list;
			}
			OdbcConnection odbcConnection = new OdbcConnection("DSN=" + s_odbc_name);
			try
			{
				odbcConnection.Open();
			}
			catch (Exception ex)
			{
				MessageBox.Show("No Database is available!\n\n" + ex.Message, "WDS-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return new List<List<string>>();
			}
			OdbcCommand odbcCommand = odbcConnection.CreateCommand();
			// PostgreSQL statement_timeout is in milliseconds, so queries on this session stop
			// after 299 seconds.
			odbcCommand.CommandText = "set statement_timeout=299000;";
			OdbcDataReader odbcDataReader;
			try
			{
				odbcCommand.ExecuteReader().Close();
			}
			catch
			{
				odbcConnection.Close();
				throw;
			}
			odbcCommand.Dispose();
			odbcCommand = odbcConnection.CreateCommand();
			// Published before the query runs, so the stop button can reach it while ExecuteReader
			// blocks.
			s_simple_search_DbConnection = odbcConnection;
			odbcCommand.CommandText = "select * from mb_search_zmq(?);";
			// The search text is a bound parameter, not part of the SQL text.
			odbcCommand.Parameters.AddWithValue("p_search", p_searchStr);
			s_simple_search_DbCommand = odbcCommand;
			odbcDataReader = null;
			try
			{
				odbcDataReader = odbcCommand.ExecuteReader();
			}
			catch (Exception ex2)
			{
				string text = ex2.Message;
				// A message containing "safehandle" follows a closed handle, which the stop button
				// causes, so it is reported as a cancellation.
				if (text.ToLower().IndexOf("safehandle") != -1)
				{
					text = "Search cancelled by user";
					MessageBox.Show(text, "WDS-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				else
				{
					text = "Search returned error:\n\n" + text;
					MessageBox.Show(text, "WDS-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				odbcCommand.Dispose();
				odbcConnection.Close();
				myWorker.CancelAsync();
				List<string> item2 = new List<string>
				{
					"Cancel"
				};
				list.Add(item2);
				return list;
			}
			if (odbcDataReader == null)
			{
				odbcCommand.Dispose();
				odbcConnection.Close();
				return list;
			}
			Application.DoEvents();
			// Cancellation is checked once, after the query returns and before rows are read.
			if (myWorker.CancellationPending)
			{
				odbcDataReader.Close();
				odbcCommand.Dispose();
				odbcConnection.Close();
				return list;
			}
			int fieldCount = odbcDataReader.FieldCount;
			List<string> list2 = new List<string>();
			for (int i = 0; i < fieldCount; i++)
			{
				list2.Add(odbcDataReader.GetName(i));
			}
			list.Add(list2);
			while (odbcDataReader.Read())
			{
				item = new List<string>();
				for (int j = 0; j < fieldCount; j++)
				{
					object obj = null;
					if (!odbcDataReader.IsDBNull(j))
					{
						obj = odbcDataReader.GetValue(j);
					}
					string text2 = "";
					if (obj != null)
					{
						// Strings pass through, dates become yyyy-MM-dd, doubles use the current
						// culture's format, and other types or nulls become "".
						string text3 = obj.GetType().ToString();
						if (text3.Equals("System.String"))
						{
							text2 = obj.ToString();
						}
						else if (text3.Equals("System.DateTime"))
						{
							string format = "yyyy-MM-dd";
							text2 = ((DateTime)obj).ToString(format);
						}
						else if (text3.Equals("System.Double"))
						{
							text2 = ((double)obj).ToString();
						}
					}
					// A row with an empty first column stops at its first cell, stays empty and is
					// not added.
					if (j == 0 && text2.Length == 0)
					{
						break;
					}
					item.Add(text2);
				}
				if (item.Count > 0)
				{
					list.Add(item);
				}
			}
			odbcDataReader.Close();
			odbcCommand.Dispose();
			odbcConnection.Close();
			s_simple_search_DbCommand = null;
			return list;
		}

		/// <summary>
		/// Queries one series, remembers its period type and adds the block to the cache under
		/// identifier and current source. Callers check the cache first.
		/// </summary>
		public List<List<string>> getDataFromDB(string p_identifer, string p_periodType)
		{
			AccessDal accessDal = new AccessDal();
			List<List<string>> data_block_list_list = new List<List<string>>();
			data_block_list_list = accessDal.getDataFromDB(p_identifer, p_periodType, s_odbc_name);
			setPeriodTypeFromCache(p_identifer, p_periodType);
			s_cache_dataGridLabelList.Add(p_identifer);
			s_cache_dataGridDataBlockList_list_list.Add(data_block_list_list);
			s_cache_dataGridLabelODBCList.Add(s_odbc_name);
			return data_block_list_list;
		}

		private List<List<string>> getLabelMetaDataFromDB(string p_labelsStr)
		{
			AccessDal accessDal = new AccessDal();
			return accessDal.getLabelMetaDataFromDB(p_labelsStr, s_odbc_name);
		}

		/// <summary>
		/// A right click on a header offers deleting that column or all series columns. The count
		/// excludes the Period column, so five columns read "Delete all (4 columns)".
		/// </summary>
		private void dataGridView1_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
			{
				return;
			}
			string name = dataGridView1.Columns[e.ColumnIndex].Name;
			if (name != null && name.Length != 0)
			{
				System.Windows.Forms.ContextMenu contextMenu = new System.Windows.Forms.ContextMenu();
				System.Windows.Forms.MenuItem menuItem = new System.Windows.Forms.MenuItem("Delete Column: " + name);
				menuItem.Click += dataGridView1Column_contexMenu_ItemClicked;
				contextMenu.MenuItems.Add(menuItem);
				menuItem = new System.Windows.Forms.MenuItem("Delete all (" + (dataGridView1.Columns.Count - 1) + " columns)");
				menuItem.Click += dataGridView1Column_contexMenu_ItemClicked;
				contextMenu.MenuItems.Add(menuItem);
				dataGridView1.ContextMenu = contextMenu;
				dataGridView1.ContextMenu.Show(dataGridView1, e.Location);
			}
		}

		/// <summary>
		/// Rebuilds the grid from all entries not marked "d". It collects the periods present,
		/// fills gaps between the first and last period with each series' calendar, builds one row
		/// per period with one value column per series, and writes the grid. Existing columns keep
		/// their order and widths. Above 651 columns the display is cut, while s_dispList_excel
		/// keeps the full table.
		/// </summary>
		public void dataGridView1_show(List<string> p_labelList_sum, List<string> p_labelValidList, List<string> p_labelODBCList_sum, List<List<List<string>>> p_dataBlockList_list_list)
		{
			int num = 0;
			for (int i = 0; i < p_labelList_sum.Count; i++)
			{
				if (!(p_labelValidList[i] == "d"))
				{
					num++;
				}
			}
			ClearSortInListView_label();
			// With nothing visible the grid is emptied and the export table left unchanged.
			if (num == 0)
			{
				dataGridView1.Rows.Clear();
				dataGridView1.Columns.Clear();
				return;
			}
			tabControl1.SelectedIndex = 0;
			List<List<string>> list = new List<List<string>>();
			List<string> list2 = new List<string>();
			string periodType = string.Empty;
			string text = "";
			for (int j = 0; j < p_labelList_sum.Count; j++)
			{
				if (!(p_labelValidList[j] == "d"))
				{
					list = p_dataBlockList_list_list[j];
					if (list.Count == 0)
					{
						return;
					}
					for (int k = 0; k < list.Count; k++)
					{
						text = list[k][1];
						// A period counts when it is ten characters long or contains a dash.
						// Duplicates are skipped.
						if ((text.Length == 10 || text.IndexOf('-') != -1) && list2.IndexOf(text) == -1)
						{
							list2.Add(text);
						}
					}
				}
			}
			if (list2.Count == 0)
			{
				return;
			}
			list2.Sort();
			List<string> list3 = new List<string>();
			List<string> list4 = new List<string>();
			for (int l = 0; l < list2.Count; l++)
			{
				text = list2[l];
				// The first four characters are the year. The years are then filled from the
				// smallest to the largest, so 2018 and 2021 give 2018, 2019, 2020 and 2021.
				string item = text.Substring(0, 4);
				if (list3.IndexOf(item) == -1)
				{
					list3.Add(item);
				}
			}
			int num2 = Convert.ToInt32(list3[0]);
			int num3 = Convert.ToInt32(list3[list3.Count - 1]);
			for (int m = num2; m <= num3; m++)
			{
				list4.Add(m.ToString());
			}
			list3 = list4;
			list3.Sort();
			List<string> list5 = new List<string>();
			List<string> list6 = new List<string>();
			List<string> list7 = new List<string>();
			for (int n = 0; n < p_labelList_sum.Count; n++)
			{
				if (!(p_labelValidList[n] == "d"))
				{
					list = p_dataBlockList_list_list[n];
					if (list.Count == 0)
					{
						return;
					}
					periodType = getPeriodTypeFromCache(p_labelList_sum[n]);
					// A series without a stored period type adds no calendar dates.
					if (periodType.Length == 0)
					{
						continue;
					}
					// Default calendar is January 1st of each year. S adds July, Q uses four
					// quarter months, M all twelve months. W and D use all twelve months with days
					// 1 to 31.
					list5 = new List<string>(new string[1]
					{
						"01"
					});
					list6 = new List<string>(new string[1]
					{
						"01"
					});
					if (periodType[0] == 'S' || periodType[0] == 's')
					{
						list6 = new List<string>(new string[2]
						{
							"01",
							"07"
						});
					}
					if (periodType[0] == 'Q' || periodType[0] == 'q')
					{
						list6 = new List<string>(new string[4]
						{
							"01",
							"04",
							"07",
							"10"
						});
					}
					if (periodType[0] == 'M' || periodType[0] == 'm')
					{
						list6 = new List<string>(new string[12]
						{
							"01",
							"02",
							"03",
							"04",
							"05",
							"06",
							"07",
							"08",
							"09",
							"10",
							"11",
							"12"
						});
					}
					if (periodType[0] == 'W' || periodType[0] == 'w' || periodType[0] == 'D' || periodType[0] == 'd')
					{
						list6 = new List<string>(new string[12]
						{
							"01",
							"02",
							"03",
							"04",
							"05",
							"06",
							"07",
							"08",
							"09",
							"10",
							"11",
							"12"
						});
						list5 = new List<string>();
						for (int num4 = 1; num4 <= 31; num4++)
						{
							if (num4 < 10)
							{
								list5.Add("0" + num4);
							}
							else
							{
								list5.Add(num4.ToString());
							}
						}
					}
					for (int num5 = 0; num5 < list3.Count; num5++)
					{
						for (int num6 = 0; num6 < list6.Count; num6++)
						{
							for (int num7 = 0; num7 < list5.Count; num7++)
							{
								DateTime dateTime;
								try
								{
									// Impossible dates such as February 30 make the constructor
									// throw and are skipped.
									dateTime = new DateTime(int.Parse(list3[num5]), int.Parse(list6[num6]), int.Parse(list5[num7]));
								}
								catch
								{
									continue;
								}
								text = list3[num5] + "-" + list6[num6] + "-" + list5[num7];
								// Weekly series keep only Mondays. DayOfWeek.ToString gives the
								// English name.
								if (periodType[0] == 'W' || periodType[0] == 'w')
								{
									string value = dateTime.DayOfWeek.ToString();
									if (!value.Equals("Monday") && !value.Equals("Montag"))
									{
										continue;
									}
								}
								if (list7.IndexOf(text) == -1)
								{
									list7.Add(text);
								}
							}
						}
					}
				}
			}
			list7.Sort();
			string text2 = list2[0];
			string text3 = list2[list2.Count - 1];
			bool flag = false;
			// Calendar dates are added from the first collected period, matched exactly, through
			// the last. For quarterly periods 2020-04-01 and 2021-01-01, 2020-07-01 and 2020-10-01
			// are filled in. A first period missing from the calendar adds none.
			for (int num8 = 0; num8 < list7.Count; num8++)
			{
				text = list7[num8];
				if (text.Equals(text2))
				{
					flag = true;
				}
				if (string.Compare(text, text3) <= 0 && flag && list2.IndexOf(text) == -1)
				{
					list2.Add(text);
				}
			}
			list2.Sort();
			list2.Insert(0, "Period");
			List<List<string>> list8 = new List<List<string>>();
			List<string> item2 = new List<string>();
			List<string> item3 = new List<string>();
			for (int num9 = 0; num9 < list2.Count; num9++)
			{
				item2 = new List<string>();
				item2.Add(list2[num9]);
				list8.Add(item2);
			}
			int num10 = -1;
			for (int num11 = 0; num11 < p_labelList_sum.Count; num11++)
			{
				if (!(p_labelValidList[num11] == "d"))
				{
					num10++;
					list = p_dataBlockList_list_list[num11];
					for (int num12 = 0; num12 < list8.Count; num12++)
					{
						string value2 = p_labelODBCList_sum[num11];
						if (num12 == 0)
						{
							// Header cells are "source:label". Other cells start empty and are
							// filled where the series has a value for that period.
							list8[num12].Add(value2 + ":" + p_labelList_sum[num11]);
						}
						else
						{
							list8[num12].Add("");
						}
					}
					for (int num13 = 0; num13 < list.Count; num13++)
					{
						text = list[num13][1];
						int num14 = list2.IndexOf(text);
						if (num14 != -1)
						{
							list8[num14][num10 + 1] = list[num13][2];
						}
					}
				}
			}
			if (list8.Count == 0)
			{
				return;
			}
			List<string> list9 = new List<string>();
			int columnCount = dataGridView1.Columns.Count;
			int[] array = new int[columnCount + 1];
			for (int num15 = 0; num15 < columnCount; num15++)
			{
				array[num15] = dataGridView1.Columns[num15].Width;
				list9.Add(dataGridView1.Columns[num15].Name);
			}
			s_dispList_excel = list8;
			item3 = list8[0];
			List<int> list10 = new List<int>();
			for (int num16 = 0; num16 < item3.Count; num16++)
			{
				list10.Add(-1);
			}
			int num17 = 0;
			for (int num18 = 0; num18 < list9.Count; num18++)
			{
				int num19 = item3.IndexOf(list9[num18]);
				if (num19 != -1)
				{
					list10[num17++] = num19;
				}
			}
			// When the grid already has exactly these columns, it is left as it is and only made
			// visible.
			if (list10.IndexOf(-1) == -1 && list9.Count == item3.Count)
			{
				dataGridView1.Visible = true;
				return;
			}
			List<List<string>> list11 = new List<List<string>>();
			List<string> list12 = new List<string>();
			// Columns already shown come first in their current order, so user widths carry over.
			// The remaining columns follow by position.
			for (int num20 = 0; num20 < list8.Count; num20++)
			{
				item2 = list8[num20];
				list12 = new List<string>();
				for (int num21 = 0; num21 < list10.Count; num21++)
				{
					if (list10[num21] != -1)
					{
						list12.Add(item2[list10[num21]]);
					}
				}
				for (int num22 = 0; num22 < list10.Count; num22++)
				{
					if (list10[num22] == -1)
					{
						list12.Add(item2[num22]);
					}
				}
				list11.Add(list12);
			}
			list8 = list11;
			s_dispList_excel = list8;
			item3 = list8[0];
			int num23 = 0;
			int num24 = 0;
			bool flag2 = false;
			int num25 = 0;
			while (num25 < item3.Count)
			{
				int num26 = 0;
				for (int num27 = 0; num27 < list8.Count; num27++)
				{
					num26 += list8[num27][num25].Length;
				}
				num23 += num26;
				// num24 stops at 651 columns, Period plus 650 series. Within that limit every
				// column is shown.
				if (num24 > 650)
				{
					flag2 = true;
					break;
				}
				num24++;
				num25++;
			}
			dataGridView1.Rows.Clear();
			dataGridView1.Columns.Clear();
			dataGridView1.AutoGenerateColumns = false;
			int num28 = item3.Count;
			if (!flag2)
			{
				// item2 is the last row built, which has the same length as the header.
				dataGridView1.ColumnCount = item2.Count;
			}
			else
			{
				dataGridView1.ColumnCount = num24;
				num28 = num24;
			}
			for (int num29 = 0; num29 < num28; num29++)
			{
				string text4 = item3[num29];
				dataGridView1.Columns[num29].Name = text4;
				dataGridView1.Columns[num29].Tag = s_odbc_name;
				dataGridView1.Columns[num29].SortMode = DataGridViewColumnSortMode.NotSortable;
				if (num29 < columnCount)
				{
					dataGridView1.Columns[num29].Width = array[num29];
				}
				if (num29 != 0)
				{
					dataGridView1.Columns[text4].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				}
			}
			dataGridView1.SuspendLayout();
			dataGridView1.Visible = false;
			foreach (DataGridViewColumn column in dataGridView1.Columns)
			{
				column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
			}
			for (int num30 = 1; num30 < list8.Count; num30++)
			{
				string[] array2 = list8[num30].ToArray();
				// When cut, each row is trimmed to the displayed columns, with one trailing empty
				// slot.
				if (flag2)
				{
					string[] array3 = new string[num24 + 1];
					for (int num31 = 0; num31 < num24; num31++)
					{
						array3[num31] = array2[num31];
					}
					array2 = array3;
				}
				DataGridViewRowCollection rows = dataGridView1.Rows;
				object[] values = array2;
				rows.Add(values);
			}
			if (flag2)
			{
				// num24 - 1 excludes the Period column, giving 650.
				statusPanel.Text = statusPanel.Text + " Attention: only " + (num24 - 1) + " time series are displayed. Any export includes all selected time series.";
			}
			dataGridView1.Visible = true;
			dataGridView1.ResumeLayout(false);
		}

		/// <summary>
		/// Handles the header menu. "Delete all" unchecks every listed series and empties the grid
		/// lists, keeping the cache. For one column, the header part "source:label" after "Delete
		/// Column:" is split at its first colon into source and label.
		/// </summary>
		private void dataGridView1Column_contexMenu_ItemClicked(object sender, EventArgs e)
		{
			string text = ((System.Windows.Forms.MenuItem)sender).Text;
			if (text != null && text.Length != 0)
			{
				if (text.Equals("Cancel"))
				{
					return;
				}
				string text2 = "";
				if (text.StartsWith("Delete all"))
				{
					if (MessageBox.Show("Really delete all columns?", "Confirm delete", MessageBoxButtons.YesNo) != DialogResult.Yes)
					{
						return;
					}
					for (int i = 0; i < listView_label.Items.Count; i++)
					{
						if (listView_label.Items[i].Checked)
						{
							listView_label.Items[i].Checked = false;
						}
					}
					s_dataGridLabelList.Clear();
					s_dataGridLabelValidList.Clear();
					s_dataGridLabelODBCList.Clear();
					s_dataGridDataBlockList_list_list.Clear();
					dataGridView1.Rows.Clear();
					dataGridView1.Columns.Clear();
				}
				else
				{
					int num = text.IndexOf(':');
					if (num != -1)
					{
						text2 = text.Substring(num + 1).Trim();
					}
					if (text2.Length != 0 && MessageBox.Show("Really delete column: " + text2 + "?", "Confirm delete", MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
						bool flag = false;
						string p_key1_str = "";
						string text3 = text2;
						int startIndex = 0;
						int num2 = 0;
						num2 = text3.IndexOf(':', startIndex);
						if (num2 >= 0)
						{
							text3 = text2.Substring(num2 - startIndex + 1).Trim();
							p_key1_str = text2.Substring(0, num2).Trim();
						}
						// A checked list item with that label is unchecked, which marks the entry
						// "d" through listView_label_ItemChecked. Otherwise the entry is marked
						// directly by source and label.
						for (int j = 0; j < listView_label.Items.Count; j++)
						{
							if (listView_label.Items[j].Name.Equals(text3) && listView_label.Items[j].Checked)
							{
								listView_label.Items[j].Checked = false;
								flag = true;
								break;
							}
						}
						if (!flag)
						{
							num = getIndexOfMultiList(s_dataGridLabelList, text3, s_dataGridLabelODBCList, p_key1_str);
							if (num != -1)
							{
								s_dataGridLabelValidList[num] = "d";
							}
						}
						dataGridView1_show(s_dataGridLabelList, s_dataGridLabelValidList, s_dataGridLabelODBCList, s_dataGridDataBlockList_list_list);
					}
				}
			}
		}

		public void search_input_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter runs the same search as the button.
			if (e.KeyCode == Keys.Return)
			{
				simple_search_go.Focus();
				simple_search_go_Btn_Click(sender, e);
			}
		}

		public void WDSClientUserInterface_Resize(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Builds a fresh right-click menu with the current item count in each text.
		/// </summary>
		private void listView_label_MouseClick(object sender, MouseEventArgs e)
		{
			ListView listView = sender as ListView;
			if (e.Button != MouseButtons.Right)
			{
				return;
			}
			System.Windows.Forms.ContextMenu contextMenu = new System.Windows.Forms.ContextMenu();
			System.Windows.Forms.MenuItem menuItem = new System.Windows.Forms.MenuItem("Select all (" + listView_label.Items.Count + " time series)");
			menuItem.Click += listView_label_contexMenu_ItemClicked;
			contextMenu.MenuItems.Add(menuItem);
			menuItem = new System.Windows.Forms.MenuItem("Deselect all (" + listView_label.Items.Count + " time series)");
			menuItem.Click += listView_label_contexMenu_ItemClicked;
			contextMenu.MenuItems.Add(menuItem);
			menuItem = new System.Windows.Forms.MenuItem("Delete all (" + listView_label.Items.Count + " time series)");
			menuItem.Click += listView_label_contexMenu_ItemClicked;
			contextMenu.MenuItems.Add(menuItem);
			listView_label.ContextMenu = contextMenu;
			listView_label.ContextMenu.Show(listView, e.Location);
		}

		private void listView_label_contexMenu_ItemClicked(object sender, EventArgs e)
		{
			string text = ((System.Windows.Forms.MenuItem)sender).Text;
			if (text == null || text.Length == 0)
			{
				listView_label.ContextMenu = new System.Windows.Forms.ContextMenu();
				return;
			}
			if (!text.Equals("Cancel"))
			{
				// Select and deselect work through selectAll, so its handler does the checking and
				// the grid redraw. "Delete all" clears items and headers, so the next listing
				// recreates the columns.
				if (text.StartsWith("Select all"))
				{
					selectAll.Checked = true;
				}
				else if (text.StartsWith("Deselect all"))
				{
					selectAll.Checked = false;
				}
				else if (text.StartsWith("Delete all"))
				{
					ClearSortInListView_label();
					listView_label.Clear();
				}
			}
			listView_label.ContextMenu = new System.Windows.Forms.ContextMenu();
		}

		private void listView_label_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Sorting raises checkbox events, which sort_in_progress tells
			// listView_label_ItemChecked to ignore. The horizontal position is saved first and
			// restored after the new comparer sorts.
			sort_in_progress = true;
			_hScrollValue = GetScrollPos(listView_label.Handle, 0);
			if (listView_label.Items.Count != 0)
			{
				// Scrolling to the first item keeps the view at the top once the order changes.
				listView_label.TopItem = listView_label.Items[0];
			}
			string text = listView_label.Columns[e.Column].Text;
			// A new column sorts ascending, and the same column flips between ascending and
			// descending.
			if (e.Column != sortColumn)
			{
				sortColumn = e.Column;
				listView_label.Sorting = SortOrder.Ascending;
			}
			else if (listView_label.Sorting == SortOrder.Ascending)
			{
				listView_label.Sorting = SortOrder.Descending;
			}
			else
			{
				listView_label.Sorting = SortOrder.Ascending;
			}
			listView_label.ListViewItemSorter = new ListViewItemComparer(e.Column, text, listView_label.Sorting);
			listView_label.SetSortIcon(e.Column, listView_label.Sorting);
			RecoverHorizontalScroll();
			sort_in_progress = false;
		}

		private void WDSClient_exit_Click(object sender, EventArgs e)
		{
			Application.Exit();
		}

		private void listView_label_MouseDown(object sender, MouseEventArgs e)
		{
			// Clears the menu left from the last right click, so only listView_label_MouseClick
			// shows one.
			listView_label.ContextMenu = new System.Windows.Forms.ContextMenu();
		}

		/// <summary>
		/// Checks or unchecks every listed series with the bulk flag set, so each change only
		/// updates the grid lists, then redraws once. Code elsewhere that sets selectAll also runs
		/// this handler, usually after clearing the list, so it then only redraws.
		/// </summary>
		private void selectAll_CheckedChanged(object sender, EventArgs e)
		{
			if (selectAll.Checked && listView_label.Items.Count == 0)
			{
				MessageBox.Show("No item is availabe to select!", "WDS-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				selectAll.Checked = false;
				return;
			}
			progressBar.Visible = true;
			progressBar.Value = 0;
			// Progress per item in percent, rounded up. Three items give 34, 67 and 100.
			float num = 100f / (float)listView_label.Items.Count;
			float num2 = 0f;
			int num3 = 0;
			s_cache_current_select_all_clicked = true;
			for (int i = 0; i < listView_label.Items.Count; i++)
			{
				if (selectAll.Checked)
				{
					if (!listView_label.Items[i].Checked)
					{
						listView_label.Items[i].Checked = true;
					}
				}
				else if (listView_label.Items[i].Checked)
				{
					listView_label.Items[i].Checked = false;
				}
				num2 += num;
				int num4 = (int)Math.Ceiling(num2);
				// DoEvents keeps the window responsive and lets the bar repaint during long lists.
				Application.DoEvents();
				if (num4 != num3)
				{
					num3 = num4;
					if (num3 <= 100)
					{
						progressBar.Value = num3;
					}
				}
				progressBar_Click(sender, e);
			}
			progressBar.Value = 100;
			progressBar_Click(sender, e);
			dataGridView1_show(s_dataGridLabelList, s_dataGridLabelValidList, s_dataGridLabelODBCList, s_dataGridDataBlockList_list_list);
			s_cache_current_select_all_clicked = false;
			progressBar.Value = 0;
			progressBar.Visible = false;
		}

		/// <summary>
		/// DoDragDrop returns after the drop, so privateDrag is true only during this list's own
		/// drags.
		/// </summary>
		private void listView_label_ItemDrag(object sender, ItemDragEventArgs e)
		{
			privateDrag = true;
			DoDragDrop(e.Item, DragDropEffects.Copy);
			privateDrag = false;
		}

		private void listView_label_DragEnter(object sender, DragEventArgs e)
		{
			if (privateDrag)
			{
				e.Effect = e.AllowedEffect;
			}
		}

		/// <summary>
		/// Moves the dragged item to the index of the item under the drop point. Drops on empty
		/// space are ignored.
		/// </summary>
		private void listView_label_DragDrop(object sender, DragEventArgs e)
		{
			System.Drawing.Point p_point = listView_label.PointToClient(new System.Drawing.Point(e.X, e.Y));
			ListViewHitTestInfo listViewHitTestInfo = listView_label.HitTest(p_point);
			if (listViewHitTestInfo.Item != null)
			{
				ListViewItem listViewItem = (ListViewItem)e.Data.GetData(typeof(ListViewItem));
				int indexA = listViewItem.Index;
				int index = listViewHitTestInfo.Item.Index;
				Swapinlistbox(indexA, index);
			}
		}

		/// <summary>
		/// A move, not a swap: the item is removed and reinserted at indexB, shifting the items
		/// between.
		/// </summary>
		private void Swapinlistbox(int indexA, int indexB)
		{
			ListViewItem item = listView_label.Items[indexA];
			listView_label.Items.Remove(item);
			listView_label.Items.Insert(indexB, item);
		}

		private void tabControl1_Selected(object sender, TabControlEventArgs e)
		{
		}

		/// <summary>
		/// Builds the metadata table for the grid's series and writes it to Excel. The labels are
		/// the "source:label" grid headers joined by commas. The metadata result is transposed, so
		/// each output row is one metadata field across all series. Three footer rows are appended.
		/// </summary>
		private void meta_contextMenuStrip_writeToExcel_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			string p_exportType_str = e.ClickedItem.Text;
			meta_contextMenuStrip_writeToExcel.Close();
			int count = s_dispList_excel.Count;
			List<string> list = new List<string>();
			string p_odbc_name_str = s_odbc_name;
			string text = "";
			if (count > 0)
			{
				list = s_dispList_excel[0];
				if (list.Count > 1)
				{
					for (int i = 1; i < list.Count; i++)
					{
						text = ((text.Length != 0) ? (text + "," + list[i]) : list[i]);
					}
				}
			}
			List<List<string>> list2 = new List<List<string>>();
			base.Cursor = Cursors.WaitCursor;
			List<List<string>> labelMetaDataFromDB = getLabelMetaDataFromDB(text);
			if (labelMetaDataFromDB.Count == 0)
			{
				base.Cursor = Cursors.Default;
				MessageBox.Show("No meta is available!", "WDS-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			list = new List<string>();
			int count2 = labelMetaDataFromDB[0].Count;
			List<string> list3 = new List<string>();
			// Collects the source prefix of each result row after the header, to find how many
			// sources are involved.
			for (int j = 0; j < labelMetaDataFromDB.Count; j++)
			{
				string text2 = labelMetaDataFromDB[j][0];
				if (j <= 0)
				{
					continue;
				}
				int startIndex = 0;
				int num = 0;
				num = text2.IndexOf(':', startIndex);
				if (num >= 0)
				{
					string item = text2.Substring(startIndex, num - startIndex).Trim();
					list3.Add(item);
				}
			}
			list3 = list3.Distinct().ToList();
			for (int k = 0; k < count2; k++)
			{
				list = new List<string>();
				for (int l = 0; l < labelMetaDataFromDB.Count; l++)
				{
					string text3 = labelMetaDataFromDB[l][k];
					// In column 0, "source:label" loses its prefix when one source is involved. In
					// predefined mode only a "wds" prefix is dropped. The last non-empty prefix
					// becomes the source passed to the export.
					if (k == 0 && l > 0)
					{
						int startIndex2 = 0;
						int num2 = 0;
						num2 = text3.IndexOf(':', startIndex2);
						if (num2 >= 0)
						{
							string text4 = text3.Substring(startIndex2, num2 - startIndex2).Trim();
							string text5 = text3.Substring(num2 - startIndex2 + 1).Trim();
							if (list3.Count < 2)
							{
								if (s_predefinedmacro == 1)
								{
									if (text4.Equals("wds", StringComparison.CurrentCultureIgnoreCase))
									{
										text3 = text5;
									}
								}
								else
								{
									text3 = text5;
								}
							}
							if (text4 != null && text4.Length != 0)
							{
								p_odbc_name_str = text4;
							}
						}
					}
					list.Add(text3);
				}
				list2.Add(list);
			}
			list2.Add(new List<string>());
			list = new List<string>();
			string item2 = "Extracted from WDS - BRAROLIX Data System, " + DateTime.Now.ToString("yyyy-MM-dd, HH:mm:ss");
			list.Add(item2);
			list2.Add(list);
			list2.Add(new List<string>());
			writeToExcel(list2, "meta", p_exportType_str, p_odbc_name_str, sender, e);
			base.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Copies the grid table row by row, strips "source:" from header cells when one source is
		/// involved, appends blank, note and blank rows, and writes to the chosen target.
		/// </summary>
		private void data_contextMenuStrip_writeToExcel_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			string p_exportType_str = e.ClickedItem.Text;
			// list2 is a copy of each row of s_dispList_excel, so stripping prefixes from the
			// header leaves the stored table as it is for later exports.
			data_contextMenuStrip_writeToExcel.Close();
			List<List<string>> list = new List<List<string>>();
			List<string> list2 = new List<string>();
			int count = s_dispList_excel.Count;
			string p_odbc_name_str = s_odbc_name;
			for (int i = 0; i < count; i++)
			{
				list2 = new List<string>();
				list2 = new List<string>(s_dispList_excel[i]);
				if (i == 0 && list2.Count > 1)
				{
					List<string> list3 = new List<string>();
					for (int j = 1; j < list2.Count; j++)
					{
						if (list2[j] != null && list2[j].Length > 0)
						{
							string value = list2[j];
							int startIndex = 0;
							int num = 0;
							num = value.IndexOf(':', startIndex);
							if (num >= 0)
							{
								string item = list2[j].Substring(startIndex, num - startIndex).Trim();
								list3.Add(item);
							}
						}
					}
					list3 = list3.Distinct().ToList();
					for (int k = 1; k < list2.Count; k++)
					{
						string text = list2[k];
						string text2 = s_odbc_name;
						int startIndex2 = 0;
						int num2 = 0;
						num2 = text.IndexOf(':', startIndex2);
						if (num2 >= 0)
						{
							text2 = text.Substring(startIndex2, num2 - startIndex2).Trim();
							text = text.Substring(num2 - startIndex2 + 1).Trim();
							// With one source the prefix is dropped. In predefined mode only a
							// "wds" prefix is dropped.
							if (list3.Count < 2)
							{
								if (s_predefinedmacro == 1)
								{
									if (text2.Equals("wds", StringComparison.CurrentCultureIgnoreCase))
									{
										list2[k] = text;
									}
								}
								else
								{
									list2[k] = text;
								}
							}
							if (text2 != null && text2.Length != 0)
							{
								p_odbc_name_str = text2;
							}
						}
						else if (s_predefinedmacro == 1 && !text2.Equals("wds", StringComparison.CurrentCultureIgnoreCase))
						{
							list2[k] = text2 + ":" + text;
						}
					}
				}
				list.Add(list2);
			}
			list.Add(new List<string>());
			list2 = new List<string>();
			string item2 = "Extracted from WDS - BRAROLIX Data System, " + DateTime.Now.ToString("yyyy-MM-dd, HH:mm:ss");
			list2.Add(item2);
			list.Add(list2);
			list.Add(new List<string>());
			writeToExcel(list, "data", p_exportType_str, p_odbc_name_str, sender, e);
		}

		/// <summary>
		/// Builds the pivot table. Each grid series is queried in turn with the header built so
		/// far, and the rows are concatenated. Then the "Tag" column may be dropped, the "Wert"
		/// value column moved, and source prefixes stripped, before the footer is added and
		/// writeToPivot called.
		/// </summary>
		private void pivot_contextMenuStrip_writeToExcel_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			string text = e.ClickedItem.Text;
			pivot_contextMenuStrip_writeToExcel.Close();
			int columnCount = dataGridView1.ColumnCount;
			int rowCount = dataGridView1.RowCount;
			if (columnCount == 0 || rowCount == 0)
			{
				MessageBox.Show("No data selected!\n\n", "WDS-Client Info.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			List<List<string>> list = new List<List<string>>();
			List<string> list2 = new List<string>();
			List<string> list3 = new List<string>();
			List<string> list5 = new List<string>();
			if (columnCount != 0 && rowCount != 0)
			{
				list5 = s_dispList_excel[0];
				columnCount = list5.Count;
				for (int i = 1; i < columnCount; i++)
				{
					string item = list5[i];
					list2.Add(item);
				}
				if (list2.Count == 0)
				{
					return;
				}
				progressBar.Visible = true;
				progressBar.Value = 0;
				// Queries fill the first half of the bar, writeToPivot the second. With 4 series
				// each adds 12.5.
				float num = 50f / (float)list2.Count;
				float num2 = 0f;
				int num3 = 0;
				bool flag = false;
				for (int j = 0; j < list2.Count; j++)
				{
					string text2 = list2[j];
					list5 = new List<string>();
					Application.DoEvents();
					string p_odbc_nameStr = s_odbc_name;
					string p_labelStr = text2;
					string periodType = "";
					int startIndex = 0;
					int num4 = 0;
					num4 = p_labelStr.IndexOf(':', startIndex);
					if (num4 >= 0)
					{
						p_odbc_nameStr = text2.Substring(startIndex, num4 - startIndex).Trim();
						p_labelStr = text2.Substring(num4 - startIndex + 1).Trim();
					}
					AccessDal accessDal = new AccessDal();
					// Returns the updated header, the series' rows and its period type. A result
					// with fewer than three parts adds nothing.
					List<object> pivotDataFromDB = accessDal.getPivotDataFromDB(p_labelStr, text2, list3, p_odbc_nameStr);
					if (pivotDataFromDB.Count >= 3)
					{
						list3 = (List<string>)pivotDataFromDB[0];
						list.AddRange((List<List<string>>)pivotDataFromDB[1]);
						periodType = (string)pivotDataFromDB[2];
						if (periodType.Length != 0)
						{
							char c = periodType[0];
							// A weekly, daily or T series keeps the day column "Tag".
							if (c == 'W' || c == 'w' || c == 'D' || c == 'd' || c == 'T' || c == 't')
							{
								flag = true;
							}
						}
						num2 += num;
						int num5 = (int)num2;
						if (num5 != num3)
						{
							num3 = num5;
							if (num3 <= 100)
							{
								progressBar.Value = num3;
							}
						}
						progressBar_Click(sender, e);
					}
				}
				// The header list becomes row 0, so changes to it show in row 0 and later IndexOf
				// calls on it.
				list.Insert(0, list3);
				if (list.Count > 0)
				{
					if (!flag)
					{
						// Without weekly or daily series, "Tag" is removed from every row at the
						// header's index.
						int num6 = -1;
						for (int k = 0; k < list.Count; k++)
						{
							list5 = list[k];
							if (k == 0)
							{
								num6 = list5.IndexOf("Tag");
							}
							if (num6 != -1)
							{
								list5.RemoveAt(num6);
								list[k] = list5;
							}
						}
					}
					int num7 = list3.IndexOf("Wert");
					int num8 = list3.IndexOf("macrobondtimeseries");
					string empty = s_odbc_name;
					string text3 = "";
					bool flag2 = true;
					// The time-series values keep their prefixes when one differs from the current
					// source name. In predefined mode they also keep them when a prefix is not
					// "wds".
					if (num7 != -1 && num8 != -1)
					{
						for (int l = 0; l < list.Count; l++)
						{
							list5 = list[l];
							text3 = list5[num8];
							int num9 = text3.IndexOf(':');
							if (num9 != -1)
							{
								if (s_predefinedmacro == 1 && !text3.Substring(0, num9).Equals("wds", StringComparison.CurrentCultureIgnoreCase))
								{
									flag2 = false;
									break;
								}
								if (empty.Length == 0)
								{
									empty = text3.Substring(0, num9);
								}
								else if (!empty.Equals(text3.Substring(0, num9), StringComparison.CurrentCultureIgnoreCase))
								{
									flag2 = false;
									break;
								}
							}
						}
						// Each row is padded to header width, its value appended and its old value
						// cell removed. Header [A, Wert, B, C] becomes [A, B, C, Wert].
						if (text.Equals("Value column as last column", StringComparison.OrdinalIgnoreCase))
						{
							int count = list[0].Count;
							for (int m = 0; m < list.Count; m++)
							{
								list5 = list[m];
								string item2 = list5[num7];
								for (int n = list5.Count; n < count; n++)
								{
									list5.Add("");
								}
								list5.Add(item2);
								list5.RemoveAt(num7);
								list[m] = list5;
							}
						}
						if (flag2 && empty.Length != 0)
						{
							// Index taken again, since moving the value column can shift the
							// time-series column.
							num8 = list3.IndexOf("macrobondtimeseries");
							for (int num10 = 0; num10 < list.Count; num10++)
							{
								list5 = list[num10];
								text3 = list5[num8];
								int num11 = text3.IndexOf(':');
								if (num11 != -1)
								{
									text3 = text3.Substring(num11 + 1);
									list5[num8] = text3;
									list[num10] = list5;
								}
							}
						}
					}
				}
				list5 = new List<string>();
				list.Add(list5);
				list5 = new List<string>();
				string item3 = "Extracted from WDS - BRAROLIX Data System, " + DateTime.Now.ToString("yyyy-MM-dd, HH:mm:ss");
				list5.Add(item3);
				list.Add(list5);
				list.Add(new List<string>());
				base.Cursor = Cursors.WaitCursor;
				writeToPivot(list, sender, e);
				progressBar.Value = 0;
				progressBar.Visible = false;
				base.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Swallows a plain Escape, so the Exit button set as CancelButton is not triggered by that
		/// key.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (ModifierKeys == Keys.None && keyData == Keys.Escape)
			{
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Changes five controls' fonts by 2 units, then refreshes, which reloads the catalog in
		/// the new font and clears the views.
		/// </summary>
		private void opt_font_big_small_Click(object sender, EventArgs e)
		{
			System.Windows.Forms.MenuItem menuItem = (System.Windows.Forms.MenuItem)sender;
			for (int i = 0; i < base.Menu.MenuItems[0].MenuItems.Count; i++)
			{
				base.Menu.MenuItems[0].MenuItems[i].Checked = false;
			}
			// The third item, Use Predefined Macro, shows the mode, which a font change keeps.
			base.Menu.MenuItems[0].MenuItems[2].Checked = s_predefinedmacro == 1;
			if (menuItem.Text.StartsWith("&Bigger"))
			{
				float num = search_input.Font.Size;
				num += 2f;
				search_input.Font = new Font(search_input.Font.Name, num, search_input.Font.Style, search_input.Font.Unit);
				num = treeView_catalog.Font.Size;
				num += 2f;
				treeView_catalog.Font = new Font(treeView_catalog.Font.Name, num, treeView_catalog.Font.Style, treeView_catalog.Font.Unit);
				num = listView_label.Font.Size;
				num += 2f;
				listView_label.Font = new Font(listView_label.Font.Name, num, listView_label.Font.Style, listView_label.Font.Unit);
				num = dataGridView1.Font.Size;
				num += 2f;
				dataGridView1.Font = new Font(dataGridView1.Font.Name, num, dataGridView1.Font.Style, dataGridView1.Font.Unit);
				num = treeView_selection.Font.Size;
				num += 2f;
				treeView_selection.Font = new Font(treeView_selection.Font.Name, num, treeView_selection.Font.Style, treeView_selection.Font.Unit);
			}
			if (menuItem.Text.StartsWith("&Smaller"))
			{
				// Bigger sizes keep the font's unit; smaller sizes are computed and set in points, down
				// to 1 point, as a font needs a size above 0.
				float num2 = search_input.Font.SizeInPoints;
				num2 = Math.Max(num2 - 2f, 1f);
				search_input.Font = new Font(search_input.Font.Name, num2, search_input.Font.Style);
				num2 = treeView_catalog.Font.SizeInPoints;
				num2 = Math.Max(num2 - 2f, 1f);
				treeView_catalog.Font = new Font(treeView_catalog.Font.Name, num2, treeView_catalog.Font.Style);
				num2 = listView_label.Font.SizeInPoints;
				num2 = Math.Max(num2 - 2f, 1f);
				listView_label.Font = new Font(listView_label.Font.Name, num2, listView_label.Font.Style);
				num2 = dataGridView1.Font.SizeInPoints;
				num2 = Math.Max(num2 - 2f, 1f);
				dataGridView1.Font = new Font(dataGridView1.Font.Name, num2, dataGridView1.Font.Style);
				num2 = treeView_selection.Font.SizeInPoints;
				num2 = Math.Max(num2 - 2f, 1f);
				treeView_selection.Font = new Font(treeView_selection.Font.Name, num2, treeView_selection.Font.Style);
			}
			CRefresh_Btn_Click(sender, e);
		}

		/// <summary>
		/// Toggles predefined-macro mode. Enabling shows where to copy the macro add-in, under
		/// APPDATA when that is set, and takes effect only on OK. The mode is stored as a registry
		/// DWORD, then the views refresh.
		/// </summary>
		private void opt_predefined_macro_Click(object sender, EventArgs e)
		{
			System.Windows.Forms.MenuItem menuItem = (System.Windows.Forms.MenuItem)sender;
			string s = "HKEY_CURRENT_USER\\SOFTWARE";
			string subkey = "Wdsclient";
			string registryKey = s + "\\" + subkey;
			if (!menuItem.Checked)
			{
				string environmentVariable = Environment.GetEnvironmentVariable("APPDATA");
				string text = "Please copy wds_macro.xlam in wdsclient to directory \\Microsoft Office\\Office12\\XLSTART.";
				if (environmentVariable != null)
				{
					text = "Please copy wds_macro.xlam in wdsclient to directory " + environmentVariable + "\\Microsoft\\AddIns.";
				}
				string caption = "WDS-Client Info.";
				if (MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk) == DialogResult.OK)
				{
					// Creates the key when it does not yet exist, so the value can be written to
					// it.
					if (Registry.CurrentUser.OpenSubKey("SOFTWARE\\Wdsclient") == null)
					{
						Registry.CurrentUser.CreateSubKey("SOFTWARE\\Wdsclient");
					}
					Registry.SetValue(registryKey, "predefinedmacro", 1, RegistryValueKind.DWord);
					menuItem.Checked = true;
					s_predefinedmacro = 1;
				}
			}
			else
			{
				try
				{
					Registry.SetValue(registryKey, "predefinedmacro", 0, RegistryValueKind.DWord);
					menuItem.Checked = false;
					s_predefinedmacro = 0;
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
			}
			CRefresh_Btn_Click(sender, e);
		}

		/// <summary>
		/// Shows the about box with the assembly version and an icon file next to the executable
		/// when one exists.
		/// </summary>
		private void help_about_Click(object sender, EventArgs e)
		{
			string text = "";
			text = "Created by:\nExample Data Centre\nExample Street 1\n0000 Example City\nZVR: 000000000\n\n";
			text = text + "Version:\n" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + "\n\n";
			text += "Copyright © RALNORIO , BRAROLIX 2014-2021\n";
			// CodeBase is a URI, so the combined path starts with "file:\". Those six characters
			// are cut to get a file path.
			string text2 = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase), "icon-xls-w-64.png");
			if (text2.StartsWith("file:\\"))
			{
				text2 = text2.Substring(6);
			}
			Image p_messageIcon = null;
			if (File.Exists(text2))
			{
				p_messageIcon = new Bitmap(text2);
			}
			Cliver.MessageForm messageForm = new Cliver.MessageForm("WDS-Client", text, new Color[3]
			{
				Color.LightYellow,
				Color.LightGreen,
				Color.LightBlue
			}, new string[1]
			{
				"OK"
			}, 0, null, p_messageIcon);
			messageForm.ShowDialog();
		}

		/// <summary>
		/// Runs on a pool thread. A cancel requested before the start skips the query and marks the
		/// run cancelled. Otherwise the rows go to e.Result for myWorker_RunWorkerCompleted.
		/// </summary>
		protected void myWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker backgroundWorker = (BackgroundWorker)sender;
			string p_searchStr = (string)((object[])e.Argument)[0];
			List<List<string>> list = new List<List<string>>();
			if (!backgroundWorker.CancellationPending)
			{
				list = getSimpleSearchFromDB(p_searchStr);
			}
			else
			{
				e.Cancel = true;
			}
			e.Result = list;
		}

		private void dataGridView1_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
		{
			// The grid rejects a total fill weight above 65535. At 10 per column, the 651 columns
			// it can show total 6510.
			e.Column.FillWeight = 10f;
		}

		/// <summary>
		/// Turns on owner drawing. Headers get the given colours, and items are drawn by the
		/// default renderer.
		/// </summary>
		public static void colorListViewHeader(ref ListView list, Color backColor, Color foreColor)
		{
			list.OwnerDraw = true;
			list.DrawColumnHeader += delegate(object sender, DrawListViewColumnHeaderEventArgs e)
			{
				headerDraw(sender, e, backColor, foreColor);
			};
			list.DrawItem += bodyDraw;
		}

		private static void headerDraw(object sender, DrawListViewColumnHeaderEventArgs e, Color backColor, Color foreColor)
		{
			using (SolidBrush backBrush = new SolidBrush(backColor), foreBrush = new SolidBrush(foreColor))
			{
				e.Graphics.FillRectangle(backBrush, e.Bounds);
				e.Graphics.DrawString(e.Header.Text, e.Font, foreBrush, e.Bounds);
			}
		}

		private static void bodyDraw(object sender, DrawListViewItemEventArgs e)
		{
			e.DrawDefault = true;
		}

		/// <summary>
		/// Runs on the UI thread after the search. A single "Cancel" row means the query failed or
		/// was stopped. More than 20 rows, header included, collapses the catalog pane to make
		/// room, saving its height for restoring.
		/// </summary>
		protected void myWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			simple_search_go.Enabled = true;
			if (!e.Cancelled && e.Error == null)
			{
				List<List<string>> list = (List<List<string>>)e.Result;
				if (list.Count == 1 && list[0].Count == 1 && list[0][0].Equals("Cancel", StringComparison.OrdinalIgnoreCase))
				{
					statusPanel.Text = "Simple search is cancelled!";
				}
				else if (list.Count > 0)
				{
					ClearSortInListView_label();
					listView_label.Items.Clear();
					selectAll.Checked = false;
					string p_callfrom_str = "search";
					listView_label_show(list, p_callfrom_str);
					if (list.Count > 20)
					{
						s_splitContainer2_SplitterDistance = splitContainer2.SplitterDistance;
						splitContainer2.SplitterDistance = 0;
						s_search_results_up = true;
					}
					else
					{
						if (s_splitContainer2_SplitterDistance != 0)
						{
							splitContainer2.SplitterDistance = s_splitContainer2_SplitterDistance;
						}
						s_search_results_up = false;
					}
				}
				else
				{
					statusPanel.Text = "No time series have been found!";
				}
			}
			else if (e.Cancelled)
			{
				statusPanel.Text = "Simple search is cancelled!";
			}
			else
			{
				statusPanel.Text = "Simple search has an error!";
			}
		}

		/// <summary>
		/// Returns the first index where both lists match their keys, ignoring case, or -1. Lists
		/// of different lengths always give -1. For ["a","b"], ["x","y"] and keys "B" and "Y" it
		/// returns 1.
		/// </summary>
		protected int getIndexOfMultiList(List<string> p_str_list1, string p_key1, List<string> p_str_list2, string p_key2)
		{
			int result = -1;
			if (p_str_list1.Count != p_str_list2.Count)
			{
				return result;
			}
			for (int i = 0; i < p_str_list1.Count; i++)
			{
				if (p_key1.Equals(p_str_list1[i], StringComparison.InvariantCultureIgnoreCase) && p_key2.Equals(p_str_list2[i], StringComparison.InvariantCultureIgnoreCase))
				{
					result = i;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Drops the sort order, returns to the initial horizontal position, and cuts each header
		/// text at its first space.
		/// </summary>
		private void ClearSortInListView_label()
		{
			listView_label.Sorting = SortOrder.None;
			_hScrollValue = _hScrollValue_init;
			RecoverHorizontalScroll();
			string text = "";
			for (int i = 0; i < listView_label.Columns.Count; i++)
			{
				text = listView_label.Columns[i].Text;
				int num = text.IndexOf(' ');
				if (num != -1)
				{
					listView_label.Columns[i].Text = text.Substring(0, num);
				}
			}
		}

		/// <summary>
		/// Saves the current horizontal position for RecoverHorizontalScroll.
		/// </summary>
		private void StoreHScrollValue()
		{
			_hScrollValue = GetScrollPos(listView_label.Handle, 0);
		}

		/// <summary>
		/// Scrolls by the difference between the saved and current positions. Saved 120 and current
		/// 0 scroll 120 pixels right. Locking the window hides the intermediate redraw.
		/// </summary>
		private void RecoverHorizontalScroll()
		{
			LockWindowUpdate(listView_label.Handle);
			int p_lParam_int = _hScrollValue - GetScrollPos(listView_label.Handle, 0);
			SendMessage(listView_label.Handle, 4116u, p_lParam_int, 0);
			LockWindowUpdate(IntPtr.Zero);
		}
	}
}
