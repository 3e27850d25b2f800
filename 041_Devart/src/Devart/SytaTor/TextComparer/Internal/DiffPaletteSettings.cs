/*
 * Copies diff colours from the InternaltextCompareControl option group into two palettes.
 * DiffPalette gets the colours as read, and MapDiffPalette gets reduced-luminosity variants or
 * separate scroll colours. The single instance subscribes to option changes when it is created,
 * reloads whenever that group changes, and then raises PaletteChanged.
 */
using System;
using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer.Internal;

internal class DiffPaletteSettings
{
	public static DiffPaletteSettings Instance => instance;

	private DiffPaletteSettings()
	{
		ServiceManager.Options.OptionsChanged += OnOptionsChanged;
	}

	private void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
	{
		// The double negation is a plain equality test on the group id.
		if (!(e.OptionGroupId != "InternaltextCompareControl"))
		{
			LoadColors();
		}
	}

	public void LoadColors()
	{
		string optionGroupId = "InternaltextCompareControl";
		// If the option group is missing, nothing is loaded and PaletteChanged is not raised.
		if (ServiceManager.Options.GetOptionGroup(optionGroupId) == null)
		{
			return;
		}
		IDiffPalette palette = DiffPalette.Instance;
		IDiffPalette mapPalette = MapDiffPalette.Instance;
		// An empty stored colour falls back to the option's default value.
		Color color = ServiceManager.Options.GetValue<Color>(optionGroupId, "ColorRemovedBlockHighlight");
		if (color.IsEmpty)
		{
			color = (Color)ServiceManager.Options.GetDefaultValue(optionGroupId, "ColorRemovedBlockHighlight");
		}
		// The removed-block colour highlights modified target blocks, and the added-block colour
		// highlights modified source blocks.
		palette.SetColor(DiffPaletteColors.ModifiedTargetBlockHighlight, color);
		mapPalette.SetColor(DiffPaletteColors.ModifiedTargetBlockHighlight, color.ReduceLuminosity());
		color = ServiceManager.Options.GetValue<Color>(optionGroupId, "ColorAddedBlockHighlight");
		if (color.IsEmpty)
		{
			color = (Color)ServiceManager.Options.GetDefaultValue(optionGroupId, "ColorAddedBlockHighlight");
		}
		palette.SetColor(DiffPaletteColors.ModifiedSourceBlockHighlight, color);
		mapPalette.SetColor(DiffPaletteColors.ModifiedSourceBlockHighlight, color.ReduceLuminosity());
		color = ServiceManager.Options.GetValue<Color>(optionGroupId, "ColorAddedLine");
		if (color.IsEmpty)
		{
			color = (Color)ServiceManager.Options.GetDefaultValue(optionGroupId, "ColorAddedLine");
		}
		palette.SetColor(DiffPaletteColors.OnlyInSourceBlock, color);
		palette.SetColor(DiffPaletteColors.ModifiedSourceBlock, color);
		// Scroll colours go to the map palette as read, with no default fallback and no luminosity
		// change.
		color = ServiceManager.Options.GetValue<Color>(optionGroupId, "ColorScrollAddedLine");
		mapPalette.SetColor(DiffPaletteColors.OnlyInSourceBlock, color);
		mapPalette.SetColor(DiffPaletteColors.ModifiedSourceBlock, color);
		color = ServiceManager.Options.GetValue<Color>(optionGroupId, "ColorRemovedLine");
		if (color.IsEmpty)
		{
			color = (Color)ServiceManager.Options.GetDefaultValue(optionGroupId, "ColorRemovedLine");
		}
		palette.SetColor(DiffPaletteColors.OnlyInTargetBlock, color);
		palette.SetColor(DiffPaletteColors.ModifiedTargetBlock, color);
		color = ServiceManager.Options.GetValue<Color>(optionGroupId, "ColorScrollRemovedLine");
		mapPalette.SetColor(DiffPaletteColors.OnlyInTargetBlock, color);
		mapPalette.SetColor(DiffPaletteColors.ModifiedTargetBlock, color);
		color = ServiceManager.Options.GetValue<Color>(optionGroupId, "ColorSelectedLine");
		if (color.IsEmpty)
		{
			color = (Color)ServiceManager.Options.GetDefaultValue(optionGroupId, "ColorSelectedLine");
		}
		palette.SetColor(DiffPaletteColors.SelectionLine, color);
		mapPalette.SetColor(DiffPaletteColors.SelectionLine, color.ReduceLuminosity());
		OnPaletteChanged();
	}

	private void OnPaletteChanged()
	{
		this.PaletteChanged?.Invoke(this, EventArgs.Empty);
	}

	/// <summary>
	/// PaletteChanged is a public delegate field, so subscribers attach with += and are called with
	/// this instance and EventArgs.Empty.
	/// </summary>
	public EventHandler PaletteChanged;

	/// <summary>
	/// Created during static initialisation, which also hooks the options event.
	/// </summary>
	private static readonly DiffPaletteSettings instance = new DiffPaletteSettings();
}
