/*
 * Applies the visual style chosen in the "Shell" options to the DevExpress default look and feel
 * and keeps it in step with later option changes. Assigning Style calls SetupDevExpressStyle,
 * which maps the style to a skin name through styleToSkinName or falls back to the option's
 * default value. OptionsChanged reacts only to the "Shell" group: it updates the style, raises
 * StyleChanged and switches form skinning on or off. GetColor serves colors read from the current
 * skins, plus fixed Git status colors chosen by IsDark. Unload removes both event subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Skins;
using DevExpress.LookAndFeel;
using Microsoft.Win32;

namespace Devart.Shell
{
  public class VisualStyleService : IVisualStyleService
  {
    VisualStyle style;
    /// <summary>
    /// Fixed Git status colors: Item1 is returned for light styles and Item2 for dark ones, as
    /// chosen in GetColor.
    /// </summary>
    Dictionary<SkinColors, Tuple<Color, Color>> colors;
		/// <summary>
		/// Skin names passed to UserLookAndFeel.SetSkinStyle; it has an entry for each of the
		/// thirteen styles handled in SetupDevExpressStyle.
		/// </summary>
		static Dictionary<VisualStyle, string> styleToSkinName = new Dictionary<VisualStyle, string>
    {
      { VisualStyle.Office2010Silver, "Office 2010 Silver" },
      { VisualStyle.Office2010Blue, "Office 2010 Blue" },
      { VisualStyle.Office2010Black, "Office 2010 Black" },
      { VisualStyle.Office2013, "Office 2013" },
      { VisualStyle.Office2013LightGray, "Office 2013 Light Gray" },
      { VisualStyle.Office2013DarkGray, "Office 2013 Dark Gray" },
      { VisualStyle.Seven, "Seven Classic" },
      { VisualStyle.VS2010, "VS2010" },
      { VisualStyle.VS2013Blue, "Visual Studio 2013 Blue" },
      { VisualStyle.VS2013Dark, "Visual Studio 2013 Dark" },
      { VisualStyle.VS2013Light, "Visual Studio 2013 Light" },
      { VisualStyle.Metropolis, "Metropolis" },
      { VisualStyle.MetropolisDark, "Metropolis Dark" },
    };

		/// <summary>
		/// Fires when style has been changed.
		/// </summary>
		public event EventHandler StyleChanged;

		public VisualStyleService()
		{
			// Subscribed before the style is first set, so the grid options in
			// Default_StyleChanged are reapplied whenever the default look and feel changes its
			// style.
			UserLookAndFeel.Default.StyleChanged += Default_StyleChanged;
			Style = (VisualStyle)ServiceManager.Options.GetValue("Shell", "VisualStyle");

			// Form skinning follows the EnableMainFormSkin option at startup; OptionsChanged
			// handles later changes.
			if ((bool)ServiceManager.Options.GetValue("Shell", "EnableMainFormSkin"))
				SkinManager.EnableFormSkins();
			else
				SkinManager.DisableFormSkins();

			// The setter returns early when the value equals the current one, so this second read
			// applies a style only if it differs from the one set above.
			Style = (VisualStyle)ServiceManager.Options.GetValue("Shell", "VisualStyle");
			ServiceManager.Options.OptionsChanged += OptionsChanged;
			// Called directly so the grid options are applied to the skin already in place,
			// without waiting for a style change event.
			Default_StyleChanged(null, null);

			colors = new Dictionary<SkinColors, Tuple<Color, Color>>(10);
			colors.Add(SkinColors.Git_AddedToIndex, new Tuple<Color, Color>(Color.FromArgb(56, 138, 52), Color.FromArgb(141, 210, 138)));
			colors.Add(SkinColors.Git_ModifiedInIndex, new Tuple<Color, Color>(Color.FromArgb(135, 150, 54), Color.FromArgb(193, 207, 122)));
			colors.Add(SkinColors.Git_Conflict, new Tuple<Color, Color>(Color.FromArgb(161, 38, 13), Color.FromArgb(242, 128, 106)));
			colors.Add(SkinColors.Git_ModifiedInWorkingTree, new Tuple<Color, Color>(Color.FromArgb(189, 30, 45), Color.FromArgb(228, 87, 101)));
			colors.Add(SkinColors.Git_AddedInWorkingTree, new Tuple<Color, Color>(Color.FromArgb(0, 83, 156), Color.FromArgb(122, 193, 255)));
			colors.Add(SkinColors.Git_DeletedInWorkingTree, new Tuple<Color, Color>(Color.FromArgb(0, 149, 215), Color.FromArgb(64, 196, 255)));
			colors.Add(SkinColors.Git_MergeDescription, new Tuple<Color, Color>(Color.FromArgb(103, 40, 120), Color.FromArgb(182, 136, 218)));
			colors.Add(SkinColors.Git_Branch, new Tuple<Color, Color>(Color.FromArgb(155, 79, 150), Color.FromArgb(185, 117, 181)));
			colors.Add(SkinColors.Git_DeletedInIndex, new Tuple<Color, Color>(Color.FromArgb(194, 125, 26), Color.FromArgb(240, 202, 148)));
			colors.Add(SkinColors.Git_DeletedFromIndex, new Tuple<Color, Color>(Color.FromArgb(224, 76, 6), Color.FromArgb(249, 123, 65)));
			colors.Add(SkinColors.Git_Untracked, new Tuple<Color, Color>(Color.FromArgb(241, 100, 33), Color.FromArgb(241, 100, 33)));
		}

    void Default_StyleChanged(object sender, EventArgs e)
    {
      // Turns on tree lines and horizontal lines in the grid skin, but only for properties the
      // current skin defines; with no grid skin nothing is done.
      var gridSkin = GridSkins.GetSkin(UserLookAndFeel.Default);
      if (gridSkin == null) return;
      if (gridSkin.Properties[GridSkins.OptShowTreeLine] != null)
        gridSkin.Properties[GridSkins.OptShowTreeLine] = true;
      if (gridSkin.Properties[GridSkins.OptShowHorizontalLines] != null)
        gridSkin.Properties[GridSkins.OptShowHorizontalLines] = true;
    }

		/// <summary>
		/// Virtual so a subclass can read the new style from the option group in another way; the
		/// base reads the VisualStyle value.
		/// </summary>
		protected virtual VisualStyle GetStyleNewValue(IOptionGroup optionGroup)
		{
			return optionGroup.GetValue<VisualStyle>("VisualStyle");
		}

		void OptionsChanged(object sender, OptionsChangedEventArgs args)
		{
			if (args.OptionGroupId != "Shell")
				return;

			VisualStyle newStyle = GetStyleNewValue(args.OptionGroup);
			// StyleChanged is raised only when the style actually changes, after the setter has
			// already applied the new skin.
			if (Style != newStyle)
			{
				Style = newStyle;
				if (StyleChanged != null)
					StyleChanged(this, EventArgs.Empty);
			}

			var newSkin = args.OptionGroup.GetValue<bool>("EnableMainFormSkin");
			// Form skinning is compared with the current SkinManager state, so skins are toggled
			// and the look-and-feel change is forced only when the option differs from it.
			if (newSkin != SkinManager.AllowFormSkins)
			{
				if (newSkin)
					SkinManager.EnableFormSkins();
				else
					SkinManager.DisableFormSkins();

				DevExpress.LookAndFeel.LookAndFeelHelper.ForceDefaultLookAndFeelChanged();
			}
		}

		/// <summary>
		/// Gets whether style is dark.
		/// </summary>
		public bool IsDark
		{
			// Only these two styles count as dark; every other style, including
			// Office2013DarkGray, uses the light Git colors.
			get { return Style == VisualStyle.MetropolisDark || Style == VisualStyle.VS2013Dark; }
		}

		/// <summary>
		/// Gets visual style.
		/// </summary>
		public VisualStyle Style
		{
			get { return style; }
			private set
			{
				// Equal values are ignored, so SetupDevExpressStyle runs only on a real change.
				if (style == value)
					return;
				style = value;
				SetupDevExpressStyle(style);
			}
		}

		/// <summary>
		/// Gets color corresponding to requested color type.
		/// </summary>
		/// <param name="color">Type of color.</param>
		public Color GetColor(SkinColors color)
		{
			// All four skins are looked up on every call, whichever color is requested.
			Skin commonSkin = CommonSkins.GetSkin(UserLookAndFeel.Default);
			Skin gridSkin = GridSkins.GetSkin(UserLookAndFeel.Default);
			Skin dockingSkin = DockingSkins.GetSkin(UserLookAndFeel.Default);
			Skin editorsSkin = EditorsSkins.GetSkin(UserLookAndFeel.Default);
			switch (color)
			{
				case SkinColors.CommonControlBackColor: return commonSkin.Colors[CommonColors.Control];
				case SkinColors.CommonDisabledControlBackColor: return commonSkin.Colors[CommonColors.DisabledControl];
				case SkinColors.CommonControlTextColor: return commonSkin.Colors[CommonColors.ControlText];
				case SkinColors.CommonDisabledTextColor: return commonSkin.Colors[CommonColors.DisabledText];
				case SkinColors.CommonHighlightColor: return commonSkin.Colors[CommonColors.Highlight];
				case SkinColors.CommonHighlightTextColor: return commonSkin.Colors[CommonColors.HighligthText];
				case SkinColors.CommonMenuColor: return commonSkin.Colors[CommonColors.Menu];
				case SkinColors.CommonMenuTextColor: return commonSkin.Colors[CommonColors.MenuText];
				case SkinColors.CommonInfoColor: return commonSkin.Colors[CommonColors.Info];
				case SkinColors.CommonInfoTextColor: return commonSkin.Colors[CommonColors.InfoText];
				case SkinColors.CommonWindowColor: return commonSkin.Colors[CommonColors.Window];
				case SkinColors.CommonWindowTextColor: return commonSkin.Colors[CommonColors.WindowText];
				// Grid and docking colors come from a skin element's border or background rather
				// than from the skin's color table.
				case SkinColors.GridLinesColor: return gridSkin[GridSkins.SkinBorder].Border.Top;
				case SkinColors.GridGroupRowColor: return gridSkin[GridSkins.SkinGridGroupRow].Color.BackColor;
				case SkinColors.GridVertLineColor: return gridSkin[GridSkins.SkinGridLine].Color.BackColor;
				case SkinColors.DirSelectorBorderColor: return dockingSkin[DockingSkins.SkinDockWindowBorder].Color.BackColor;
				case SkinColors.DocHyperlinkTextColor: return editorsSkin.Colors[EditorsSkins.SkinHyperlinkTextColor];

				case SkinColors.Git_AddedToIndex:
				case SkinColors.Git_ModifiedInIndex:
				case SkinColors.Git_Conflict:
				case SkinColors.Git_ModifiedInWorkingTree:
				case SkinColors.Git_AddedInWorkingTree:
				case SkinColors.Git_DeletedInWorkingTree:
				case SkinColors.Git_MergeDescription:
				case SkinColors.Git_Branch:
				case SkinColors.Git_DeletedInIndex:
				case SkinColors.Git_DeletedFromIndex:
				case SkinColors.Git_Untracked:
				{
					Tuple<Color, Color> result;
					// Example: Git_Conflict under VS2013Dark returns Item2 of its pair; under
					// Office2013 it returns Item1.
					if (colors.TryGetValue(color, out result))
						return IsDark ? result.Item2 : result.Item1;
					else
						throw new ArgumentException("Unknown color.");
				}
			}
			// Any value not listed above ends in an ArgumentException.
			throw new System.ArgumentException("Unknown color.");
		}

    /// <summary>
    /// Unload visual style manager.
    /// </summary>
    public virtual void Unload()
    {
      UserLookAndFeel.Default.StyleChanged -= Default_StyleChanged;
      // TryGetService is used, so Unload still detaches from the look and feel when no option
      // service is available.
      IOptionService optionService = ServiceManager.TryGetService<IOptionService>();
      if (optionService != null)
      {
        optionService.OptionsChanged -= OptionsChanged;
      }
    }

		private static void SetupDevExpressStyle(VisualStyle style)
		{
			switch (style)
			{
				case VisualStyle.Office2013DarkGray:
				case VisualStyle.Office2013:
				case VisualStyle.Office2013LightGray:
				case VisualStyle.Office2010Blue:
				case VisualStyle.Office2010Black:
				case VisualStyle.Office2010Silver:
				case VisualStyle.Seven:
				case VisualStyle.VS2010:
				case VisualStyle.VS2013Blue:
				case VisualStyle.VS2013Dark:
				case VisualStyle.VS2013Light:
				case VisualStyle.Metropolis:
				case VisualStyle.MetropolisDark:
					// Every listed style switches the default look and feel to skin mode and then
					// selects the mapped skin.
					UserLookAndFeel.Default.SetStyle(LookAndFeelStyle.Skin, false, false);
					UserLookAndFeel.Default.SetSkinStyle(GetDevExpressSkinName(style));
					break;
				default:
					// Any other value is replaced by the option's default, which is written back
					// to the options and then applied by a recursive call.
					VisualStyle defaultStyle = (VisualStyle)ServiceManager.Options.GetDefaultValue("Shell", "VisualStyle");
					ServiceManager.Options.SetValue("Shell", "VisualStyle", defaultStyle);
					SetupDevExpressStyle(defaultStyle);
					break;
			}
		}

		private static string GetDevExpressSkinName(VisualStyle style)
		{
			string skinName;
			if (styleToSkinName.TryGetValue(style, out skinName))
				return skinName;
			// Styles without an entry give an empty name.
			return string.Empty;
		}
  }
}
