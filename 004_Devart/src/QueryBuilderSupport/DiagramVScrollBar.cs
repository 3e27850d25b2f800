using System.Windows.Forms;
using Devart.Diagram;
using DevExpress.XtraEditors;
using VScrollBar = DevExpress.XtraEditors.VScrollBar;
using IScrollBar = Devart.Diagram.IScrollBar;

namespace QueryBuilderSupport;

/// <summary>
/// Adapts the XtraEditors vertical bar to the diagram's IScrollBar. Members only forward to the
/// base bar.
/// </summary>
internal class DiagramVScrollBar : VScrollBar, IScrollBar
{
	public Control Control
	{
		get
		{
			return this;
		}
	}

	event ScrollEventHandler IScrollBar.Scroll
	{
		add
		{
			base.Scroll += value;
		}
		remove
		{
			base.Scroll -= value;
		}
	}

	int IScrollBar.Minimum
	{
		set
		{
			base.Minimum = value;
		}
	}

	int IScrollBar.Maximum
	{
		set
		{
			base.Maximum = value;
		}
	}

	/// <summary>
	/// Windows Forms throws if the value lies outside Minimum..Maximum, so callers must set the
	/// range first.
	/// </summary>
	int IScrollBar.Value
	{
		set
		{
			base.Value = value;
		}
	}

	int IScrollBar.LargeChange
	{
		set
		{
			base.LargeChange = value;
		}
	}

	bool IScrollBar.Enabled
	{
		get
		{
			return base.Enabled;
		}
		set
		{
			base.Enabled = value;
		}
	}
}
