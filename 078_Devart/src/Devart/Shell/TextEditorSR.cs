/*
 * Looks up localized strings by key from the resources embedded under the name
 * Devart.Shell.TextEditorSR. Each string property sends its key to one shared ResourceManager,
 * which is created on first use, and passes the static culture field with it. One assignment to
 * Culture therefore changes the language of every later lookup. The properties keep no copies of
 * their own, so each read asks the manager again; the manager keeps its own loaded resource sets
 * for each culture. No setup call is needed, because the first property read creates the manager.
 */
namespace Devart.Shell
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;

    /// <summary>
    ///   Represents a strongly typed resource class for looking up localized strings, etc.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	internal partial class TextEditorSR
	{
		/// <summary>
		/// Starts as null and is assigned on the first read of ResourceManager, then reused for the
		/// rest of the process by every string property below.
		/// </summary>
		private static ResourceManager resourceMan;
		/// <summary>
		/// Stays null until Culture is set. While it is null, GetString uses the calling thread's
		/// current UI culture on each lookup, so two threads can get the same key in different
		/// languages.
		/// </summary>
		private static CultureInfo resourceCulture;

		/// <summary>
		/// All members are static, so an instance carries no state and nothing in this class
		/// depends on one being created.
		/// </summary>
		internal TextEditorSR()
		{
		}

		/// <summary>
		/// EditorBrowsableState.Advanced lets code editors hide this member from completion lists;
		/// callers normally go through the string properties, which use this manager internally.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				// The null check is not locked, so concurrent first reads may each build a
				// manager, and the field keeps whichever assignment lands last. Both managers read
				// the same embedded resources, so the strings returned are the same either way.
				if (resourceMan == null)
				{
					// The base name must match the embedded .resources name in the assembly that
					// defines this class, and other cultures are looked up from that assembly's
					// satellites. If no usable resource set can be found at all under this name,
					// lookups throw MissingManifestResourceException instead of returning null.
					resourceMan = new ResourceManager("Devart.Shell.TextEditorSR", typeof(TextEditorSR).Assembly);
				}
				return resourceMan;
			}
		}

		/// <summary>
		/// Changing this value affects every thread, because the backing field is static. Assigning
		/// null goes back to using each thread's own UI culture.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		/// <summary>
		/// Each property uses its own name as the key. If the key is missing from every set on the
		/// fallback chain, the property returns null rather than throwing. For example, a requested
		/// culture fr-CA is tried first, then fr, then the neutral resources.
		/// </summary>
		internal static string BorderColor_Text
		{
			get
			{
				// The lookup runs on every read and its result is not stored here. Repeated reads
				// stay cheap because the manager reuses its loaded resource sets.
				return ResourceManager.GetString("BorderColor_Text", resourceCulture);
			}
		}

		internal static string ChangeCaseAction
		{
			get
			{
				return ResourceManager.GetString("ChangeCaseAction", resourceCulture);
			}
		}

		internal static string CommentBlockAction
		{
			get
			{
				return ResourceManager.GetString("CommentBlockAction", resourceCulture);
			}
		}

		internal static string ContextTextEditor
		{
			get
			{
				return ResourceManager.GetString("ContextTextEditor", resourceCulture);
			}
		}

		internal static string DecreaseIndentAction
		{
			get
			{
				return ResourceManager.GetString("DecreaseIndentAction", resourceCulture);
			}
		}

		internal static string EditAdvancedBar_DisplayName
		{
			get
			{
				return ResourceManager.GetString("EditAdvancedBar_DisplayName", resourceCulture);
			}
		}

		/// <summary>
		/// The key is matched by exact name, so renaming this property alone leaves the lookup
		/// working; changing the string without also renaming the resource entry makes the property
		/// return null.
		/// </summary>
		internal static string EditBookmarksBar_DisplayName
		{
			get
			{
				return ResourceManager.GetString("EditBookmarksBar_DisplayName", resourceCulture);
			}
		}

		/// <summary>
		/// Command strings come in Text and ToolTip pairs that share a prefix, and each member of a
		/// pair is looked up independently. One of the pair can therefore resolve while the other
		/// returns null.
		/// </summary>
		internal static string EditClearBookmarksCmdText
		{
			get
			{
				return ResourceManager.GetString("EditClearBookmarksCmdText", resourceCulture);
			}
		}

		internal static string EditClearBookmarksCmdToolTip
		{
			get
			{
				return ResourceManager.GetString("EditClearBookmarksCmdToolTip", resourceCulture);
			}
		}

		internal static string EditDecreaseIndentCmdText
		{
			get
			{
				return ResourceManager.GetString("EditDecreaseIndentCmdText", resourceCulture);
			}
		}

		internal static string EditDecreaseIndentCmdToolTip
		{
			get
			{
				return ResourceManager.GetString("EditDecreaseIndentCmdToolTip", resourceCulture);
			}
		}

		internal static string EditGotoCmdText
		{
			get
			{
				return ResourceManager.GetString("EditGotoCmdText", resourceCulture);
			}
		}

		/// <summary>
		/// This key is spelled with "Tooltip" while the bookmark and indent keys use "ToolTip".
		/// Lookups are case-sensitive unless the manager's IgnoreCase is set, so each key must keep
		/// the exact casing of its resource entry.
		/// </summary>
		internal static string EditGotoCmdTooltip
		{
			get
			{
				return ResourceManager.GetString("EditGotoCmdTooltip", resourceCulture);
			}
		}

		internal static string EditIncreaseIndentCmdText
		{
			get
			{
				return ResourceManager.GetString("EditIncreaseIndentCmdText", resourceCulture);
			}
		}

		internal static string EditIncreaseIndentCmdToolTip
		{
			get
			{
				return ResourceManager.GetString("EditIncreaseIndentCmdToolTip", resourceCulture);
			}
		}

		internal static string EditMakeLowerCmdText
		{
			get
			{
				return ResourceManager.GetString("EditMakeLowerCmdText", resourceCulture);
			}
		}

		internal static string EditMakeLowerCmdTooltip
		{
			get
			{
				return ResourceManager.GetString("EditMakeLowerCmdTooltip", resourceCulture);
			}
		}

		internal static string EditMakeUpperCmdText
		{
			get
			{
				return ResourceManager.GetString("EditMakeUpperCmdText", resourceCulture);
			}
		}

		internal static string EditMakeUpperCmdTooltip
		{
			get
			{
				return ResourceManager.GetString("EditMakeUpperCmdTooltip", resourceCulture);
			}
		}

		internal static string EditNextBookmarkCmdText
		{
			get
			{
				return ResourceManager.GetString("EditNextBookmarkCmdText", resourceCulture);
			}
		}

		internal static string EditNextBookmarkCmdToolTip
		{
			get
			{
				return ResourceManager.GetString("EditNextBookmarkCmdToolTip", resourceCulture);
			}
		}

		/// <summary>
		/// Display-name keys follow the same lookup path as the command strings; only the key
		/// prefix differs.
		/// </summary>
		internal static string EditOutliningBar_DisplayName
		{
			get
			{
				return ResourceManager.GetString("EditOutliningBar_DisplayName", resourceCulture);
			}
		}

		internal static string EditPrevBookmarkCmdText
		{
			get
			{
				return ResourceManager.GetString("EditPrevBookmarkCmdText", resourceCulture);
			}
		}

		internal static string EditPrevBookmarkCmdToolTip
		{
			get
			{
				return ResourceManager.GetString("EditPrevBookmarkCmdToolTip", resourceCulture);
			}
		}

		internal static string EditStartOutliningCmdText
		{
			get
			{
				return ResourceManager.GetString("EditStartOutliningCmdText", resourceCulture);
			}
		}

		internal static string EditStartOutliningCmdTooltip
		{
			get
			{
				return ResourceManager.GetString("EditStartOutliningCmdTooltip", resourceCulture);
			}
		}

		internal static string EditStopOutliningCmdText
		{
			get
			{
				return ResourceManager.GetString("EditStopOutliningCmdText", resourceCulture);
			}
		}

		internal static string EditStopOutliningCmdTooltip
		{
			get
			{
				return ResourceManager.GetString("EditStopOutliningCmdTooltip", resourceCulture);
			}
		}

		internal static string EditToggleAllOutliningCmdText
		{
			get
			{
				return ResourceManager.GetString("EditToggleAllOutliningCmdText", resourceCulture);
			}
		}

		internal static string EditToggleAllOutliningCmdTooltip
		{
			get
			{
				return ResourceManager.GetString("EditToggleAllOutliningCmdTooltip", resourceCulture);
			}
		}

		internal static string EditToggleBookmarkCmdText
		{
			get
			{
				return ResourceManager.GetString("EditToggleBookmarkCmdText", resourceCulture);
			}
		}

		internal static string EditToggleBookmarkCmdToolTip
		{
			get
			{
				return ResourceManager.GetString("EditToggleBookmarkCmdToolTip", resourceCulture);
			}
		}

		internal static string EditToggleExpansionCmdText
		{
			get
			{
				return ResourceManager.GetString("EditToggleExpansionCmdText", resourceCulture);
			}
		}

		internal static string EditToggleExpansionCmdTooltip
		{
			get
			{
				return ResourceManager.GetString("EditToggleExpansionCmdTooltip", resourceCulture);
			}
		}

		internal static string EditViewSpacesCmdText
		{
			get
			{
				return ResourceManager.GetString("EditViewSpacesCmdText", resourceCulture);
			}
		}

		internal static string EditViewSpacesCmdTooltip
		{
			get
			{
				return ResourceManager.GetString("EditViewSpacesCmdTooltip", resourceCulture);
			}
		}

		internal static string EditWordWrapCmdText
		{
			get
			{
				return ResourceManager.GetString("EditWordWrapCmdText", resourceCulture);
			}
		}

		internal static string EditWordWrapCmdTooltip
		{
			get
			{
				return ResourceManager.GetString("EditWordWrapCmdTooltip", resourceCulture);
			}
		}

		/// <summary>
		/// An empty string is a valid result, distinct from null: null means the key was not found
		/// at all, while an entry stored with no text comes back as an empty string.
		/// </summary>
		internal static string EnterValidTabSize
		{
			get
			{
				return ResourceManager.GetString("EnterValidTabSize", resourceCulture);
			}
		}

		internal static string ForeColor_Text
		{
			get
			{
				return ResourceManager.GetString("ForeColor_Text", resourceCulture);
			}
		}

		internal static string FormatDocumentAction
		{
			get
			{
				return ResourceManager.GetString("FormatDocumentAction", resourceCulture);
			}
		}

		internal static string FormatDocumentCmdText
		{
			get
			{
				return ResourceManager.GetString("FormatDocumentCmdText", resourceCulture);
			}
		}

		internal static string FormatDocumentCmdToolTip
		{
			get
			{
				return ResourceManager.GetString("FormatDocumentCmdToolTip", resourceCulture);
			}
		}

		internal static string FormatStatementAction
		{
			get
			{
				return ResourceManager.GetString("FormatStatementAction", resourceCulture);
			}
		}

		/// <summary>
		/// If an entry with this name exists but holds an object that is not a string, GetString
		/// throws InvalidOperationException instead of returning null.
		/// </summary>
		internal static string GotoLineForm_EmptyTextWarning
		{
			get
			{
				return ResourceManager.GetString("GotoLineForm_EmptyTextWarning", resourceCulture);
			}
		}

		/// <summary>
		/// The stored text is returned exactly as held in the resources; nothing is substituted
		/// into it here.
		/// </summary>
		internal static string GotoLineForm_LineRangeCaptionFormat
		{
			get
			{
				return ResourceManager.GetString("GotoLineForm_LineRangeCaptionFormat", resourceCulture);
			}
		}

		internal static string IncreaseIndentAction
		{
			get
			{
				return ResourceManager.GetString("IncreaseIndentAction", resourceCulture);
			}
		}

		/// <summary>
		/// Options-form captions are resolved when read. A caption read before Culture changes
		/// keeps the old language wherever the caller stored it.
		/// </summary>
		internal static string OptionsForm_FontAndColors
		{
			get
			{
				return ResourceManager.GetString("OptionsForm_FontAndColors", resourceCulture);
			}
		}

		internal static string OptionsForm_Printing
		{
			get
			{
				return ResourceManager.GetString("OptionsForm_Printing", resourceCulture);
			}
		}

		internal static string OptionsForm_Tabs
		{
			get
			{
				return ResourceManager.GetString("OptionsForm_Tabs", resourceCulture);
			}
		}

		internal static string OptionsForm_TextEditor
		{
			get
			{
				return ResourceManager.GetString("OptionsForm_TextEditor", resourceCulture);
			}
		}

		internal static string ShowLineNumbersCmdText
		{
			get
			{
				return ResourceManager.GetString("ShowLineNumbersCmdText", resourceCulture);
			}
		}

		internal static string ShowLineNumbersCmdTooltip
		{
			get
			{
				return ResourceManager.GetString("ShowLineNumbersCmdTooltip", resourceCulture);
			}
		}

		/// <summary>
		/// The keys with the TextEditorOption_ prefix form one block of labels that return only
		/// text; no other data comes from these properties.
		/// </summary>
		internal static string TextEditorOption_BraceMatching
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_BraceMatching", resourceCulture);
			}
		}

		/// <summary>
		/// The three breakpoint keys share a prefix but are separate entries, each with its own
		/// fallback through the culture chain.
		/// </summary>
		internal static string TextEditorOption_Breakpoint
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_Breakpoint", resourceCulture);
			}
		}

		internal static string TextEditorOption_BreakpointDisabled
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_BreakpointDisabled", resourceCulture);
			}
		}

		internal static string TextEditorOption_BreakpointError
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_BreakpointError", resourceCulture);
			}
		}

		internal static string TextEditorOption_BuiltinDataType
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_BuiltinDataType", resourceCulture);
			}
		}

		internal static string TextEditorOption_BuiltinFunction
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_BuiltinFunction", resourceCulture);
			}
		}

		internal static string TextEditorOption_CallReturn
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_CallReturn", resourceCulture);
			}
		}

		internal static string TextEditorOption_Comment
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_Comment", resourceCulture);
			}
		}

		internal static string TextEditorOption_CurrentStatement
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_CurrentStatement", resourceCulture);
			}
		}

		internal static string TextEditorOption_Delimiter
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_Delimiter", resourceCulture);
			}
		}

		internal static string TextEditorOption_HighlightReferences
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_HighlightReferences", resourceCulture);
			}
		}

		internal static string TextEditorOption_Identifier
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_Identifier", resourceCulture);
			}
		}

		internal static string TextEditorOption_Keyword
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_Keyword", resourceCulture);
			}
		}

		internal static string TextEditorOption_LineNumbers
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_LineNumbers", resourceCulture);
			}
		}

		internal static string TextEditorOption_Number
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_Number", resourceCulture);
			}
		}

		internal static string TextEditorOption_Operator
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_Operator", resourceCulture);
			}
		}

		internal static string TextEditorOption_PlainText
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_PlainText", resourceCulture);
			}
		}

		internal static string TextEditorOption_ProgramBlockLabel
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_ProgramBlockLabel", resourceCulture);
			}
		}

		internal static string TextEditorOption_Region
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_Region", resourceCulture);
			}
		}

		internal static string TextEditorOption_SelectedLine
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_SelectedLine", resourceCulture);
			}
		}

		internal static string TextEditorOption_SelectMarker
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_SelectMarker", resourceCulture);
			}
		}

		internal static string TextEditorOption_String
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_String", resourceCulture);
			}
		}

		internal static string TextEditorOption_Variable
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_Variable", resourceCulture);
			}
		}

		internal static string TextEditorOption_Whitespace
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_Whitespace", resourceCulture);
			}
		}

		/// <summary>
		/// The Xml keys use mixed plural and singular forms, such as XmlComments and XmlDelimiter.
		/// Each must match its resource entry name exactly, or the lookup returns null.
		/// </summary>
		internal static string TextEditorOption_XmlAttributeName
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_XmlAttributeName", resourceCulture);
			}
		}

		internal static string TextEditorOption_XmlComments
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_XmlComments", resourceCulture);
			}
		}

		internal static string TextEditorOption_XmlDelimiter
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_XmlDelimiter", resourceCulture);
			}
		}

		internal static string TextEditorOption_XmlStrings
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_XmlStrings", resourceCulture);
			}
		}

		internal static string TextEditorOption_XmlTagnames
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_XmlTagnames", resourceCulture);
			}
		}

		internal static string TextEditorOption_XmlWhitespace
		{
			get
			{
				return ResourceManager.GetString("TextEditorOption_XmlWhitespace", resourceCulture);
			}
		}

		internal static string UncommentBlockAction
		{
			get
			{
				return ResourceManager.GetString("UncommentBlockAction", resourceCulture);
			}
		}

		/// <summary>
		/// Like every property here, this returns the string for the culture in force at the moment
		/// of the read, not at the moment the manager was created.
		/// </summary>
		internal static string UndoActionBreak
		{
			get
			{
				return ResourceManager.GetString("UndoActionBreak", resourceCulture);
			}
		}

		internal static string UndoActionDelete
		{
			get
			{
				return ResourceManager.GetString("UndoActionDelete", resourceCulture);
			}
		}

		internal static string UndoActionDeleteBlock
		{
			get
			{
				return ResourceManager.GetString("UndoActionDeleteBlock", resourceCulture);
			}
		}

		internal static string UndoActionInsert
		{
			get
			{
				return ResourceManager.GetString("UndoActionInsert", resourceCulture);
			}
		}

		internal static string UndoActionInsertBlock
		{
			get
			{
				return ResourceManager.GetString("UndoActionInsertBlock", resourceCulture);
			}
		}

		internal static string UndoActionUnbreak
		{
			get
			{
				return ResourceManager.GetString("UndoActionUnbreak", resourceCulture);
			}
		}

		/// <summary>
		/// The UserSettings_ keys come in Caption and Description pairs for Text and TextEditor.
		/// Each of the four strings resolves on its own through the culture fallback chain.
		/// </summary>
		internal static string UserSettings_TextCaption
		{
			get
			{
				return ResourceManager.GetString("UserSettings_TextCaption", resourceCulture);
			}
		}

		internal static string UserSettings_TextDescription
		{
			get
			{
				return ResourceManager.GetString("UserSettings_TextDescription", resourceCulture);
			}
		}

		internal static string UserSettings_TextEditorCaption
		{
			get
			{
				return ResourceManager.GetString("UserSettings_TextEditorCaption", resourceCulture);
			}
		}

		/// <summary>
		/// The last key is looked up the same way as the rest: the culture field, then the current
		/// UI culture if that field is null, then parent cultures and the neutral resources. It
		/// returns null if the key is found nowhere along that chain.
		/// </summary>
		internal static string UserSettings_TextEditorDescription
		{
			get
			{
				return ResourceManager.GetString("UserSettings_TextEditorDescription", resourceCulture);
			}
		}
	}
}
