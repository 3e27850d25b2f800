/*
 * Adapts a DevExpress horizontal scroll bar to IScrollBar: the interface's Scroll event and its
 * write-only range, value and step setters all forward to the base control, and Control returns
 * the scroll bar itself.
 */
using System.Windows.Forms;
using Devart.Diagram;

namespace B9
{
	internal class DiagramHScrollBar : DevExpress.XtraEditors.HScrollBar, IScrollBar
	{
		public Control Control
		{
			get { return this; }
		}

		event ScrollEventHandler IScrollBar.Scroll
		{
			add { base.Scroll += value; }
			remove { base.Scroll -= value; }
		}
		int IScrollBar.Minimum
		{
			set { base.Minimum = value; }
		}
		int IScrollBar.Maximum
		{
			set { base.Maximum = value; }
		}
		int IScrollBar.Value
		{
			set { base.Value = value; }
		}
		int IScrollBar.LargeChange
		{
			set { base.LargeChange = value; }
		}
		bool IScrollBar.Enabled
		{
			get { return Enabled; }
			set { Enabled = value; }
		}
	}
}
