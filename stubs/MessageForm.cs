// Stand-in for Cliver's MessageForm (not served here): a plain dialog with the caption as its
// title, the message, an optional icon and one button per answer, the default one focused, on
// a background painted with the given colours. A click on a button closes it.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Cliver
{
	public class MessageForm : Form
	{
		private readonly Color[] colors;

		private Button defaultButton;

		public MessageForm(string caption, string message, Color[] colors, string[] answers, int defaultAnswer, Form owner, Image icon)
		{
			this.colors = colors;
			Text = caption;
			Owner = owner;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Padding = new Padding(12);
			FlowLayoutPanel content = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, BackColor = Color.Transparent, Location = new Point(12, 12) };
			if (icon != null)
			{
				content.Controls.Add(new PictureBox { Image = icon, SizeMode = PictureBoxSizeMode.AutoSize });
			}
			content.Controls.Add(new Label { Text = message, AutoSize = true, BackColor = Color.Transparent });
			FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true, BackColor = Color.Transparent };
			for (int i = 0; i < answers.Length; i++)
			{
				Button button = new Button { Text = answers[i], DialogResult = DialogResult.OK, AutoSize = true };
				button.Click += (sender, e) => Close();
				buttons.Controls.Add(button);
				if (i == defaultAnswer)
				{
					AcceptButton = defaultButton = button;
				}
			}
			content.Controls.Add(buttons);
			Controls.Add(content);
		}

		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown(e);
			defaultButton?.Focus();
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (colors == null || colors.Length == 0 || ClientRectangle.Width == 0 || ClientRectangle.Height == 0)
			{
				base.OnPaintBackground(e);
				return;
			}
			using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, colors[0], colors[colors.Length - 1], LinearGradientMode.Vertical))
			{
				if (colors.Length > 2)
				{
					float[] positions = new float[colors.Length];
					for (int i = 0; i < colors.Length; i++)
					{
						positions[i] = (float)i / (colors.Length - 1);
					}
					brush.InterpolationColors = new ColorBlend { Colors = colors, Positions = positions };
				}
				e.Graphics.FillRectangle(brush, ClientRectangle);
			}
		}
	}
}
