using System.Collections.Generic;
using System.Windows.Forms;
using Devart.SytaTor.SourceControl.Presenters;

namespace Devart.SytaTor.SourceControl
{
	/// <summary>
	/// The dependency check shown before an operation: the dependent rows, each with its check
	/// mark; OK writes the marks back to the rows, Cancel leaves them.
	/// </summary>
	internal class CheckDependencyForm : Form
	{
		private readonly IList<ISourceControlItemViewModel> items;
		private readonly CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

		public CheckDependencyForm(IList<ISourceControlItemViewModel> items)
		{
			this.items = items;
			Text = "Dependencies";
			Width = 480; Height = 360;
			StartPosition = FormStartPosition.CenterParent;
			foreach (var item in items)
				list.Items.Add(item.Type + " " + (string.IsNullOrEmpty(item.Owner) ? "" : item.Owner + ".") + item.ObjectName + " (" + item.ChangeType + ")", item.Checked);
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);
			Controls.Add(list);
			Controls.Add(new Label { Dock = DockStyle.Top, Height = 36, Text = "The objects below depend on the selected ones. Checked objects are included in the operation." });
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.OK)
				for (int i = 0; i < items.Count; i++)
					items[i].Checked = list.GetItemChecked(i);
			base.OnFormClosing(e);
		}
	}
}
