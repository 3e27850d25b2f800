/*
 * Form that hosts an OpenWindowView filling its client area. GetWindow passes straight through to
 * that view.
 */
using System.ComponentModel;

using Devart.Shell.Common;

using DevExpress.XtraEditors;

namespace Devart.Shell.Studio
{
	class OpenWindowDialog : XtraForm
	{
		private IContainer components;
		private OpenWindowView _mainView;
		
		public IWindow GetWindow()
		{
			return _mainView.GetWindow();
		}
		
		public OpenWindowDialog()
		{
			InitializeComponent();
			
			// Runs after InitializeComponent so the localized caption replaces the designer's
			// "Windows" text.
			ApplyResources();
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			this._mainView = new OpenWindowView();
			this.SuspendLayout();
			// 
			// View
			// 
			this._mainView.Dock = System.Windows.Forms.DockStyle.Fill;
			this._mainView.Location = new System.Drawing.Point(0, 0);
			this._mainView.MinimumSize = new System.Drawing.Size(400, 200);
			this._mainView.Name = "View";
			this._mainView.Size = new System.Drawing.Size(584, 311);
			this._mainView.TabIndex = 0;
			// 
			// OpenWindowDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(584, 311);
			this.Padding = new System.Windows.Forms.Padding(8);
			this.Controls.Add(this._mainView);
			this.MinimumSize = new System.Drawing.Size(600, 350);
			this.Name = "OpenWindowDialog";
			this.ShowIcon = false;
			this.Text = "Windows";
			this.ResumeLayout(false);
		}
		
		private void ApplyResources()
		{
			this.Text = ShellRes.WindowsForm_this_Text;
		}
		
	}
}
