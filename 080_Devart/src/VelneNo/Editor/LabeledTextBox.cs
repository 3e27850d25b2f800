/*
 * Lays out a bold label, an underlined label and a borderless single-line text box in one row, all
 * on the same tint background. The constructor builds the three children and then calls
 * LayoutControls, which places them left to right from the label widths and gives the text box
 * whatever width remains. The text box's KeyPress handler swallows line-break and escape
 * characters.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace VelneNo.Editor
{
	[DesignTimeVisible(false), ToolboxItem(false)]
	internal class LabeledTextBox: UserControl
	{
		private TextBox inputBox;
		
		private Label boldLabel;
		
		private Label underlineLabel;
		
		private VelneNo.Common.Canvas canvas;
		
		public LabeledTextBox()
		{
			canvas = new VelneNo.Common.DrawContext();
			Height = base.Font.Height;
			inputBox = new TextBox();
			inputBox.Multiline = false;
			inputBox.Parent = this;
			inputBox.BorderStyle = BorderStyle.None;
			inputBox.Top = 0;
			inputBox.KeyPress += new KeyPressEventHandler(OnInputKeyPress);
			underlineLabel = new Label();
			underlineLabel.Parent = this;
			// GetUnderlineLabel returns the label created just above, so the underlined font is
			// derived from that label's default font.
			underlineLabel.Font = new Font(GetUnderlineLabel().Font, FontStyle.Underline);
			underlineLabel.Top = 0;
			underlineLabel.AutoSize = true;
			underlineLabel.ForeColor = Defaults.NumberColor;
			boldLabel = new Label();
			boldLabel.Parent = this;
			boldLabel.Font = new Font(boldLabel.Font, FontStyle.Bold);
			boldLabel.Top = 0;
			boldLabel.AutoSize = true;
			base.BackColor = Defaults.SteelTintColor;
			inputBox.BackColor = Defaults.SteelTintColor;
			boldLabel.BackColor = Defaults.SteelTintColor;
			underlineLabel.BackColor = Defaults.SteelTintColor;
			LayoutControls();
		}
		
		protected void OnInputKeyPress(object sender, KeyPressEventArgs e)
		{
			// Marking '\n', '\r' and 27 (escape) as handled stops the TextBox from acting on them.
			e.Handled = (e.KeyChar == '\n' || e.KeyChar == '\r') || e.KeyChar == 27;
		}
		
		protected internal void LayoutControls()
		{
			canvas.v(underlineLabel.Font);
			// Half the gap between the label width and canvas.ok of its text, never negative; for
			// example, Width 50 and a result of 40 give 5, and the text box is then pulled 5 px
			// left.
			int num = System.Math.Max((underlineLabel.Width - canvas.ok(underlineLabel.Text)) / 2, 0);
			int num2 = boldLabel.Width + underlineLabel.Width - num;
			Rectangle rectangle = ClientRectangle;
			int width = rectangle.Width;
			// The row starts at 0 when it fits and shifts left otherwise; for example, width 200
			// and num2 120 give min(78, 0) = 0, while width 100 gives -22.
			boldLabel.Left = System.Math.Min(width - 2 - num2, 0);
			underlineLabel.Left = boldLabel.Left + boldLabel.Width;
			inputBox.Left = underlineLabel.Left + underlineLabel.Width - num;
			inputBox.Width = width - inputBox.Left;
		}
		
		public TextBox GetInputBox()
		{
			return inputBox;
		}
		
		public Label GetBoldLabel()
		{
			return boldLabel;
		}
		
		public Label GetUnderlineLabel()
		{
			return underlineLabel;
		}
	}
}
