/*
 * Keeps the diff color palettes in step with the user's compare options. A single shared instance
 * subscribes to option changes and rebuilds both palettes when the compare control's option group
 * changes. Refresh reads each stored color and falls back to the group default when the stored
 * color is empty. It writes the color to the main palette and a reduced-luminosity copy to the map
 * palette. It then raises DiffPaletteChanged.
 */
using System;
using System.Drawing;

namespace Devart.SytaTor.TextComparer
{
  #region DiffPaletteUpdater
  internal class DiffPaletteUpdater
  {
    /// <summary>
    /// Created when the type is first used, so the constructor subscribes to option changes only
    /// once.
    /// </summary>
    private static readonly DiffPaletteUpdater instance = new DiffPaletteUpdater();

    public static DiffPaletteUpdater Instance
    {
      get { return instance; }
    }

    private DiffPaletteUpdater()
    {      
      Devart.Shell.ServiceManager.Options.OptionsChanged += delegate(Object _sender, Devart.Shell.OptionsChangedEventArgs _e)
      {
        if (_e.OptionGroupId == "InternaltextCompareControl")
          Refresh();
      };
    }

    public void Refresh()
    {
      string optionNodeName = "InternaltextCompareControl";
      // Without this option group nothing is changed and DiffPaletteChanged is not raised.
      if (Devart.Shell.ServiceManager.Options.GetOptionGroup(optionNodeName) == null)
        return;
      IDiffPalette instance = DiffPalette.Instance;
      MapDiffPalette mapPalette = MapDiffPalette.Instance;
      Color color = Devart.Shell.ServiceManager.Options.GetValue<Color>(optionNodeName, "ColorRemovedBlockHighlight");
      // An empty stored color falls back to the group's default value before it is used.
      if (color.IsEmpty)
        color = (Color)Devart.Shell.ServiceManager.Options.GetDefaultValue(optionNodeName, "ColorRemovedBlockHighlight");
      instance.SetColor(DiffPaletteColors.ModifiedTargetBlockHighlight, color);
      (mapPalette as IDiffPalette).SetColor(DiffPaletteColors.ModifiedTargetBlockHighlight, color.ReduceLuminosity());
      color = Devart.Shell.ServiceManager.Options.GetValue<Color>(optionNodeName, "ColorAddedBlockHighlight");
      if (color.IsEmpty)
        color = (Color)Devart.Shell.ServiceManager.Options.GetDefaultValue(optionNodeName, "ColorAddedBlockHighlight");
      instance.SetColor(DiffPaletteColors.ModifiedSourceBlockHighlight, color);
      (mapPalette as IDiffPalette).SetColor(DiffPaletteColors.ModifiedSourceBlockHighlight, color.ReduceLuminosity());
      color = Devart.Shell.ServiceManager.Options.GetValue<Color>(optionNodeName, "ColorAddedLine");
      if (color.IsEmpty)
        color = (Color)Devart.Shell.ServiceManager.Options.GetDefaultValue(optionNodeName, "ColorAddedLine");
      instance.SetColor(DiffPaletteColors.OnlyInSourceBlock, color);
      instance.SetColor(DiffPaletteColors.ModifiedSourceBlock, color);
      // The scroll colors go only to the map palette, as read, with no default fallback and no
      // luminosity change.
      color = Devart.Shell.ServiceManager.Options.GetValue<Color>(optionNodeName, "ColorScrollAddedLine");
      (mapPalette as IDiffPalette).SetColor(DiffPaletteColors.OnlyInSourceBlock, color);
      (mapPalette as IDiffPalette).SetColor(DiffPaletteColors.ModifiedSourceBlock, color);
      color = Devart.Shell.ServiceManager.Options.GetValue<Color>(optionNodeName, "ColorRemovedLine");
      if (color.IsEmpty)
        color = (Color)Devart.Shell.ServiceManager.Options.GetDefaultValue(optionNodeName, "ColorRemovedLine");
      instance.SetColor(DiffPaletteColors.OnlyInTargetBlock, color);
      instance.SetColor(DiffPaletteColors.ModifiedTargetBlock, color);
      color = Devart.Shell.ServiceManager.Options.GetValue<Color>(optionNodeName, "ColorScrollRemovedLine");
      (mapPalette as IDiffPalette).SetColor(DiffPaletteColors.OnlyInTargetBlock, color);
      (mapPalette as IDiffPalette).SetColor(DiffPaletteColors.ModifiedTargetBlock, color);
      color = Devart.Shell.ServiceManager.Options.GetValue<Color>(optionNodeName, "ColorSelectedLine");
      if (color.IsEmpty)
        color = (Color)Devart.Shell.ServiceManager.Options.GetDefaultValue(optionNodeName, "ColorSelectedLine");
      instance.SetColor(DiffPaletteColors.SelectionLine, color);
      (mapPalette as IDiffPalette).SetColor(DiffPaletteColors.SelectionLine, color.ReduceLuminosity());
      // Raised only after every entry is set, so listeners see a complete palette.
      OnDiffPaletteChanged();
    }

    #region DiffPaletteChanged event
    public EventHandler DiffPaletteChanged;

    void OnDiffPaletteChanged()
    {
      if (this.DiffPaletteChanged != null)
        DiffPaletteChanged(this, EventArgs.Empty);
    }
    #endregion
  }
  #endregion
}
