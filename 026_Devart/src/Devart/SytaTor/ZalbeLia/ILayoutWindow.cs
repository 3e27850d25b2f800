using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents the interface layout for a window.
	/// </summary>
	public interface ILayoutWindow
	{
		/// <summary>
		/// Occurs after the window has been shown.
		/// </summary>
		event EventHandler Shown;

		/// <summary>
		/// Occurs after the window has been resized.
		/// </summary>
		event EventHandler Resize;

		/// <summary>
		/// Gets a flag displaying whether Form controlled is to autosize.
		/// </summary>
		bool AutoSize { get; }

		/// <summary>
		/// Gets a flag displaying whether Form controlled is visible.
		/// </summary>
		bool Visible { get; }

		/// <summary>
		/// Gets a WindowShowMode of a Form conrolled.
		/// </summary>
		WindowShowMode ShowMode { get; }

		/// <summary>
		/// Gets or sets a flag displaying whether Form controlled is set to be Topmost.
		/// </summary>
		bool TopMost { get; set; }

		/// <summary>
		/// Gets or sets a location of a Form controlled.
		/// </summary>
		Point Location { get; set; }

		/// <summary>
		/// Gets or sets a size of a Form controlled.
		/// </summary>
		Size Size { get; set; }

		/// <summary>
		/// Gets a horisontal offset.
		/// </summary>
		int HorizontalOffset { get; }

		/// <summary>
		/// Shows the window.
		/// </summary>
		void ShowWindow(IWin32Window owner, Point location);

		/// <summary>
		/// Hides the window.
		/// </summary>
		void HideWindow();
	}
}
