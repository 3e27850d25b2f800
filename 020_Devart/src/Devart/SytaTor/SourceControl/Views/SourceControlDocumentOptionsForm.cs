using System.Windows.Forms;

namespace Devart.SytaTor.SourceControl
{
	/// <summary>
	/// The source control document's settings: the scripts folders and whether dependencies are
	/// included; OK writes them to <see cref="Options"/>.
	/// </summary>
	internal class SourceControlDocumentOptionsForm : Form
	{
		private readonly TextBox sourceFolder = new TextBox { Dock = DockStyle.Top };
		private readonly TextBox databaseFolder = new TextBox { Dock = DockStyle.Top };
		private readonly CheckBox includeDependencies = new CheckBox { Dock = DockStyle.Top, Text = "Include dependencies" };
		private ISourceControlOptions options;

		public SourceControlDocumentOptionsForm()
		{
			Text = "Source Control Settings";
			Width = 480; Height = 200;
			StartPosition = FormStartPosition.CenterParent;
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);
			// Docked to the top in reverse order of display.
			Controls.Add(includeDependencies);
			Controls.Add(databaseFolder);
			Controls.Add(new Label { Dock = DockStyle.Top, Text = "Database folder:" });
			Controls.Add(sourceFolder);
			Controls.Add(new Label { Dock = DockStyle.Top, Text = "Source folder:" });
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public ISourceControlOptions Options
		{
			get { return options; }
			set
			{
				options = value;
				sourceFolder.Text = value?.SourceFolderPath ?? "";
				databaseFolder.Text = value?.DatabaseFolderPath ?? "";
				includeDependencies.Checked = value != null && value.IncludeDependencies;
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.OK && options != null)
			{
				options.SourceFolderPath = sourceFolder.Text;
				options.DatabaseFolderPath = databaseFolder.Text;
				options.IncludeDependencies = includeDependencies.Checked;
			}
			base.OnFormClosing(e);
		}
	}
}
