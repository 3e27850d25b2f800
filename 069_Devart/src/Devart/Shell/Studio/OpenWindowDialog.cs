/*
 * Hosts a WindowsView that fills a padded, resizable form, and passes on through Window whatever
 * window that view reports as selected.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using Devart.Shell.Common.Utils;

namespace Devart.Shell.Studio
{
	#region WindowsForm
	class OpenWindowDialog : XtraForm
	{
		public OpenWindowDialog()
		{
			// The layout must be built first so that View exists before Window can be read.
			// LocalizeNonDesignTimeControls then replaces the literal "Windows" title set during
			// layout.
			InitializeComponents();
			LocalizeNonDesignTimeControls();
		}

		public IWindow Window
		{
			get
			{
				// This delegates to the view's current selection each time, so it reflects the
				// latest grid selection change rather than a value captured once.
				return View.Window;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponents()
		{
			View = new WindowsView();
			SuspendLayout();
			// 
			// View
			// 
			View.Dock = DockStyle.Fill;
			View.Location = new Point(0, 0);
			View.MinimumSize = new Size(400, 200);
			View.Name = "View";
			View.Size = new Size(584, 311);
			View.TabIndex = 0;
			// 
			// WindowsForm
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(584, 311);
			Padding = new Padding(8);
			Controls.Add(View);
			// The form's 600x350 minimum is larger than the view's 400x200 minimum plus 8 pixels
			// of padding on each side, so the form's limit is the one that takes effect.
			this.MinimumSize = new Size(600, 350);
			Name = "OpenWindowDialog";
			ShowIcon = false;
			Text = "Windows";
			ResumeLayout(false);
		}

		private void LocalizeNonDesignTimeControls()
		{
			this.Text = ShellRes.WindowsForm_this_Text;
		}

		#region Fields

		private System.ComponentModel.IContainer components;
		private WindowsView View;
		#endregion
	}
	#endregion
}
