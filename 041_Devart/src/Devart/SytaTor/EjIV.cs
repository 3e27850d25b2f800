/*
 * Declares two persisted option groups that each hold three comparison highlight colors, one for
 * the light theme and one for the dark theme. The two groups differ only in their group name and
 * in the default for ColorModified. Each constructor sets the fields to Color.Empty, which the
 * options page treats as unset. SetDefaults supplies the fallback values.
 */
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Devart.Shell.Compare;
using System.ComponentModel;
using System.Drawing;
using Color = System.Drawing.Color;
namespace Devart.SytaTor
{
	[OptionGroup(Name = "InternaltextCompareControl", Feature = "TextCompareControl")]
	internal sealed class TextCompareControlOptionGroup : OptionGroup
	{
		[Persistent, DefaultValue(null)]
		public Color ColorOnlyInSource;

		[Persistent, DefaultValue(null)]
		public Color ColorOnlyInTarget;

		[Persistent, DefaultValue(null)]
		public Color ColorModified;

		public TextCompareControlOptionGroup()
		{
			ColorOnlyInSource = ColorModified = ColorOnlyInTarget = Color.Empty;
		}

		public override void SetDefaults()
		{
			ChangeDefaultValue("ColorOnlyInSource", DefaultColors.DefaultNewBlockColor);
			ChangeDefaultValue("ColorOnlyInTarget", DefaultColors.DefaultMissingBlockColor);
			// Light-theme default; the color provider uses the same ARGB for the palette's
			// EmptySpace color when the style is not dark.
			ChangeDefaultValue("ColorModified",
				 Color.FromArgb(190, 230, 250));
			base.SetDefaults();
		}
	}

	[OptionGroup(Name = "InternaltextCompareControlDark", Feature = "TextCompareControl")]
	internal sealed class TextCompareControlOptionGroupDark : OptionGroup
	{
		[Persistent, DefaultValue(null)]
		public Color ColorOnlyInSource;

		[Persistent, DefaultValue(null)]
		public Color ColorOnlyInTarget;

		[Persistent, DefaultValue(null)]
		public Color ColorModified;

		public TextCompareControlOptionGroupDark()
		{
			ColorOnlyInSource = ColorModified = ColorOnlyInTarget = Color.Empty;
		}

		public override void SetDefaults()
		{
			ChangeDefaultValue("ColorOnlyInSource", DefaultColors.DefaultNewBlockColor);
			ChangeDefaultValue("ColorOnlyInTarget", DefaultColors.DefaultMissingBlockColor);
			// Dark-theme counterpart, equal to the EmptySpace value the color provider picks when
			// IsDark is true.
			ChangeDefaultValue("ColorModified",
				 Color.FromArgb(2, 70, 110));
			base.SetDefaults();
		}
	}
}
