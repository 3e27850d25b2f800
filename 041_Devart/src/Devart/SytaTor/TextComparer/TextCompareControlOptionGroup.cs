/*
 * Holds the compare view's seven highlight colors, each with a light-theme and a dark-theme value
 * kept in a private ColorInfo. The public properties read and write whichever of the two values
 * matches the visual style active at the time of the call. Load and Save move both values to and
 * from storage under a key and that key plus "Dark", converting them with ColorDataConverter.
 * SetDefaults, GetDefaultValue and CopyTo all work on the same seven ColorInfo objects.
 */
using System.ComponentModel;
using System.Drawing;
using Devart;
using Devart.ComponentModel;
using Devart.Shell;
using Devart.Shell.Common.Converters;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor.TextComparer
{
[OptionGroup(Name = "InternaltextCompareControl", Feature = "TextCompareModule")]
internal sealed class TextCompareControlOptionGroup : OptionGroup
{
	/// <summary>
	/// Keeps one option's current light and dark colors beside their defaults, together with the
	/// two storage keys derived from the option name.
	/// </summary>
	private sealed class ColorInfo
	{
		public string Key { get; private set; }

		public string DarkKey { get; private set; }

		public Color Color { get; set; }

		public Color DarkColor { get; set; }

		public Color DefaultColor { get; private set; }

		public Color DefaultDarkColor { get; private set; }

		public ColorInfo(string key, Color color, Color darkColor)
		{
			Key = key;
			// For example, key "ColorAddedLine" stores its dark value under "ColorAddedLineDark".
			DarkKey = key + "Dark";
			// The current value and the default start as the same color, so a newly built option
			// counts as unchanged in Save.
			Color = (DefaultColor = color);
			DarkColor = (DefaultDarkColor = darkColor);
		}

		/// <summary>
		/// The theme is read on every call, so switching the visual style changes what the owning
		/// property returns without touching the stored values.
		/// </summary>
		public Color GetColor()
		{
			if (!ServiceManager.VisualStyle.IsDark)
			{
				return Color;
			}
			return DarkColor;
		}

		/// <summary>
		/// Writes only the active theme's slot and keeps the other theme's value.
		/// </summary>
		public void SetColor(Color color)
		{
			if (ServiceManager.VisualStyle.IsDark)
			{
				DarkColor = color;
			}
			else
			{
				Color = color;
			}
		}

		public Color GetDefaultColor()
		{
			if (!ServiceManager.VisualStyle.IsDark)
			{
				return DefaultColor;
			}
			return DefaultDarkColor;
		}

		/// <summary>
		/// Unlike SetColor, this resets both theme values.
		/// </summary>
		public void ResetToDefault()
		{
			Color = DefaultColor;
			DarkColor = DefaultDarkColor;
		}
	}

	private ColorInfo colorAddedLine;

	private ColorInfo colorRemovedLine;

	private ColorInfo colorAddedBlockHighlight;

	private ColorInfo colorRemovedBlockHighlight;

	private ColorInfo colorSelectedLine;

	private ColorInfo colorScrollAddedLine;

	private ColorInfo colorScrollRemovedLine;

	/// <summary>
	/// Each property below forwards to its ColorInfo, so setting it while the dark style is active
	/// changes only the dark value.
	/// </summary>
	[Persistent]
	public Color ColorScrollAddedLine
	{
		get
		{
			return colorScrollAddedLine.GetColor();
		}
		set
		{
			colorScrollAddedLine.SetColor(value);
		}
	}

	[Persistent]
	public Color ColorAddedLine
	{
		get
		{
			return colorAddedLine.GetColor();
		}
		set
		{
			colorAddedLine.SetColor(value);
		}
	}

	[Persistent]
	public Color ColorScrollRemovedLine
	{
		get
		{
			return colorScrollRemovedLine.GetColor();
		}
		set
		{
			colorScrollRemovedLine.SetColor(value);
		}
	}

	[Persistent]
	public Color ColorRemovedLine
	{
		get
		{
			return colorRemovedLine.GetColor();
		}
		set
		{
			colorRemovedLine.SetColor(value);
		}
	}

	[Persistent]
	public Color ColorRemovedBlockHighlight
	{
		get
		{
			return colorRemovedBlockHighlight.GetColor();
		}
		set
		{
			colorRemovedBlockHighlight.SetColor(value);
		}
	}

	[Persistent]
	public Color ColorAddedBlockHighlight
	{
		get
		{
			return colorAddedBlockHighlight.GetColor();
		}
		set
		{
			colorAddedBlockHighlight.SetColor(value);
		}
	}

	[Persistent]
	public Color ColorSelectedLine
	{
		get
		{
			return colorSelectedLine.GetColor();
		}
		set
		{
			colorSelectedLine.SetColor(value);
		}
	}

	/// <summary>
	/// The key strings equal the property names and become the storage keys that Load and Save use.
	/// </summary>
	public TextCompareControlOptionGroup()
	{
		colorScrollAddedLine = new ColorInfo("ColorScrollAddedLine", Color.FromArgb(112, 247, 78), Color.FromArgb(84, 152, 119));
		colorAddedLine = new ColorInfo("ColorAddedLine", Color.FromArgb(235, 241, 221), Color.FromArgb(21, 53, 44));
		colorScrollRemovedLine = new ColorInfo("ColorScrollRemovedLine", Color.FromArgb(253, 101, 93), Color.FromArgb(216, 46, 51));
		colorRemovedLine = new ColorInfo("ColorRemovedLine", Color.FromArgb(255, 204, 204), Color.FromArgb(45, 0, 0));
		colorAddedBlockHighlight = new ColorInfo("ColorAddedBlockHighlight", Color.FromArgb(215, 227, 188), Color.FromArgb(38, 94, 77));
		colorRemovedBlockHighlight = new ColorInfo("ColorRemovedBlockHighlight", Color.FromArgb(255, 153, 153), Color.FromArgb(60, 0, 0));
		colorSelectedLine = new ColorInfo("ColorSelectedLine", Color.FromArgb(128, 128, 128), Color.FromArgb(0, 122, 204));
	}

	/// <summary>
	/// Resets both themes for all seven colors, whichever style is active.
	/// </summary>
	public override void SetDefaults()
	{
		colorRemovedLine.ResetToDefault();
		colorAddedLine.ResetToDefault();
		colorRemovedBlockHighlight.ResetToDefault();
		colorAddedBlockHighlight.ResetToDefault();
		colorSelectedLine.ResetToDefault();
		colorScrollAddedLine.ResetToDefault();
		colorScrollRemovedLine.ResetToDefault();
	}

	/// <summary>
	/// Returns the default for the active theme only. Names must match exactly and
	/// case-sensitively, so "coloraddedline" throws ArgumentException.
	/// </summary>
	public override object GetDefaultValue(string optionName)
	{
		if (string.Equals(optionName, "ColorScrollRemovedLine", System.StringComparison.Ordinal))
		{
			return colorScrollRemovedLine.GetDefaultColor();
		}
		if (string.Equals(optionName, "ColorRemovedLine", System.StringComparison.Ordinal))
		{
			return colorRemovedLine.GetDefaultColor();
		}
		if (string.Equals(optionName, "ColorScrollAddedLine", System.StringComparison.Ordinal))
		{
			return colorScrollAddedLine.GetDefaultColor();
		}
		if (string.Equals(optionName, "ColorAddedLine", System.StringComparison.Ordinal))
		{
			return colorAddedLine.GetDefaultColor();
		}
		if (string.Equals(optionName, "ColorRemovedBlockHighlight", System.StringComparison.Ordinal))
		{
			return colorRemovedBlockHighlight.GetDefaultColor();
		}
		if (string.Equals(optionName, "ColorAddedBlockHighlight", System.StringComparison.Ordinal))
		{
			return colorAddedBlockHighlight.GetDefaultColor();
		}
		if (string.Equals(optionName, "ColorSelectedLine", System.StringComparison.Ordinal))
		{
			return colorSelectedLine.GetDefaultColor();
		}
		throw new System.ArgumentException($"Invalid option name: {optionName}.");
	}

	/// <summary>
	/// A key missing from storage leaves that value as it is, so absent entries keep their defaults
	/// or earlier settings. Each converter result is cast straight to Color.
	/// </summary>
	public override void Load(IObjectStorage storage)
	{
		ColorDataConverter colorDataConverter = new ColorDataConverter();
		ColorInfo[] array = new ColorInfo[7] { colorAddedLine, colorRemovedLine, colorAddedBlockHighlight, colorRemovedBlockHighlight, colorSelectedLine, colorScrollAddedLine, colorScrollRemovedLine };
		foreach (ColorInfo colorInfo in array)
		{
			if (storage.Contains(colorInfo.Key))
			{
				colorInfo.Color = (Color)((TypeConverter)colorDataConverter).ConvertFrom(storage[colorInfo.Key]);
			}
			if (storage.Contains(colorInfo.DarkKey))
			{
				colorInfo.DarkColor = (Color)((TypeConverter)colorDataConverter).ConvertFrom(storage[colorInfo.DarkKey]);
			}
		}
	}

	/// <summary>
	/// Unless forceSave is true, a value equal to its default is not written. For example, if only
	/// the dark added-line color was changed, only "ColorAddedLineDark" is written for that option.
	/// </summary>
	public override void Save(IObjectStorage storage, bool forceSave)
	{
		ColorDataConverter colorDataConverter = new ColorDataConverter();
		ColorInfo[] array = new ColorInfo[7] { colorAddedLine, colorRemovedLine, colorAddedBlockHighlight, colorRemovedBlockHighlight, colorSelectedLine, colorScrollAddedLine, colorScrollRemovedLine };
		foreach (ColorInfo colorInfo in array)
		{
			if (forceSave || colorInfo.Color != colorInfo.DefaultColor)
			{
				storage[colorInfo.Key] = ((TypeConverter)colorDataConverter).ConvertTo(colorInfo.Color, typeof(string));
			}
			if (forceSave || colorInfo.DarkColor != colorInfo.DefaultDarkColor)
			{
				storage[colorInfo.DarkKey] = ((TypeConverter)colorDataConverter).ConvertTo(colorInfo.DarkColor, typeof(string));
			}
		}
	}

	/// <summary>
	/// Copies the light and dark values into the target's own ColorInfo objects, so a later
	/// color change through either group does not affect the other.
	/// </summary>
	public override void CopyTo(IOptionGroup optionGroup)
	{
		// The argument and type checks run before the cast below, and copying a group onto itself
		// does nothing.
		Argument.VerifyNotNull(optionGroup, "optionGroup");
		Guard.CheckObjectType(GetType(), optionGroup);
		if (optionGroup != this)
		{
			TextCompareControlOptionGroup textCompareControlOptionGroup = (TextCompareControlOptionGroup)optionGroup;
			CopyColor(colorAddedLine, textCompareControlOptionGroup.colorAddedLine);
			CopyColor(colorScrollAddedLine, textCompareControlOptionGroup.colorScrollAddedLine);
			CopyColor(colorRemovedLine, textCompareControlOptionGroup.colorRemovedLine);
			CopyColor(colorScrollRemovedLine, textCompareControlOptionGroup.colorScrollRemovedLine);
			CopyColor(colorAddedBlockHighlight, textCompareControlOptionGroup.colorAddedBlockHighlight);
			CopyColor(colorRemovedBlockHighlight, textCompareControlOptionGroup.colorRemovedBlockHighlight);
			CopyColor(colorSelectedLine, textCompareControlOptionGroup.colorSelectedLine);
		}
	}

	/// <summary>
	/// Copies current values only; the target's defaults and keys stay as they were built.
	/// </summary>
	private static void CopyColor(ColorInfo source, ColorInfo target)
	{
		target.Color = source.Color;
		target.DarkColor = source.DarkColor;
	}
}
}
