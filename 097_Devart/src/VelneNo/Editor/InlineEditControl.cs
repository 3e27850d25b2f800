/*
 * A single-line user control that places a bold label, an underlined label and a borderless
 * single-line TextBox side by side, all on the same background color. The constructor builds the
 * three children and then calls LayoutControls. LayoutControls measures the underlined label's
 * text and positions the children from left to right. After label text or the control's width
 * changes, LayoutControls has to run again. Enter, line feed and Escape key presses in the text
 * box are swallowed.
 */
namespace VelneNo.Editor {
    using Common;
    using Syntax;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    [ToolboxItem(false), DesignTimeVisible(false)]
    internal class InlineEditControl : UserControl {
        private TextBox editBox;
        private Label boldLabel;
        private Label underlinedLabel;
        private GraphicsContext graphicsContext;

        public InlineEditControl() {
            this.graphicsContext = new GdiDrawContext();
            // The control is one font line tall, matching the text box's single line.
            this.Height = this.Font.Height;
            this.editBox = new TextBox();
            this.editBox.Multiline = false;
            this.editBox.Parent = this;
            this.editBox.BorderStyle = BorderStyle.None;
            this.editBox.Top = 0;
            this.editBox.KeyPress += new KeyPressEventHandler(this.HandleKeyPress);
            this.underlinedLabel = new Label();
            this.underlinedLabel.Parent = this;
            // The underlined font is derived from the label's own default font, read through the
            // getter.
            this.underlinedLabel.Font = new Font(this.GetUnderlinedLabel().Font, FontStyle.Underline);
            this.underlinedLabel.Top = 0;
            this.underlinedLabel.AutoSize = true;
            this.underlinedLabel.ForeColor = EditorConstants.ad;
            this.boldLabel = new Label();
            this.boldLabel.Parent = this;
            this.boldLabel.Font = new Font(this.boldLabel.Font, FontStyle.Bold);
            this.boldLabel.Top = 0;
            this.boldLabel.AutoSize = true;
            this.BackColor = EditorConstants.a2;
            this.editBox.BackColor = EditorConstants.a2;
            this.boldLabel.BackColor = EditorConstants.a2;
            this.underlinedLabel.BackColor = EditorConstants.a2;
            this.LayoutControls();
        }

        protected void HandleKeyPress(object sender, KeyPressEventArgs e) {
            // Marking these keys as handled stops the TextBox from acting on them, for example
            // beeping on Enter in single-line mode.
            e.Handled = ((e.KeyChar == '\n') || (e.KeyChar == '\r')) || (e.KeyChar == '\x001b');
        }

        protected internal void LayoutControls() {
            // The context must use the underlined font so the measurement below matches what the
            // label renders.
            this.graphicsContext.SetFont(this.underlinedLabel.Font);
            // Padding is half of the label's extra width beyond its measured text, and never
            // negative. Example: a label 60 wide with text measuring 50 gives a padding of 5.
            int padding = Math.Max((this.underlinedLabel.Width - this.graphicsContext.MeasureText(this.underlinedLabel.Text)) / 2, 0);
            // The combined width of both labels, minus the trailing padding that the text box is
            // allowed to overlap.
            int labelsWidth = (this.boldLabel.Width + this.underlinedLabel.Width) - padding;
            this.boldLabel.Left = Math.Min(((base.ClientRectangle.Width - 2) - labelsWidth), 0);
            this.underlinedLabel.Left = this.boldLabel.Left + this.boldLabel.Width;
            // The text box starts at the underlined label's right edge minus the padding, then
            // takes whatever client width remains.
            this.editBox.Left = (this.underlinedLabel.Left + this.underlinedLabel.Width) - padding;
            this.editBox.Width = base.ClientRectangle.Width - this.editBox.Left;
        }

        public TextBox GetEditBox() {
            return this.editBox;
        }

        public Label GetBoldLabel() {
            return this.boldLabel;
        }

        public Label GetUnderlinedLabel() {
            return this.underlinedLabel;
        }
    }
}
