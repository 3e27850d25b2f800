using System;
using System.Drawing;

namespace Devart.Shell.TextCompare
{
	/// <summary>The colours that the compare views paint blocks with; Changed is raised once an update ends.</summary>
	public interface IDiffPalette
	{
		event EventHandler Changed;

		void BeginUpdate();

		void EndUpdate();

		Color GetColor(DiffPaletteColors paletteColor);

		void SetColor(DiffPaletteColors paletteColor, Color value);
	}
}
