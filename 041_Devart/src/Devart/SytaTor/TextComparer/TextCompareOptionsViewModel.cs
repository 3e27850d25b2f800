/*
 * Holds five optional comparison colours for an options page, storing only values that differ from
 * the option group's defaults. Load must come first: it keeps the group whose defaults every
 * getter, setter and IsDefault check consults, copies the stored values in, then raises change
 * notifications for all five. Save writes the effective colours back, and the Reset methods drop
 * overrides so the getters fall back to the defaults.
 */
using System.Drawing;
using Devart.ComponentModel.MVVM;
using Devart.Shell;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.TextComparer
{
	public class TextCompareOptionsViewModel : ViewModelBase
	{
		/// <summary>
		/// A null field means "use the default": the getter returns the group's default for the
		/// key, and the setter stores null when given exactly that default. Example: if loading
		/// yields the default colour, the field stays null and reading the property still returns
		/// that colour. Before Load, both sides read null. The other four properties follow the
		/// same pattern with their own keys.
		/// </summary>
		public Color? RemovedLineColor
		{
			get => _removedLineColor ?? Set?.GetDefaultValue<Color>("ColorRemovedLine");
			set => SetPropertyValue(ref _removedLineColor, value == Set?.GetDefaultValue<Color>("ColorRemovedLine") ? null : value, null, nameof(RemovedLineColor));
		}

		public Color? AddedLineColor
		{
			get => _addedLineColor ?? Set?.GetDefaultValue<Color>("ColorAddedLine");
			set => SetPropertyValue(ref _addedLineColor, value == Set?.GetDefaultValue<Color>("ColorAddedLine") ? null : value, null, nameof(AddedLineColor));
		}

		public Color? RemovedBlockHighlightColor
		{
			get => _removedBlockHighlightColor ?? Set?.GetDefaultValue<Color>("ColorRemovedBlockHighlight");
			set => SetPropertyValue(ref _removedBlockHighlightColor, value == Set?.GetDefaultValue<Color>("ColorRemovedBlockHighlight") ? null : value, null, nameof(RemovedBlockHighlightColor));
		}

		public Color? AddedBlockHighlightColor
		{
			get => _addedBlockHighlightColor ?? Set?.GetDefaultValue<Color>("ColorAddedBlockHighlight");
			set => SetPropertyValue(ref _addedBlockHighlightColor, value == Set?.GetDefaultValue<Color>("ColorAddedBlockHighlight") ? null : value, null, nameof(AddedBlockHighlightColor));
		}

		public Color? SelectedLineColor
		{
			get => _selectedLineColor ?? Set?.GetDefaultValue<Color>("ColorSelectedLine");
			set => SetPropertyValue(ref _selectedLineColor, value == Set?.GetDefaultValue<Color>("ColorSelectedLine") ? null : value, null, nameof(SelectedLineColor));
		}

		public void Load(IOptionGroup optionGroup)
		{
			Set = optionGroup;

			RemovedLineColor = SytaTorUtils.GetOptionValue<Color>(optionGroup, "ColorRemovedLine");
			AddedLineColor = SytaTorUtils.GetOptionValue<Color>(optionGroup, "ColorAddedLine");
			RemovedBlockHighlightColor = SytaTorUtils.GetOptionValue<Color>(optionGroup, "ColorRemovedBlockHighlight");
			AddedBlockHighlightColor = SytaTorUtils.GetOptionValue<Color>(optionGroup, "ColorAddedBlockHighlight");
			SelectedLineColor = SytaTorUtils.GetOptionValue<Color>(optionGroup, "ColorSelectedLine");

			// Notifies all five properties, including any whose setter stored null because the
			// loaded value equalled the default.
			Refresh();
		}

		/// <summary>
		/// Writes the getter results, so a colour left at its default is saved as the default
		/// value.
		/// </summary>
		public void Save(IOptionGroup optionGroup)
		{
			optionGroup.SetValue("ColorRemovedLine", RemovedLineColor);
			optionGroup.SetValue("ColorAddedLine", AddedLineColor);
			optionGroup.SetValue("ColorRemovedBlockHighlight", RemovedBlockHighlightColor);
			optionGroup.SetValue("ColorAddedBlockHighlight", AddedBlockHighlightColor);
			optionGroup.SetValue("ColorSelectedLine", SelectedLineColor);
		}

		public void Reset()
		{
			ResetRemovedLineColor();
			ResetAddedLineColor();
			ResetRemovedBlockHighlightColor();
			ResetAddedBlockHighlightColor();
			ResetSelectedLineColor();
		}

		public void Refresh() =>
			OnPropertyChanged(nameof(RemovedLineColor), nameof(AddedLineColor), nameof(RemovedBlockHighlightColor),
				nameof(AddedBlockHighlightColor), nameof(SelectedLineColor));

		public void ResetRemovedLineColor() =>
			RemovedLineColor = null;

		public void ResetAddedLineColor() =>
			AddedLineColor = null;

		public void ResetRemovedBlockHighlightColor() =>
			RemovedBlockHighlightColor = null;

		public void ResetAddedBlockHighlightColor() =>
			AddedBlockHighlightColor = null;

		public void ResetSelectedLineColor() =>
			SelectedLineColor = null;

		/// <summary>
		/// Compares against a nullable default; with no group loaded the default is null and the
		/// result is false.
		/// </summary>
		public bool IsDefaultRemovedLineColor(Color color) =>
			color == Set?.GetDefaultValue<Color>("ColorRemovedLine");

		public bool IsDefaultAddedLineColor(Color color) =>
			color == Set?.GetDefaultValue<Color>("ColorAddedLine");

		public bool IsDefaultRemovedBlockHighlightColor(Color color) =>
			color == Set?.GetDefaultValue<Color>("ColorRemovedBlockHighlight");

		public bool IsDefaultAddedBlockHighlightColor(Color color) =>
			color == Set?.GetDefaultValue<Color>("ColorAddedBlockHighlight");

		public bool IsDefaultSelectedLineColor(Color color) =>
			color == Set?.GetDefaultValue<Color>("ColorSelectedLine");

		/// <summary>
		/// Group passed to the last Load; null until then.
		/// </summary>
		private IOptionGroup Set;

		private Color? _removedLineColor;
		private Color? _addedLineColor;
		private Color? _removedBlockHighlightColor;
		private Color? _addedBlockHighlightColor;
		private Color? _selectedLineColor;
	}
}
