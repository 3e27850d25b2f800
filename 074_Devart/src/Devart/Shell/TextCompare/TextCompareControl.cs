/*
 * Hosts a row of text compare units, compares each adjacent pair of their editors on a background
 * thread, and shows the results as coloured markers and connector lines in the splitters between
 * the editors. Edits, layout changes and option changes all end in RecompareTexts, which queues
 * unit pairs in TextComparerManager. After a short hold, a pair is compared off the UI thread, and
 * the result is marshalled back to ProcessCompareResult, which stores it in the facing
 * ResultsContainer of each unit and repaints. BeginUpdate/EndUpdate counters here and in
 * CompareDrawManager batch repaints, so every opening call must be matched. ContentSyncer copies
 * or removes text between neighbours and patches the cached results, while ScrollNeighbours keeps
 * viewports aligned. Initialize must run before use, either from the constructor or later from a
 * subclass.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Devart.Common;
using Devart.IoC;
using Devart.Shell.Common;
using Devart.Shell.Compare;
using ModifiedBlocks;
using SelectionUtilities;
using SyncRendering;
using TextBlocks;
using Timer = System.Windows.Forms.Timer;

#endregion

namespace Devart.Shell.TextCompare {
	using IocContainer = Devart.IoC.IocContainer;

	#region TextCompareControl class

	/// <summary>
	/// Represents a text compare control, which contains a list of compare units, and enables comparing.
	/// </summary>
	public abstract class TextCompareControl : FixedControl, IServiceProvider, IStatusProvider {

		#region Fields

		/// <summary>
		/// Container that resolves services for this control and its actions; an empty one is
		/// created when none is passed, and it is disposed together with the control.
		/// </summary>
		private readonly IocServiceProvider _serviceProvider;
		private readonly ITextCompareEngine _engine;
		/// <summary>
		/// Read from the engine's capability flags once; when false, SymbolComparison always
		/// reports None and SynchronizeEngineOptions never pushes a symbol mode to the engine.
		/// </summary>
		private readonly bool _symbolComparisonSupported;

		/// <summary>
		/// Backing field for ActiveUnit; it can still point at a unit that has become hidden, in
		/// which case the ActiveUnit getter replaces it with the default unit.
		/// </summary>
		private CompareUnit _activeUnit;
		/// <summary>
		/// Unit whose scrolling still has to be propagated to its neighbours;
		/// DisplayComparisonResults consumes it through ScrollNeighbours and clears it, and
		/// ProcessCompareResult and text replacement also clear it.
		/// </summary>
		private CompareUnit _pendingScrollUnit;

		/// <summary>
		/// Set to the search provider of the most recently entered unit's editor, or null when that
		/// editor does not implement ITextSearchProvider.
		/// </summary>
		private ITextSearchProvider _activeTextSearchProvider;

		#region Event handlers

		/// <summary>
		/// Delegates behind the custom event accessors below; each is checked for null before it is
		/// invoked.
		/// </summary>
		private EventHandler _activeEditorChanged;
		private EventHandler _updateUI;
		private EventHandler _editorChanged;
		private EventHandler _compareControlRemoved;
		private EventHandler _comparedUnitActivated;
		private EventHandler _localOptionsChanged;

		#endregion

		private TextCompareOptions _localOptions;
		/// <summary>
		/// Nesting count for SuspendUpdateUI; RequestUpdateUI is not raised while it is above zero.
		/// </summary>
		private int _suspendUpdateUICounter;
		/// <summary>
		/// Nesting depth of BeginUpdate; scroll suppression is lifted only when EndUpdate brings it
		/// back to zero.
		/// </summary>
		private int _updateCounter;
		/// <summary>
		/// Turned on by BeginUpdate(true) and turned off only when the outermost bracket ends, so a
		/// single suppressing caller disables scroll sync for the whole bracket.
		/// </summary>
		private bool _suppressScrollSync;

		/// <summary>
		/// Environment.TickCount at the last text edit; CompareDrawManager uses it to downgrade
		/// full redraws to invalidations within one second of typing.
		/// </summary>
		private long _lastTextChangeTime;

		private Pen _linesForegroundDrawPen;
		private bool _showDifferences;
		private bool _inProgress;
		private InitialNavigator _initialNavigator;
		/// <summary>
		/// Results currently highlighted as active; BlockConnectorPainter paints members of this
		/// list with the highlighted brush. Initialize replaces it with a fresh list.
		/// </summary>
		private List<IComparedBlockResult> activeResults = new List<IComparedBlockResult>();

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="T:TextCompareControl"/> class.
		/// </summary>
		public TextCompareControl(ITextCompareEngine engine)
			: this(null, engine, true) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:TextCompareControl"/> class.
		/// </summary>
		/// <param name="bInitialize">Specify whether to initialize compare control. </param>
		public TextCompareControl(ITextCompareEngine engine, bool bInitialize)
			: this(null, engine, bInitialize) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:TextCompareControl">TextCompareControl</see> class.
		/// </summary>
		/// <param name="serviceProvider">The <see cref="T:IocServiceProvider">IocServiceProvider</see> instance.</param>
		/// <param name="bInitialize">Specify whether to initialize compare control.</param>
		public TextCompareControl(IocServiceProvider serviceProvider, ITextCompareEngine engine, bool bInitialize) {

			// A null provider is replaced with an empty container, so later Add and Resolve calls
			// always have a target.
			_serviceProvider = serviceProvider ?? new IocServiceProvider(null);
			_engine = engine;
			// The engine is dereferenced here, before Initialize, so a null engine throws in the
			// constructor.
			_symbolComparisonSupported = (engine.Capabilities & TextEngineCaps.CanProcessSymbols)
			                             == TextEngineCaps.CanProcessSymbols;

			// A subclass that passes false must call Initialize itself before the control is used,
			// because units, managers and options are created only there.
			if (bInitialize) {
				Initialize();
			}
		}

		#endregion

		#region Protected

		//------------------------------------------------------------------------
		protected abstract CompareUnit CreateUnitInstance(UnitIndex unitIndex, HostPanel hostPanel);
		//------------------------------------------------------------------------

		#endregion

		#region Events

		/// <summary>
		/// Occurs when <see cref="TextCompareControl.ActiveUnit">ActiveUnit</see> was changed.
		/// </summary>
		public event EventHandler ActiveEditorChanged {
			add { _activeEditorChanged += value; }
			remove { _activeEditorChanged -= value; }
		}

		/// <summary>
		/// Occurs when an updating of the user interface is requested.
		/// </summary>
		public event EventHandler RequestUpdateUI {
			add { _updateUI += value; }
			remove { _updateUI -= value; }
		}

		/// <summary>
		/// Occurs when the <see cref="CompareUnit.Editor">Editor</see> of some comparison unit is changed.
		/// </summary>
		public event EventHandler EditorChanged {
			add { _editorChanged += value; }
			remove { _editorChanged -= value; }
		}

		/// <summary>
		/// Occurs when the <see cref="CompareUnit.Editor">Editor</see> of some comparison unit is going to be removed.
		/// </summary>
		public event EventHandler EditorRemoving {
			// The public EditorRemoving event is stored in _compareControlRemoved and raised from
			// _unit_EditorRemoving.
			add { _compareControlRemoved += value; }
			remove { _compareControlRemoved -= value; }
		}

		/// <summary>
		/// Occurs when a comparison unit of this compare control has become active.
		/// </summary>
		public event EventHandler ComparedUnitActivated {
			add { _comparedUnitActivated += value; }
			remove { _comparedUnitActivated -= value; }
		}

		/// <summary>
		/// Occurs when the <see cref="TextCompareControl.Options">TextCompareOptions</see> have been changed.
		/// </summary>
		public event EventHandler LocalOptionsChanged {
			add { _localOptionsChanged += value; }
			remove { _localOptionsChanged -= value; }
		}

		/// <summary>
		/// Occurs when the status of the current comparison has been changed.
		/// </summary>
		public event EventHandler StatusChanged;

		#endregion

		#region Public

		#region Properties

		/// <summary>
		/// Gets the <see cref="TextCompareControl.Options">TextCompareOptions</see> of this TextCompareControl
		/// that specifies a set of options that are different from <see cref="TextCompareOptions.Default"/>.
		/// </summary>
		/// <returns>Returns an object, indicating local options of this TextCompareControl.</returns>
		public TextCompareOptions Options {
			// Remains null until Initialize has created the options through CreateOptions.
			get { return _localOptions; }
		}

		public virtual bool IsVsEditors {
			get { return false; }
		}

		/// <summary>
		/// Gets the <see cref="CompareUnit">CompareUnit</see> that currently has focus.
		/// </summary>
		/// <returns>Returns the <see cref="CompareUnit">CompareUnit</see> the currently has focus.</returns>
		public CompareUnit ActiveUnit {
			// Lazily repairs the active unit: when it is unset or no longer visible and at least
			// one unit is visible, GetDefaultActiveUnit is used instead, without raising
			// ActiveEditorChanged. With no visible units, a stale hidden unit or null is returned.
			get {
				if (_activeUnit == null || !UnitsContainer.IsVisibleUnit(_activeUnit)) {
					List<CompareUnit> unitList = new List<CompareUnit>(UnitsContainer.VisibleUnits);
					if (unitList.Count > 0) {
						_activeUnit = GetDefaultActiveUnit();
					}
				}

				return _activeUnit;
			}
			// ActiveEditorChanged, and the caret highlight refresh that follows it, happen only
			// when a different unit is assigned.
			internal set {
				if (_activeUnit != value) {
					_activeUnit = value;
					RaiseActiveEditorChanged();
				}
			}
		}

		/// <summary>
		/// Resolved from the container on every access and depends on the registration made in
		/// InitializeServices, so it cannot be used before Initialize.
		/// </summary>
		public IActionService ActionService {
			get { return ((IocContainer)ServiceProvider).Resolve<IActionService>(); }
		}

		/// <summary>
		/// Indicates whether a difference or a block of lines, which are not similar, is 
		/// available for the <see cref="CompareUnit">CompareUnit</see> specified by the ActiveUnit property.
		/// </summary>
		/// <returns>Returns true if not operation is running and a previous difference is available.</returns>
		public bool IsPreviousDifferenceAvailable {
			// This and the three availability properties below return false when no unit is
			// active; otherwise they defer to the active unit's navigation helper.
			get {
				if (ActiveUnit == null) {
					return false;
				}

				return ActiveUnit.NavigateHelper.IsPreviousDifferenceAvailable;
			}
		}

		/// <summary>
		/// Indicates whether a difference or a block of lines, which are not similar, is 
		/// available for the <see cref="CompareUnit">CompareUnit</see> specified by the ActiveUnit property.
		/// </summary>
		/// <returns>Returns true if not operation is running and a next difference is available.</returns>
		public bool IsNextDifferenceAvailable {
			get {
				if (ActiveUnit == null) {
					return false;
				}

				return ActiveUnit.NavigateHelper.IsNextDifferenceAvailable;
			}
		}

		/// <summary>
		/// Indicates whether a conflict, which are not similar, is 
		/// available for the <see cref="CompareUnit">CompareUnit</see> specified by the ActiveUnit property.
		/// </summary>
		/// <returns>Returns true if not operation is running and a previous conflict is available.</returns>
		public bool IsPreviousConflictAvailable {
			get {
				if (ActiveUnit == null) {
					return false;
				}
				
				return ActiveUnit.NavigateHelper.IsPreviousConflictAvailable;
			}
		}

		/// <summary>
		/// Indicates whether a conflict, which are not similar, is 
		/// available for the <see cref="CompareUnit">CompareUnit</see> specified by the ActiveUnit property.
		/// </summary>
		/// <returns>Returns true if not operation is running and a next conflict is available.</returns>
		public bool IsNextConflictAvailable {
			get {
				if (ActiveUnit == null) {
					return false;
				}
				
				return ActiveUnit.NavigateHelper.IsNextConflictAvailable;
			}
		}

		/// <summary>
		/// Merge commands are offered only when more than two units are visible, i.e. in three-way
		/// layouts.
		/// </summary>
		public virtual bool ShowMergeCommands {
			get { return UnitsContainer.VisibleCount > 2; }
		}

		public virtual bool NoActivate {
			get { return false; }
		}

		/// <summary>
		/// Indicates whether scrollbas are in the synchronized state or not. 
		/// </summary>
		/// <returns>Returns true, if vertical and horizontal scroll bars are synchronized.</returns>
		public bool IsSynchronizeScrollbars {
			// By operator precedence the condition is (!_suppressScrollSync && Options != null),
			// so an open suppressing update bracket or missing options yield false before the
			// option itself is read.
			get { return !_suppressScrollSync && Options != null ? Options.EnableScrollSynchronization : false; }
		}

		/// <summary>
		/// Indicates whether a synchronization of scrollbars is available. 
		/// </summary>
		/// <returns>Returns true if the synchronization of scrollbars is available.</returns>
		public virtual bool CanSynchronizeScrollbars {
			// A single visible unit whose vertical scroll bar is measured in characters makes
			// synchronization unavailable for all units.
			get {
				foreach (CompareUnit unit in UnitsContainer.VisibleUnits) {
					if (unit.IsVerticalScrollBarInChars) {
						return false;
					}
				}
				return true;
			}
		}

		public SymbolComparisonType SymbolComparison {
			// Resolution order: an engine without symbol capability gives None, an extended engine
			// reports its own mode, and a basic engine maps its boolean precision to Symbols or
			// None.
			get {
				if (!_symbolComparisonSupported) {
					return SymbolComparisonType.None;
				}
				ITextCompareEngineEx engine = Engine as ITextCompareEngineEx;
				if (engine != null) {
					return engine.SymbolComparison;
				}
				return Engine.SymbolPrecision ? SymbolComparisonType.Symbols : SymbolComparisonType.None;
			}
		}

		public bool IsUpdateUISuspended {
			get { return _suspendUpdateUICounter > 0; }
		}

		public UnitsContainer UnitsContainer {
			get { return _unitsContainer; }
		}

		public UnitsMapping UnitsMapping {
			get { return _unitsMapping; }
		}

		public CompareLayoutManager LayoutManager {
			get { return _layoutManager; }
		}

		public CompareDrawManager DrawManager {
			get { return _drawManager; }
		}

		/// <summary>
		/// Hiding differences raises the comparison suspension count and showing them lowers it, so
		/// while hidden, newly requested pairs wait in the suspension pool and run when shown
		/// again. The flag is set between the two calls, and results are redisplayed either way.
		/// </summary>
		public bool ShowDifferences {
			get { return _showDifferences; }
			set {
				if (value != ShowDifferences) {
					if (!value) {
						SuspendComparison();
					}
					_showDifferences = value;
					if (value) {
						ResumeComparison();
					}
					DisplayComparisonResults();
				}
			}
		}

		/// <summary>
		/// Checks every unit in the container, visible or not; units without an editor are skipped.
		/// </summary>
		public bool IsModified {
			get {
				foreach (CompareUnit unit in UnitsContainer) {
					if (unit.Editor != null && unit.Editor.Modified) {
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Gets the compare engine for the current document type.
		/// </summary>
		public ITextCompareEngine Engine {
			get { return _engine; }
		}

		public int UpdateCount {
			get { return _updateCounter; }
		}

		/// <summary>
		/// The getter reflects the engine's effective mode, while the setter writes only Options,
		/// so the getter changes once the engine has been synchronized with the options.
		/// </summary>
		public virtual bool ColorizeSymbols {
			get { return SymbolComparison != SymbolComparisonType.None; }
			set {
				Options.SymbolComparison = value ? SymbolComparisonType.Symbols : SymbolComparisonType.None;
			}
		}

		public string Status {
			get { return _status; }
			// StatusChanged is raised on every assignment, even when the text is unchanged;
			// InProgress behaves the same way.
			set {
				_status = value;
				if (StatusChanged != null) {
					StatusChanged(this, EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Initial status text, shown until the first ValidateStatus call.
		/// </summary>
		private string _status = "Ready";

		public bool InProgress {
			get { return _inProgress; }
			protected internal set {
				_inProgress = value;
				if (StatusChanged != null) {
					StatusChanged(this, EventArgs.Empty);
				}
			}
		}

		#endregion
		
		#region Methods

		/// <summary>
		/// Returns a default <see cref="CompareUnit"/> using Text Compare algorithm.
		/// </summary>
		/// <returns>The default compare unit.</returns>
		public virtual CompareUnit GetDefaultActiveUnit() {
			// Returns the first visible unit in container order, or null when no unit is visible.
			List<CompareUnit> nonEmptyUnits = new List<CompareUnit>(UnitsContainer.VisibleUnits);
			if (nonEmptyUnits.Count > 0) {
				return nonEmptyUnits[0];
			}

			return null;
		}

		/// <summary>
		/// Suspends UI updated.
		/// </summary>
		public void SuspendUpdateUI() {
			// Suspend and resume calls nest as a counter and must be paired.
			_suspendUpdateUICounter++;
		}

		/// <summary>
		/// Resumes UI updated.
		/// </summary>
		public void ResumeUpdateUI() {
			_suspendUpdateUICounter--;
		}

		/// <summary>
		/// Suspends a comparison.
		/// </summary>
		public void SuspendComparison() {
			// Forwards to the manager's nesting counter; pairs requested while suspended start
			// only after the matching ResumeComparison brings the count to zero.
			ComparerManager.SuspendComparison();
		}

		/// <summary>
		/// Resumes a comparison.
		/// </summary>
		public void ResumeComparison() {
			ComparerManager.ResumeComparison();
		}

		/// <summary>
		/// Activates the first visible comparison unit.
		/// </summary>
		public void Activate() {
			// Does nothing when the first visible slot has no unit or that unit has no editor yet.
			Activate(UnitsMapping.FirstVisibleUnitIndex);
		}

		/// <summary>
		/// Activates the comparison unit with the specified index.
		/// </summary>
		/// <param name="unitIndex">The index of the comparison unit to activate.</param>
		public void Activate(UnitIndex unitIndex) {
			CompareUnit unit = UnitsContainer[unitIndex];
			if (unit != null && unit.Editor != null) {
				unit.Activate();
			}
		}

		/// <summary>
		/// Specify whether the comparison can be performed for the specified comparison unit.
		/// </summary>
		/// <param name="unit">The comparison unit.</param>
		/// <returns>
		/// <value>true</value> if comparison is allowed; otherwise <value>false</value>.
		/// </returns>
		/// <exception cref="ArgumentNullException"><paramref name="unit"/> is null.</exception>
		public bool IsCompareAllowed(CompareUnit unit) {
			// A unit with a stub editor never compares, and a real unit between two stub
			// neighbours is excluded too. Example: in stub–real–stub the middle unit returns
			// false; in stub–real–real it returns true.
			if (unit == null) {
				throw new ArgumentNullException("unit");
			}

			if (unit.Editor is IStubTextEditor) {
				return false;
			}

			CompareUnit prevUnit = UnitsMapping.GetPreviousUnit(unit);
			CompareUnit nextUnit = UnitsMapping.GetNextUnit(unit);
			if (prevUnit != null && prevUnit.Editor is IStubTextEditor &&
			    nextUnit != null && nextUnit.Editor is IStubTextEditor) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Specify whether the comparison can be performed for the specified comparison units.
		/// </summary>
		/// <param name="firstUnit">The first comparison unit.</param>
		/// <param name="rightUnit">The second comparison unit.</param>
		/// <returns>
		/// <value>true</value> if comparison is allowed; otherwise <value>false</value>.
		/// </returns>
		/// <exception cref="ArgumentNullException"><paramref name="firstUnit"/> is null.</exception>
		/// <exception cref="ArgumentNullException"><paramref name="rightUnit"/> is null.</exception>
		public bool IsCompareAllowed(CompareUnit firstUnit, CompareUnit rightUnit) {
			if (firstUnit == null) {
				throw new ArgumentNullException("firstUnit");
			}

			if (rightUnit == null) {
				throw new ArgumentNullException("rightUnit");
			}

			return !(firstUnit.Editor is IStubTextEditor) && !(rightUnit.Editor is IStubTextEditor);
		}

		/// <summary>
		/// Initialize comparison results with default values.
		/// </summary>
		/// <param name="unit">The comparison unit whose results to initialize.</param>
		/// <exception cref="ArgumentNullException"><paramref name="unit"/> is null.</exception>
		public void InitializeResults(CompareUnit unit) {
			// Seeds each neighbour pair of the unit with one identical block over the whole text,
			// so drawing and navigation have data before the real comparison arrives; the update
			// bracket merges the repaints of both pairs.
			if (unit == null) {
				throw new ArgumentNullException("unit");
			}

			CompareUnit prevUnit = UnitsMapping.GetPreviousUnit(unit);
			CompareUnit nextUnit = UnitsMapping.GetNextUnit(unit);

			BeginUpdate();
			try {
				if (prevUnit != null) {
					InitializeResultsInternal(prevUnit, unit);
				}

				if (nextUnit != null) {
					InitializeResultsInternal(unit, nextUnit);
				}
			}
			finally {
				EndUpdate();
			}
		}

		/// <summary>
		/// Initialize comparison results with default values for all columns.
		/// </summary>
		public void InitializeResults() {
			// Walks the visible units left to right and seeds every adjacent pair; with units A, B
			// and C it seeds (A,B) and then (B,C). Unlike the single-unit overload, it opens no
			// update bracket.
			UnitIndex unitIndex = UnitsMapping.FirstVisibleUnitIndex;
			UnitIndex nextUnitIndex;
			for (; (nextUnitIndex = UnitsMapping.GetNextUnitIndex(unitIndex)) != UnitIndex.None; unitIndex = nextUnitIndex) {
				InitializeResultsInternal(UnitsContainer[unitIndex], UnitsContainer[nextUnitIndex]);
			}
		}

		/// <summary>
		/// Starts the initial navigation of the compare control again.
		/// </summary>
		public void StartPendingInitialization() {
			// Re-arms the navigator with navigation enabled, so the next time all units finish
			// scanning it may collapse regions and jump to the first difference again.
			_initialNavigator.Arm();
		}

		/// <summary>
		/// Occurs when the comparison control was failed.
		/// </summary>
		/// <param name="ex">A <see cref="T:Exception">Exception</see> that contains information about operation failing.</param>
		public void OnOperationFailed(Exception ex) {

			// A registered IOperationFailedProvider gets the chance to show the error and mark it
			// handled; when none is registered or Handled stays false, the exception is rethrown
			// to the caller.
			OperationFailedEventArgs args = new OperationFailedEventArgs(ex);
			if (((IocContainer)ServiceProvider).CanResolve(typeof(IOperationFailedProvider))) {
				((IocContainer)ServiceProvider).Resolve<IOperationFailedProvider>().ShowError(args);
			}

			if (!args.Handled) {
				throw ex;
			}
		}

		/// <summary>
		/// Performs synchronization for editors.
		/// </summary>
		/// <param name="emitterUnit">Initiator <see cref="CompareUnit">CompareUnit</see> of synchronization.</param>
		/// <param name="toNextUnit">
		///     <value>true</value> - next unit (to the right);
		///     <value>false</value> - previous unit (to the left).
		/// </param>
		/// <param name="syncMode">Determines what replacements in result <see cref="CompareUnit"/>
		/// act are required. See more at <see cref="SyncMode"/>.</param>
		/// <param name="result">
		/// Specifies block which need to synchronize.
		/// If the value of parameter is null, the block at the current cursor position is used.</param>
		/// <param name="activateDestination">Signals weather to activate destination unit.</param>
		public void SyncText(CompareUnit emitterUnit, bool toNextUnit, SyncMode syncMode, IComparedBlockResult result, bool activateDestination) {
			// A null emitter is ignored; otherwise ContentSyncer picks the neighbour and performs
			// the replace, insert or remove described by syncMode.
			if (emitterUnit != null) {
				GetSyncer().ApplySync(emitterUnit, toNextUnit, result, syncMode, activateDestination);
			}
		}

		public void SyncAllText(CompareUnit emitterUnit, bool toTheRight) {
			if (emitterUnit != null) {
				// Copies the emitter's whole text over its neighbour on the given side through
				// ContentSyncer.ClearSync.
				GetSyncer().ClearSync(emitterUnit, toTheRight);
			}
		}

		/// <summary>
		/// Scrolls text to specified line.
		/// </summary>
		/// <param name="unit">The comparison unit whose editor to scroll.</param>
		/// <param name="lineNum">The line number.</param>
		/// <param name="selectWholeLine">Whether to select whole line or not.</param>
		/// <exception cref="ArgumentNullException"><paramref name="unit"/> is null.</exception>
		public void GoTo(CompareUnit unit, int lineNum, bool selectWholeLine) {
			if (unit == null) {
				throw new ArgumentNullException("unit");
			}

			unit.NavigateHelper.GoTo(lineNum, selectWholeLine);
		}

		/// <summary>
		/// Recompares texts in all edit units.
		/// </summary>
		public void RecompareTexts() {
			// Queues the left pair and, with exactly three visible units, also the right unit
			// paired with the middle unit as second element, so the middle unit is the target on
			// both sides. With a single visible unit the middle is null and the queued call
			// returns early.
			CompareUnit leftUnit = UnitsContainer[UnitsMapping.FirstVisibleUnitIndex];
			CompareUnit middleUnit = UnitsMapping.GetNextUnit(leftUnit);
			RecompareTexts(leftUnit, middleUnit);

			if (UnitsContainer.VisibleCount == 3) {
				CompareUnit rightUnit = UnitsMapping.GetNextUnit(middleUnit);
				RecompareTexts(rightUnit, middleUnit);
			}
		}

		/// <summary>
		/// Invalidate the edit unit that contains the specified editor.
		/// </summary>
		public void Invalidate(ITextEditor editor) {
			// Finds the visible unit that owns the editor and queues a light refresh of it, of the
			// splitters and of its map panel; an editor not shown in any visible unit causes no
			// work.
			DrawManager.BeginUpdate();
			try {
				CompareUnit unitForInvalidate = null;
				foreach (CompareUnit unit in UnitsContainer.VisibleUnits) {
					if (unit.Editor == editor) {
						unitForInvalidate = unit;
						break;
					}
				}

				if (unitForInvalidate != null) {
					DrawManager.Refresh(unitForInvalidate, false);
					RefreshSplitters(false);
					unitForInvalidate.RefreshMapPanel();
				}
			}
			finally {
				DrawManager.EndUpdate();
			}
		}

		/// <summary>
		/// Increments <see cref="TextCompareControl.UpdateCount">UpdateCount</see> property.
		/// </summary>
		/// <remarks>
		/// Use in conjunction with <see cref="TextCompareControl.EndUpdate">EndUpdate</see> to bracket multiple operations that must complete before any visible results.
		/// </remarks>
		public void BeginUpdate() {
			BeginUpdate(false);
		}

		/// <summary>
		/// Increments <see cref="TextCompareControl.UpdateCount">UpdateCount</see> property and indentifies want to supress the scroll synchronization.
		/// </summary>
		/// <remarks>
		/// Use in conjunction with <see cref="TextCompareControl.EndUpdate">EndUpdate</see> to bracket multiple operations that must complete before any visible results.
		/// </remarks>
		public void BeginUpdate(bool suppressScrollSync) {
			// Each call also opens a draw-manager bracket, and EndUpdate closes both, so the two
			// counters stay in step.
			_updateCounter++;
			DrawManager.BeginUpdate();
			_suppressScrollSync |= suppressScrollSync;
		}

		/// <summary>
		/// Decrements <see cref="TextCompareControl.UpdateCount">UpdateCount</see> after each edit unit was invalidate,
		/// or prepares the compare control to begin editing again, if this is the last call.
		/// </summary>
		public void EndUpdate() {
			// Scroll suppression is cleared only when the outermost bracket ends; inner EndUpdate
			// calls leave it as it is.
			_updateCounter--;
			if (_updateCounter == 0) {
				_suppressScrollSync = false;
			}
			DrawManager.EndUpdate();
		}

		/// <summary>
		/// Returns the base <see cref="IocServiceProvider">IocServiceProvider</see> object of the compare control.
		/// </summary>
		/// <param name="serviceType">The <see cref="Type">Type</see> object.</param>
		/// <returns></returns>
		public object GetService(Type serviceType) {
			return _serviceProvider.GetService(serviceType);
		}

		/// <summary>
		/// Returns the exact <see cref="IocServiceProvider">IocServiceProvider</see> object of the compare control.
		/// </summary>
		/// <returns></returns>
		public T GetService<T>() {
			// Casts the untyped result of GetService to T.
			return (T)GetService(typeof(T));
		}

		/// <summary>
		/// Validates the current comparison status.
		/// </summary>
		/// <param name="forceProgress">if true, indicates for current comparison that it is still in progress.</param>
		public void ValidateStatus(bool forceProgress) {
			// Any queued, running or just-completed comparison, or forceProgress, reports
			// "Comparing..." and stops here; the change summary and encodings are built only when
			// the manager is idle.
			if (_comparerManager.HasComparisons || forceProgress) {
				InProgress = true;
				Status = "Comparing...";
				return;
			}

			InProgress = false;
			UnitIndex unitIndex = UnitsMapping.FirstVisibleUnitIndex;
			bool bChangeExists = false;
			List<string> encodingInfoArray = new List<string>();
			while (unitIndex != UnitIndex.None) {
				CompareUnit unit = UnitsContainer[unitIndex];
				if (unit != null) {
					if (!bChangeExists) {
						// Only each unit's right-side results are checked, which covers every
						// adjacent pair once. Change detection stops after the first hit, but
						// encodings are still collected for every unit.
						if (HasChanges(unit.RightResultsContainer.Results) || HasChanges(unit.RightResultsContainer.MoveResults)) {
							bChangeExists = true;
						}
					}

					Encoding encoding = null;
					string newLine = null;
					IEncodingProvider encodingProvider = unit.Editor as IEncodingProvider;
					if (encodingProvider != null) {
						// Editors that do not expose encoding info contribute the string built
						// from a null encoding and a null newline.
						encodingProvider.GetEncodingInfo(out encoding, out newLine);
					}
					encodingInfoArray.Add(EncodingHelper.GetEncodingInfoString(encoding, newLine));
				}
				unitIndex = UnitsMapping.GetNextUnitIndex(unitIndex);
			}

			// With two units the text reads "Files have changes. Encodings: │ info1 │ info2 │",
			// each unit's info between the vertical bars.
			StringBuilder sb = new StringBuilder();
			if (bChangeExists) {
				sb.Append("Files have changes.");
			}
			else {
				sb.Append("Files are identical.");
			}

			if (encodingInfoArray.Count > 0) {
				sb.Append(" Encodings: ");

				foreach (string encodingInfo in encodingInfoArray) {
					sb.Append("│ ");
					sb.Append(encodingInfo);
					sb.Append(' ');
				}
				sb.Append('│');
			}

			Status = sb.ToString();
		}

		/// <summary>
		/// Synchonyzes the cursor position between editors.
		/// </summary>
		/// <param name="emitterUnit">The caret position source.</param>
		/// <param name="destinationUnit">The caret position destination.</param>
		public void SynchronyzeCursorPosition(CompareUnit emitterUnit, CompareUnit destinationUnit) {
			// If the destination caret is already on screen, the destination simply navigates to
			// it. Otherwise the caret is placed proportionally inside the destination block that
			// matches the emitter's caret block, falling back to the first visible line.
			ViewportState destinationState = new ViewportState(destinationUnit);
			int destinationLine = destinationState.GetEditor().CaretPosition.Y;
			if (destinationLine >= destinationState.GetFirstVisibleLine() &&
				destinationLine <= destinationState.GetLastVisibleLine()) {
				destinationState.GetUnit().NavigateHelper.NavigateToPosition(destinationUnit.Editor.CaretPosition);
				return;
			}

			int verticalPosition = destinationState.GetFirstVisibleLine();
			if (emitterUnit != null) {
				ViewportState emitterState = new ViewportState(emitterUnit);
				ViewportPair viewportPair = new ViewportPair(emitterState, destinationState, UnitsMapping);

				int sourceCaretLine = emitterState.GetEditor().CaretPosition.Y;
				bool isEmitterLineVisible = sourceCaretLine >= emitterState.GetFirstVisibleLine() &&
				                            sourceCaretLine <= emitterState.GetLastVisibleLine();
				if (emitterState.UsedResults.Count > 0 && isEmitterLineVisible) {
					IBlockScope sourcePositionInfo;
					IBlockScope destinationPositionInfo;
					CalcBlockPositions(viewportPair, sourceCaretLine, out sourcePositionInfo, out destinationPositionInfo);

					if (sourcePositionInfo != null && destinationPositionInfo != null) {
						int sourceLineCount = sourcePositionInfo.EndLine - sourcePositionInfo.StartLine;
						if (sourcePositionInfo.EndLine != sourcePositionInfo.StartLine && sourceLineCount > 1) {
							// Make odds as big as possible in order to get 100% for cursor at the end.
							sourceLineCount--;
						}

						double verticalDistance = (double)(sourceCaretLine - sourcePositionInfo.StartLine) / sourceLineCount;
						// A zero-length source block with the caret at its start gives 0/0 = NaN,
						// which is treated as the start of the block.
						verticalDistance = double.IsNaN(verticalDistance) ? 0 : verticalDistance;

						int destinationLineCount = destinationPositionInfo.EndLine - destinationPositionInfo.StartLine;
						if (destinationPositionInfo.EndLine != destinationPositionInfo.StartLine && destinationLineCount > 1) {
							// Make odds as big as possible in order to get 100% for cursor at the end.
							destinationLineCount--;
						}

						verticalPosition = (int)Math.Ceiling(verticalDistance * destinationLineCount) + destinationPositionInfo.StartLine;
						// Keeps the position inside the destination block; for an empty
						// destination block, where StartLine equals EndLine, it lands on the line
						// just before it.
						if (verticalPosition >= destinationPositionInfo.EndLine) {
							verticalPosition = destinationPositionInfo.EndLine - 1;
						}
					}
				}
			}

			// The column is set to the target line's indentation, so the caret lands on its first
			// non-whitespace character.
			int horizontalPosition = GetLineIndent(destinationUnit.Editor.GetLine(verticalPosition));

			destinationState.GetUnit().NavigateHelper.NavigateToPosition(new Point(horizontalPosition, verticalPosition));
		}

		#endregion

		#region Internal

		#region Properties

		internal CompareUnit GetPendingScrollUnit() {
			return _pendingScrollUnit;
		}

		internal void SetPendingScrollUnit(CompareUnit value) {
			_pendingScrollUnit = value;
		}

		/// <summary>
		/// Busy while any update bracket is open or the comparer has waiting, running or
		/// completed-but-undelivered work.
		/// </summary>
		internal bool IsBusy() {
			if (_updateCounter > 0) {
				return true;
			}

			if (ComparerManager.HasComparisons) {
				return true;
			}

			return false;
		}

		internal long GetLastEditTicks() {
			return _lastTextChangeTime;
		}

		internal ISyncRenderer GetSyncer() {
			return _syncRenderer;
		}

		/// <summary>
		/// Shared with BlockConnectorPainter, which decides per block whether to use the
		/// highlighted brush.
		/// </summary>
		protected internal List<IComparedBlockResult> ActiveResults {
			get { return activeResults; }
		}

		protected TextComparerManager ComparerManager {
			get { return _comparerManager; }
		}

		protected IocServiceProvider ServiceProvider {
			get { return _serviceProvider; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Queues each vertical splitter in the draw manager; redraw false only invalidates, while
		/// true asks for an immediate repaint when the bracket flushes.
		/// </summary>
		internal void RefreshSplitters(bool redraw) {
			foreach (Control splitter in _srcCmpSplitter.VericalSplitters) {
				DrawManager.Refresh(splitter, redraw);
			}
		}

		/// <summary>
		/// Checks whether vertical and horizontal sync can be done at the moment.
		/// The Shift key switches the sync on/off when one uses keyboard navigation.
		/// </summary>
		/// <returns><value>true</value> if text scrolling must be synchronized, otherwise <value>false</value>.</returns>
		internal bool CanSyncScrollNow() {
			// Holding Shift inverts the setting: sync runs when exactly one of "sync enabled" and
			// "Shift held" is true, so with sync on, Shift turns it off for that move and vice
			// versa. Every visible unit must also have an editor.
			bool shiftDown = (Control.ModifierKeys & Keys.Shift) != 0;
			if (IsSynchronizeScrollbars != shiftDown && CanSynchronizeScrollbars) {
				foreach (CompareUnit unit in UnitsContainer.VisibleUnits) {
					if (unit.Editor == null) {
						return false;
					}
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Propagates the pending unit's scroll outward: the first pass walks through previous
		/// units, the second starts again at the pending unit and walks through next units,
		/// aligning each pair with SyncAiding or SyncLines. A pass stops at an empty editor or at
		/// the first neighbour that needed no change.
		/// </summary>
		internal void ScrollNeighbours(bool isAiding) {
			if (!CanSyncScrollNow()) {
				return;
			}

			// BeginUpdate(true) switches window redrawing off until the matching EndUpdate, so
			// intermediate scroll steps are not painted.
			DrawManager.BeginUpdate(true);
			try {
				if (GetPendingScrollUnit() == null || GetPendingScrollUnit().Editor.IsEmpty) {
					return;
				}

				// needReverth false walks toward previous units and true toward next units; it is
				// flipped after each pass, so the outer loop runs exactly two passes unless it
				// returns early.
				bool needReverth = false;
				do {
					if (GetPendingScrollUnit() == null) {
						return;
					}

					CompareUnit prevUnit = GetPendingScrollUnit();
					CompareUnit currUnit;
					do {
						if (needReverth) {
							currUnit = UnitsMapping.GetNextUnit(prevUnit);
						} else {
							currUnit = UnitsMapping.GetPreviousUnit(prevUnit);
						}

						if (currUnit != null) {
							if (currUnit.Editor.IsEmpty) {
								break;
							}

							bool continueLoop = false;
							if (isAiding) {
								continueLoop = SyncAiding(prevUnit, currUnit);
							} else {
								continueLoop = SyncLines(prevUnit, currUnit);
							}

							if (!continueLoop) {
								break;
							}
						}

						prevUnit = currUnit;
					} while (currUnit != null);

					needReverth = !needReverth;
				} while (needReverth);
			}
			finally {
				DrawManager.EndUpdate();
			}
		}

		/// <summary>
		/// Does nothing when there is no active unit or editor; otherwise the caret line of the
		/// active editor is passed on.
		/// </summary>
		internal void UpdateActiveResultsAtCaret(bool forceRecalc) {
			if (ActiveUnit == null || ActiveUnit.Editor == null) {
				return;
			}

			UpdateActiveResultsForLine(ActiveUnit.Editor.CaretPosition.Y, forceRecalc);
		}

		internal void UpdateActiveResultsForLine(int line, bool forceRecalc) {
			DrawManager.BeginUpdate();
			try {
				List<IComparedBlockResult> tmpActiveResults = new List<IComparedBlockResult>(ActiveResults);
				bool resultCountChanged = tmpActiveResults.Count != ActiveResults.Count;
				if (!resultCountChanged) {
					foreach (IComparedBlockResult result in ActiveResults) {
						if (!tmpActiveResults.Contains(result)) {
							resultCountChanged = true;
							break;
						}
					}
				}
				if (forceRecalc && resultCountChanged) {
					RefreshEditors();
				}
			}
			finally {
				DrawManager.EndUpdate();
			}
		}

		internal IComparedBlock FindBlockAtLine(IComparedBlocks blocks, int line, bool useLessLine) {
			if (blocks == null) {
				throw new ArgumentNullException("blocks");
			}

			IComparedBlock block = null;
			if (blocks.Count > 0) {
				int index = blocks.GetBlockIndexByLine(line);
				if (index < 0) {
					index = blocks.Count - 1;
				}

				block = blocks[index];
				index--;
				// The block before this one is considered only when its index is not negative.
				if (useLessLine && block.Result.State == ComparisonState.Identical && index >= 0 && blocks[index].Scope.StartLine == line) {
					block = blocks[index];
				}
			}

			return block;
		}

		#endregion

		#endregion

		#region Protected

		/// <summary>
		/// Initializes the TextCompareControl.
		/// </summary>
		protected void Initialize() {

			_showDifferences = true;

			// The navigator starts armed, so the first completed comparison may trigger initial
			// navigation.
			_initialNavigator = new InitialNavigator(this);
			_linesForegroundDrawPen = SystemPens.ControlDark;

			_suspendUpdateUICounter = 0;

			// The units container and draw manager must exist before InitializeServices and
			// InitializeComponent, because UpdateColors already refreshes editors through them.
			_unitsContainer = new UnitsContainer();
			_drawManager = new CompareDrawManager(this);

			InitializeServices();

			_layoutManager = new CompareLayoutManager(this);
			_layoutManager.LayoutChanging += LayoutChanging;
			_layoutManager.LayoutChanged += LayoutChanged;

			// Constructing the manager creates the comparer through the virtual CreateTextComparer
			// and starts the background comparison thread.
			_comparerManager = new TextComparerManager(this);
			_comparerManager.CompareCompleted += comparerManager_CompareCompleted;
			_syncRenderer = new ContentSyncer(this);
			_unitsMapping = new UnitsMapping(this);
			activeResults = new List<IComparedBlockResult>();

			// Creates the splitter container and applies colors; it must come before the layout
			// assignment below, which places units into its panels.
			InitializeComponent();
			RegisterActions();
			GdiPlusDiffPalette.Instance.Changed += PaletteChanged;
			// Comparison is suspended while options and layout are set up, so pairs requested by
			// the layout change wait in the suspension pool until ResumeComparison flushes them
			// together.
			SuspendComparison();
			try {
				_localOptions = CreateOptions();
				// The LayoutManager setter creates and places units and raises the layout events
				// when the new value differs from the current one.
				LayoutManager.LayoutInfo = InitializeLayoutInfo;
				bool optionsReset;
				// The recompare flag is not needed here; any pair queued above is still held by
				// the suspension and runs with the synchronized engine settings after
				// ResumeComparison.
				SynchronizeEngineOptions(out optionsReset);
				// Subscribed only after the engine is synchronized, so later option edits
				// resynchronize the engine and recompare when needed.
				_localOptions.OptionChanged += OnOptionChanged;
			}
			finally {
				ResumeComparison();
			}
		}

		/// <summary>
		/// Initializes services of this compare control.
		/// </summary>
		protected virtual void InitializeServices() {
			((IocContainer)ServiceProvider).Add(typeof(TextCompareControl), this);
			((IocContainer)ServiceProvider).Add(typeof(IActionService), typeof(ActionService));
			((IocContainer)ServiceProvider).Add(typeof(IStatusProvider), this);
		}

		/// <summary>
		/// Registers each navigation, merge, symbol-mode, scroll-sync, swap and view-mode action
		/// with the action service; InitialNavigator executes SmartCollapseAction, so that one must
		/// stay registered.
		/// </summary>
		protected virtual void RegisterActions() {
			ActionService.RegisterAction<NavigateToNextAction>();
			ActionService.RegisterAction<NavigateToPreviousAction>();
			ActionService.RegisterAction<NavigateToNextConflictAction>();
			ActionService.RegisterAction<NavigateToPreviousConflictAction>();
			ActionService.RegisterAction<MergeReplaceToLeftAction>();
			ActionService.RegisterAction<MergeReplaceToRightAction>();
			ActionService.RegisterAction<MergeInsertAfterToLeftAction>();
			ActionService.RegisterAction<MergeInsertAfterToRightAction>();
			ActionService.RegisterAction<MergeInsertBeforeToLeftAction>();
			ActionService.RegisterAction<MergeInsertBeforeToRightAction>();
			ActionService.RegisterAction<MergeRemoveCurrentBlockAction>();
			ActionService.RegisterAction<MergeRemoveCurrentBlockToRightAction>();
			ActionService.RegisterAction<MergeRemoveCurrentBlockToLeftAction>();
			ActionService.RegisterAction<MergeReplaceAllToLeftAction>();
			ActionService.RegisterAction<MergeReplaceAllToRightAction>();
			ActionService.RegisterAction<SmartCollapseAction>();
			ActionService.RegisterAction<SymbolComparisonBySymbolAction>();
			ActionService.RegisterAction<SymbolComparisonByWordAction>();
			ActionService.RegisterAction<SymbolComparisonByLineAction>();
			ActionService.RegisterAction<SynchronizeScrollbarsAction>();
			ActionService.RegisterAction<SwapLeftRightAction>();
			ActionService.RegisterAction<SwapLeftCenterAction>();
			ActionService.RegisterAction<SwapRightCenterAction>();
			ActionService.RegisterAction<LeftCenterRightViewModeAction>();
			ActionService.RegisterAction<CenterRightViewModeAction>();
			ActionService.RegisterAction<LeftRightViewModeAction>();
			ActionService.RegisterAction<LeftCenterViewModeAction>();
			ActionService.RegisterAction<LeftRightBottomViewModeAction>();
		}

		#region CreateX

		/// <summary>
		/// Creates CompareOptions.
		/// </summary>
		/// <returns>The <see cref="CompareOptions"/> instance.</returns>
		protected virtual TextCompareOptions CreateOptions() {
			return new TextCompareOptions();
		}

		/// <summary>
		/// Synchronyzes the local options with engine options.
		/// </summary>
		/// <param name="shouldRecompare">true, if comparison should be started again.</param>
		protected virtual void SynchronizeEngineOptions(out bool shouldRecompare) {
			// Copies every option that differs into the engine and reports whether any copy
			// happened, so callers recompare only when the engine settings actually changed.
			shouldRecompare = false;

			ITextCompareEngineEx engine = Engine as ITextCompareEngineEx;
			if (engine != null) {
				if (engine.IgnoreSpaces != Options.IgnoreSpaces) {
					engine.IgnoreSpaces = Options.IgnoreSpaces;
					shouldRecompare = true;
				}

				if (engine.IgnoreNewLines != Options.IgnoreNewLines) {
					engine.IgnoreNewLines = Options.IgnoreNewLines;
					shouldRecompare = true;
				}

				if (engine.IgnoreCase != Options.IgnoreCase) {
					engine.IgnoreCase = Options.IgnoreCase;
					shouldRecompare = true;
				}

				if (_symbolComparisonSupported && engine.SymbolComparison != Options.SymbolComparison) {
					engine.SymbolComparison = Options.SymbolComparison;
					shouldRecompare = true;
				}

				if (engine.IgnoreComments != Options.IgnoreComments) {
					engine.IgnoreComments = Options.IgnoreComments;
					shouldRecompare = true;
				}

				// ComparisonQuality scales the symbol budget linearly; quality 4 allows 1000
				// symbols.
				int value = Options.ComparisonQuality * 250;
				if (engine.MaxSymbolsToCompare != value) {
					engine.MaxSymbolsToCompare = value;
					shouldRecompare = true;
				}

				int maxCompareArea;
				// The quality clamped to 1–10 picks the branch, while the default branch computes
				// from the raw value: 1 gives 250, 2 gives 500, 5 gives (5−2)×1000 = 3000, and 10
				// gives 8000.
				switch (Math.Min(Math.Max(Options.ComparisonQuality, 1), 10)) {
					case 1:
						maxCompareArea = 250;
						break;
					case 2:
						maxCompareArea = 500;
						break;
					default:
						maxCompareArea = (Options.ComparisonQuality - 2) * 1000;
						break;
				}

				if (engine.MaxCompareArea != maxCompareArea) {
					engine.MaxCompareArea = maxCompareArea;
					shouldRecompare = true;
				}
				if (engine.FindSimilarLines != Options.FindSimilarLines) {
					engine.FindSimilarLines = Options.FindSimilarLines;
					shouldRecompare = true;
				}
				if (engine.UseQuickSimilarFinding != Options.UseQuickSimilarFinding) {
					engine.UseQuickSimilarFinding = Options.UseQuickSimilarFinding;
					shouldRecompare = true;
				}
			}
			else if (Engine != null) {
				// Engines without the extended interface only have on/off symbol precision, which
				// is on for any mode other than None.
				if (Engine.SymbolPrecision != (Options.SymbolComparison != SymbolComparisonType.None)) {
					Engine.SymbolPrecision = Options.SymbolComparison != SymbolComparisonType.None;
					shouldRecompare = true;
				}
			}
		}

		#endregion

		protected virtual LayoutInfo InitializeLayoutInfo {
			// Default layout for a two-way compare: unit First on the left, Second on the right,
			// and no center or bottom unit.
			get { return new LayoutInfo(UnitIndex.First, UnitIndex.None, UnitIndex.Second, UnitIndex.None); }
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Raises the <see cref="System.Windows.Forms.Control.HandleCreated">Control.HandleCreated</see> event.
		/// </summary>
		/// <param name="e">e A <see cref="System.EventArgs">EventArgs</see> containing event data.</param>
		protected override void OnHandleCreated(EventArgs e) {
			// Splitter paint and mouse handlers are attached for each handle lifetime and removed
			// in OnHandleDestroyed, so a recreated handle does not subscribe twice.
			base.OnHandleCreated(e);

			foreach (DoubleBufferedSplitter splitter in _srcCmpSplitter.VericalSplitters) {
				Control control = splitter;
				control.Paint += _srcCmpSplitter_Paint;
				control.MouseMove += _srcCmpSplitter_MouseMove;
			}
		}

		/// <summary>
		/// Raises the <see cref="System.Windows.Forms.Control.HandleDestroyed">Control.HandleDestroyed</see> event.
		/// </summary>
		/// <param name="e">e A <see cref="System.EventArgs">EventArgs</see> containing event data.</param>
		protected override void OnHandleDestroyed(EventArgs e) {
			base.OnHandleDestroyed(e);

			foreach (DoubleBufferedSplitter splitter in _srcCmpSplitter.VericalSplitters) {
				Control control = splitter;
				control.Paint -= _srcCmpSplitter_Paint;
				control.MouseMove -= _srcCmpSplitter_MouseMove;
			}
		}

		/// <summary>
		/// Called from a component's Dispose method with a value indicating whether or not managed resources are being released.
		/// </summary>
		/// <param name="disposing">true because this method is called from a component's IDispose.Dispose method;
		/// false if it is invoked from a finalizer.</param>
		protected override void Dispose(bool disposing) {
			// Detaches the handlers added in Initialize and AddNewUnit before disposing the units,
			// and disposing the comparer manager stops its worker loop and hold timer. Any
			// exception is traced and rethrown.
			try {
				if (disposing) {
					SubscribeColorProvider(false);
					GdiPlusDiffPalette.Instance.Changed -= PaletteChanged;
					_layoutManager.LayoutChanging -= LayoutChanging;
					_layoutManager.LayoutChanged -= LayoutChanged;
					ComparerManager.Dispose();
					foreach (CompareUnit unit in UnitsContainer) {
						unit.EditorChanged -= _unit_EditorChanged;
						unit.EditorRemoving -= _unit_EditorRemoving;
						unit.ScrollChanged -= unit_ScrollChanged;
						unit.RegionScanCompleted -= unit_RegionScanCompleted;
						unit.TextChanged -= unit_TextChanged;
						unit.Activated -= _unit_Enter;
						unit.Dispose();
					}
					UnitsContainer.Clear();
					_activeUnit = null;
					((IocContainer)_serviceProvider).Dispose();
				}
				base.Dispose(disposing);
			}
			catch (Exception ex) {
				Tracer.WriteException(ex);
				throw;
			}
		}

		/// <summary>
		/// Create a text comparer specific for this control.
		/// </summary>
		protected virtual TextComparer CreateTextComparer() {
			return new TextComparer(this);
		}

		/// <summary>
		/// Called when compare was completed. 
		/// </summary>
		protected virtual void OnCompareCompleted(CompareUnit sourceUnit, CompareUnit targetUnit, CompareCompletedResult compareCompletedResult) {
		}

		/// <summary>
		/// Recompares texts in linked edit units.
		/// </summary>
		/// <param name="unit">The comparison unit whose texts to recompare.</param>
		protected void RecompareTexts(CompareUnit unit) {
			// A unit with both neighbours is the middle one and is always the second (target)
			// element. At the end of a three-unit row the edited unit goes first, so the middle
			// unit stays the target; in a two-unit row pairs keep left-to-right order.
			CompareUnit nextUnit = UnitsMapping.GetNextUnit(unit);
			CompareUnit prevUnit = UnitsMapping.GetPreviousUnit(unit);
			if (nextUnit != null && prevUnit != null) {
				RecompareTexts(prevUnit, unit);
				RecompareTexts(nextUnit, unit);
				return;
			}

			if (UnitsContainer.VisibleCount == 3) {
				if (prevUnit != null) {
					RecompareTexts(unit, prevUnit);
				}

				if (nextUnit != null) {
					RecompareTexts(unit, nextUnit);
				}
			}
			else {
				if (prevUnit != null) {
					RecompareTexts(prevUnit, unit);
				}

				if (nextUnit != null) {
					RecompareTexts(unit, nextUnit);
				}
			}
		}

		/// <summary>
		/// Before units move, both result containers of every unit are cleared, so old blocks are
		/// not drawn against new neighbours, and the navigator is set pending with navigation off,
		/// so the layout change does not move the caret.
		/// </summary>
		protected virtual void LayoutChanging(object sender, EventArgs e) {
			if (ActiveUnit != null) {
				ActiveUnit.Activate();
			}

			foreach (CompareUnit unit in UnitsContainer) {
				unit.LeftResultsContainer.Clear();
				unit.RightResultsContainer.Clear();
			}
			_initialNavigator.SetPending(false);
		}

		/// <summary>
		/// Drops queued and running work and cached results from the old layout, seeds identical
		/// placeholders for the new neighbour pairs, then queues fresh comparisons.
		/// </summary>
		protected virtual void LayoutChanged(object sender, EventArgs e) {
			if (ActiveUnit != null) {
				ActiveUnit.Activate();
			}

			ComparerManager.AbortComparisons();
			ComparerManager.ClearCurrentCompareCompletedResults();
			InitializeResults();
			RecompareTexts();
		}

		/// <summary>
		/// This and GetEditorHeight read the editor's ClientSize through its property provider; a
		/// null editor measures 0.
		/// </summary>
		private static int GetEditorWidth(ITextEditor editor) {
			return editor != null ? ((Size)(editor as IPropertyProvider).GetProperty("ClientSize")).Width : 0;
		}

		private static int GetEditorHeight(ITextEditor editor) {
			return editor != null ? ((Size)(editor as IPropertyProvider).GetProperty("ClientSize")).Height : 0;
		}

		private void SubscribeColorProvider(bool subscribe) {
			// Does nothing when no ColorProvider is registered, so Dispose can call it
			// unconditionally.
			if (((IocContainer)_serviceProvider).CanResolve(typeof(ColorProvider))) {
				ColorProvider colorProvider = ((IocContainer)_serviceProvider).Resolve<ColorProvider>();
				if (subscribe) {
					colorProvider.Changed += ColorProvider_Changed;
					return;
				}
				colorProvider.Changed -= ColorProvider_Changed;
			}
		}

		/// <summary>
		/// Applies the colors of the color provider to the control.
		/// </summary>
		protected virtual void UpdateColors() {
			// The splitter background color is also turned into the pen stored for line drawing,
			// and editors are repainted with the new colors.
			if (((IocContainer)_serviceProvider).CanResolve(typeof(ColorProvider))) {
				ColorProvider colorProvider = ((IocContainer)_serviceProvider).Resolve<ColorProvider>();
				_srcCmpSplitter.BackColor = colorProvider.GetColor(ColorIndex.SplitterBackground);
				_linesForegroundDrawPen = colorProvider.GetPen(ColorIndex.SplitterBackground);
				RefreshEditors();
			}
		}

		private void ColorProvider_Changed(object sender, EventArgs e) {
			UpdateColors();
		}

		/// <summary>
		/// Builds the single child MultiSplitContainer, hooks the color provider and applies its
		/// colors while layout is suspended.
		/// </summary>
		private void InitializeComponent() {
			_srcCmpSplitter = new MultiSplitContainer();
			SuspendLayout();
			Size = new Size(600, 400);
			Controls.Add(_srcCmpSplitter);
			TabStop = false;
			SubscribeColorProvider(true);
			UpdateColors();
			ResumeLayout(false);
		}

		#endregion

		#endregion

		#region Private

		#region Fields

		/// <summary>
		/// Width in pixels of the marker strip at each splitter edge; DrawDiffBlocks and the gap
		/// filling in the splitter paint handler both use it.
		/// </summary>
		private const int _rightMarginWidth = 5;

		private CompareDrawManager _drawManager;
		private TextComparerManager _comparerManager;
		private ISyncRenderer _syncRenderer;

		private UnitsContainer _unitsContainer;
		private UnitsMapping _unitsMapping;

		private CompareLayoutManager _layoutManager;

		#region Controls

		private MultiSplitContainer _srcCmpSplitter;

		#endregion

		#endregion

		#region Handlers

		#region OnXxx

		/// <summary>
		/// A new editor in a unit requeues its pairs and re-arms initial navigation before external
		/// listeners are told.
		/// </summary>
		private void _unit_EditorChanged(object sender, EventArgs e) {
			RecompareTexts(sender as CompareUnit);
			_initialNavigator.Arm();
			if (_editorChanged != null) {
				_editorChanged(sender, e);
			}
		}

		private void _unit_EditorRemoving(object sender, EventArgs e) {
			if (_compareControlRemoved != null) {
				_compareControlRemoved(sender, e);
			}
		}

		private void unit_ScrollChanged(object sender, EventArgs e) {
			RaiseRequestUpdateUI();
		}

		/// <summary>
		/// A finished region scan is one condition for initial navigation, which waits until every
		/// visible unit has finished scanning.
		/// </summary>
		private void unit_RegionScanCompleted(object sender, EventArgs e) {
			_initialNavigator.TryApplyInitialNavigation();
			RefreshSplitters(false);
		}

		/// <summary>
		/// Records the edit time for the draw manager's throttling and cancels pending initial
		/// navigation, so typing never causes an automatic jump.
		/// </summary>
		private void unit_TextChanged(object sender, EventArgs e) {
			_lastTextChangeTime = Environment.TickCount;

			_initialNavigator.ClearPending();
			RecompareTexts(sender as CompareUnit);
		}

		#endregion

		private void PaletteChanged(object sender, EventArgs e) {
			RefreshSplitters(true);
		}

		/// <summary>
		/// Clears the selection in every other unit, so only the focused editor keeps one, then
		/// raises ComparedUnitActivated.
		/// </summary>
		private void _unit_Enter(object sender, EventArgs e) {
			CompareUnit unit = sender as CompareUnit;
			if (unit == null) {
				throw new ArgumentNullException("sender");
			}

			_activeTextSearchProvider = unit.Editor as ITextSearchProvider;

			foreach (CompareUnit otherCompareUnit in UnitsContainer) {
				if (otherCompareUnit != unit) {
					otherCompareUnit.Editor.ResetSelection();	// deselect, if focus changed to another control
				}
			}

			if (_comparedUnitActivated != null) {
				_comparedUnitActivated(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Recompares only when an engine setting changed, but the caret highlight, the editor
		/// repaint and LocalOptionsChanged run for every option change.
		/// </summary>
		private void OnOptionChanged(object sender, CompareOptionsChangeEventArgs e) {
			bool recompare;
			SynchronizeEngineOptions(out recompare);
			if (recompare) {
				RecompareTexts();
			}
			UpdateActiveResultsAtCaret(true);
			RefreshEditors();
			if (_localOptionsChanged != null) {
				_localOptionsChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Hides every merge-button tooltip when the mouse moves over a splitter.
		/// </summary>
		private void _srcCmpSplitter_MouseMove(object sender, MouseEventArgs e) {
			foreach (CompareUnit unit in UnitsContainer.VisibleUnits) {
				foreach (CompareUnit.MergeButtonController controller in unit.EnumerateMergeButtons()) {
					controller.HideTooltip();
				}
			}
		}

		/// <summary>
		/// Draws the connectors for the two units on either side of a splitter. Clipping starts at
		/// the higher of the two editor tops, one pixel above each client origin, so nothing is
		/// drawn above the editors. Exceptions are traced and swallowed so a paint never throws.
		/// </summary>
		private void _srcCmpSplitter_Paint(object sender, PaintEventArgs e) {
			try {
				DoubleBufferedSplitter splitter = sender as DoubleBufferedSplitter;
				HostPanel sourceHostPanel = null;
				HostPanel targetHostPanel = null;
				_srcCmpSplitter.ObtainVerticalPanelsBySplitter(splitter, out sourceHostPanel, out targetHostPanel);
				CompareUnit sourceUnit = UnitsContainer[sourceHostPanel];
				CompareUnit targetUnit = UnitsContainer[targetHostPanel];
				if (sourceUnit != null && sourceUnit.Editor != null
					&& targetUnit != null && targetUnit.Editor != null) {
					int sourceTop = splitter.PointToClient(sourceUnit.Editor.ClientToScreen(new Point(0, -1))).Y;
					int targetTop = splitter.PointToClient(targetUnit.Editor.ClientToScreen(new Point(0, -1))).Y;
					int minTop = sourceTop < targetTop ? sourceTop : targetTop;
					e.Graphics.SetClip(new Rectangle(0, minTop, splitter.ClientSize.Width, splitter.ClientSize.Height - minTop));

					// Connectors are drawn only for directly adjacent units with real editors
					// while differences are shown.
					if (ShowDifferences && IsCompareAllowed(sourceUnit, targetUnit) && UnitsMapping.IsNextUnitToUnit(sourceUnit, targetUnit)) {
						DrawDiffBlocks(splitter, e.Graphics, sourceUnit, targetUnit);
					}

					// When the editor tops are offset, the gap at the lower side's margin is
					// filled with the back color. Example: source top 10 and target top 30 fill a
					// 6-pixel-wide strip at the right edge, from y 10 and 20 pixels high.
					int difference = targetTop - sourceTop;
					if (difference != 0) {
						Rectangle delRect = difference > 0 ?
							new Rectangle(splitter.Width - _rightMarginWidth - 1, sourceTop, _rightMarginWidth + 1, difference) :
							new Rectangle(0, targetTop, _rightMarginWidth + 1, -difference);
						using (SolidBrush backBrush = new SolidBrush(BackColor)) {
							e.Graphics.FillRectangle(backBrush, delRect);
						}
					}
				}
			}
			catch (Exception exception) {
				Tracer.WriteException(exception);
			}
		}

		/// <summary>
		/// If the same pair is running or queued again, this result is already outdated and is
		/// dropped; the newer run reports later.
		/// </summary>
		private void comparerManager_CompareCompleted(object sender, CompareCompletedEventArgs e) {
			if (ComparerManager.HasComparison(e.UnitsPair)) {
				return;
			}

			ProcessCompareResult(e, ComparerManager.GetCurrentCompareCompletedResult(e.SourceUnit, e.TargetUnit), false);
		}

		#endregion

		#region UpdateXxx

		/// <summary>
		/// Pairs where either side is missing, has no editor, or uses a stub editor are never
		/// queued.
		/// </summary>
		private void RecompareTexts(CompareUnit firstUnit, CompareUnit secondUnit) {
			if (firstUnit == null || secondUnit == null) {
				return;
			}

			if (firstUnit.Editor == null || firstUnit.Editor is IStubTextEditor ||
			    secondUnit.Editor == null || secondUnit.Editor is IStubTextEditor) {
				return;
			}

			ComparerManager.Process(new UnitsPair(firstUnit, secondUnit));
		}

		/// <summary>
		/// Refreshes symbol highlighting for every visible unit. If at least one real editor
		/// exists, it applies any pending scroll sync with SyncAiding and then SyncLines, and
		/// repaints. The pending unit is cleared even when syncing throws.
		/// </summary>
		private void DisplayComparisonResults() {
			DrawManager.BeginUpdate();
			try {
				bool hasRealEditor = false;
				foreach (CompareUnit unit in UnitsContainer.VisibleUnits) {
					unit.DisplaySymbolResults();
					if (!(unit.Editor is IStubTextEditor)) {
						hasRealEditor = true;
					}
				}

				if (!hasRealEditor) {
					return;
				}

				if (GetPendingScrollUnit() != null) {
					try {
						if (CanSyncScrollNow()) {
							ScrollNeighbours(true);
							ScrollNeighbours(false);
						}
					}
					finally {
						SetPendingScrollUnit(null);
					}
				}

				RefreshEditors();
			}
			finally {
				DrawManager.EndUpdate();
			}
		}

		/// <summary>
		/// GetDirection decides for each unit whether its Right or Left container faces the
		/// partner, and that container receives the block and move results.
		/// </summary>
		private void ProcessCompareResult(CompareCompletedEventArgs args, CompareCompletedResult compareResult, bool isInitialization) {
			bool isSourceToTheRight;
			bool isTargetToTheRight;
			UnitsMapping.GetDirection(args.SourceUnit, args.TargetUnit, out isSourceToTheRight, out isTargetToTheRight);
			ResultsContainer sourceResultsContainer = isSourceToTheRight ? args.SourceUnit.RightResultsContainer : args.SourceUnit.LeftResultsContainer;
			ResultsContainer targetResultsContainer = isTargetToTheRight ? args.TargetUnit.RightResultsContainer : args.TargetUnit.LeftResultsContainer;

			if (compareResult == null) {
				// Both callers supply a result: the manager raises completion only when a cached
				// result exists, and initialization builds its own.
				throw new InvalidOperationException("ccResult should always exists here.");
			}

			// The OnCompareCompleted hook is skipped for placeholder results, so subclasses see
			// only real comparisons.
			if (!isInitialization) {
				OnCompareCompleted(args.SourceUnit, args.TargetUnit, compareResult);
			}

			sourceResultsContainer.Results = compareResult.SourceResults;
			targetResultsContainer.Results = compareResult.TargetResults;
			sourceResultsContainer.MoveResults = compareResult.SourceMoveResults;
			targetResultsContainer.MoveResults = compareResult.TargetMoveResults;
			args.SourceUnit.InvalidateNavigation();
			args.TargetUnit.InvalidateNavigation();

			// With differences hidden or a stub editor involved, results are still stored, but
			// conflict marking, navigation and status updates are skipped.
			if (!ShowDifferences || !IsCompareAllowed(args.SourceUnit, args.TargetUnit)) {
				RefreshEditors();
				return;
			}

			// Once nothing is pending, conflicts are marked in the middle unit of a three-way
			// layout (center, or bottom in the bottom layout) by crossing its left and right
			// results, and every visible unit's navigation is invalidated.
			if (!_comparerManager.HasComparisons) {
				LayoutInfo layoutInfo = _layoutManager.LayoutInfo;
				if (layoutInfo.CenterUnitIndex != UnitIndex.None || layoutInfo.BottomUnitIndex != UnitIndex.None) {
					UnitIndex middleUnitIndex = layoutInfo.CenterUnitIndex != UnitIndex.None ? layoutInfo.CenterUnitIndex : layoutInfo.BottomUnitIndex;
					CompareUnit middleUnit = _unitsContainer[middleUnitIndex];
					if (middleUnit != null) {
						CompareEngineUtils.MarkConflicts(middleUnit.LeftResultsContainer.Results, middleUnit.RightResultsContainer.Results);
						foreach (CompareUnit unit in _unitsContainer.VisibleUnits) {
							unit.InvalidateNavigation();
						}
					}
				}
			}

			// The pending scroll is dropped, so the redraw below keeps the current viewports;
			// initial navigation is tried only for real results, before status and highlighting
			// are refreshed and results are displayed.
			SetPendingScrollUnit(null);
			if (!isInitialization) {
				_initialNavigator.TryApplyInitialNavigation();
			}
			UpdateActiveResultsAtCaret(false);
			ValidateStatus(false);
			DisplayComparisonResults();
			args.SourceUnit.NavigateHelper.UpdateNavigateButtons();
			args.TargetUnit.NavigateHelper.UpdateNavigateButtons();
		}

		/// <summary>
		/// Queues full redraws of the visible units and splitters plus their map panels in one
		/// bracket; painting happens when the outermost draw update ends.
		/// </summary>
		private void RefreshEditors() {
			DrawManager.BeginUpdate();
			try {
				foreach (CompareUnit unit in UnitsContainer.VisibleUnits) {
					DrawManager.Refresh(unit, true);
				}

				RefreshSplitters(true);

				foreach (CompareUnit unit in UnitsContainer.VisibleUnits) {
					unit.RefreshMapPanel();
				}
			}
			finally {
				DrawManager.EndUpdate();
			}
		}

		/// <summary>
		/// Builds a placeholder result: one identical block over each editor's full line range,
		/// both sharing one result object so they are linked to each other, and empty move lists.
		/// Throws when either unit or its editor is missing.
		/// </summary>
		private void InitializeResultsInternal(CompareUnit emitterUnit, CompareUnit destinationUnit) {
			if (emitterUnit == null) {
				throw new ArgumentNullException("emitterUnit");
			}

			if (emitterUnit.Editor == null) {
				throw new ArgumentException("emitterUnit");
			}

			if (destinationUnit == null) {
				throw new ArgumentNullException("destinationUnit");
			}

			if (destinationUnit.Editor == null) {
				throw new ArgumentException("destinationUnit");
			}

			ComparedBlocks emitterBlocks = new ComparedBlocks();
			ComparedBlocks destinationBlocks = new ComparedBlocks();
			ComparedBlockResult identicalResult = new ComparedBlockResult(ComparisonState.Identical);
			emitterBlocks.Add(new ComparedBlock(new BlockScope(0, emitterUnit.Editor.LinesCount), identicalResult));
			destinationBlocks.Add(new ComparedBlock(new BlockScope(0, destinationUnit.Editor.LinesCount), identicalResult));
			CompareCompletedResult compareResult = new CompareCompletedResult(emitterBlocks, destinationBlocks, new ComparedBlocks(), new ComparedBlocks());
			ProcessCompareResult(new CompareCompletedEventArgs(emitterUnit, destinationUnit), compareResult, true);
		}

		/// <summary>
		/// Listeners run before the highlighted results are recomputed for the new caret.
		/// </summary>
		private void RaiseActiveEditorChanged() {
			if (_activeEditorChanged != null) {
				_activeEditorChanged(this, EventArgs.Empty);
			}
			UpdateActiveResultsAtCaret(true);
		}

		private void RaiseRequestUpdateUI() {
			if (IsUpdateUISuspended) {
				return;
			}

			if (_updateUI != null) {
				_updateUI(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// True when any block has a non-null result other than Identical; a null or empty
		/// collection counts as unchanged.
		/// </summary>
		private bool HasChanges(IComparedBlocks blocks) {
			if (blocks != null) {
				foreach (IComparedBlock block in blocks) {
					if (block.Result != null && block.Result.State != ComparisonState.Identical) {
						return true;
					}
				}
			}

			return false;
		}

		#endregion

		#region AddXxx

		/// <summary>
		/// Registers the unit under its index and wires all unit events, which Dispose detaches
		/// again.
		/// </summary>
		private CompareUnit AddNewUnit(UnitIndex unitIndex, HostPanel hostPanel) {
			if (unitIndex == UnitIndex.None) {
				throw new ArgumentException("unitIndex");
			}

			if (hostPanel == null) {
				throw new ArgumentNullException("hostPanel");
			}

			CompareUnit newUnit = CreateUnitInstance(unitIndex, hostPanel);

			UnitsContainer.Add(unitIndex, newUnit);

			newUnit.EditorChanged += _unit_EditorChanged;
			newUnit.EditorRemoving += _unit_EditorRemoving;
			newUnit.ScrollChanged += unit_ScrollChanged;
			newUnit.RegionScanCompleted += unit_RegionScanCompleted;
			newUnit.TextChanged += unit_TextChanged;
			newUnit.Activated += _unit_Enter;

			// The editor is created only after the events are wired, so events raised while the
			// editor is being created already reach this control.
			newUnit.CreateEditor();

			return newUnit;
		}

		#endregion

		/// <summary>
		/// Returns the vertical middle of the block's on-screen extent, converted to splitter
		/// client coordinates.
		/// </summary>
		private int GetDiffDrawXCoord(DoubleBufferedSplitter splitter, CompareUnit compareUnit, IComparedBlock block) {
			BlockCoords coords = compareUnit.GetScreenBlockCoords(block.Scope);
			return
				splitter.PointToClient(new Point(0, coords.Y1 + (coords.Y2 - coords.Y1) / 2)).Y;
		}

		/// <summary>
		/// Converts an editor client Y to splitter client Y through screen coordinates.
		/// </summary>
		private int GetDiffDrawYCoordForEditor(DoubleBufferedSplitter splitter, CompareUnit compareUnit, int y) {
			return splitter.PointToClient(compareUnit.Editor.ClientToScreen(new Point(0, y))).Y;
		}

		/// <summary>
		/// Paints one unit's markers at a splitter edge and records the center Y of each visible
		/// non-identical block keyed by its result, which DrawDiffBlocks uses to pair connector
		/// ends.
		/// </summary>
		private void FillSourceCoordsDictionary(DoubleBufferedSplitter splitter, Graphics g, CompareUnit sourceUnit,
												IComparedBlocks sourceResults, Dictionary<IComparedBlockResult, int> sourceCoords,
                                                int leftDrawX, int rightLineX, int rightMarginX) {
			BlockConnectorPainter painter = new BlockConnectorPainter();
			painter.owner = this;
			painter.splitter = splitter;
			painter.sourceUnit = sourceUnit;
			painter.sourceCoords = sourceCoords;
			painter.graphics = g;
			painter.leftX = leftDrawX;
			painter.rightX = rightLineX;
			painter.centerX = rightMarginX;
			painter.sourceUnit.VisitVisibleBlocks(sourceResults, new CompareUnit.BlockVisitMethod(painter.PaintBlock));
		}

		/// <summary>
		/// Draws both edges' markers, then connects blocks whose shared result appears on both
		/// sides. A result visible on only one side is linked toward its off-screen partner, and
		/// that far end counts as attached only when the two centers are less than 200 pixels
		/// apart.
		/// </summary>
		private void DrawDiffBlocks(DoubleBufferedSplitter splitter, Graphics g, CompareUnit sourceUnit, CompareUnit targetUnit) {
            var controlWidth = splitter.Width;

			IComparedBlocks sourceResults = sourceUnit.RightResultsContainer.Results;

			IComparedBlocks targetResults = targetUnit.LeftResultsContainer.Results;

			g.SmoothingMode = SmoothingMode.None;
			Dictionary<IComparedBlockResult, int> sourceCoords = new Dictionary<IComparedBlockResult, int>();
			Dictionary<IComparedBlockResult, int> targetCoords = new Dictionary<IComparedBlockResult, int>();

			FillSourceCoordsDictionary(splitter, g, sourceUnit, sourceResults, sourceCoords, 0, 5, 5);
			FillSourceCoordsDictionary(splitter, g, targetUnit, targetResults, targetCoords, controlWidth - _rightMarginWidth - 1, controlWidth - 1,
				controlWidth - _rightMarginWidth - 1);

			List<BlockLink> segments = new List<BlockLink>();
			// Results visible on both edges become fully attached links and are removed from both
			// maps, leaving only one-sided results.
			foreach (IComparedBlockResult result in new List<IComparedBlockResult>(sourceCoords.Keys)) {
				int destTop;
				if (targetCoords.TryGetValue(result, out destTop)) {
					segments.Add(new BlockLink(sourceCoords[result], destTop, true, true, result.IsConflicted));
					sourceCoords.Remove(result);
					targetCoords.Remove(result);
				}
			}
			List<BlockLink> nonCommonSegments = new List<BlockLink>();
			foreach (KeyValuePair<IComparedBlockResult, int> pair in sourceCoords) {
				IComparedBlock block = targetResults.GetBlockByResult(pair.Key);
				if (block != null) {
					int blockTop = GetDiffDrawXCoord(splitter, targetUnit, block);
					nonCommonSegments.Add(new BlockLink(pair.Value, blockTop, true, Math.Abs(blockTop - pair.Value) < 200, pair.Key.IsConflicted));
				}
			}
			foreach (KeyValuePair<IComparedBlockResult, int> kvp in targetCoords) {
				IComparedBlock block = sourceResults.GetBlockByResult(kvp.Key);
				if (block != null) {
					int blockTop = GetDiffDrawXCoord(splitter, sourceUnit, block);
					nonCommonSegments.Add(new BlockLink(blockTop, kvp.Value, Math.Abs(blockTop - kvp.Value) < 200, true, kvp.Key.IsConflicted));
				}
			}

			// Shorter links are handled first, and links visible on both sides come before
			// one-sided ones; the emptied nonCommonSegments list is then reused to record drawn
			// lines.
			segments.Sort(BlockLink.CompareByDistance);
			nonCommonSegments.Sort(BlockLink.CompareByDistance);
			segments.AddRange(nonCommonSegments);
			List<BlockLink> drawnSegments = nonCommonSegments;
			drawnSegments.Clear();
			nonCommonSegments = null;

			g.SmoothingMode = SmoothingMode.AntiAlias;
			foreach (BlockLink segment in segments) {
				int startY = segment.startY;
				int endY = segment.endY;
				bool drawLine = segment.linkTop && segment.linkBottom;

				foreach (BlockLink cmpSegment in drawnSegments) {
					// A link that would cross an already drawn line is not drawn straight but as
					// short stubs at its attached ends, so connectors never intersect.
					if (cmpSegment.OverlapsWith(segment)) {
						drawLine = false;
						break;
					}
				}

				if (drawLine) {
					Pen linkPen = (segment.isConflict) ? GdiPlusDiffPalette.Instance.ConflictBorderPen : GdiPlusDiffPalette.Instance.BorderPen;
					drawnSegments.Add(segment);
					DrawHelper.SafeDrawLine(g, linkPen, 5, startY, controlWidth - 5 - 1, endY);
				}
				else {
					// Each stub is 20 pixels long and points along the link. Example: width 110
					// and dy 40 give dx = max(100, 16) = 100 and ln ≈ 107.7, so the stub spans
					// about 18 by 7 pixels.
					double dy = endY - startY;
					double dx = Math.Max(controlWidth - 10, Math.Abs(dy/2.5));
					double ln = Math.Sqrt(dx*dx + dy*dy);
					int wDrawn = (int) (20*dx/ln);
					int hDrawn = (int) (20*dy/ln);
					Pen linkPen = (segment.isConflict)
					                         ? GdiPlusDiffPalette.Instance.BreakedConflictLinkPen
					                         : GdiPlusDiffPalette.Instance.BreakedLinkPen;
					if (segment.linkTop) {
						DrawHelper.SafeDrawLine(g, linkPen, 5, startY, 5 + wDrawn, startY + hDrawn);
					}
					if (segment.linkBottom) {
						DrawHelper.SafeDrawLine(g, linkPen, controlWidth - 5 - 1, endY, controlWidth - 5 - 1 - wDrawn, endY - hDrawn);
					}
				}
			}
		}

		/// <summary>
		/// A connector between the splitter's left edge (startY) and right edge (endY); linkTop and
		/// linkBottom tell which ends are attached, and isConflict selects the conflict pens.
		/// </summary>
		private struct BlockLink {
            public readonly int startY;
            public readonly int endY;
			public readonly bool linkTop;
			public readonly bool linkBottom;
            public readonly bool isConflict;

            public BlockLink(int startY, int endY, bool linkTop, bool linkBottom, bool isConflict) {
				this.startY = startY;
				this.endY = endY;
				this.linkTop = linkTop;
				this.linkBottom = linkBottom;
				this.isConflict = isConflict;
			}

			/// <summary>
			/// Orders links by vertical span; a link 10→14 (span 4) sorts before 10→40 (span 30).
			/// </summary>
			public static int CompareByDistance(BlockLink first, BlockLink second) {
				int firstDistance = Math.Abs(first.startY - first.endY);
				int secondDistance = Math.Abs(second.startY - second.endY);
				return firstDistance.CompareTo(secondDistance);
			}

			/// <summary>
			/// Two links cross when one starts above the other but ends below it. Example: this
			/// 10→50 and other 20→30 give signs +1 and −1, so they overlap; links sharing an
			/// endpoint give a sign of 0 and never count as crossing.
			/// </summary>
			public bool OverlapsWith(BlockLink segment) {
				int sourceDirection = Math.Sign(segment.startY - startY);
				int targetDirection = Math.Sign(segment.endY - endY);
				return sourceDirection != 0 && targetDirection != 0 && sourceDirection != targetDirection;
			}
		}

		/// <summary>
		/// Maps the source scroll position proportionally into the destination range for the scroll
		/// bar chosen by false, and moves the destination when the position differs; returns
		/// whether it moved. Example: source position 50 in range 0–100 with destination range
		/// 0–300 gives 150.
		/// </summary>
		private bool SyncLines(CompareUnit sourceUnit, CompareUnit destinationUnit) {
			ITextEditorEx sourceEditor = sourceUnit.Editor;
			ITextEditor destinationEditor = destinationUnit.Editor;

			int sourceMin;
			int sourceMax;
			int sourcePos;
			int sourcePage;
			sourceEditor.GetScrollInfo(false, out sourceMin, out sourceMax, out sourcePos, out sourcePage);
			int range = sourceMax - sourceMin;
			if (range != 0) {
				int destPos, destPage;
				destinationEditor.GetScrollInfo(false, out sourceMin, out sourceMax, out destPos, out destPage);
				// sourceMin and sourceMax now hold the destination range; the product is computed
				// in long so large ranges do not overflow int.
				sourcePos = (int)(sourcePos * ((long)sourceMax - (long)sourceMin) / range);
				if (sourcePos != destPos) {
					destinationEditor.SetScrollPosition(false, sourcePos);
				}

				return sourcePos != destPos;
			}
			
			// A zero source range leaves the destination untouched and stops the walk.
			return false;
		}

		/// <summary>
		/// Block-aware alignment: finds the line at the source's vertical center, its block and the
		/// partner block, and scrolls the destination so the proportional line in the partner block
		/// sits at the same height. Returns true when the destination position changed, which keeps
		/// ScrollNeighbours walking.
		/// </summary>
		private bool SyncAiding(CompareUnit sourceUnit, CompareUnit destinationUnit) {
			if (sourceUnit == null || sourceUnit.Editor == null || destinationUnit == null || destinationUnit.Editor == null) {
				throw new InvalidOperationException();
			}

			if (sourceUnit.Editor.IsEmpty || destinationUnit.Editor.IsEmpty) {
				return false;
			}

			ViewportState sourceState = new ViewportState(sourceUnit);
			ViewportState destinationState = new ViewportState(destinationUnit);
			ViewportPair viewportPair = new ViewportPair(sourceState, destinationState, UnitsMapping);

			if (sourceState.UsedResults.Count > 0) {

				// A negative index (center above all lines) is clamped to the first line.
				int sourceLineByVisiblCenter = sourceState.GetUnit().GetLineIndexByYCoordinate(sourceState.GetClientHeight() / 2);
				if (sourceLineByVisiblCenter < 0) {
					sourceLineByVisiblCenter = 0;
				}

				Point srcOffset = sourceState.GetEditor().CaretPosition;
				int sourceLine = srcOffset.Y;

				IBlockScope sourcePositionInfo;
				IBlockScope destinationPositionInfo;
				CalcBlockPositions(viewportPair, sourceLineByVisiblCenter, out sourcePositionInfo, out destinationPositionInfo);

				int destinationLine = CalcDestinationLine(viewportPair, sourcePositionInfo, destinationPositionInfo, sourceLineByVisiblCenter);

				destinationUnit.SetLineChanged(false);
				// If the caret line changed and lies on screen inside a moved block, the
				// destination is re-aimed at the caret's block whenever the partner block would
				// end up partly off screen; otherwise the line-changed flag is reset.
				bool bCaretMove = false;
				if (sourceUnit.IsLineChanged() && sourceLine >= sourceState.GetFirstVisibleLine() &&
					sourceLine <= sourceState.GetLastVisibleLine()) {
					IComparedBlocks moveResults = sourceState.ResultsContainer.MoveResults;
					if (moveResults != null && moveResults.Count > 0) {
						int resultIndex = moveResults.GetBlockIndexByLine(sourceLine);
						if (resultIndex >= 0 && resultIndex < moveResults.Count) {
							IComparedBlock block = moveResults[resultIndex];
							if (block.Scope.StartLine <= sourceLine && block.Scope.EndLine >= sourceLine) {
								bCaretMove = true;
							}
						}
					}
				}

				if (!bCaretMove) {
					sourceUnit.SetLineChanged(false);
				} else {
					CalcBlockPositions(viewportPair, sourceLine, out sourcePositionInfo, out destinationPositionInfo);
					Point startPoint = destinationState.GetEditor().PosToClient(destinationPositionInfo.StartLine, 0);
					int startDestinationLineVisiblePosition = startPoint.Y;
					Point endPoint = destinationState.GetEditor().PosToClient(destinationPositionInfo.EndLine, 0);
					int endDestinationLineVisiblePosition = endPoint.Y;
					// Pixels the destination would scroll to reach destinationLine; subtracting
					// them predicts where the partner block's top and bottom would appear
					// afterwards.
					int foreignScrollValueInPixels = (int)((destinationLine - destinationState.GetScrollPosition()) *
						destinationState.GetLineHeight());
					int startDestinationLineVisiblePosInPixels = startDestinationLineVisiblePosition - foreignScrollValueInPixels;
					endDestinationLineVisiblePosition -= foreignScrollValueInPixels;

					if (startDestinationLineVisiblePosInPixels < 0 || endDestinationLineVisiblePosition >= destinationState.GetClientHeight()) {
						destinationLine = CalcDestinationLine(viewportPair, sourcePositionInfo, destinationPositionInfo, sourceLine);
					}
				}

				if (destinationLine < 0) {
					destinationLine = 0;
				}

				// When the source is scrolled to its top and the partner block's document position
				// lies within one source screen height, the destination is pinned to its top too.
				if (sourceState.GetScrollPosition() == sourceState.GetScrollMin() &&
					destinationUnit.GetLineCoordinate(destinationPositionInfo.StartLine, true, false) +
					(int)(destinationState.GetScrollPosition() * destinationState.GetLineHeight()) <
					sourceState.GetClientHeight()) {
					destinationLine = destinationState.GetScrollMin();
				}

				if (destinationLine != destinationState.GetScrollPosition()) {
					destinationState.GetEditor().SetScrollPosition(true, destinationLine);
				}

				return destinationLine != destinationState.GetScrollPosition();
			}
			else {
				// Without results, the same proportional mapping as in SyncLines is applied to the
				// scroll bar chosen by true.
				int sourceMin;
				int sourceMax;
				int sourcePos;
				int sourcePage;
				sourceUnit.Editor.GetScrollInfo(true, out sourceMin, out sourceMax, out sourcePos, out sourcePage);
				int range = sourceMax - sourceMin;
				if (range != 0)
				{
					int destPos;
					int destPage;
					destinationUnit.Editor.GetScrollInfo(true, out sourceMin, out sourceMax, out destPos, out destPage);
					sourcePos = (int)(sourcePos * ((long)sourceMax - (long)sourceMin) / range);
					if (sourcePos != destPos) {
						destinationUnit.Editor.SetScrollPosition(true, sourcePos);
					}

					return sourcePos != destPos;
				}
				
				return false;
			}
		}

		/// <summary>
		/// Converts a source line into a destination scroll position that puts the corresponding
		/// destination line at the same on-screen height as the source line.
		/// </summary>
		private int CalcDestinationLine(ViewportPair viewportPair, IBlockScope sourceBlock, IBlockScope destinationBlock, int sourceLineByVisiblCenter) {
			int sourceBlockLinesCount = sourceBlock.EndLine - sourceBlock.StartLine;
			int destinationBlockLinesCount = destinationBlock.EndLine - destinationBlock.StartLine;

			// At the very top, with both blocks shorter than a screen, the reference line becomes
			// the block start, or the first visible line if that is later, so short leading blocks
			// align by their tops.
			if (viewportPair.GetFirstViewport().GetScrollPosition() == 0 && destinationBlockLinesCount < viewportPair.GetSecondViewport().GetVisibleLineCount() &&
				sourceBlockLinesCount < viewportPair.GetFirstViewport().GetVisibleLineCount()) {

				sourceLineByVisiblCenter = Math.Max(sourceBlock.StartLine, viewportPair.GetFirstViewport().GetFirstVisibleLine());
			}

			int centerLineShift = viewportPair.GetFirstViewport().GetUnit().GetLineCoordinate(sourceLineByVisiblCenter,
				true, viewportPair.IsLargeOverlap());

			//Following line detects position of the middle line in the source file in accordance with ratio of current block length (block including displayed line)
			int lineShift = 0;
			// An empty source block has no proportion, so the vertical middle of the destination
			// block is used instead.
			if (sourceBlockLinesCount == 0) {
				BlockCoords blockCoords = viewportPair.GetSecondViewport().GetUnit().
					GetCoords(destinationBlock, viewportPair.IsLargeOverlap());
				lineShift = blockCoords.Y1 + (blockCoords.Y2 - blockCoords.Y1) / 2;	//middle of a block
			} else {
				int correspondingLine = (int)(destinationBlock.StartLine +
					((sourceLineByVisiblCenter - sourceBlock.StartLine) * (long)destinationBlockLinesCount / sourceBlockLinesCount));
				lineShift = viewportPair.GetSecondViewport().GetUnit().
					GetLineCoordinate(correspondingLine, true, viewportPair.IsLargeOverlap());
			}

			// The pixel difference divided by line height gives the extra lines to scroll;
			// destination position 50, lineShift 340, centerLineShift 100 and height 16 give 50 +
			// 15 = 65.
			return (int)(viewportPair.GetSecondViewport().GetScrollPosition() + ((lineShift - centerLineShift) /
				viewportPair.GetSecondViewport().GetLineHeight()));
		}

		/// <summary>
		/// Counts leading whitespace characters, e.g. "\t  x" gives 3; null gives 0 and an
		/// all-whitespace line gives its full length.
		/// </summary>
		private int GetLineIndent(string line) {
			int indent = 0;
			if (line != null) {
				for (int i = 0; i < line.Length; i++) {
					if (!char.IsWhiteSpace(line[i])) {
						break;
					}
					indent++;
				}
			}
			return indent;
		}

		/// <summary>
		/// Finds the source block at the line and the destination block carrying the same result
		/// object; both are dereferenced, so the source results must be non-empty and the partner
		/// must exist, which callers check through UsedResults.Count.
		/// </summary>
		private void CalcBlockPositions(ViewportPair viewportPair, int line, out IBlockScope sourceScope, out IBlockScope destinationScope) {
			IComparedBlock sourceBlock = FindBlockAtLine(viewportPair.GetFirstViewport().UsedResults, line, false);
			IComparedBlock destinationBlock = viewportPair.GetSecondViewport().UsedResults.GetBlockByResult(sourceBlock.Result);
			sourceScope = sourceBlock.Scope;
			destinationScope = destinationBlock.Scope;
		}

		#region Helper private classes

		/// <summary>
		/// One-shot state for the first automatic navigation after loading: _pending says an
		/// attempt is due and _navigate whether it may move the caret. Arm sets both,
		/// SetPending(false) allows only collapsing, and text edits cancel the attempt.
		/// </summary>
		private class InitialNavigator {
			private readonly TextCompareControl _owner;
			private bool _pending;
			private bool _navigate;

			public InitialNavigator(TextCompareControl owner) {
				_owner = owner;
				Arm();
			}

			public void Arm() {
				SetPending(true);
			}

			public void SetPending(bool navigate) {
				_pending = true;
				_navigate = navigate;
			}

			public void ClearPending() {
				_pending = false;
			}

			public void TryApplyInitialNavigation() {
				// Waits until no comparison is outstanding and every visible unit has finished its
				// region scan; pending is cleared before the work, so this runs once per arming.
				if (!_pending || _owner._comparerManager.HasComparisons) {
					return;
				}

				foreach (CompareUnit unit in _owner.UnitsContainer.VisibleUnits) {
					if (!unit.IsEditorRegionScanDone()) {
						return;
					}
				}

				ClearPending();
				bool hasModifiedScopes = false;
				CompareUnit initialLineUnit = null;

				foreach (CompareUnit unit in _owner.UnitsContainer.VisibleUnits) {
					if (unit.NavigateHelper.NavigateScopes != null) {
						foreach (CompareUnit.CompareNavigateHelper.NavigateScope scope in unit.NavigateHelper.NavigateScopes) {
							if (scope.IsModified) {
								hasModifiedScopes = true;
								break;
							}
						}
					}
				}

				// If several visible units request an initial line, the last one in container
				// order wins.
				foreach (CompareUnit unit in _owner.UnitsContainer.VisibleUnits) {
					if (unit.InitialLine > 0) {
						initialLineUnit = unit;
					}
				}

				// With differences present, outlining is collapsed on first open when no initial
				// line is requested and the option asks for it, or merely updated; then the active
				// unit jumps to the first difference unless an initial line was given.
				if (hasModifiedScopes) {
					if (_owner.Options.UseOutlining) {
						SmartCollapseBehavior behavior = initialLineUnit == null && _owner.Options.SmartCollapseAfterOpening
							? SmartCollapseBehavior.Collapse
							: SmartCollapseBehavior.Update;
						_owner.ActionService.ExecuteAction<SmartCollapseAction>(new object[] { behavior });
					}

					if (_navigate && initialLineUnit == null) {
						if (!_owner.NoActivate) {
							_owner.ActiveUnit.NavigateHelper.NavigateToFirstModified();
						}
						_navigate = false;
					}
				}

				// The caret row is InitialLine − 1, so InitialLine is treated as one-based here: a
				// value of 10 puts the caret on row index 9.
				if (_navigate && initialLineUnit != null) {
					initialLineUnit.Editor.CaretPosition = new Point(0, initialLineUnit.InitialLine - 1);
					initialLineUnit.NavigateHelper.ScrollToLine(initialLineUnit.InitialLine);
					if (!_owner.NoActivate) {
						initialLineUnit.Activate();
					}
					_navigate = false;
				}
			}
		}

		/// <summary>
		/// Snapshot of an editor's viewport taken once at construction: line height, client height,
		/// scroll values, visible line span and screen top and bottom. Later scrolling does not
		/// update it; ResultsContainer is assigned afterwards by ViewportPair.
		/// </summary>
		private class ViewportState {
			private ResultsContainer _resultsContainer;
			private int _lastLineIndex;
			private readonly CompareUnit _unit;
			private readonly int _clientHeight;
			private readonly double _lineHeight;
			private readonly int _visibleLineCount;
			private readonly int _scrollPosition;
			private readonly int _scrollMin;
			private readonly int _firstVisibleLine;
			private readonly int _lastVisibleLine;
			private readonly int _topY;
			private readonly int _bottomY;

			public ViewportState(CompareUnit unit) {
				if (unit == null) {
					throw new ArgumentNullException("compareUnit");
				}

				_unit = unit;
				ITextEditorEx editor = unit.Editor;
				_lineHeight = editor.GetLineHeight();
				_clientHeight = GetEditorHeight(editor);
				int min;
				int max;
				int position;
				int pageSize;
				editor.GetScrollInfo(true, out min, out max, out position, out pageSize);
				_visibleLineCount = pageSize;
				_scrollPosition = position;
				_scrollMin = min;

				int firstVisibleLine = GetUnit().GetLineIndexByYCoordinate(0);
				_firstVisibleLine = Math.Max(0, firstVisibleLine);

				int lastVisibleLine = GetUnit().GetLineIndexByYCoordinate(GetClientHeight());
				// The last visible line is at least the first plus the page size, so a short
				// document still reports a full page.
				_lastVisibleLine = Math.Max(GetFirstVisibleLine() + GetVisibleLineCount(), lastVisibleLine);
				_topY = editor.ClientToScreen(new Point(0, 0)).Y;
				// The bottom edge extends one line below the client area.
				_bottomY = GetTopY() + GetClientHeight() + (int)GetLineHeight();
			}

			public CompareUnit GetUnit() {
				return _unit;
			}

			/// <summary>
			/// Gets the height of the visible part of the editor.
			/// </summary>
			public int GetClientHeight() {
				return _clientHeight;
			}

			/// <summary>
			/// Gets the height of a line in the editor.
			/// </summary>
			public double GetLineHeight() {
				return _lineHeight;
			}

			/// <summary>
			/// Gets the count of the visible lines in the editor.
			/// </summary>
			public int GetVisibleLineCount() {
				return _visibleLineCount;
			}

			/// <summary>
			/// Gets the vertical scroll position of the editor.
			/// </summary>
			public int GetScrollPosition() {
				return _scrollPosition;
			}

			/// <summary>
			/// Gets the minimum vertical scroll position of the editor.
			/// </summary>
			public int GetScrollMin() {
				return _scrollMin;
			}

			/// <summary>
			/// Gets a top visible window's line.
			/// </summary>
			public int GetFirstVisibleLine() {
				return _firstVisibleLine;
			}

			/// <summary>
			/// Gets a bottom visible window's line.
			/// </summary>
			public int GetLastVisibleLine() {
				return _lastVisibleLine;
			}

			/// <summary>
			/// Gets position of the top of the editor in the screen coordinates.
			/// </summary>
			public int GetTopY() {
				return _topY;
			}

			/// <summary>
			/// Gets position of the bottom of the editor in the screen coordinates.
			/// </summary>
			public int GetBottomY() {
				return _bottomY;
			}

			public ResultsContainer ResultsContainer {
				get { return _resultsContainer; }
				set {
					if (_resultsContainer != value) {
						_resultsContainer = value;
						// Switching to another container invalidates the cached last-line index.
						_lastLineIndex = -1;
					}
				}
			}

			/// <summary>
			/// Lazily computes the end line of the last result block, or the editor's line count
			/// when there are no results.
			/// </summary>
			public int GetLastLineIndex() {
				if (_lastLineIndex < 0) {
					int resultBlockCount = UsedResults != null ? UsedResults.Count : 0;
					if (resultBlockCount > 0) {
						_lastLineIndex = UsedResults[resultBlockCount - 1].Scope.EndLine;
					}
					else {
						_lastLineIndex = GetUnit().Editor.LinesCount;
					}
				}
				return _lastLineIndex;
			}

			public IComparedBlocks UsedResults {
				get { return _resultsContainer == null ? null : _resultsContainer.Results; }
			}

			public ITextEditorEx GetEditor() {
				return GetUnit().Editor;
			}
		}

		private class ViewportPair {
			private readonly ViewportState _firstViewport;
			private readonly ViewportState _secondViewport;
			private readonly bool _isLargeOverlap;

			/// <summary>
			/// Pairs two viewport snapshots, records whether their screen spans overlap by more
			/// than 100 pixels (passed on to the units' coordinate lookups), and gives each side
			/// the results container facing the other.
			/// </summary>
			public ViewportPair(ViewportState firstViewport, ViewportState secondViewport, UnitsMapping unitsMapping) {
				_firstViewport = firstViewport;
				_secondViewport = secondViewport;

				int overlapTop = Math.Max(GetFirstViewport().GetTopY(), GetSecondViewport().GetTopY());
				int overlapBottom = Math.Min(GetFirstViewport().GetBottomY(), GetSecondViewport().GetBottomY());
				_isLargeOverlap = overlapBottom - overlapTop > 100;

				bool isFirstToTheRight;
				bool isSecondToTheRight;
				unitsMapping.GetDirection(GetFirstViewport().GetUnit(), GetSecondViewport().GetUnit(),
					out isFirstToTheRight, out isSecondToTheRight);
				GetFirstViewport().ResultsContainer = isFirstToTheRight ?
					GetFirstViewport().GetUnit().RightResultsContainer : GetFirstViewport().GetUnit().LeftResultsContainer;
				GetSecondViewport().ResultsContainer = isSecondToTheRight ?
					GetSecondViewport().GetUnit().RightResultsContainer : GetSecondViewport().GetUnit().LeftResultsContainer;
			}

			public ViewportState GetFirstViewport() {
				return _firstViewport;
			}

			public ViewportState GetSecondViewport() {
				return _secondViewport;
			}

			public bool IsLargeOverlap() {
				return _isLargeOverlap;
			}
		}

		/// <summary>
		/// Immutable bundle of the four block lists of one comparison; the scope-link lists are
		/// exposed as move results.
		/// </summary>
		public class CompareCompletedResult {
			public CompareCompletedResult(IComparedBlocks sourceResults, IComparedBlocks targetResults,
											IComparedBlocks sourceScopeLinks, IComparedBlocks targetScopeLinks) {
				this.sourceResults = sourceResults;
				this.targetResults = targetResults;
				this.sourceScopeLinks = sourceScopeLinks;
				this.targetScopeLinks = targetScopeLinks;
			}

			private readonly IComparedBlocks sourceResults;
			public IComparedBlocks SourceResults {
				get { return sourceResults; }
			}

			private readonly IComparedBlocks targetResults;
			public IComparedBlocks TargetResults {
				get { return targetResults; }
			}

			private readonly IComparedBlocks sourceScopeLinks;
			public IComparedBlocks SourceMoveResults {
				get { return sourceScopeLinks; }
			}

			private readonly IComparedBlocks targetScopeLinks;
			public IComparedBlocks TargetMoveResults {
				get { return targetScopeLinks; }
			}
		}

		/// <summary>
		/// Wraps the compared pair, so the pair can be matched against the manager's queues and
		/// result cache.
		/// </summary>
		public class CompareCompletedEventArgs : EventArgs {
			private readonly UnitsPair unitsPair;

			public CompareCompletedEventArgs(CompareUnit sourceUnit, CompareUnit targetUnit) {
				unitsPair = new UnitsPair(sourceUnit, targetUnit);
			}

			public CompareUnit SourceUnit {
				get { return unitsPair.FirstUnit; }
			}

			public CompareUnit TargetUnit {
				get { return unitsPair.SecondUnit; }
			}

			public UnitsPair UnitsPair {
				get { return unitsPair; }
			}
		}

		/// <summary>
		/// Queues unit pairs and runs one comparison at a time on a low-priority background STA
		/// thread. New pairs wait in a suspension pool, move to the run queue after 500 ms without
		/// new requests or on resume, and finished results are cached per pair and reported on the
		/// UI thread.
		/// </summary>
		protected class TextComparerManager : IDisposable {

			private readonly TextCompareControl compareControl;

			private readonly TextComparer textComparer;
			
			/// <summary>
			/// Pairs ready to run, in order and without duplicates.
			/// </summary>
			private readonly Queue<UnitsPair> unitsPairsPool;
			private Thread comparisonThread;
			/// <summary>
			/// Pair being compared, or UnitsPair.Empty; the worker reads it under threadSync.
			/// </summary>
			private UnitsPair threadUnitsPair;
			private readonly Dictionary<UnitsPair, CompareCompletedResult> currentResultsDict;

			private readonly object currentResultsSync = new object();
			private readonly object threadSync = new object();
			private readonly object destroyingThreadSync = new object();

			/// <summary>
			/// isActive keeps the worker loop alive until Dispose; comparisonCompleted spans the
			/// time between the worker finishing and the UI thread handling the result;
			/// readyToComparison says the comparer is free for PrepareComparison.
			/// </summary>
			private volatile bool isActive;
			private volatile bool comparisonCompleted;
			private volatile bool readyToComparison;

			/// <summary>
			/// Debounce timer: each Process call restarts it, so a burst of edits leads to one
			/// comparison 500 ms after the last request.
			/// </summary>
			private Timer holdTimer;
			/// <summary>
			/// Newly requested pairs wait here until the timer fires or comparison is resumed.
			/// </summary>
			private Queue<UnitsPair> unitsPairsSuspensionPool;
			private int suspendComparison;

			public TextComparerManager(TextCompareControl compareControl) {
				this.compareControl = compareControl;
				textComparer = compareControl.CreateTextComparer();
				unitsPairsPool = new Queue<UnitsPair>();
				threadUnitsPair = UnitsPair.Empty;
				currentResultsDict = new Dictionary<UnitsPair, CompareCompletedResult>();
				readyToComparison = true;
				isActive = true;
				holdTimer = new Timer();
				holdTimer.Interval = 500;
				holdTimer.Tick += OnHoldTimerTick;
				unitsPairsSuspensionPool = new Queue<UnitsPair>();
				suspendComparison = 0;

				StartComparisonThread();
			}

			private event EventHandler<CompareCompletedEventArgs> compareCompleted;
			public event EventHandler<CompareCompletedEventArgs> CompareCompleted {
				add { compareCompleted += value; }
				remove { compareCompleted -= value; }
			}

			public bool HasComparisons {
				get {
					// Covers every stage: waiting, queued, running and completed but not yet
					// delivered.
					return comparisonCompleted || threadUnitsPair != UnitsPair.Empty ||
					       unitsPairsSuspensionPool.Count > 0 || unitsPairsPool.Count > 0;
				}
			}

			public TextComparer Comparer {
				get { return textComparer; }
			}

			public bool IsSuspendComparison {
				get { return suspendComparison != 0; }
			}

			public void SuspendComparison() {
				suspendComparison++;
			}

			public void ResumeComparison() {
				// When the count returns to zero, waiting pairs are flushed immediately instead of
				// waiting for the timer.
				suspendComparison--;
				if (!IsSuspendComparison) {
					HoldTimerTick();
				}
			}

			/// <summary>
			/// A background thread does not keep the process alive; it runs at lowest priority in
			/// an STA apartment.
			/// </summary>
			private void StartComparisonThread() {
				comparisonThread = new Thread(ProcessComparisonThread);
				comparisonThread.IsBackground = true;
				comparisonThread.Priority = ThreadPriority.Lowest;
				comparisonThread.Name = "CodeCompare comparison thread";
				comparisonThread.SetApartmentState(ApartmentState.STA);
				comparisonThread.Start();
			}

			public bool HasComparison(UnitsPair pair) {
				return threadUnitsPair == pair || unitsPairsPool.Contains(pair);
			}

			/// <summary>
			/// Restarts the debounce: stops the timer, adds the pair once, cancels the worker when
			/// it is busy with a pair that was requested again, and restarts the timer unless
			/// suspended. A failure to start the timer is ignored.
			/// </summary>
			public void Process(UnitsPair newPair) {
				if (holdTimer.Enabled) {
					holdTimer.Stop();
				}

				if (!unitsPairsSuspensionPool.Contains(newPair)) {
					unitsPairsSuspensionPool.Enqueue(newPair);
				}

				if (unitsPairsSuspensionPool.Contains(threadUnitsPair)) {
					CancelCompareThread();
				}

				if (!IsSuspendComparison) {
					try {
						holdTimer.Start();
					} catch (Win32Exception) {
					}
				}
			}

			/// <summary>
			/// Empties every queue, stops the timer and cancels the worker; the cached results are
			/// kept.
			/// </summary>
			public void AbortComparisons() {
				unitsPairsPool.Clear();
				holdTimer.Stop();
				unitsPairsSuspensionPool.Clear();
				lock (threadSync) {
					threadUnitsPair = UnitsPair.Empty;
				}
				CancelCompareThread();
			}

			#region Helper methods

			private void OnHoldTimerTick(object sender, EventArgs e) {
				holdTimer.Stop();
				HoldTimerTick();
			}

			/// <summary>
			/// Moves every waiting pair to the run queue without duplicates, then tries to start
			/// one.
			/// </summary>
			private void HoldTimerTick() {
				while (unitsPairsSuspensionPool.Count != 0) {
					UnitsPair unitsPair = unitsPairsSuspensionPool.Dequeue();
					if (!unitsPairsPool.Contains(unitsPair)) {
						unitsPairsPool.Enqueue(unitsPair);
					}
				}

				RunAnotherComparison();
			}

			/// <summary>
			/// Static, so comparisons from all control instances run one at a time.
			/// </summary>
			private static object staticThreadSync = new object();

			/// <summary>
			/// Worker loop: after the first pass it sleeps 200 ms per iteration. When no pair is
			/// assigned it clears comparisonThread and exits, so RunAnotherComparison starts a new
			/// thread for the next pair. Results and cancellations are handed to the UI thread
			/// through SafeInvoker.
			/// </summary>
			private void ProcessComparisonThread() {
				bool sleep = true;
				while (isActive) {
					bool localSleep = sleep;
					if (!sleep) {
						Thread.Sleep(200);
					}
					sleep = false;
					try {
						bool isPairEmpty;
						lock (threadSync) {
							isPairEmpty = threadUnitsPair == UnitsPair.Empty;
						}

						if (isPairEmpty) {
							lock (destroyingThreadSync) {
								// Rechecked under the destroy lock, which RunAnotherComparison
								// also holds while it tests comparisonThread, so a pair assigned
								// meanwhile is not left without a worker.
								if (threadUnitsPair == UnitsPair.Empty) {
									sleep = localSleep;
									comparisonThread = null; // for indicating about execution end
									readyToComparison = true;
									break;
								}
							}
						}

						// Clears any cancel request left from an earlier pair before comparing.
						ThreadCanceler.ResetCancel();
						if (isActive) {
							bool hasPair;
							lock (threadSync) {
								hasPair = threadUnitsPair != UnitsPair.Empty;
							}

							if (hasPair) {
								lock (staticThreadSync) {
									textComparer.Compare();
								}

								ProcessComparedResults();
							} else {
								ProcessCanceledComparison();
							}
						}
					}
					catch (OperationCanceledException) {
						// A cancelled compare is reported as cancelled; another cancellation
						// during that report is ignored.
						try {
							ProcessCanceledComparison();
						} catch (OperationCanceledException) {
						}
					}
					catch (Exception e) {
						// Other errors are reported synchronously on the UI thread, then the
						// default results set by TextComparer.Compare are delivered as usual;
						// after an out-of-memory error a garbage collection is queued.
						try {
							SafeInvoker.Invoke(compareControl, new MethodInvoker(delegate() {
								ReportComparisonError(e);
								                 }));
							ProcessComparedResults();
							if (e is OutOfMemoryException) {
								SafeInvoker.BeginInvoke(new Action(delegate {
									GC.Collect();
									GC.WaitForPendingFinalizers();
								}), new object[0]);
							}
						} catch (OperationCanceledException) {
						}
					}
				}
			}

			private void ReportComparisonError(Exception exception) {
				if (exception is OutOfMemoryException) {
					// Out-of-memory errors are replaced with a readable message before they are
					// reported.
					exception = new MessageException("There isn't enough memory to perform the comparison.");
				}
				compareControl.OnOperationFailed(exception);
			}

			/// <summary>
			/// Starts the next queued pair on the UI thread. If the worker is busy, it is cancelled
			/// only when its pair was queued again. Editor texts are captured by PrepareComparison
			/// here, before the worker sees the pair.
			/// </summary>
			private void RunAnotherComparison() {
				if (unitsPairsPool.Count > 0) {
					if (threadUnitsPair != UnitsPair.Empty) {
						if (unitsPairsPool.Contains(threadUnitsPair)) {
							CancelCompareThread();
						}

						return;
					}
					
					UnitsPair pair = unitsPairsPool.Dequeue();

					// If the comparer has not been released yet, the pair goes back through
					// Process and waits another hold period.
					if (readyToComparison) {
						textComparer.PrepareComparison(pair.FirstUnit, pair.SecondUnit);
						readyToComparison = false;

						lock (threadSync) {
							threadUnitsPair = pair;
							lock (destroyingThreadSync) {
								if (comparisonThread == null) {
									StartComparisonThread();
								}
							}
						}
					} else {
						Process(pair);
                    }

				}
			}

			/// <summary>
			/// Runs on the UI thread: releases the comparer, starts the next queued pair, then
			/// raises CompareCompleted only when a cached result exists for this pair.
			/// </summary>
			private void CompareThreadCompleted(CompareCompletedEventArgs args) {
				try {
					readyToComparison = true;
					comparisonCompleted = false;
					textComparer.ReleaseComparison();
					RunAnotherComparison();

					if (GetCurrentCompareCompletedResult(args.SourceUnit, args.TargetUnit) != null) {
						if (compareCompleted != null) {
							compareCompleted(this, args);
						}
					}
				}
				catch (Exception ex) {
					compareControl.OnOperationFailed(ex);
				}
			}

			private void ProcessThreadCancel() {
				try {
					readyToComparison = true;
					textComparer.ReleaseComparison();
					RunAnotherComparison();
				}
				catch (Exception ex) {
					compareControl.OnOperationFailed(ex);
				}
			}

			/// <summary>
			/// Signals cancellation to the worker; readyToComparison stays false until the cancel
			/// is handled and the comparer released.
			/// </summary>
			private void CancelCompareThread() {
				lock (destroyingThreadSync) {
					if (comparisonThread != null) {
						ThreadCanceler.CancelThread(comparisonThread);
						readyToComparison = false;
					}
				}
			}

			/// <summary>
			/// After SafeInvoker.WaitHandle, clears the current pair and posts ProcessThreadCancel
			/// to the UI thread, where the comparer is released and the queue advances.
			/// </summary>
			private void ProcessCanceledComparison() {
				SafeInvoker.WaitHandle(compareControl);

				lock (threadSync) {
					threadUnitsPair = UnitsPair.Empty;
					SafeInvoker.BeginInvoke(compareControl, new MethodInvoker(ProcessThreadCancel), null);
				}
			}

			/// <summary>
			/// Caches the result before clearing the pair, and comparisonCompleted keeps
			/// HasComparisons true until the UI thread has handled it.
			/// </summary>
			private void ProcessComparedResults() {
				SafeInvoker.WaitHandle(compareControl);

				UpdateCurrentCompareCompletedResults();
				CompareCompletedEventArgs args = new CompareCompletedEventArgs(threadUnitsPair.FirstUnit, threadUnitsPair.SecondUnit);
				comparisonCompleted = true;

				lock (threadSync) {
					threadUnitsPair = UnitsPair.Empty;
					SafeInvoker.BeginInvoke(compareControl, new CompareCompletedCallback(CompareThreadCompleted), new object[] { args });
				}
			}

			private delegate void CompareCompletedCallback(CompareCompletedEventArgs args);

			public void ClearCurrentCompareCompletedResults() {
				lock (currentResultsSync) {
					currentResultsDict.Clear();
				}
			}

			public CompareCompletedResult GetCurrentCompareCompletedResult(CompareUnit firstUnit, CompareUnit secondUnit) {
				UnitsPair unitsPair = new UnitsPair(firstUnit, secondUnit);
				lock(currentResultsSync)
				{
					CompareCompletedResult result;
					if (currentResultsDict.TryGetValue(unitsPair, out result)) {
						return result;
					}
				}

				return null;
			}

			/// <summary>
			/// Overwrites any earlier result for the same pair.
			/// </summary>
			private void UpdateCurrentCompareCompletedResults() {
				if (threadUnitsPair != UnitsPair.Empty) {
					lock (currentResultsSync) {
						currentResultsDict[threadUnitsPair] = textComparer.CreateCompareCompletedResult();
					}
				}
			}

			#endregion

			#region Implementation of IDisposable

			/// <summary>
			/// The worker leaves its loop after the current iteration, and all queued work is
			/// discarded.
			/// </summary>
			public void Dispose() {
				isActive = false;
				AbortComparisons();
				holdTimer.Tick -= OnHoldTimerTick;
				holdTimer.Dispose();
			}

			#endregion
		}

		/// <summary>
		/// The main class used for text comparison.
		/// </summary>
		protected class TextComparer {

			/// <summary>
			/// Snapshots taken in PrepareComparison, so the worker compares copies instead of
			/// reading the editors.
			/// </summary>
			protected string _sourceText;
			protected string _targetText;
			private readonly TextCompareControl compareControl;

			#region Constructors

			///<summary>
			/// Initializes new instance.
			///</summary>
			public TextComparer(TextCompareControl textCompareControl) {
				compareControl = textCompareControl;
			}

			#endregion

			private IComparedBlocks _sourceResults;
			private IComparedBlocks _targetResults;
			private IComparedBlocks _sourceScopeLinks;
			private IComparedBlocks _targetScopeLinks;

			public void PrepareComparison(CompareUnit sourceUnit, CompareUnit targetUnit) {
				try {
					// Status switches to progress before the texts are read.
					compareControl.ValidateStatus(true);
					_sourceText = sourceUnit.Editor.Text;
					_targetText = targetUnit.Editor.Text;

					OnPrepareCompare(sourceUnit, targetUnit);
				}
				catch (Exception ex) {
					Tracer.WriteException(ex);
					throw;
				}
			}

			public void ReleaseComparison() {
				_sourceText = null;
				_targetText = null;
				OnReleaseCompare();
			}

			public void Compare() {
				try {
					IComparedBlocks sourceResults, targetResults, sourceScopeLinks, targetScopeLinks;
					CompareWorker(_sourceText, _targetText, out sourceResults, out targetResults,
						out sourceScopeLinks, out targetScopeLinks);
					_sourceResults = sourceResults;
					_targetResults = targetResults;
					_sourceScopeLinks = sourceScopeLinks;
					_targetScopeLinks = targetScopeLinks;
				}
				catch (Exception ex) {
					// On any failure other than cancellation, default results sized to both texts'
					// line counts are stored, so the caller still has something to show; the
					// exception is rethrown either way.
					if (!(ex is OperationCanceledException)) {
						int sourceCount = CalcLinesCount(_sourceText);
						int destCount = CalcLinesCount(_targetText);

						SetDefaultResults(sourceCount, destCount);
					}

					throw;
				}
			}

			internal CompareCompletedResult CreateCompareCompletedResult() {
				return CreateCompareCompletedResult(_sourceResults, _targetResults, _sourceScopeLinks, _targetScopeLinks);
			}

			protected virtual void SetDefaultResults(int sourceLineCount, int targetLineCount) {
				_sourceScopeLinks = new ComparedBlocks();
				_targetScopeLinks = new ComparedBlocks();

				CompareEngineUtils.GetDafaultResults(sourceLineCount, targetLineCount, out _sourceResults, out _targetResults);
			}

			protected virtual CompareCompletedResult CreateCompareCompletedResult(IComparedBlocks sourceResults, IComparedBlocks targetResults,
																				   IComparedBlocks sourceMoveResults, IComparedBlocks targetMoveResults) {
				return new CompareCompletedResult(sourceResults, targetResults, sourceMoveResults, targetMoveResults);
			}

			protected virtual void OnPrepareCompare(CompareUnit sourceUnit, CompareUnit targetUnit) {
			}

			protected virtual void OnReleaseCompare() {
			}

			protected virtual void CompareWorker(string sourceText, string targetText, out IComparedBlocks newSourceResults,
				out IComparedBlocks newTargetResults, out IComparedBlocks newSourceScopeLinks, out IComparedBlocks newTargetScopeLinks) {

				// Move results start empty; a null engine yields an empty result set.
				newSourceScopeLinks = new ComparedBlocks();
				newTargetScopeLinks = new ComparedBlocks();

				ITextCompareResults newResults;
				if (compareControl.Engine == null) {
					newResults = new TextCompareResults();
				}
				else {
					newResults = compareControl.Engine.CompareTexts(sourceText, targetText);
				}

				ConvertResults(newResults, out newSourceResults, out newTargetResults);
			}

			/// <summary>
			/// Converts engine output into source and target block lists, then sorts target blocks
			/// by scope, breaking ties by the source position of the same result, so blocks with
			/// equal scopes keep source order.
			/// </summary>
			protected void ConvertResults(ITextCompareResults newResults, out IComparedBlocks newSourceBlocks2, out IComparedBlocks newTargetBlocks2) {

				ComparedBlocks sourceBlocks, targetBlocks;
				CompareEngineUtils.ConvertResults(newResults, true, out sourceBlocks, out targetBlocks);

				// Dictionary.Add throws on a duplicate key, so every source block must carry its
				// own result object.
				Dictionary<IComparedBlockResult, int> resultToSourceIndex = new Dictionary<IComparedBlockResult, int>(sourceBlocks.Count);
				int index = 0;
				foreach (ComparedBlock sourceBlock in sourceBlocks) {
					resultToSourceIndex.Add(sourceBlock.Result, index++);
				}

				targetBlocks.Sort(delegate(IComparedBlock targetBlock1, IComparedBlock targetBlock2) {
					int result = targetBlock1.Scope.CompareTo(targetBlock2.Scope);
					if (result == 0) {
						int index1 = resultToSourceIndex[targetBlock1.Result];
						int index2 = resultToSourceIndex[targetBlock2.Result];
						result = index1.CompareTo(index2);
					}

					return result;
				});

				newSourceBlocks2 = sourceBlocks;
				newTargetBlocks2 = targetBlocks;

				// Adjacent blocks are merged unless an extended engine turns ConcatinateResults
				// off.
				TextCompareEngineEx engine = compareControl.Engine as TextCompareEngineEx;
				if(engine == null || engine.ConcatinateResults)
					ComparedBlocks.CombineResults(ref newSourceBlocks2, ref newTargetBlocks2);

			}

			protected ITextCompareResults ConvertResultsToFlatForm(List<StructureResult> structureResults) {
				TextCompareResults newResults = new TextCompareResults();

				int ptrSequenceNumber = 0;
				foreach (StructureResult structureResult in structureResults) {
					int sourceShift = structureResult.SourceScope.StartLine;
					int targetShift = structureResult.TargetScope.StartLine;
					foreach (TextBlock textBlock in structureResult.Results) {
						textBlock.SetRank(ptrSequenceNumber);
						textBlock.SourceStartLine += sourceShift;
						textBlock.SourceEndLine += sourceShift;
						textBlock.TargetStartLine += targetShift;
						textBlock.TargetEndLine += targetShift;
						newResults.Add(textBlock);
					}
					ptrSequenceNumber++;
				}

				return newResults;
			}

			#region Helpers

			// count the lines in the text
			private int CalcLinesCount(string text) {
				int lineCount = 0;
				LineReader lineReader = new LineReader(text);
				while (lineReader.ReadLine() != null) {
					lineCount++;
				}
				return lineCount;
			}

			#endregion

		}

		#endregion

		#endregion

		#region CompareDrawManager class

		/// <summary>
		/// Batches repaint requests: Refresh queues targets while a bracket is open, and the
		/// outermost EndUpdate flushes them. Each target is refreshed at most once per flush.
		/// </summary>
		public class CompareDrawManager {
			/// <summary>
			/// Win32 message that turns a window's redrawing off (0) and on (1).
			/// </summary>
			private const int WM_SETREDRAW = 0x000B;

			private readonly TextCompareControl compareControl;

			#region Constructors

			public CompareDrawManager(TextCompareControl compareControl) {
				this.compareControl = compareControl;
			}

			#endregion

			#region Items Classes

			#region Base item

			/// <summary>
			/// Equality and hashing go through the wrapped object, so repeated requests for the
			/// same unit or control merge into one dictionary entry.
			/// </summary>
			private abstract class DrawTarget: IComparable<DrawTarget> {
				#region Properties

				public abstract object InternalObject { get; }

				#endregion

				#region Methods

				public abstract void Refresh(bool fullRefresh);

				public override bool Equals(object obj) {
					return (obj as DrawTarget).InternalObject == InternalObject;
				}

				public override int GetHashCode() {
					return InternalObject.GetHashCode();
				}

				/// <summary>
				/// Sort key: false sorts before true, so control targets such as splitters refresh
				/// before unit editors.
				/// </summary>
				public int CompareTo(DrawTarget other) {
					return (this is UnitDrawTarget).CompareTo(other is UnitDrawTarget);
				}

				#endregion
			}

			#endregion

			#region ControlDrawTarget

			private class ControlDrawTarget: DrawTarget {
				private readonly Control hostPanel;

				public ControlDrawTarget(Control hostPanel) {
					this.hostPanel = hostPanel;
				}

				#region Properties

				public override object InternalObject {
					get { return hostPanel; }
				}

				#endregion

				#region Methods

				public override void Refresh(bool fullRefresh) {
					if (hostPanel.Visible) {
						if (fullRefresh) {
							hostPanel.Refresh();
						}
						else {
							hostPanel.Invalidate();
						}
					}
				}

				#endregion
			}

			#endregion

			#region UnitDrawTarget

			private class UnitDrawTarget: DrawTarget {
				private readonly CompareUnit unit;

				public UnitDrawTarget(CompareUnit unit) {
					this.unit = unit;
				}

				#region Properties

				public override object InternalObject {
					get { return unit; }
				}

				#endregion

				#region Methods

				/// <summary>
				/// Units without a visible host panel or an editor are skipped.
				/// </summary>
				public override void Refresh(bool fullRefresh) {
					if (unit.HostPanel != null && unit.HostPanel.Visible) {
						if (unit.Editor != null) {
							unit.Editor.Redraw(fullRefresh);
						}
					}
				}

				#endregion
			}

			#endregion

			#endregion

			#region Fields

			private bool needHandlePaintMessage;
			private int updateCounter;

			#endregion

			#region Methods

			#region Public

			public void BeginUpdate() {
				BeginUpdate(false);
			}

			/// <summary>
			/// With fullRefresh the whole control's redrawing is also switched off until the
			/// outermost EndUpdate.
			/// </summary>
			public void BeginUpdate(bool fullRefresh) {
				updateCounter++;
				if (fullRefresh) {
					RefreshAll();
				}
			}

			/// <summary>
			/// Only the outermost call, with the counter at 1, flushes. Items are drained in rounds
			/// because a refresh may queue more, and an item already refreshed in this flush is
			/// skipped.
			/// </summary>
			public void EndUpdate() {
				try {
					if (updateCounter == 1) {
						Dictionary<DrawTarget, bool> handledHostPanels = new Dictionary<DrawTarget, bool>();

						long ticksDifference = Environment.TickCount - compareControl.GetLastEditTicks();
						// Within one second of the last edit, full refreshes are downgraded to
						// plain invalidations.
						bool fullRefresh = ticksDifference > 1000;

						while (itemsContainer.Count > 0) {
							Dictionary<DrawTarget, bool> tmpItems = itemsContainer;
							itemsContainer = new Dictionary<DrawTarget, bool>();

							List<DrawTarget> sortedItems = new List<DrawTarget>(tmpItems.Keys);
							sortedItems.Sort();
							foreach (DrawTarget item in sortedItems) {
								bool itemFullRefresh = tmpItems[item];
								if (!handledHostPanels.ContainsKey(item)) {
									item.Refresh(fullRefresh && itemFullRefresh);
									handledHostPanels.Add(item, itemFullRefresh);
								}
							}
						}

						// Turns redrawing back on and repaints the whole control if RefreshAll had
						// switched it off.
						if (needHandlePaintMessage) {
							needHandlePaintMessage = false;
							UnsafeNativeMethods.SendMessage(compareControl.Handle, WM_SETREDRAW, 1, 0);
							compareControl.Refresh();
						}
					}
				}
				finally {
					updateCounter--;
				}
			}

			public void Refresh(CompareUnit unit, bool redraw) {
				Refresh(new UnitDrawTarget(unit), redraw);
			}

			public void Refresh(Control control, bool redraw) {
				Refresh(new ControlDrawTarget(control), redraw);
			}

			private class InvalidateTimer {
				public Timer timer;
				public Control control;

				internal void OnTimerTick(object sender, EventArgs e) {
					timer.Stop();
					control.Invalidate();
				}
			}


			/// <summary>
			/// Delays invalidation with one timer per control that is restarted on each call, so
			/// repeated calls within the timeout end in one invalidate. A timeout of 0 or less
			/// invalidates at once and leaves any existing timer stopped.
			/// </summary>
			public void Invalidate(Control control, int timeOut) {
				var invalidateTimer = new InvalidateTimer();
				invalidateTimer.control = control;
				invalidationTimers.TryGetValue(invalidateTimer.control, out invalidateTimer.timer);
				if (invalidateTimer.timer == null) {
					if (timeOut > 0) {
						invalidateTimer.timer = new Timer();
						invalidationTimers.Add(invalidateTimer.control, invalidateTimer.timer);
						invalidateTimer.timer.Tick += new EventHandler(invalidateTimer.OnTimerTick);
					}
				}
				else {
					invalidateTimer.timer.Stop();
				}

				if (timeOut > 0) {
					invalidateTimer.timer.Interval = timeOut;
					try {
						invalidateTimer.timer.Start();
					} catch (Win32Exception) {
					}
				}
				else {
					invalidateTimer.control.Invalidate();
				}
			}

			/// <summary>
			/// Sends WM_SETREDRAW 0 once; needHandlePaintMessage makes further calls no-ops until
			/// EndUpdate turns redrawing back on.
			/// </summary>
			public void RefreshAll() {
				if (!needHandlePaintMessage && compareControl.IsHandleCreated) {
					BeginUpdate();
					try {
						UnsafeNativeMethods.SendMessage(compareControl.Handle, WM_SETREDRAW, 0, 0);
						needHandlePaintMessage = true;
					}
					finally {
						EndUpdate();
					}
				}
			}

			#endregion

			#region Private

			/// <summary>
			/// Merges requests: a target asked for once with redraw and once without keeps redraw.
			/// Its own Begin/End pair flushes at once when no outer bracket is open.
			/// </summary>
			private void Refresh(DrawTarget item, bool redraw) {
				BeginUpdate();
				try {
					bool itemRefreshOption;
					if (itemsContainer.TryGetValue(item, out itemRefreshOption)) {
						redraw |= itemRefreshOption;
					}

					itemsContainer[item] = redraw;
				}
				finally {
					EndUpdate();
				}
			}

			#endregion

			#endregion

			private Dictionary<DrawTarget, bool> itemsContainer = new Dictionary<DrawTarget, bool>();
			private Dictionary<Control, Timer> invalidationTimers = new Dictionary<Control, Timer>();
		}

		#endregion

		#region CompareLayoutManager class

		/// <summary>
		/// Which unit index sits in each panel slot; UnitIndex.None leaves a slot empty. Equality
		/// compares all four slots.
		/// </summary>
		public struct LayoutInfo {
			private UnitIndex leftUnitIndex;
			private UnitIndex centerUnitIndex;
			private UnitIndex rightUnitIndex;
			private UnitIndex bottomUnitIndex;

			public LayoutInfo(UnitIndex leftUnitIndex, UnitIndex centerUnitIndex, UnitIndex rightUnitIndex, UnitIndex bottomUnitIndex) {
				this.leftUnitIndex = leftUnitIndex;
				this.centerUnitIndex = centerUnitIndex;
				this.rightUnitIndex = rightUnitIndex;
				this.bottomUnitIndex = bottomUnitIndex;
			}

			public UnitIndex LeftUnitIndex {
				get { return leftUnitIndex; }
				set { leftUnitIndex = value; }
			}

			public UnitIndex CenterUnitIndex {
				get { return centerUnitIndex; }
				set { centerUnitIndex = value; }
			}

			public UnitIndex RightUnitIndex {
				get { return rightUnitIndex; }
				set { rightUnitIndex = value; }
			}

			public UnitIndex BottomUnitIndex {
				get { return bottomUnitIndex; }
				set { bottomUnitIndex = value; }
			}

			public static bool operator ==(LayoutInfo first, LayoutInfo second) {
				return first.Equals(second);
			}

			public static bool operator !=(LayoutInfo first, LayoutInfo second) {
				return !(first == second);
			}

			public override bool Equals(object obj) {
				LayoutInfo secondLayout = (LayoutInfo)obj;
				return secondLayout.LeftUnitIndex == LeftUnitIndex && secondLayout.RightUnitIndex == RightUnitIndex
					   && secondLayout.CenterUnitIndex == CenterUnitIndex && secondLayout.BottomUnitIndex == BottomUnitIndex;
			}

			public override int GetHashCode() {
				return LeftUnitIndex.GetHashCode() ^ RightUnitIndex.GetHashCode()
					   ^ CenterUnitIndex.GetHashCode() ^ BottomUnitIndex.GetHashCode();
			}
		}

		/// <summary>
		/// Owns the current LayoutInfo and orientation; each effective change raises
		/// LayoutChanging, applies the layout to the splitter panels and raises LayoutChanged,
		/// which the control uses to clear results and recompare.
		/// </summary>
		public class CompareLayoutManager {

			private readonly TextCompareControl compareControl;

			private LayoutInfo _layoutInfo;
			private bool _useForthUnit;
			private bool _horizontalLayout;

			#region Constructors

			/// <summary>
			/// Initializes new instance.
			/// </summary>
			public CompareLayoutManager(TextCompareControl compareControl) {
				this.compareControl = compareControl;
			}

			#endregion

			#region Events

			public event EventHandler LayoutChanging;
			public event EventHandler LayoutChanged;

			#endregion

			#region Properties

			public LayoutInfo LayoutInfo {
				get { return _layoutInfo; }
				set {
					// Assigning an equal value does nothing, so no events and no recompare follow.
					if (_layoutInfo != value) {
						RaiseLayoutChanging();
						_layoutInfo = value;
						ApplyLayout();
						RaiseLayoutChanged();
					}
				}
			}

			public bool HorizontalLayout {
				get { return _horizontalLayout; }
				set {
					// With a bottom unit in the layout the flag is only stored, because
					// ApplyLayout ignores horizontal orientation in that case.
					if (this.LayoutInfo.BottomUnitIndex != UnitIndex.None) {
						_horizontalLayout = value;
					} else if (value != _horizontalLayout) {
						RaiseLayoutChanging();
						_horizontalLayout = value;
						ApplyLayout();
						RaiseLayoutChanged();
					}
				}
			}

			public bool IsUseForthUnit {
				get { return _useForthUnit; }
				set {
					if (_useForthUnit != value) {
						RaiseLayoutChanging();
						// Whichever slot holds the current center index (Second or Fourth) is
						// switched to the other index before the layout is applied.
						SwitchCenterLayoutUnit((IsUseForthUnit ? UnitIndex.Fourth : UnitIndex.Second), (value ? UnitIndex.Fourth : UnitIndex.Second));
						_useForthUnit = value;
						ApplyLayout();
						RaiseLayoutChanged();
					}
				}
			}

			#endregion

			#region Methods

			/// <summary>
			/// Only the first slot holding the old index is switched, and nothing happens when no
			/// unit exists at that index yet.
			/// </summary>
			private void SwitchCenterLayoutUnit(UnitIndex sourceCenterIndex, UnitIndex destinationCenterIndex) {
				// center unit not yet available
				if (compareControl.UnitsContainer[sourceCenterIndex] == null) {
					return;
				}

				if (LayoutInfo.LeftUnitIndex == sourceCenterIndex) {
					_layoutInfo.LeftUnitIndex = destinationCenterIndex;
				}
				else if (LayoutInfo.RightUnitIndex == sourceCenterIndex) {
					_layoutInfo.RightUnitIndex = destinationCenterIndex;
				}
				else if (LayoutInfo.CenterUnitIndex == sourceCenterIndex) {
					_layoutInfo.CenterUnitIndex = destinationCenterIndex;
				}
				else if (LayoutInfo.BottomUnitIndex == sourceCenterIndex) {
					_layoutInfo.BottomUnitIndex = destinationCenterIndex;
				}
			}

			/// <summary>
			/// Maps layout slots to panels, creates missing units and detaches units left unplaced.
			/// The splitter, control and draw brackets keep everything frozen until the whole
			/// layout is applied.
			/// </summary>
			private void ApplyLayout() {
				MultiSplitContainer multiSplitContainer = compareControl._srcCmpSplitter;
				multiSplitContainer.BeginSplitUpdate();
				compareControl.BeginUpdate();
				compareControl.DrawManager.BeginUpdate(true);
				try {
					UnitIndex leftUnitIndex, centerUnitIndex, rightUnitIndex, topUnitIndex, bottomUnitIndex;
					// Horizontal mode puts the left unit in the top panel and the right unit in
					// the bottom panel.
					bool horizontal = HorizontalLayout && LayoutInfo.BottomUnitIndex == UnitIndex.None;
					if (horizontal) {
						leftUnitIndex = UnitIndex.None;
						centerUnitIndex = LayoutInfo.CenterUnitIndex;
						rightUnitIndex = UnitIndex.None;
						topUnitIndex = LayoutInfo.LeftUnitIndex;
						bottomUnitIndex = LayoutInfo.RightUnitIndex;
					}
					else {
						leftUnitIndex = LayoutInfo.LeftUnitIndex;
						centerUnitIndex = LayoutInfo.CenterUnitIndex;
						rightUnitIndex = LayoutInfo.RightUnitIndex;
						topUnitIndex = UnitIndex.None;
						bottomUnitIndex = LayoutInfo.BottomUnitIndex;
					}
					List<CompareUnit> invisibleUnits = new List<CompareUnit>(compareControl.UnitsContainer);
					EnableUnit(invisibleUnits, multiSplitContainer.LeftPanel, leftUnitIndex, true, !horizontal);
					EnableUnit(invisibleUnits, multiSplitContainer.RightPanel, rightUnitIndex, true, false);
					// The center unit shows its navigation map only when the left or right slot is
					// empty, and keeps it on the left only in vertical mode with no left unit.
					EnableUnit(invisibleUnits, multiSplitContainer.CenterPanel, centerUnitIndex, (rightUnitIndex == UnitIndex.None || leftUnitIndex == UnitIndex.None), !horizontal && leftUnitIndex == UnitIndex.None);
					EnableUnit(invisibleUnits, multiSplitContainer.TopPanel, topUnitIndex, true, false);
					EnableUnit(invisibleUnits, multiSplitContainer.BottomPanel, bottomUnitIndex, true, false);

					// Hides invisible unites 
					foreach (CompareUnit invisibleUnit in invisibleUnits) {
						invisibleUnit.HostPanel = null;
					}

					// The middle row is hidden when left, center and right are all empty;
					// splitters are 40 pixels wide without top or bottom units and 20 otherwise.
					multiSplitContainer.MiddleHostPanel.Visible = leftUnitIndex != UnitIndex.None || centerUnitIndex != UnitIndex.None || rightUnitIndex != UnitIndex.None;
					multiSplitContainer.SplitterWidth = topUnitIndex == UnitIndex.None && bottomUnitIndex == UnitIndex.None ? 40 : 20;
				}
				finally {
					compareControl.DrawManager.EndUpdate();
					compareControl.EndUpdate();
					multiSplitContainer.EndSplitUpdate();
				}
			}

			/// <summary>
			/// Shows or hides one panel, creating its unit on first use, and removes each placed
			/// unit from invisibleUnits so the rest can be detached.
			/// </summary>
			private void EnableUnit(List<CompareUnit> invisibleUnits, HostPanel hostPanel, UnitIndex unitIndex,
				bool isFloatingLineNumsVisible, bool isFloatingLineNumsToLeft) {
				hostPanel.Visible = unitIndex != UnitIndex.None;
				if (unitIndex != UnitIndex.None) {
					CompareUnit compareUnit = compareControl.UnitsContainer[unitIndex];
					if (compareUnit == null) {
						compareUnit = compareControl.AddNewUnit(unitIndex, hostPanel);
					}

					compareUnit.HostPanel = hostPanel;
					compareUnit.IsNavigateMapVisible = isFloatingLineNumsVisible;
					compareUnit.IsNavigateMapInLeft = isFloatingLineNumsToLeft;
					compareUnit.IsVerticalScrollBarInLeft = isFloatingLineNumsToLeft;
					invisibleUnits.Remove(compareUnit);
				}
			}

			private void RaiseLayoutChanging() {
				if (LayoutChanging != null) {
					LayoutChanging(this, EventArgs.Empty);
				}
			}

			private void RaiseLayoutChanged() {
				if (LayoutChanged != null) {
					LayoutChanged(this, EventArgs.Empty);
				}
			}

			#endregion

		}

		#endregion

		#region ContentSyncer class

		/// <summary>
		/// Applies merges between neighbouring units by editing the destination text, then patches
		/// the cached block results so the display stays consistent until the next comparison
		/// arrives.
		/// </summary>
		internal sealed class ContentSyncer : ISyncRenderer
		{

			readonly TextCompareControl tc;

			#region Constructors

			///<summary>
			/// Initializes new instance.
			///</summary>
			public ContentSyncer(TextCompareControl tc)
			{
				this.tc = tc;
			}
			#endregion

			public void ApplySync(CompareUnit emitterUnit, bool toNextUnit, IComparedBlockResult result, SyncMode syncMode, bool activateDestination)
			{
				if (emitterUnit == null)
				{
					throw new ArgumentNullException("emitterUnit");
				}

				CompareUnit destinationUnit = tc.UnitsMapping.GetDestinationUnit(emitterUnit, toNextUnit);
				
				// The Selection bit is split off; the remaining value names the operation.
				bool isSelection = (syncMode & SyncMode.Selection) != 0;
				syncMode &= ~SyncMode.Selection;

				// For Remove the roles swap: the neighbour becomes the emitter and the given unit
				// the destination, so the block is deleted from the given unit. Without a block
				// and without a neighbour on the requested side, the other side is used.
				if (syncMode == SyncMode.Remove)
				{
					if (result == null && destinationUnit == null)
					{
						toNextUnit = !toNextUnit;
					}

					destinationUnit = tc.UnitsMapping.GetDestinationUnit(emitterUnit, toNextUnit);
					CompareUnit compareUnit = emitterUnit;
					emitterUnit = destinationUnit;
					destinationUnit = compareUnit;
				}

				if (destinationUnit == null)
				{
					return;
				}

				if (isSelection)
				{
					SyncSelection(emitterUnit, destinationUnit, syncMode, activateDestination);
				}
				else
				{
					// Without an explicit result, the block at the caret is used, read from the
					// results facing the requested side.
					if (result == null)
					{
						if (syncMode == SyncMode.Remove)
						{
							result = GetCurrentBlockResult(destinationUnit, toNextUnit);
						}
						else
						{
							result = GetCurrentBlockResult(emitterUnit, toNextUnit);
						}
					}

					if (result != null)
					{
						SyncResult(emitterUnit, destinationUnit, result, syncMode, activateDestination);
					}
				}
			}

			/// <summary>
			/// Replaces the neighbour's whole text with the emitter's.
			/// </summary>
			public void ClearSync(CompareUnit emitterUnit, bool toTheRight)
			{
				CompareUnit destinationUnit = tc.UnitsMapping.GetDestinationUnit(emitterUnit, toTheRight);

				if (emitterUnit == null || destinationUnit == null)
				{
					return;
				}

				// get left and right results from each unit
				ResultsContainer emitterResultsContainer;
				ResultsContainer destinationResultsContainer;
				ResultsContainer secondDestinationResultsContainer;
				GetResultsContainers(emitterUnit, destinationUnit, out emitterResultsContainer,
					out destinationResultsContainer, out secondDestinationResultsContainer);

				// The emitter's and the destination's facing containers are the two that
				// LeftToRightSync resets to one identical block.
				LeftToRightSync(emitterUnit, destinationUnit, emitterResultsContainer, destinationResultsContainer, true);
			}

			#region Helper private methods

			/// <summary>
			/// Replaces the whole text of the destination <see cref="CompareUnit"/> with the text of the emitter
			/// and marks the texts as identical.
			/// </summary>
			/// <param name="emitterUnit">Emitter <see cref="CompareUnit"/>.</param>
			/// <param name="destinationUnit">Destination <see cref="CompareUnit"/>.</param>
			/// <param name="destinationResultsContainer">The first <see cref="ResultsContainer"/> to reset.</param>
			/// <param name="secondDestinationResultsContainer">The second <see cref="ResultsContainer"/> to reset.</param>
			/// <param name="activateDestinationUnit">Indicate whether the destination unit should be activated.</param>
			private void LeftToRightSync(CompareUnit emitterUnit, CompareUnit destinationUnit, ResultsContainer destinationResultsContainer,
										 ResultsContainer secondDestinationResultsContainer, bool activateDestinationUnit)
			{
				// replace the text
				if (!destinationUnit.Editor.ReplaceText(new Point(0, 0),
					new Point(destinationUnit.Editor.GetLineLength(destinationUnit.Editor.LinesCount - 1), destinationUnit.Editor.LinesCount - 1),
					emitterUnit.Editor.Text))
				{
					// If the editor refuses the replacement, the results stay unchanged.
					return;
				}

				// Both containers get one identical block over the emitter's line count, sharing
				// one result, so the texts show as equal until recompared.
				destinationResultsContainer.Clear();
				secondDestinationResultsContainer.Clear();

				ComparedBlockResult identicalResult = new ComparedBlockResult(ComparisonState.Identical);
				BlockScope textEditScope = new BlockScope(0, emitterUnit.Editor.LinesCount);
				destinationResultsContainer.Results.Add(new ComparedBlock(textEditScope, identicalResult));
				secondDestinationResultsContainer.Results.Add(new ComparedBlock(textEditScope, identicalResult));

				emitterUnit.Editor.ResetSelection();
				if (activateDestinationUnit)
				{
					destinationUnit.GoTo(emitterUnit.Editor.CaretPosition.Y);
				}
			}

			/// <summary>
			/// Merges the selected lines. Remove deletes the destination's selection; insert modes
			/// copy the differing blocks under the source selection; None replaces each differing
			/// block under the selection, or the whole text when everything is selected.
			/// </summary>
			private void SyncSelection(CompareUnit sourceUnit, CompareUnit destinationUnit, SyncMode syncMode, bool activateDestination)
			{
				syncMode &= ~SyncMode.Selection;

				int firstLine, lastLine;
				if (syncMode == SyncMode.Remove)
				{
					SelectionHelper.GetSelectedLineRange(destinationUnit, out firstLine, out lastLine);
				}
				else
				{
					SelectionHelper.GetSelectedLineRange(sourceUnit, out firstLine, out lastLine);
				}

				// -1 from the selection helper means there is no usable selection.
				if (firstLine == -1 || lastLine == -1)
				{
					return;
				}

				ResultsContainer emitterResultsContainer, destinationResultsContainer, secondDestinationResultsContainer;
				GetResultsContainers(sourceUnit, destinationUnit, out emitterResultsContainer,
					out destinationResultsContainer, out secondDestinationResultsContainer);

				List<IComparedBlock> results = null;

				if (syncMode != SyncMode.None)
				{
					IBlockScope destinationBlockScope, emitterBlockScope;
					int firstLineCountOdds;
					int lineCountOdds;

					if (syncMode == SyncMode.Remove)
					{
						emitterBlockScope = new BlockScope(firstLine, lastLine);
						destinationBlockScope = BlockScope.Empty;
					}
					else
					{
						results = GetResultsBySelection(emitterResultsContainer, firstLine, lastLine, syncMode == SyncMode.InsertBefore);
						if (results.Count == 0)
						{
							return;
						}

						IComparedBlock firstResult = results[0];
						IComparedBlock lastResult = results[results.Count - 1];
						destinationBlockScope = new BlockScope(Math.Max(firstLine, firstResult.Scope.StartLine),
							Math.Min(lastLine + 1, lastResult.Scope.EndLine));
						if (syncMode == SyncMode.InsertBefore)
						{
							IComparedBlock block = destinationResultsContainer.Results.GetBlockByResult(firstResult.Result);
							if (block == null)
							{
								return;
							}

							// Insert-before targets an empty range at the start of the partner
							// block in the destination, and insert-after one at its end.
							emitterBlockScope = new BlockScope(block.Scope.StartLine, block.Scope.StartLine);
						}
						else if (syncMode == SyncMode.InsertAfter)
						{
							IComparedBlock block = destinationResultsContainer.Results.GetBlockByResult(lastResult.Result);
							if (block == null)
							{
								return;
							}

							emitterBlockScope = new BlockScope(block.Scope.EndLine, block.Scope.EndLine);
						}
						else
						{
							return;
						}
					}

					GetLinesCountOdds(destinationBlockScope, emitterBlockScope, out firstLineCountOdds,
							out lineCountOdds);

					if (RecalcTheTextInTheSelectedFragment(sourceUnit, destinationUnit, destinationBlockScope,
						emitterBlockScope, syncMode, activateDestination))
					{
						ModifyResults(destinationResultsContainer, secondDestinationResultsContainer,
							firstLineCountOdds, lineCountOdds);
					}
				}
				else  
				{
					// None mode replaces each differing block separately under one undo step named
					// "Replace Selected", with comparison suspended and painting frozen; a full
					// selection copies the whole text instead.
					bool fillLines = SelectionHelper.IsWholeTextSelected(sourceUnit);

					results = GetResultsBySelection(emitterResultsContainer, firstLine, lastLine, null);
					// With no replaceable block and no full selection, only the selection is
					// cleared.
					if (results.Count == 0 && !fillLines)
					{
						sourceUnit.Editor.ResetSelection();
						return;
					}

					tc.SuspendComparison();
					tc.DrawManager.BeginUpdate(true);

					destinationUnit.Editor.StartCompoundAction(@"Replace Selected");
					try
					{
						if (fillLines)
						{
							LeftToRightSync(sourceUnit, destinationUnit, emitterResultsContainer, destinationResultsContainer, activateDestination);
						}
						else
						{
							if (results.Count > 0)
							{
								foreach (IComparedBlock result in results)
								{
									SyncResult(sourceUnit, destinationUnit, result.Result, SyncMode.Replace, activateDestination);
								}
							}
							sourceUnit.Editor.ResetSelection();
						}
					}
					finally
					{
						destinationUnit.Editor.FinishCompoundAction();
						tc.DrawManager.EndUpdate();
						tc.ResumeComparison();
					}
				}
			}

			/// <summary>
			/// Picks the emitter's container facing the destination, the destination's container
			/// facing the emitter, and the destination's other container, which also needs line
			/// shifts after an edit.
			/// </summary>
			private void GetResultsContainers(CompareUnit emitterUnit, CompareUnit destinationUnit, 
				out ResultsContainer emitterResultsContainer, out ResultsContainer destinationResultsContainer,
				out ResultsContainer secondDestinationResultsContainer)
			{
				// get left and right results from each unit
				bool isEmitterToTheRight;
				bool isDestinationToTheRight;
				tc.UnitsMapping.GetDirection(emitterUnit, destinationUnit, out isEmitterToTheRight, out isDestinationToTheRight);
				emitterResultsContainer = isEmitterToTheRight ? emitterUnit.RightResultsContainer : emitterUnit.LeftResultsContainer;
				if (isDestinationToTheRight)
				{
					destinationResultsContainer = destinationUnit.RightResultsContainer;
					secondDestinationResultsContainer = destinationUnit.LeftResultsContainer;
				}
				else
				{
					destinationResultsContainer = destinationUnit.LeftResultsContainer;
					secondDestinationResultsContainer = destinationUnit.RightResultsContainer;
				}
			}

			private void GetLinesCountOdds(IBlockScope emitterBlockScope, IBlockScope destinationBlockScope,
				out int firstLineCountOdds, out int lineCountOdds) {

				firstLineCountOdds = destinationBlockScope.EndLine;
				lineCountOdds = emitterBlockScope.EndLine - emitterBlockScope.StartLine -
						   (destinationBlockScope.EndLine - destinationBlockScope.StartLine);

				firstLineCountOdds = firstLineCountOdds + lineCountOdds;
			}

			/// <summary>
			/// Shifts the block results and move results in both destination containers by the
			/// delta from that position.
			/// </summary>
			private void ModifyResults(ResultsContainer destinationResultsContainer,
											   ResultsContainer secondDestinationResultsContainer, int caretLine, int lineCountOdds)
			{
				destinationResultsContainer.Results.ModifyBlocks(caretLine, lineCountOdds);
				destinationResultsContainer.MoveResults.ModifyBlocks(caretLine, lineCountOdds);

				secondDestinationResultsContainer.Results.ModifyBlocks(caretLine, lineCountOdds);
				secondDestinationResultsContainer.MoveResults.ModifyBlocks(caretLine, lineCountOdds);
			}


			/// <summary>
			/// Collects the blocks between the selection's first and last lines that hold
			/// replaceable differences. For insert modes with none found, the first (insert-before)
			/// or last block is used as an anchor; null disables this fallback.
			/// </summary>
			private List<IComparedBlock> GetResultsBySelection(ResultsContainer destinationResultsContainer, int firstLine, int lastLine, bool? takeIdenticalAtStart)
			{
				int firstResultIndex = destinationResultsContainer.Results.GetBlockIndexByLine(firstLine);
				int lastResultIndex = destinationResultsContainer.Results.GetBlockIndexByLine(lastLine);
				List<IComparedBlock> results = new List<IComparedBlock>();
				if (lastResultIndex >= firstResultIndex)
				{
					for (int i = firstResultIndex; i <= lastResultIndex; i++)
					{
						IComparedBlock result = destinationResultsContainer.Results[i];
						if (IsResultCanBeReplaced(result.Result))
						{
							results.Add(result);
						}
					}

					if (takeIdenticalAtStart != null && results.Count == 0)
					{
						results.Add(destinationResultsContainer.Results[(bool)takeIdenticalAtStart ? firstResultIndex : lastResultIndex]);
					}
				}
				return results;
			}

			/// <summary>
			/// Merges one block: finds its partner in the destination, skips missing or identical
			/// partners, writes the text and, for SyncMode.None, marks both blocks identical with a
			/// new shared result before shifting later blocks. Modification tracking on the
			/// destination is suppressed meanwhile.
			/// </summary>
			private void SyncResult(CompareUnit emitterUnit, CompareUnit destinationUnit, IComparedBlockResult blockResult,
				SyncMode syncMode, bool activateDestination)
			{
				ResultsContainer emitterResultsContainer, destinationResultsContainer, secondDestinationResultsContainer;
				GetResultsContainers(emitterUnit, destinationUnit, out emitterResultsContainer,
					out destinationResultsContainer, out secondDestinationResultsContainer);
				IComparedBlocks destinationResults = destinationResultsContainer.Results;

				IComparedBlock destinationBlock = destinationResults.GetBlockByResult(blockResult);

				if (destinationBlock == null || destinationBlock.Result.State == ComparisonState.Identical)
				{
					return;
				}

				destinationUnit.SetModificationSuppressed(true);
				try
				{
					IBlockScope emitterBlockScope;
                    IComparedBlock emitterBlock = null;

					IBlockScope destinationBlockScope = destinationBlock.Scope;
					if (syncMode != SyncMode.Remove)
					{
						if (syncMode == SyncMode.InsertBefore)
						{
							// Insert modes shrink the destination range to an empty point at the
							// block start or end, so text is inserted rather than replaced.
							destinationBlockScope = new BlockScope(destinationBlockScope.StartLine, destinationBlockScope.StartLine);
						}
						else if (syncMode == SyncMode.InsertAfter)
						{
							destinationBlockScope = new BlockScope(destinationBlockScope.EndLine, destinationBlockScope.EndLine);
						}

						emitterBlock = emitterResultsContainer.Results.GetBlockByResult(blockResult);
						emitterBlockScope = emitterBlock.Scope;
					}
					else
					{
						emitterBlockScope = BlockScope.Empty;
					}

					int firstLineCountOdds;
					int lineCountOdds;
					GetLinesCountOdds(emitterBlockScope, destinationBlockScope, out firstLineCountOdds, out lineCountOdds);

					if (RecalcTheTextInTheSelectedFragment(sourceUnit: emitterUnit, destinationUnit: destinationUnit, emitterBlockScope: emitterBlockScope,
						destinationBlockScope: destinationBlockScope, syncMode: syncMode, activateDestination: activateDestination) == true)
					{
						if (syncMode == SyncMode.None)
						{
							ComparedBlockResult newBlockResult = new ComparedBlockResult(ComparisonState.Identical);
							SetNewResults(emitterResultsContainer.Results, emitterBlock, newBlockResult);
							SetNewResults(destinationResults, destinationBlock, newBlockResult);
							emitterUnit.InvalidateNavigation();
							destinationUnit.InvalidateNavigation();
						}
						ModifyResults(destinationResultsContainer, secondDestinationResultsContainer, firstLineCountOdds, lineCountOdds);
					}
				}
				finally
				{
					destinationUnit.SetModificationSuppressed(false);
				}
			}

			/// <summary>
			/// Resets the per-symbol states of a modified block to identical, then replaces the
			/// block in place with a plain block carrying the new result.
			/// </summary>
			private void SetNewResults(IComparedBlocks blocks, IComparedBlock block, ComparedBlockResult identicalResult)
			{
				if (block is ModifiedComparedBlock)
				{
					ModifiedComparedBlock modifiedBlock = block as ModifiedComparedBlock;
					for (int i = block.Scope.StartLine; i < block.Scope.EndLine; i++)
					{
						for (int j = modifiedBlock.GetSymbolStates().GetRowLength(i), columnIndex = 0; columnIndex < j; columnIndex++)
						{
							modifiedBlock.GetSymbolStates().SetState(i, columnIndex, ComparisonState.Identical);
						}
					}
				}
				IComparedBlock newBlock = new ComparedBlock(block.Scope, identicalResult);
                blocks[blocks.IndexOf(block)] = newBlock;
			}

			/// <summary>
			/// Newline style detected from the first line; null for an editor without lines.
			/// </summary>
			private string GetFileNewLine(ITextEditor module)
			{
				if (module.LinesCount == 0)
				{
					return null;
				}

				return EncodingHelper.GetNewLine(GetTextByRange(module, 0, 1), false);
			}

			/// <summary>
			/// Writes emitter lines into the destination range. It converts newlines to the
			/// destination's style, adds or trims a trailing newline when only one range reaches
			/// its file's end, and then appends, replaces to the end, or replaces the range. The
			/// caret moves to the range start; the return value says whether the editor accepted
			/// the change.
			/// </summary>
			private bool RecalcTheTextInTheSelectedFragment(CompareUnit sourceUnit, CompareUnit destinationUnit, IBlockScope emitterBlockScope, IBlockScope destinationBlockScope,
															SyncMode syncMode, bool activateDestination)
			{
				ITextEditor emitterEditor = sourceUnit.Editor;
				ITextEditor destinationEditor = destinationUnit.Editor;

				int emitterLine = emitterEditor.LinesCount - 1;
				int destinationLine = destinationEditor.LinesCount - 1;

				string emitterText = "";
				if (syncMode == SyncMode.Remove)
				{
					// Removing an empty range changes nothing and is reported as success.
					if (destinationBlockScope.IsEmpty)
					{
						return true;
					}

					emitterBlockScope = BlockScope.Empty;
				}
				else if (!emitterBlockScope.IsEmpty)
				{
					emitterText = GetTextByRange(emitterEditor, emitterBlockScope.StartLine,
						emitterBlockScope.EndLine);
				}

				string newLine = "\r\n";

				string destinationNewLine = GetFileNewLine(destinationEditor);
				string emitterNewLine = GetFileNewLine(emitterEditor);

				if (destinationNewLine != null)
				{
					newLine = destinationNewLine;
					if (emitterNewLine != null)
					{
						// Every newline form is converted to \r and then to the destination's;
						// with a CRLF destination, "a\nb" becomes "a\r\nb".
						if (emitterNewLine != destinationNewLine)
						{
							emitterText = emitterText.Replace("\r\n", "\r");
							emitterText = emitterText.Replace("\n", "\r");
							emitterText = emitterText.Replace("\r", destinationNewLine);
						}
					}
				}
				else if (emitterNewLine != null)
				{
					newLine = emitterNewLine;
				}

				// Insert modes combine the emitter text and the existing destination text into one
				// replacement: after puts the destination text first, before puts the emitter text
				// first, adding a newline where a piece ended at its file's end.
				if ((syncMode == SyncMode.InsertAfter || syncMode == SyncMode.InsertBefore) && !destinationBlockScope.IsEmpty)
				{
					if (emitterBlockScope.IsEmpty)
					{
						return true;
					}

					string destinationText = GetTextByRange(destinationEditor, destinationBlockScope.StartLine,
						destinationBlockScope.EndLine);
					string resultingText, remainingText;
					if (syncMode == SyncMode.InsertAfter)
					{
						resultingText = destinationText;
						remainingText = emitterText;

						if (destinationBlockScope.EndLine > destinationLine)
						{
							resultingText += newLine;
						}
						else if (emitterBlockScope.EndLine > emitterLine)
						{
							remainingText += newLine;
						}
					}
					else
					{
						resultingText = emitterText;
						if (emitterBlockScope.EndLine > emitterLine)
						{
							resultingText += newLine;
						}

						remainingText = destinationText;
					}
					emitterText = resultingText + remainingText;
				}
				else if (emitterBlockScope.EndLine > emitterLine && destinationBlockScope.EndLine <= destinationLine)
				{
					emitterText += newLine;
				}

				// cut the lines end
				if (destinationBlockScope.EndLine > destinationLine &&
					emitterBlockScope.EndLine <= emitterLine && emitterText.Length > 0)
				{
					// When the destination range reaches the end of its file but the emitter text
					// does not, one trailing \r, \n or \r\n is dropped, so no extra empty line
					// appears at the end.
					int substringLength = 0;

					if (emitterText[emitterText.Length - 1] == '\r')
					{
						substringLength = 1;
					}
					else if (emitterText[emitterText.Length - 1] == '\n')
					{
						substringLength = 1;
						if (emitterText.Length > 1 && emitterText[emitterText.Length - 2] == '\r')
						{
							substringLength = 2;
						}
					}

					if (substringLength > 0)
					{
						emitterText = emitterText.Substring(0, emitterText.Length - substringLength);
					}
				}

				// BeginUpdate(true) suppresses scroll sync during the edit, and the pending scroll
				// unit is cleared when it finishes.
				tc.BeginUpdate(true);
				try
				{
					bool retResult = false;
					// A range starting past the last line is appended after a newline.
					if (destinationBlockScope.StartLine > destinationLine)
					{
						retResult = destinationEditor.AppendText(newLine + emitterText);
					}
					else if (destinationBlockScope.EndLine > destinationLine)
					{
						// An empty emitter range replacing up to the file's end starts at the end
						// of the previous line, so the newline before the removed lines is removed
						// too.
						if (emitterBlockScope.StartLine == emitterBlockScope.EndLine && destinationBlockScope.StartLine > 0)
						{
							destinationBlockScope = new BlockScope(destinationBlockScope.StartLine - 1, destinationBlockScope.EndLine);
							retResult = destinationEditor.ReplaceText(new Point(destinationEditor.GetLineLength(destinationBlockScope.StartLine), destinationBlockScope.StartLine),
								new Point(destinationEditor.GetLineLength(destinationLine), destinationLine), emitterText);
						}
						else
						{
							retResult = destinationEditor.ReplaceText(new Point(0, destinationBlockScope.StartLine),
								new Point(destinationEditor.GetLineLength(destinationLine), destinationLine), emitterText);
						}
					}
					else
					{
						retResult = destinationEditor.ReplaceText(new Point(0, destinationBlockScope.StartLine),
							new Point(0, destinationBlockScope.EndLine), emitterText);
					}
					destinationEditor.CaretPosition = new Point(0, destinationBlockScope.StartLine);

					if (activateDestination && tc.ActiveUnit.Editor != destinationEditor)
					{
						destinationUnit.Activate();
					}

					return retResult;
				}
				finally
				{
					tc.SetPendingScrollUnit(null);
					tc.EndUpdate();
				}
			}

			/// <summary>
			/// Returns the result at the caret from the container facing the chosen side,
			/// preferring an empty block that starts on the caret line.
			/// </summary>
			private IComparedBlockResult GetCurrentBlockResult(CompareUnit unit, bool toTheRight)
			{
				IComparedBlock block = tc.FindBlockAtLine(toTheRight ? unit.RightResultsContainer.Results : 
					unit.LeftResultsContainer.Results, unit.Editor.CaretPosition.Y, true);
				if (block == null)
				{
					return null;
				}

				return block.Result;
			}

			/// <summary>
			/// Mismatch, EndOfLineMismatch and OmittedLine blocks can be merged; identical ones
			/// cannot.
			/// </summary>
			private bool IsResultCanBeReplaced(IComparedBlockResult result)
			{
				return result.State == ComparisonState.Mismatch || result.State == ComparisonState.EndOfLineMismatch ||
					   result.State == ComparisonState.OmittedLine;
			}

			private string GetTextByRange(ITextEditor editor, int startLine, int endLine)
			{
				TextSpan textSpan;
				if (endLine == editor.LinesCount)
				{
					textSpan = new TextSpan(0, startLine, editor.GetLineLength(endLine - 1), endLine - 1);
				}
				else
				{
					textSpan = new TextSpan(0, startLine, 0, endLine);
				}

				return editor.GetSpanText(textSpan);
			}

			#endregion
		}

		#endregion

		/// <summary>
		/// Callback state for VisitVisibleBlocks: for each non-identical block it records the
		/// center Y, fills mismatch bands at the splitter edge and draws border lines; other states
		/// collapse to a single line at their center.
		/// </summary>
		private sealed class BlockConnectorPainter {
			public CompareUnit sourceUnit;
			public Dictionary<IComparedBlockResult, int> sourceCoords;
			public Graphics graphics;
			public int leftX;
			public int rightX;
			public int centerX;
			public DoubleBufferedSplitter splitter;
			public TextCompareControl owner;

			internal void PaintBlock(IComparedBlock block, BlockCoords coords) {
				if (block.Result.State != ComparisonState.Identical) {
					int sourceYCurrentBlockTop = owner.GetDiffDrawYCoordForEditor(splitter, sourceUnit, coords.Y1);
					int sourceYCurrentBlockBottom = owner.GetDiffDrawYCoordForEditor(splitter, sourceUnit, coords.Y2);
					int sourceCenter = sourceYCurrentBlockTop + (sourceYCurrentBlockBottom - sourceYCurrentBlockTop)/2;
					bool fourLines = block.Result.State == ComparisonState.Mismatch ||
									 block.Result.State == ComparisonState.EndOfLineMismatch;
					// Only Mismatch, EndOfLineMismatch and OmittedLine keep their height; any
					// other non-identical state is drawn as a single line.
					if (!fourLines && block.Result.State != ComparisonState.OmittedLine) {
						sourceYCurrentBlockTop = sourceYCurrentBlockBottom = sourceCenter;
					}
					// Dictionary.Add requires each result to appear in at most one visible block
					// on this side.
					sourceCoords.Add(block.Result, sourceCenter);

					Pen borderPen = block.Result.IsConflicted
					                         ? GdiPlusDiffPalette.Instance.ConflictBorderPen
					                         : GdiPlusDiffPalette.Instance.BorderPen;
					if (sourceYCurrentBlockTop != sourceYCurrentBlockBottom) {
						if (fourLines) {
							Brush brush = GdiPlusDiffPalette.Instance.GetBlockBrush(block.Result.State, owner.ActiveResults.Contains(block.Result), false, true);
							DrawHelper.SafeFillRectangle(graphics, brush, leftX, sourceYCurrentBlockTop, rightX - leftX + 1,
							                         sourceYCurrentBlockBottom - sourceYCurrentBlockTop);
						}
						if (!fourLines || block.Result.IsConflicted) {
							DrawHelper.SafeDrawLine(graphics, borderPen, leftX, sourceYCurrentBlockBottom, rightX, sourceYCurrentBlockBottom);
							DrawHelper.SafeDrawLine(graphics, borderPen, centerX, sourceYCurrentBlockTop, centerX, sourceYCurrentBlockBottom);
						}
					}
					// A top border is drawn for thin markers, conflicts and empty blocks; filled
					// mismatch bands get none.
					if (!fourLines || block.Result.IsConflicted || block.Scope.IsEmpty) {
						DrawHelper.SafeDrawLine(graphics, borderPen, leftX, sourceYCurrentBlockTop, rightX, sourceYCurrentBlockTop);
					}
				}
			}
		}
	}

	#endregion
}
