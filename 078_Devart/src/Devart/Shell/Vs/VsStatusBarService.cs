/*
 * Passes text, colored text, line/column/character and progress calls on to the Visual Studio
 * status bar obtained from the service provider. The Animation bitmap is only stored; no code here
 * gives it to the status bar.
 */
using System;
using System.Drawing;
using Devart.Shell.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs {
	internal class VsStatusBarService : IStatusBarService {
		private IVsStatusbar statusbar;
		/// <summary>
		/// Progress passes this by ref on every call, so the status bar can keep its value between
		/// calls.
		/// </summary>
		private uint cookie;
		private Bitmap image;

		public VsStatusBarService(IVsServiceProvider serviceProvider) {
			if(serviceProvider == null) throw new ArgumentNullException("serviceProvider");
			statusbar = (IVsStatusbar)serviceProvider.GetService(typeof(SVsStatusbar));
		}

		public void SetText(string text) {
			statusbar.SetText(text);
		}

		public void SetText(string text, Color foreColor, Color backColor) {
			statusbar.SetColorText(text, ARGBtoXBGR(foreColor), ARGBtoXBGR(backColor));
		}

		/// <summary>
		/// Drops alpha and swaps the red and blue bytes into the Win32 COLORREF layout. ARGB
		/// 0xFF112233 gives B=0x11, G=0x2200, R=0x330000, sum 0x332211.
		/// </summary>
		private static uint ARGBtoXBGR(Color color) {
			uint bgr = (uint)color.ToArgb();

			// swap R and B
			uint B = (bgr & 0xFF0000) >> 16;
			uint G = (bgr & 0xFF00);
			uint R = (bgr & (0xFF)) << 16;
			return R + G + B;
		}

		public Bitmap Animation {
			get {
				return image;
			}
			set {
				image = value;
			}
		}

		public void SetLineColumnChar(int line, int column, int character) {
			object oline =line;
			object ocolumn =column;
			object ocharacter = character;

			statusbar.SetLineColChar(ref oline, ref ocolumn, ref ocharacter);
			statusbar.SetLineColChar(ref oline, ref ocolumn, ref ocharacter);
		}

		public void Progress(bool inProgress, string label, int complete, int total) {
			// Booleans are sent as 1 or 0; complete and total are cast to uint.
			statusbar.Progress(ref cookie, inProgress ? 1 : 0, label, (uint)complete,(uint)total);
		}

		public void Clear() {
			statusbar.Clear();
		}
	}
}
