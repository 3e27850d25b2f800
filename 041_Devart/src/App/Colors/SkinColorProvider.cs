/*
 * Takes the text-compare editor's colors from the current visual style. RefreshColors asks the
 * base ColorProvider to UpdateColors. SetColors fills the given dictionary with skin colors and
 * also sets colors on the shared GdiPlusDiffPalette, so both the editor colors and the diff
 * palette follow the active theme. GetDocumentBackgroundColor reads back the EditorBackground
 * entry.
 */
using System.Runtime.CompilerServices;
using System.Drawing;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Shell;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Common;


namespace App.Colors
{
	internal class SkinColorProvider : ColorProvider
	{
		/// <summary>
		/// Reloads color configuration.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RefreshColors()
		{
			this.UpdateColors();
		}

		/// <summary>
		/// Retrieves document background color.
		/// </summary>
		/// <returns>A valid instance of the <see cref="Color"/>.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Color GetDocumentBackgroundColor()
		{
			// Gives whatever the base provider holds for EditorBackground, which is the skin
			// Background color once SetColors has filled it.
			return this.GetColor(ColorIndex.EditorBackground);
		}

		/// <summary>
		/// Sets the colors configuration.
		/// </summary>
		/// <param name="colors">A valid instance of the <see cref="System.Collections.Generic.Dictionary"/>.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void SetColors(System.Collections.Generic.Dictionary<ColorIndex, System.Drawing.Color> colors)
		{
			IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
			// With no visual style service, nothing is added and the palette is left untouched, so
			// the dictionary stays as passed in.
			if (visualStyleService == null)
			{
				return;
			}

			// Dark themes get a deep blue (2, 70, 110) for changed blocks and light themes a pale
			// blue (190, 230, 250). The palette is a shared instance, so this changes every user
			// of GdiPlusDiffPalette.Instance.
			if (visualStyleService.IsDark)
				((IDiffPalette)GdiPlusDiffPalette.Instance).SetColor(DiffPaletteColors.Changed, Color.FromArgb(2, 70, 110));
			else
				((IDiffPalette)GdiPlusDiffPalette.Instance).SetColor(DiffPaletteColors.Changed, Color.FromArgb(190, 230, 250));

			((IDiffPalette)GdiPlusDiffPalette.Instance).SetColor(DiffPaletteColors.Border, visualStyleService.GetColor(SkinColors.GridBorder));

			// Dictionary.Add throws if a key is already present, so the incoming dictionary must
			// not already hold any of these indices. Several indices reuse one skin color:
			// GridBorder for lines and borders, WindowText for foregrounds, Highlight for their
			// backgrounds.
			colors.Add(ColorIndex.EditorDividerLine, visualStyleService.GetColor(SkinColors.GridBorder));
			colors.Add(ColorIndex.EditorComparisonDifferenceLine, visualStyleService.GetColor(SkinColors.WindowText));
			colors.Add(ColorIndex.EditorBackground, visualStyleService.GetColor(SkinColors.Background));
			colors.Add(ColorIndex.ThumbWindow, visualStyleService.GetColor(SkinColors.Highlight2));
			colors.Add(ColorIndex.EditorComparisonIcon, visualStyleService.GetColor(SkinColors.WindowText));
			colors.Add(ColorIndex.EditorComparisonIconBackground, visualStyleService.GetColor(SkinColors.Highlight));
			colors.Add(ColorIndex.EditorIndication, visualStyleService.GetColor(SkinColors.WindowText));
			colors.Add(ColorIndex.EditorIndicationBackground, visualStyleService.GetColor(SkinColors.Highlight));
			colors.Add(ColorIndex.EditorInlineComparisonDifference, visualStyleService.GetColor(SkinColors.Panel));
			colors.Add(ColorIndex.EditorInlineComparisonDifferenceBackground, visualStyleService.GetColor(SkinColors.GridLine));
			colors.Add(ColorIndex.EditorItemSelected, visualStyleService.GetColor(SkinColors.WindowText));
			colors.Add(ColorIndex.EditorItemSelectedBackground, visualStyleService.GetColor(SkinColors.Highlight));
			colors.Add(ColorIndex.ThumbWindowBackground, visualStyleService.GetColor(SkinColors.ThumbWindowBackground));
			colors.Add(ColorIndex.ThumbWindowBorder, visualStyleService.GetColor(SkinColors.GridBorder));
		}
	}
}
