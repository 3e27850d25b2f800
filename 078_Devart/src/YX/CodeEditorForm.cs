/*
 * Builds a resizable dialog with a description label above a text editor from the shell's editor
 * service, plus OK, Cancel and Help buttons, and exposes it through the code editor form
 * interface. The editor's top and height depend on the label's measured text height, so they are
 * recomputed when the window handle is created and when the caption is set.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Devart.Shell;
using Devart.Shell.Controls;

namespace YX
{
	internal class CodeEditorForm : SizeableDialog, ICodeEditorForm
	{
		private System.Windows.Forms.Label lbCaption;
		private System.Windows.Forms.Control editor;
		private System.Windows.Forms.Button btHelp;
		private System.Windows.Forms.Button btCancel;
		private System.Windows.Forms.Button btOK;

		public CodeEditorForm()
		{
			
			InitializeComponent();
			btOK.Text		= Devart.Shell.GlossaryRes.OkButton;
			btCancel.Text	= Devart.Shell.GlossaryRes.CancelButton;
			btHelp.Text		= Devart.Shell.GlossaryRes.HelpButton;
			// The created editor is cast to Control here and to ICodeEditor in the Editor
			// property, so the object must be both.
			editor			= (Control)ServiceManager.TextEditors.CreateEditor(TextEditorType.Type2);
			editor.Anchor	= AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			// Left 8 and width 584 match the label's margins inside the 600-pixel client area: 8 +
			// 584 + 8 = 600.
			editor.Left		= 8;
			editor.Width	= 584;
			Controls.Add(editor);
		}
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			UpdateEditorTop();
		}

		private void UpdateEditorTop()
		{
			// Measuring needs a window handle; before one exists the label keeps its current
			// height and only the editor's placement is recomputed.
			if (this.IsHandleCreated)
			{
				using (Graphics gr = Graphics.FromHwnd(this.Handle))
				{
					lbCaption.Height		= (int)gr.MeasureString(lbCaption.Text, lbCaption.Font, lbCaption.Width).Height;
				}
			}
			// With the label at top 8 and height 14, the editor top is 8 + 14 + 8 = 30; in a
			// 400-pixel client with 25-pixel buttons, the height is 400 - 30 - 25 - 16 = 329.
			editor.Top					= lbCaption.Top + lbCaption.Height + 8;
			editor.Height				= ClientSize.Height - editor.Top - btOK.Height - 16;
		}

		private void InitializeComponent()
		{
			this.lbCaption					= new System.Windows.Forms.Label();
			this.btCancel					= new System.Windows.Forms.Button();
			this.btOK						= new System.Windows.Forms.Button();
			this.btHelp						= new System.Windows.Forms.Button();

			this.SuspendLayout();

			// lbCaption
			this.lbCaption.Anchor			= AnchorStyles.Top | AnchorStyles.Left;
			this.lbCaption.AutoSize			= false;
			this.lbCaption.FlatStyle		= FlatStyle.System;
			this.lbCaption.Location			= new Point(8, 8);
			this.lbCaption.Name				= "lbCaption";
			this.lbCaption.Size				= new Size(584, 14);
			this.lbCaption.TabIndex			= 0;
            
			// btOK
			this.btOK.Anchor				= AnchorStyles.Bottom | AnchorStyles.Right;
			this.btOK.DialogResult			= DialogResult.OK;
			this.btOK.FlatStyle				= FlatStyle.System;
			this.btOK.Location				= new Point(357, 367);
			this.btOK.Name					= "btOK";
			this.btOK.Size					= new Size(75, 25);
			this.btOK.TabIndex				= 2;

			// btCancel
			this.btCancel.Anchor			= AnchorStyles.Bottom | AnchorStyles.Right;
			this.btCancel.DialogResult		= DialogResult.Cancel;
			this.btCancel.FlatStyle			= FlatStyle.System;
			this.btCancel.Location			= new Point(437, 367);
			this.btCancel.Name				= "btCancel";
			this.btCancel.Size				= new Size(75, 25);
			this.btCancel.TabIndex			= 3;

			// btHelp
			this.btHelp.Anchor				= AnchorStyles.Bottom | AnchorStyles.Right;
			this.btHelp.FlatStyle			= FlatStyle.System;
			this.btHelp.Location			= new Point(517, 367);
			this.btHelp.Name				= "btHelp";
			this.btHelp.Size				= new Size(75, 25);
			this.btHelp.TabIndex			= 4;
			this.btHelp.Click				+= new EventHandler(btHelp_OnClick);

			// form
			this.AcceptButton				= btOK;
			this.CancelButton				= btCancel;
			this.ClientSize					= new Size(600, 400);
			this.Controls.Add(lbCaption);
			this.Controls.Add(btOK);
			this.Controls.Add(btCancel);
			this.Controls.Add(btHelp);
			this.MinimumSize				= new Size(320, 200);
			this.Name						= "CodeEditorForm";

			this.ResumeLayout(false);
		}

		#region ICodeEditorForm Members

		public string Caption
		{
			get
			{
				return this.Text;
			}
			set
			{
				this.Text		= value;
				UpdateEditorTop();
			}
		}

		public string CodeDescription
		{
			get
			{
				return lbCaption.Text;
			}
			set
			{
				lbCaption.Text	= value;
			}
		}

		public ICodeEditor Editor
		{
			get
			{
				return (ICodeEditor)editor;
			}
		}

		string ICodeEditorForm.HelpKeyword
		{
			get
			{
				return base.HelpKeyword;
			}
			set
			{
				base.HelpKeyword = value;
			}
		}

		private void btHelp_OnClick(object sender, EventArgs e)
		{
			ShowHelp();
		}

		DialogResult ICodeEditorForm.ShowDialog()
		{
			return base.ShowDialog();
		}
		#endregion
	}
}
