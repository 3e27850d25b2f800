/*
 * Supplies diff view colors taken from the current visual style service. SetColors fills the color
 * table from skin colors. As a side effect it also sets the conflict and dark-background colors on
 * the shared GdiPlusDiffPalette instance. If the service is missing, neither the table nor the
 * palette is touched. GetDocumentBackgroundColor reads the Document entry, which comes from the
 * GreyBackground skin color.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace DiffColors
{
    internal class DiffColorProvider : ColorProvider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshColors()
        {
            // Calls the base refresh, so the diff colors can be rebuilt after the visual style
            // changes.
            UpdateColors();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Color GetDocumentBackgroundColor()
        {
            return GetColor(ColorIndex.Document);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SetColors(Dictionary<ColorIndex, Color> colors)
        {
            // GdiPlusDiffPalette.Instance is a single shared palette, so the two SetColor calls
            // below affect every user of it, not only this provider.
            IVisualStyleService visualStyleManager = ServiceManager.TryGetService<IVisualStyleService>();
            // Without the service, no entries are added, and the palette keeps whatever colors it
            // had before.
            if (visualStyleManager == null)
                return;

            ((IDiffPalette)GdiPlusDiffPalette.Instance).SetColor(DiffPaletteColors.Conflict, 
                visualStyleManager.IsDark ? Color.FromArgb(2, 70, 110) : Color.FromArgb(190, 230, 250));
            ((IDiffPalette)GdiPlusDiffPalette.Instance).SetColor(DiffPaletteColors.BackgroundDark, visualStyleManager.GetColor(SkinColors.BlackBlock));

            // Dictionary.Add throws on a duplicate key, so the dictionary passed in must not
            // already hold any of these indexes. Several indexes share one skin color: SelectItem,
            // for example, serves BlockAdd, both light add and remove colors, and the horizontal
            // line.
            colors.Add(ColorIndex.BlockAddLightColor, visualStyleManager.GetColor(SkinColors.BlackBlock));
            colors.Add(ColorIndex.BlockAdd, visualStyleManager.GetColor(SkinColors.SelectItem));
            colors.Add(ColorIndex.Document, visualStyleManager.GetColor(SkinColors.GreyBackground));
            colors.Add(ColorIndex.DifferenceBar, visualStyleManager.GetColor(SkinColors.SkinGreyTextColor));
            colors.Add(ColorIndex.LineAddLightColor, visualStyleManager.GetColor(SkinColors.SelectItem));
            colors.Add(ColorIndex.LineAdd, visualStyleManager.GetColor(SkinColors.GreySelectItem));
            colors.Add(ColorIndex.LineRemoveLightColor, visualStyleManager.GetColor(SkinColors.SelectItem));
            colors.Add(ColorIndex.LineRemove, visualStyleManager.GetColor(SkinColors.GreySelectItem));
            // Changed lines use RedItem for the light shade and GreenItem for the main one. Added
            // and removed lines use the same SelectItem and GreySelectItem pair.
            colors.Add(ColorIndex.LineChangeLightColor, visualStyleManager.GetColor(SkinColors.RedItem));
            colors.Add(ColorIndex.LineChange, visualStyleManager.GetColor(SkinColors.GreenItem));
            colors.Add(ColorIndex.HorisontalLine, visualStyleManager.GetColor(SkinColors.SelectItem));
            colors.Add(ColorIndex.VerticalLine, visualStyleManager.GetColor(SkinColors.GreySelectItem));
            colors.Add(ColorIndex.TextSelection, visualStyleManager.GetColor(SkinColors.SkinControlText));
            colors.Add(ColorIndex.Background, visualStyleManager.GetColor(SkinColors.BlackBlock));
        }
    }
}
