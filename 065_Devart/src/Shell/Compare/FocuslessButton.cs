/*
 * Button that never takes input focus: each incoming message clears the Selectable style, and
 * WM_SETFOCUS is dropped before the base handler sees it. Its own MouseClick event is raised from
 * OnClick.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Message = System.Windows.Forms.Message;

namespace Devart.Shell.Compare
{
	public class FocuslessButton : FixedButton
	{
		private const int WM_SETFOCUS = 0x0007;

		public new event EventHandler MouseClick;

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (MouseClick != null)
			{
				MouseClick(this, EventArgs.Empty);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void WndProc(ref Message m)
		{
			if (GetStyle(ControlStyles.Selectable))
			{
				SetStyle(ControlStyles.Selectable, false);
			}

			// Returning here keeps the base class from handling the focus message at all.
			if (m.Msg == WM_SETFOCUS)
			{
				return;
			}

			base.WndProc(ref m);
		}
	}
}
