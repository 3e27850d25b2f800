using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Devart.LinqInsight.VSPackage.UI
{
	/// <summary>
	/// The LINQ Interactive window's content: the query's code, its rows and a message line.
	/// </summary>
	internal sealed class QueryResultView : UserControl
	{
		private readonly TextBox code = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Top, Height = 120, ScrollBars = ScrollBars.Both };
		private readonly ListBox rows = new ListBox { Dock = DockStyle.Fill };
		private readonly Label message = new Label { Dock = DockStyle.Bottom, AutoSize = false, Height = 40 };

		internal QueryResultView()
		{
			Controls.Add(rows);
			Controls.Add(code);
			Controls.Add(message);
		}

		internal void ShowResult(string queryCode, IEnumerable<object> values, string text)
		{
			code.Text = queryCode ?? string.Empty;
			rows.Items.Clear();
			if (values != null)
				rows.Items.AddRange(values.Select(v => v ?? "null").ToArray());
			message.Text = text ?? string.Empty;
		}
	}
}
