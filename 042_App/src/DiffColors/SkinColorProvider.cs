/*
 * Supplies diff-view colors taken from the application's current visual style. SetColors reads the
 * visual style service, writes two entries on the shared GdiPlusDiffPalette instance, and fills
 * the color-index map that the base ColorProvider works from. GetDocumentBackgroundColor reads the
 * EditBackground entry back through base GetColor, and RefreshColors hands off to the base
 * UpdateColors.
 */
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace DiffColors
{
    internal class SkinColorProvider : ColorProvider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshColors()
        {
            base.UpdateColors();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Color GetDocumentBackgroundColor()
        {
            return base.GetColor(ColorIndex.EditBackground);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SetColors(Dictionary<ColorIndex, Color> h)
        {
            IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
            // Without the style service, the method returns before touching either the palette or
            // the map, so h stays exactly as it was passed in.
            if (visualStyleService == null)
            {
                return;
            }
            ((IDiffPalette)GdiPlusDiffPalette.Instance).SetColor(DiffPaletteColors.Background, (visualStyleService.IsDark ? Color.FromArgb(2, 70, 110) : Color.FromArgb(190, 230, 250)));
            ((IDiffPalette)GdiPlusDiffPalette.Instance).SetColor(DiffPaletteColors.CurrentLineBorder, visualStyleService.GetColor(SkinColors.Window));
            // Dictionary.Add throws ArgumentException on a duplicate key, so h must arrive without
            // any of these fourteen indexes. The palette writes above have already happened by the
            // time these Adds run.
            h.Add(ColorIndex.EditSelectionBackground, visualStyleService.GetColor(SkinColors.Window));
            h.Add(ColorIndex.EditSelection, visualStyleService.GetColor(SkinColors.CaptionText));
            h.Add(ColorIndex.EditBackground, visualStyleService.GetColor(SkinColors.Editor));
            h.Add(ColorIndex.EditUnChange, visualStyleService.GetColor(SkinColors.GrayText));
            // The left pane draws unchanged, changed and inserted lines in CaptionText, while the
            // right pane uses GreyBorder for unchanged, changed and empty lines. Only the Modify
            // pair uses different text colors (WindowText and ControlText).
            h.Add(ColorIndex.LeftEditUnChange, visualStyleService.GetColor(SkinColors.CaptionText));
            h.Add(ColorIndex.RightEditUnChange, visualStyleService.GetColor(SkinColors.GreyBorder));
            h.Add(ColorIndex.LeftEditChange, visualStyleService.GetColor(SkinColors.CaptionText));
            h.Add(ColorIndex.RightEditChange, visualStyleService.GetColor(SkinColors.GreyBorder));
            h.Add(ColorIndex.LeftEditModify, visualStyleService.GetColor(SkinColors.WindowText));
            h.Add(ColorIndex.RightEditModify, visualStyleService.GetColor(SkinColors.ControlText));
            h.Add(ColorIndex.LeftEditInsert, visualStyleService.GetColor(SkinColors.CaptionText));
            h.Add(ColorIndex.RightEditEmpty, visualStyleService.GetColor(SkinColors.GreyBorder));
            h.Add(ColorIndex.CurrentLineIndicator, visualStyleService.GetColor(SkinColors.Highlight));
            h.Add(ColorIndex.EditBackgroundHighlight, visualStyleService.GetColor(SkinColors.Window));
        }
    }
}
