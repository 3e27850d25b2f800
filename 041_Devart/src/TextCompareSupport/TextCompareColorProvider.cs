/*
 * Supplies the text-compare view's colors from the current visual style. SetColors fills the color
 * table from skin colors and also writes two colors into the shared GdiPlusDiffPalette instance,
 * so every user of that palette sees the change. GetDocumentBackgroundColor reads back the
 * DocumentBackground entry, and RefreshColors exposes the protected UpdateColors to callers
 * outside the class.
 */
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using System.Collections.Generic;
using System.Drawing;
using Color = System.Drawing.Color;

namespace TextCompareSupport
{
	internal class TextCompareColorProvider : ColorProvider
	{
		public void RefreshColors()
		{
			base.UpdateColors();
		}

		public override Color GetDocumentBackgroundColor()
		{
			return base.GetColor(ColorIndex.DocumentBackground);
		}

		protected override void SetColors(Dictionary<ColorIndex, Color> colors)
		{
			IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
			// Without the visual style service nothing is added and the palette is left as it was.
			if (visualStyleService == null)
			{
				return;
			}
			((IDiffPalette)GdiPlusDiffPalette.Instance).SetColor(DiffPaletteColors.EmptySpace,
					visualStyleService.IsDark ? System.Drawing.Color.FromArgb(2, 70, 110) : System.Drawing.Color.FromArgb(190, 230, 250));
			
			((IDiffPalette)GdiPlusDiffPalette.Instance).SetColor(DiffPaletteColors.Info, visualStyleService.GetColor(SkinColors.InformationText));
			// Dictionary.Add throws if the passed table already holds one of these keys, so the
			// table must arrive without them.
			colors.Add(ColorIndex.PanelMargin, visualStyleService.GetColor(SkinColors.InformationText));
			colors.Add(ColorIndex.ContextNewNormal,  visualStyleService.GetColor(SkinColors.Margin));
			// This is the entry GetDocumentBackgroundColor returns.
			colors.Add(ColorIndex.DocumentBackground, visualStyleService.GetColor(SkinColors.EditorNormal));
			colors.Add(ColorIndex.KeywordBackground, visualStyleService.GetColor(SkinColors.DarkBorder));
			colors.Add(ColorIndex.PanelCaret,  visualStyleService.GetColor(SkinColors.Margin));
			colors.Add(ColorIndex.PanelScrollbar, visualStyleService.GetColor(SkinColors.LightBorder));
			colors.Add(ColorIndex.PanelStatus,  visualStyleService.GetColor(SkinColors.Margin));
			colors.Add(ColorIndex.PanelScrollThumbBorder, visualStyleService.GetColor(SkinColors.LightBorder));
			colors.Add(ColorIndex.SplitterFacingActive, visualStyleService.GetColor(SkinColors.BarItemLink));
			colors.Add(ColorIndex.SplitterFacingPassive, visualStyleService.GetColor(SkinColors.BarItemHoverLink));
			colors.Add(ColorIndex.MarginWarning, visualStyleService.GetColor(SkinColors.Margin));
			colors.Add(ColorIndex.SplitterFacingHilite, visualStyleService.GetColor(SkinColors.LightBorder));
			colors.Add(ColorIndex.SelectionInactiveText, visualStyleService.GetColor(SkinColors.Splitter));
			colors.Add(ColorIndex.SelectionInactiveBackground,  visualStyleService.GetColor(SkinColors.InformationText));
		}
	}
}
