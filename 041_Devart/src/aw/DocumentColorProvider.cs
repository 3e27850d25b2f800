/*
 * Fills the comparer's color table from the current visual style, mapping each ColorIndex to a
 * skin color. Plain, added, removed and changed text all take the window text color, and the
 * added, removed and changed backgrounds all share the highlight color.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.TextComparer;
using Devart.Shell.Compare;

namespace aw;

internal class DocumentColorProvider : ColorProvider
{
    public void RefreshColors()
    {
        UpdateColors();
    }

    public override Color GetDocumentBackgroundColor()
    {
        return GetColor(ColorIndex.Background);
    }

    protected override void SetColors(Dictionary<ColorIndex, Color> colors)
    {
        // Without the visual style service, the dictionary is left as passed and the shared
        // palette's border is not updated.
        if (Devart.Shell.ServiceManager.TryGetService<Devart.Shell.IVisualStyleService>() is not { } visualStyle)
        {
            return;
        }

        // A side effect outside the dictionary: the shared DiffPalette border takes the column
        // separator color, also used for Splitter and Border below.
        DiffPalette.Instance.SetColor(DiffPaletteColors.Border, visualStyle.GetColor(Devart.Shell.SkinColors.ColumnSeparator));
        // Dictionary.Add throws on a key already present, so the dictionary must arrive without
        // these keys.
        colors.Add(ColorIndex.Splitter, visualStyle.GetColor(Devart.Shell.SkinColors.ColumnSeparator));
        colors.Add(ColorIndex.Text, visualStyle.GetColor(Devart.Shell.SkinColors.WindowText));
        colors.Add(ColorIndex.Background, visualStyle.GetColor(Devart.Shell.SkinColors.Window));
        colors.Add(ColorIndex.Grid, visualStyle.GetColor(Devart.Shell.SkinColors.GridLine));
        colors.Add(ColorIndex.AddedText, visualStyle.GetColor(Devart.Shell.SkinColors.WindowText));
        colors.Add(ColorIndex.AddedBackground, visualStyle.GetColor(Devart.Shell.SkinColors.Highlight));
        colors.Add(ColorIndex.RemovedText, visualStyle.GetColor(Devart.Shell.SkinColors.WindowText));
        colors.Add(ColorIndex.RemovedBackground, visualStyle.GetColor(Devart.Shell.SkinColors.Highlight));
        colors.Add(ColorIndex.SelectedLineText, visualStyle.GetColor(Devart.Shell.SkinColors.HighlightText));
        colors.Add(ColorIndex.SelectedLineBorder, visualStyle.GetColor(Devart.Shell.SkinColors.WindowBottomLine));
        colors.Add(ColorIndex.ChangedText, visualStyle.GetColor(Devart.Shell.SkinColors.WindowText));
        colors.Add(ColorIndex.ChangedBackground, visualStyle.GetColor(Devart.Shell.SkinColors.Highlight));
        colors.Add(ColorIndex.Frame, visualStyle.GetColor(Devart.Shell.SkinColors.WindowFrame));
        colors.Add(ColorIndex.Border, visualStyle.GetColor(Devart.Shell.SkinColors.ColumnSeparator));
    }
}
