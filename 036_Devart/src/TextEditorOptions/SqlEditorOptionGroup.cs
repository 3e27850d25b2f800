/*
 * Reflects the host IDE's SQL editor settings: colors and font styles from the DTE
 * "FontsAndColors"/"TextEditor" items, and tab and indent sizes from the registry. The constructor
 * reads the DTE, the IDE kind and its major version from the shell's init parameters. These values
 * decide which items are read and whether the identifier-background adjustment applies.
 * SetDefaults calls LoadEditorSettings, which fills fontColorsOptions under internal keys.
 * GetValue returns those entries along with the persisted tab values. CopyTo clones them into
 * another group. Any item that is missing or cannot be read falls back to defaultTextElements.
 */
namespace TextEditorOptions
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using EnvDTE;
	using EnvDTE80;
	using Devart.SytaTor.Vs;
	using Devart.Shell.Common;
	using Devart.Shell.Common.OptionGroup;
	using Microsoft.Win32;
	using Devart.Shell;
	using Microsoft.VisualStudio.Shell.Interop;
	using Devart.Shell.Utils;
	internal class SqlEditorOptionGroup : OptionGroup
	{
		DTE2 dte;
		Devart.SytaTor.SqlServer.Addin.Shell.AddInIde addInIde;
		Int32 ideMajorVersion;
		/// <summary>
		/// The capacity of 2 is only a starting size; LoadEditorSettings adds ten keys, and the
		/// list grows to hold them.
		/// </summary>
		SortedList<string, ColoredElement> fontColorsOptions = new SortedList<string, ColoredElement>(2);
		IndentStyle indentStyle;
		/// <summary>
		/// These fallbacks are keyed by the IDE item names passed to ReadTextElement, not by the
		/// internal keys of fontColorsOptions.
		/// </summary>
		Dictionary<string, TextElement> defaultTextElements = new Dictionary<string, TextElement>
		{
			{ "Identifier", new TextElement(System.Drawing.FontStyle.Regular, System.Drawing.Color.Black, System.Drawing.Color.White, "Identifier") { FontName = VisualStyleConstants.FontMonotype.FontFamily.Name } },
			{ "Keyword", new TextElement(System.Drawing.FontStyle.Regular, System.Drawing.Color.Blue, System.Drawing.Color.White, "Keyword") { FontName = VisualStyleConstants.FontMonotype.FontFamily.Name } },
			{ "SQL System Function", new TextElement(System.Drawing.FontStyle.Regular, System.Drawing.Color.Magenta, System.Drawing.Color.White, "SQL System Function") { FontName = VisualStyleConstants.FontMonotype.FontFamily.Name } },
			{ "SQL Operator", new TextElement(System.Drawing.FontStyle.Regular, System.Drawing.Color.Gray, System.Drawing.Color.White, "SQL Operator") { FontName = VisualStyleConstants.FontMonotype.FontFamily.Name } },
			{ "Selected Text", new TextElement(System.Drawing.FontStyle.Regular, System.Drawing.Color.White, Color.FromArgb(49, 106, 197), "Selected Text") { FontName = VisualStyleConstants.FontMonotype.FontFamily.Name } },
			{ "Plain Text", new TextElement(System.Drawing.FontStyle.Regular, System.Drawing.Color.Black,  System.Drawing.Color.White, "Plain Text") { FontName = VisualStyleConstants.FontMonotype.FontFamily.Name } },
			{ "Brace Matching (Rectangle)", new TextElement(System.Drawing.FontStyle.Regular, System.Drawing.Color.Black,  Color.FromArgb(49, 106, 197), "Brace Matching (Rectangle)") { FontName = VisualStyleConstants.FontMonotype.FontFamily.Name } },
			{ "Code Snippet Field", new TextElement(System.Drawing.FontStyle.Regular, System.Drawing.Color.Black,  Color.FromArgb(255, 201, 113), "Code Snippet Field") { FontName = VisualStyleConstants.FontMonotype.FontFamily.Name } },
			{ "Code Snippet Dependent Field", new TextElement(System.Drawing.FontStyle.Regular, System.Drawing.Color.Black,  Color.FromArgb(128, 96, 96, 96), "Code Snippet Dependent Field") { FontName = VisualStyleConstants.FontMonotype.FontFamily.Name } }
		};

		public SqlEditorOptionGroup()
		{
			// InitParameters must be AddInInitParameters; otherwise the as-cast gives null and
			// reading DTE throws NullReferenceException.
			Devart.SytaTor.SqlServer.Addin.Shell.AddInInitParameters initParameters = ((ShellBase)ServiceManager.GetService<IShell>()).InitParameters as Devart.SytaTor.SqlServer.Addin.Shell.AddInInitParameters;
			this.dte = initParameters.DTE;
			this.addInIde = initParameters.AddInIde;
			this.ideMajorVersion = initParameters.IdeVersion.Major;
		}

		[Persistent] public Boolean KeepTabs { get; private set; }
		[Persistent] public Int32 TabSize { get; private set; }
		[Persistent] public Int32 IndentSize { get; private set; }

		/// <summary>
		/// Adjusts only the Identifier background, and only for Visual Studio with major version
		/// 11. When the incoming background equals 16777215, or the stored read-only default equals
		/// 16777217, it uses the default Plain Text background with auto colors suppressed. Every
		/// other element keeps its own value.
		/// </summary>
		System.Drawing.Color GetBackgroundColor(String elementName, UInt32 background)
		{
			UInt32 color = background;
			if (elementName == "Identifier" && this.ideMajorVersion == 11 && this.addInIde == Devart.SytaTor.SqlServer.Addin.Shell.AddInIde.VisualStudio)
			{
				if (background == 16777215 || GetStoredBackground(elementName, __FCSTORAGEFLAGS.FCSF_READONLY | __FCSTORAGEFLAGS.FCSF_LOADDEFAULTS) == 16777217)
				{
					color = GetStoredBackground("Plain Text", __FCSTORAGEFLAGS.FCSF_READONLY | __FCSTORAGEFLAGS.FCSF_LOADDEFAULTS | __FCSTORAGEFLAGS.FCSF_NOAUTOCOLORS);
				}
			}
			// FromOle reads the value as an OLE color. Convert.ToInt32 throws OverflowException
			// for values above Int32.MaxValue, and the try block in ReadTextElement catches it.
			return System.Drawing.ColorTranslator.FromOle(Convert.ToInt32(color));
		}
		UInt32 GetStoredBackground(String elementName, __FCSTORAGEFLAGS flags)
		{
			// Reads one item's background straight from the font-and-color storage for a fixed
			// category, closing the category before it returns.
			IVsFontAndColorStorage storage = (IVsFontAndColorStorage)ServicesSupplier.GetService(typeof(SVsFontAndColorStorage).GUID);
			Guid category = new Guid("A27B4E24-A735-4D1D-B8E7-9716E1E3D8E0");
			storage.OpenCategory(ref category, (UInt32)flags);
			ColorableItemInfo[] items = new ColorableItemInfo[1];
			storage.GetItem(elementName, items);
			storage.CloseCategory();
			return items[0].crBackground;
		}

		TextElement ReadTextElement(FontsAndColorsItems items, String elementName, Boolean translucentBackground = false)
		{
			ColorableItems item = items.Item(elementName);
			// An item the IDE does not expose returns the built-in default for that name.
			if (item == null)
			{
				return this.defaultTextElements[elementName];
			}
			try
			{
				System.Drawing.Color foreground = System.Drawing.ColorTranslator.FromOle(Convert.ToInt32(item.Foreground));
				System.Drawing.Color background = this.GetBackgroundColor(elementName, item.Background);
				System.Drawing.FontStyle fontStyle = item.Bold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular;
				// All three flags start set. The translucent branch below clears only the
				// background flag.
				TextElementControls controls = TextElementControls.ForeColorArray | TextElementControls.BackColorArray | TextElementControls.FontStyleArray;
				if (translucentBackground)
				{
					// Alpha 128 makes the background about half transparent.
					background = System.Drawing.Color.FromArgb(128, background);
					controls &= ~TextElementControls.BackColorArray;
				}
				return new TextElement(fontStyle, foreground, background, (String)null, controls, false) { FontName = VisualStyleConstants.FontMonotype.FontFamily.Name };
			}
			catch (Exception ex)
			{
				Devart.Shell.Utils.Tracer.WriteErrorLine("Error while reading text element \"{0}\"", elementName);
				Devart.Shell.Utils.Tracer.WriteException(ex);
				return this.defaultTextElements[elementName];
			}
		}
		Boolean IsNewEditor ()
		{
			// && binds tighter than ||, so the test reads: Visual Studio 10 or later, or SQL
			// Studio 11 or later. For example, Visual Studio 9 gives false and SQL Studio 11 gives
			// true.
			return this.addInIde == Devart.SytaTor.SqlServer.Addin.Shell.AddInIde.VisualStudio && this.ideMajorVersion >= 10 || this.addInIde == Devart.SytaTor.SqlServer.Addin.Shell.AddInIde.SqlStudio && this.ideMajorVersion >= 11;
		}
		void LoadEditorSettings()
		{
			EnvDTE.Properties properties = this.dte.get_Properties("FontsAndColors", "TextEditor");
			FontsAndColorsItems items = properties.Item("FontsAndColorsItems").Object as FontsAndColorsItems;
			this.fontColorsOptions["Identifier"] = this.ReadTextElement(items, "Identifier");
			this.fontColorsOptions["Keyword"] = this.ReadTextElement(items, "Keyword");
			this.fontColorsOptions["Function"] = this.ReadTextElement(items, "SQL System Function");
			// DataType is given the same element object as Keyword, not a second copy.
			this.fontColorsOptions["DataType"] = this.fontColorsOptions["Keyword"];
			this.fontColorsOptions["Operator"] = this.ReadTextElement(items, "SQL Operator");
			// In the newer editors the selection background is drawn translucent.
			this.fontColorsOptions["SelectedLine"] = this.ReadTextElement(items, "Selected Text", this.IsNewEditor ());
			// Newer editors take the highlighted-reference marker; older ones take the
			// brace-matching rectangle.
			this.fontColorsOptions["HighlightReferences"] = this.IsNewEditor() ? ReadTextElement(items, "MarkerFormatDefinition/HighlightedReference") : ReadTextElement(items, "Brace Matching (Rectangle)");
			this.fontColorsOptions["Text"] = this.ReadTextElement(items, "Plain Text");
			this.fontColorsOptions["DependentSnippetMarker"] = this.ReadTextElement(items, "Code Snippet Dependent Field");
			this.fontColorsOptions["SnippetField"] = this.ReadTextElement(items, "Code Snippet Field");
			// The subkey depends on the IDE kind and is joined to the DTE's RegistryRoot under
			// HKEY_CURRENT_USER.
			String editorKeyPath = (this.addInIde == Devart.SytaTor.SqlServer.Addin.Shell.AddInIde.VisualStudio) ? "\\Text Editor\\SQL" : "\\Text Editor\\T-SQL90";
			using (RegistryKey editorKey = Registry.CurrentUser.OpenSubKey(this.dte.RegistryRoot + editorKeyPath, false))
			{
				// The key and each value must exist as integers; a missing key or value makes the
				// access or unboxing throw.
				this.TabSize = (Int32)editorKey.GetValue("Tab Size");
				// Any nonzero "Insert Tabs" value makes KeepTabs true.
				this.KeepTabs = !((Int32)editorKey.GetValue("Insert Tabs") == 0);
				this.IndentSize = (Int32)editorKey.GetValue("Indent Size");
			}
		}
		public override object GetValue(String name)
		{
			// Names not listed here go to the base class.
			switch (name)
			{
				case "FontColorsOptions":
					return fontColorsOptions;
				case "KeepTabs":
					return this.KeepTabs;
				case "TabSize":
					return this.TabSize;
				case "IndentSize":
					return this.IndentSize;
				case "IndentStyle":
					return this.indentStyle;
			}
			return base.GetValue(name);
		}

		public override void SetDefaults()
		{
			// The base defaults are set first, and the IDE settings loaded after them overwrite
			// the entries for the same names.
			base.SetDefaults();
			LoadEditorSettings();
		}

		public override void CopyTo(IOptionGroup target)
		{
			base.CopyTo(target);
			// The target must be a SqlEditorOptionGroup, or the cast throws InvalidCastException.
			SqlEditorOptionGroup group = (SqlEditorOptionGroup)target;
			// The pairs are copied into a new list, so replacing a key in one group does not
			// change the other.
			group.fontColorsOptions = new SortedList<String, ColoredElement>(this.fontColorsOptions);
			group.KeepTabs = this.KeepTabs;
			group.TabSize = this.TabSize;
			group.IndentSize = this.IndentSize;
		}
	}
}
