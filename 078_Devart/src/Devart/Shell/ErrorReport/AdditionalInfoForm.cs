/*
 * Resizable dialog that collects reproduction steps and free-form comments as two multiline texts.
 * It loads the caption and labels from ShellRes after designer setup, and it returns the texts
 * with line breaks made uniform.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Devart.Shell.Controls;
using Devart.Shell.Utils;

namespace Devart.Shell.ErrorReport
{
	#region AdditionalInfoForm class

	internal class AdditionalInfoForm : SizeableDialog
	{
		#region Fields

		private System.ComponentModel.Container components = null;

		private Label lbSteps;
		private Label lbComments;
		private Button btOk;
		private Button btCancel;
		private TextBox edSteps;
		private TextBox edComments;

		#endregion Fields

		#region Properties

		/// <summary>
		/// Converts CRLF to LF first and then every LF to Environment.NewLine. Doing CRLF first
		/// keeps "a\r\nb" from becoming "a\r\r\nb" on Windows, and mixed input such as "a\nb\r\nc"
		/// comes out with one kind of break.
		/// </summary>
		public string Steps
		{
			get { return edSteps.Text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine); }
		}

		public string Comments
		{
			get { return edComments.Text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine); }
		}

		#endregion Properties

		#region Implementation

		/// <summary>
		/// InitializeStrings must run after InitializeComponent because it writes into the controls
		/// created there and replaces the designer's default texts.
		/// </summary>
		public AdditionalInfoForm()
		{
			InitializeComponent();
			InitializeStrings();
		}

		#region Clean up

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion Clean up

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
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
			lbComments.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom);
			lbComments.FlatStyle = FlatStyle.System;
			lbComments.Location = new Point(8, 176);
			lbComments.Name = "lbComments";
			lbComments.Size = new Size(380, 16);
			lbComments.TabIndex = 7;
			lbComments.Text = "Comments:";
			// 
			// btOk
			// 
			btOk.Anchor = (AnchorStyles.Right | AnchorStyles.Bottom);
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
			btCancel.Anchor = (AnchorStyles.Right | AnchorStyles.Bottom);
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
			edSteps.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom);
			edSteps.Location = new Point(8, 25);
			edSteps.Multiline = true;
			edSteps.Name = "edSteps";
			edSteps.ScrollBars = ScrollBars.Vertical;
			edSteps.Size = new Size(336, 144);
			edSteps.TabIndex = 1;
			// 
			// edComments
			// 
			edComments.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom);
			edComments.Location = new Point(8, 192);
			edComments.Multiline = true;
			edComments.Name = "edComments";
			edComments.ScrollBars = ScrollBars.Vertical;
			edComments.Size = new Size(336, 152);
			edComments.TabIndex = 2;
			// 
			// AdditionalInfoForm
			// 
			AcceptButton = this.btOk;
			CancelButton = this.btCancel;
			ClientSize = new Size(352, 389);
			Controls.AddRange(new Control[] {
													 this.edComments,
													 this.edSteps,
													 this.lbComments,
													 this.lbSteps,
													 this.btCancel,
													 this.btOk});
			MinimumSize = new Size(360, 416);
			Name = "AdditionalInfoForm";
			Text = "Additional Information";
			ResumeLayout(false);

		}
		#endregion

		private void InitializeStrings()
		{
			lbSteps.Text = ShellRes.AdditionalInfoForm_lbSteps_Text;
			lbComments.Text = ShellRes.AdditionalInfoForm_lbComments_Text;
			btOk.Text = ShellRes.AdditionalInfoForm_btOk_Text;
			btCancel.Text = ShellRes.AdditionalInfoForm_btCancel_Text;
			Text = ShellRes.AdditionalInfoForm_this_Text;
		}

		#endregion Implementation
	}
	#endregion AdditionalInfoForm class
}
