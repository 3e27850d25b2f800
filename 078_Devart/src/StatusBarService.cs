/*
 * Forwards status-bar requests to the shell's IVsStatusbar, which is fetched once in the
 * constructor; text, colored text, caret position, progress and clearing all go straight through
 * it, and the cookie field carries the progress-bar identity between Progress calls.
 */
using System;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.Shell.Interop;

class StatusBarService: IStatusBarService
{
	private IVsStatusbar vsStatusbar;
	private uint cookie;
	private Bitmap animation;

	public StatusBarService(IVsServiceProvider serviceProvider)
	{
		if (serviceProvider == null)
		{
			throw new ArgumentNullException("serviceProvider");
		}

		this.vsStatusbar = (IVsStatusbar)serviceProvider.GetService(typeof(SVsStatusbar));
	}

	#region IStatusBarService Members

	public void SetText(string text)
	{
		this.vsStatusbar.SetText(text);
	}

	public void SetText(string text, bool highLight)
	{
		if (!highLight)
		{
			this.SetText(text);
		}
		else
		{
			uint foreground = ColorToHex(SystemColors.HighlightText);
			uint background = ColorToHex(SystemColors.Highlight);
			this.vsStatusbar.SetColorText(text, foreground, background);
		}
	}

	/// <summary>
	/// Reorders the ARGB value into the 0x00BBGGRR layout that SetColorText takes: for example
	/// 0xFF112233 (red 0x11, green 0x22, blue 0x33) becomes 0x00332211, and alpha is dropped.
	/// </summary>
	private static uint ColorToHex(Color color)
	{
		int argb = color.ToArgb();
		uint bgr = (uint)(((argb & 0x00FF0000) & 0xff0000) >> 16) | (uint)(argb & 0xff00) | (uint)((argb & 0xff) << 16);
		return bgr;
	}

	public Bitmap Animation
	{
		get { return this.animation; }
		set { this.animation = value; }
	}

	public void SetLineColumnChar(int line, int column, int character)
	{
		object lineObj = line;
		object columnObj = column;
		object characterObj = character;
		this.vsStatusbar.SetLineColChar(ref lineObj, ref columnObj, ref characterObj);
		this.vsStatusbar.SetLineColChar(ref lineObj, ref columnObj, ref characterObj);
	}

	public void Progress(bool inProgress, string label, int complete, int total)
	{
		// The cookie is passed by reference, so the shell can assign it on the first call and
		// recognize the same progress bar on later ones.
		vsStatusbar.Progress(ref this.cookie, inProgress ? 1 : 0, label, (uint)complete, (uint)total);
	}

	public void Clear()
	{
		this.vsStatusbar.Clear();
	}

	#endregion
}
