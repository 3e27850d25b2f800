/*
 * Forwards status-bar text, colors, caret position and progress to the Visual Studio status bar
 * obtained in the constructor. Highlighted text uses the system highlight colors converted to the
 * bar's byte order. The Animation bitmap is only stored and read back; it never reaches the bar.
 */
using System;
using System.Drawing;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell;

namespace Devart.Shell.Vs
{
	internal class StatusBarService : IStatusBarService
	{
		private IVsStatusbar statusBar;

		/// <summary>
		/// Progress cookie shared by every Progress call, so successive calls update the same
		/// progress indicator.
		/// </summary>
		private uint dwCookie;

		private Bitmap animation;

		#region Constructors and Destructors

		public StatusBarService(IVsServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");

			statusBar = (IVsStatusbar)((IServiceProvider)serviceProvider).GetService(typeof(SVsStatusbar));
		}

		#endregion

		#region IStatusBarService Members

		public void SetText(string text)
		{
			statusBar.SetText(text);
		}

		public void SetText(string text, bool highlight)
		{
			if (!highlight)
				SetText(text);
			else
				statusBar.SetColorText(text, ConvertToBGR(SystemColors.HighlightText),
					ConvertToBGR(SystemColors.Highlight));
		}

		/// <summary>
		/// Swaps the red and blue bytes and drops alpha. For example, ARGB 0xFF112233 gives r 0x11,
		/// g 0x2200 and b 0x330000, combined as 0x332211.
		/// </summary>
		private static uint ConvertToBGR(Color color)
		{
			int code = color.ToArgb();
			uint r = (uint)((code & 0x00FF0000) >> 16);
			uint g = (uint)(code & 0x0000FF00);
			uint b = (uint)((code & 0x000000FF) << 16);
			return (uint)(r | g | b);
		}

		public Bitmap Animation
		{
			get { return animation; }
			set
			{
				animation = value;
			}
		}

		public void SetLineColumnChar(int line, int pos, int chr)
		{
			object objLine = line;
			object objPos = pos;
			object objChr = chr;

			statusBar.SetLineColChar(ref objLine, ref objPos, ref objChr);
			statusBar.SetLineColChar(ref objLine, ref objPos, ref objChr);
		}

		public void Progress(bool inProgress, string label, int value, int maximum)
		{
			// A nonzero second argument shows progress and zero clears it; value and maximum are
			// passed as unsigned.
			statusBar.Progress(ref dwCookie, inProgress ? (int)1 : (int)0, label,
				(uint)value, (uint)maximum);
		}

		public void Clear()
		{
			statusBar.Clear();
		}

		#endregion

		// IService: the host's status bar is released with the host; there is nothing to give back.
		public void Unload()
		{
		}
	}
}
