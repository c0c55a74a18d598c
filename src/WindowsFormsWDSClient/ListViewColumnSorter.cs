using System;
using System.Collections;
using System.Windows.Forms;

namespace WindowsFormsWDSClient
{
	/// <summary>
	/// Compares two series by the text of one column: "lastvalue" as numbers, the other columns
	/// as text ignoring case (their dates are yyyy-MM-dd). Descending reverses the order, None
	/// keeps it.
	/// </summary>
	public class ListViewItemComparer : IComparer
	{
		private readonly int column;

		private readonly string columnText;

		private readonly SortOrder order;

		public ListViewItemComparer(int column, string columnText, SortOrder order)
		{
			this.column = column;
			// The header may carry the sort mark after a space.
			this.columnText = columnText.Split(' ')[0];
			this.order = order;
		}

		public int Compare(object x, object y)
		{
			if (order == SortOrder.None)
			{
				return 0;
			}
			string text = ((ListViewItem)x).SubItems[column].Text;
			string text2 = ((ListViewItem)y).SubItems[column].Text;
			int result;
			if (columnText.Equals("lastvalue") && double.TryParse(text, out double value) && double.TryParse(text2, out double value2))
			{
				result = value.CompareTo(value2);
			}
			else
			{
				result = string.Compare(text, text2, StringComparison.CurrentCultureIgnoreCase);
			}
			return (order == SortOrder.Descending) ? (-result) : result;
		}
	}

	/// <summary>
	/// The sorter set at start: it keeps the order the database gave until a column is clicked.
	/// </summary>
	public class ListViewColumnSorter : ListViewItemComparer
	{
		public ListViewColumnSorter()
			: base(0, "", SortOrder.None)
		{
		}
	}

	public static class ListViewExtensions
	{
		/// <summary>
		/// The sorted column's header shows its name, a space and the direction (▲ ascending, ▼
		/// descending); every other header shows its name alone, as ClearSortInListView_label
		/// leaves it.
		/// </summary>
		public static void SetSortIcon(this ListView listView, int column, SortOrder order)
		{
			for (int i = 0; i < listView.Columns.Count; i++)
			{
				string text = listView.Columns[i].Text.Split(' ')[0];
				if (i == column && order != SortOrder.None)
				{
					text = text + " " + ((order == SortOrder.Ascending) ? "▲" : "▼");
				}
				listView.Columns[i].Text = text;
			}
		}
	}
}
