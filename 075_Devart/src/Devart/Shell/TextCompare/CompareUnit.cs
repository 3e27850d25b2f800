/*
 * Represents one side of a text comparison: an editor hosted in a HostPanel, a narrow map strip
 * beside it, and overlays painted on each editor render. On each render the unit walks the visible
 * blocks of its left and right ResultsContainer, turns them into edges, and sweeps those edges to
 * draw shaded bands. It also places merge buttons, which MergeButtonController hit-tests and turns
 * into merge actions. Editor scroll, caret and text events update cached ScrollState snapshots,
 * ask the owning TextCompareControl to synchronize the other units, and shift result blocks after
 * edits. DiffNavigator folds all result sets into a sorted list of navigation segments for next
 * and previous jumps. Two process-wide helpers, a thread keyboard hook and a message-only capture
 * window, feed modifier-key and captured-mouse events to every controller; CreateEditor must run
 * before the drawing and navigation paths that read Editor.
 */
namespace Devart.Shell.TextCompare
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Reflection;
	using System.Windows.Forms;
	using Devart.Common;
	using Devart.Common.PluginInterface;
	using Devart.IoC;
	using Devart.Shell.Compare;
	using Devart.Shell.Interfaces;
	using Devart.Shell.Utils;
	using DevExpress.XtraEditors;

	/// <summary>
	/// Abstract class implements functionality of unit, 
	/// which contains editor for some text,
	/// can paint left and right boundaries for changes
	/// in other unit's editor.
	/// </summary>
	public abstract class CompareUnit : IDisposable
	{
		/// <summary>
		/// Control contains units, editors and navigation buttons.
		/// </summary>
		protected readonly TextCompareControl compareControl;
		/// <summary>
		/// Passed to each MergeButtonController, which resolves the action, context-menu and
		/// shortcut services from it.
		/// </summary>
		private readonly IocServiceProvider serviceProvider;
		/// <summary>
		/// Strip docked in the host's side panel. Its paint handler draws every non-identical block
		/// scaled to the editor's scroll range, and a click on it scrolls the editor.
		/// </summary>
		private readonly MapPanel mapPanel;
		private readonly DiffNavigator navigateHelper;
		/// <summary>
		/// Looks up collapsed regions by line, so pixel positions and collapse tests can snap to
		/// region edges.
		/// </summary>
		private readonly CollapsableRegionTracker regionTracker;
		private HostPanel hostPanel;
		/// <summary>
		/// Host created by the subclass. It owns the editor and raises Render, which drives all
		/// overlay painting in OnRender.
		/// </summary>
		private IComparableHost comparableHost;
		private ITextEditorEx editor;
		/// <summary>
		/// Viewport the map was last painted with. After each render UpdateMapPanelInfoIfChanged
		/// compares a fresh calculation with it to decide whether the side panel needs repainting.
		/// </summary>
		private MapViewport prevMapPanelInfo;
		/// <summary>
		/// Last screen-coordinate scroll state. Comparing it with the current one tells whether the
		/// page, caret or maximum changed, and so whether scrolling must be passed on to other
		/// units.
		/// </summary>
		private ScrollState prevSnapshot;
		/// <summary>
		/// Baseline for the client-coordinate scroll path, kept apart from prevSnapshot so the two
		/// paths don't overwrite each other's baseline.
		/// </summary>
		private ScrollState prevMoveSnapshot;
		/// <summary>
		/// Scroll page and caret line captured before a region collapse. The next text change
		/// restores them once and resets this to empty.
		/// </summary>
		private ScrollState prevCollapsibleSnapshot;
		/// <summary>
		/// Word-wrap value seen on the previous screen-coordinate scroll update, null until the
		/// first one. When wrapping differs from it, scroll synchronization is skipped for that
		/// update.
		/// </summary>
		private bool? prevWordWrap;
		/// <summary>
		/// Set by Activate so the focus handler that follows skips its forced scroll resync. It is
		/// cleared after every activation.
		/// </summary>
		private bool skipActiveUnit;
		private MergeButtonController leftTextMerger;
		private MergeButtonController rightTextMerger;
		private ResultsContainer leftResultsContainer;
		private ResultsContainer rightResultsContainer;
		private bool isVerticalScrollBarInLeft;
		private bool isNavigateMapInLeft;
		private bool isNavigateMapVisible;
		/// <summary>
		/// While true, text edits don't shift result blocks by the line-count difference.
		/// </summary>
		private bool suppressScopesQuickModifying;
		/// <summary>
		/// True only between a successful CreateEditor and RemoveEditor. A stub editor leaves it
		/// false, so RemoveEditor does nothing for a stub.
		/// </summary>
		private bool editorCreated;
		/// <summary>
		/// Held in a field so the delegate handed to the editor's Colorizer stays the same instance
		/// for the editor's lifetime.
		/// </summary>
		private SymbolColorizerDelegate symbolColorizer;
		/// <summary>
		/// Set to true whenever a screen-coordinate scroll update sees the caret line change.
		/// </summary>
		private bool synchronizeByCaret;

		/// <summary>
		/// Creates instance of CompareUnit by serviceProvider, compareControl and hostPanel.
		/// </summary>
		/// <param name="serviceProvider">service provider in which contains actions, resolver.</param>
		/// <param name="compareControl">TextCompareControl.</param>
		/// <param name="hostPanel">HostPanel.</param>
		public CompareUnit(IocServiceProvider serviceProvider, TextCompareControl compareControl, HostPanel hostPanel)
		{
			// All three dependencies are required; hostPanel is dereferenced right away when the
			// map is parented.
			if (serviceProvider == null)
			{
				throw new ArgumentNullException("serviceProvider");
			}

			if (compareControl == null)
			{
				throw new ArgumentNullException("compareControl");
			}

			if (hostPanel == null)
			{
				throw new ArgumentNullException("hostPanel");
			}

			this.serviceProvider = serviceProvider;
			this.compareControl = compareControl;
			this.hostPanel = hostPanel;
			// Both containers exist from construction on, so callers can read their Results
			// without checking the container for null.
			this.leftResultsContainer = new ResultsContainer();
			this.rightResultsContainer = new ResultsContainer();
			
			// The map starts 10 pixels wide and docked left inside the side panel; UpdateMap later
			// docks the side panel itself to the left or right.
			this.mapPanel = new MapPanel();
			this.mapPanel.Dock = DockStyle.Left;
			this.mapPanel.Width = 10;
			this.mapPanel.Paint += this.OnMapPanelPaint;
			this.mapPanel.Resize += this.OnMapPanelResize;
			this.mapPanel.MouseDown += this.OnMapPanelMouseDown;
			this.mapPanel.Parent = this.HostPanel.SidePanel;
			this.regionTracker = new CollapsableRegionTracker(this);
			this.navigateHelper = new DiffNavigator(this);
			// MapDiffPalette is a shared singleton, so this subscription keeps the unit reachable
			// until Dispose removes it.
			MapDiffPalette.Instance.Changed += this.OnMapDiffPaletteChanged;
		}

		/// <summary>
		/// Visits a block with its coordinates.
		/// </summary>
		internal delegate void BlockVisitor(IComparedBlock block, LinePosition coords);

		/// <summary>
		/// Event fires when scrollbar is scrolled.
		/// </summary>
		public event EventHandler ScrollChanged;

		/// <summary>
		/// Event fires when text is changed in editor.
		/// </summary>
		public event EventHandler TextChanged;

		/// <summary>
		/// Event fires when collapsable editor completes regions scanning.
		/// </summary>
		public event EventHandler RegionScanCompleted;

		/// <summary>
		/// Event fires when collapsable editor changed state of regions.
		/// </summary>
		public event EventHandler AfterCollapseChanged;

		/// <summary>
		/// Event fires when editor gets focus.
		/// </summary>
		public event EventHandler Activated;

		/// <summary>
		/// Event fires when editor repaints.
		/// </summary>
		public event EventHandler EditorPainting;

		/// <summary>
		/// Event fires when editor is created.
		/// </summary>
		public event EventHandler EditorChanged;

		/// <summary>
		/// Event fires when editor is going to be removed.
		/// </summary>
		public event EventHandler EditorRemoving;

		/// <summary>
		/// Kinds of edge produced by BuildDrawSequence. Open and Close bound a block with height;
		/// Single marks a block whose top and bottom fall on the same pixel row.
		/// </summary>
		private enum EdgeKind
		{
			Open = 0,
			Close = 1,
			Single = 2
		}

		/// <summary>
		/// Gets InitialLine for editor.
		/// </summary>
		public abstract int InitialLine
		{
			get;
		}

		/// <summary>
		/// Gets or sets HostPanel, parent for editor and map.
		/// </summary>
		public virtual HostPanel HostPanel
		{
			get
			{
				return this.hostPanel;
			}

			set
			{
				// Before switching panels, open merge tooltips are hidden while the old panel is
				// still set. HideTooltip hides them relative to the current panel and throws when
				// it is null.
				if (this.hostPanel != value)
				{
					if (this.hostPanel != null)
					{
						// Enumerating TextMergers reads the lazy properties, so this creates both
						// controllers if they don't exist yet.
						foreach (var tm in this.TextMergers)
						{
							tm.HideTooltip();
						}
					}

					this.hostPanel = value;
					if (this.comparableHost != null)
					{
						// Reparents the editor host's body and the map strip to the new panel; a
						// null panel detaches both.
						this.comparableHost.SetParent(this.compareControl, this.hostPanel != null ? this.hostPanel.BodyPanel : null);
					}

					this.mapPanel.Parent = this.hostPanel != null ? this.hostPanel.SidePanel : null;
				}
			}
		}

		/// <summary>
		/// Gets editor.
		/// </summary>
		public ITextEditorEx Editor
		{
			get
			{
				return this.editor;
			}
		}

		/// <summary>
		/// Gets results container.
		/// </summary>
		public ResultsContainer LeftResultsContainer
		{
			get
			{
				return this.leftResultsContainer;
			}
		}

		/// <summary>
		/// Gets results container.
		/// </summary>
		public ResultsContainer RightResultsContainer
		{
			get
			{
				return this.rightResultsContainer;
			}
		}

		/// <summary>
		/// Gets or sets value, true if scroll bar should be in the left of editor.
		/// </summary>
		public virtual bool IsVerticalScrollBarInLeft
		{
			get
			{
				return this.isVerticalScrollBarInLeft;
			}

			set
			{
				if (value != this.isVerticalScrollBarInLeft)
				{
					this.isVerticalScrollBarInLeft = value;
					this.UpdateEditorSettings();
				}
			}
		}

		/// <summary>
		/// Gets or sets value, indicating if navigate map should be in the left.
		/// </summary>
		public bool IsNavigateMapInLeft
		{
			get
			{
				return this.isNavigateMapInLeft;
			}

			set
			{
				if (this.isNavigateMapInLeft != value)
				{
					this.isNavigateMapInLeft = value;
					this.UpdateMap();
				}
			}
		}

		/// <summary>
		/// Gets or sets value, indicating if navigate map is visible.
		/// </summary>
		public bool IsNavigateMapVisible
		{
			get
			{
				return this.isNavigateMapVisible;
			}

			set
			{
				if (this.isNavigateMapVisible != value)
				{
					this.isNavigateMapVisible = value;
					this.UpdateMap();
				}
			}
		}

		/// <summary>
		/// Gets scroll bar mode.
		/// </summary>
		public virtual bool IsVerticalScrollBarInChars
		{
			get
			{
				// False when there is no editor or the editor doesn't expose the property. Only
				// editors that report it true get character-based scroll handling in the map and
				// navigator.
				return this.editor != null && this.editor.IsPropertySupported("IsVerticalScrollBarInChars") &&
					(bool)this.editor.GetProperty("IsVerticalScrollBarInChars");
			}
		}

		/// <summary>
		/// Gets navigate helper for getting information about current block, additional navigation.
		/// </summary>
		public DiffNavigator NavigateHelper
		{
			get
			{
				return this.navigateHelper;
			}
		}

		/// <summary>
		/// True when the editor reports that its caret moved as part of the last modification.
		/// OnEditorTextChanged then shifts the caret line by the edit's offset before adjusting
		/// blocks.
		/// </summary>
		internal bool IsCaretChangedAfterModifications
		{
			get
			{
				return this.editor != null && this.editor.IsPropertySupported("IsCaretChangedAfterModifications") &&
					(bool)this.editor.GetProperty("IsCaretChangedAfterModifications");
			}
		}

		/// <summary>
		/// Gets a value indicating whether the collapsable editor completed regions scanning.
		/// </summary>
		internal bool IsRegionScanCompleted
		{
			get
			{
				ICollapsableEditor ce = this.Editor as ICollapsableEditor;
				// An editor that can't collapse regions counts as already scanned.
				return ce == null || ce.IsRegionScanCompleted;
			}
		}

		internal bool SuppressScopesQuickModifying
		{
			get
			{
				return this.suppressScopesQuickModifying;
			}

			set
			{
				this.suppressScopesQuickModifying = value;
			}
		}

		internal bool SynchronizeByCaret
		{
			get
			{
				return this.synchronizeByCaret;
			}

			set
			{
				this.synchronizeByCaret = value;
			}
		}

		/// <summary>
		/// These three flags are filled by SetupEditor from what the current editor reports it
		/// supports.
		/// </summary>
		internal bool CanShowLineNumbers { get; private set; }

		internal bool CanWordWrap { get; private set; }

		internal bool CanSetTextSize { get; private set; }

		/// <summary>
		/// Yields the left controller, then the right one. Because the getters below create on
		/// demand, the sequence always holds both.
		/// </summary>
		internal IEnumerable<MergeButtonController> TextMergers
		{
			get
			{
				if (this.LeftTextMerger != null)
				{
					yield return this.LeftTextMerger;
				}

				if (this.RightTextMerger != null)
				{
					yield return this.RightTextMerger;
				}
			}
		}

		/// <summary>
		/// Gets ServiceProvider.
		/// </summary>
		protected IocServiceProvider ServiceProvider
		{
			get
			{
				return this.serviceProvider;
			}
		}

		/// <summary>
		/// Created on first read with isRight false. Dispose releases it and resets the field.
		/// </summary>
		private MergeButtonController LeftTextMerger
		{
			get
			{
				if (this.leftTextMerger == null)
				{
					this.leftTextMerger = new MergeButtonController(this.ServiceProvider, this, false);
				}

				return this.leftTextMerger;
			}
		}

		private MergeButtonController RightTextMerger
		{
			get
			{
				if (this.rightTextMerger == null)
				{
					this.rightTextMerger = new MergeButtonController(this.ServiceProvider, this, true);
				}

				return this.rightTextMerger;
			}
		}

		/// <summary>
		/// Reads the editor property only when SetupEditor found it supported; otherwise the value
		/// is false.
		/// </summary>
		private bool WordWrap
		{
			get
			{
				return this.CanWordWrap && (bool)this.editor.GetProperty("WordWrap");
			}
		}

		/// <summary>
		/// Moves caret of the editor to lineNum and scrolls to it.
		/// </summary>
		/// <param name="lineNum">line number.</param>
		public void GoTo(int lineNum)
		{
			// Delegates to the navigator, which places the caret at column 0 of lineNum, centres
			// that line in view and focuses the editor.
			this.navigateHelper.MoveCaretToLine(lineNum);
		}

		/// <summary>
		/// Creates editor for adding it to parent.
		/// </summary>
		public virtual void CreateEditor()
		{
			// UI updates are suspended so that removing the old editor and setting up the new one
			// doesn't repaint halfway. ResumeUpdateUI runs even if creation throws.
			this.compareControl.SuspendUpdateUI();
			try
			{
				if (this.editor != null)
				{
					this.RemoveEditor();
				}

				// The subclass decides the host; null means there is nothing to show.
				this.comparableHost = this.CreateComparableHost();

				if (this.comparableHost != null)
				{
					this.comparableHost.SetParent(this.compareControl, this.hostPanel == null ? null : this.hostPanel.BodyPanel);
					this.comparableHost.Render += this.OnRender;
					// The host is parented and hooked to Render before the editor is read. Events
					// are attached only after SetupEditor has configured the editor, and
					// EditorChanged is raised last with everything in place.
					this.editor = this.comparableHost.GetEditor();
					this.editorCreated = true;
					this.SetupEditor();
					this.AttachEditorEvents();
					this.OnEditorChanged();
				}
				else if (this.editor == null)
				{
					// A stub keeps Editor non-null when no host could be created, so properties
					// and drawing code that read Editor need no null guard.
					this.editor = new StubTextEditorBase();
				}
			}
			finally
			{
				this.compareControl.ResumeUpdateUI();
			}
		}

		/// <summary>
		/// Removes editor from parent.
		/// </summary>
		public void RemoveEditor()
		{
			// A stub editor, or no editor, was never created here, so there is nothing to detach
			// or dispose.
			if (!this.editorCreated)
			{
				return;
			}

			// Listeners hear EditorRemoving while the old editor is still in place.
			this.OnEditorRemoving();
			this.navigateHelper.DisposeButtons();
			if (this.editor != null)
			{
				this.DetachEditorEvents();
				ITextEditorEx tmp = this.editor;
				// The stub is swapped in and the flag cleared before the old editor is disposed,
				// so anything reached during disposal sees the stub rather than a disposed editor.
				this.editor = new StubTextEditorBase();
				this.editorCreated = false;
				tmp.Dispose();
			}

			if (this.comparableHost != null)
			{
				// The host is unhooked and detached before disposal, and the field is cleared so a
				// later CreateEditor starts fresh.
				this.comparableHost.Render -= this.OnRender;
				this.comparableHost.SetParent(this.compareControl, null);
				this.comparableHost.Dispose();
				this.comparableHost = null;
			}
		}

		/// <summary>
		/// Focuses editor.
		/// </summary>
		public void Activate()
		{
			// The flag tells OnActivated that this focus change came from code, so it skips the
			// forced scroll resync it does for VS editors.
			this.skipActiveUnit = true;
			this.Editor.Activate();
		}

		/// <summary>
		/// Displays symbol results - differences.
		/// </summary>
		public void DisplaySymbolResults()
		{
			// Only editors that accept diff tags get symbol-level highlighting. Spans from the
			// left results come first, then those from the right.
			var editor = this.editor as IDiffTagsSupport;
			if (editor != null)
			{
				var diffTags = new List<TextSpan>();

				this.FillDiffTags(this.LeftResultsContainer, diffTags);

				this.FillDiffTags(this.RightResultsContainer, diffTags);

				editor.SetDiffTags(diffTags);
			}
		}

		/// <summary>
		/// Disposes CompareUnit.
		/// </summary>
		public virtual void Dispose()
		{
			// Unhooks the map and palette handlers, then disposes both merge controllers, which
			// unregister from the shared keyboard hook and mouse window, and finally removes the
			// editor.
			this.mapPanel.Paint -= this.OnMapPanelPaint;
			this.mapPanel.Resize -= this.OnMapPanelResize;
			this.mapPanel.MouseDown -= this.OnMapPanelMouseDown;
			MapDiffPalette.Instance.Changed -= this.OnMapDiffPaletteChanged;

			if (this.leftTextMerger != null)
			{
				this.leftTextMerger.Dispose();
				this.leftTextMerger = null;
			}

			if (this.rightTextMerger != null)
			{
				this.rightTextMerger.Dispose();
				this.rightTextMerger = null;
			}

			this.RemoveEditor();
		}

		internal void ResetNavigation()
		{
			// Drops the navigator's segment list and edge cache; the next navigation call rebuilds
			// them from the current results.
			this.navigateHelper.ResetCache();
		}

		internal int ClientYToLine(int y)
		{
			// ClientToPos yields a negative line when y is outside the text. A nearest-pixel
			// search over all lines then picks the line whose top is closest to y. Any remaining
			// negative result becomes 0, so the result is never negative.
			int r = this.Editor.ClientToPos(0, y).Y;
			if (r < 0)
			{
				r = NearestIndexSearch.IndexOfNearest<int>(this.Editor.LinesCount, y, new Converter<int, int>(this.GetPixelByLineNum));
			}

			if (r >= 0)
			{
				return r;
			}
			else
			{
				return 0;
			}
		}

		internal int GetLineClientY(int pos, bool isForBeginning, bool isScreenCoords)
		{
			// pos is a boundary: for a beginning it is the first line, for an end it is one past
			// the last line, so the end case looks up the region holding pos - 1. If that line is
			// hidden in a collapsed region, the boundary snaps to the region's top, or to just
			// after its bottom. Example: end pos 15 with region 12..16 snaps to 17.
			TextSpan collapsedBlock = this.GetCollapsedBlockByPos(isForBeginning ? pos : pos - 1);
			if (collapsedBlock != null && !collapsedBlock.IsEmpty)
			{
				if (isForBeginning)
				{
					pos = collapsedBlock.Top;
				}
				else
				{
					pos = collapsedBlock.Bottom + 1;
				}
			}

			// Client y of the line's top, converted to screen y when isScreenCoords is set.
			Point p = this.Editor.PosToClient(pos, 0);
			if (isScreenCoords)
			{
				p = this.Editor.ClientToScreen(p);
			}

			return p.Y;
		}

		/// <summary>
		/// Despite the names, GetScopeTopRange returns screen y values and GetScopeBottomRange
		/// returns client y values; both go through GetScopeRange.
		/// </summary>
		internal LinePosition GetScopeTopRange(IBlockScope scope)
		{
			return this.GetScopeRange(scope, true);
		}

		internal LinePosition GetScopeBottomRange(IBlockScope scope)
		{
			return this.GetScopeRange(scope, false);
		}

		internal LinePosition GetScopeRange(IBlockScope scope, bool isScreenCoords)
		{
			// Returns the top and bottom y as the line and column of a LinePosition. EndLine is
			// exclusive, so its y is the top of the line after the scope.
			int startLine = scope.StartLine;
			int endLine = scope.EndLine;

			int startCoord = this.GetLineClientY(startLine, true, isScreenCoords);
			int endCoord = this.GetLineClientY(endLine, false, isScreenCoords);
			// When collapsing leaves the bottom at or above the top, a single-line scope becomes a
			// zero-height range at its top, and a longer scope gets exactly one line of height.
			// Example: top 200, line height 16, scope 40..45 folded into one row gives 200..216.
			if (endCoord <= startCoord)
			{
				if (startLine == endLine)
				{
					endCoord = startCoord;
				}
				else
				{
					endCoord = startCoord + (int)this.Editor.GetLineHeight();
				}
			}

			return new LinePosition(startCoord, endCoord);
		}

		/// <summary>
		/// Calls visitor for each non-identical block, from the one at the top of the view down to
		/// the first whose top lies below the client height plus one line, with y values in client
		/// coordinates. Nothing is visited when differences are hidden, comparison isn't allowed
		/// for this unit, or results is empty.
		/// </summary>
		internal void ForEachVisibleBlock(IComparedBlocks results, BlockVisitor visitor)
		{
			if (!this.compareControl.ShowDifferences || !this.compareControl.IsCompareAllowed(this))
			{
				return;
			}

			if (results.Count == 0)
			{
				return;
			}

			this.GetEditorClientWidth();
			double lineHeight = this.Editor.GetLineHeight();
			double editorHeight = this.GetEditorClientHeight();
			// One extra line of height lets a block that starts in the partly visible last row
			// still be visited.
			editorHeight += lineHeight;
			// The first block considered is the one under client y 0. A negative index means there
			// is none there, so the scan starts at 0.
			int startIndex = results.GetBlockIndexByLine(this.ClientYToLine(0));
			if (startIndex < 0)
			{
				startIndex = 0;
			}

			// If the previous block ends on the line where this one starts, it still touches the
			// top edge, so it is included too.
			if (startIndex > 0 && results[startIndex - 1].Scope.EndLine == results[startIndex].Scope.StartLine)
			{
				startIndex--;
			}

			// Bottom y of the last visited block. The value -2 means none yet, so the first block
			// is never clipped.
			int prevEndY = -2;
			for (int i = startIndex; i < results.Count; i++)
			{
				IComparedBlock block = results[i];
				LinePosition coords = this.GetScopeBottomRange(block.Scope);
				// Blocks are in line order, so once a top is past the visible height no later
				// block can be visible.
				if (coords.line >= editorHeight)
				{
					break;
				}

				if (block.Result.State != ComparisonState.Identical)
				{
					// A block starting above the previous bottom overlaps it, as when collapsed
					// regions squash blocks together. If it also ends there, it is fully covered:
					// the scan jumps to the block at the line under prevEndY, or stops if that
					// doesn't move forward. i is set one lower because the loop increments it.
					// Otherwise the block's top is clipped to prevEndY.
					if (coords.line < prevEndY)
					{
						if (coords.column <= prevEndY)
						{
							int lastIndex = results.GetBlockIndexByLine(this.ClientYToLine(prevEndY));
							if (lastIndex <= i)
							{
								break;
							}

							i = lastIndex - 1;
							continue;
						}

						if (prevEndY >= 0)
						{
							coords = new LinePosition(prevEndY, coords.column);
						}
					}

					prevEndY = coords.column;
					visitor(block, coords);
				}
			}
		}

		internal void InvalidateSidePanel()
		{
			// Queues the map strip with the shared draw manager for repainting.
			this.compareControl.DrawManager.AddControl(this.mapPanel, false);
		}

		/// <summary>
		/// Method for overriding. Suppose to create ComparableHost.
		/// </summary>
		/// <returns>IComparableHost.</returns>
		protected abstract IComparableHost CreateComparableHost();

		/// <summary>
		/// Method for overriding. Suppose to notify on EditorChanged.
		/// </summary>
		protected virtual void OnEditorChanged()
		{
			if (this.EditorChanged != null)
			{
				this.EditorChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Method for overriding. Suppose to notify on EditorRemoving.
		/// </summary>
		protected virtual void OnEditorRemoving()
		{
			if (this.EditorRemoving != null)
			{
				this.EditorRemoving(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Method for overriding. Suppose to setup editor.
		/// </summary>
		protected virtual void SetupEditor()
		{
			// Line modifiers and statement contours are turned off, and double buffering on where
			// supported. Then the scroll bar side and map placement are applied from the current
			// settings.
			this.editor.SetProperty("DrawLineModifiers", false);
			this.editor.SetProperty("DrawStatementContours", false);
			if (this.editor.IsPropertySupported("DoubleBuffer"))
			{
				this.editor.SetProperty("DoubleBuffer", true);
			}

			this.UpdateEditorSettings();
			this.UpdateMap();
			var customizable = this.editor as ICustomizableTextEditor;
			if (customizable != null)
			{
				// A colorizer is installed only on customizable editors; it marks symbols that
				// differ in either result set.
				this.symbolColorizer = this.Colorize;
				customizable.Colorizer = this.symbolColorizer;
			}

			// Capability flags are read per editor. CreateEditor calls this for every new editor,
			// so they follow the current one.
			this.CanShowLineNumbers = this.editor.IsPropertySupported("ShowLineNumbers");
			this.CanWordWrap = this.editor.IsPropertySupported("WordWrap");
			this.CanSetTextSize = this.editor.IsPropertySupported("Font");
		}

		/// <summary>
		/// Helper method, notifies on Activated.
		/// </summary>
		protected void OnActivated()
		{
			// Routes through the same handler as the editor's Activated event, so an activation
			// raised by a subclass also updates the active unit.
			this.OnActivated(this, EventArgs.Empty);
		}

		/// <summary>
		/// Yields list items from last to first without copying; a null list yields nothing.
		/// </summary>
		private static IEnumerable<T> ReverseIterator<T>(IList<T> list)
		{
			if (list == null)
			{
				yield break;
			}

			for (int i = list.Count - 1; i >= 0; i--)
			{
				yield return list[i];
			}
		}

		private TextSpan GetCollapsedBlockByPos(int pos)
		{
			// Returns the collapsed region containing line pos, or a null or empty span when there
			// is none.
			return this.regionTracker.FindCollapsedRegion(pos, 0);
		}

		/// <summary>
		/// Decides whether a block is hidden inside a collapsed region, which suppresses its merge
		/// buttons. A multi-line scope counts when its first line is in a region that starts above
		/// it, or its last line is in a region that ends below it. A single-line scope counts only
		/// when its line is inside a region not starting on it and the region holding the line
		/// before is the same object, not ending there. Example: region 10..20 and scope 15..15
		/// give true.
		/// </summary>
		private bool IsBlockCollapsed(IBlockScope scope)
		{
			int startLine = scope.StartLine;
			int endLine = scope.EndLine;

			TextSpan startCollapsedBlock = this.GetCollapsedBlockByPos(startLine);
			if ((startCollapsedBlock != null && !startCollapsedBlock.IsEmpty) &&
				!(startCollapsedBlock.Top == startLine))
			{
				if (startLine != endLine)
				{
					return true;
				}
			}
			else if (startLine == endLine)
			{
				return false;
			}

			TextSpan endCollapsedBlock = this.GetCollapsedBlockByPos(endLine - 1);
			if ((endCollapsedBlock != null && !endCollapsedBlock.IsEmpty) &&
				!(endCollapsedBlock.Bottom == endLine - 1))
			{
				if (startLine != endLine)
				{
					return true;
				}

				return startCollapsedBlock == endCollapsedBlock;
			}

			return false;
		}

		private int GetEditorClientWidth()
		{
			if (this.Editor != null)
			{
				// ClientSize is read through the editor's property bag and unboxed as a Size; a
				// null Editor gives 0.
				return ((Size)this.Editor.GetProperty("ClientSize")).Width;
			}

			return 0;
		}

		private int GetEditorClientHeight()
		{
			if (this.Editor != null)
			{
				return ((Size)this.Editor.GetProperty("ClientSize")).Height;
			}

			return 0;
		}

		/// <summary>
		/// Updates settings of editor depending on the mode of compareControl.
		/// </summary>
		private void UpdateEditorSettings()
		{
			if (this.editor == null)
			{
				return;
			}

			// Only the VerticalAtLeft bit is toggled; any other scroll bar flags already set on
			// the editor are kept.
			ScrollBars currentScrollBars = (ScrollBars)this.editor.GetProperty("ScrollBars");
			if (this.isVerticalScrollBarInLeft)
			{
				currentScrollBars |= ScrollBars.VerticalAtLeft;
			}
			else
			{
				currentScrollBars &= ~ScrollBars.VerticalAtLeft;
			}

			this.editor.SetProperty("ScrollBars", currentScrollBars);
		}

		/// <summary>
		/// Attaches events to editor.
		/// </summary>
		private void AttachEditorEvents()
		{
			// Each subscription here has a matching removal in DetachEditorEvents. Collapse events
			// are wired only for editors implementing ICollapsableEditor.
			this.editor.TextChanged += this.OnEditorTextChanged;
			this.editor.ScrollChanged += this.OnEditorScrollChanged;
			this.editor.MouseAction += this.OnEditorMouseAction;
			this.editor.Activated += this.OnActivated;
			this.editor.CaretPositionChanged += this.OnEditorCaretPositionChanged;
			ICollapsableEditor collapsable = this.editor as ICollapsableEditor;
			if (collapsable != null)
			{
				collapsable.AfterCollapseChanged += this.OnCollapsableEditorAfterCollapseChanged;
				collapsable.RegionScanCompleted += this.OnCollapsableEditorRegionScanCompleted;
			}
		}

		/// <summary>
		/// Detaches events from editor.
		/// </summary>
		private void DetachEditorEvents()
		{
			this.editor.TextChanged -= this.OnEditorTextChanged;
			this.editor.ScrollChanged -= this.OnEditorScrollChanged;
			this.editor.MouseAction -= this.OnEditorMouseAction;
			this.editor.Activated -= this.OnActivated;
			this.editor.CaretPositionChanged -= this.OnEditorCaretPositionChanged;
			ICollapsableEditor collapsable = this.editor as ICollapsableEditor;
			if (collapsable != null)
			{
				collapsable.AfterCollapseChanged -= this.OnCollapsableEditorAfterCollapseChanged;
				collapsable.RegionScanCompleted -= this.OnCollapsableEditorRegionScanCompleted;
			}
		}
		
		/// <summary>
		/// Colorizer callback, run per symbol. It sets type to Modification when either result set
		/// has a modified block covering lineNum whose state at pos is neither Identical nor None.
		/// Left is checked before right and the first hit stops the search. type is left untouched
		/// otherwise, and nothing is done unless symbols are colorized and differences are shown.
		/// </summary>
		private void Colorize(int lineNum, int pos, ref TextMarkerType type)
		{
			if (!this.compareControl.ColorizeSymbols || !this.compareControl.ShowDifferences)
			{
				return;
			}

			IComparedBlocks[] array = new[] { this.LeftResultsContainer.Results, this.RightResultsContainer.Results };
			foreach (IComparedBlocks results in array)
			{
				if (results != null)
				{
					int index = results.GetBlockIndexByLine(lineNum);
					if (index >= 0)
					{
						IModifiedComparedBlock block = results[index] as IModifiedComparedBlock;
						if (block != null)
						{
							ComparisonState state = block.GetSymbolState(lineNum, pos);
							if (state != ComparisonState.Identical && state != ComparisonState.None)
							{
								type = TextMarkerType.Modification;
								return;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Fills diffTags with DiffTag from ResultsContainer container.
		/// </summary>
		/// <param name="container">container.</param>
		/// <param name="diffTags">list of DiffTags.</param>
		private void FillDiffTags(ResultsContainer container, List<TextSpan> diffTags)
		{
			// Adds nothing when differences are hidden, comparison isn't allowed for this unit,
			// symbol colorizing is off or results are empty. Only blocks with per-symbol states
			// contribute.
			if (!this.compareControl.ShowDifferences || !this.compareControl.IsCompareAllowed(this))
			{
				return;
			}

			IComparedBlocks results = container.Results;
			if (results != null && results.Count > 0 && this.compareControl.ColorizeSymbols)
			{
				foreach (IComparedBlock block in results)
				{
					IModifiedComparedBlock modifiedBlock = block as IModifiedComparedBlock;
					if (modifiedBlock != null)
					{
						this.FillDiffTags(modifiedBlock, diffTags);
					}
				}
			}
		}

		private void FillDiffTags(IModifiedComparedBlock block, List<TextSpan> diffTags)
		{
			int lastLine = block.Scope.EndLine;
			for (int lineNum = block.Scope.StartLine; lineNum < lastLine; lineNum++)
			{
				ComparisonState curState = ComparisonState.None;
				int curSymbols = 0;
				int column = 0;
				int lineLength = this.Editor.GetLineLength(lineNum);
				while (true)
				{
					ComparisonState state;
					if (column >= lineLength)
					{
						state = ComparisonState.None;
					}
					else
					{
						state = block.GetSymbolState(lineNum, column);
					}

					if (state != curState)
					{
						if (curSymbols > 0 && curState != ComparisonState.None && curState != ComparisonState.Identical && this.Editor.GetLineLength(lineNum) != 0)
						{
							diffTags.Add(new TextSpan(column - curSymbols, lineNum, column, lineNum));
						}

						curSymbols = 0;
						curState = state;
					}

					curSymbols++;
					column++;
					if (state == ComparisonState.None)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Draws a moved-block marker for every visible non-identical block of the move results,
		/// using its client top and bottom y.
		/// </summary>
		private void ShowRoughBlock(IDiffEditorRenderer editorRenderer, IComparedBlocks results)
		{
			this.ForEachVisibleBlock(results, (block, coords) => editorRenderer.DrawMovedBlock(coords.line, coords.column));
		}

		/// <summary>
		/// Adds edges and merge-button highlights for the visible blocks of one result set;
		/// OnRender calls it for right results, then left, with the same edges list. A block gives
		/// one Single edge when its top equals its bottom, otherwise an Open and a Close edge.
		/// Scroll info is read once before the visit, for the tall-block test.
		/// </summary>
		private void BuildDrawSequence(IDiffEditorRenderer editorRenderer, IComparedBlocks results, List<MoveHighlight> highlights, List<BlockEdge> edges, bool hasSelection, bool isReadOnly)
		{
			int numberOfEdges = edges.Count;
			int scrollMin, scrollMax, scrollPosition, viewHeight;
			this.Editor.GetScrollInfo(true, out scrollMin, out scrollMax, out scrollPosition, out viewHeight);
			this.ForEachVisibleBlock(results, (block, coords) =>
				{
					bool active = this.compareControl.ActiveResults.Contains(block.Result);
					ComparisonState state = block.Result.State;
					bool isConflicted = block.Result.IsConflicted;
					if (coords.line == coords.column)
					{
						edges.Add(new BlockEdge(coords.line, state, isConflicted, active, EdgeKind.Single));
					}
					else
					{
						edges.Add(new BlockEdge(coords.line, state, isConflicted, active, EdgeKind.Open));
						edges.Add(new BlockEdge(coords.column, state, isConflicted, active, EdgeKind.Close));
					}

					// Buttons are planned only when some unit is editable, the block differs, it
					// isn't collapsed away, and no selection is active. With a selection,
					// DrawCurrentBlocksToMove draws the buttons instead.
					if (!isReadOnly && state != ComparisonState.Identical && !this.IsBlockCollapsed(block.Scope) && !hasSelection)
					{
						highlights.Add(new MoveHighlight(block.Result, coords, true));
						int delta = block.Scope.EndLine - block.Scope.StartLine;
						const int MaxLinesThreshold = 20;
						// A block taller than three quarters of the view height and over 20 lines
						// also gets a bottom button. Example: a view height of 40 gives a cut of
						// 30, so a 35-line block gets both buttons and a 25-line block only the
						// top one.
						if (delta > (int)(viewHeight * 0.75) && delta > MaxLinesThreshold)
						{
							highlights.Add(new MoveHighlight(block.Result, coords, false));
						}
					}
				});

			// The list is sorted only when it already held edges from an earlier call and this
			// call added more, merging both sets into one line order for the sweep in
			// DrawBlockCorners.
			if (numberOfEdges > 0 && edges.Count > numberOfEdges)
			{
				edges.Sort((x, y) => x.line.CompareTo(y.line));
			}
		}

		/// <summary>
		/// Sweeps the sorted edges top to bottom, drawing a band between consecutive edge lines
		/// while any block is open. Open edges push their state and Close edges remove it; a Single
		/// edge draws a zero-height block at once. Conflict and active counts rise at Open
		/// (conflict also at Single) and fall at Close, so a band is flagged when any covering
		/// block is conflicted or active.
		/// </summary>
		private void DrawBlockCorners(IDiffEditorRenderer editorRenderer, List<BlockEdge> edges)
		{
			bool isLineComparison = true;
			// Line comparison holds unless options request some kind of symbol comparison.
			if (this.compareControl.Options != null && this.compareControl.Options.SymbolComparison != SymbolComparisonType.None)
			{
				isLineComparison = false;
			}

			List<ComparisonState> openStates = new List<ComparisonState>();
			int activeCount = 0;
			int prevLine = 0;
			int conflictCount = 0;
			for (int i = 0; i < edges.Count; i++)
			{
				BlockEdge edge = edges[i];
				if (edge.isConflicted && edge.edgeKind != EdgeKind.Close)
				{
					conflictCount++;
				}

				// The band runs from the previous edge line to this one and is drawn before this
				// edge changes the open set.
				if (openStates.Count > 0 && edge.line != prevLine)
				{
					ComparisonState state = openStates[0];
					bool isNested = false;
					// A band covered by more than one block is nested. If the covering states
					// differ, the band is drawn as Modified.
					for (int j = 1; j < openStates.Count; j++)
					{
						isNested = true;
						if (openStates[j] != state)
						{
							state = ComparisonState.Modified;
						}
					}

					editorRenderer.DrawBlock(prevLine, edge.line, state, conflictCount > 0, activeCount > 0, isNested, isLineComparison);
				}

				prevLine = edge.line;
				switch (edge.edgeKind)
				{
				case EdgeKind.Open:
					openStates.Add(edge.state);
					if (edge.isActive)
					{
						activeCount++;
					}

					break;
				case EdgeKind.Close:
					// Removes one entry with the same state value; states are stored rather than
					// blocks, so any open entry with that state is taken.
					openStates.Remove(edge.state);
					if (edge.isActive)
					{
						activeCount--;
					}

					if (edge.isConflicted)
					{
						conflictCount--;
					}

					break;
				// For a conflicted Single edge, the increment made above makes conflictCount
				// positive for its own draw and is undone right after.
				case EdgeKind.Single:
					editorRenderer.DrawBlock(prevLine, prevLine, edge.state, conflictCount > 0, edge.isActive, false, isLineComparison);
					if (edge.isConflicted)
					{
						conflictCount--;
					}

					break;
				}
			}
		}

		/// <summary>
		/// With a valid selection, draws a vertical line beside the selected lines in the merge
		/// button column, plus a top and a bottom button tied to no particular result.
		/// CompareSelectionHelper gives -1 when there is no usable selection.
		/// </summary>
		private void DrawCurrentBlocksToMove(IDiffEditorRenderer editorRenderer, bool isRight)
		{
			MergeButtonController manager = isRight ? this.RightTextMerger : this.LeftTextMerger;
			int selectedLineStart;
			int selectedLineEnd;
			CompareSelectionHelper.GetSelectedLines(this, out selectedLineStart, out selectedLineEnd);
			if (selectedLineStart == -1 || selectedLineEnd == -1)
			{
				return;
			}

			int startPixel = this.GetLineClientY(selectedLineStart, true, false);
			int endPixel = this.GetLineClientY(selectedLineEnd, false, false);

			int x1 = manager.GetButtonX() + 7;
			int y1 = startPixel + 11 + MergeButtonController.ButtonMargin;
			int y2 = endPixel + MergeButtonController.ButtonMargin;
			editorRenderer.DrawSelectionLine(x1, y1, y2);
			// Both buttons pass a null result, so their keys differ only by the top flag. The
			// bottom one's range ends a line below endPixel, and DrawMergeButton subtracts a line
			// height back.
			manager.DrawMergeButton(editorRenderer, null, new LinePosition(startPixel, -1), true);
			manager.DrawMergeButton(editorRenderer, null, new LinePosition(-1, endPixel + (int)this.Editor.GetLineHeight()), false);
		}

		/// <summary>
		/// blocks is in visit order. A zero-height block is skipped when it touches the bottom of
		/// the previously drawn range or the top of the next block, so buttons don't stack. A
		/// zero-height block above half a line with room below is widened by half a line. Example:
		/// line height 16 gives 8, so a block at y 5 with the next at 40 becomes 5..13. Buttons are
		/// drawn only for results the current sync mode may merge.
		/// </summary>
		private void DrawButtons(IDiffEditorRenderer editorRenderer, bool isRight, List<MoveHighlight> blocks)
		{
			if (blocks.Count == 0)
			{
				return;
			}

			MergeButtonController mapP = isRight ? this.RightTextMerger : this.LeftTextMerger;
			var by = (int)this.Editor.GetLineHeight() / 2;
			var minY = int.MinValue;
			for (int i = 0; i < blocks.Count; i++)
			{
				var nextY = i + 1 < blocks.Count ? blocks[i + 1].coords.line : int.MaxValue;
				LinePosition bounds = blocks[i].coords;
				if (bounds.line != bounds.column || (bounds.line != minY && bounds.column != nextY))
				{
					if (bounds.line == bounds.column && bounds.line < by && bounds.line < nextY - 3 * by)
					{
						bounds = new LinePosition(bounds.line, bounds.line + by);
					}

					if (mapP.IsMergeAllowed(blocks[i].result))
					{
						mapP.DrawMergeButton(editorRenderer, blocks[i].result, bounds, blocks[i].isFirstPart);
					}

					minY = bounds.column;
				}
			}
		}

		/// <summary>
		/// Ignored for units that aren't currently shown; otherwise runs the shared scroll
		/// bookkeeping inside a draw-manager batch.
		/// </summary>
		private void OnEditorScrollChanged(ITextEditor sender, bool isScreenCoords)
		{
			if (!this.compareControl.UnitsContainer.IsVisibleUnit(this))
			{
				return;
			}

			this.compareControl.DrawManager.BeginUpdate();
			try
			{
				this.UpdateMapPanelInfo(isScreenCoords);
			}
			finally
			{
				this.compareControl.DrawManager.EndUpdate();
			}
		}

		/// <summary>
		/// A caret move is handled like a screen-coordinate scroll, and the caret line is also
		/// passed to RedrawIfResultsChanged.
		/// </summary>
		private void OnEditorCaretPositionChanged(object sender, EventArgs e)
		{
			this.compareControl.DrawManager.BeginUpdate();
			try
			{
				this.UpdateMapPanelInfo(true);
				this.compareControl.RedrawIfResultsChanged(this.editor.CaretPosition.Y, true);
			}
			finally
			{
				this.compareControl.DrawManager.EndUpdate();
			}
		}

		private void SaveScrollStateBeforeCollapse(object sender, EventArgs e)
		{
			// Captures the scroll page and caret line in screen terms for OnEditorTextChanged to
			// consume.
			this.prevCollapsibleSnapshot = new ScrollState((ITextEditor)this.editor, true);
		}

		/// <summary>
		/// Main overlay painter, run on each host Render. It updates scroll bookkeeping, raises
		/// EditorPainting, refreshes each controller's sync mode from the modifier keys, and clears
		/// their recorded button positions. The clearing is required because DrawMergeButton
		/// records with Dictionary.Add, which throws on a repeated key. It then draws move markers,
		/// builds and sweeps edges for right and left results, draws merge buttons, and finally
		/// repaints the map if its viewport changed.
		/// </summary>
		private void OnRender(object sender, RenderEventArgs e)
		{
			this.compareControl.DrawManager.BeginUpdate();
			try
			{
				this.UpdateMapPanelInfo(true);
				if (this.EditorPainting != null)
				{
					this.EditorPainting(this, EventArgs.Empty);
				}

				foreach (var mp in this.TextMergers)
				{
					mp.UpdateSyncMode();
				}

				foreach (var mp in this.TextMergers)
				{
					mp.ClearButtonPositions();
				}

				List<MoveHighlight> leftResult = new List<MoveHighlight>(), rightResult = new List<MoveHighlight>();
				List<BlockEdge> curBlockCornerResults = new List<BlockEdge>();

				this.ShowRoughBlock(e.EditorRender, this.RightResultsContainer.MoveResults);
				this.ShowRoughBlock(e.EditorRender, this.LeftResultsContainer.MoveResults);

				// Button drawing depends on whether a selection is valid and whether every visible
				// unit is read-only; when all are read-only, no merge buttons appear.
				bool hasSelection = CompareSelectionHelper.IsSelectionValid(this);
				bool isRoUnits = true;
				foreach (CompareUnit unit in this.compareControl.UnitsContainer.VisibleUnits)
				{
					if (unit.Editor != null && !unit.Editor.ReadOnly)
					{
						isRoUnits = false;
						break;
					}
				}

				this.BuildDrawSequence(e.EditorRender, this.RightResultsContainer.Results, rightResult, curBlockCornerResults, hasSelection, isRoUnits);
				this.BuildDrawSequence(e.EditorRender, this.LeftResultsContainer.Results, leftResult, curBlockCornerResults, hasSelection, isRoUnits);

				this.DrawBlockCorners(e.EditorRender, curBlockCornerResults);

				if (!isRoUnits)
				{
					if (hasSelection)
					{
						if (this.RightResultsContainer.Results.Count > 0)
						{
							this.DrawCurrentBlocksToMove(e.EditorRender, true);
						}

						if (this.LeftResultsContainer.Results.Count > 0)
						{
							this.DrawCurrentBlocksToMove(e.EditorRender, false);
						}
					}
					else
					{
						this.DrawButtons(e.EditorRender, true, rightResult);
						this.DrawButtons(e.EditorRender, false, leftResult);
					}
				}

				this.UpdateMapPanelInfoIfChanged();
			}
			finally
			{
				this.compareControl.DrawManager.EndUpdate();
			}
		}

		/// <summary>
		/// Restores a pending pre-collapse scroll position, keeps result blocks aligned with the
		/// edit, and raises TextChanged, all within a draw-manager batch.
		/// </summary>
		private void OnEditorTextChanged(object sender, TextChangedEventArgs e)
		{
			ITextEditor textEditor = (ITextEditor)sender;
			this.compareControl.DrawManager.BeginUpdate();

			if (!this.prevCollapsibleSnapshot.IsEmpty())
			{
				ScrollState snap = this.prevCollapsibleSnapshot;
				this.prevCollapsibleSnapshot = ScrollState.Empty;
				textEditor.SetScrollPosition(true, snap.scrollPage);
				textEditor.CaretPosition = new Point(0, snap.caretPosition);
			}

			try
			{
				if (!this.SuppressScopesQuickModifying)
				{
					int offset = 0;
					bool isRedrawNeeded = false;
					if (this.LeftResultsContainer.Results.Count != 0 && this.Editor.LinesCount != this.LeftResultsContainer.Results[this.LeftResultsContainer.Results.Count - 1].Scope.EndLine)
					{
						offset = this.Editor.LinesCount - this.LeftResultsContainer.Results[this.LeftResultsContainer.Results.Count - 1].Scope.EndLine;
						int line = this.Editor.CaretPosition.Y;
						if (this.IsCaretChangedAfterModifications)
						{
							line += offset;
						}

						this.LeftResultsContainer.Results.ModifyBlocks(line, offset);
						this.LeftResultsContainer.MoveResults.ModifyBlocks(line, offset);

						isRedrawNeeded = true;
					}

					// The right side is checked the same way against its own last block, so each
					// side gets its own offset.
					if (this.RightResultsContainer.Results.Count != 0 && this.Editor.LinesCount != this.RightResultsContainer.Results[this.RightResultsContainer.Results.Count - 1].Scope.EndLine)
					{
						offset = this.Editor.LinesCount - this.RightResultsContainer.Results[this.RightResultsContainer.Results.Count - 1].Scope.EndLine;
						int line = this.Editor.CaretPosition.Y;
						if (this.IsCaretChangedAfterModifications)
						{
							line += offset;
						}

						this.RightResultsContainer.Results.ModifyBlocks(line, offset);
						this.RightResultsContainer.MoveResults.ModifyBlocks(line, offset);

						isRedrawNeeded = true;
					}

					if (isRedrawNeeded)
					{
						// After shifting, the other units are re-synchronized to the active caret.
						this.compareControl.SynchronizeToActiveCaret(true);
					}
				}

				if (this.TextChanged != null)
				{
					this.TextChanged(this, EventArgs.Empty);
				}
			}
			finally
			{
				this.compareControl.DrawManager.EndUpdate();
			}
		}

		private void OnCollapsableEditorAfterCollapseChanged(object sender, EventArgs e)
		{
			if (this.AfterCollapseChanged != null)
			{
				this.AfterCollapseChanged(this, EventArgs.Empty);
			}

			// A redraw is queued only when the control isn't inside an update batch.
			if (this.compareControl.UpdateCount == 0)
			{
				this.compareControl.DrawManager.AddControl(this, true);
			}
		}

		private void OnCollapsableEditorRegionScanCompleted(object sender, EventArgs e)
		{
			if (this.RegionScanCompleted != null)
			{
				this.RegionScanCompleted(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Central scroll bookkeeping. It compares a new ScrollState with the stored snapshot for
		/// the given coordinate mode, decides whether this unit leads scroll synchronization, asks
		/// the control to sync and redraw, and stores the snapshot. ScrolledUnit marks the leading
		/// unit and is reset in finally, but only when this call led. Afterwards ScrollChanged is
		/// raised and each merge controller rechecks the button under the cursor.
		/// </summary>
		private void UpdateMapPanelInfo(bool isScreenCoords)
		{
			this.compareControl.DrawManager.BeginUpdate();
			try
			{
				// This unit may lead only when no other unit is already leading and the control
				// wants synchronized scrolling, so a unit scrolled by another unit's sync doesn't
				// start its own.
				bool first = (this.compareControl.ScrolledUnit == null || this.compareControl.ScrolledUnit == this) && this.compareControl.ShouldSynchronizeScroll();
				bool vHChanged = false;
				try
				{
					ScrollState cur = new ScrollState((ITextEditor)this.editor, isScreenCoords);
					if (isScreenCoords)
					{
						ScrollState prev = this.prevSnapshot;
						if (prev.caretPosition != cur.caretPosition)
						{
							this.SynchronizeByCaret = true;
						}

						vHChanged = !(prev.scrollPage == cur.scrollPage);
						bool wordWrap = this.WordWrap;
						bool synchronize;
						// Leading needs the page or caret to have changed, and the word-wrap state
						// to match the previous update or to be seen for the first time.
						if (first && (vHChanged || prev.caretPosition != cur.caretPosition))
						{
							synchronize = !this.prevWordWrap.HasValue || wordWrap == this.prevWordWrap.Value;
						}
						else
						{
							synchronize = false;
						}

						first = synchronize;
						this.prevWordWrap = wordWrap;

						if (first)
						{
							// If the scroll maximum changed, the active unit rather than this one
							// is marked as leading.
							if (prev.scrollMax != cur.scrollMax)
							{
								this.compareControl.ScrolledUnit = this.compareControl.ActiveUnit;
							}
							else
							{
								this.compareControl.ScrolledUnit = this;
							}

							this.compareControl.SynchronizeScroll(true);
						}

						// Splitters are redrawn when the page or scroll range changed, and this
						// unit is queued when the page changed.
						if (vHChanged || this.prevSnapshot.scrollMax != cur.scrollMax)
						{
							this.compareControl.RedrawSplitters(true);
						}

						if (vHChanged)
						{
							this.compareControl.DrawManager.AddControl(this, false);
						}

						this.prevSnapshot = cur;
					}
					else
					{
						// In client-coordinate mode only a page change counts, and the separate
						// move snapshot serves as the baseline.
						vHChanged = !(this.prevMoveSnapshot.scrollPage == cur.scrollPage);
						first &= vHChanged;
						if (first)
						{
							this.compareControl.ScrolledUnit = this;
							this.compareControl.SynchronizeScroll(false);
						}

						this.prevMoveSnapshot = cur;
					}

					// A full redraw of this unit is queued only outside suspended or batched
					// updates.
					if (!this.compareControl.IsUpdateUISuspended && this.compareControl.UpdateCount == 0 && (vHChanged || first))
					{
						this.compareControl.DrawManager.AddControl(this, true);
					}
				}
				finally
				{
					if (first)
					{
						this.compareControl.ScrolledUnit = null;
					}

					this.NavigateHelper.UpdateButtonsEnabled();
				}

				if (this.ScrollChanged != null)
				{
					this.ScrollChanged(this, EventArgs.Empty);
				}

				foreach (MergeButtonController mp in this.TextMergers)
				{
					mp.OnHostMouseLeave(this.editor);
				}
			}
			finally
			{
				this.compareControl.DrawManager.EndUpdate();
			}
		}

		/// <summary>
		/// Forwards editor mouse down, up and move to both merge controllers; each checks the
		/// sender and its own buttons. Other actions are ignored.
		/// </summary>
		private void OnEditorMouseAction(object sender, TextMouseEventArgs e)
		{
			switch (e.MouseAction)
			{
			case TextMouseAction.MouseDown:
				foreach (var manager in this.TextMergers)
				{
					manager.OnMouseDown(sender, e);
				}

				break;
			case TextMouseAction.MouseUp:
				foreach (var manager in this.TextMergers)
				{
					manager.OnMouseUp(sender, e);
				}

				break;
			case TextMouseAction.MouseMove:
				foreach (var manager in this.TextMergers)
				{
					manager.OnMouseMove(sender, e);
				}

				break;
			}
		}

		/// <summary>
		/// Marks this unit active and syncs the others to its caret only when it wasn't active
		/// already. For VS editors activated by the user, the snapshot is reset so the forced
		/// scroll update compares against a blank state; a code-driven Activate skips this. On
		/// every call the skip flag is cleared and Activated is raised.
		/// </summary>
		private void OnActivated(object sender, EventArgs e)
		{
			if (this.compareControl.ActiveUnit != this)
			{
				this.compareControl.ActiveUnit = this;
				this.compareControl.SynchronizeToActiveCaret(true);
				if (!this.skipActiveUnit && this.compareControl.IsVsEditors)
				{
					this.prevSnapshot = default(ScrollState);
					this.OnEditorScrollChanged((ITextEditor)this.editor, true);
				}

				this.NavigateHelper.UpdateButtonsEnabled();
			}

			this.skipActiveUnit = false;
			if (this.Activated != null)
			{
				this.Activated(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Shows or hides the whole side panel and docks it to the chosen side; does nothing
		/// without a host panel.
		/// </summary>
		private void UpdateMap()
		{
			if (this.HostPanel == null)
			{
				return;
			}

			this.HostPanel.SidePanel.Visible = this.IsNavigateMapVisible;
			if (this.IsNavigateMapVisible)
			{
				this.HostPanel.SidePanel.Dock = this.IsNavigateMapInLeft ? DockStyle.Left : DockStyle.Right;
			}
		}

		/// <summary>
		/// Handles mouse click on the map panel.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="e">MouseEventArgs.</param>
		private void OnMapPanelMouseDown(object sender, MouseEventArgs e)
		{
			// The click's y is turned into a line through the map viewport and scrolled to.
			this.ScrollByMapPanel(e.Y);
		}

		private void OnMapPanelResize(object sender, EventArgs e)
		{
			this.compareControl.DrawManager.AddControl((Panel)sender, false);
		}

		private void OnMapPanelPaint(object sender, PaintEventArgs e)
		{
			try
			{
				// Paint exceptions are traced instead of propagating out of the paint handler.
				this.UpdateMap(e.Graphics);
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
			}
		}

		private void UpdateMapPanelInfoIfChanged()
		{
			// Repaints the map and splitters only when the viewport differs from the one last
			// painted.
			if (!this.prevMapPanelInfo.Equals(this.CalculateMapViewport()))
			{
				this.InvalidateSidePanel();
				this.compareControl.RedrawSplitters(false);
			}
		}

		/// <summary>
		/// Computes the map's top, height and scale in map-panel pixels. A unit with results on
		/// both sides gets an empty viewport and so no map; otherwise the side that has results is
		/// used. Any case that can't produce a positive height and scale returns Empty.
		/// </summary>
		private MapViewport CalculateMapViewport()
		{
			if (this.LeftResultsContainer.Results.Count > 0 && this.RightResultsContainer.Results.Count > 0)
			{
				return MapViewport.Empty;
			}

			var container = this.LeftResultsContainer.Results.Count > 0 ? this.LeftResultsContainer : this.RightResultsContainer;
			double lineHeight = this.editor.GetLineHeight();
			System.Windows.Forms.ScrollBars visibleScrollBars = System.Windows.Forms.ScrollBars.None;
			if (this.editor.IsPropertySupported("VisibleScrollBars"))
			{
				visibleScrollBars = (System.Windows.Forms.ScrollBars)this.editor.GetProperty("VisibleScrollBars");
			}

			bool vScrollVisible = (visibleScrollBars & System.Windows.Forms.ScrollBars.Vertical) != 0;
			// Top of the editor's client area in map coordinates, so the map lines up with the
			// text. The height is capped by what remains of the panel below that point.
			int y = this.mapPanel.PointToClient(this.editor.ClientToScreen(new Point(0, 0))).Y;
			int height = this.GetEditorClientHeight();
			if (height == 0 || height > this.mapPanel.Height - y)
			{
				height = this.mapPanel.Height - y;
			}

			// Character-mode scrolling maps the whole text linearly: the scale is the height over
			// total lines times line height. Example: height 600, last EndLine 300 and line height
			// 15 give 600 / 4500, about 0.133.
			if (this.IsVerticalScrollBarInChars)
			{
				if (height > 0 && container.Results.Count > 0)
				{
					IComparedBlock lastBlock = container.Results[container.Results.Count - 1];
					int total = Math.Max(1, lastBlock.Scope.EndLine);
					return new MapViewport(y, height, height / (total * lineHeight));
				}

				return MapViewport.Empty;
			}

			int maxScroll;
			int pageScroll;
			int minScroll;
			int screenLinesCount;
			// The four out values go into these names in this order. Below, pageScroll serves as
			// the content extent and screenLinesCount as the visible line count.
			this.editor.GetScrollInfo(true, out maxScroll, out pageScroll, out minScroll, out screenLinesCount);

			// With a visible vertical scroll bar, the map range is moved down by one scroll bar
			// width and shortened by two, and by two more when the corner panel is visible.
			if (vScrollVisible)
			{
				y += ScrollMetrics.ScrollBarWidth();
				height -= 2 * ScrollMetrics.ScrollBarWidth();

				if (this.editor.IsPropertySupported("CornerPanel"))
				{
					var cornerObj = this.editor.GetProperty("CornerPanel") as Panel;
					if (cornerObj != null && cornerObj.Visible)
					{
						height -= ScrollMetrics.ScrollBarWidth() * 2;
					}
				}
			}

			// VS editors add the visible line count to the content size.
			int contentSize = pageScroll;
			if (this.compareControl.IsVsEditors)
			{
				contentSize += screenLinesCount;
			}

			// A first scale fits the content into the height minus 48 pixels. If the visible lines
			// would then span less than the minimum thumb size, the scale is recomputed from the
			// height less the thumb size, over pageScroll alone. The scale is capped at 1, so
			// short texts aren't enlarged. Example: height 500, content 1000 and line height 16
			// give 452 / 16000, about 0.028.
			if (height > ScrollMetrics.thumbSize && contentSize > 0 && lineHeight > 0)
			{
				double zoom = (height - 48) / (double)(contentSize * lineHeight);
				if (screenLinesCount * lineHeight * zoom >= ScrollMetrics.thumbSize)
				{
					return new MapViewport(y, height, zoom > 1 ? 1 : zoom);
				}

				if (pageScroll > 0)
				{
					zoom = ((double)height - ScrollMetrics.thumbSize) / (pageScroll * lineHeight);
					return new MapViewport(y, height, zoom > 1 ? 1 : zoom);
				}
			}

			return MapViewport.Empty;
		}

		/// <summary>
		/// Inverse of the map scale: the pixel offset from the map top, divided by the scale and
		/// the line height, gives a line. Example: top 20, a click at 120, scale 0.05 and line
		/// height 16 give 100 / 0.05 / 16 = 125, which ScrollToLineInView then centres. Clicks
		/// outside the map range are ignored.
		/// </summary>
		private void ScrollByMapPanel(int y)
		{
			MapViewport mapPanelInfo = this.CalculateMapViewport();
			if (mapPanelInfo.IsVisible() && y >= mapPanelInfo.top && y <= mapPanelInfo.top + mapPanelInfo.height)
			{
				int newPos = (int)((y - mapPanelInfo.top) / mapPanelInfo.scale / this.editor.GetLineHeight());
				this.NavigateHelper.ScrollToLineInView(newPos);
				this.editor.Activate();
			}
		}

		/// <summary>
		/// Updates map visualisation.
		/// </summary>
		/// <param name="g">drawing context.</param>
		private void UpdateMap(Graphics g)
		{
			// Paint path. It does nothing without an editor or graphics, when differences are
			// hidden or comparison isn't allowed, or when the viewport is empty. Otherwise it
			// clips to the viewport, clears it, and paints the move results, then the results, of
			// the right container, or of the left one when the right has none. The computed
			// viewport is saved for the change test after renders.
			if (this.editor == null || g == null)
			{
				return;
			}

			if (!this.compareControl.ShowDifferences || !this.compareControl.IsCompareAllowed(this))
			{
				return;
			}

			this.prevMapPanelInfo = this.CalculateMapViewport();
			if (!this.prevMapPanelInfo.IsVisible())
			{
				return;
			}

			g.SetClip(new RectangleF(0, this.prevMapPanelInfo.top, this.mapPanel.Width, this.prevMapPanelInfo.height));
			g.Clear(this.mapPanel.BackColor);
			var cont = this.RightResultsContainer.Results.Count > 0 ? this.RightResultsContainer : this.LeftResultsContainer;
			this.DoRenderMapInfo(g, cont.MoveResults);
			this.DoRenderMapInfo(g, cont.Results);
		}

		/// <summary>
		/// Paints one rectangle per non-identical block, thinning out blocks that would crowd
		/// closer than about 3 map pixels. offset is the number of lines covering 3 pixels at the
		/// map scale, and half that under word wrap. Example: scale 0.05 and line height 16 give 3
		/// / 0.8, truncated to 3 lines. A block is drawn if it ends at least offset lines past the
		/// last block that advanced the mark, or if it is active.
		/// </summary>
		private void DoRenderMapInfo(Graphics g, IComparedBlocks results)
		{
			int visualTop = this.editor.PosToClient(0, 0).Y;
			double lineHeight = this.editor.GetLineHeight();
			int offset;
			if (this.WordWrap)
			{
				offset = (int)(3 / (this.prevMapPanelInfo.scale * lineHeight * 2));
			}
			else
			{
				offset = (int)(3 / (this.prevMapPanelInfo.scale * lineHeight));
			}

			// Starting at -offset lets the first block always qualify.
			int lastScreenStart = -offset;
			int lastEndCoord = -1;
			foreach (IComparedBlock block in results)
			{
				if (block.Result.State != ComparisonState.Identical)
				{
					bool active = this.compareControl.ActiveResults.Contains(block.Result);

					bool showBoundaries = active;
					int nextScreenStart = lastScreenStart;
					if (block.Scope.EndLine >= lastScreenStart + offset)
					{
						showBoundaries = true;
						nextScreenStart = block.Scope.EndLine;
					}

					if (showBoundaries)
					{
						int startCoord, endCoord;
						// Character mode places blocks linearly by line. Otherwise the block's
						// pixel range is measured on the scope shifted up one line and made
						// relative to the text top, so collapsed and wrapped lines are taken into
						// account.
						if (this.IsVerticalScrollBarInChars)
						{
							startCoord = (int)(block.Scope.StartLine * lineHeight);
							endCoord = (int)(block.Scope.EndLine * lineHeight);
						}
						else
						{
							BlockScope scopeCur = new BlockScope(block.Scope.StartLine - 1, block.Scope.EndLine - 1);
							LinePosition coords = this.GetScopeBottomRange(scopeCur);
							startCoord = coords.line - visualTop;
							endCoord = coords.column - visualTop;
						}

						int startY = (int)(startCoord * this.prevMapPanelInfo.scale);
						int endY = (int)(endCoord * this.prevMapPanelInfo.scale);
						ComparisonState stateCur = block.Result.State;
						// Inactive blocks start no higher than the previous rectangle's bottom,
						// and every rectangle is at least 3 pixels tall. Active ones are inset 1
						// pixel from the sides, inactive ones 2.
						if (!active)
						{
							startY = Math.Max(lastEndCoord, startY);
						}

						endY = Math.Max(startY + 3, endY);

						int correctness = active ? 1 : 2;
						Rectangle r = Rectangle.FromLTRB(correctness, this.prevMapPanelInfo.top + startY, this.mapPanel.Width - correctness, this.prevMapPanelInfo.top + endY);
						DrawHelper.SafeFillRectangle(g, MapDiffPalette.Instance.GetMapBrush(stateCur, active), r);
						lastEndCoord = endY;
					}

					lastScreenStart = nextScreenStart;
				}
			}
		}

		/// <summary>
		/// Handles palette change.
		/// </summary>
		/// <param name="sender">sender.</param>
		/// <param name="e">EventArgs.</param>
		private void OnMapDiffPaletteChanged(object sender, EventArgs e)
		{
			// Palette colors changed, so the map is queued for repaint.
			this.InvalidateSidePanel();
		}

		/// <summary>
		/// Converter for the nearest-pixel fallback in ClientYToLine.
		/// </summary>
		private int GetPixelByLineNum(int lineNum)
		{
			return this.GetLineClientY(lineNum, true, false);
		}

		/// <summary>
		/// Map placement in map-panel pixels; scale converts document pixels to map pixels. The
		/// constructor collapses any non-positive height or scale to all zeros, so IsVisible is the
		/// only test callers need.
		/// </summary>
		private struct MapViewport
		{
			public static MapViewport Empty = new MapViewport(0, 0, 0);

			public readonly int top;
			public readonly int height;
			public readonly double scale;

			public MapViewport(int top, int height, double scale)
			{
				if (height > 0 && scale > 0)
				{
					this.top = top;
					this.height = height;
					this.scale = scale;
				}
				else
				{
					this.top = 0;
					this.height = 0;
					this.scale = 0;
				}
			}

			public bool IsVisible()
			{
				return this.height > 0 && this.scale > 0;
			}
		}

		/// <summary>
		/// Planned merge button: the result it merges, the block's client top and bottom y, and
		/// whether it is the top button.
		/// </summary>
		private struct MoveHighlight
		{
			public readonly IComparedBlockResult result;
			public readonly LinePosition coords;
			public readonly bool isFirstPart;

			public MoveHighlight(IComparedBlockResult result, LinePosition coords, bool isFirstPart)
			{
				this.result = result;
				this.coords = coords;
				this.isFirstPart = isFirstPart;
			}
		}

		/// <summary>
		/// One boundary for the edge sweep: pixel row, block state, conflict and active flags, and
		/// edge kind.
		/// </summary>
		private struct BlockEdge
		{
			public readonly int line;
			public readonly ComparisonState state;
			public readonly bool isConflicted;
			public readonly bool isActive;
			public readonly EdgeKind edgeKind;

			public BlockEdge(int line, ComparisonState state, bool isConflicted, bool isActive, EdgeKind edgeKind)
			{
				this.line = line;
				this.state = state;
				this.isConflicted = isConflicted;
				this.isActive = isActive;
				this.edgeKind = edgeKind;
			}
		}

		/// <summary>
		/// Thread keyboard hook, notifies when modifier keys change.
		/// </summary>
		private sealed class InputHookManager
		{
			/// <summary>
			/// Constants passed to SetWindowsHookEx and compared with the hook's wParam.
			/// </summary>
			private const int KeyboardHookType = 2;
			private const int VirtualKeyShift = 0x10;
			private const int VirtualKeyControl = 0x11;
			private const int VirtualKeyMenu = 0x12;

			/// <summary>
			/// A single shared instance, created on first request; every merge controller registers
			/// with it.
			/// </summary>
			private static InputHookManager instance;
			private IntPtr hookHandle;
			private UnsafeNativeMethods.Hook hookProc;
			private bool isProcessing;
			private EventHandler modifierKeyChanged;

			private InputHookManager()
			{
			}

			public static InputHookManager GetInstance()
			{
				if (instance == null)
				{
					instance = new InputHookManager();
				}

				return instance;
			}

			public void AddHandler(EventHandler handler)
			{
				this.modifierKeyChanged += handler;
				this.UpdateHook();
			}

			public void RemoveHandler(EventHandler handler)
			{
				this.modifierKeyChanged -= handler;
				this.UpdateHook();
			}

			/// <summary>
			/// Installs a keyboard hook on the current thread when the first handler is added, and
			/// removes it when the last one is removed, so no hook exists while nobody listens. The
			/// delegate stays referenced in hookProc for as long as the hook is installed, since
			/// native code holds only a pointer to it.
			/// </summary>
			private void UpdateHook()
			{
				bool isHooked = this.hookProc != null;
				bool isNeeded = this.modifierKeyChanged != null;
				if (isHooked != isNeeded)
				{
					if (isNeeded)
					{
						this.hookProc = new UnsafeNativeMethods.Hook(this.HookProc);
						this.hookHandle = UnsafeNativeMethods.SetWindowsHookEx(KeyboardHookType, this.hookProc, IntPtr.Zero, UnsafeNativeMethods.GetCurrentThreadId());
						return;
					}

					UnsafeNativeMethods.UnhookWindowsHookEx(this.hookHandle);
					this.hookProc = null;
					this.hookHandle = IntPtr.Zero;
				}
			}

			/// <summary>
			/// Passes the call on first so later hooks still see it. Then, for code 0 with a
			/// non-zero lParam, it raises the event when wParam is the Shift, Control or Menu
			/// virtual key. isProcessing stops a handler that triggers the hook again from
			/// re-entering.
			/// </summary>
			private int HookProc(int code, IntPtr wParam, IntPtr lParam)
			{
				int result = UnsafeNativeMethods.CallNextHookEx(this.hookHandle, code, wParam, lParam);
				if (code == 0 && !this.isProcessing && lParam != IntPtr.Zero)
				{
					try
					{
						this.isProcessing = true;
						if (this.modifierKeyChanged != null)
						{
							if (wParam == (IntPtr)VirtualKeyShift || wParam == (IntPtr)VirtualKeyControl || wParam == (IntPtr)VirtualKeyMenu)
							{
								this.modifierKeyChanged(this, EventArgs.Empty);
							}
						}
					}
					finally
					{
						this.isProcessing = false;
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Message-only window, receives captured mouse messages.
		/// </summary>
		private sealed class MouseMessageWindow : NativeWindow, IDisposable
		{
			private const string WindowCaption = "DevartMouseWnd";
			private const int MouseMoveMessage = 0x200;
			private const int LeftButtonUpMessage = 0x202;
			private const int RightButtonUpMessage = 0x205;

			/// <summary>
			/// Created once, when the class is first used, and shared by all controllers for the
			/// life of the process.
			/// </summary>
			private static readonly MouseMessageWindow instance = new MouseMessageWindow();

			private CompareUnit owner;
			private EventHandler<TextMouseEventArgs> buttonPressed;
			private EventHandler<TextMouseEventArgs> mouseMoved;

			/// <summary>
			/// HWND_MESSAGE as parent makes this a message-only window: it is never shown, but it
			/// can hold mouse capture and receive the mouse messages that capture routes to it.
			/// </summary>
			private MouseMessageWindow()
			{
				CreateParams createParams = new CreateParams();
				createParams.Caption = WindowCaption;
				createParams.Parent = NativeMethods.HWND_MESSAGE;
				this.CreateHandle(createParams);
			}

			~MouseMessageWindow()
			{
				this.Dispose(false);
			}

			public static MouseMessageWindow GetInstance()
			{
				return instance;
			}

			public void AddButtonPressHandler(EventHandler<TextMouseEventArgs> handler)
			{
				this.buttonPressed += handler;
			}

			public void RemoveButtonPressHandler(EventHandler<TextMouseEventArgs> handler)
			{
				this.buttonPressed -= handler;
			}

			public void AddMouseMoveHandler(EventHandler<TextMouseEventArgs> handler)
			{
				this.mouseMoved += handler;
			}

			public void RemoveMouseMoveHandler(EventHandler<TextMouseEventArgs> handler)
			{
				this.mouseMoved -= handler;
			}

			public CompareUnit GetOwner()
			{
				return this.owner;
			}

			/// <summary>
			/// Records which unit started the capture and routes mouse input to this window until a
			/// button is released, so a press that leaves the editor still ends here.
			/// </summary>
			public void CaptureMouse(CompareUnit unit)
			{
				this.SetOwner(unit);
				UnsafeNativeMethods.SetCapture(this.Handle);
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			protected override void WndProc(ref Message msg)
			{
				// The base WndProc runs first; then button-up and move messages are turned into
				// TextMouseEventArgs for the registered handlers.
				base.WndProc(ref msg);
				switch (msg.Msg)
				{
				case LeftButtonUpMessage:
					this.OnButtonUp(msg, MouseButtons.Left);
					return;
				case RightButtonUpMessage:
					this.OnButtonUp(msg, MouseButtons.Right);
					return;
				case MouseMoveMessage:
					this.OnMouseMove(msg);
					return;
				}
			}

			private void SetOwner(CompareUnit unit)
			{
				this.owner = unit;
			}

			/// <summary>
			/// Reports the current screen cursor position as a move with the left button flag set.
			/// Exceptions from handlers go to the owner's control, or are dropped when no owner is
			/// set.
			/// </summary>
			private void OnMouseMove(Message msg)
			{
				try
				{
					if (this.mouseMoved != null)
					{
						Point p = default(Point);
						UnsafeNativeMethods.GetCursorPos(ref p);
						this.mouseMoved(this, new TextMouseEventArgs(TextMouseAction.MouseMove, MouseButtons.Left, true, p.X, p.Y));
					}
				}
				catch (Exception ex)
				{
					if (this.GetOwner() != null)
					{
						this.GetOwner().compareControl.OnOperationFailed(ex);
					}
				}
			}

			private void OnButtonUp(Message msg, MouseButtons button)
			{
				// Capture is released before handlers run, and the owner is cleared afterwards
				// even if they throw, so the next capture starts clean.
				UnsafeNativeMethods.ReleaseCapture();
				try
				{
					if (this.buttonPressed != null)
					{
						Point p = default(Point);
						UnsafeNativeMethods.GetCursorPos(ref p);
						this.buttonPressed(this, new TextMouseEventArgs(TextMouseAction.MouseUp, button, false, p.X, p.Y));
					}
				}
				catch (Exception ex)
				{
					if (this.GetOwner() != null)
					{
						this.GetOwner().compareControl.OnOperationFailed(ex);
					}
				}
				finally
				{
					this.SetOwner(null);
				}
			}

			private void Dispose(bool disposing)
			{
				// Only an explicit Dispose destroys the handle; the finalizer path does nothing.
				if (disposing && this.Handle != IntPtr.Zero)
				{
					this.DestroyHandle();
				}
			}
		}
		
		/// <summary>
		/// Draws merge buttons and handles clicks on them.
		/// </summary>
		internal sealed class MergeButtonController : IDisposable
		{
			/// <summary>
			/// Gap between Y-coords of the Button and the corresponding vertical result block side.
			/// </summary>
			public const int ButtonMargin = 3;

			/// <summary>
			/// Tooltip text is built in TimerOnTick from one of the first two lines plus
			/// MergeMoreInfo.
			/// </summary>
			private const string MergeTips = "Click to replace the difference.";
			private const string MergeTipsSel = "Click to replace all differences in the selection.";
			private const string MergeMoreInfo = "\r\nHold Ctrl, Shift for custom actions.\r\nRight-click to show context menu.";
			/// <summary>
			/// The tooltip shows for 4000 ms after a 1000 ms timer delay.
			/// </summary>
			private const int TooltipShowTime = 4000;
			private const int TooltipInterval = 1000;
			private readonly CompareUnit parent;
			private readonly bool isRight;
			private IocServiceProvider serviceProvider;
			private IActionService actionService;
			/// <summary>
			/// Key of the hovered or pressed button, null when there is none. OnMouseUp uses it to
			/// check that the release happens over the button that was pressed.
			/// </summary>
			private MergeButtonKey lastPoint;
			/// <summary>
			/// Current merge mode derived from modifier keys and selection. It drives button
			/// drawing, the allowed check and the choice of action type.
			/// </summary>
			private SyncMode curSyncMode;
			private bool isDown;
			private ToolTip hint;
			private Timer hintTimer;

			/// <summary>
			/// Button positions recorded during the last render, keyed by result and top or bottom;
			/// hit testing scans these. OnRender clears them at the start of each render.
			/// </summary>
			private Dictionary<MergeButtonKey, int> allPoint = new Dictionary<MergeButtonKey, int>();

			/// <summary>
			/// Initializes a new instance of the <see cref="MergeButtonController"/> class.
			/// </summary>
			/// <param name="serviceProvider">A service provider.</param>
			/// <param name="parent">Reference compare unit.</param>
			/// <param name="isRight">Right buttons.</param>
			public MergeButtonController(IocServiceProvider serviceProvider, CompareUnit parent, bool isRight)
			{
				this.serviceProvider = serviceProvider;
				this.parent = parent;
				this.isRight = isRight;

				// Registers with the shared keyboard hook and capture window. Dispose removes
				// these registrations, since the shared objects would otherwise keep calling this
				// controller.
				InputHookManager.GetInstance().AddHandler(this.OnKeyStateChanged);
				MouseMessageWindow.GetInstance().AddButtonPressHandler(this.OnMouseUp);
				MouseMessageWindow.GetInstance().AddMouseMoveHandler(this.OnMouseMove);
				this.ResetHint();
			}

			/// <summary>
			/// Gets action service.
			/// </summary>
			/// <returns>action service.</returns>
			public IActionService GetActionService()
			{
				// Resolved once and cached; it stays null while the provider can't resolve it.
				if (this.actionService == null && this.serviceProvider.CanResolve(typeof(IActionService)))
				{
					this.actionService = this.serviceProvider.Resolve<IActionService>();
				}

				return this.actionService;
			}

			/// <summary>
			/// Checks result state.
			/// </summary>
			/// <param name="result">result.</param>
			/// <returns>Returns true if it is possible to merge this difference.</returns>
			public bool IsMergeAllowed(IComparedBlockResult result)
			{
				return this.CheckResultsState(result, this.curSyncMode);
			}

			/// <summary>
			/// Updates sync mode using modifier keys.
			/// </summary>
			public void UpdateSyncMode()
			{
				// Maps modifier keys to a mode: Shift inserts before, Control inserts after, Shift
				// with Control removes, and anything else, including any Alt combination,
				// replaces. A valid selection adds the Selection flag. A redraw is requested only
				// when the mode changes.
				SyncMode syncMode;
				Keys key = Control.ModifierKeys & (Keys.Shift | Keys.Control | Keys.Alt);
				switch (key)
				{
				case Keys.Shift:
					syncMode = SyncMode.InsertBefore;
					break;
				case Keys.Control:
					syncMode = SyncMode.InsertAfter;
					break;
				case Keys.Shift | Keys.Control:
					syncMode = SyncMode.Remove;
					break;
				default:
					syncMode = SyncMode.Replace;
					break;
				}

				if (CompareSelectionHelper.IsSelectionValid(this.parent))
				{
					syncMode |= SyncMode.Selection;
				}

				if (this.curSyncMode != syncMode)
				{
					this.curSyncMode = syncMode;
					this.RequestRedraw();
				}
			}

			/// <summary>
			/// Remove button positions.
			/// </summary>
			public void ClearButtonPositions()
			{
				this.allPoint.Clear();
			}

			/// <summary>
			/// Renders button and add position to structure.
			/// </summary>
			/// <param name="editorRenderer">editor renderer.</param>
			/// <param name="compRes">comparison result.</param>
			/// <param name="edges">edges.</param>
			/// <param name="isTop">top/bottom button.</param>
			public void DrawMergeButton(IDiffEditorRenderer editorRenderer, IComparedBlockResult compRes, LinePosition edges, bool isTop)
			{
				MergeButtonKey p = new MergeButtonKey(compRes, isTop);
				MergeButtonState state = MergeButtonState.Normal;
				// The pressed look is used while the mouse is down on this same key.
				if (MergeButtonKey.AreEqual(this.lastPoint, p) && this.isDown)
				{
					state = MergeButtonState.Pressed;
				}

				// The vertical correction centres the 11-pixel button in the line, capped at
				// ButtonMargin. Example: line height 15 gives (15 - 11) / 2 + 1 = 3, and 13 gives
				// 2. A top button sits at the block top and a bottom one a line above the block
				// bottom.
				int correctnessVert = (int)((this.parent.Editor.GetLineHeight() - 11) / 2) + 1;
				correctnessVert = Math.Min(ButtonMargin, correctnessVert);
				int posY = (isTop ? edges.line : (int)(edges.column - this.parent.Editor.GetLineHeight())) + correctnessVert;

				// Correction for some special cases
				if (edges.line == edges.column)
				{
					// A zero-height block gets its button 5 pixels above its row.
					posY = edges.line - 5;
				}

				editorRenderer.DrawButton(this.curSyncMode, state, this.isRight, this.GetButtonX(), posY);
				// The position is recorded for hit testing; drawing the same key twice in one
				// render throws here.
				this.allPoint.Add(p, posY);
			}

			/// <summary>
			/// Processes mouse down action.
			/// </summary>
			/// <param name="sender">sender.</param>
			/// <param name="e">TextMouseEventArgs.</param>
			public void OnMouseDown(object sender, TextMouseEventArgs e)
			{
				// Ignores events meant for other units, sides with no results, and buttons other
				// than left and right. A hit on a button marks it pressed and the event handled,
				// and hands mouse capture to the shared window so the matching button-up arrives
				// even outside the editor.
				if (!this.IsExpectedSender(sender))
				{
					return;
				}

				this.HideTooltip();
				if (this.isRight ? this.parent.RightResultsContainer.Results.Count == 0 : this.parent.LeftResultsContainer.Results.Count == 0)
				{
					return;
				}

				if (e.Button != MouseButtons.Left && e.Button != MouseButtons.Right)
				{
					return;
				}

				this.lastPoint = this.GetHitTestInformation(e);
				if (MergeButtonKey.AreNotEqual(this.lastPoint, null))
				{
					this.isDown = true;
					if (e.Button == MouseButtons.Left)
					{
						Cursor.Current = Cursors.Arrow;
						this.RequestRedraw();
					}

					e.Handled = true;
					MouseMessageWindow.GetInstance().CaptureMouse(this.parent);
				}
			}

			/// <summary>
			/// Processes mouse up action.
			/// </summary>
			/// <param name="sender">sender.</param>
			/// <param name="e">TextMouseEventArgs.</param>
			public void OnMouseUp(object sender, TextMouseEventArgs e)
			{
				// Completes a press. A left or right release always clears the pressed state. A
				// left release runs the merge action for the current mode only when over the same
				// button it was pressed on, and redraws in any case. A right release opens the
				// context menu for that button's result.
				if (!this.IsExpectedSender(sender))
				{
					return;
				}

				if ((e.Button != MouseButtons.Left && e.Button != MouseButtons.Right) || !this.isDown)
				{
					return;
				}

				this.isDown = false;
				e.Handled = true;

				if (this.isRight ? this.parent.RightResultsContainer.Results.Count == 0 : this.parent.LeftResultsContainer.Results.Count == 0)
				{
					return;
				}

				if (MergeButtonKey.AreEqual(this.lastPoint, null))
				{
					return;
				}

				if (e.Button == MouseButtons.Left)
				{
					try
					{
						if (MergeButtonKey.AreNotEqual(this.GetHitTestInformation(e), this.lastPoint))
						{
							return;
						}

						Type mergeType = this.GetActiveSyncActionType(this.curSyncMode);
						if (!this.GetActionService().HasAction(mergeType))
						{
							return;
						}

						this.GetActionService().ExecuteAction(mergeType, new object[] { this.parent, this.lastPoint.GetResult() });

						this.lastPoint = null;

						Cursor.Current = Cursors.Arrow;
					}
					finally
					{
						this.RequestRedraw();
					}
				}
				else if (e.Button == MouseButtons.Right)
				{
					this.ShowContextMenu(this.lastPoint.GetResult());
				}
			}

			/// <summary>
			/// Processes mouse move action.
			/// </summary>
			/// <param name="sender">sender.</param>
			/// <param name="e">TextMouseEventArgs.</param>
			public void OnMouseMove(object sender, TextMouseEventArgs e)
			{
				// Hover tracking pauses while a button is pressed. Moving onto a different button
				// restarts the tooltip delay, moving off all buttons hides it, and lastPoint
				// follows the hover.
				if (!this.IsExpectedSender(sender))
				{
					return;
				}

				if (this.isDown)
				{
					return;
				}

				if (this.isRight ? this.parent.RightResultsContainer.Results.Count == 0 : this.parent.LeftResultsContainer.Results.Count == 0)
				{
					return;
				}

				MergeButtonKey p = this.GetHitTestInformation(e);
				if (MergeButtonKey.AreNotEqual(p, null))
				{
					Cursor.Current = Cursors.Arrow;
					if (MergeButtonKey.AreNotEqual(this.lastPoint, p))
					{
						this.StartTooltipTimer();
					}
				}
				else
				{
					this.HideTooltip();
				}

				this.lastPoint = p;
			}

			/// <summary>
			/// Handles mouse leaving the editor.
			/// </summary>
			/// <param name="sender">sender.</param>
			/// <param name="e">TextMouseEventArgs.</param>
			public void OnEditorMouseLeave(object sender, TextMouseEventArgs e)
			{
				this.HideTooltip();
			}

			/// <summary>
			/// Handles hiding of the editor.
			/// </summary>
			/// <param name="sender">sender.</param>
			/// <param name="e">EventArgs.</param>
			public void OnEditorHidden(object sender, EventArgs e)
			{
				this.HideTooltip();
			}

			/// <summary>
			/// Rechecks the button under the current cursor position.
			/// </summary>
			/// <param name="sender">sender.</param>
			public void OnHostMouseLeave(object sender)
			{
				// Replays a move at the current screen cursor position, so hover and tooltip
				// follow content that scrolled under a still mouse.
				this.OnMouseMove(sender, new TextMouseEventArgs(TextMouseAction.MouseMove, MouseButtons.None, false, Cursor.Position.X, Cursor.Position.Y));
			}

			/// <summary>
			/// Disposes MergeButtonController.
			/// </summary>
			public void Dispose()
			{
				InputHookManager.GetInstance().RemoveHandler(this.OnKeyStateChanged);
				MouseMessageWindow.GetInstance().RemoveButtonPressHandler(this.OnMouseUp);
				MouseMessageWindow.GetInstance().RemoveMouseMoveHandler(this.OnMouseMove);
				this.hint.Dispose();
				this.hintTimer.Dispose();
			}

			internal int GetButtonX()
			{
				// Left buttons sit 1 pixel in; right buttons end 1 pixel before the editor's
				// client width. Example: width 600 gives 600 - 14 - 1 = 585.
				int posX = 1;
				if (this.isRight)
				{
					posX = this.parent.GetEditorClientWidth() - 14 - posX;
				}

				return posX;
			}

			internal void HideTooltip()
			{
				if (this.parent.HostPanel == null)
				{
					throw new InvalidOperationException("Host panel should exists.");
				}

				// Stops any pending tooltip, hides the shown one and forgets the hovered button;
				// the check above throws when the unit has no host panel.
				this.hintTimer.Stop();
				this.hint.Hide(this.parent.HostPanel);
				this.lastPoint = null;
			}

			/// <summary>
			/// Returns tooltip mouse point.
			/// </summary>
			/// <returns>Tooltip mouse point.</returns>
			private Point GetHintMousePoint()
			{
				if (this.parent.HostPanel == null)
				{
					throw new InvalidOperationException("Host panel should exists.");
				}

				// Tooltip anchor: the cursor in host-panel coordinates, 20 pixels lower.
				var mousePoint = this.parent.HostPanel.PointToClient(Cursor.Position);
				return new Point(mousePoint.X, mousePoint.Y + 20);
			}

			/// <summary>
			/// Resets hint.
			/// </summary>
			private void ResetHint()
			{
				this.hint = new ToolTip();
				this.hintTimer = new Timer();
				this.hintTimer.Interval = TooltipInterval;
				this.hintTimer.Tick += this.TimerOnTick;
			}

			/// <summary>
			/// Handles tooltip timer.
			/// </summary>
			/// <param name="sender">sender.</param>
			/// <param name="e">empty event args.</param>
			private void TimerOnTick(object sender, EventArgs e)
			{
				if (this.parent.HostPanel == null)
				{
					throw new InvalidOperationException("Host panel should exists.");
				}

				// One-shot: the timer stops itself and shows the hint, worded for a selection when
				// one is valid.
				this.hintTimer.Stop();
				string message = MergeTips;
				if (CompareSelectionHelper.IsSelectionValid(this.parent))
				{
					message = MergeTipsSel;
				}

				message += MergeMoreInfo;

				this.hint.Show(message, this.parent.HostPanel, this.GetHintMousePoint(), TooltipShowTime);
			}

			/// <summary>
			/// Starts tooltip timer.
			/// </summary>
			private void StartTooltipTimer()
			{
				try
				{
					// A Win32Exception from starting the timer is swallowed, and no hint follows.
					this.hintTimer.Start();
				}
				catch (Win32Exception)
				{
				}
			}

			/// <summary>
			/// Shows context menu with merge actions.
			/// </summary>
			/// <param name="res">comparison result.</param>
			private void ShowContextMenu(IComparedBlockResult res)
			{
				this.HideTooltip();

				// Falls back to a new ContextMenuService when none is registered. The menu is
				// shown only if an action service is registered. It appears at the cursor in
				// host-panel coordinates with Replace, Insert Before, Insert After, a separator
				// and Remove, each enabled per CheckResultsState for its mode.
				IContextMenuService menuService = null;
				if (this.serviceProvider.CanResolve(typeof(IContextMenuService)))
				{
					menuService = this.serviceProvider.Resolve<IContextMenuService>();
				}
				else
				{
					menuService = new ContextMenuService(this.serviceProvider);
				}

				IShortcutProvider shortcutProvider = null;
				if (this.serviceProvider.CanResolve(typeof(IShortcutProvider)))
				{
					shortcutProvider = this.serviceProvider.Resolve<IShortcutProvider>();
				}

				if (this.serviceProvider.CanResolve(typeof(IActionService)))
				{
					if (this.parent.HostPanel == null)
					{
						throw new InvalidOperationException("Host panel should exists.");
					}

					this.serviceProvider.Resolve<IActionService>();
					var screenMousePoint = this.parent.HostPanel.PointToClient(Cursor.Position);

					var contextMenuItems = new List<ContextMenuItemInfo>();
					contextMenuItems.Add(this.CreateContextMenuItemInfo(SyncMode.Replace, res));
					contextMenuItems.Add(this.CreateContextMenuItemInfo(SyncMode.InsertBefore, res));
					contextMenuItems.Add(this.CreateContextMenuItemInfo(SyncMode.InsertAfter, res));
					contextMenuItems.Add(new SeparatorContextMenuItemInfo());
					contextMenuItems.Add(this.CreateContextMenuItemInfo(SyncMode.Remove, res));

					ContextMenuInfo info = new ContextMenuInfo(MergeMenuImageHelper.MergeMenuImages, contextMenuItems);

					menuService.ShowContextMenu(this.parent.HostPanel, info, screenMousePoint.X, screenMousePoint.Y, shortcutProvider);
				}
			}

			/// <summary>
			/// Builds one menu item for a mode. It returns null when the action service has no such
			/// action and throws for a mode with no action type; the caption comes from the action
			/// when it provides one.
			/// </summary>
			private ContextMenuItemInfo CreateContextMenuItemInfo(SyncMode syncMode, IComparedBlockResult res)
			{
				Type mergeType = this.GetActiveSyncActionType(syncMode);

				if (mergeType == null)
				{
					throw new ArgumentNullException("syncMode");
				}

				IAction mergeAction = this.GetActionService().GetAction(mergeType);
				if (mergeAction == null)
				{
					return null;
				}

				string caption = string.Empty;
				if (mergeAction is ICaptionProvider)
				{
					caption = (mergeAction as ICaptionProvider).Caption;
				}

				int imageIndex = MergeMenuImageHelper.GetMergeMenuImageIndex(mergeAction);

				bool isEnabled = this.CheckResultsState(res, syncMode);

				return new MergeActionMenuItem(caption, imageIndex, mergeAction, isEnabled, new object[] { this.parent, res });
			}

			/// <summary>
			/// A null result, as for selection buttons, is always mergeable. With three visible
			/// units a double-parent mode is detected: for the right controller when the unit has
			/// neighbours on both sides, for the left one when it has no next unit. Modes other
			/// than Replace are then refused on the left for LeftFirstEmpty (double-parent) or
			/// LeftEmpty results, and on the right for the opposite pairing.
			/// </summary>
			private bool CheckResultsState(IComparedBlockResult result, SyncMode syncMode)
			{
				if (result == null)
				{
					return true;
				}

				bool isDoubleParentCompareMode = false;
				if (this.parent.compareControl.UnitsContainer.VisibleCount == 3)
				{
					UnitsMapping unitsMapping = this.parent.compareControl.UnitsMapping;
					if (this.isRight)
					{
						isDoubleParentCompareMode = unitsMapping.GetNextUnit(this.parent) != null && unitsMapping.GetPreviousUnit(this.parent) != null;
					}
					else
					{
						isDoubleParentCompareMode = unitsMapping.GetNextUnit(this.parent) == null;
					}
				}

				if ((result.State == (isDoubleParentCompareMode ? ComparisonState.LeftFirstEmpty : ComparisonState.LeftEmpty)) && (!this.isRight) && syncMode != SyncMode.Replace)
				{
					return false;
				}

				if ((result.State == (isDoubleParentCompareMode ? ComparisonState.LeftEmpty : ComparisonState.LeftFirstEmpty)) && this.isRight && syncMode != SyncMode.Replace)
				{
					return false;
				}

				return true;
			}

			private Type GetActiveSyncActionType(SyncMode syncMode)
			{
				// The Selection flag is stripped before choosing this side's action type; unknown
				// modes give null.
				switch (syncMode & ~SyncMode.Selection)
				{
				case SyncMode.Replace:
					return this.isRight ? typeof(MergeReplaceToRightAction) : typeof(MergeReplaceToLeftAction);
				case SyncMode.InsertAfter:
					return this.isRight ? typeof(MergeInsertAfterToRightAction) : typeof(MergeInsertAfterToLeftAction);
				case SyncMode.InsertBefore:
					return this.isRight ? typeof(MergeInsertBeforeToRightAction) : typeof(MergeInsertBeforeToLeftAction);
				case SyncMode.Remove:
					return this.isRight ? typeof(MergeRemoveCurrentBlockToRightAction) : typeof(MergeRemoveCurrentBlockToLeftAction);
				default:
					return null;
				}
			}

			/// <summary>
			/// Checks that the mouse event comes from the own editor or from the captured mouse window.
			/// </summary>
			/// <param name="sender">event sender.</param>
			/// <returns>true if the event should be processed.</returns>
			private bool IsExpectedSender(object sender)
			{
				// Events from the capture window count only for the unit that started the capture;
				// any other event must come from this unit's own editor.
				if (sender == MouseMessageWindow.GetInstance())
				{
					return MouseMessageWindow.GetInstance().GetOwner() == this.parent;
				}

				return sender == this.parent.Editor;
			}

			/// <summary>
			/// Signals about redrawing.
			/// </summary>
			private void RequestRedraw()
			{
				this.parent.compareControl.DrawManager.AddControl(this.parent, true);
			}

			/// <summary>
			/// Obtains button info.
			/// </summary>
			/// <param name="e">mouse event.</param>
			/// <returns>point information.</returns>
			private MergeButtonKey GetHitTestInformation(TextMouseEventArgs e)
			{
				// Event coordinates are treated as screen points. The hit box spans 16 pixels
				// across the button column and runs from 1 pixel above to 11 below each recorded
				// top; the first recorded button that matches wins.
				Point p = this.parent.Editor.ScreenToClient(new Point(e.X, e.Y));
				int buttonX = this.GetButtonX();

				if (p.X >= buttonX - 1 && p.X <= buttonX + 14)
				{
					foreach (KeyValuePair<MergeButtonKey, int> pair in this.allPoint)
					{
						if (p.Y >= pair.Value - 1 && p.Y <= pair.Value + 11)
						{
							return pair.Key;
						}
					}
				}

				return null;
			}

			/// <summary>
			/// Runs on every modifier key change; errors are reported to the control instead of
			/// escaping into the hook callback.
			/// </summary>
			private void OnKeyStateChanged(object sender, EventArgs e)
			{
				try
				{
					this.UpdateSyncMode();
				}
				catch (Exception ex)
				{
					this.parent.compareControl.OnOperationFailed(ex);
				}
			}

			/// <summary>
			/// Identifies a drawn button by its result object and by whether it is the top one;
			/// used as the dictionary key and for matching press with release.
			/// </summary>
			private class MergeButtonKey
			{
				private readonly IComparedBlockResult comparedBlockResult;
				private readonly bool isTopButton;

				public MergeButtonKey(IComparedBlockResult comparedBlockResult, bool isTopButton)
				{
					this.comparedBlockResult = comparedBlockResult;
					this.isTopButton = isTopButton;
				}

				/// <summary>
				/// Null-tolerant comparison: two nulls are equal, while a null and a key are not.
				/// </summary>
				public static bool AreEqual(MergeButtonKey x, MergeButtonKey y)
				{
					if ((object)x == null)
					{
						return (object)y == null;
					}

					return x.Equals(y);
				}

				public static bool AreNotEqual(MergeButtonKey x, MergeButtonKey y)
				{
					return !AreEqual(x, y);
				}

				public IComparedBlockResult GetResult()
				{
					return this.comparedBlockResult;
				}

				public bool IsResultNull()
				{
					return this.comparedBlockResult == null;
				}

				/// <summary>
				/// The hash mixes the null flag, the top flag and the result's hash. It agrees with
				/// Equals, which requires the same result reference and the same top flag.
				/// </summary>
				public override int GetHashCode()
				{
					int result = this.IsResultNull().GetHashCode();
					result ^= this.IsTop().GetHashCode();
					if (this.GetResult() != null)
					{
						result ^= this.GetResult().GetHashCode();
					}

					return result;
				}

				public override bool Equals(object obj)
				{
					if (obj is MergeButtonKey)
					{
						return ((MergeButtonKey)obj).GetResult() == this.GetResult()
							&& ((MergeButtonKey)obj).IsTop() == this.IsTop();
					}

					return base.Equals(obj);
				}

				private bool IsTop()
				{
					return this.isTopButton;
				}
			}

			/// <summary>
			/// Merge action item of the context menu.
			/// </summary>
			private class MergeActionMenuItem : ActionContextMenuItemInfo
			{
				/// <summary>
				/// Fixed at creation from CheckResultsState, so the menu item's Enabled reflects
				/// the mode.
				/// </summary>
				private readonly bool isEnabled;

				public MergeActionMenuItem(string text, int imageIndex, IAction mergeAction, bool isEnabled, params object[] parameters)
					: base(text, imageIndex, mergeAction, parameters)
				{
					this.isEnabled = isEnabled;
				}

				public override bool Enabled
				{
					get
					{
						return this.isEnabled;
					}
				}
			}
		}

		/// <summary>
		/// Navigation between difference blocks of the unit.
		/// </summary>
		public sealed class DiffNavigator
		{
			private const int NotFound = -1;
			/// <summary>
			/// Shared by all navigators and built lazily when the first button is created.
			/// </summary>
			private static ImageList imageList;

			private readonly CompareUnit parent;
			private SimpleButton nextButton;
			private SimpleButton prevButton;
			/// <summary>
			/// Built lazily by GetNavigationBlocks; null until first use and again after
			/// ResetCache.
			/// </summary>
			private List<NavigationBlock> navigationBlocks;
			/// <summary>
			/// Edge-segment indexes keyed by the two search flags; cleared together with the
			/// segment list.
			/// </summary>
			private Dictionary<NavigationCacheKey, int> searchCache = new Dictionary<NavigationCacheKey, int>();

			/// <summary>
			/// Initializes a new instance of the <see cref="DiffNavigator"/> class.
			/// </summary>
			/// <param name="parent">owner unit.</param>
			public DiffNavigator(CompareUnit parent)
			{
				this.parent = parent;
			}

			/// <summary>
			/// Gets editor.
			/// </summary>
			private ITextEditorEx Editor
			{
				get
				{
					return this.parent.Editor;
				}
			}

			public bool GoToNextBlockOnly()
			{
				return this.GoToNextBlock(false);
			}

			public bool GoToPreviousBlockOnly()
			{
				return this.GoToPreviousBlock(false);
			}

			public bool GoToNextBlockAndScroll()
			{
				return this.GoToNextBlock(true);
			}

			public bool GoToPreviousBlockAndScroll()
			{
				return this.GoToPreviousBlock(true);
			}

			/// <summary>
			/// Reports whether moving is possible, without moving. The index starts at the segment
			/// nearest the caret and is advanced past a segment that starts above the caret line.
			/// FindBlockBefore then searches below that index; failing that, the first edge segment
			/// lying above the view also counts.
			/// </summary>
			public bool GoToNextBlock(bool onlyMoves)
			{
				int index = this.FindNearestBlockIndex(true);
				if (index < 0 || (index < this.GetNavigationBlocks().Count && this.GetNavigationBlocks()[index].GetScope().StartLine < this.Editor.CaretPosition.Y))
				{
					index++;
				}

				int found = this.FindBlockBefore(index, onlyMoves);
				return this.IsValidBlockIndex(found) || this.IsEdgeBlockOutOfView(true, onlyMoves);
			}

			/// <summary>
			/// The same check without the caret adjustment: FindBlockAfter from the nearest index,
			/// or the last edge segment lying below the view.
			/// </summary>
			public bool GoToPreviousBlock(bool onlyMoves)
			{
				int index = this.FindNearestBlockIndex(true);
				int found = this.FindBlockAfter(index, onlyMoves);
				return this.IsValidBlockIndex(found) || this.IsEdgeBlockOutOfView(false, onlyMoves);
			}

			/// <summary>
			/// Returns blocks used for navigation.
			/// </summary>
			/// <returns>navigation blocks.</returns>
			public List<NavigationBlock> GetNavigationBlocks()
			{
				if (this.navigationBlocks == null)
				{
					List<ScopeEvent> events = new List<ScopeEvent>();
					this.AddScopeEvents(events, this.parent.LeftResultsContainer.Results);
					this.AddScopeEvents(events, this.parent.leftResultsContainer.MoveResults);
					this.AddScopeEvents(events, this.parent.RightResultsContainer.Results);
					this.AddScopeEvents(events, this.parent.RightResultsContainer.MoveResults);
					events.Sort(this.CompareScopeEvents);
					this.navigationBlocks = new List<NavigationBlock>();
					int depth = 0;
					int nested = 0;
					int start = -1;
					int conflicts = 0;
					for (int i = 0; i < events.Count; i++)
					{
						ScopeEvent scopeEvent = events[i];
						// The end of a single-line block doesn't split a segment while a
						// multi-line block is open, and only differing multi-line blocks change
						// the nested count.
						if (scopeEvent.GetDelta() != -1 || nested == 0)
						{
							if (start >= 0)
							{
								if (scopeEvent.GetLine() != events[i - 1].GetLine())
								{
									// Flags: addition when any block was open over the segment,
									// hasMoves when the conflict count was positive, standalone
									// when no multi-line block was open.
									this.navigationBlocks.Add(new NavigationBlock(new BlockScope(start, scopeEvent.GetLine()), depth > 0, conflicts > 0, depth > 0 && nested == 0));
									start = -1;
								}
							}

							if (Math.Abs(scopeEvent.GetDelta()) > 1)
							{
								nested += Math.Sign(scopeEvent.GetDelta());
							}
						}

						// depth sums the weights of open blocks and conflicts counts open
						// conflicted ones; a new segment starts at the first opening event after
						// the previous one closed.
						depth += scopeEvent.GetDelta();
						conflicts += scopeEvent.GetConflictWeight();
						if (scopeEvent.GetDelta() > 0 && start < 0)
						{
							start = scopeEvent.GetLine();
						}
					}
				}

				return this.navigationBlocks;
			}

			/// <summary>
			/// Adds navigation buttons to parent.
			/// </summary>
			/// <param name="parent">owner control.</param>
			public void CreateNavigationButtons(Control parent)
			{
				// Image indexes 3 and 4 in the shared strip; both buttons dock to the top of
				// parent.
				this.nextButton = this.AddButton(parent, 3, this.GotoNext, "Next Change");
				this.prevButton = this.AddButton(parent, 4, this.GotoPrev, "Previous Change");
			}

			public void MoveCaretToLine(int lineNo)
			{
				this.ScrollToLine(lineNo, 0, false);
			}

			public void ScrollToLineAligned(int lineNo, bool highlight)
			{
				this.ScrollToLine(lineNo, 0, highlight);
			}

			public void SelectLineRange(int lineNo, int column)
			{
				this.ScrollToLine(lineNo, column, false);
			}

			/// <summary>
			/// Clears own data.
			/// </summary>
			internal void ResetCache()
			{
				this.navigationBlocks = null;
				this.searchCache.Clear();
			}

			/// <summary>
			/// Updates navigate buttons availability.
			/// </summary>
			internal void UpdateButtonsEnabled()
			{
				if (this.prevButton != null && this.nextButton != null)
				{
					bool isVerticalCharsMode = this.parent.IsVerticalScrollBarInChars;
					this.prevButton.Enabled = !isVerticalCharsMode && this.IsNavigationAllowed(true, false);
					this.nextButton.Enabled = !isVerticalCharsMode && this.IsNavigationAllowed(false, false);
				}
			}

			/// <summary>
			/// Removes buttons.
			/// </summary>
			internal void DisposeButtons()
			{
				if (this.nextButton != null)
				{
					this.nextButton.ImageList = null;
					this.nextButton.Dispose();
					this.nextButton = null;
				}

				if (this.prevButton != null)
				{
					this.prevButton.ImageList = null;
					this.prevButton.Dispose();
					this.prevButton = null;
				}
			}

			internal void ScrollToLineInView(int newPos)
			{
				if (!this.parent.IsVerticalScrollBarInChars)
				{
					int min, max, pos, page;
					this.Editor.GetScrollInfo(true, out min, out max, out pos, out page);

					// Try to show result in center of the screen
					newPos -= page / 2;

					// check bounds
					newPos = (newPos < 0) ? 0 : newPos;
					newPos = (newPos > max) ? max : newPos;
				}

				this.Editor.SetScrollPosition(false, 0);
				this.Editor.SetScrollPosition(true, newPos);
			}

			/// <summary>
			/// Scrolls to the first segment that had an open block, if any.
			/// </summary>
			internal void GoToFirstActiveBlock()
			{
				if (this.GetNavigationBlocks() != null)
				{
					for (int i = 0; i < this.GetNavigationBlocks().Count; i++)
					{
						if (this.GetNavigationBlocks()[i].IsAddition())
						{
							this.ScrollToBlockIndex(i);
							return;
						}
					}
				}
			}

			internal void NavigateBlock(bool isForward, bool byCaret)
			{
				this.NavigateWithScroll(isForward, byCaret, false);
			}

			/// <summary>
			/// Focuses the unit, then steps from the nearest segment in the given direction until
			/// the nearest index changes, so a step that lands near the same segment continues.
			/// Going backward by caret, the index is raised past a segment already above the caret
			/// (its start if standalone, else its end), so that segment itself can be chosen. When
			/// no further segment exists, it goes to the segment from GetEdgeBlockIndex(!isForward)
			/// and stops; with none at all it just returns.
			/// </summary>
			internal void NavigateWithScroll(bool isForward, bool byCaret, bool onlyMoves)
			{
				this.parent.Activate();
				int index = this.FindNearestBlockIndex(byCaret);
				if (byCaret && !isForward && index < this.GetNavigationBlocks().Count && index >= 0)
				{
					NavigationBlock block = this.GetNavigationBlocks()[index];
					if ((block.IsStandalone() ? block.GetScope().StartLine : block.GetScope().EndLine) < this.Editor.CaretPosition.Y)
					{
						index++;
					}
				}

				int pos = index;
				bool restartAndStop = false;
				do
				{
					if (isForward)
					{
						pos = this.FindBlockAfter(pos, onlyMoves);
					}
					else
					{
						pos = this.FindBlockBefore(pos, onlyMoves);
					}

					if (!this.IsValidBlockIndex(pos))
					{
						pos = this.GetEdgeBlockIndex(!isForward, onlyMoves);
						restartAndStop = true;
						if (!this.IsValidBlockIndex(pos))
						{
							return;
						}
					}

					if (byCaret)
					{
						this.ScrollToBlockIndex(pos);
					}
					else
					{
						this.ScrollToBlock(this.GetNavigationBlocks()[pos]);
					}

					if (restartAndStop)
					{
						return;
					}
				}
				while (index == this.FindNearestBlockIndex(byCaret));
			}

			/// <summary>
			/// Valid means inside the list; a null list makes every index invalid.
			/// </summary>
			internal bool IsValidBlockIndex(int index)
			{
				return this.GetNavigationBlocks() != null && index < this.GetNavigationBlocks().Count && !(index < 0);
			}

			/// <summary>
			/// Moves inside both the draw batch and the control's update batch, then makes this
			/// unit lead a scroll sync and clears the lead, so the other units follow the move.
			/// </summary>
			internal void ScrollToBlockIndex(int index)
			{
				this.parent.compareControl.DrawManager.BeginUpdate();
				try
				{
					this.parent.compareControl.BeginUpdate();
					try
					{
						this.MoveToBlock(index);
					}
					finally
					{
						this.parent.compareControl.EndUpdate();
						this.parent.compareControl.ScrolledUnit = this.parent;
						this.parent.compareControl.SynchronizeScroll(true);
						this.parent.compareControl.ScrolledUnit = null;
					}
				}
				finally
				{
					this.parent.compareControl.DrawManager.EndUpdate();
				}
			}

			/// <summary>
			/// With byCaret, the caret line is matched against segment start lines. Otherwise the
			/// middle of the view, clamped to 0..max, is matched against each segment's top
			/// expressed in scroll lines. Returns NotFound when there are no segments.
			/// </summary>
			internal int FindNearestBlockIndex(bool byCaret)
			{
				if (this.GetNavigationBlocks() != null && this.GetNavigationBlocks().Count > 0)
				{
					int top = 0;
					int line;
					if (byCaret)
					{
						line = this.Editor.CaretPosition.Y;
					}
					else
					{
						int min, max, page;
						this.Editor.GetScrollInfo(true, out min, out max, out top, out page);
						line = top + (page / 2);
						line = line < 0 ? 0 : line;
						line = line > max ? max : line;
					}

					return NearestIndexSearch.IndexOfNearest<NavigationBlock, int>(
						this.GetNavigationBlocks(),
						line,
						new Converter<NavigationBlock, int>(block => this.GetBlockLine(block.GetScope(), line, top, byCaret)));
				}

				return NotFound;
			}

			/// <summary>
			/// Gets ImageList.
			/// </summary>
			/// <returns>ImageList from resources.</returns>
			private static ImageList GetImageList()
			{
				// Built once: 16x16 32-bit images cut from an embedded strip. Visual Studio with a
				// major version above 10 gets the png strip; every other case gets the bmp.
				if (imageList == null)
				{
					imageList = new ImageList();
					imageList.ColorDepth = ColorDepth.Depth32Bit;
					imageList.TransparentColor = Color.Fuchsia;
					imageList.ImageSize = new Size(16, 16);
					Image strip = null;
					if (ServiceManager.Shell.IdeType == IdeType.VisualStudio)
					{
						bool isNewStyle = ServiceManager.Shell.IdeVersion.Major > 10;
						strip = Image.FromStream(
							Assembly.GetExecutingAssembly().GetManifestResourceStream(isNewStyle ? "Images.TextCompare.2012.png" : "Images.TextCompare.bmp"));
					}
					else
					{
						strip = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("Images.TextCompare.bmp"));
					}

					imageList.Images.AddStrip(strip);
				}

				return imageList;
			}

			/// <summary>
			/// Orders by line; on equal lines the larger absolute weight comes first, so multi-line
			/// opens and closes precede single-line ones.
			/// </summary>
			private int CompareScopeEvents(ScopeEvent x, ScopeEvent y)
			{
				int result = x.GetLine().CompareTo(y.GetLine());
				if (result == 0)
				{
					result = Math.Abs(y.GetDelta()).CompareTo(Math.Abs(x.GetDelta()));
				}

				return result;
			}

			/// <summary>
			/// The previous button needs the view away from the top and the first segment above the
			/// view's middle. The next button needs the view away from the bottom and the last
			/// segment below its middle.
			/// </summary>
			private bool IsNavigationAllowed(bool isPrev, bool onlyMoves)
			{
				int value = this.GetEdgeBlockLine(isPrev, onlyMoves);

				if (value == NotFound)
				{
					return false;
				}

				int min, max, pos, page;
				this.Editor.GetScrollInfo(true, out min, out max, out pos, out page);

				if (isPrev)
				{
					return min != pos && value < pos + (page / 2);
				}

				return max != pos && value > pos + (page / 2);
			}

			/// <summary>
			/// Adds button.
			/// </summary>
			/// <param name="parent">parent.</param>
			/// <param name="imageIndex">imageIndex.</param>
			/// <param name="onClick">click delegate.</param>
			/// <param name="tooltip">tooltip.</param>
			/// <returns>SimpleButton.</returns>
			private SimpleButton AddButton(Control parent, int imageIndex, EventHandler onClick, string tooltip)
			{
				// Each button fills a square panel one scroll bar width across. The tooltip shows
				// for both the button and the panel, just below and to the right of the button.
				Panel container = new FixedPanel();
				container.Size = new Size(ScrollMetrics.ScrollBarWidth(), ScrollMetrics.ScrollBarWidth());
				container.Dock = DockStyle.Top;
				var result = new FocuslessButton();
				result.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
				result.Text = string.Empty;
				result.ImageList = GetImageList();
				result.ImageIndex = imageIndex;
				result.TabStop = false;
				result.Dock = DockStyle.Fill;
				result.MouseClick += onClick;
				ToolTip toolTip = new ToolTip();
				container.Controls.Add(result);
				parent.Controls.Add(container);
				result.MouseEnter += delegate
				{
					toolTip.Show(tooltip, result, new Point(0, 10) + result.Size);
				};

				result.MouseLeave += delegate
				{
					toolTip.Hide(result);
				};

				container.MouseEnter += delegate
				{
					toolTip.Show(tooltip, container, new Point(0, 10) + result.Size);
				};

				container.MouseLeave += delegate
				{
					toolTip.Hide(container);
				};

				return result;
			}

			/// <summary>
			/// Handles next button click.
			/// </summary>
			/// <param name="sender">sender.</param>
			/// <param name="e">EventArgs.</param>
			private void GotoNext(object sender, EventArgs e)
			{
				this.NavigateBlock(true, false);
			}

			/// <summary>
			/// Handles previous button click.
			/// </summary>
			/// <param name="sender">sender.</param>
			/// <param name="e">EventArgs.</param>
			private void GotoPrev(object sender, EventArgs e)
			{
				this.NavigateBlock(false, false);
			}

			/// <summary>
			/// highlight selects the whole line, given for VS editors from the line end backwards;
			/// otherwise only the caret moves to column. The line is then centred and the editor
			/// focused.
			/// </summary>
			private void ScrollToLine(int lineNo, int column, bool highlight)
			{
				if (highlight)
				{
					var editor = this.parent.Editor;
					int length = editor.GetLineLength(lineNo);
					if (this.parent.compareControl.IsVsEditors)
					{
						editor.Selection = new Rectangle(length, lineNo, -length, 0);
					}
					else
					{
						editor.Selection = new Rectangle(0, lineNo, length, 0);
					}
				}
				else
				{
					this.SetCaretPosition(lineNo, column);
				}

				this.ScrollToLineInView(this.LineToScrollPosition(lineNo));
				this.Editor.Activate();
			}

			private void SetCaretPosition(int line, int column)
			{
				if (this.Editor != null)
				{
					this.Editor.CaretPosition = new Point(column, line);
				}
			}

			/// <summary>
			/// Scrolls to the segment and puts the caret on its first line. The column is the
			/// leftmost Modified one reported by this unit's two containers or by the facing
			/// containers of neighbouring units, or 0 when none reports one.
			/// </summary>
			private void MoveToBlock(int index)
			{
				if (!this.IsValidBlockIndex(index))
				{
					return;
				}

				NavigationBlock block = this.GetNavigationBlocks()[index];
				this.ScrollToBlock(block);
				int line = block.GetScope().StartLine;
				int column = int.MaxValue;
				int lineLength = this.Editor.GetLineLength(line);
				this.Editor.GetLineLength(line);
				this.FindFirstModifiedColumn(this.parent.LeftResultsContainer, lineLength, line, ref column);
				this.FindFirstModifiedColumn(this.parent.RightResultsContainer, lineLength, line, ref column);
				CompareUnit unitToLeft = this.parent.compareControl.UnitsMapping.GetPreviousUnit(this.parent);
				if (unitToLeft != null)
				{
					this.FindFirstModifiedColumn(unitToLeft.RightResultsContainer, unitToLeft.Editor.GetLineLength(line), line, ref column);
				}

				CompareUnit unitToRight = this.parent.compareControl.UnitsMapping.GetNextUnit(this.parent);
				if (unitToRight != null)
				{
					this.FindFirstModifiedColumn(unitToRight.LeftResultsContainer, unitToRight.Editor.GetLineLength(line), line, ref column);
				}

				if (column == int.MaxValue)
				{
					column = 0;
				}

				this.SetCaretPosition(line, column);
			}

			/// <summary>
			/// Lowers column to the first Modified symbol on the line when that lies left of the
			/// current value; the scan stops at the first Modified symbol either way.
			/// </summary>
			private void FindFirstModifiedColumn(ResultsContainer container, int lineLength, int line, ref int column)
			{
				int blockIndex = container.Results.GetBlockIndexByLine(line);
				if (blockIndex >= 0)
				{
					var block = container.Results[blockIndex] as IModifiedComparedBlock;
					if (block != null)
					{
						for (int i = 0; i < lineLength; i++)
						{
							if (block.GetSymbolState(line, i) == ComparisonState.Modified)
							{
								if (i >= column)
								{
									break;
								}

								column = i;
								return;
							}
						}
					}
				}
			}

			/// <summary>
			/// With fromStart, tells whether the first segment lies above the view; otherwise
			/// whether the last segment lies below it.
			/// </summary>
			private bool IsEdgeBlockOutOfView(bool fromStart, bool onlyMoves)
			{
				int value = this.GetEdgeBlockLine(fromStart, onlyMoves);
				if (value == NotFound)
				{
					return false;
				}

				int min, max, pos, page;
				this.Editor.GetScrollInfo(true, out min, out max, out pos, out page);
				if (fromStart)
				{
					return value < pos;
				}

				return value > pos + page;
			}

			/// <summary>
			/// Results are cached per direction and filter until ResetCache. NotFound isn't cached,
			/// so a search that finds nothing is repeated.
			/// </summary>
			private int GetEdgeBlockIndex(bool fromStart, bool onlyMoves)
			{
				int index = NotFound;
				if (this.GetNavigationBlocks() != null)
				{
					int cached;
					NavigationCacheKey key = new NavigationCacheKey(fromStart, onlyMoves);
					if (this.searchCache.TryGetValue(key, out cached))
					{
						return cached;
					}

					if (fromStart)
					{
						index = this.FindBlockAfter(-1, onlyMoves);
					}
					else
					{
						index = this.FindBlockBefore(this.GetNavigationBlocks().Count, onlyMoves);
					}

					if (index != NotFound)
					{
						this.searchCache[key] = index;
					}
				}

				return index;
			}

			private int GetEdgeBlockLine(bool fromStart, bool onlyMoves)
			{
				if (this.Editor == null)
				{
					return NotFound;
				}

				int index = this.GetEdgeBlockIndex(fromStart, onlyMoves);
				if (index == NotFound)
				{
					return NotFound;
				}

				// The edge segment's first line, converted to a scroll position.
				return this.LineToScrollPosition(this.GetNavigationBlocks()[index].GetScope().StartLine);
			}

			private int FindBlockBefore(int index, bool onlyMoves)
			{
				if (this.GetNavigationBlocks() == null)
				{
					return NotFound;
				}

				for (int i = index - 1; i >= 0; i--)
				{
					if (this.GetNavigationBlocks()[i].IsAddition())
					{
						if (onlyMoves && !this.GetNavigationBlocks()[i].HasMoves())
						{
							continue;
						}

						return i;
					}
				}

				return NotFound;
			}

			private int FindBlockAfter(int index, bool onlyMoves)
			{
				if (this.GetNavigationBlocks() == null)
				{
					return NotFound;
				}

				for (int i = index + 1; i < this.GetNavigationBlocks().Count; i++)
				{
					if (this.GetNavigationBlocks()[i].IsAddition())
					{
						if (onlyMoves && !this.GetNavigationBlocks()[i].HasMoves())
						{
							continue;
						}

						return i;
					}
				}

				return NotFound;
			}

			/// <summary>
			/// In character mode, lines are scroll positions. Otherwise the result is the pixel
			/// distance from the text top divided by line height, which accounts for collapsed and
			/// wrapped lines. Example: a line top at 800 and text top at -200 with line height 20
			/// give 50.
			/// </summary>
			private int LineToScrollPosition(int line)
			{
				if (this.parent.IsVerticalScrollBarInChars)
				{
					return line;
				}

				Point to = this.Editor.PosToClient(line, 0);
				Point top = this.Editor.PosToClient(0, 0);
				return (int)((to.Y - top.Y) / this.Editor.GetLineHeight());
			}

			private void ScrollToBlock(NavigationBlock block)
			{
				this.ScrollToLineInView(this.LineToScrollPosition(block.GetScope().StartLine));
			}

			private void AddScopeEvents(List<ScopeEvent> events, IComparedBlocks results)
			{
				foreach (IComparedBlock block in results)
				{
					int conflictWeight = block.Result.IsConflicted ? 1 : 0;
					if (block.Scope.StartLine == block.Scope.EndLine)
					{
						events.Add(new ScopeEvent(block.Scope.StartLine, 1, conflictWeight));
						events.Add(new ScopeEvent(block.Scope.EndLine + 1, -1, -conflictWeight));
					}
					else
					{
						int weight = block.Result.State != ComparisonState.Identical ? block.Scope.EndLine - block.Scope.StartLine + 1 : 0;
						events.Add(new ScopeEvent(block.Scope.StartLine, weight, conflictWeight));
						events.Add(new ScopeEvent(block.Scope.EndLine, -weight, -conflictWeight));
					}
				}
			}

			/// <summary>
			/// By caret, the start line itself; otherwise the scroll line of the segment's top
			/// pixel. Example: top 100, segment top at y 320 and line height 16 give 120.
			/// </summary>
			private int GetBlockLine(IBlockScope scope, int line, int top, bool byCaret)
			{
				if (byCaret)
				{
					return scope.StartLine;
				}

				int startY = this.parent.GetLineClientY(scope.StartLine, true, false);
				double lineHeight = this.Editor.GetLineHeight();
				return (int)(top + (startY / lineHeight));
			}

			/// <summary>
			/// Tests line membership, by lines or by pixel-derived scroll lines. A zero-height
			/// range matches only its own line; any other range is half-open, start inclusive and
			/// end exclusive.
			/// </summary>
			private bool IsLineInBlock(IBlockScope scope, int line, int top, bool byCaret)
			{
				int start, end;
				if (byCaret)
				{
					start = scope.StartLine;
					end = scope.EndLine;
				}
				else
				{
					LinePosition coords = this.parent.GetScopeBottomRange(scope);
					double lineHeight = this.Editor.GetLineHeight();
					start = (int)(top + (coords.line / lineHeight));
					end = (int)(top + (coords.column / lineHeight));
				}

				if (start == end)
				{
					if (start == line)
					{
						return true;
					}
				}
				else if (start <= line && end > line)
				{
					return true;
				}

				return false;
			}

			/// <summary>
			/// Block used for navigation.
			/// </summary>
			public struct NavigationBlock
			{
				/// <summary>
				/// Segment produced by GetNavigationBlocks, carrying the flags computed during its
				/// sweep.
				/// </summary>
				private readonly IBlockScope scope;
				private readonly bool isAddition;
				private readonly bool hasMoves;
				private readonly bool isStandalone;

				public NavigationBlock(IBlockScope scope, bool isAddition, bool hasMoves, bool isStandalone)
				{
					this.scope = scope;
					this.isAddition = isAddition;
					this.hasMoves = hasMoves;
					this.isStandalone = isStandalone;
				}

				public IBlockScope GetScope()
				{
					return this.scope;
				}

				public bool IsAddition()
				{
					return this.isAddition;
				}

				public bool HasMoves()
				{
					return this.hasMoves;
				}

				public bool IsStandalone()
				{
					return this.isStandalone;
				}
			}

			private struct ScopeEvent
			{
				/// <summary>
				/// Start or end of a source block at a line. A positive delta opens and a negative
				/// one closes, its size being the block's weight; conflictWeight is plus or minus 1
				/// for conflicted blocks.
				/// </summary>
				private int line;
				private int delta;
				private int conflictWeight;

				public ScopeEvent(int line, int delta, int conflictWeight)
				{
					this.line = line;
					this.delta = delta;
					this.conflictWeight = conflictWeight;
				}

				public int GetLine()
				{
					return this.line;
				}

				public int GetDelta()
				{
					return this.delta;
				}

				public int GetConflictWeight()
				{
					return this.conflictWeight;
				}
			}

			private struct NavigationCacheKey : IEquatable<NavigationCacheKey>
			{
				/// <summary>
				/// Cache key for GetEdgeBlockIndex: isForward holds fromStart and isWrapped holds
				/// onlyMoves. The hash gives 0 to 3, one value per combination.
				/// </summary>
				public readonly bool isForward;
				public readonly bool isWrapped;

				public NavigationCacheKey(bool isForward, bool isWrapped)
				{
					this.isForward = isForward;
					this.isWrapped = isWrapped;
				}

				public static bool IsEqual(NavigationCacheKey x, NavigationCacheKey y)
				{
					return x.Equals(y);
				}

				public static bool IsNotEqual(NavigationCacheKey x, NavigationCacheKey y)
				{
					return !x.Equals(y);
				}

				public override int GetHashCode()
				{
					return this.isForward.GetHashCode() + (this.isWrapped.GetHashCode() * 2);
				}

				public override bool Equals(object obj)
				{
					return obj is NavigationCacheKey && this.Equals((NavigationCacheKey)obj);
				}

				public bool Equals(NavigationCacheKey other)
				{
					return this.isForward == other.isForward && this.isWrapped == other.isWrapped;
				}
			}
		}
	}
}
