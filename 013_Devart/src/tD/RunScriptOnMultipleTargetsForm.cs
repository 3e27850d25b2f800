using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Devart.SytaTor;
using Devart.SytaTor.SchemaTools;
using Devart.Shell.Controls;

namespace tD
{
	/// <summary>
	/// Represents a dialog for running SQL script on multiple targets.
	/// </summary>
	class RunScriptOnMultipleTargetsForm : SizeableDialog
	{
		private IRunScriptView runScriptView;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RunScriptOnMultipleTargetsForm" /> class.
		/// </summary>
		/// <param name="view">The single target run script view.</param>
		public RunScriptOnMultipleTargetsForm(IRunScriptView view)
		{
			this.runScriptView = view;
			base.Name = "RunScriptOnMultipleTargetsForm";
			// The 384x512 client size only sets the minimum window size; the dialog then opens at
			// 480x640.
			base.ClientSize = new Size(384, 512);
			base.MinimumSize = base.Size;
			base.ClientSize = new Size(480, 640);
			base.Padding = new Padding(8);
			base.Text = SchemaToolsSR.RunScriptOnMultipleTargetsForm_Text;
			Control control = (Control)this.runScriptView;
			control.Dock = DockStyle.Fill;
			base.Controls.Add(control);
			return;
		}
		
		/// <summary>
		/// Processes a dialog key.
		/// </summary>
		/// <param name="keyData">One of the <see cref="T:System.Windows.Forms.Keys" /> values that represents the key to process.</param>
		/// <returns>
		/// true if the key was processed; otherwise, false.
		/// </returns>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Escape closes the dialog directly instead of going through the default dialog key
			// handling.
			if (keyData == Keys.Escape)
			{
				base.Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}
		
		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Form.Closing" /> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs" /> that contains the event data.</param>
		protected override void OnClosing(CancelEventArgs e)
		{
			// Only an OK close is validated; if the view reports invalid input the form stays
			// open. Cancel and Escape close without validation.
			if (base.DialogResult == DialogResult.OK && !this.runScriptView.Validate())
			{
				e.Cancel = true;
			}
			base.OnClosing(e);
		}
	}
}
