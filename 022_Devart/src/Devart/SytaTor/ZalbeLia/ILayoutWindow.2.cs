/*
 * Window contract: Shown and Resize events, a settable topmost flag, location and size, a
 * read-only offset, autosize, visibility and show mode, plus show-at-point and hide.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia
{
    public interface ILayoutWindow
	{
		event EventHandler Shown;
		event EventHandler Resize;

		bool TopMost { get; set; }
		Point Location { get; set; }
		Size Size { get; set; }
		int HorizontalOffset { get; }
		bool AutoSize { get; }
		bool Visible { get; }
		WindowShowMode ShowMode { get; }

		void ShowWindow(IWin32Window owner, Point location);
		void HideWindow();
	}
}
