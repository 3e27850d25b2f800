/*
 * Keeps a detached copy of page-list display options and mirrors them onto a PrintPreviewPageList
 * once one is attached. While pageList is null, each getter returns its backing field and each
 * setter only stores the value; once attached, getters read the live list and setters write both
 * the field and the list. Refresh pulls the live values back into the fields so they carry over to
 * a later Attach, and Attach pushes the stored fields onto the new list. The nested
 * PrintSettingsBinder is held in the first page's State object and is refreshed right after it is
 * read.
 */
using VelneNo.Syntax;
using System.Drawing.Printing;
using System.Security;

namespace VelneNo.Editor
{
	internal class EditorOptionsBinder
	{
		private PrintPreviewPageList pageList;

		private PrintSettingsBinder printSettings;

		/// <summary>
		/// Colors are held as text and converted with ColorText on every read or write, so the
		/// default here is the name of a Defaults color, not a Color value.
		/// </summary>
		private string primary = Defaults.DarkFaceColor.Name;

		private string secondary = Defaults.FrameColor.Name;

		private bool wordWrap = true;

		private bool showRuler;

		private LayoutMode colorScheme;

		private ControlSplit wrapMode = Defaults.DefaultFillFlags;

		private RulerBars caretStyle;

		private ValueSplit zoomLevel = Defaults.DefaultPrintMode;

		public EditorOptionsBinder()
		{
		}

		/// <summary>
		/// Chains to the parameterless constructor so the field defaults are set, but nothing is
		/// pushed to the given list until Attach or a setter runs, so the list keeps its own
		/// settings.
		/// </summary>
		public EditorOptionsBinder(PrintPreviewPageList pageList)
			: this()
		{
			this.pageList = pageList;
		}

		/// <summary>
		/// Does nothing while detached, because each getter would just return the field it would be
		/// assigned back to.
		/// </summary>
		public virtual void Refresh()
		{
			if (pageList != null)
			{
				primary = this.Primary();
				secondary = this.Secondary();
				// Reading the nested binder first means its own Refresh below runs on the instance
				// the first page currently holds.
				printSettings = this.PrintSettings();
				wordWrap = this.WordWrap();
				colorScheme = this.ColorScheme();
				wrapMode = this.WrapMode();
				caretStyle = this.CaretStyle();
				zoomLevel = this.ZoomLevel();
				showRuler = this.ShowRuler();
				// The first page's State may hold no binder, and then the nested refresh is
				// skipped.
				if (printSettings != null)
				{
					printSettings.Refresh();
				}
			}
		}

		public virtual void Attach(PrintPreviewPageList pageList)
		{
			// The field must be set before the setters run, since each one forwards only when
			// pageList is non-null; passing null detaches and keeps the stored values.
			this.pageList = pageList;
			this.SetPrimary(primary);
			this.SetSecondary(secondary);
			// A null printSettings is stored but not written to the first page, so the page keeps
			// whatever State it already had.
			this.SetPrintSettings(printSettings);
			this.SetWordWrap(wordWrap);
			this.SetColorScheme(colorScheme);
			this.SetWrapMode(wrapMode);
			this.SetCaretStyle(caretStyle);
			this.SetZoomLevel(zoomLevel);
			this.SetShowRuler(showRuler);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Primary()
		{
			if (pageList == null)
			{
				return primary;
			}
			// The list's paper color is turned into text here, the reverse of the ParseColor call
			// in SetPrimary.
			return ColorText.ColorToText(pageList.PaperColor());
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetPrimary(string value)
		{
			primary = value;
			if (pageList != null)
			{
				pageList.SetPaperColor(ColorText.ParseColor(value));
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Secondary()
		{
			if (pageList == null)
			{
				return secondary;
			}
			return ColorText.ColorToText(pageList.BorderColor());
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSecondary(string value)
		{
			secondary = value;
			if (pageList != null)
			{
				pageList.SetBorderColor(ColorText.ParseColor(value));
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool WordWrap()
		{
			if (pageList == null)
			{
				return wordWrap;
			}
			// This value is read from and written to the list's ShowGaps setting; likewise
			// ColorScheme maps to LayoutMode, WrapMode to BarOptions, CaretStyle to VisibleBars,
			// ZoomLevel to BorderStyle and ShowRuler to IsSelectingAll.
			return pageList.ShowGaps();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetWordWrap(bool value)
		{
			wordWrap = value;
			if (pageList != null)
			{
				pageList.SetShowGaps(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public LayoutMode ColorScheme()
		{
			if (pageList == null)
			{
				return colorScheme;
			}
			return pageList.LayoutMode();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetColorScheme(LayoutMode value)
		{
			colorScheme = value;
			if (pageList != null)
			{
				pageList.SetLayoutMode(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ControlSplit WrapMode()
		{
			if (pageList == null)
			{
				return wrapMode;
			}
			return pageList.BarOptions();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetWrapMode(ControlSplit value)
		{
			wrapMode = value;
			if (pageList != null)
			{
				pageList.SetBarOptions(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public RulerBars CaretStyle()
		{
			if (pageList == null)
			{
				return caretStyle;
			}
			return pageList.VisibleBars();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetCaretStyle(RulerBars value)
		{
			caretStyle = value;
			if (pageList != null)
			{
				pageList.SetVisibleBars(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ValueSplit ZoomLevel()
		{
			if (pageList == null)
			{
				return zoomLevel;
			}
			return pageList.BorderStyle();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetZoomLevel(ValueSplit value)
		{
			zoomLevel = value;
			if (pageList != null)
			{
				pageList.SetBorderStyle(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public PrintSettingsBinder PrintSettings()
		{
			if (pageList == null)
			{
				return printSettings;
			}
			// The first page must be a PageView whose State is null or a PrintSettingsBinder,
			// since both casts are direct and throw on any other type.
			return (PrintSettingsBinder)(object)((PageView)(object)pageList.FirstPage()).State;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetPrintSettings(PrintSettingsBinder value)
		{
			printSettings = value;
			// A null value only clears the field; the page's State is left untouched.
			if (pageList != null && value != null)
			{
				((PageView)(object)pageList.FirstPage()).State = (object)value;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool ShowRuler()
		{
			if (pageList == null)
			{
				return showRuler;
			}
			return pageList.IsSelectingAll();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetShowRuler(bool value)
		{
			showRuler = value;
			if (pageList != null)
			{
				pageList.SetSelectingAll(value);
			}
		}
	}
}
