/*
 * Holds the text editor's options: simple values registered with the base option group, plus two
 * colour-and-font tables keyed by element name, one for the light theme and one for the dark.
 * Which table is active is decided on every access from ServiceManager.VisualStyle.IsDark, and the
 * font name and size live on the active table's "Code" entry. The tables start empty and are
 * filled only by SetDefaults, which rebuilds both, while GetDefaults builds a detached table for
 * the current theme. Loading, saving and copying run the base class for the simple options and an
 * EditorStylesAggregate, built around this group, for the styles.
 */
using Devart.Shell.Common;
using Devart.Shell.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Devart.Shell
{
	internal sealed class TextOptionGroup : SimpleOptionGroup, IEditorStylesOptionGroup
	{
		/// <summary>
		/// Both tables get the same keys, since both fill methods check the same feature flag, so a
		/// key found in one theme's table is found in the other.
		/// </summary>
		private SortedList<string, ColoredElement> lightStyles;

		private SortedList<string, ColoredElement> darkStyles;

		/// <summary>
		/// Built with this group as its argument before the tables exist; Load, Save and CopyTo
		/// pass the same key, storage, writer or target group on to it.
		/// </summary>
		private EditorStylesAggregate stylesAggregate;

		/// <summary>
		/// Read once in the constructor from whether the HideNavigationBarOptions global variable
		/// exists; when true, ShowNavigationBar is registered as false and GetValue reports false
		/// for it whatever was stored.
		/// </summary>
		private bool hideNavigationBar;

		/// <summary>
		/// GetValue answers this option name with the active style table instead of a stored value.
		/// </summary>
		public string StylesOptionName
		{
			get
			{
				return "FontColorsOptions";
			}
		}

		public IDictionary<string, ColoredElement> ActiveStyles
		{
			get
			{
				// Evaluated on every call, so after a theme switch the same property returns the
				// other table, and FontName and FontSize then act on the other theme's "Code"
				// entry.
				if (ServiceManager.VisualStyle.IsDark)
				{
					return this.darkStyles;
				}
				return this.lightStyles;
			}
		}

		/// <summary>
		/// Font name and size are kept on the "Code" element (the name the editor and the options page read) of the active theme, so each theme has
		/// its own font. The getter throws if that entry has not been filled yet, for example
		/// before SetDefaults.
		/// </summary>
		public string FontName
		{
			get
			{
				// The cast requires the entry to be a TextElement; both fill methods store one
				// under "Code".
				TextElement item = (TextElement)this.ActiveStyles["Code"];
				return item.FontName;
			}
			// Writes into the active theme's entry only.
			set
			{
				((TextElement)this.ActiveStyles["Code"]).FontName = value;
			}
		}

		/// <summary>
		/// Kept on the same "Code" entry as FontName, with the same cast and the same failure when
		/// the entry is missing; setting it in one theme leaves the other theme's size unchanged.
		/// </summary>
		public float FontSize
		{
			get
			{
				TextElement item = (TextElement)this.ActiveStyles["Code"];
				return item.FontSize;
			}
			set
			{
				((TextElement)this.ActiveStyles["Code"]).FontSize = value;
			}
		}

		public TextOptionGroup()
		{
			this.stylesAggregate = new EditorStylesAggregate(this);
			base.AddOption("ShowLineNumbers", false);
			base.AddOption("ShowWhiteSpaces", false);
			base.AddOption("WordWrap", false);
			base.AddOption("ShowIndicatorMargin", true);
			base.AddOption("ShowVScroll", true);
			base.AddOption("ShowHScroll", true);
			this.hideNavigationBar = ServiceManager.Globals.GetVariableExists("HideNavigationBarOptions");
			// GetValue matches ShowNavigationBar by this exact string, so renaming it here means
			// renaming it there too.
			base.AddOption("ShowNavigationBar", !this.hideNavigationBar);
			base.AddOption("HideNavigationBarIfEmpty", true);
			// Block indentation is the default only when the shell's BlockIndentStyleAsDefault
			// feature is on; otherwise the default is Smart.
			base.AddOption("IndentStyle", ServiceManager.Shell.InitParameters.Features.BlockIndentStyleAsDefault ? IndentStyle.Block : IndentStyle.Smart);
			base.AddOption("IndentSize", 2);
			base.AddOption("TabSize", 2);
			base.AddOption("VirtualWhitespace", false);
			base.AddOption("KeepTabs", false);
			base.AddOption("BracketMatching", true);
			base.AddOption("HighlightCurrentLine", false);
			base.AddOption("PrintLinenumbers", false);
			base.AddOption("PrintWhitespace", false);
			base.AddOption("PrintTextHeader", true);
			// 28 is only a starting capacity: a filled table holds 7 entries, or 32 with the
			// advanced list enabled, and SortedList grows as needed. Both tables stay empty until
			// SetDefaults runs.
			this.lightStyles = new SortedList<string, ColoredElement>(28);
			this.darkStyles = new SortedList<string, ColoredElement>(28);
		}

	    public override void SetDefaults()
		{
			// Simple options are reset first; each table is then cleared before refilling so no
			// key from an earlier fill survives, and both themes are rebuilt whatever the current
			// theme is.
			base.SetDefaults();
			this.lightStyles.Clear();
			this.darkStyles.Clear();
			this.FillLightStyles(this.lightStyles);
			this.FillDarkStyles(this.darkStyles);
		}

		public override object GetValue(string optionName)
		{
			object result;
			// Returns the live active table, not a copy, so changes a caller makes through it land
			// in this group's state.
			if (optionName == this.StylesOptionName)
			{
				result = this.ActiveStyles;
			}
			else
			{
				// The hidden-navigation flag overrides any stored value, so ShowNavigationBar
				// reads false even if it was saved as true.
				if (optionName == "ShowNavigationBar" && this.hideNavigationBar)
				{
					result = false;
				}
				else
				{
					result = base.GetValue(optionName);
				}
			}
			return result;
		}

		/// <summary>
		/// Keys are case-sensitive, so "Whitespace" (editor whitespace) and "whitespace" (XML
		/// whitespace) are separate elements, and so are "Comment" and "comments". The lower-case
		/// keys hold XML colours even where a name suggests otherwise, such as "strings" holding
		/// tag names. Renaming any key breaks lookups by that key, including the "Code" entry the
		/// font properties rely on.
		/// </summary>
		private void FillLightStyles(SortedList<string, ColoredElement> styles)
		{
			// The fore colour follows SystemColors.ControlText, so it tracks the Windows colour
			// scheme; EnabledControls is widened to the full set after construction.
			TextElement textElement=new TextElement(FontStyle.Regular, SystemColors.ControlText, Color.Transparent, TextEditorSR.TextEditorOption_PlainText);
			textElement.EnabledControls=TextElementControls.AllArray;
			styles["Code"]= textElement;
			
			// The six-argument constructor takes the controls mask directly; here only fore and
			// back colour are enabled.
			textElement=new TextElement(FontStyle.Regular, Color.FromArgb(255, 219, 163), Color.FromArgb(51, 153, 255), TextEditorSR.TextEditorOption_SelectedLine, TextElementControls.ForeColorArray | TextElementControls.BackColorArray, false);
			styles["SelectedLine"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Transparent, Color.FromArgb(128, 128, 128), TextEditorSR.TextEditorOption_HighlightReferences, TextElementControls.BackColorArray, false);
			styles["HighlightReferences"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.DarkGreen, Color.Transparent, TextEditorSR.TextEditorOption_Region);
			styles["Region"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.FromArgb(43, 145, 175), Color.Transparent, TextEditorSR.TextEditorOption_LineNumbers);
			textElement.EnabledControls=TextElementControls.AllArray;
			styles["LineNumbers"]=textElement;
			// A code snippet's fields while it is edited (022's snippet controllers read them); a field's copies are framed by dots in their fore colour.
			styles["SnippetField"] = new TextElement(FontStyle.Regular, Color.Empty, Color.FromArgb(204, 232, 255), "SnippetField", TextElementControls.BackColorArray, true);
			styles["DependentSnippetMarker"] = new TextElement(FontStyle.Regular, Color.Gray, Color.Transparent, "DependentSnippetMarker", TextElementControls.BackColorArray, true);
			
			// Without the AdvancedFontsColorsList feature the table ends with the seven entries
			// above; the dark fill checks the same flag, so both tables keep equal key sets.
			if (!ServiceManager.GetService<IShell>().InitParameters.Features.AdvancedFontsColorsList)
			{
				return;
			}
			
			// AllArray with the ForeColorArray bits masked out enables every control except fore
			// colour.
			textElement=new TextElement(FontStyle.Regular,  Color.Empty, Color.FromArgb(219, 224, 204), TextEditorSR.TextEditorOption_BraceMatching, TextElementControls.AllArray & ~TextElementControls.ForeColorArray, false);
			styles["BraceMatching"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.White, Color.Maroon, TextEditorSR.TextEditorOption_Breakpoint, TextElementControls.ForeColorArray | TextElementControls.BackColorArray, false);
			styles["Breakpoint"]=textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.White, Color.Maroon, TextEditorSR.TextEditorOption_BreakpointDisabled, TextElementControls.ForeColorArray | TextElementControls.BackColorArray, true);
			styles["BreakpointDisabled"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Yellow, Color.Maroon, TextEditorSR.TextEditorOption_BreakpointError, TextElementControls.ForeColorArray | TextElementControls.BackColorArray, false);
			styles["BreakpointInvalid"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Blue, Color.Transparent, TextEditorSR.TextEditorOption_BuiltinDataType);
			styles["DataType"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Magenta, Color.Transparent, TextEditorSR.TextEditorOption_BuiltinFunction);
			styles["Function"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Black, Color.LightGreen, TextEditorSR.TextEditorOption_CallReturn, TextElementControls.ForeColorArray | TextElementControls.BackColorArray, false);
			styles["CallReturn"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Green, Color.Transparent, TextEditorSR.TextEditorOption_Comment);
			styles["Comment"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Black, Color.Yellow, TextEditorSR.TextEditorOption_CurrentStatement, TextElementControls.ForeColorArray | TextElementControls.BackColorArray, false);
			styles["CurrentStatement"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Teal, Color.Transparent, TextEditorSR.TextEditorOption_Identifier);
			styles["Identifier"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Blue, Color.Transparent, TextEditorSR.TextEditorOption_Keyword);
			styles["Keyword"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, SystemColors.ControlText, Color.Transparent, TextEditorSR.TextEditorOption_Number);
			styles["Number"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Blue, Color.Transparent, TextEditorSR.TextEditorOption_ProgramBlockLabel);
			styles["ProgramLabel"]= textElement;
			
			// Built with fore and back colour enabled, then narrowed to fore colour alone by the
			// next line, which replaces the constructor's mask. The key contains a space and must
			// be looked up with it.
			textElement=new TextElement(FontStyle.Regular, Color.Lavender, Color.Transparent, TextEditorSR.TextEditorOption_SelectMarker, TextElementControls.ForeColorArray | TextElementControls.BackColorArray, true);
			textElement.EnabledControls =TextElementControls.ForeColorArray;
			styles["Select Marker"]=textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Red, Color.Transparent, TextEditorSR.TextEditorOption_String);
			styles["String"]=textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Teal, Color.Transparent, TextEditorSR.TextEditorOption_Variable);
			styles["UserVariable"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Gray, Color.Transparent, TextEditorSR.TextEditorOption_Operator);
			styles["Operator"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Gray, Color.Transparent, TextEditorSR.TextEditorOption_Delimiter);
			styles["Delimiter"]=textElement;
			
			// Limited to the fore colour after construction, like Select Marker.
			textElement=new TextElement(FontStyle.Regular, Color.Teal, Color.Transparent, TextEditorSR.TextEditorOption_Whitespace);
			textElement.EnabledControls = TextElementControls.ForeColorArray;
			styles["Whitespace"]= textElement;
			
			// The XML entries from here on each get every control enabled after construction, as
			// Code does.
			textElement=new TextElement(FontStyle.Regular, Color.Blue, Color.Transparent, TextEditorSR.TextEditorOption_XmlStrings);
			textElement.EnabledControls = TextElementControls.AllArray;
			styles["reswords"]= textElement;

			textElement=new TextElement(FontStyle.Regular, Color.FromArgb(0, 128, 0), Color.Transparent, TextEditorSR.TextEditorOption_XmlComments);
			textElement.EnabledControls =TextElementControls.AllArray;
			styles["comments"]= textElement;

			textElement=new TextElement(FontStyle.Regular, Color.Maroon, Color.Transparent, TextEditorSR.TextEditorOption_XmlTagnames);
			textElement.EnabledControls = TextElementControls.AllArray;
			styles["strings"]= textElement;

			textElement=new TextElement(FontStyle.Regular, Color.Red, Color.Transparent, TextEditorSR.TextEditorOption_XmlAttributeName);
			textElement.EnabledControls = TextElementControls.AllArray;
			styles["htmlparams"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Blue, Color.Transparent, TextEditorSR.TextEditorOption_XmlWhitespace);
			textElement.EnabledControls = TextElementControls.AllArray;
			styles["whitespace"]= textElement;
			
			textElement=new TextElement(FontStyle.Regular, Color.Blue, Color.Transparent, TextEditorSR.TextEditorOption_XmlDelimiter);
			textElement.EnabledControls = TextElementControls.AllArray;
			styles["openclosetag"]= textElement;

		}

		/// <summary>
		/// Mirrors FillLightStyles key for key, in the same order and with the same feature
		/// cut-off, changing only colours; the Code entry uses a fixed grey of (220, 220, 220) in
		/// place of the system text colour.
		/// </summary>
		private void FillDarkStyles(SortedList<string, ColoredElement> styles)
		{
			TextElement textElement = new TextElement(FontStyle.Regular, Color.FromArgb(220, 220, 220), Color.Transparent, TextEditorSR.TextEditorOption_PlainText);
			textElement.EnabledControls = TextElementControls.AllArray;
			styles["Code"] = textElement; 

			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(220, 220, 220), Color.FromArgb(51, 153, 255), TextEditorSR.TextEditorOption_SelectedLine, TextElementControls.ForeColorArray | TextElementControls.BackColorArray, false);
			styles["SelectedLine"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(64, 64, 64), Color.FromArgb(0, 255, 255), TextEditorSR.TextEditorOption_HighlightReferences, TextElementControls.BackColorArray, false);
			styles["HighlightReferences"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.DarkGreen, Color.Transparent, TextEditorSR.TextEditorOption_Region);
			styles["Region"] = textElement; 
			
			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(43, 145, 175), Color.Transparent, TextEditorSR.TextEditorOption_LineNumbers);
			textElement.EnabledControls = TextElementControls.AllArray;
			styles["LineNumbers"] = textElement; 
			// Same empty fore colour and enabled controls as the light-theme snippet field, with a
			// darker background.
			styles["SnippetField"] = new TextElement(FontStyle.Regular, Color.Empty, Color.FromArgb(38, 79, 120), "SnippetField", TextElementControls.BackColorArray, true);
			styles["DependentSnippetMarker"] = new TextElement(FontStyle.Regular, Color.Silver, Color.Transparent, "DependentSnippetMarker", TextElementControls.BackColorArray, true);
			
			// Same cut-off as the light fill, keeping the two tables' key sets equal.
			if (!ServiceManager.GetService<IShell>().InitParameters.Features.AdvancedFontsColorsList)
			{
				return;
			}
			
			textElement = new TextElement(FontStyle.Regular, Color.Empty, Color.FromArgb(14, 69, 131), TextEditorSR.TextEditorOption_BraceMatching, TextElementControls.AllArray & ~TextElementControls.ForeColorArray, false);
			styles["BraceMatching"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.White, Color.Maroon, TextEditorSR.TextEditorOption_Breakpoint, TextElementControls.ForeColorArray | TextElementControls.BackColorArray, false);
			styles["Breakpoint"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.IndianRed, Color.Maroon, TextEditorSR.TextEditorOption_BreakpointDisabled, TextElementControls.ForeColorArray | TextElementControls.BackColorArray, true);
			styles["BreakpointDisabled"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(255, 219, 163), Color.Maroon, TextEditorSR.TextEditorOption_BreakpointError, TextElementControls.ForeColorArray | TextElementControls.BackColorArray, false);
			styles["BreakpointInvalid"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(78, 201, 176), Color.Transparent, TextEditorSR.TextEditorOption_BuiltinDataType);
			styles["DataType"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.Magenta, Color.Transparent, TextEditorSR.TextEditorOption_BuiltinFunction);
			styles["Function"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.Black, Color.FromArgb(124, 165, 160), TextEditorSR.TextEditorOption_CallReturn, TextElementControls.ForeColorArray | TextElementControls.BackColorArray, false);
			styles["CallReturn"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(96, 139, 78), Color.Transparent, TextEditorSR.TextEditorOption_Comment);
			styles["Comment"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.Black, Color.FromArgb(239, 242, 132), TextEditorSR.TextEditorOption_CurrentStatement, TextElementControls.ForeColorArray | TextElementControls.BackColorArray, false);
			styles["CurrentStatement"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.White, Color.Transparent, TextEditorSR.TextEditorOption_Identifier);
			styles["Identifier"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(86, 156, 214), Color.Transparent, TextEditorSR.TextEditorOption_Keyword);
			styles["Keyword"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(181, 206, 168), Color.Transparent, TextEditorSR.TextEditorOption_Number);
			styles["Number"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.DeepSkyBlue, Color.Transparent, TextEditorSR.TextEditorOption_ProgramBlockLabel);
			styles["ProgramLabel"] = textElement;

			// As in the light table, the constructor's mask is replaced by fore colour alone.
			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(67, 67, 70), Color.Transparent, TextEditorSR.TextEditorOption_SelectMarker, TextElementControls.ForeColorArray | TextElementControls.BackColorArray, true);
			textElement.EnabledControls = TextElementControls.ForeColorArray;
			styles["Select Marker"] = textElement;

			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(214, 157, 133), Color.Transparent, TextEditorSR.TextEditorOption_String);
			styles["String"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.Teal, Color.Transparent, TextEditorSR.TextEditorOption_Variable);
			styles["UserVariable"] = textElement; 
			
			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(180, 180, 180), Color.Transparent, TextEditorSR.TextEditorOption_Operator);
			styles["Operator"] = textElement; 
			
			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(180, 180, 180), Color.Transparent, TextEditorSR.TextEditorOption_Delimiter);
			styles["Delimiter"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.Teal, Color.Transparent, TextEditorSR.TextEditorOption_Whitespace);
			textElement.EnabledControls = TextElementControls.ForeColorArray;
			styles["Whitespace"] = textElement; 
			
			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(200, 200, 200), Color.Transparent, TextEditorSR.TextEditorOption_XmlStrings);
			textElement.EnabledControls = TextElementControls.AllArray;
			styles["reswords"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(96, 139, 78), Color.Transparent, TextEditorSR.TextEditorOption_XmlComments);
			textElement.EnabledControls = TextElementControls.AllArray;
			styles["comments"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(86, 156, 214), Color.Transparent, TextEditorSR.TextEditorOption_XmlTagnames);
			textElement.EnabledControls = TextElementControls.AllArray;
			styles["strings"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(146, 202, 244), Color.Transparent, TextEditorSR.TextEditorOption_XmlAttributeName);
			textElement.EnabledControls = TextElementControls.AllArray;
			styles["htmlparams"] = textElement;
			
			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(86, 156, 214), Color.Transparent, TextEditorSR.TextEditorOption_XmlWhitespace);
			textElement.EnabledControls = TextElementControls.AllArray;
			styles["whitespace"] = textElement;

			textElement = new TextElement(FontStyle.Regular, Color.FromArgb(128, 128, 128), Color.Transparent, TextEditorSR.TextEditorOption_XmlDelimiter);
			textElement.EnabledControls = TextElementControls.AllArray;
			styles["openclosetag"] = textElement;
		}

		/// <summary>
		/// Styles are copied through the aggregate before the base class copies the simple options;
		/// Load and Save below run in the opposite order, base first.
		/// </summary>
		public override void CopyTo(IOptionGroup optionGroup)
		{
			this.stylesAggregate.CopyTo(optionGroup);
			base.CopyTo(optionGroup);
		}

		/// <summary>
		/// The registry key goes to the base class for the simple options first, then to the styles
		/// aggregate.
		/// </summary>
		public override void Load(Microsoft.Win32.RegistryKey key)
		{
			base.Load(key);
			this.stylesAggregate.Load(key);
		}

		/// <summary>
		/// Same order as the registry overload: base options first, then styles.
		/// </summary>
		public override void Load(IObjectStorage storage)
		{
			base.Load(storage);
			this.stylesAggregate.Load(storage);
		}

		/// <summary>
		/// Saving follows loading's order, base options before styles, for both the registry and
		/// the XML writer.
		/// </summary>
		public override void Save(Microsoft.Win32.RegistryKey key)
		{
			base.Save(key);
			this.stylesAggregate.Save(key);
		}

		public override void Save(XmlWriter xmlOut)
		{
			base.Save(xmlOut);
			this.stylesAggregate.Save(xmlOut);
		}

		/// <summary>
		/// Builds a fresh table for the current theme without touching the stored ones, so callers
		/// can offer defaults without losing the user's edits. The font comes from TextElement's
		/// defaults, not from the "Code" entry.
		/// </summary>
		public IDictionary GetDefaults(out string fontName, out float fontSize)
		{
			// Filled by the same methods SetDefaults uses, so it has the same 7 or 32 keys
			// depending on the feature flag; the theme is read once, at call time.
			SortedList<string, ColoredElement> sortedList = new SortedList<string, ColoredElement>(28);
			if (ServiceManager.VisualStyle.IsDark)
			{
				this.FillDarkStyles(sortedList);
			}
			else
			{
				this.FillLightStyles(sortedList);
			}
			fontName = TextElement.DefaultFontName;
			fontSize = TextElement.DefaultFontSize;
			// SortedList<string, ColoredElement> also implements the non-generic IDictionary, so
			// it is returned as that without conversion.
			return sortedList;
		}

		public IDictionary<string, ColoredElement> GetStyles(bool dark)
		{
			// Returns the stored table for the requested theme regardless of the current theme; it
			// is the live list, so edits through it persist in this group.
			return (!dark) ? this.lightStyles : this.darkStyles;
		}
	}
}
