/*
 * Hosts a supplied control in a resizable dialog. The constructor builds the form and then
 * replaces the designer title with a localized one. AddContent docks the control and sizes the
 * window around it. Escape closes the dialog.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor.UI;
using Devart.Shell.Controls;
using Devart.SytaTor;
using System.Runtime.CompilerServices;

namespace RunScriptDialogs
{
	internal class RunScriptDialog : SizeableDialog
	{
		private IContainer components;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RunScriptDialog()
		{
			this.InitializeComponent();
			// This must follow InitializeComponent so the resource title overrides the fixed
			// designer text.
			this.LocalizeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddContent(Control c)
		{
			c.Dock = DockStyle.Fill;
			// The extra 16 pixels cover the 8-pixel padding on each side. A 400x300 control gives
			// a 416x316 client area.
			this.ClientSize = c.Size + new Size(16, 16);
			// This is set after the resize so the window cannot shrink below the size that fits
			// the content.
			base.MinimumSize = base.Size;
			base.Controls.Add(c);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LocalizeComponent()
		{
			this.Text = SchemaToolsRes.RunScriptOnMultipleTargetsForm_this_Text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool ProcessDialogKey(Keys keyData)
		{
			bool flag;
			// Other keys get the base dialog handling. Escape is consumed here and reported as
			// handled.
			if (keyData != Keys.Escape)
			{
				flag = base.ProcessDialogKey(keyData);
			}
			else
			{
				this.Close();
				flag = true;
			}
			return flag;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			// 
			// RunScriptOnMultipleTargets
			// 

			this.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(284, 261);
			this.Name = "RunScriptOnMultipleTargets";
			this.Padding = new Padding(8);
			this.Text = "Run Script On Multiple Targets";
			this.ResumeLayout(false);
		}
	}
}
