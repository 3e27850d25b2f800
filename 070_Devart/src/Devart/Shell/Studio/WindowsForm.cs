/*
 * Dialog form that hosts a WindowsView filling its client area and exposes the window the view
 * chose to activate.
 */
using DevExpress.XtraEditors;

namespace Devart.Shell.Studio
{
	class WindowsForm : XtraForm
	{
		public WindowsForm()
		{
			InitializeComponent();

			// Runs after InitializeComponent so the localized title replaces the designer's
			// default text.
			InitializeStrings();
		}

		public IWindow WindowToActivate
		{
			get { return view.WindowToActivate; }
		}

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.view = new Devart.Shell.Studio.WindowsView();
			this.SuspendLayout();
			// 
			// View
			// 
			this.view.Dock = System.Windows.Forms.DockStyle.Fill;
			this.view.Location = new System.Drawing.Point(0, 0);
			this.view.MinimumSize = new System.Drawing.Size(400, 200);
			this.view.Name = "View";
			this.view.Size = new System.Drawing.Size(584, 311);
			this.view.TabIndex = 0;
			// 
			// OpenWindowDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(584, 311);
			this.Padding = new System.Windows.Forms.Padding(8);
			this.Controls.Add(view);
			this.MinimumSize = new System.Drawing.Size(600, 350);
			this.Name = "OpenWindowDialog";
			this.ShowIcon = false;
			this.Text = "Windows";
			this.ResumeLayout(false);
		}
		#endregion

		private System.ComponentModel.IContainer components;
		private WindowsView view;

		private void InitializeStrings()
		{
			this.Text = ShellRes.WindowsForm_this_Text;
		}
	}
}
