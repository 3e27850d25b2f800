/*
 * Implements MessageBoxInterface as a simple holder for caption, text and two gradient colors.
 * ShowDialog shows the text and caption in a modal Windows Forms message box with a single OK
 * button and the Hand (error) icon.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.Trial
{
	public class TrialMessageBox : MessageBoxInterface
	{
		private string caption;
		private Color gradientBegin;
		private Color gradientEnd;

		private string text;

		/// <summary>
		/// Blocks until the user dismisses the box.
		/// </summary>
		public void ShowDialog()
		{
			MessageBox.Show(this.MessageBoxText, this.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		public string MessageBoxCaption
		{
			get
			{
				return this.caption;
			}
			set
			{
				this.caption = value;
			}
		}

		public Color MessageBoxGradientBegin
		{
			get
			{
				return this.gradientBegin;
			}
			set
			{
				this.gradientBegin = value;
			}
		}

		public Color MessageBoxGradientEnd
		{
			get
			{
				return this.gradientEnd;
			}
			set
			{
				this.gradientEnd = value;
			}
		}

		public string MessageBoxText
		{
			get
			{
				return this.text;
			}
			set
			{
				this.text = value;
			}
		}
	}
}
