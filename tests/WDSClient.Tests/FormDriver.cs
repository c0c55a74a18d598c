using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using WindowsFormsWDSClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WDSClient.Tests
{
	/// <summary>
	/// Drives a WDSClientUserInterface over the stand-in database (stubs/setup.sh) the way its
	/// controls do: its handlers are called by name, and modal dialogs are answered.
	/// </summary>
	public sealed class FormDriver : IDisposable
	{
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public FormDriver()
		{
			// Not shown: Load would take the test host's first argument as the DSN.
			Form = new WDSClientUserInterface();
		}

		public WDSClientUserInterface Form { get; }

		public T Get<T>(string field) => (T)typeof(WDSClientUserInterface).GetField(field, Members).GetValue(Form);

		public ListView SeriesList => Get<ListView>("listView_label");

		public TreeView Catalogue => Get<TreeView>("treeView_catalog");

		public DataGridView Grid => Get<DataGridView>("dataGridView1");

		public string Status => Get<StatusBarPanel>("statusPanel").Text;

		public object Call(string handler, params object[] args)
		{
			MethodInfo method = typeof(WDSClientUserInterface).GetMethods(Members).Single(m => m.Name == handler && m.GetParameters().Length == args.Length);
			try
			{
				return method.Invoke(Form, args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		/// <summary>Calls a handler as a click on the control or menu item named by sender.</summary>
		public void Click(string handler, object sender = null) => Call(handler, sender ?? Form, EventArgs.Empty);

		public void ClickNode(params string[] names)
		{
			TreeNodeCollection nodes = Catalogue.Nodes;
			foreach (string name in names)
			{
				TreeNode node = nodes.Cast<TreeNode>().Single(n => n.Text == name);
				Call("treeView_catalog_MouseClick", Catalogue, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0));
				nodes = node.Nodes;
			}
		}

		/// <summary>Lists the series of the "National accounts" node: AT.GDP.A and AT.GDP.Q.</summary>
		public void ListNationalAccounts() => ClickNode("Economy", "National accounts", "Time series");

		public void Check(params int[] items)
		{
			foreach (int item in items)
			{
				SeriesList.Items[item].Checked = true;
			}
			Application.DoEvents();
		}

		public void ChooseMenuItem(string handler, string item) =>
			Call(handler, new ContextMenuStrip(), new ToolStripItemClickedEventArgs(new ToolStripMenuItem(item)));

		/// <summary>
		/// Runs the action and answers every modal dialog it opens by clicking the button with the
		/// given text; returns the texts of the dialogs.
		/// </summary>
		public static List<string> AnswerDialogs(Action action, string button = "OK")
		{
			List<string> texts = new List<string>();
			Timer timer = new Timer { Interval = 200 };
			timer.Tick += (sender, e) =>
			{
				foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
				{
					texts.Add(dialog.Text + ": " + Describe(dialog));
					IButtonControl answer = Controls(dialog).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == button);
					if (answer != null)
					{
						answer.PerformClick();
					}
					else
					{
						dialog.Close();
					}
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Dispose();
			}
			return texts;
		}

		private static IEnumerable<Control> Controls(Control parent) =>
			parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

		/// <summary>The dialog's own text: its labels, or the message of a MessageBox.</summary>
		private static string Describe(Form dialog)
		{
			FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			return message != null ? (string)message.GetValue(dialog) : string.Join("\n", Controls(dialog).OfType<Label>().Select(l => l.Text));
		}

		public void Dispose()
		{
			Form.Dispose();
			Application.DoEvents();
		}
	}
}
