/*
 * Background and foreground colours for one theme element, which is also disposable and skinnable.
 */
using Devart.Shell;
using System;
using System.Drawing;

namespace Devart.SytaTor.Diagram.Theme
{
	public interface IThemeElement : IDisposable, ISkinable
	{
		Color BackColor { get; }

		Color ForeColor { get; }
	}
}
