/*
 * Supplies a diagram's font and its background, foreground, grid, selection and shadow styling,
 * and looks up per-element theme entries by name or by type.
 */
using System;
using System.Drawing;

namespace Devart.SytaTor.Diagram.Theme
{
	public interface IDiagramTheme
	{
		Font Font { get; }

		Color BackColor { get; }

		Color ForeColor { get; }

		Color GridColor { get; }

		Color SelectionBackColor { get; }

		Color SelectionBorderColor { get; }

		float SelectionBorderWidth { get; }

		Color ShadowColor { get; }

		IThemeElement GetElement(string name);

		IThemeElement GetElement(Type type);
	}
}
