/*
 * Collects two free-text answers from the user in a resizable dialog: steps to reproduce a problem
 * and general comments. The constructor builds the controls and then replaces their designer
 * captions with localized resource strings. Callers read Steps and Comments, which return the
 * typed text with its line breaks made uniform.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Controls;

namespace YX
{
	/// <summary>
	/// Closing with OK yields DialogResult.Yes rather than OK, and Cancel or Escape yields Cancel,
	/// so a caller testing the result compares against Yes.
	/// </summary>
	internal class AdditionalInfoForm : SizeableDialog
	{
		private System.ComponentModel.Container components;
		private Label lbSteps;
		private Label lbComments;
		private Button btOk;
		private Button btCancel;
		private TextBox edSteps;
		private TextBox edComments;

		public AdditionalInfoForm()
		{
			// Must run first: InitializeText writes into the labels and buttons this call creates,
			// and their fields would still be null without it.
			InitializeSizeableComponent();
			InitializeText();
		}

		/// <summary>
		/// A multiline TextBox can hold bare line feeds, for example from pasted text. Each is
		/// widened to Environment.NewLine, while a CR LF pair already present stays one line break.
		/// </summary>
		public string Steps
		{
			get { return edSteps.Text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine); }
		}

		/// <summary>
		/// Uses the same normalization as Steps; for example "a\nb\r\nc" first becomes "a\nb\nc"
		/// and then, on Windows, "a\r\nb\r\nc".
		/// </summary>
		public string Comments
		{
			get { return edComments.Text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine); }
		}

		#region Windows Form Designer Implementation
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region InitializeComponent
		private void InitializeSizeableComponent()
		{
			lbSteps = new Label();
			lbComments = new Label();
			btOk = new Button();
			btCancel = new Button();
			edSteps = new TextBox();
			edComments = new TextBox();
			SuspendLayout();
			// 
			// lbSteps
			// 
			lbSteps.FlatStyle = FlatStyle.System;
			lbSteps.Location = new Point(8, 9);
			lbSteps.Name = "lbSteps";
			lbSteps.Size = new Size(380, 16);
			lbSteps.TabIndex = 5;
			lbSteps.Text = "Steps to reproduce the problem:";
			// 
			// lbComments
			// 
			lbComments.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			lbComments.FlatStyle = FlatStyle.System;
			lbComments.Location = new Point(8, 176);
			lbComments.Name = "lbComments";
			lbComments.Size = new Size(380, 16);
			lbComments.TabIndex = 7;
			lbComments.Text = "Comments:";
			// 
			// btOk
			// 
			btOk.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			btOk.DialogResult = DialogResult.Yes;
			btOk.FlatStyle = FlatStyle.System;
			btOk.Location = new Point(176, 358);
			btOk.Name = "btOk";
			btOk.Size = new Size(80, 25);
			btOk.TabIndex = 3;
			btOk.Text = "OK";
			// 
			// btCancel
			// 
			btCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.FlatStyle = FlatStyle.System;
			btCancel.Location = new Point(264, 358);
			btCancel.Name = "btCancel";
			btCancel.Size = new Size(80, 25);
			btCancel.TabIndex = 4;
			btCancel.Text = "Cancel";
			// 
			// edSteps
			// 
			edSteps.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right);
			// The steps box is anchored on all four sides, so it takes up any extra height when
			// the form is resized. The comments box below is anchored only to the bottom and
			// sides, so it keeps its height and moves down with the bottom edge.
			edSteps.Location = new Point(8, 25);
			edSteps.Multiline = true;
			edSteps.Name = "edSteps";
			edSteps.ScrollBars = ScrollBars.Vertical;
			edSteps.Size = new Size(336, 144);
			edSteps.TabIndex = 1;
			// 
			// edComments
			// 
			edComments.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left) 
				| AnchorStyles.Right);
			edComments.Location = new Point(8, 192);
			edComments.Multiline = true;
			edComments.Name = "edComments";
			edComments.ScrollBars = ScrollBars.Vertical;
			edComments.Size = new Size(336, 152);
			edComments.TabIndex = 2;
			// 
			// AdditionalInfoForm
			// 
			CancelButton = btCancel;
			ClientSize = new Size(352, 389);
			Controls.AddRange(new Control[] {
												edComments,
												edSteps,
												lbComments,
												lbSteps,
												btCancel,
												btOk});
			// This is a little larger than the 352 by 389 client area, leaving room for the window
			// frame, so the form cannot be made smaller than its designed layout.
			MinimumSize = new Size(360, 416);
			Name = "AdditionalInfoForm";
			Text = "Additional Information";
			ResumeLayout(false);
		}
		#endregion
		#endregion

		/// <summary>
		/// Overwrites the English captions set in the designer code with localized strings from
		/// ShellRes, including the window title.
		/// </summary>
		private void InitializeText()
		{
			lbSteps.Text = ShellRes.AdditionalInfoForm_lbSteps_Text;
			lbComments.Text = ShellRes.AdditionalInfoForm_lbComments_Text;
			btOk.Text = ShellRes.AdditionalInfoForm_btOk_Text;
			btCancel.Text = ShellRes.AdditionalInfoForm_btCancel_Text;
			Text = ShellRes.AdditionalInfoForm_this_Text;
		}
	}
}
