/*
 * Highlights every occurrence of the word under the caret and adds some editor helpers: context
 * args for each feature, a priority comparer, layout data holders, a tree renderer for table
 * sources, and a dispatcher keyed by editor kind. HighlightOccurrencesController answers
 * PreviewEvent with a priority and then handles events in ProcessEvent. Text edits clear its
 * markers. A caret move off the markers stops and restarts context detection. During detection,
 * WordUnderCursorContextHelper checks the line, creates a timed state and turns it into a
 * WordSyntaxContext. A later ContextUpdated event hands that context back, and the controller
 * marks each span the OccurrenceFinder returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.Shell.Utils;
using Wintellect.PowerCollections;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using OccurrenceSearch;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;

namespace ZalbeLiaInternals
{
	/// <summary>
	/// Adds exactness and ambiguity flags and an item list to an AliasedResult. The constructor
	/// only forwards name, alias and offset to the base, so the new fields start as false, false
	/// and null.
	/// </summary>
	internal class ExtendedAliasedResult : AliasedResult
	{
		public bool IsExact;

		public bool IsAmbiguous;

		public List<AliasedResultItem> Items;

		public ExtendedAliasedResult(string name, string alias, int offset)
			: base(name, alias, offset)
		{
		}
	}

	/// <summary>
	/// Adds four options-page help keyword entries when the shell's IDE type is Ssms. For any other
	/// IDE type it returns before anything is registered.
	/// </summary>
	internal static class HelpKeywordRegistrar
	{
		internal static void RegisterHelpKeywords()
		{
			if (ServiceManager.Shell.IdeType != IdeType.Ssms)
			{
				return;
			}
			CommonHelpKeywords.AddKeywordTable(new Hashtable
			{
				{ HelpKeywordIds.OptionsGeneral, 560 },
				{ HelpKeywordIds.OptionsHighlighting, 581 },
				{ HelpKeywordIds.OptionsFormatting, 559 },
				{ HelpKeywordIds.OptionsSnippets, 580 }
			});
		}
	}

	/// <summary>
	/// Keeps the word as the only search criterion of the base context. The base receives the
	/// word's end position, and Start is set here.
	/// </summary>
	internal class WordSyntaxContext : SyntaxContext
	{
		private bool isQuoted;

		public WordSyntaxContext(string text, bool quoted, Point start, Point end)
			: base(new List<string> { text }, end)
		{
			isQuoted = quoted;
			Start = start;
		}

		public bool IsQuoted
		{
			get
			{
				return isQuoted;
			}
		}

		public string Text
		{
			get
			{
				// Reads back the single criterion that the constructor put into the list.
				return SearchCriteria[0];
			}
		}
	}

	/// <summary>
	/// Runs the cheap pre-check and the word detection for the highlight controller. CreateState
	/// must run before CreateSyntaxContext, because the timing start it records in detectionStart
	/// is read there.
	/// </summary>
	internal class WordUnderCursorContextHelper : ContextHelperBase
	{
		private IZalbeLiaWindowHost windowHost;

		private long detectionStart;

		public WordUnderCursorContextHelper(IZalbeLiaController controller, ISchemaObjectNameConverter converter, IZalbeLiaWindowHost host)
			: base(controller, converter)
		{
			windowHost = host;
		}

		private bool IsWordCharAt(string line, int index)
		{
			// Checks bounds first, so an index of -1 or one past the line end counts as a non-word
			// position and never throws.
			return index >= 0 && line.Length > index && !char.IsWhiteSpace(line, index);
		}

		public override bool PreUpdateCheck(Point position)
		{
			string line = windowHost.GetLine(position.Y);
			int previousIndex = position.X - 1;
			int num = position.X;
			// Passes when the character just before the caret or the one at it is not whitespace.
			// On "select a" with X=6, index 5 is 't', so the check passes. On "  x" with X=0,
			// index -1 is out of range and index 0 is a space, so it fails.
			return !string.IsNullOrEmpty(line) && (IsWordCharAt(line, previousIndex) || IsWordCharAt(line, num));
		}

		public override IContextDetectorState CreateState(ISyntaxSchema schema)
		{
			detectionStart = MiscUtils.StartTiming();
			Tracer.WriteInfoLine("Detecting word under cursor");
			return new WordDetectorState(schema);
		}

		public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point position, SqlLexer lexer, out int offset)
		{
			WordDetectorState obj = (WordDetectorState)state;
			WordSyntaxContext result = null;
			offset = lexer.StringList.GetOffset(position);
			// Gives a context only when a word was found and it is either unquoted or ends with
			// the converter's closing quote character. A quoted identifier still being typed
			// without its closing quote therefore yields null and no highlighting.
			if (obj.GetWord() != null && (!obj.IsQuoted || obj.Text[obj.Text.Length - 1] == nameConverter.IdentQuoteEnd))
			{
				result = new WordSyntaxContext(obj.Text, obj.IsQuoted, obj.GetWord().Start, obj.GetWord().End);
			}
			double num = MiscUtils.FinishTiming(detectionStart);
			// The trace logs the detected text even when no context is returned.
			Tracer.WriteInfoLine("Word under cursor: '{0}'. Detection time: {1}", obj.Text, num);
			return result;
		}

		public override bool NeedDetectCodeContext(ISyntaxContext context)
		{
			// Only the word itself is needed, so no code-context detection is requested.
			return false;
		}

		public override bool IsContextChanged(ISyntaxContext context, ICodeContext codeContext, ContextStatus status)
		{
			// Every detection is reported as a change.
			return true;
		}
	}

	/// <summary>
	/// Ties the word detector, the occurrence finder and the text highlighter together for one
	/// editor window. Its markers all share the "HighlightOccurrencesMarker" tag, so they can be
	/// found and removed as a group.
	/// </summary>
	internal class HighlightOccurrencesController : IZalbeLiaController, IDisposable
	{
		private IZalbeLiaWindowHost windowHost;

		private IZalbeLiaEnvironmentDescriptor environment;

		private IHostManager hostManager;

		private ITextHighlighter highlighter;

		private ZalbeLiaOptionGroup options;

		private EntireContext currentContext;

		private WordUnderCursorContextHelper contextHelper;

		private OccurrenceFinder occurrenceFinder;

		private bool enabled;

		private bool disposed;

		public HighlightOccurrencesController(IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor descriptor, IHostManager manager)
		{
			windowHost = host;
			environment = descriptor;
			hostManager = manager;
			highlighter = host.TextHighlighter;
			contextHelper = new WordUnderCursorContextHelper(this, manager.LanguageService.NameConverter, host);
			occurrenceFinder = new OccurrenceFinder(host, manager.LanguageService.NameConverter);
			// The options group must be resolved before LoadOptions reads
			// EnableHighlightOccurences from it.
			options = ServiceManager.GetContainer(descriptor.FactoryId).Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;
			Subscribe(true);
			LoadOptions();
		}

		public ZalbeLiaFeature Feature
		{
			get
			{
				return ZalbeLiaFeature.HighlightOccurrences;
			}
		}

		public IContextHelper ContextHelper
		{
			get
			{
				return contextHelper;
			}
		}

		public EntireContext CurrentContext
		{
			get
			{
				return currentContext;
			}
		}

		public int UpdateContextDelay
		{
			get
			{
				// Reports a fixed delay of 1000 for context updates.
				return 1000;
			}
		}

		private bool IsEnabled()
		{
			// Enabled means the host manager is in Normal mode and the option is switched on.
			// IsActive also requires the window to be active.
			return hostManager.Mode == HostManagerMode.Normal && enabled;
		}

		private bool IsActive()
		{
			return IsEnabled() && windowHost.IsActive;
		}

		private void Subscribe(bool subscribe)
		{
			if (subscribe)
			{
				ServiceManager.Options.OptionsChanged += OnOptionsChanged;
			}
			else
			{
				ServiceManager.Options.OptionsChanged -= OnOptionsChanged;
			}
		}

		private void LoadOptions()
		{
			enabled = options.EnableHighlightOccurences;
		}

		private void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
		{
			if (disposed)
			{
				return;
			}
			OptionsState.Refresh();

			// Compares by reference, so changes to any other option group only refresh
			// OptionsState.
			if ((object)e.OptionGroup == (object)options)
			{
				bool wasEnabled = enabled;
				LoadOptions();
				// Acts only on an on-to-off switch. RestartUpdateContext clears the markers and,
				// since IsActive is now false, starts no new detection. Switching on waits for the
				// next caret event.
				if (!enabled & wasEnabled)
				{
					RestartUpdateContext();
				}
			}
		}

		/// <summary>
		/// Returns the priority the controller claims for an event. It is 0 when the feature is
		/// disabled or the event is not one it handles, and ItemInserting gets 500 against 100 for
		/// the rest.
		/// </summary>
		public int PreviewEvent(ZalbeLiaEventArgs e)
		{
			if (IsEnabled())
			{
				string eventId = e.EventId;
				if (eventId != null)
				{
					switch (eventId)
					{
					case "TextChanged":
					case "ItemInserted":
					case "DeleteSymbols":
						return 100;
					case "CaretPositionChanged":
						return 100;
					case "ContextUpdated":
						return 100;
					case "ItemInserting":
						return 500;
					}
				}
			}
			return 0;
		}

		public bool ProcessEvent(ZalbeLiaEventArgs e)
		{
			Tracer.WriteInfoLine(string.Format("ZalbeLia (Enter Highlight): process event {0}", e.EventId));
			try
			{
				// Every handler below returns false, so ProcessEvent returns false for every event
				// id. The finally block writes the leave trace even if a handler throws.
				switch (e.EventId)
				{
				case "TextChanged":
				case "ItemInserting":
				case "ItemInserted":
				case "DeleteSymbols":
					return OnTextChanged(e);
				case "CaretPositionChanged":
					return OnCaretPositionChanged(e);
				case "ContextUpdated":
					{
						// The cast depends on "ContextUpdated" being the id that
						// ContextUpdatedEventArgs sets in its constructor.
						ContextUpdatedEventArgs contextArgs = (ContextUpdatedEventArgs)e;
						return OnContextUpdated(contextArgs);
					}
				default:
					return false;
				}
			}
			finally
			{
				Tracer.WriteInfoLine(string.Format("ZalbeLia (Leave Highlight): process event {0}", e.EventId));
			}
		}

		public event EventHandler UpdateContextDelayChanged;

		private bool OnCaretPositionChanged(ZalbeLiaEventArgs e)
		{
			// Looks for a visible occurrence marker whose span holds the caret. If the caret is
			// still on a highlighted word, the current highlights stay.
			IList<IHighlightTextMarker> visibleMarkers = highlighter.GetVisibleMarkers("HighlightOccurrencesMarker");
			bool flag = true;
			if (visibleMarkers != null)
			{
				Point position = windowHost.CaretPosition;
				foreach (IHighlightTextMarker item in visibleMarkers)
				{
					// A Contains result of 0 is treated as the caret lying within that span, which
					// cancels the restart.
					if (item.Span.Contains(position) == 0)
					{
						flag = false;
						break;
					}
				}
			}
			if (flag)
			{
				RestartUpdateContext();
			}
			return false;
		}

		private bool OnTextChanged(ZalbeLiaEventArgs e)
		{
			// Any edit or insertion removes the highlights at once, because their spans may no
			// longer match the text.
			ClearMarkers();
			return false;
		}

		private bool OnContextUpdated(ContextUpdatedEventArgs e)
		{
			if (IsActive())
			{
				// GetContext uses the dictionary indexer, so the args must hold an entry for
				// HighlightOccurrences or a KeyNotFoundException is thrown.
				currentContext = e.GetContext(Feature);
				HighlightOccurrences();
			}
			return false;
		}

		private void HighlightOccurrences()
		{
			// When CreateSyntaxContext found no usable word, SyntaxContext is null and nothing is
			// highlighted.
			if (currentContext == null || currentContext.SyntaxContext == null)
			{
				return;
			}
			// The cast holds because this controller's helper only creates WordSyntaxContext
			// instances.
			WordSyntaxContext wordContext = (WordSyntaxContext)currentContext.SyntaxContext;
			List<TextSpan> list = occurrenceFinder.FindOccurrences(wordContext.Text, wordContext.IsQuoted);
			// Every marker uses the background colour of the "HighlightReferences" entry in the
			// text font colour options.
			Color backColor = ((SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions"))["HighlightReferences"].BackColor;
			long num = MiscUtils.StartTiming();
			try
			{
				Tracer.WriteInfoLine("Begin highlighting.");
				// Existing markers are not removed here; RestartUpdateContext clears them before a
				// new detection starts. The try/finally makes sure EndUpdate closes the batch even
				// if adding a marker fails.
				highlighter.BeginUpdate();
				foreach (TextSpan item in list)
				{
					highlighter.AddMarker(new OccurrenceMarker(item, backColor));
				}
			}
			finally
			{
				double num2 = MiscUtils.FinishTiming(num);
				Tracer.WriteInfoLine("End highlighting. Highlight time: {0}", num2);
				highlighter.EndUpdate();
			}
		}

		private void ClearMarkers()
		{
			highlighter.RemoveMarkers("HighlightOccurrencesMarker");
		}

		private void RestartUpdateContext()
		{
			// Clears first, then cancels any pending update for this controller, and starts a new
			// one at the caret only while active.
			ClearMarkers();
			hostManager.StopUpdateContext(this);
			if (IsActive())
			{
				hostManager.StartUpdateContext(this, windowHost.CaretPosition);
			}
		}

		public void Dispose()
		{
			// Sets disposed after unsubscribing so that OnOptionsChanged ignores any notification
			// that still arrives.
			ClearMarkers();
			Subscribe(false);
			disposed = true;
		}
	}

	/// <summary>
	/// Draws only a background in the given colour. The tag passed to the base is the one the
	/// controller uses for lookup and removal.
	/// </summary>
	internal class OccurrenceMarker : HighlightTextMarkerBase
	{
		public OccurrenceMarker(TextSpan span, Color color)
			: base("HighlightOccurrencesMarker", span)
		{
			base.DrawBorder = false;
			base.DrawBackground = true;
			base.BackColor = color;
		}
	}

	/// <summary>
	/// Carries the contexts computed for each feature in a single ContextUpdated event.
	/// </summary>
	internal class ContextUpdatedEventArgs : ZalbeLiaEventArgs
	{
		private Dictionary<ZalbeLiaFeature, EntireContext> contexts;

		public ContextUpdatedEventArgs(Dictionary<ZalbeLiaFeature, EntireContext> featureContexts)
			: base("ContextUpdated")
		{
			contexts = featureContexts;
		}

		public EntireContext GetContext(ZalbeLiaFeature feature)
		{
			return contexts[feature];
		}
	}

	internal class PriorityDescendingComparer : IComparer<Pair<int, IZalbeLiaController>>
	{
		public int Compare(Pair<int, IZalbeLiaController> x, Pair<int, IZalbeLiaController> y)
		{
			// Subtracts x's priority from y's, so higher priorities sort first. With x=100 and
			// y=500, the result is 400, placing y before x.
			return y.First - x.First;
		}
	}

	internal class LayoutItem
	{
		public ILayoutWindow Window;

		public Rectangle Bounds;
		public PositionType Position;
		public Point Offset;
		public FreezeMode Freeze;
		/// <summary>
		/// New items start visible. Offset and Freeze keep their default values until assigned.
		/// </summary>
		public bool Visible = true;

		public LayoutItem(ILayoutWindow window, Rectangle bounds, PositionType position)
		{
			Window = window;
			Bounds = bounds;
			Position = position;
		}
	}

	internal class LayoutInfo
	{
		public int Width;
		public bool IsFrozen;
		public int Height;
		public List<LayoutItem> Items = new List<LayoutItem>();

		public LayoutInfo()
		{
		}
	}

	/// <summary>
	/// Renders declarations as a tree table. In table-source mode, only table sources expand, and
	/// their member rows can carry a check box column and a data type column.
	/// </summary>
	internal class TableSourceTreeRenderer : DeclarationTreeRenderer
	{
		private bool showCheckBoxes;

		private bool tableSourcesOnly;

		private ExpanderCellProperty expanderProperty;
		private CheckBoxCellProperty checkBoxProperty;
		private DataTypeCellProperty sqlTypeProperty;

		public TableSourceTreeRenderer(Font font, IDeclarationRenderer renderer, bool checkBoxes, bool onlyTableSources)
			: base(font, renderer)
		{
			showCheckBoxes = checkBoxes;
			tableSourcesOnly = onlyTableSources;
			// checkBoxProperty stays null until UpdateCheckBoxKeys is called, and sqlTypeProperty
			// until ApplyColors runs. GetCellProperty returns them as they are.
			expanderProperty = new TreeExpanderCellProperty();
		}

		private void CreateCheckBoxProperty(bool toggleWithSpace)
		{
			// Insert always toggles the check box, and Space does so too only when requested.
			checkBoxProperty = new CheckBoxCellProperty("TreeCheckBoxProperty", toggleWithSpace ? Keys.Space : Keys.None, Keys.Insert);
		}

		public void UpdateCheckBoxKeys(bool toggleWithSpace)
		{
			CreateCheckBoxProperty(toggleWithSpace);
		}

		protected override void ApplyColors(SortedList<string, ColoredElement> colors)
		{
			base.ApplyColors(colors);
			bool useDataTypeColor;
			Color color = GetNameColor(colors, out useDataTypeColor);
			Color foreColor = colors["DataType"].ForeColor;
			// When useDataTypeColor is set, the DataType fore colour is used for both colours of
			// the type cell. Otherwise the second colour is the name colour.
			sqlTypeProperty = new DataTypeCellProperty(foreColor, useDataTypeColor ? foreColor : color, GetTextFormat());
		}

		private bool IsTableSource(object item)
		{
			IDeclaration declaration = item as IDeclaration;
			if (declaration == null)
			{
				return false;
			}
			return declaration.IsTableSource();
		}

		private bool IsTableSourceMember(object item)
		{
			IDeclaration declaration = item as IDeclaration;
			if (declaration != null)
			{
				// A declaration counts as a member when any of its type flags overlap
				// TableSourceMembers.
				return (declaration.Type & DeclarationType.TableSourceMembers) != DeclarationType.None;
			}
			return false;
		}

		protected override void SetupColumns(TreeTable table)
		{
			base.SetupColumns(table);
			// The expander column is inserted at index 0, so it stays first whatever columns the
			// base adds.
			table.InsertColumn(0, new TreeTableColumn("ExpanderColumn", ColumnSizeType.Absolute, 15)
			{
				IsSelectable = false,
				IsResizable = false
			});
		}

		public override int GetItemHeight()
		{
			return 30;
		}

		public override TreeTable CreateChildTable(object item)
		{
			TreeTable treeTable = null;
			// Only table sources get a child table: an optional check box column, then image, name
			// and SQL type columns. Any other item gets null.
			if (IsTableSource(item) && treeTable == null)
			{
				treeTable = new TreeTable();
				if (showCheckBoxes)
				{
					treeTable.AddColumn(new TreeTableColumn("CheckBoxColumn", ColumnSizeType.Absolute, 15)
					{
						IsSelectable = false,
						IsResizable = false
					});
				}
				treeTable.AddColumn(new TreeTableColumn("ImageColumn", ColumnSizeType.Auto)
				{
					LeftPadding = 1,
					RightPadding = 1,
					IsSelectable = false,
					IsResizable = false
				});
				treeTable.AddColumn(new TreeTableColumn("NameColumn", ColumnSizeType.Auto)
				{
					MinWidth = new TreeTableColumnWidth(20),
					LeftPadding = 2,
					RightPadding = 2,
					Width = new TreeTableColumnWidth(20, WidthValueType.Percent)
				});
				treeTable.AddColumn(new TreeTableColumn("SqlTypeColumn", ColumnSizeType.Sparse)
				{
					LeftPadding = 5,
					RightPadding = 5,
					IsResizable = false
				});
			}
			return treeTable;
		}

		public override IList GetChildren(object item)
		{
			ICompositeDeclaration compositeDeclaration = item as ICompositeDeclaration;
			if (compositeDeclaration == null || !IsTableSource(compositeDeclaration))
			{
				return null;
			}
			// Returns only TableSourceMembers of a composite table source, and null for anything
			// else.
			return (IList)compositeDeclaration.GetMembers(DeclarationType.TableSourceMembers, null, null, null);
		}

		public override CellProperty GetCellProperty(object item, TreeTableColumn column)
		{
			if (!(column.Name == "ExpanderColumn"))
			{
				if (column.Name == "CheckBoxColumn")
				{
					if (!IsTableSourceMember(item))
					{
						return null;
					}
					return checkBoxProperty;
				}
				switch (column.Name)
				{
				default:
					return base.GetCellProperty(item, column);
				case "SqlTypeColumn":
					return sqlTypeProperty;
				}
			}
			// The expander appears only on table-source rows, and the check box only on member
			// rows. Other cells get null.
			if (!IsTableSource(item))
			{
				return null;
			}
			return expanderProperty;
		}

		public override bool CanExpand(object item)
		{
			// Outside table-source mode, the base renderer decides; within it, only table sources
			// expand.
			if (!tableSourcesOnly)
			{
				return base.CanExpand(item);
			}
			return IsTableSource(item);
		}

		public override bool HasChildren(object item)
		{
			if (!tableSourcesOnly)
			{
				return base.HasChildren(item);
			}
			return IsTableSource(item);
		}

		private string GetTypeString(object item)
		{
			string typeString = null;
			// Tries the item itself first, then the target of a resolved reference. An unresolved
			// reference or an untyped item gives null, which leaves the type cell empty.
			if (!TryGetTypeString(item, out typeString))
			{
				IDeclarationReference declarationReference = item as IDeclarationReference;
				if (declarationReference != null && declarationReference.State == ReferenceState.Resolved)
				{
					TryGetTypeString(declarationReference.ReferencedDeclaration, out typeString);
				}
			}
			return typeString;
		}

		private bool TryGetTypeString(object item, out string typeString)
		{
			typeString = null;
			ITypedDeclaration typedDeclaration = item as ITypedDeclaration;
			if (typedDeclaration != null && typedDeclaration.DataTypeInfo != null)
			{
				typeString = typedDeclaration.DataTypeInfo.GetTypeString(null);
				return true;
			}
			return false;
		}

		public override string GetCellText(object item, TreeTableColumn column)
		{
			if (column.Name == "SqlTypeColumn")
			{
				return GetTypeString(item);
			}
			return base.GetCellText(item, column);
		}
	}

	/// <summary>
	/// Keeps one feature per editor kind and forwards Attach and Detach to the feature for the
	/// host's kind.
	/// </summary>
	internal class EditorKindFeatureDispatcher : IEditorFeature, IDisposable
	{
		private Dictionary<EditorKind, IEditorFeature> features;

		public EditorKindFeatureDispatcher()
		{
			features = new Dictionary<EditorKind, IEditorFeature>();
			features.Add(EditorKind.PureSqlEditor, new PureSqlEditorFeature());
			features.Add(EditorKind.DdlDmlEditor, new DdlDmlEditorFeature());
		}

		public void Attach(IHostManager hostManager)
		{
			EditorKind kind = hostManager.Host.Kind;
			// Uses the dictionary indexer, so a host whose kind is neither PureSqlEditor nor
			// DdlDmlEditor raises KeyNotFoundException.
			features[kind].Attach(hostManager);
		}

		public void Detach(IHostManager hostManager)
		{
			EditorKind kind = hostManager.Host.Kind;
			features[kind].Detach(hostManager);
		}

		public void Dispose()
		{
			// Disposes both features and then empties the map, so a later Attach or Detach throws
			// KeyNotFoundException.
			foreach (IEditorFeature value in features.Values)
			{
				value.Dispose();
			}
			features.Clear();
		}
	}
}
