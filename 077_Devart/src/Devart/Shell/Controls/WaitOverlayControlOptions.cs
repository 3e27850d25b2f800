using System.Drawing;

namespace Devart.Shell.Controls
{
	/// <summary>
	/// Wait overlay options.
	/// </summary>
	internal class WaitOverlayControlOptions
	{
		/// <summary>
		/// The backcolor of the wait overlay.
		/// </summary>
		public Color BackColor { get; set; }

		/// <summary>
		/// Opacity when fading out background.
		/// </summary>
		public double Opacity { get; set; }
	}
}
