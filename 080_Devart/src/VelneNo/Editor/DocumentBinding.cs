using System;
using System.Drawing;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// Stores the settings of an editor and transfers them to and from the editor.
	/// </summary>
	internal class DocumentBinding
	{
		#region Variables

		/// <summary>
		/// While null, every property reads and writes only its backing field; once set, reads go
		/// to the editor and writes go to both.
		/// </summary>
		private SourceEditor editor = null;
		private string filePath;
		private Point caretPosition;
		private bool wordWrap;
		private bool showLineNumbers;
		private int tabWidth;
		private bool isEnabled;
		private bool overwrite;
		private int scrollOffset;
		private ModelBinder syntax;
		private EditorOptionsProxy decoration;
		private PenStyle fillStyle;
		private TextAppearance textFormat = Defaults.DefaultWrapFlags;
		private TextAlignment alignment = Defaults.DefaultBorderFlags;
		private TokenInfo[] entries = new TokenInfo[0];
		private LinkedSegment[] layers = new LinkedSegment[0];
		private FontChoice fontSetting = Defaults.DefaultPaintFlags;
		private char[] content = new char[0];
		private char[] placeholder = new char[0];

		#endregion Variables

		#region Construction
		/// <summary>
		/// Creates an empty instance
		/// </summary>
		public DocumentBinding()
		{
		}

		/// <summary>
		/// Creates an instance for the specified editor.
		/// The editor is held but not copied.
		/// </summary>
		public DocumentBinding(SourceEditor simpleEditControl) : this()
		{
			editor = simpleEditControl;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Saves the properties of the control.
		/// </summary>
		public virtual void LoadFromHost()
		{
			// Without an attached editor there is nothing to read, so the stored values stay as
			// they are.
			if (editor == null)
				return ;
			filePath = FilePath;
			caretPosition = CaretPosition;
			entries = Entries;
			layers = Layers;
			textFormat = TextFormat;
			wordWrap = WordWrap;
			showLineNumbers = ShowLineNumbers;
			alignment = Alignment;
			fontSetting = FontSetting;
			tabWidth = TabWidth;
			isEnabled = IsEnabled;
			overwrite = Overwrite;
			fillStyle = FillStyle;
			scrollOffset = ScrollOffset;
			// Syntax and Decoration are read before Refresh and Pull run on them, so those calls
			// act on the objects the editor currently holds.
			syntax = Syntax;
			decoration = Decoration;
			if ((syntax != null))
				syntax.Refresh();
			if ((decoration != null))
				decoration.Pull();
			// The bracket arrays are taken last, after the syntax and document options have been
			// refreshed.
			content = Content;
			placeholder = Placeholder;
		}

		/// <summary>
		/// Sets the properties from the class into the control.
		/// </summary>
		public virtual void PushToHost(SourceEditor host)
		{
			// Attaching first makes every assignment below forward to this host as well as to the
			// fields.
			editor = host;
			// The assignments are wrapped in one update so the host can defer its work until all
			// settings are in; the finally block always closes the update, even if a setter
			// throws.
			host.BeginEdit(EditAction.Update);
			try
			{
			FilePath = filePath;
			CaretPosition = caretPosition;
			TextFormat = textFormat;
			WordWrap = wordWrap;
			ShowLineNumbers = showLineNumbers;
			Alignment = alignment;
			FontSetting = fontSetting;
			TabWidth = tabWidth;
			IsEnabled = isEnabled;
			Overwrite = overwrite;
			// A null Syntax or Decoration is kept in the field but never reaches the editor, so
			// the editor's current binder and options survive the push.
			Syntax = syntax;
			Decoration = decoration;
			FillStyle = fillStyle;
			ScrollOffset = scrollOffset;
			// Entries and Layers clear the editor's layers before refilling them; they run after
			// the scalar settings.
			Entries = entries;
			Layers = layers;
			Content = content;
			Placeholder = placeholder;
			} finally { host.EndEdit(); }
		}
		#endregion

		#region Properties

		/// <summary>
		/// Sets or gets the bracket mode of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public PenStyle FillStyle
		{
			get
			{
				if (editor == null)
					// If no editor is attached, this class is meant to be an independent storage
					return fillStyle;
				return editor.GetBracketMode();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				fillStyle = value;
				if (editor != null)
					editor.SetBracketMode(value);
			}
		}

		/// <summary>
		/// Sets or gets the tab width of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int ScrollOffset
		{
			get
			{
				if (editor == null)
					// If no editor is attached, this class is meant to be an independent storage
					return scrollOffset;
				// This property reads and writes the editor's tab width through GetTabWidth and
				// SetTabWidth.
				return editor.GetTabWidth();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				scrollOffset = value;
				if (editor != null)
					editor.SetTabWidth(value);
			}
		}

		/// <summary>
		/// Sets or gets the caption of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string FilePath
		{
			get
			{
				if (editor == null)
					// If no editor is attached, this class is meant to be an independent storage
					return filePath;
				return editor.GetCaption();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				filePath = value;
				if (editor != null)
					editor.SetCaption(value);
			}
		}

		/// <summary>
		/// Sets or gets the caret position of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public Point CaretPosition
		{
			get
			{
				if (editor == null)
					// If no editor is attached, this class is meant to be an independent storage
					return caretPosition;
				return editor.GetCaretPosition();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				caretPosition = value;
				if (editor != null)
					editor.SetCaretPosition(value);
			}
		}

		/// <summary>
		/// Sets or gets the items of the selection layer of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TokenInfo[] Entries
		{
			get
			{
				if ((editor != null))
				{
					// Each item becomes a TokenInfo; markers that are not ExtendedAnnotation get
					// null name, description and category.
					TokenInfo[] result = new TokenInfo[editor.GetSelectionLayer().Count];
					for (int i = 0; i < editor.GetSelectionLayer().Count; i++)
					{
						AnnotationBase marker = editor.GetSelectionLayer().GetCell(i);
						if (marker is ExtendedAnnotation)
							result[i] = new TokenInfo(marker.Line, marker.Column, marker.Offset, ((ExtendedAnnotation) marker).Name(), ((ExtendedAnnotation) marker).Description(), ((ExtendedAnnotation) marker).Category());
						else
							result[i] = new TokenInfo(marker.Line, marker.Column, marker.Offset, (string) null, (string) null, (string) null);
					}
					return result;
				}
				else
					return entries;
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				// The array is stored before the editor is touched, so the field keeps the value
				// even when no editor is attached.
				entries = value;
				if (editor != null)
				{
					// The layer is cleared first, so the result replaces the old items rather than
					// adding to them; an empty array leaves the layer empty.
					editor.GetSelectionLayer().Clear();
					foreach (ExtendedAnnotation item in value)
					{
						// Items with any of name, description or category go back as TokenInfo;
						// items with all three null go back as a bare CaretPosition, matching how
						// the getter builds them.
						if (item.Name() != null || item.Description() != null || item.Category() != null)
							editor.GetSelectionLayer().Add(new TokenInfo(item.Line, item.Column, item.Offset, item.Name(), item.Description(), item.Category()));
						else
							editor.GetSelectionLayer().Add(new CaretPosition(item.Line, item.Column, item.Offset));
					}
				}
			}
		}

		/// <summary>
		/// Sets or gets the items of the marker layer of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public LinkedSegment[] Layers
		{
			get
			{
				if (editor != null)
				{
					// The array is sized from the layer count read before the loop, so the layer
					// must not change while it is being copied.
					LinkedSegment[] result = new LinkedSegment[(editor.GetMarkerLayer().Count)];
					for (int i = 0; i < editor.GetMarkerLayer().Count; i++)
						result[i] = ((TrackedCellGrid) editor.GetMarkerLayer()).GetSpannedCell(i);
					return result;
				}
				else
					return layers;
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				layers = value;
				if (editor != null)
				{
					// The marker layer is cast to TrackedCellGrid; the getter uses the same cast,
					// so both sides expect that layer type.
					TrackedCellGrid grid = (TrackedCellGrid) editor.GetMarkerLayer();
					grid.Clear();
					foreach (LinkedSegment marker in value)
					{
						grid.PlaceCell(marker.AsPoint, marker.Item, marker.LinkIndex, marker.Offset);
					}
				}
			}
		}

		/// <summary>
		/// Sets or gets the opening bracket characters used by the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public char[] Content
		{
			get
			{
				if (editor == null)
					return content;
				return editor.GetOpenBrackets();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				content = value;
				if (editor != null)
					editor.SetOpenBrackets(value);
			}
		}


		/// <summary>
		/// Sets or gets the closing bracket characters used by the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public char[] Placeholder
		{
			get
			{
				if (editor == null)
					return placeholder;
				return editor.GetCloseBrackets();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				placeholder = value;
				if (editor != null)
					editor.SetCloseBrackets(value);
			}
		}

		/// <summary>
		/// Sets or gets the selection mode of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TextAppearance TextFormat
		{
			get
			{
				if (editor == null)
					// If no editor is attached, this class is meant to be an independent storage
					return textFormat;
				return editor.GetSelectionMode();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				textFormat = value;
				if (editor != null)
					editor.SetSelectionMode(value);
			}
		}

		/// <summary>
		/// Sets or gets the locked mode of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool WordWrap
		{
			get
			{
				if (editor == null)
					// If no editor is attached, this class is meant to be an independent storage
					return wordWrap;
				return editor.GetLockedMode();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				wordWrap = value;
				if (editor != null)
					editor.SetLockedMode(value);
			}
		}

		/// <summary>
		/// Sets or gets the read-only mode of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool ShowLineNumbers
		{
			get
			{
				if (editor == null)
					// If no editor is attached, this class is meant to be an independent storage
					return showLineNumbers;
				return editor.GetReadOnlyMode();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				showLineNumbers = value;
				if (editor != null)
					editor.SetReadOnlyMode(value);
			}
		}

		/// <summary>
		/// Sets or gets the cursor mode of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public TextAlignment Alignment
		{
			get
			{
				if (editor == null)
					// If no editor is attached, this class is meant to be an independent storage
					return alignment;
				return editor.GetCursorMode();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				alignment = value;
				if (editor != null)
					editor.SetCursorMode(value);
			}
		}

		/// <summary>
		/// Sets or gets the edit flags of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public FontChoice FontSetting
		{
			get
			{
				if (editor == null)
					// If no editor is attached, this class is meant to be an independent storage
					return fontSetting;
				return editor.GetEditFlags();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				fontSetting = value;
				if (editor != null)
					editor.SetEditFlags(value);
			}
		}

		/// <summary>
		/// Sets or gets the undo limit of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int TabWidth
		{
			get
			{
				if (editor == null)
					// If no editor is attached, this class is meant to be an independent storage
					return tabWidth;
				return editor.GetUndoLimit();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				tabWidth = value;
				if (editor != null)
					editor.SetUndoLimit(value);
			}
		}

		/// <summary>
		/// Sets or gets the colorize mode of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool IsEnabled
		{
			get
			{
				if (editor == null)
					// If no editor is attached, this class is meant to be an independent storage
					return isEnabled;
				return editor.GetColorizeMode();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				isEnabled = value;
				if (editor != null)
					editor.SetColorizeMode(value);
			}
		}

		/// <summary>
		/// Sets or gets the spell check mode of the control.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool Overwrite
		{
			get
			{
				if (editor == null)
					// If no editor is attached, this class is meant to be an independent storage
					return overwrite;
				return editor.GetSpellCheckMode();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				overwrite = value;
				if (editor != null)
					editor.SetSpellCheckMode(value);
			}
		}

		/// <summary>
		/// Sets or gets the model binder of the control's syntax service.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public ModelBinder Syntax
		{
			get
			{
				// With no syntax service the stored binder is returned even while an editor is
				// attached.
				if (editor == null || editor.GetSyntaxService() == null)
					// If no editor is attached, this class is meant to be an independent storage
					return syntax;
				return (ModelBinder)((HighlighterBase) editor.GetSyntaxService()).GetBinder();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				syntax = value;
				// A null binder is never pushed, and nothing is pushed while the editor has no
				// syntax service; only the field is updated.
				if (editor != null && editor.GetSyntaxService() != null && value != null)
					((HighlighterBase) editor.GetSyntaxService()).SetBinder(value);
			}
		}

		/// <summary>
		/// Sets or gets the options of the control's document.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public EditorOptionsProxy Decoration
		{
			get
			{
				if (editor == null)
					// If no editor is attached, this class is meant to be an independent storage
					return decoration;
				return (EditorOptionsProxy)((IEditorSettings) editor.GetDocument()).CreateSnapshot();
			}
			[System.Runtime.CompilerServices.SpecialName]
			set
			{
				decoration = value;
				// A null options object is kept in the field but is not passed to the document.
				if (editor != null && value != null)
					((IEditorSettings) editor.GetDocument()).RestoreSnapshot(value);
			}
		}

		#endregion Properties
	}
}
