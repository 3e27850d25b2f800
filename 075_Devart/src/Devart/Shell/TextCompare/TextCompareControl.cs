/*
 * Hosts side-by-side text comparison panes. A layout controller places compare units into split
 * panels, and each text or editor change queues the unit with its neighbours for comparison. A
 * background worker compares copies of the texts and hands cached results back on the UI thread,
 * where they are stored in each unit's left and right result containers and, in three-pane
 * layouts, marked for conflicts. Splitters between panes paint brackets and connector lines
 * between matching blocks. Scrolling in one pane is carried to its neighbours by aligning matching
 * blocks, and merge commands copy, insert or remove blocks through the synchronizer. Redraws are
 * batched by counter-based scopes that flush queued refreshes only when the outermost scope
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Devart.IoC;
using Devart.Common;
using Devart.Shell.Compare;
using Devart.Shell.Utils;
using System.Runtime.CompilerServices;
using Devart.Shell.Interfaces;
using Timer = System.Windows.Forms.Timer;

namespace Devart.Shell.TextCompare {
	/// <summary>
	/// Abstract base: subclasses create the concrete units through CreateUnitInstance. Passing
	/// bInitialize false lets a subclass call Initialize itself later.
	/// </summary>
	public abstract class TextCompareControl : FixedControl, IServiceProvider, IStatusProvider {
		/// <summary>
		/// Length in pixels of the angled stub drawn at each linked end of a connector that is not
		/// drawn whole; see the trace in the pair overload of DrawGdiResults.
		/// </summary>
		const float ConnectingLineAngleLength = 20;
		/// <summary>
		/// Width in pixels of the bracket strip along each side of a splitter; connectors run
		/// between the two strips.
		/// </summary>
		const int ScrollBarWidth = 5;

		private readonly IocServiceProvider serviceProvider;
		private readonly ITextCompareEngine engine;
		/// <summary>
		/// Read once from the engine's capability flags. When false, symbol-level options are never
		/// pushed to the engine and SymbolComparison reports ByWord.
		/// </summary>
		private readonly bool bSymbolPrecisionCapable;

		private string status = "Ready";
		private bool bInProgress;

		private ITextSearchProvider activeSearchProvider;

		private ISyncTarget synchronizer;
		private ComparisonWorker comparerManager;
		private RefreshScheduler drawManager;
		private LayoutController layoutManager;

		private MultiSplitContainer splitPanelsContainer;

		private UnitsContainer units;
		private UnitsMapping unitsMapping;

		private CompareUnit activeUnit;

		private TextCompareOptions options;

		/// <summary>
		/// Counts open BeginUpdate scopes; IsInUpdate and EndUpdate read it.
		/// </summary>
		private int nUpdateCount;
		/// <summary>
		/// Counts SuspendUpdateUI calls; RequestUpdateUI is not raised while it is above zero.
		/// </summary>
		private int nUpdateUIDisabled;
		/// <summary>
		/// Set by BeginUpdate(true) and kept until the outermost EndUpdate brings nUpdateCount back
		/// to zero.
		/// </summary>
		private bool bSuppressScrollSync;

		/// <summary>
		/// TickCount of the last text edit. RefreshScheduler.EndDraw repaints synchronously only
		/// when more than 1000 ms have passed since then.
		/// </summary>
		private long lChangeTime;

		private Pen penSeparator;

		private bool showDifferences;

		private StartupController updateDelayer;

		/// <summary>
		/// Exposed as ActiveResults; this class only reads it.
		/// </summary>
		private List<IComparedBlockResult> results;

		public event EventHandler ActiveEditorChanged;
		public event EventHandler RequestUpdateUI;
		public event EventHandler EditorChanged;
		public event EventHandler EditorRemoving;
		public event EventHandler ComparedUnitActivated;
		public event EventHandler LocalOptionsChanged;
		public event EventHandler StatusChanged;

		public TextCompareControl(ITextCompareEngine engine)
			: this(null, engine, true) {
		}

		public TextCompareControl(ITextCompareEngine engine, bool bInitialize)
			: this(null, engine, bInitialize) {
		}

		/// <summary>
		/// A null provider is replaced by a fresh one, so ServiceProvider is never null. The symbol
		/// capability is read before Initialize because SynchronizeEngineOptions, called from
		/// Initialize, checks it.
		/// </summary>
		public TextCompareControl(IocServiceProvider serviceProvider, ITextCompareEngine engine, bool bInitialize) {
			this.serviceProvider = (serviceProvider ?? new IocServiceProvider(null));
			this.engine = engine;
			this.bSymbolPrecisionCapable = ((this.engine.Capabilities & TextCompareEngineCapabilities.SymbolPrecisionCapable) != 0);

			if (bInitialize) {
				Initialize();
			}
		}

		protected abstract CompareUnit CreateUnitInstance(UnitIndex unitIndex, HostPanel hostPanel);

		/// <summary>
		/// Moves the OptionChanged subscription from the old options object to the new one, so only
		/// the current options can trigger recompares.
		/// </summary>
		public TextCompareOptions Options {
			get { return options; }
			protected set {
				if (options != null) {
					options.OptionChanged -= OptionChanged;
				}
				options = value;
				if (options != null) {
					options.OptionChanged += OptionChanged;
				}
			}
		}

		public virtual bool IsVsEditors => false;

		/// <summary>
		/// Falls back to the first visible unit when none is set or the set one is hidden. This
		/// fallback stores the unit without raising ActiveEditorChanged, unlike the setter.
		/// </summary>
		public CompareUnit ActiveUnit {
			get {
				if (activeUnit == null || !UnitsContainer.IsVisibleUnit(activeUnit)) {
					foreach (CompareUnit unit in UnitsContainer.VisibleUnits) {
						activeUnit = unit;
						break;
					}
				}
				return activeUnit;
			}
			internal set {
				if (activeUnit != value) {
					activeUnit = value;
					RaiseActiveUnitChanged();
				}
			}
		}

		public IActionService ActionService {
			get { return ((IocContainer)ServiceProvider).Resolve<IActionService>(); }
		}

		public bool IsPreviousDifferenceAvailable => (ActiveUnit == null) ? false : ActiveUnit.NavigateHelper.GoToNextBlockOnly();

		public bool IsNextDifferenceAvailable => (ActiveUnit == null) ? false : ActiveUnit.NavigateHelper.GoToPreviousBlockOnly();

		public bool IsPreviousConflictAvailable => (ActiveUnit == null) ? false : ActiveUnit.NavigateHelper.GoToNextBlockAndScroll();

		public bool IsNextConflictAvailable => (ActiveUnit == null) ? false : ActiveUnit.NavigateHelper.GoToPreviousBlockAndScroll();


		/// <summary>
		/// In ShouldSynchronizeScroll, holding Shift inverts this value.
		/// </summary>
		public bool IsSynchronizeScrollbars => !bSuppressScrollSync && Options != null && Options.EnableScrollSynchronization;

		/// <summary>
		/// False as soon as any visible unit reports IsVerticalScrollBarInChars; with no visible
		/// units it is true.
		/// </summary>
		public bool CanSynchronizeScrollbars {
			get {
				foreach (CompareUnit unit in UnitsContainer.VisibleUnits) {
					if (unit.IsVerticalScrollBarInChars) {
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Without the symbol capability the result is ByWord. An ITextCompareEngineEx reports its
		/// own mode; any other engine's boolean SymbolPrecision maps to BySymbol or ByWord, so
		/// ByLine cannot come from that branch.
		/// </summary>
		public SymbolComparisonType SymbolComparison {
			get {
				if (!bSymbolPrecisionCapable) {
					return SymbolComparisonType.ByWord;
				}
				ITextCompareEngineEx engineEx = Engine as ITextCompareEngineEx;
				if (engineEx != null) {
					return engineEx.SymbolComparison;
				}
				return (Engine.SymbolPrecision) ? SymbolComparisonType.BySymbol : SymbolComparisonType.ByWord;
			}
		}

		public bool IsUpdateUISuspended => nUpdateUIDisabled > 0;

		public UnitsContainer UnitsContainer => units;

		public UnitsMapping UnitsMapping => unitsMapping;

		public LayoutController LayoutManager => layoutManager;

		public RefreshScheduler DrawManager => drawManager;

		protected internal List<IComparedBlockResult> ActiveResults => results;

		internal CompareUnit ScrolledUnit { get; set; }

		/// <summary>
		/// True while a BeginUpdate scope is open or the comparison worker still has queued,
		/// running or undelivered work.
		/// </summary>
		internal bool IsInUpdate {
			get {
				if (nUpdateCount > 0) {
					return true;
				}
				if (ComparerManager.HasPendingWork()) {
					return true;
				}
				return false;
			}
		}

		internal long LastChangeTime => lChangeTime;

		internal ISyncTarget Synchronizer => synchronizer;

		protected ComparisonWorker ComparerManager => comparerManager;

		protected IocServiceProvider ServiceProvider => serviceProvider;

		/// <summary>
		/// A counter, not a flag: each call needs a matching ResumeUpdateUI, and RaiseUpdateUI
		/// stays silent while the count is above zero.
		/// </summary>
		public void SuspendUpdateUI() {
			nUpdateUIDisabled++;
		}

		public void ResumeUpdateUI() {
			nUpdateUIDisabled--;
		}

		/// <summary>
		/// Nests like the UI counter. The final ResumeComparison moves every pair queued in the
		/// meantime straight to the run queue, skipping the 500 ms delay.
		/// </summary>
		public void SuspendComparison() {
			ComparerManager.Suspend();
		}

		public void ResumeComparison() {
			ComparerManager.Resume();
		}

		public void Activate() {
			Activate(UnitsMapping.FirstVisibleUnitIndex);
		}

		/// <summary>
		/// A missing unit or a unit without an editor is skipped without error.
		/// </summary>
		public void Activate(UnitIndex unitIndex) {
			CompareUnit unit = UnitsContainer[unitIndex];
			if (unit != null && unit.Editor != null) {
				unit.Activate();
			}
		}

		/// <summary>
		/// A unit cannot be compared when it shows a stub editor, or when both neighbours exist and
		/// both show stubs. A unit with one stub neighbour and no other neighbour is still allowed.
		/// </summary>
		public bool IsCompareAllowed(CompareUnit unit) {
			if (unit == null) {
				throw new ArgumentNullException(nameof(unit));
			}
			if (unit.Editor is IStubTextEditor) {
				return false;
			}
			CompareUnit leftUnit = UnitsMapping.GetPreviousUnit(unit);
			CompareUnit rightUnit = UnitsMapping.GetNextUnit(unit);
			if (leftUnit != null && leftUnit.Editor is IStubTextEditor && rightUnit != null && rightUnit.Editor is IStubTextEditor) {
				return false;
			}
			return true;
		}

		public bool IsCompareAllowed(CompareUnit firstUnit, CompareUnit rightUnit) {
			if (firstUnit == null) {
				throw new ArgumentNullException(nameof(firstUnit));
			}
			if (rightUnit == null) {
				throw new ArgumentNullException(nameof(rightUnit));
			}
			return !(firstUnit.Editor is IStubTextEditor) && !(rightUnit.Editor is IStubTextEditor);
		}

		/// <summary>
		/// Seeds all-equal results between the unit and each existing neighbour. The BeginUpdate
		/// scope batches the redraws for both pairs into one flush at EndUpdate.
		/// </summary>
		public void InitializeResults(CompareUnit unit) {
			if (unit == null) {
				throw new ArgumentNullException(nameof(unit));
			}
			CompareUnit leftUnit = UnitsMapping.GetPreviousUnit(unit);
			CompareUnit rightUnit = UnitsMapping.GetNextUnit(unit);
			BeginUpdate();
			try {
				if (leftUnit != null) {
					InitializeResults(leftUnit, unit);
				}
				if (rightUnit != null) {
					InitializeResults(unit, rightUnit);
				}
			} finally {
				EndUpdate();
			}
		}

		/// <summary>
		/// Walks the visible chain pairwise: with three visible units it seeds (first, second) and
		/// then (second, third). With a single visible unit the loop body never runs.
		/// </summary>
		public void InitializeResults() {
			UnitIndex sourceUnitIndex = UnitsMapping.FirstVisibleUnitIndex;
			UnitIndex targetUnitIndex;
			while ((targetUnitIndex = UnitsMapping.GetNextUnitIndex(sourceUnitIndex)) != UnitIndex.None) {
				InitializeResults(UnitsContainer[sourceUnitIndex], UnitsContainer[targetUnitIndex]);

				sourceUnitIndex = targetUnitIndex;
			}
		}

		/// <summary>
		/// Re-arms startup navigation with the jump enabled, so the next settled comparison may
		/// move to the first difference or to a unit's initial line.
		/// </summary>
		public void StartPendingInitialization() {
			updateDelayer.Reset();
		}

		/// <summary>
		/// A registered IOperationFailedProvider may show the error and mark it handled. Otherwise,
		/// including when no provider is registered, the exception is thrown again to the caller.
		/// </summary>
		public void OnOperationFailed(Exception ex) {
			OperationFailedEventArgs args = new OperationFailedEventArgs(ex);
			if (ServiceProvider.CanResolve(typeof(IOperationFailedProvider))) {
				ServiceProvider.Resolve<IOperationFailedProvider>().ShowError(args);
			}
			if (!args.Handled) {
				throw ex;
			}
		}

		/// <summary>
		/// Default layout has two panes: UnitIndex.First in the first slot and UnitIndex.Second in
		/// the third slot, with the second and fourth slots empty.
		/// </summary>
		protected virtual LayoutInfo InitializeLayoutInfo {
			get { return new LayoutInfo(UnitIndex.First, UnitIndex.None, UnitIndex.Second, UnitIndex.None); }
		}

		/// <summary>
		/// Order matters. The draw scheduler and units container exist before anything can request
		/// a refresh, services are registered before RegisterActions resolves IActionService, and
		/// the comparison worker exists before the layout is set, because setting the layout raises
		/// LayoutChanged, which cancels and requeues comparisons.
		/// </summary>
		protected void Initialize() {
			showDifferences = true;

			updateDelayer = new StartupController(this);
			nUpdateUIDisabled = 0;
			units = new UnitsContainer();
			drawManager = new RefreshScheduler(this);

			InitializeServices();

			layoutManager = new LayoutController(this);
			layoutManager.AddLayoutChangingHandler(LayoutChanging);
			layoutManager.AddLayoutChangedHandler(LayoutChanged);

			comparerManager = new ComparisonWorker(this);
			comparerManager.AddCompareCompletedHandler(ComparerManager_CompareCompleted);

			synchronizer = new UnitSynchronizer(this);

			unitsMapping = new UnitsMapping(this);

			results = new List<IComparedBlockResult>();

			InitializeSplitContainer();

			RegisterActions();

			GdiPlusDiffPalette.Instance.Changed += OnGdiPlusDiffPaletteChanged;

			// Comparison stays suspended while the layout creates units and the first pairs are
			// queued; ResumeComparison then moves them to the run queue at once.
			SuspendComparison();
			try {
				// Assigned to the field rather than the property, and subscribed only after the
				// engine is synchronized, so this first sync does not run the OptionChanged
				// handler.
				options = CreateOptions();
				LayoutManager.SetLayoutInfo(InitializeLayoutInfo);

				bool bRecompare;
				SynchronizeEngineOptions(out bRecompare);

				options.OptionChanged += OptionChanged;

			} finally {
				ResumeComparison();
			}
		}

		/// <summary>
		/// Registers the control itself as TextCompareControl and IStatusProvider, and
		/// ActionService as the implementing type for IActionService.
		/// </summary>
		protected virtual void InitializeServices() {
			ServiceProvider.Add(typeof(TextCompareControl), this);
			ServiceProvider.Add(typeof(IActionService), typeof(ActionService));
			ServiceProvider.Add(typeof(IStatusProvider), this);
		}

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

		/// <summary>
		/// Adds or removes the skin handler. Without a registered ColorProvider it does nothing, as
		/// UpdateColors also does.
		/// </summary>
		private void AddColorProviderHandler(bool bRegister) {
			if (ServiceProvider.CanResolve(typeof(ColorProvider))) {
				ColorProvider colorProvider = ServiceProvider.Resolve<ColorProvider>();
				if (bRegister) {
					colorProvider.Changed += OnSkinsChanged;
				} else {
					colorProvider.Changed -= OnSkinsChanged;
				}
			}
		}

		/// <summary>
		/// Without a ColorProvider neither the back color nor penSeparator is set here.
		/// </summary>
		protected virtual void UpdateColors() {
			if (ServiceProvider.CanResolve(typeof(ColorProvider))) {
				ColorProvider colorProvider = ServiceProvider.Resolve<ColorProvider>();

				splitPanelsContainer.BackColor = colorProvider.GetColor(ColorIndex.Dlg_NormalShapeBkGround);

				penSeparator = colorProvider.GetPen(ColorIndex.RB_GrayText);

				UpdateUI();
			}
		}

		private void OnSkinsChanged(object sender, EventArgs e) {
			UpdateColors();
		}

		/// <summary>
		/// Sets an initial 600x400 size and adds the split container while layout is suspended;
		/// ResumeLayout(false) does not force an immediate layout pass.
		/// </summary>
		private void InitializeSplitContainer() {
			splitPanelsContainer = new MultiSplitContainer();
			SuspendLayout();
			{
				Size = new Size(600, 400);
				Controls.Add(splitPanelsContainer);
				TabStop = false;
				AddColorProviderHandler(true);

				UpdateColors();
			}
			ResumeLayout(false);
		}

		/// <summary>
		/// Called by the layout controller when a slot needs a unit that does not exist yet. The
		/// unit is added to the container and wired to this control's handlers before CreateEditor
		/// runs, so events raised while the editor is created already reach them.
		/// </summary>
		private CompareUnit InitializeCompareUnit(UnitIndex unitIndex, HostPanel hostPanel) {
			if (unitIndex == UnitIndex.None) {
				throw new ArgumentException(nameof(unitIndex));
			}
			if (hostPanel == null) {
				throw new ArgumentNullException(nameof(hostPanel));
			}

			CompareUnit unit = CreateUnitInstance(unitIndex, hostPanel);
			UnitsContainer.Add(unitIndex, unit);

			unit.EditorChanged += UnitEditorChanged;
			unit.EditorRemoving += UnitEditorRemoving;
			unit.ScrollChanged += UnitScrollChanged;
			unit.RegionScanCompleted += UnitRegionScanCompleted;
			unit.TextChanged += UnitTextChanged;
			unit.Activated += OnUnitActivated;
			unit.CreateEditor();

			return unit;
		}

		/// <summary>
		/// A new editor triggers a recompare with the unit's neighbours and re-arms startup
		/// navigation.
		/// </summary>
		private void UnitEditorChanged(object sender, EventArgs e) {
			RecompareTexts(sender as CompareUnit);
			updateDelayer.Reset();
			if (EditorChanged != null) {
				EditorChanged(sender, e);
			}
		}

		private void UnitEditorRemoving(object sender, EventArgs e) {
			CompareUnit unit = (CompareUnit)sender;
			if (EditorRemoving != null) {
				EditorRemoving(sender, e);
			}
		}

		private void UnitScrollChanged(object sender, EventArgs e) {
			RaiseUpdateUI();
		}

		/// <summary>
		/// Each finished region scan retries startup navigation, which waits until every visible
		/// unit has finished its scan.
		/// </summary>
		private void UnitRegionScanCompleted(object sender, EventArgs e) {
			updateDelayer.ApplyStartupNavigation();
			RedrawSplitters(false);
		}

		/// <summary>
		/// Records the edit time for redraw throttling and disarms startup navigation, so no
		/// automatic jump follows a user edit.
		/// </summary>
		private void UnitTextChanged(object sender, EventArgs e) {
			lChangeTime = Environment.TickCount;
			updateDelayer.Disarm();
			RecompareTexts(sender as CompareUnit);
		}

		/// <summary>
		/// Remembers the unit's editor as the search provider (null when it does not implement
		/// ITextSearchProvider) and clears the selection in every other unit, hidden ones included.
		/// </summary>
		private void OnUnitActivated(object sender, EventArgs e) {
			CompareUnit unit = sender as CompareUnit;
			if (unit == null) {
				throw new ArgumentNullException(nameof(sender));
			}
			activeSearchProvider = unit.Editor as ITextSearchProvider;

			foreach (CompareUnit visibleUnit in UnitsContainer) {
				if (visibleUnit != unit) {
					visibleUnit.Editor.Selection = Rectangle.Empty;
				}
			}
			if (ComparedUnitActivated != null) {
				ComparedUnitActivated(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// A null emitter is ignored here. The synchronizer works out the destination from the
		/// emitter and the direction.
		/// </summary>
		public void SyncText(CompareUnit emitterUnit, bool toTheRight, SyncMode syncMode, IComparedBlockResult result, bool activateDestination) {
			if (emitterUnit != null) {
				Synchronizer.SyncText(emitterUnit, toTheRight, result, syncMode, activateDestination);
			}
		}

		public void SyncAllText(CompareUnit emitterUnit, bool toTheRight) {
			if (emitterUnit != null) {
				Synchronizer.SyncAllText(emitterUnit, toTheRight);
			}
		}

		protected virtual TextCompareOptions CreateOptions() {
			return new TextCompareOptions();
		}

		/// <summary>
		/// Pushes each option into an ITextCompareEngineEx only when it differs, and reports
		/// whether any push happened. Quality q gives MaxSymbolsToCompare = q*250, so 4 gives 1000.
		/// </summary>
		protected virtual void SynchronizeEngineOptions(out bool shouldRecompare) {
			shouldRecompare = false;
			ITextCompareEngineEx engineEx = Engine as ITextCompareEngineEx;
			if (engineEx != null) {
				if (engineEx.IgnoreSpaces != Options.IgnoreSpaces) {
					engineEx.IgnoreSpaces = Options.IgnoreSpaces;
					shouldRecompare = true;
				}
				if (engineEx.IgnoreNewLines != Options.IgnoreNewLines) {
					engineEx.IgnoreNewLines = Options.IgnoreNewLines;
					shouldRecompare = true;
				}
				if (engineEx.IgnoreCase != Options.IgnoreCase) {
					engineEx.IgnoreCase = Options.IgnoreCase;
					shouldRecompare = true;
				}
				if (bSymbolPrecisionCapable && engineEx.SymbolComparison != Options.SymbolComparison) {
					engineEx.SymbolComparison = Options.SymbolComparison;
					shouldRecompare = true;
				}
				if (engineEx.IgnoreComments != Options.IgnoreComments) {
					engineEx.IgnoreComments = Options.IgnoreComments;
					shouldRecompare = true;
				}

				int maxSymbolsToCompare = Options.ComparisonQuality * 250;
				if (engineEx.MaxSymbolsToCompare != maxSymbolsToCompare) {
					engineEx.MaxSymbolsToCompare = maxSymbolsToCompare;
					shouldRecompare = true;
				}

				// The switch uses q clamped to 1..10, but the default branch uses the raw q: q=5
				// gives 3000, q=0 gives 250 through case 1, and q=12 gives 10000.
				int maxCalculationCount;
				switch (Math.Min(Math.Max(Options.ComparisonQuality, 1), 10)) {
					case 1:
						maxCalculationCount = 250;
						break;
					case 2:
						maxCalculationCount = 500;
						break;
					default:
						maxCalculationCount = (Options.ComparisonQuality - 2) * 1000;
						break;
				}
				if (engineEx.MaxCompareArea != maxCalculationCount) {
					engineEx.MaxCompareArea = maxCalculationCount;
					shouldRecompare = true;
				}

				if (engineEx.FindSimilarLines != Options.FindSimilarLines) {
					engineEx.FindSimilarLines = Options.FindSimilarLines;
					shouldRecompare = true;
				}

				if (engineEx.UseQuickSimilarFinding != Options.UseQuickSimilarFinding) {
					engineEx.UseQuickSimilarFinding = Options.UseQuickSimilarFinding;
					shouldRecompare = true;
					return;
				}
			} else if (Engine != null && Engine.SymbolPrecision != (Options.SymbolComparison != SymbolComparisonType.ByWord)) {
				Engine.SymbolPrecision = (Options.SymbolComparison != SymbolComparisonType.ByWord);
				shouldRecompare = true;
			}
		}

		/// <summary>
		/// A recompare is queued only when the engine settings actually changed. Caret sync, the
		/// redraw and LocalOptionsChanged happen either way.
		/// </summary>
		private void OptionChanged(object sender, CompareOptionsChangeEventArgs e) {
			bool bRecompare;
			SynchronizeEngineOptions(out bRecompare);
			if (bRecompare) {
				RecompareTexts();
			}
			SynchronizeToActiveCaret(true);
			UpdateUI();
			if (LocalOptionsChanged != null) {
				LocalOptionsChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Splitter paint and mouse handlers live as long as the window handle and are removed
		/// again in OnHandleDestroyed.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			foreach (DoubleBufferedSplitter splitter in splitPanelsContainer.VericalSplitters) {
				var control = (Control)splitter;
				control.Paint += OnSplitterPaint;
				control.MouseMove += OnSplitterMouseMove;
			}
		}

		protected override void OnHandleDestroyed(EventArgs e) {
			base.OnHandleDestroyed(e);
			foreach (DoubleBufferedSplitter splitter in splitPanelsContainer.VericalSplitters) {
				var control = (Control)splitter;
				control.Paint -= OnSplitterPaint;
				control.MouseMove -= OnSplitterMouseMove;
			}
		}

		/// <summary>
		/// Detaches every external subscription before disposing units, so palette or skin changes
		/// cannot reach units that are being disposed. Any exception is traced and thrown again.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				if (disposing) {
					AddColorProviderHandler(false);
					GdiPlusDiffPalette.Instance.Changed -= OnGdiPlusDiffPaletteChanged;
					layoutManager.RemoveLayoutChangingHandler(LayoutChanging);
					layoutManager.RemoveLayoutChangedHandler(LayoutChanged);
					ComparerManager.Dispose();

					foreach (CompareUnit unit in UnitsContainer) {
						unit.EditorChanged -= UnitEditorChanged;
						unit.EditorRemoving -= UnitEditorRemoving;
						unit.ScrollChanged -= UnitScrollChanged;
						unit.RegionScanCompleted -= UnitRegionScanCompleted;
						unit.TextChanged -= UnitTextChanged;
						unit.Activated -= OnUnitActivated;
						unit.Dispose();
					}

					UnitsContainer.Clear();
					activeUnit = null;

					serviceProvider.Dispose();
				}
				base.Dispose(disposing);
			} catch (Exception ex) {
				Tracer.WriteException(ex);
				throw;
			}
		}

		/// <summary>
		/// Queues a refresh of each vertical splitter. With bRedraw false the splitters are only
		/// invalidated.
		/// </summary>
		internal void RedrawSplitters(bool bRedraw) {
			foreach (Control splitter in splitPanelsContainer.VericalSplitters) {
				DrawManager.RefreshControl(splitter, bRedraw);
			}
		}

		/// <summary>
		/// Moving over a splitter hides every merge-button tooltip in the visible units.
		/// </summary>
		private void OnSplitterMouseMove(object sender, MouseEventArgs e) {
			foreach (CompareUnit unit in UnitsContainer.VisibleUnits) {
				foreach (CompareUnit.MergeButtonController merger in unit.TextMergers) {
					merger.HideTooltip();
				}
			}
		}

		/// <summary>
		/// Paints one vertical splitter: separator lines, difference brackets with connectors, and
		/// a fill over the gap between the two editors' top edges. Errors are traced and not thrown
		/// again, so a paint failure never leaves the paint event.
		/// </summary>
		private void OnSplitterPaint(object sender, PaintEventArgs e) {
			try {
				DoubleBufferedSplitter splitter = sender as DoubleBufferedSplitter;

				HostPanel leftHostPanel = null, rightHostPanel = null;
				splitPanelsContainer.ObtainVerticalPanelsBySplitter(splitter, out leftHostPanel, out rightHostPanel);

				CompareUnit leftUnit = UnitsContainer[leftHostPanel];
				CompareUnit rightUnit = UnitsContainer[rightHostPanel];

				if (leftUnit != null && leftUnit.Editor != null && rightUnit != null && rightUnit.Editor != null) {
					// Top of each editor in splitter coordinates, one pixel above its client area.
					int leftY = splitter.PointToClient(leftUnit.Editor.ClientToScreen(new Point(0, -1))).Y;
					int rightY = splitter.PointToClient(rightUnit.Editor.ClientToScreen(new Point(0, -1))).Y;
					int minTopY = (leftY < rightY) ? leftY : rightY;

					// The right-edge line starts at the right editor's top. The left-edge line is
					// skipped when the left editor reports HasRightBorderLine.
					DrawHelper.SafeDrawLine(e.Graphics, penSeparator, splitter.Width - 1, rightY, splitter.Width - 1, splitter.Height);
					if (!(bool)((IPropertyProvider)leftUnit.Editor).GetProperty("HasRightBorderLine")) {
						DrawHelper.SafeDrawLine(e.Graphics, penSeparator, 0, leftY, 0, splitter.Height);
					}

					// Clipping to below the higher editor top keeps brackets and connectors out of
					// the area above the editors.
					e.Graphics.SetClip(new Rectangle(0, minTopY, splitter.ClientSize.Width, splitter.ClientSize.Height - minTopY));

					// Differences are drawn only when both sides can be compared and the right
					// unit follows the left one in the mapping.
					if (ShowDifferences && IsCompareAllowed(leftUnit, rightUnit) && UnitsMapping.IsNextUnitToUnit(leftUnit, rightUnit)) {
						DrawGdiResults(splitter, e.Graphics, leftUnit, rightUnit);
					}

					// Fills the strip between the two editor tops on the side of the lower editor.
					// With leftY 20 and rightY 30, a 6 px wide rectangle is filled at the right
					// edge from y 20 to 30.
					int scrollMapHeight = rightY - leftY;
					if (scrollMapHeight != 0) {
						Rectangle scrollRect;
						if (scrollMapHeight > 0) {
							scrollRect = new Rectangle(splitter.Width - ScrollBarWidth - 1, leftY, ScrollBarWidth + 1, scrollMapHeight);
						} else {
							scrollRect = new Rectangle(0, rightY, ScrollBarWidth + 1, -scrollMapHeight);
						}
						using (SolidBrush backBrush = new SolidBrush(BackColor)) {
							e.Graphics.FillRectangle(backBrush, scrollRect);
						}
					}
				}
			} catch (Exception ex) {
				Tracer.WriteException(ex);
			}
		}

		public void GoTo(CompareUnit unit, int lineNum, bool selectWholeLine) {
			if (unit == null) {
				throw new ArgumentNullException(nameof(unit));
			}
			unit.NavigateHelper.ScrollToLineAligned(lineNum, selectWholeLine);
		}

		/// <summary>
		/// Reads ClientSize through the editor's property provider; a null editor counts as height
		/// 0.
		/// </summary>
		private static int GetClientHeight(ITextEditor editor) {
			if (editor != null) {
				return ((Size)((IPropertyProvider)editor).GetProperty("ClientSize")).Height;
			}
			return 0;
		}

		/// <summary>
		/// Queues (first, second) and, with three visible units, (third, second), so in a
		/// three-pane view the middle unit is the target of both pairs.
		/// </summary>
		public void RecompareTexts() {
			CompareUnit unit0 = UnitsContainer[UnitsMapping.FirstVisibleUnitIndex];
			CompareUnit unit1 = UnitsMapping.GetNextUnit(unit0);
			CompareUnits(unit0, unit1);
			if (UnitsContainer.VisibleCount == 3) {
				CompareUnit unit2 = UnitsMapping.GetNextUnit(unit1);
				CompareUnits(unit2, unit1);
			}
		}

		/// <summary>
		/// Override to supply a comparer subclass; ComparisonWorker's constructor calls this once.
		/// </summary>
		protected virtual TextComparer CreateTextComparer() {
			return new TextComparer(this);
		}

		/// <summary>
		/// Hook called with each real result before it is stored; it is not called for the seeded
		/// all-equal results.
		/// </summary>
		protected virtual void OnCompareCompleted(CompareUnit sourceUnit, CompareUnit targetUnit, CompareResult compareCompletedResult) {
		}

		/// <summary>
		/// Chooses the pair order. A middle unit is the target of both neighbours; an end unit in a
		/// three-unit view is the source toward its one neighbour; otherwise the pair keeps
		/// left-to-right order.
		/// </summary>
		protected void RecompareTexts(CompareUnit unit) {
			CompareUnit nextUnit = UnitsMapping.GetNextUnit(unit);
			CompareUnit previousUnit = UnitsMapping.GetPreviousUnit(unit);

			if (nextUnit != null && previousUnit != null) {
				CompareUnits(previousUnit, unit);
				CompareUnits(nextUnit, unit);
			} else if (UnitsContainer.VisibleCount == 3) {
				if (previousUnit != null) {
					CompareUnits(unit, previousUnit);
				}
				if (nextUnit != null) {
					CompareUnits(unit, nextUnit);
				}
			} else {
				if (previousUnit != null) {
					CompareUnits(previousUnit, unit);
				}
				if (nextUnit != null) {
					CompareUnits(unit, nextUnit);
				}
			}
		}

		/// <summary>
		/// Pairs with a missing unit, a missing editor or a stub editor never reach the worker.
		/// </summary>
		private void CompareUnits(CompareUnit source, CompareUnit target) {
			if (source == null || target == null) {
				return;
			}
			if (source.Editor == null || source.Editor is IStubTextEditor || target.Editor == null || target.Editor is IStubTextEditor) {
				return;
			}
			ComparerManager.EnqueueComparison(new UnitsPair(source, target));
		}

		/// <summary>
		/// A result that arrives while the same pair is queued or running again is dropped; the
		/// newer run delivers its own result.
		/// </summary>
		private void ComparerManager_CompareCompleted(object sender, UnitsPairEventArgs e) {
			if (ComparerManager.IsQueuedOrRunning(e.GetUnitsPair())) {
				return;
			}
			ApplyComparisonResult(e, ComparerManager.GetCachedResult(e.GetFirstUnit(), e.GetSecondUnit()), false);
		}

		#region Control Drawing

		/// <summary>
		/// Refresh path used after results or the display mode change. It pushes symbol results
		/// into every visible unit, aligns the other panes to ScrolledUnit when sync applies, then
		/// queues a full redraw. When every visible editor is a stub it stops after the symbol
		/// results.
		/// </summary>
		private void UpdateGraphicObjectsBeforeDrawing() {
			drawManager.BeginDraw();
			try {
				bool hasEditors = false;
				foreach (CompareUnit unit in UnitsContainer.VisibleUnits) {
					unit.DisplaySymbolResults();
					if (!(unit.Editor is IStubTextEditor)) {
						hasEditors = true;
					}
				}

				if (!hasEditors) {
					return;
				}

				if (ScrolledUnit != null) {
					try {
						if (ShouldSynchronizeScroll()) {
							// Both passes run: first the block-aligned one (true), then the
							// proportional one (false). ScrolledUnit is cleared even if either
							// pass throws.
							SynchronizeScroll(true);
							SynchronizeScroll(false);
						}
					} finally {
						ScrolledUnit = null;
					}
				}

				UpdateUI();
			} finally {
				drawManager.EndDraw();
			}
		}

		/// <summary>
		/// Marks non-equal blocks of results1 as conflicted when the other side of the middle unit
		/// also changed the same lines, using the per-line change map of results2. An empty scope
		/// (start == end) conflicts when that line is inserted or deleted. A ranged block conflicts
		/// when its first line is changed or inserted, or when any inner line is not None: block
		/// 3..6 with map2[5] == Changed is conflicted. Lines past the end of map2 are ignored.
		/// </summary>
		private void RegisterConflictedBlocks(IComparedBlocks results1, IComparedBlocks results2) {
			LineChangeType[] map2 = results2.GetChangeMap();

			foreach (IComparedBlock block in results1) {
				if (block.Result.State != ComparisonState.Equal) {
					// Reset first, so a flag from an earlier run does not survive this one.
					block.Result.IsConflicted = false;
					int startLine = block.Scope.StartLine;
					int endLine = block.Scope.EndLine;

					if (startLine == endLine) {
						if (startLine < map2.Length && ((map2[startLine] & (LineChangeType.Inserted | LineChangeType.Deleted)) != 0)) {
							block.Result.IsConflicted = true;
						}
					} else {
						if (startLine < map2.Length) {
							if ((map2[startLine] & (LineChangeType.Changed | LineChangeType.Inserted)) != 0) {
								block.Result.IsConflicted = true;
							} else {
								for (int j = startLine + 1; j < endLine; j++) {
									if (j < map2.Length) {
										if (map2[j] != LineChangeType.None) {
											block.Result.IsConflicted = true;
											break;
										}
									} else {
										break;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Stores a pair's result in the two facing containers; GetDirection picks, for each unit,
		/// the container on the side of the other unit. The same path applies the seeded all-equal
		/// results when bSetDefaultResult is true, which skips OnCompareCompleted and startup
		/// navigation.
		/// </summary>
		private void ApplyComparisonResult(UnitsPairEventArgs e, CompareResult compareCompletedResult, bool bSetDefaultResult) {
			ResultsContainer leftResults, rightResults;
			bool bLeftUnit, bRightUnit;
			UnitsMapping.GetDirection(e.GetFirstUnit(), e.GetSecondUnit(), out bLeftUnit, out bRightUnit);

			leftResults = bLeftUnit ? e.GetFirstUnit().RightResultsContainer : e.GetFirstUnit().LeftResultsContainer;
			rightResults = bRightUnit ? e.GetSecondUnit().RightResultsContainer : e.GetSecondUnit().LeftResultsContainer;

			if (compareCompletedResult == null) {
				throw new InvalidOperationException("ccResult should always exists here.");
			}

			if (!bSetDefaultResult) {
				OnCompareCompleted(e.GetFirstUnit(), e.GetSecondUnit(), compareCompletedResult);
			}

			leftResults.Results = compareCompletedResult.GetSourceResults();
			rightResults.Results = compareCompletedResult.GetTargetResults();

			leftResults.MoveResults = compareCompletedResult.GetSourceMoveResults();
			rightResults.MoveResults = compareCompletedResult.GetTargetMoveResults();

			e.GetFirstUnit().ResetNavigation();
			e.GetSecondUnit().ResetNavigation();

			// With differences hidden or a stub editor, the results are still stored, but conflict
			// marking, navigation, caret sync and status updates are skipped.
			if (!ShowDifferences || !IsCompareAllowed(e.GetFirstUnit(), e.GetSecondUnit())) {
				UpdateUI();
				return;
			}

			// Conflicts are computed only after every comparison has settled, on the unit in the
			// second slot (or the fourth when the second is empty), by checking its left and right
			// results against each other.
			if (!ComparerManager.HasPendingWork()) {

				LayoutInfo info = LayoutManager.GetLayoutInfo();
				if (info.GetSecondUnit() != UnitIndex.None || info.GetFourthUnit() != UnitIndex.None) {
					CompareUnit unit = UnitsContainer[(info.GetSecondUnit() != UnitIndex.None) ? info.GetSecondUnit() : info.GetFourthUnit()];
					if (unit != null) {
						IComparedBlocks sourceMatch = unit.LeftResultsContainer.Results;
						IComparedBlocks targetMatch = unit.RightResultsContainer.Results;

						RegisterConflictedBlocks(sourceMatch, targetMatch);
						RegisterConflictedBlocks(targetMatch, sourceMatch);

						// Every visible unit rebuilds its navigation after the flags change.
						foreach (CompareUnit unitPair in UnitsContainer.VisibleUnits) {
							unitPair.ResetNavigation();
						}
					}
				}
			}

			// With ScrolledUnit cleared, the redraw below does not carry a scroll position to the
			// other panes.
			ScrolledUnit = null;

			if (!bSetDefaultResult) {
				updateDelayer.ApplyStartupNavigation();
			}

			SynchronizeToActiveCaret(false);

			ValidateStatus(false);

			UpdateGraphicObjectsBeforeDrawing();

			e.GetFirstUnit().NavigateHelper.UpdateButtonsEnabled();
			e.GetSecondUnit().NavigateHelper.UpdateButtonsEnabled();
		}

		/// <summary>
		/// Finds the unit that owns the editor by reference and queues an invalidate, not a
		/// synchronous repaint, of it, the splitters and its side panel. Editors that belong to no
		/// visible unit are ignored.
		/// </summary>
		public void Invalidate(ITextEditor editor) {
			drawManager.BeginDraw();
			try {
				CompareUnit unit = null;
				foreach (CompareUnit item in UnitsContainer.VisibleUnits) {
					if ((object)item.Editor == (object)editor) {
						unit = item;
						break;
					}
				}

				if (unit != null) {
					drawManager.RefreshUnit(unit, false);
					RedrawSplitters(false);
					unit.InvalidateSidePanel();
				}
			} finally {
				drawManager.EndDraw();
			}

		}

		/// <summary>
		/// Queues a forced redraw of every visible unit and splitter. The draw scope makes them run
		/// once, when the outermost EndDraw closes.
		/// </summary>
		private void UpdateUI() {
			drawManager.BeginDraw();
			try {
				foreach (CompareUnit unit in UnitsContainer.VisibleUnits) {
					drawManager.RefreshUnit(unit, true);
				}

				RedrawSplitters(true);

				foreach (CompareUnit unit in UnitsContainer.VisibleUnits) {
					unit.InvalidateSidePanel();
				}
			} finally {
				drawManager.EndDraw();
			}
		}

		/// <summary>
		/// Returns the middle of a block's top range, converted to splitter coordinates; the two
		/// LinePosition fields are used as top and bottom y.
		/// </summary>
		private int HostPanelCenterOfBlock(DoubleBufferedSplitter glyphBar, CompareUnit unit, IComparedBlock block) {
			LinePosition data = unit.GetScopeTopRange(block.Scope);

			return glyphBar.PointToClient(new Point(0, data.line + (data.column - data.line) / 2)).Y;
		}

		private int TransformToClientCoord(DoubleBufferedSplitter glyphBar, CompareUnit unit, int y) {
			return glyphBar.PointToClient(unit.Editor.ClientToScreen(new Point(0, y))).Y;
		}

		/// <summary>
		/// Draws one side's brackets for each visible non-equal block and records each block's
		/// middle y by result, for pairing in the caller. A Changed block gets top and bottom lines
		/// joined by a vertical line at mapStart; any other state collapses to one horizontal tick
		/// at the middle.
		/// </summary>
		private void DrawGdiResults(DoubleBufferedSplitter glyphBar, Graphics gr, CompareUnit unit, IComparedBlocks leftResults, Dictionary<IComparedBlockResult, int> leftConnection, int nGlyphBarLeft, int nGlyphBarRight, int mapStart) {
			unit.ForEachVisibleBlock(leftResults, delegate (IComparedBlock block, LinePosition range) {
				if (block.Result.State != ComparisonState.Equal) {
					int topPos = TransformToClientCoord(glyphBar, unit, range.line);
					int bottomPos = TransformToClientCoord(glyphBar, unit, range.column);
					int centerPos = topPos + (bottomPos - topPos) / 2;

					if (block.Result.State != ComparisonState.Changed) {
						topPos = bottomPos = centerPos;
					}
					leftConnection.Add(block.Result, centerPos);

					Pen pen = block.Result.IsConflicted ? GdiPlusDiffPalette.Instance.ConflictBorderPen : GdiPlusDiffPalette.Instance.BorderPen;
					if (topPos != bottomPos) {
						DrawHelper.SafeDrawLine(gr, pen, nGlyphBarLeft, bottomPos, nGlyphBarRight, bottomPos);
						DrawHelper.SafeDrawLine(gr, pen, mapStart, topPos, mapStart, bottomPos);
					}
					DrawHelper.SafeDrawLine(gr, pen, nGlyphBarLeft, topPos, nGlyphBarRight, topPos);
				}
			});
		}

		/// <summary>
		/// Pairs the two sides of a splitter: the left unit's right results and the right unit's
		/// left results. The left strip spans x 0..5 with its vertical line at 5; the right strip
		/// spans W-6..W-1 with its vertical line at W-6.
		/// </summary>
		private void DrawGdiResults(DoubleBufferedSplitter glyphBar, Graphics gr, CompareUnit unit, CompareUnit unit2) {
			int nGlyphBarRight = glyphBar.Width;

			IComparedBlocks leftResults = unit.RightResultsContainer.Results;
			IComparedBlocks rightResults = unit2.LeftResultsContainer.Results;

			gr.SmoothingMode = SmoothingMode.None;

			Dictionary<IComparedBlockResult, int> leftConnection = new Dictionary<IComparedBlockResult, int>();
			Dictionary<IComparedBlockResult, int> rightConnection = new Dictionary<IComparedBlockResult, int>();
			DrawGdiResults(glyphBar, gr, unit, leftResults, leftConnection, 0, ScrollBarWidth, ScrollBarWidth);
			DrawGdiResults(glyphBar, gr, unit2, rightResults, rightConnection, nGlyphBarRight - ScrollBarWidth - 1, nGlyphBarRight - 1,
				nGlyphBarRight - ScrollBarWidth - 1);

			// Results visible on both sides become connectors linked at both ends. They are
			// removed from both maps, so only one-sided results remain.
			List<ConnectorLine> connection = new List<ConnectorLine>();
			foreach (IComparedBlockResult result in new List<IComparedBlockResult>(leftConnection.Keys)) {
				int nRightPos;
				if (rightConnection.TryGetValue(result, out nRightPos)) {
					connection.Add(new ConnectorLine(leftConnection[result], nRightPos, true, true, result.IsConflicted));
					leftConnection.Remove(result);
					rightConnection.Remove(result);
				}
			}

			// For a result visible on one side only, the partner block is looked up on the other
			// side. Its end counts as linked only when it lies within 200 px, so a distant partner
			// gets a stub instead of a long line.
			List<ConnectorLine> secondConnection = new List<ConnectorLine>();
			foreach (KeyValuePair<IComparedBlockResult, int> pair in leftConnection) {
				IComparedBlock resultBlock = rightResults.GetBlockByResult(pair.Key);
				if (resultBlock != null) {
					int nRightPos = HostPanelCenterOfBlock(glyphBar, unit2, resultBlock);
					secondConnection.Add(new ConnectorLine(pair.Value, nRightPos, true, Math.Abs(nRightPos - pair.Value) < 200, pair.Key.IsConflicted));
				}
			}

			foreach (KeyValuePair<IComparedBlockResult, int> pair in rightConnection) {
				IComparedBlock resultBlock = leftResults.GetBlockByResult(pair.Key);
				if (resultBlock != null) {
					int nLeftPos = HostPanelCenterOfBlock(glyphBar, unit, resultBlock);
					secondConnection.Add(new ConnectorLine(nLeftPos, pair.Value, Math.Abs(nLeftPos - pair.Value) < 200, true, pair.Key.IsConflicted));
				}
			}
			// Each group is sorted by vertical span, shortest first, and the fully visible group
			// comes first, so short connectors claim their straight lines before longer ones are
			// checked for crossings.
			connection.Sort(ConnectorLine.CompareSpan);
			secondConnection.Sort(ConnectorLine.CompareSpan);

			connection.AddRange(secondConnection);
			// The second list's items are already copied into connection, so the instance is
			// emptied and reused as the list of straight lines drawn so far.
			List<ConnectorLine> drawnConnection = secondConnection;
			drawnConnection.Clear();
			secondConnection = null;

			gr.SmoothingMode = SmoothingMode.AntiAlias;

			foreach (ConnectorLine data in connection) {
				int connectionLeft = data.startY;
				int connectionRight = data.endY;

				// A connector is drawn straight only when both ends are linked and it crosses none
				// of the straight lines already drawn.
				bool bDraw = data.hasLeftLink && data.hasRightLink;

				foreach (ConnectorLine data2 in drawnConnection) {
					if (data2.Overlaps(data)) {
						bDraw = false;
						break;
					}
				}

				if (bDraw) {
					Pen connectionLinesPen = data.isConflict ? GdiPlusDiffPalette.Instance.ConflictBorderPen : GdiPlusDiffPalette.Instance.BorderPen;

					drawnConnection.Add(data);
					DrawHelper.SafeDrawLine(gr, connectionLinesPen, ScrollBarWidth, connectionLeft, nGlyphBarRight - ScrollBarWidth - 1, connectionRight);
				} else {
					// Otherwise each linked end gets a 20 px stub pointing toward the other end.
					// With W 40, startY 100 and endY 400: height 300, width max(30, 120) = 120,
					// length about 323, so the stubs move 7 px across and 18 px down, giving
					// (5,100)-(12,118) and (34,400)-(27,382).
					double lengthHeight = connectionRight - connectionLeft;
					double lengthWidth = Math.Max(nGlyphBarRight - (2 * ScrollBarWidth), Math.Abs(lengthHeight / 2.5));
					double totalLength = Math.Sqrt(lengthWidth * lengthWidth + lengthHeight * lengthHeight);

					int lineOffsetHorz = (int)(ConnectingLineAngleLength * lengthWidth / totalLength);
					int lineOffsetVert = (int)(ConnectingLineAngleLength * lengthHeight / totalLength);

					Pen connectionLinesPen = data.isConflict ? GdiPlusDiffPalette.Instance.BreakedConflictLinkPen : GdiPlusDiffPalette.Instance.BreakedLinkPen;
					if (data.hasLeftLink) {
						DrawHelper.SafeDrawLine(gr, connectionLinesPen,
							ScrollBarWidth, connectionLeft,
							ScrollBarWidth + lineOffsetHorz, connectionLeft + lineOffsetVert);
					}

					if (data.hasRightLink) {
						DrawHelper.SafeDrawLine(gr, connectionLinesPen,
							nGlyphBarRight - ScrollBarWidth - 1, connectionRight,
							nGlyphBarRight - ScrollBarWidth - 1 - lineOffsetHorz, connectionRight - lineOffsetVert);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Shift inverts the setting: sync runs when it is enabled and Shift is up, or disabled and
		/// Shift is down. It also needs every visible unit to have an editor and no unit to measure
		/// its scroll bar in characters.
		/// </summary>
		internal bool ShouldSynchronizeScroll() {
			bool shiftPressed = ((ModifierKeys & Keys.Shift) != 0);

			if ((IsSynchronizeScrollbars != shiftPressed) && CanSynchronizeScrollbars) {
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
		/// Carries ScrolledUnit's position outward along the chain, first through previous units,
		/// then through next units. Each step uses the unit it just aligned as the new source. A
		/// direction stops at an empty editor, at the end of the chain, or when a sync call changes
		/// nothing.
		/// </summary>
		internal void SynchronizeScroll(bool bScrollLeft) {
			if (!ShouldSynchronizeScroll()) {
				return;
			}

			drawManager.BeginDraw();
			try {
				if (ScrolledUnit == null || ScrolledUnit.Editor.IsEmpty) {
					return;
				}

				bool sourceToLeft = false;
				do {
					if (ScrolledUnit == null) {
						return;
					}
					CompareUnit source = ScrolledUnit;
					CompareUnit dest;
					do {
						dest = (sourceToLeft) ? UnitsMapping.GetNextUnit(source) : UnitsMapping.GetPreviousUnit(source);
						if (dest != null) {
							if (dest.Editor.IsEmpty) {
								break;
							}
							bool res = (bScrollLeft ? SyncLeftScrollBars(source, dest) : SyncRightScrollBars(source, dest));
							if (!res) {
								break;
							}
						}
						source = dest;
					} while (dest != null);
					sourceToLeft = !sourceToLeft;
				} while (sourceToLeft);

			} finally {
				drawManager.EndDraw();
			}
		}

		/// <summary>
		/// Proportional sync of the scroll bar selected by false: newPos = pos * destRange /
		/// srcRange in long arithmetic, so position 50 in range 0..200 maps to 25 in range 0..100.
		/// A zero source range leaves the destination alone. Returns whether the position moved.
		/// </summary>
		private bool SyncRightScrollBars(CompareUnit unit1, CompareUnit unit2) {
			ITextEditorEx leftEditor = unit1.Editor;
			ITextEditor rightEditor = unit2.Editor;
			int minLeft, maxLeft, leftPos, leftPage;
			leftEditor.GetScrollInfo(false, out minLeft, out maxLeft, out leftPos, out leftPage);
			int nRefSize = maxLeft - minLeft;
			if (nRefSize != 0) {
				int minRight, maxRight, rightPos, rightPage;
				rightEditor.GetScrollInfo(false, out minRight, out maxRight, out rightPos, out rightPage);
				int newPosRight = (int)(leftPos * ((long)maxRight - minRight) / nRefSize);
				if (newPosRight != rightPos) {
					rightEditor.SetScrollPosition(false, newPosRight);
				}
				return newPosRight != rightPos;
			}
			return false;
		}

		/// <summary>
		/// Aligns the destination so the line in the middle of the source view lines up with its
		/// matching line in the paired block. Returns false for empty editors or when there are no
		/// source blocks, otherwise whether the destination position changed.
		/// </summary>
		private bool SyncLeftScrollBars(CompareUnit source, CompareUnit destination) {
			if (source == null || source.Editor == null || destination == null || destination.Editor == null) {
				throw new InvalidOperationException();
			}

			if (source.Editor.IsEmpty || destination.Editor.IsEmpty) {
				return false;
			}

			ScrollContext syncInfo = CreateSyncInfo(source, destination);
			if (syncInfo.GetSourceBlocks().Count > 0) {
				int destinationVScrollPos;
				// Line at half the source client height, clamped to 0.
				int sourceNewVScrollPos = syncInfo.GetSourceUnit().ClientYToLine(syncInfo.GetSourceOffset() / 2);
				if (sourceNewVScrollPos < 0) {
					sourceNewVScrollPos = 0;
				}
				int sourceCaretY = syncInfo.GetSourceEditor().CaretPosition.Y;

				IBlockScope leftBlock, rightBlock;
				GetCurrentBlocks(syncInfo, sourceNewVScrollPos, out leftBlock, out rightBlock);
				destinationVScrollPos = GetSyncDestinationTopLine(syncInfo, leftBlock, rightBlock, sourceNewVScrollPos);

				destination.SynchronizeByCaret = false;

				bool synchronizedBySourceCaret = false;
				// Caret anchoring applies only when the source is flagged SynchronizeByCaret, its
				// caret line lies within the visible range, and that line is inside a move block.
				// Otherwise the flag is cleared below.
				if (source.SynchronizeByCaret && sourceCaretY >= syncInfo.GetViewHeight() && sourceCaretY <= syncInfo.GetScrollLimit()) {
					IComparedBlocks moveBlocks = syncInfo.GetSourceContainer().MoveResults;
					if (moveBlocks != null && moveBlocks.Count > 0) {
						int blockIndex = moveBlocks.GetBlockIndexByLine(sourceCaretY);
						if (blockIndex >= 0 && blockIndex < moveBlocks.Count) {
							IComparedBlock block = moveBlocks[blockIndex];
							if (block.Scope.StartLine <= sourceCaretY && block.Scope.EndLine >= sourceCaretY) {
								synchronizedBySourceCaret = true;
							}
						}
					}
				}

				if (!synchronizedBySourceCaret) {
					source.SynchronizeByCaret = false;
				} else {
					// When the caret's destination block would fall outside the destination view
					// at the middle-anchored position, the caret line becomes the anchor instead.
					GetCurrentBlocks(syncInfo, sourceCaretY, out leftBlock, out rightBlock);

					int currSourceBlockTopPos = syncInfo.GetTargetEditor().PosToClient(rightBlock.StartLine, 0).Y;
					int currSourceBlockBottomPos = syncInfo.GetTargetEditor().PosToClient(rightBlock.EndLine, 0).Y;
					int currSourceTopPos = (int)((destinationVScrollPos - syncInfo.GetSourceCaret()) * syncInfo.GetTargetScale());

					int currSourceBlockTopVisibilityPos = currSourceBlockTopPos - currSourceTopPos;
					int currSourceBlockBottomVisibilityPos = currSourceBlockBottomPos - currSourceTopPos;

					if (currSourceBlockTopVisibilityPos < 0 || currSourceBlockBottomVisibilityPos >= syncInfo.GetTargetOffset()) {
						destinationVScrollPos = GetSyncDestinationTopLine(syncInfo, leftBlock, rightBlock, sourceCaretY);
					}
				}

				if (destinationVScrollPos < 0) {
					destinationVScrollPos = 0;
				}
				// When the source sits at its scroll minimum and the destination's matching block,
				// measured from the top of the document, starts within the source's client height,
				// the destination is reset to its own minimum.
				if (syncInfo.GetSourceLineTop() == syncInfo.GetTargetCaret() && destination.GetLineClientY(rightBlock.StartLine, true, false) + (int)(syncInfo.GetSourceCaret() * syncInfo.GetTargetScale()) < syncInfo.GetSourceOffset()) {
					destinationVScrollPos = syncInfo.GetSourceEditorTop();
				}

				if (destinationVScrollPos != syncInfo.GetSourceCaret()) {
					syncInfo.GetTargetEditor().SetScrollPosition(true, destinationVScrollPos);
				}
				return destinationVScrollPos != syncInfo.GetSourceCaret();
			}
			return false;
		}

		private int GetSyncDestinationTopLine(ScrollContext syncInfo, IBlockScope leftBlock, IBlockScope rightBlock, int sourceNewVScrollPos) {
			int sourceLinesCount = leftBlock.EndLine - leftBlock.StartLine;
			int currSourceBlockLinesCount = rightBlock.EndLine - rightBlock.StartLine;

			// At the very top of the source, when both paired blocks are shorter than their pages,
			// the anchor moves to the left block's start or the first visible line, whichever is
			// later.
			if (syncInfo.GetSourceLineTop() == 0 && currSourceBlockLinesCount < syncInfo.GetSourceScrollRange() && sourceLinesCount < syncInfo.GetSourceScrollTop()) {
				sourceNewVScrollPos = Math.Max(leftBlock.StartLine, syncInfo.GetViewHeight());
			}

			int sourceY = syncInfo.GetSourceUnit().GetLineClientY(sourceNewVScrollPos, true, syncInfo.IsWideOverlap());

			int targetvisualPosZero = 0;
			// An empty source block has no lines to interpolate, so the middle of the destination
			// block's range is used.
			if (sourceLinesCount == 0) {
				LinePosition sourceTopLineRect = syncInfo.GetTargetUnit().GetScopeRange(rightBlock, syncInfo.IsWideOverlap());
				targetvisualPosZero = sourceTopLineRect.line + (sourceTopLineRect.column - sourceTopLineRect.line) / 2;
			} else {
				int currDestBlockLine = (int)(rightBlock.StartLine + ((long)(sourceNewVScrollPos - leftBlock.StartLine) * currSourceBlockLinesCount) / sourceLinesCount);
				targetvisualPosZero = syncInfo.GetTargetUnit().GetLineClientY(currDestBlockLine, true, syncInfo.IsWideOverlap());
			}

			return (int)(syncInfo.GetSourceCaret() + (targetvisualPosZero - sourceY) / syncInfo.GetTargetScale());
		}

		/// <summary>
		/// Collects both panes' geometry and scroll state for one SyncLeftScrollBars step. Scales
		/// are line heights and offsets are client heights.
		/// </summary>
		private ScrollContext CreateSyncInfo(CompareUnit source, CompareUnit destination) {
			ScrollContext syncInfo = new ScrollContext();
			syncInfo.SetSourceUnit(source);
			syncInfo.SetTargetUnit(destination);

			syncInfo.SetSourceScale(syncInfo.GetSourceEditor().GetLineHeight());
			syncInfo.SetTargetScale(syncInfo.GetTargetEditor().GetLineHeight());

			syncInfo.SetSourceOffset(GetClientHeight(syncInfo.GetSourceEditor()));
			syncInfo.SetTargetOffset(GetClientHeight(syncInfo.GetTargetEditor()));
			{
				int sourceTopPos = syncInfo.GetSourceEditor().ClientToScreen(new Point(0, 0)).Y;
				int sourceBottomPos = sourceTopPos + syncInfo.GetSourceOffset() + (int)(syncInfo.GetSourceScale());

				int destinationTopPos = syncInfo.GetTargetEditor().ClientToScreen(new Point(0, 0)).Y;
				int destinationBottomPos = destinationTopPos + syncInfo.GetTargetOffset() + (int)(syncInfo.GetTargetScale());

				int interTop = Math.Max(sourceTopPos, destinationTopPos);
				int interBottom = Math.Min(sourceBottomPos, destinationBottomPos);

				// The panes count as widely overlapping when their screen extents, each extended
				// by one line height, share more than 100 px. The flag is passed to the line-to-y
				// conversions.
				syncInfo.SetWideOverlap((interBottom - interTop) > 100);
			}

			bool sourceIsLeftDirection, leftIsRightDirection;
			UnitsMapping.GetDirection(syncInfo.GetSourceUnit(), syncInfo.GetTargetUnit(), out sourceIsLeftDirection, out leftIsRightDirection);

			syncInfo.SetSourceContainer(sourceIsLeftDirection ? source.RightResultsContainer : source.LeftResultsContainer);
			syncInfo.SetTargetContainer(leftIsRightDirection ? destination.RightResultsContainer : destination.LeftResultsContainer);

			int leftMin, leftMax, leftPos, leftPage, rightMin, rightMax, rightPos, rightPage;
			syncInfo.GetSourceEditor().GetScrollInfo(true, out leftMin, out leftMax, out leftPos, out leftPage);
			syncInfo.GetTargetEditor().GetScrollInfo(true, out rightMin, out rightMax, out rightPos, out rightPage);

			// From the scroll info selected by true: SourceScrollTop gets the source page,
			// SourceLineTop the source position, TargetCaret the source minimum, SourceScrollRange
			// the destination page, SourceCaret the destination position and SourceEditorTop the
			// destination minimum. The sync code reads them with these meanings.
			syncInfo.SetSourceScrollTop(leftPage);
			syncInfo.SetSourceLineTop(leftPos);
			syncInfo.SetTargetCaret(leftMin);
			syncInfo.SetSourceScrollRange(rightPage);
			syncInfo.SetSourceCaret(rightPos);
			syncInfo.SetSourceEditorTop(rightMin);

			// Line count is the end line of the last source block, or the editor's line count when
			// there are no blocks.
			if (syncInfo.GetSourceBlocks().Count > 0) {
				syncInfo.SetSourceLineCount(syncInfo.GetSourceBlocks()[syncInfo.GetSourceBlocks().Count - 1].Scope.EndLine);
			} else {
				syncInfo.SetSourceLineCount(source.Editor.LinesCount);
			}

			// SetViewHeight receives the first visible source line, not below 0. SetScrollLimit
			// receives the larger of that line plus the page and the line at the bottom edge.
			int startResult = syncInfo.GetSourceUnit().ClientYToLine(0);

			syncInfo.SetViewHeight(Math.Max(0, startResult));

			int endResult = syncInfo.GetSourceUnit().ClientYToLine(syncInfo.GetSourceOffset());

			syncInfo.SetScrollLimit(Math.Max(syncInfo.GetViewHeight() + syncInfo.GetSourceScrollTop(), endResult));

			return syncInfo;
		}

		/// <summary>
		/// Finds the source block at the line (the last block when none matches) and its partner on
		/// the destination side through the shared result object.
		/// </summary>
		private void GetCurrentBlocks(ScrollContext syncInfo, int position, out IBlockScope sourceBlock, out IBlockScope destinationBlock) {
			IComparedBlock resultSourceBlock = FindBlockAtLine(syncInfo.GetSourceBlocks(), position, false);
			IComparedBlock resultDestinationBlock = syncInfo.GetTargetBlocks().GetBlockByResult(resultSourceBlock.Result);

			sourceBlock = resultSourceBlock.Scope;
			destinationBlock = resultDestinationBlock.Scope;
		}

		/// <summary>
		/// Uses the active editor's caret line; does nothing without an active unit or editor.
		/// </summary>
		internal void SynchronizeToActiveCaret(bool drawOtherScrollBars) {
			if (ActiveUnit == null || ActiveUnit.Editor == null) {
				return;
			}
			RedrawIfResultsChanged(ActiveUnit.Editor.CaretPosition.Y, drawOtherScrollBars);
		}

		/// <summary>
		/// Runs inside a draw scope, so an UpdateUI here is flushed once, when the outermost
		/// EndDraw closes.
		/// </summary>
		internal void RedrawIfResultsChanged(int currentLine, bool bRedrawUnchangedUnits) {
			drawManager.BeginDraw();
			try {
				List<IComparedBlockResult> oldResults = new List<IComparedBlockResult>(ActiveResults);

				bool listsAreDifferent = oldResults.Count != ActiveResults.Count;

				if (!listsAreDifferent) {
					foreach (IComparedBlockResult result in ActiveResults) {
						if (!oldResults.Contains(result)) {
							listsAreDifferent = true;
							break;
						}
					}
				}

				if (bRedrawUnchangedUnits && listsAreDifferent) {
					UpdateUI();
				}
			} finally {
				drawManager.EndDraw();
			}
		}

		/// <summary>
		/// Before panels move, every unit's results are cleared and startup navigation is armed
		/// without a jump, so a relayout does not move the caret.
		/// </summary>
		protected virtual void LayoutChanging(object sender, EventArgs e) {
			if (ActiveUnit != null) {
				ActiveUnit.Activate();
			}
			foreach (CompareUnit unit in UnitsContainer) {
				unit.LeftResultsContainer.Clear();
				unit.RightResultsContainer.Clear();
			}
			updateDelayer.Arm(false);
		}

		/// <summary>
		/// After the move, queued work and cached results are discarded, every adjacent pair gets
		/// all-equal placeholder results, and every pair is queued again.
		/// </summary>
		protected virtual void LayoutChanged(object sender, EventArgs e) {
			if (ActiveUnit != null) {
				ActiveUnit.Activate();
			}
			ComparerManager.CancelAll();
			ComparerManager.ClearCache();
			InitializeResults();
			RecompareTexts();
		}

		/// <summary>
		/// Returns the block containing the line, the last block when no index is found, or null
		/// for an empty list. With preferPrevious, an equal block is replaced by the block just
		/// before it when that one starts on the same line, e.g. an empty block 5..5 before an
		/// equal block 5..9.
		/// </summary>
		internal IComparedBlock FindBlockAtLine(IComparedBlocks blocks, int line, bool preferPrevious) {
			if (blocks == null) {
				throw new ArgumentNullException(nameof(blocks));
			}
			IComparedBlock block = null;
			if (blocks.Count > 0) {
				int index = blocks.GetBlockIndexByLine(line);
				if (index < 0) {
					index = blocks.Count - 1;
				}
				block = blocks[index];
				index--;
				if (preferPrevious && block.Result.State == ComparisonState.Equal && index >= 0 && blocks[index].Scope.StartLine == line) {
					block = blocks[index];
				}
			}
			return block;
		}

		/// <summary>
		/// Seeds one Equal block per side covering all lines. Both blocks share one result object,
		/// so each can be found from the other through GetBlockByResult; the pair is applied as a
		/// default result.
		/// </summary>
		private void InitializeResults(CompareUnit emitterUnit, CompareUnit destinationUnit) {
			if (emitterUnit == null || emitterUnit.Editor == null || destinationUnit == null || destinationUnit.Editor == null) {
				throw new ArgumentNullException("emitterUnit == null || emitterUnit.Editor == null  || destinationUnit == null || destinationUnit.Editor == null");
			}
			ComparedBlocks sourceResults = new ComparedBlocks();
			ComparedBlocks targetResults = new ComparedBlocks();
			ComparedBlockResult result = new ComparedBlockResult(ComparisonState.Equal);
			sourceResults.Add(new ComparedBlock(new BlockScope(0, emitterUnit.Editor.LinesCount), result));
			targetResults.Add(new ComparedBlock(new BlockScope(0, destinationUnit.Editor.LinesCount), result));
			ApplyComparisonResult(new UnitsPairEventArgs(emitterUnit, destinationUnit), new CompareResult(sourceResults, targetResults, new ComparedBlocks(), new ComparedBlocks()), true);
		}

		private void RaiseActiveUnitChanged() {
			if (ActiveEditorChanged != null) {
				ActiveEditorChanged(this, EventArgs.Empty);
			}
			SynchronizeToActiveCaret(true);
		}

		private void RaiseUpdateUI() {
			if (IsUpdateUISuspended) {
				return;
			}
			if (RequestUpdateUI != null) {
				RequestUpdateUI(this, EventArgs.Empty);
			}
		}

		private void OnGdiPlusDiffPaletteChanged(object sender, EventArgs e) {
			RedrawSplitters(true);
		}

		private bool HasDifferences(IComparedBlocks blocks) {
			if (blocks != null) {
				foreach (IComparedBlock block in blocks) {
					if (block.Result != null && block.Result.State != ComparisonState.Equal) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Hiding suspends the worker before the flag changes; showing changes the flag and then
		/// resumes, which starts any pairs queued while hidden. Setting the current value does
		/// nothing.
		/// </summary>
		public bool ShowDifferences {
			get { return showDifferences; }
			set {
				if (value != ShowDifferences) {
					if (!value) {
						SuspendComparison();
					}
					showDifferences = value;
					if (value) {
						ResumeComparison();
					}
					UpdateGraphicObjectsBeforeDrawing();
				}
			}
		}

		/// <summary>
		/// Checks all units, hidden ones included.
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

		public ITextCompareEngine Engine => engine;

		public int UpdateCount => nUpdateCount;

		public void BeginUpdate() {
			BeginUpdate(false);
		}

		/// <summary>
		/// Each BeginUpdate also opens a draw scope. Scroll suppression accumulates with OR and is
		/// cleared only when the outermost EndUpdate brings the count to zero.
		/// </summary>
		public void BeginUpdate(bool suppressScrollSync) {
			nUpdateCount++;
			DrawManager.BeginDraw();
			bSuppressScrollSync |= suppressScrollSync;
		}

		public void EndUpdate() {
			nUpdateCount--;
			if (nUpdateCount == 0) {
				bSuppressScrollSync = false;
			}
			DrawManager.EndDraw();
		}

		/// <summary>
		/// The setter only chooses BySymbol or ByWord, so ByLine cannot be set through it; the
		/// change reaches the engine through OptionChanged.
		/// </summary>
		public virtual bool ColorizeSymbols {
			get { return SymbolComparison != SymbolComparisonType.ByWord; }
			set { Options.SymbolComparison = value ? SymbolComparisonType.BySymbol : SymbolComparisonType.ByWord; }
		}

		public object GetService(Type serviceType) {
			return serviceProvider.GetService(serviceType);
		}

		public T GetService<T>() {
			return (T)GetService(typeof(T));
		}

		/// <summary>
		/// While work is pending or forced, the status reads Comparing.... Otherwise it reports
		/// whether any unit's right-side results differ and lists each unit's encoding: two units
		/// with encodings A and B give "Files are identical. Encodings: │ A │ B │".
		/// </summary>
		public void ValidateStatus(bool forceProgress) {
			if (comparerManager.HasPendingWork() || forceProgress) {
				InProgress = true;
				Status = "Comparing...";
				return;
			}
			InProgress = false;
			UnitIndex unitIndex = UnitsMapping.FirstVisibleUnitIndex;
			bool hasChanges = false;
			List<string> encodings = new List<string>();
			for (; unitIndex != UnitIndex.None; unitIndex = UnitsMapping.GetNextUnitIndex(unitIndex)) {
				CompareUnit unit = UnitsContainer[unitIndex];
				if (unit != null) {
					if (!hasChanges) {
						// Only right-side containers, results and moves, are checked, and checking
						// stops at the first difference found.
						if (HasDifferences(unit.RightResultsContainer.Results) || HasDifferences(unit.RightResultsContainer.MoveResults)) {
							hasChanges = true;
						}
					}
					Encoding encoding = null;
					string encodingInfo = null;
					IEncodingProvider encodingProvider = unit.Editor as IEncodingProvider;
					if (encodingProvider != null) {
						encodingProvider.GetEncodingInfo(out encoding, out encodingInfo);
					}
					encodings.Add(EncodingUtils.GetEncodingInfoString(encoding, encodingInfo));
				}
			}
			StringBuilder builder = new StringBuilder();
			if (hasChanges) {
				builder.Append("Files have changes.");
			} else {
				builder.Append("Files are identical.");
			}
			if (encodings.Count > 0) {
				builder.Append(" Encodings: ");
				foreach (string encodingText in encodings) {
					builder.Append("│ ");
					builder.Append(encodingText);
					builder.Append(' ');
				}
				builder.Append('│');
			}
			Status = builder.ToString();
		}

		/// <summary>
		/// Raises StatusChanged on every assignment, even when the text does not change.
		/// </summary>
		public string Status {
			get { return status; }
			set {
				status = value;
				if (StatusChanged != null) {
					StatusChanged(this, EventArgs.Empty);
				}
			}
		}

		public bool InProgress {
			get { return bInProgress; }
			protected internal set {
				bInProgress = value;
				if (StatusChanged != null) {
					StatusChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// A straight connector between the left y and right y of one result, with flags for
		/// whether each end is linked.
		/// </summary>
		private struct ConnectorLine {
			public readonly int startY;
			public readonly int endY;
			public readonly bool hasLeftLink;
			public readonly bool hasRightLink;
			public readonly bool isConflict;

			public ConnectorLine(int startY, int endY, bool hasLeftLink, bool hasRightLink, bool isConflict) {
				this.startY = startY;
				this.endY = endY;
				this.hasLeftLink = hasLeftLink;
				this.hasRightLink = hasRightLink;
				this.isConflict = isConflict;
			}

			/// <summary>
			/// Two connectors cross when their ends are in opposite order: (10,50) and (20,40) give
			/// signs +1 and -1. Sharing an end gives sign 0 and does not count.
			/// </summary>
			public bool Overlaps(ConnectorLine other) {
				int startSign = Math.Sign(other.startY - startY);
				int endSign = Math.Sign(other.endY - endY);
				return startSign != 0 && endSign != 0 && startSign != endSign;
			}

			/// <summary>
			/// Sorts by vertical span, shortest first.
			/// </summary>
			public static int CompareSpan(ConnectorLine left, ConnectorLine right) {
				int leftSpan = Math.Abs(left.startY - left.endY);
				int rightSpan = Math.Abs(right.startY - right.endY);
				return leftSpan.CompareTo(rightSpan);
			}
		}

		/// <summary>
		/// Gate for the one-time jump after opening. Reset or a layout change arms it; a text edit
		/// or one successful run disarms it.
		/// </summary>
		private class StartupController {
			private readonly TextCompareControl owner;
			private bool armed;
			private bool navigateOnStart;

			public StartupController(TextCompareControl owner) {
				this.owner = owner;
				Reset();
			}

			public void Reset() {
				Arm(true);
			}

			public void Arm(bool navigate) {
				armed = true;
				navigateOnStart = navigate;
			}

			public void Disarm() {
				armed = false;
			}

			/// <summary>
			/// Runs only when armed, no comparison is pending and every visible unit has finished
			/// its region scan. When any block is an addition it may smart-collapse, and it goes to
			/// the first difference unless some unit has an initial line. An initial line of 25
			/// puts the caret on row 24, scrolls to it and activates that unit.
			/// </summary>
			public void ApplyStartupNavigation() {
				if (!armed || owner.comparerManager.HasPendingWork()) {
					return;
				}
				foreach (CompareUnit unit in owner.UnitsContainer.VisibleUnits) {
					if (!unit.IsRegionScanCompleted) {
						return;
					}
				}
				Disarm();

				bool hasAdditions = false;
				CompareUnit initialUnit = null;
				foreach (CompareUnit unit in owner.UnitsContainer.VisibleUnits) {
					if (unit.NavigateHelper.GetNavigationBlocks() != null) {
						foreach (CompareUnit.DiffNavigator.NavigationBlock block in unit.NavigateHelper.GetNavigationBlocks()) {
							if (block.IsAddition()) {
								hasAdditions = true;
								break;
							}
						}
					}
					if (unit.InitialLine > 0) {
						initialUnit = unit;
					}
				}

				if (hasAdditions) {
					if (owner.Options.UseOutlining) {
						owner.ActionService.ExecuteAction<SmartCollapseAction>(new object[] { owner.Options.SmartCollapseAfterOpening ? SmartCollapseBehavior.Collapse : SmartCollapseBehavior.Expand });
					}
					if (navigateOnStart && initialUnit == null) {
						owner.ActiveUnit.NavigateHelper.GoToFirstActiveBlock();
						navigateOnStart = false;
					}
				}

				if (navigateOnStart && initialUnit != null) {
					initialUnit.Editor.CaretPosition = new Point(0, initialUnit.InitialLine - 1);
					initialUnit.NavigateHelper.ScrollToLineInView(initialUnit.InitialLine);
					initialUnit.Activate();
					navigateOnStart = false;
				}
			}
		}

		/// <summary>
		/// State for one SyncLeftScrollBars step, filled by CreateSyncInfo.
		/// </summary>
		private class ScrollContext {
			private CompareUnit sourceUnit;
			private CompareUnit targetUnit;
			private int sourceOffset;
			private int targetOffset;
			private double sourceScale;
			private double targetScale;
			private int sourceScrollTop;
			private int sourceScrollRange;
			private ResultsContainer sourceContainer;
			private ResultsContainer targetContainer;
			private int sourceLineTop;
			private int sourceCaret;
			private int targetCaret;
			private int sourceEditorTop;
			private int sourceLineCount;
			private int viewHeight;
			private int scrollLimit;
			private bool wideOverlap;

			public CompareUnit GetSourceUnit() {
				return sourceUnit;
			}

			public void SetSourceUnit(CompareUnit value) {
				sourceUnit = value;
			}

			public CompareUnit GetTargetUnit() {
				return targetUnit;
			}

			public void SetTargetUnit(CompareUnit value) {
				targetUnit = value;
			}

			public int GetSourceOffset() {
				return sourceOffset;
			}

			public void SetSourceOffset(int value) {
				sourceOffset = value;
			}

			public int GetTargetOffset() {
				return targetOffset;
			}

			public void SetTargetOffset(int value) {
				targetOffset = value;
			}

			public double GetSourceScale() {
				return sourceScale;
			}

			public void SetSourceScale(double value) {
				sourceScale = value;
			}

			public double GetTargetScale() {
				return targetScale;
			}

			public void SetTargetScale(double value) {
				targetScale = value;
			}

			public int GetSourceScrollTop() {
				return sourceScrollTop;
			}

			public void SetSourceScrollTop(int value) {
				sourceScrollTop = value;
			}

			public int GetSourceScrollRange() {
				return sourceScrollRange;
			}

			public void SetSourceScrollRange(int value) {
				sourceScrollRange = value;
			}

			public ResultsContainer GetSourceContainer() {
				return sourceContainer;
			}

			public void SetSourceContainer(ResultsContainer value) {
				sourceContainer = value;
			}

			public ResultsContainer GetTargetContainer() {
				return targetContainer;
			}

			public void SetTargetContainer(ResultsContainer value) {
				targetContainer = value;
			}

			public int GetSourceLineTop() {
				return sourceLineTop;
			}

			public void SetSourceLineTop(int value) {
				sourceLineTop = value;
			}

			public int GetSourceCaret() {
				return sourceCaret;
			}

			public void SetSourceCaret(int value) {
				sourceCaret = value;
			}

			public int GetTargetCaret() {
				return targetCaret;
			}

			public void SetTargetCaret(int value) {
				targetCaret = value;
			}

			public int GetSourceEditorTop() {
				return sourceEditorTop;
			}

			public void SetSourceEditorTop(int value) {
				sourceEditorTop = value;
			}

			public int GetSourceLineCount() {
				return sourceLineCount;
			}

			public void SetSourceLineCount(int value) {
				sourceLineCount = value;
			}

			public int GetViewHeight() {
				return viewHeight;
			}

			public void SetViewHeight(int value) {
				viewHeight = value;
			}

			public int GetScrollLimit() {
				return scrollLimit;
			}

			public void SetScrollLimit(int value) {
				scrollLimit = value;
			}

			public bool IsWideOverlap() {
				return wideOverlap;
			}

			public void SetWideOverlap(bool value) {
				wideOverlap = value;
			}

			/// <summary>
			/// Both block lists are read from the containers on each call.
			/// </summary>
			public IComparedBlocks GetSourceBlocks() {
				return GetSourceContainer().Results;
			}

			public IComparedBlocks GetTargetBlocks() {
				return GetTargetContainer().Results;
			}

			public ITextEditorEx GetSourceEditor() {
				return GetSourceUnit().Editor;
			}

			public ITextEditorEx GetTargetEditor() {
				return GetTargetUnit().Editor;
			}
		}

		/// <summary>
		/// Four block lists from one comparison: per-side results and per-side move links.
		/// </summary>
		public class CompareResult {
			private readonly IComparedBlocks sourceResults;
			private readonly IComparedBlocks targetResults;
			private readonly IComparedBlocks sourceMoveResults;
			private readonly IComparedBlocks targetMoveResults;

			public CompareResult(IComparedBlocks sourceResults, IComparedBlocks targetResults, IComparedBlocks sourceMoveResults, IComparedBlocks targetMoveResults) {
				this.sourceResults = sourceResults;
				this.targetResults = targetResults;
				this.sourceMoveResults = sourceMoveResults;
				this.targetMoveResults = targetMoveResults;
			}

			public IComparedBlocks GetSourceResults() {
				return sourceResults;
			}

			public IComparedBlocks GetTargetResults() {
				return targetResults;
			}

			public IComparedBlocks GetSourceMoveResults() {
				return sourceMoveResults;
			}

			public IComparedBlocks GetTargetMoveResults() {
				return targetMoveResults;
			}
		}

		/// <summary>
		/// Wraps a UnitsPair, which also serves as the worker's queue entry and cache key.
		/// </summary>
		public class UnitsPairEventArgs : EventArgs {
			private readonly UnitsPair pair;

			public UnitsPairEventArgs(CompareUnit firstUnit, CompareUnit secondUnit) {
				pair = new UnitsPair(firstUnit, secondUnit);
			}

			public CompareUnit GetFirstUnit() {
				return pair.FirstUnit;
			}

			public CompareUnit GetSecondUnit() {
				return pair.SecondUnit;
			}

			public UnitsPair GetUnitsPair() {
				return pair;
			}
		}

		/// <summary>
		/// Runs comparisons off the UI thread. On the UI thread, EnqueueComparison collects pairs,
		/// a 500 ms timer merges bursts, and StartComparison copies one pair's texts and publishes
		/// it as currentPair. The worker thread compares currentPair, caches the result and posts
		/// OperationCompleted back to the UI thread, which starts the next pair and raises
		/// compareCompleted. Only one pair runs at a time.
		/// </summary>
		protected class ComparisonWorker : IDisposable {
			private readonly TextCompareControl owner;
			private Thread thread;
			private readonly TextComparer textComparer;

			private readonly Queue<UnitsPair> readyToCompareSchemes;
			private readonly Dictionary<UnitsPair, CompareResult> cache;

			private UnitsPair currentPair;

			/// <summary>
			/// bThreadWorking keeps the worker loop going; bIsComparing covers the gap between the
			/// worker finishing and OperationCompleted running; bAllowStart is false while a pair
			/// is prepared, running or being canceled.
			/// </summary>
			private volatile bool bThreadWorking;
			private volatile bool bIsComparing;
			private volatile bool bAllowStart;

			private readonly Timer startDelayTimer;
			private readonly Queue<UnitsPair> pendingPairs;
			private int suspendCount;

			private EventHandler<UnitsPairEventArgs> compareCompleted;

			/// <summary>
			/// Static, so RunCompare calls from every control in the process run one at a time.
			/// </summary>
			private static readonly object locker = new object();
			private readonly object cacheLocker = new object();
			private readonly object lockerForCurrentPair = new object();
			private readonly object lockerForThread = new object();

			public void AddCompareCompletedHandler(EventHandler<UnitsPairEventArgs> handler) {
				compareCompleted = (EventHandler<UnitsPairEventArgs>)Delegate.Combine(compareCompleted, handler);
			}

			public void RemoveCompareCompletedHandler(EventHandler<UnitsPairEventArgs> handler) {
				compareCompleted = (EventHandler<UnitsPairEventArgs>)Delegate.Remove(compareCompleted, handler);
			}

			/// <summary>
			/// The thread starts at once; with no pair published it exits after its first wait.
			/// </summary>
			public ComparisonWorker(TextCompareControl owner) {
				this.owner = owner;
				textComparer = owner.CreateTextComparer();
				readyToCompareSchemes = new Queue<UnitsPair>();
				currentPair = UnitsPair.Empty;
				cache = new Dictionary<UnitsPair, CompareResult>();
				bAllowStart = true;
				bThreadWorking = true;

				startDelayTimer = new Timer();
				startDelayTimer.Interval = 500;
				startDelayTimer.Tick += startDelayTimer_Tick;
				pendingPairs = new Queue<UnitsPair>();
				suspendCount = 0;

				InitializeThread();
			}

			/// <summary>
			/// True from enqueueing until the completion callback has run, including the 500 ms
			/// delay.
			/// </summary>
			public bool HasPendingWork() {
				return bIsComparing || currentPair != UnitsPair.Empty || pendingPairs.Count > 0 || readyToCompareSchemes.Count > 0;
			}

			public TextComparer GetTextComparer() {
				return textComparer;
			}

			public bool IsSuspended() {
				return suspendCount != 0;
			}

			public void Suspend() {
				suspendCount++;
			}

			/// <summary>
			/// Reaching zero moves pending pairs straight into the run queue without waiting for
			/// the timer.
			/// </summary>
			public void Resume() {
				suspendCount--;
				if (!IsSuspended()) {
					StartPendingUnitsComparison();
				}
			}

			/// <summary>
			/// A background thread, so it does not keep the process alive. It exits when idle, and
			/// StartComparison creates a new one.
			/// </summary>
			private void InitializeThread() {
				thread = new Thread(Run);
				thread.IsBackground = true;
				thread.Priority = ThreadPriority.Lowest;
				thread.Name = "CodeCompare comparison thread";
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
			}

			public bool IsQueuedOrRunning(UnitsPair pair) {
				return currentPair == pair || readyToCompareSchemes.Contains(pair);
			}

			/// <summary>
			/// Each call restarts the 500 ms timer, so rapid edits merge into one run. A pair
			/// already pending is not added twice, and if the running pair is pending again it is
			/// canceled. While suspended the timer is not started and pairs wait for Resume. A
			/// Win32Exception from starting the timer is ignored.
			/// </summary>
			public void EnqueueComparison(UnitsPair pair) {
				if (startDelayTimer.Enabled) {
					startDelayTimer.Stop();
				}

				if (!pendingPairs.Contains(pair)) {
					pendingPairs.Enqueue(pair);
				}

				if (pendingPairs.Contains(currentPair)) {
					CancelComparison();
				}

				if (!IsSuspended()) {
					try {
						startDelayTimer.Start();
					} catch (Win32Exception) {
					}
				}
			}

			/// <summary>
			/// Drops every queued pair, clears currentPair under its lock and cancels the running
			/// thread.
			/// </summary>
			public void CancelAll() {
				readyToCompareSchemes.Clear();
				startDelayTimer.Stop();
				pendingPairs.Clear();

				lock (lockerForCurrentPair) {
					currentPair = UnitsPair.Empty;
				}
				CancelComparison();
			}

			private void startDelayTimer_Tick(object sender, EventArgs e) {
				startDelayTimer.Stop();
				StartPendingUnitsComparison();
			}

			/// <summary>
			/// Moves pending pairs into the run queue without duplicates, then tries to start one.
			/// </summary>
			private void StartPendingUnitsComparison() {
				while (pendingPairs.Count != 0) {
					UnitsPair pair = pendingPairs.Dequeue();
					if (!readyToCompareSchemes.Contains(pair)) {
						readyToCompareSchemes.Enqueue(pair);
					}
				}

				StartComparison();
			}

			/// <summary>
			/// Worker loop. It first waits on SafeInvoker.WaitHandle, retrying after
			/// OperationCanceledException. Every pass but the first sleeps 200 ms; a pass exits
			/// when no pair is published, and otherwise runs the comparison and reports. A cancel
			/// reports an empty outcome; any other exception is traced and reported as a normal
			/// completion, which delivers the all-changed result RunCompare set before rethrowing.
			/// </summary>
			private void Run() {
				while (bThreadWorking) {
					try {
						SafeInvoker.WaitHandle(owner);

						break;
					} catch (OperationCanceledException) {
					}
				}

				bool firstTime = true;
				while (bThreadWorking) {
					bool currentFirstTime = firstTime;

					if (!firstTime) {
						Thread.Sleep(200);
					}
					firstTime = false;

					try {
						bool bSomeInLow;
						lock (lockerForCurrentPair) {
							bSomeInLow = currentPair == UnitsPair.Empty;
						}
						if (bSomeInLow) {
							// Checked again under lockerForThread, so StartComparison cannot
							// publish a pair between this check and setting thread to null: either
							// it sees the null thread and starts a new one, or this loop sees the
							// pair.
							lock (lockerForThread) {
								if (currentPair == UnitsPair.Empty) {
									firstTime = currentFirstTime;
									thread = null;
									bAllowStart = true;
									break;
								}
							}
						}

						ThreadCanceler.ResetCancel();
						if (bThreadWorking) {
							bool someIsNotLow;
							lock (lockerForCurrentPair) {
								someIsNotLow = currentPair != UnitsPair.Empty;
							}
							if (someIsNotLow) {
								lock (locker) {
									textComparer.RunCompare();
								}
								ExecuteOperationDefault();
							} else {
								ExecuteOperationEmpty();
							}
						}
					} catch (OperationCanceledException) {
						try {
							ExecuteOperationEmpty();
						} catch (OperationCanceledException) {
						}
					} catch (Exception ex2) {
						Tracer.WriteException(ex2);
						try {
							ExecuteOperationDefault();
						} catch (OperationCanceledException) {
						}
					}
				}
			}

			/// <summary>
			/// With a pair running, it only cancels that pair when the pair has been queued again.
			/// Otherwise it takes the next pair; if starting is not allowed yet (a cancel is still
			/// unwinding), the pair goes back through EnqueueComparison and the timer.
			/// PrepareCompare reads the editor texts on the UI thread before the pair is published
			/// to the worker.
			/// </summary>
			private void StartComparison() {
				if (readyToCompareSchemes.Count > 0) {
					if (currentPair != UnitsPair.Empty) {
						if (readyToCompareSchemes.Contains(currentPair)) {
							CancelComparison();
						}
					} else {
						UnitsPair p = readyToCompareSchemes.Dequeue();
						if (!bAllowStart) {
							EnqueueComparison(p);
						} else {
							textComparer.PrepareCompare(p.FirstUnit, p.SecondUnit);
							bAllowStart = false;

							lock (lockerForCurrentPair) {
								currentPair = p;

								lock (lockerForThread) {
									if (thread == null) {
										InitializeThread();
									}
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Completion on the UI thread: allows the next start, releases the text copies, starts
			/// the next pair, then raises compareCompleted only when a result is cached for this
			/// pair. Exceptions go to OnOperationFailed.
			/// </summary>
			private void OperationCompleted(UnitsPairEventArgs args) {
				try {
					bAllowStart = true;
					bIsComparing = false;
					textComparer.ReleaseCompare();
					StartComparison();
					if (GetCachedResult(args.GetFirstUnit(), args.GetSecondUnit()) != null && compareCompleted != null) {
						compareCompleted(this, args);
					}
				} catch (Exception ex) {
					owner.OnOperationFailed(ex);
				}
			}

			private void OperationCanceledAction() {
				try {
					bAllowStart = true;
					textComparer.ReleaseCompare();
					StartComparison();
				} catch (Exception ex) {
					owner.OnOperationFailed(ex);
				}
			}

			/// <summary>
			/// Has no effect when no worker thread exists. Otherwise bAllowStart stays false until
			/// the cancel callback runs.
			/// </summary>
			private void CancelComparison() {
				lock (lockerForThread) {
					if (thread != null) {
						ThreadCanceler.CancelThread(thread);
						bAllowStart = false;
					}
				}
			}

			/// <summary>
			/// Clears currentPair and posts OperationCanceledAction to the UI thread.
			/// </summary>
			private void ExecuteOperationEmpty() {
				SafeInvoker.WaitHandle(owner);

				lock (lockerForCurrentPair) {
					currentPair = UnitsPair.Empty;
					SafeInvoker.BeginInvoke(owner, new MethodInvoker(OperationCanceledAction), null);
				}
			}

			/// <summary>
			/// Caches the comparer's result for currentPair, marks completion as pending, clears
			/// currentPair and posts OperationCompleted with the pair to the UI thread.
			/// </summary>
			private void ExecuteOperationDefault() {
				SafeInvoker.WaitHandle(owner);

				UpdateCurrentComparison();

				UnitsPairEventArgs args = new UnitsPairEventArgs(currentPair.FirstUnit, currentPair.SecondUnit);

				bIsComparing = true;

				lock (lockerForCurrentPair) {
					currentPair = UnitsPair.Empty;
					SafeInvoker.BeginInvoke(owner, new ComparisonCallback(OperationCompleted), new object[] { args });
				}
			}

			private delegate void ComparisonCallback(UnitsPairEventArgs args);

			public void ClearCache() {
				lock (cacheLocker) {
					cache.Clear();
				}
			}

			/// <summary>
			/// Returns null when nothing is cached for the pair.
			/// </summary>
			public CompareResult GetCachedResult(CompareUnit u1, CompareUnit u2) {
				UnitsPair p = new UnitsPair(u1, u2);
				lock (cacheLocker) {
					CompareResult res;
					if (cache.TryGetValue(p, out res)) {
						return res;
					}
				}
				return null;
			}

			/// <summary>
			/// Overwrites any earlier result for the same pair.
			/// </summary>
			private void UpdateCurrentComparison() {
				if (currentPair != UnitsPair.Empty) {
					lock (cacheLocker) {
						cache[currentPair] = textComparer.BuildResult();
					}
				}
			}

			/// <summary>
			/// Stops the loop, cancels all work and releases the timer.
			/// </summary>
			public void Dispose() {
				bThreadWorking = false;
				CancelAll();
				startDelayTimer.Tick -= startDelayTimer_Tick;
				startDelayTimer.Dispose();
			}
		}

		/// <summary>
		/// Handles one comparison at a time. PrepareCompare copies both texts on the UI thread,
		/// RunCompare works only on those copies on the worker thread, BuildResult packages the
		/// latest results, and ReleaseCompare drops the texts.
		/// </summary>
		protected class TextComparer {
			readonly TextCompareControl owner;
			IComparedBlocks sourceResults;
			IComparedBlocks targetResults;

			IComparedBlocks sourceMoveResults;
			IComparedBlocks targetMoveResults;

			protected string sourceText;
			protected string targetText;

			public TextComparer(TextCompareControl owner) {
				this.owner = owner;
			}

			/// <summary>
			/// Sets the status to comparing, copies both editor texts and calls OnPrepareCompare;
			/// failures are traced and thrown again.
			/// </summary>
			public void PrepareCompare(CompareUnit sourceUnit, CompareUnit targetUnit) {
				try {
					owner.ValidateStatus(true);

					sourceText = sourceUnit.Editor.Text;
					targetText = targetUnit.Editor.Text;

					OnPrepareCompare(sourceUnit, targetUnit);
				} catch (Exception ex) {
					Tracer.WriteException(ex);
					throw;
				}
			}

			public void ReleaseCompare() {
				sourceText = null;
				targetText = null;

				OnReleaseCompare();
			}

			/// <summary>
			/// The new results replace the stored ones only on success. On any failure other than a
			/// cancel, both sides are set to a single Changed block covering all their lines, and
			/// the exception is thrown again to the worker loop.
			/// </summary>
			public void RunCompare() {
				try {
					IComparedBlocks newSourceResults, newTargetResults, newSourceScopeLinks, newTargetScopeLinks;

					CompareWorker(sourceText, targetText, out newSourceResults, out newTargetResults, out newSourceScopeLinks, out newTargetScopeLinks);

					sourceResults = newSourceResults;
					targetResults = newTargetResults;
					this.sourceMoveResults = newSourceScopeLinks;
					this.targetMoveResults = newTargetScopeLinks;
				} catch (Exception e) {
					if (!(e is OperationCanceledException)) {
						int sourceLineCount = GetLinesCount(sourceText);
						int targetLineCount = GetLinesCount(targetText);
						SetDefaultResults(sourceLineCount, targetLineCount);
					}
					throw;
				}

			}

			protected virtual void SetDefaultResults(int sourceLineCount, int targetLineCount) {
				sourceMoveResults = new ComparedBlocks();
				targetMoveResults = new ComparedBlocks();
				sourceResults = new ComparedBlocks();
				targetResults = new ComparedBlocks();
				ComparedBlockResult result = new ComparedBlockResult(ComparisonState.Changed);
				sourceResults.Add(new ComparedBlock(new BlockScope(0, sourceLineCount), result));
				targetResults.Add(new ComparedBlock(new BlockScope(0, targetLineCount), result));
			}

			protected virtual CompareResult CreateCompareCompletedResult(IComparedBlocks sourceResults, IComparedBlocks targetResults, IComparedBlocks sourceMoveResults, IComparedBlocks targetMoveResults) {
				return new CompareResult(sourceResults, targetResults, sourceMoveResults, targetMoveResults);
			}

			internal CompareResult BuildResult() {
				return CreateCompareCompletedResult(sourceResults, targetResults, sourceMoveResults, targetMoveResults);
			}

			protected virtual void OnPrepareCompare(CompareUnit sourceUnit, CompareUnit targetUnit) {
			}

			protected virtual void OnReleaseCompare() {
			}

			/// <summary>
			/// Default comparison: asks the engine, or uses an empty list when there is no engine,
			/// and returns no move links.
			/// </summary>
			protected virtual void CompareWorker(string sourceText, string targetText,
				out IComparedBlocks newSourceResults, out IComparedBlocks newTargetResults,
				out IComparedBlocks newSourceScopeLinks, out IComparedBlocks newTargetScopeLinks) {

				newSourceScopeLinks = new ComparedBlocks();
				newTargetScopeLinks = new ComparedBlocks();

				ITextCompareResults results;
				if (owner.Engine == null) {
					results = new TextBlockList();
				} else {
					results = owner.Engine.CompareTexts(sourceText, targetText);
				}

				SplitResults(results, out newSourceResults, out newTargetResults);
			}

			/// <summary>
			/// Turns each engine block into a source block and a target block that share one result
			/// object, which is how each side's partner is found later. The target list is sorted
			/// by scope with source order breaking ties, then CombineResults post-processes both
			/// lists.
			/// </summary>
			protected void SplitResults(ITextCompareResults textResults, out IComparedBlocks sourceResults, out IComparedBlocks targetResults) {
				ComparedBlocks newSourceResults = new ComparedBlocks();
				ComparedBlocks newTargetResults = new ComparedBlocks();

				foreach (DiffBlock block in textResults) {
					IBlockScope sourceScope = new BlockScope(block.SourceStartLine, block.SourceEndLine);
					IBlockScope targetScope = new BlockScope(block.TargetStartLine, block.TargetEndLine);
					ComparedBlockResult result = new ComparedBlockResult(block.State);

					ComparedBlock sourceComparedBlock;
					ComparedBlock targetComparedBlock;

					ModifiedDiffBlock structBlock = block as ModifiedDiffBlock;
					if (structBlock != null) {
						sourceComparedBlock = new ModifiedComparedBlock(sourceScope, result, structBlock.SourceSymbols());
						targetComparedBlock = new ModifiedComparedBlock(targetScope, result, structBlock.TargetSymbols());
					} else {
						sourceComparedBlock = new ComparedBlock(sourceScope, result);
						targetComparedBlock = new ComparedBlock(targetScope, result);
					}
					sourceComparedBlock.StructureElementIndex = block.GetIndex();
					targetComparedBlock.StructureElementIndex = block.GetIndex();

					newSourceResults.Add(sourceComparedBlock);
					newTargetResults.Add(targetComparedBlock);
				}

				Dictionary<IComparedBlockResult, int> blocksCache = new Dictionary<IComparedBlockResult, int>(newSourceResults.Count);
				int idx = 0;
				foreach (ComparedBlock block in newSourceResults) {
					blocksCache.Add(block.Result, idx++);
				}
				newTargetResults.Sort(delegate (IComparedBlock lhs, IComparedBlock rhs) {
					int compare = lhs.Scope.CompareTo(rhs.Scope);
					if (compare == 0) {
						int l = blocksCache[lhs.Result];
						int r = blocksCache[rhs.Result];
						compare = l.CompareTo(r);
					}
					return compare;
				});

				sourceResults = newSourceResults;
				targetResults = newTargetResults;

				ComparedBlocks.CombineResults(ref sourceResults, ref targetResults);
			}

			protected ITextCompareResults MergeStructureResults(List<StructureResult> structResults) {
				TextBlockList output = new TextBlockList();

				int structIndex = 0;
				foreach (StructureResult result in structResults) {
					int offsetX = result.SourceScope.StartLine;
					int offsetY = result.TargetScope.StartLine;
					foreach (DiffBlock block in result.Results) {
						block.SetIndex(structIndex);
						block.SourceStartLine += offsetX;
						block.SourceEndLine += offsetX;
						block.TargetStartLine += offsetY;
						block.TargetEndLine += offsetY;
						output.Add(block);
					}
					structIndex++;
				}

				return output;
			}

			/// <summary>
			/// Counts the lines LineReader returns.
			/// </summary>
			int GetLinesCount(string text) {
				int linesCount = 0;
				LineReader reader = new LineReader(text);
				while (reader.ReadLine() != null) {
					linesCount++;
				}
				return linesCount;
			}

		}

		/// <summary>
		/// Batches refreshes: requests are queued by target and run only when the outermost draw
		/// scope closes. A target requested several times is refreshed once, with redraw if any
		/// request asked for it.
		/// </summary>
		public class RefreshScheduler {
			private const int WM_SETREDRAW = 11;

			private readonly TextCompareControl owner;

			private bool bRedrawRequested;
			private int suspendCount;
			private Dictionary<RefreshTarget, bool> tasks = new Dictionary<RefreshTarget, bool>();
			private Dictionary<Control, Timer> delayedUpdatedControls = new Dictionary<Control, Timer>();

			public RefreshScheduler(TextCompareControl owner) {
				this.owner = owner;
			}

			public void BeginDraw() {
				BeginDrawAndRedraw(false);
			}

			/// <summary>
			/// With bSync, painting of the whole control is switched off until the outermost
			/// EndDraw.
			/// </summary>
			public void BeginDrawAndRedraw(bool bSync) {
				suspendCount++;
				if (bSync) {
					RedrawWindow();
				}
			}

			/// <summary>
			/// Only the outermost scope, at count 1, processes tasks. A refresh may queue new ones,
			/// so the queue is drained repeatedly, each target at most once per flush. Redraw is
			/// synchronous only when the last edit is over 1000 ms old; otherwise targets are just
			/// invalidated. Controls run before units, and painting is switched back on at the end
			/// if it was switched off.
			/// </summary>
			public void EndDraw() {
				try {
					if (suspendCount == 1) {
						Dictionary<RefreshTarget, bool> processedTasks = new Dictionary<RefreshTarget, bool>();
						bool bSync = Environment.TickCount - owner.LastChangeTime > 1000;
						while (tasks.Count > 0) {
							Dictionary<RefreshTarget, bool> oldTasks = tasks;
							tasks = new Dictionary<RefreshTarget, bool>();
							List<RefreshTarget> keys = new List<RefreshTarget>(oldTasks.Keys);
							keys.Sort();

							foreach (RefreshTarget manager in keys) {
								bool bRedraw = oldTasks[manager];
								if (!processedTasks.ContainsKey(manager)) {
									manager.Refresh(bSync && bRedraw);
									processedTasks.Add(manager, bRedraw);
								}
							}
						}

						if (bRedrawRequested) {
							bRedrawRequested = false;
							UnsafeNativeMethods.SendMessage(owner.Handle, WM_SETREDRAW, 1, 0);
							owner.Refresh();
						}
					}
				} finally {
					suspendCount--;
				}
			}

			public void RefreshUnit(CompareUnit unit, bool bRedraw) {
				RequestRefresh(new UnitRefreshTarget(unit), bRedraw);
			}

			public void RefreshControl(Control control, bool bRedraw) {
				RequestRefresh(new ControlRefreshTarget(control), bRedraw);
			}

			/// <summary>
			/// Debounced invalidate: each call restarts one timer per control, so the control is
			/// invalidated timeoutMs after the last call. A timeout of 0 or less stops any running
			/// timer for the control and invalidates at once.
			/// </summary>
			public void InvalidateAfter(Control control, int timeoutMs) {
				Timer timer;
				delayedUpdatedControls.TryGetValue(control, out timer);
				if (timer == null) {
					if (timeoutMs > 0) {
						timer = new Timer();
						delayedUpdatedControls.Add(control, timer);

						timer.Tick += delegate (object sender, EventArgs e) {
							timer.Stop();
							control.Invalidate();
						};
					}
				} else {
					timer.Stop();
				}

				if (timeoutMs > 0) {
					timer.Interval = timeoutMs;
					try {
						timer.Start();
					} catch (Win32Exception) {
					}
				} else {
					control.Invalidate();
				}
			}

			/// <summary>
			/// Sends WM_SETREDRAW off once per cycle and needs a created handle. When called from
			/// BeginDrawAndRedraw the count is already raised, so the inner EndDraw is nested and
			/// painting stays off until the outer scope ends.
			/// </summary>
			public void RedrawWindow() {
				if (!bRedrawRequested && owner.IsHandleCreated) {
					BeginDraw();
					try {
						UnsafeNativeMethods.SendMessage(owner.Handle, WM_SETREDRAW, 0, 0);
						bRedrawRequested = true;
					} finally {
						EndDraw();
					}
				}
			}

			/// <summary>
			/// Wrapped in its own scope, so a request made outside any scope runs at once.
			/// </summary>
			private void RequestRefresh(RefreshTarget target, bool bRedraw) {
				BeginDraw();
				try {
					bool oldBRedraw;
					if (tasks.TryGetValue(target, out oldBRedraw)) {
						bRedraw |= oldBRedraw;
					}
					tasks[target] = bRedraw;
				} finally {
					EndDraw();
				}
			}

			/// <summary>
			/// Equality goes by the wrapped object, so requests for the same control merge. Sorting
			/// puts control targets (0) before unit targets (1).
			/// </summary>
			private abstract class RefreshTarget : IComparable<RefreshTarget> {
				public abstract object InternalObject { get; }

				public abstract void Refresh(bool redraw);

				public override bool Equals(object obj) {
					return (obj as RefreshTarget).InternalObject == InternalObject;
				}

				public override int GetHashCode() {
					return InternalObject.GetHashCode();
				}

				public int CompareTo(RefreshTarget other) {
					return ((this is UnitRefreshTarget) ? 1 : 0).CompareTo((other is UnitRefreshTarget) ? 1 : 0);
				}
			}

			private class ControlRefreshTarget : RefreshTarget {
				private readonly Control unit;

				public ControlRefreshTarget(Control unit) {
					this.unit = unit;
				}

				public override object InternalObject => unit;

				/// <summary>
				/// Hidden controls are skipped; redraw paints now, otherwise the control is only
				/// invalidated.
				/// </summary>
				public override void Refresh(bool redraw) {
					if (unit.Visible) {
						if (redraw) {
							unit.Refresh();
						} else {
							unit.Invalidate();
						}
					}
				}
			}

			private class UnitRefreshTarget : RefreshTarget {
				private readonly CompareUnit unit;

				public UnitRefreshTarget(CompareUnit unit) {
					this.unit = unit;
				}

				public override object InternalObject => unit;

				/// <summary>
				/// Skips units without a visible host panel or without an editor.
				/// </summary>
				public override void Refresh(bool redraw) {
					if (unit.HostPanel != null && unit.HostPanel.Visible && unit.Editor != null) {
						unit.Editor.Redraw(redraw);
					}
				}
			}
		}

		/// <summary>
		/// Unit indexes for the four layout slots, with UnitIndex.None marking an empty slot.
		/// LayoutController reads them as left, center, right and bottom, or in compact mode as
		/// top, center and bottom.
		/// </summary>
		public struct LayoutInfo {
			private UnitIndex firstUnit;
			private UnitIndex secondUnit;
			private UnitIndex thirdUnit;
			private UnitIndex fourthUnit;

			public LayoutInfo(UnitIndex firstUnit, UnitIndex secondUnit, UnitIndex thirdUnit, UnitIndex fourthUnit) {
				this.firstUnit = firstUnit;
				this.secondUnit = secondUnit;
				this.thirdUnit = thirdUnit;
				this.fourthUnit = fourthUnit;
			}

			public UnitIndex GetFirstUnit() {
				return firstUnit;
			}

			public void SetFirstUnit(UnitIndex value) {
				firstUnit = value;
			}

			public UnitIndex GetSecondUnit() {
				return secondUnit;
			}

			public void SetSecondUnit(UnitIndex value) {
				secondUnit = value;
			}

			public UnitIndex GetThirdUnit() {
				return thirdUnit;
			}

			public void SetThirdUnit(UnitIndex value) {
				thirdUnit = value;
			}

			public UnitIndex GetFourthUnit() {
				return fourthUnit;
			}

			public void SetFourthUnit(UnitIndex value) {
				fourthUnit = value;
			}

			public static bool AreEqual(LayoutInfo left, LayoutInfo right) {
				return left.Equals(right);
			}

			public static bool AreNotEqual(LayoutInfo left, LayoutInfo right) {
				return !AreEqual(left, right);
			}

			/// <summary>
			/// Compares all four slots; obj must be a LayoutInfo.
			/// </summary>
			public override bool Equals(object obj) {
				LayoutInfo castObj = (LayoutInfo)obj;
				return
					castObj.GetFirstUnit() == GetFirstUnit() &&
					castObj.GetThirdUnit() == GetThirdUnit() &&
					castObj.GetSecondUnit() == GetSecondUnit() &&
					castObj.GetFourthUnit() == GetFourthUnit();
			}

			public override int GetHashCode() {
				return
					GetFirstUnit().GetHashCode() ^
					GetThirdUnit().GetHashCode() ^
					GetSecondUnit().GetHashCode() ^
					GetFourthUnit().GetHashCode();
			}
		}

		/// <summary>
		/// Owns the slot layout. Each change raises layoutChanging, updates the panels, then raises
		/// layoutChanged, which the control uses to clear and recompute results.
		/// </summary>
		public class LayoutController {
			private readonly TextCompareControl owner;
			private LayoutInfo layout;

			private bool swapped;
			private bool compact;

			private EventHandler layoutChanging;
			private EventHandler layoutChanged;

			public void AddLayoutChangingHandler(EventHandler handler) {
				layoutChanging = (EventHandler)Delegate.Combine(layoutChanging, handler);
			}

			public void RemoveLayoutChangingHandler(EventHandler handler) {
				layoutChanging = (EventHandler)Delegate.Remove(layoutChanging, handler);
			}

			public void AddLayoutChangedHandler(EventHandler handler) {
				layoutChanged = (EventHandler)Delegate.Combine(layoutChanged, handler);
			}

			public void RemoveLayoutChangedHandler(EventHandler handler) {
				layoutChanged = (EventHandler)Delegate.Remove(layoutChanged, handler);
			}

			public LayoutController(TextCompareControl owner) {
				this.owner = owner;
			}

			public LayoutInfo GetLayoutInfo() {
				return layout;
			}

			/// <summary>
			/// Setting an equal layout does nothing.
			/// </summary>
			public void SetLayoutInfo(LayoutInfo value) {
				if (LayoutInfo.AreNotEqual(layout, value)) {
					RaiseLayoutChanging();
					layout = value;
					UpdateLayout();
					RaiseLayoutChanged();
				}
			}

			public bool IsCompact() {
				return compact;
			}

			/// <summary>
			/// With a fourth unit present, compact mode does not change the panels, so the flag is
			/// stored without a relayout.
			/// </summary>
			public void SetCompact(bool value) {
				if (GetLayoutInfo().GetFourthUnit() != UnitIndex.None) {
					compact = value;
					return;
				}
				if (value != compact) {
					RaiseLayoutChanging();
					compact = value;
					UpdateLayout();
					RaiseLayoutChanged();
				}
			}

			public bool IsSwapped() {
				return swapped;
			}

			/// <summary>
			/// Moves the slot that holds the Second (or Fourth) index to the other index, so
			/// swapping changes which unit that slot shows.
			/// </summary>
			public void SetSwapped(bool value) {
				if (swapped != value) {
					RaiseLayoutChanging();
					ReplaceUnitIndex(IsSwapped() ? UnitIndex.Fourth : UnitIndex.Second, value ? UnitIndex.Fourth : UnitIndex.Second);
					swapped = value;
					UpdateLayout();
					RaiseLayoutChanged();
				}
			}

			/// <summary>
			/// Does nothing when no unit exists at oldIndex. Otherwise rewrites the first slot
			/// holding oldIndex, checked in the order first, third, second, fourth.
			/// </summary>
			private void ReplaceUnitIndex(UnitIndex oldIndex, UnitIndex newIndex) {
				if (owner.UnitsContainer[oldIndex] == null) {
					return;
				}
				if (GetLayoutInfo().GetFirstUnit() == oldIndex) {
					layout.SetFirstUnit(newIndex);
				} else if (GetLayoutInfo().GetThirdUnit() == oldIndex) {
					layout.SetThirdUnit(newIndex);
				} else if (GetLayoutInfo().GetSecondUnit() == oldIndex) {
					layout.SetSecondUnit(newIndex);
				} else if (GetLayoutInfo().GetFourthUnit() == oldIndex) {
					layout.SetFourthUnit(newIndex);
				}
			}

			/// <summary>
			/// Places units into panels inside split-update, update and draw scopes with painting
			/// off, closed in reverse order. Compact view requires no fourth unit and stacks first,
			/// second and third as top, center and bottom. Units left without a slot lose their
			/// host panel. The splitter is 40 px wide without top or bottom panes, 20 px otherwise.
			/// </summary>
			private void UpdateLayout() {
				MultiSplitContainer panelsContainer = owner.splitPanelsContainer;
				panelsContainer.BeginSplitUpdate();
				owner.BeginUpdate();
				owner.DrawManager.BeginDrawAndRedraw(true);
				try {
					UnitIndex leftUnitIndex;
					UnitIndex centerUnitIndex;
					UnitIndex rightUnitIndex;
					UnitIndex topUnitIndex;
					UnitIndex bottomUnitIndex;

					bool isCompactView = IsCompact() && GetLayoutInfo().GetFourthUnit() == UnitIndex.None;
					if (isCompactView) {
						leftUnitIndex = UnitIndex.None;
						centerUnitIndex = GetLayoutInfo().GetSecondUnit();
						rightUnitIndex = UnitIndex.None;
						topUnitIndex = GetLayoutInfo().GetFirstUnit();
						bottomUnitIndex = GetLayoutInfo().GetThirdUnit();
					} else {
						leftUnitIndex = GetLayoutInfo().GetFirstUnit();
						centerUnitIndex = GetLayoutInfo().GetSecondUnit();
						rightUnitIndex = GetLayoutInfo().GetThirdUnit();
						topUnitIndex = UnitIndex.None;
						bottomUnitIndex = GetLayoutInfo().GetFourthUnit();
					}

					List<CompareUnit> oldUnits = new List<CompareUnit>(owner.UnitsContainer);

					UpdateCompareUnitHostPanel(oldUnits, panelsContainer.LeftPanel, leftUnitIndex, true, !isCompactView);

					UpdateCompareUnitHostPanel(oldUnits, panelsContainer.RightPanel, rightUnitIndex, true, false);

					// The center pane shows the navigation map only when a side pane is missing,
					// and puts it on its left when not compact and the left pane is empty.
					UpdateCompareUnitHostPanel(oldUnits, panelsContainer.CenterPanel, centerUnitIndex,
						rightUnitIndex == UnitIndex.None || leftUnitIndex == UnitIndex.None, !isCompactView && leftUnitIndex == UnitIndex.None);

					UpdateCompareUnitHostPanel(oldUnits, panelsContainer.TopPanel, topUnitIndex, true, false);

					UpdateCompareUnitHostPanel(oldUnits, panelsContainer.BottomPanel, bottomUnitIndex, true, false);

					foreach (CompareUnit item in oldUnits) {
						item.HostPanel = null;
					}

					panelsContainer.MiddleHostPanel.Visible = (leftUnitIndex != UnitIndex.None || centerUnitIndex != UnitIndex.None || rightUnitIndex != UnitIndex.None);
					panelsContainer.SplitterWidth = (topUnitIndex == UnitIndex.None && bottomUnitIndex == UnitIndex.None) ? 40 : 20;

				} finally {
					owner.DrawManager.EndDraw();
					owner.EndUpdate();
					panelsContainer.EndSplitUpdate();
				}
			}

			/// <summary>
			/// Shows or hides the panel, creates the unit on first use, then attaches it and sets
			/// the map and scroll bar sides. The unit is removed from oldUnits so it keeps its
			/// panel.
			/// </summary>
			private void UpdateCompareUnitHostPanel(List<CompareUnit> oldUnits, HostPanel leftPanel, UnitIndex index, bool bShowNavigateMap, bool bNavigateMapInLeft) {
				leftPanel.Visible = (index != UnitIndex.None);
				if (index != UnitIndex.None) {
					CompareUnit unit = owner.UnitsContainer[index];
					if (unit == null) {
						unit = owner.InitializeCompareUnit(index, leftPanel);
					}
					unit.HostPanel = leftPanel;
					unit.IsNavigateMapVisible = bShowNavigateMap;
					unit.IsNavigateMapInLeft = bNavigateMapInLeft;
					unit.IsVerticalScrollBarInLeft = bNavigateMapInLeft;
					oldUnits.Remove(unit);
				}
			}

			private void RaiseLayoutChanging() {
				if (layoutChanging != null) {
					layoutChanging(this, EventArgs.Empty);
				}
			}

			private void RaiseLayoutChanged() {
				if (layoutChanged != null) {
					layoutChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Moves text between adjacent units for the merge actions: block replace, insert before or
		/// after, remove, selection-based variants and replace-all.
		/// </summary>
		internal sealed class UnitSynchronizer : ISyncTarget {
			private readonly TextCompareControl owner;

			public UnitSynchronizer(TextCompareControl owner) {
				this.owner = owner;
			}

			/// <summary>
			/// Removal swaps roles: the neighbour becomes the emitter and the given unit the
			/// destination, so the block is deleted from the given unit. Removing with no result
			/// and no neighbour on that side uses the other side. Without a result, the block at
			/// the caret is used.
			/// </summary>
			public void SyncText(CompareUnit emitterUnit, bool toTheRight, IComparedBlockResult result, SyncMode syncMode, bool activateDestination) {
				if (emitterUnit == null) {
					throw new ArgumentNullException(nameof(emitterUnit));
				}
				CompareUnit destinationUnit = null;
				owner.UnitsMapping.GetDirection(emitterUnit, toTheRight, out destinationUnit);
				bool bSelection = (syncMode & SyncMode.Selection) != 0;
				syncMode &= ~SyncMode.Selection;

				if (syncMode == SyncMode.Remove) {
					if (result == null && destinationUnit == null) {
						toTheRight = !toTheRight;
					}

					owner.UnitsMapping.GetDirection(emitterUnit, toTheRight, out destinationUnit);

					CompareUnit tempRef_unit = emitterUnit;
					emitterUnit = destinationUnit;
					destinationUnit = tempRef_unit;
				}
				if (destinationUnit == null) {
					return;
				}
				if (bSelection) {
					SpecialSyncText(emitterUnit, destinationUnit, syncMode, activateDestination);
					return;
				}
				if (result == null) {
					if (syncMode == SyncMode.Remove) {
						result = GetIResult(destinationUnit, toTheRight);
					} else {
						result = GetIResult(emitterUnit, toTheRight);
					}
				}
				SyncIText(emitterUnit, destinationUnit, result, syncMode, activateDestination);
			}

			/// <summary>
			/// Replaces the whole destination text; does nothing without a neighbour on that side.
			/// </summary>
			public void SyncAllText(CompareUnit emitterUnit, bool toTheRight) {
				CompareUnit destinationUnit;
				owner.UnitsMapping.GetDirection(emitterUnit, toTheRight, out destinationUnit);
				if (emitterUnit != null && destinationUnit != null) {
					ResultsContainer sourceResultsContainer;
					ResultsContainer destinationResultsContainer;
					ResultsContainer destinationResultsContainer2;
					GetResultsContainers(emitterUnit, destinationUnit, out sourceResultsContainer, out destinationResultsContainer, out destinationResultsContainer2);
					MergeAll(emitterUnit, destinationUnit, sourceResultsContainer, destinationResultsContainer, true);
				}
			}

			/// <summary>
			/// Replaces everything from the start of the destination to the end of its last line
			/// with the emitter's full text.
			/// </summary>
			private void MergeAll(CompareUnit emitterUnit, CompareUnit destinationUnit, ResultsContainer sourceResultsContainer,
				ResultsContainer destinationResultsContainer, bool selectDestinationUnit) {
				destinationUnit.Editor.ReplaceText(new Point(0, 0), new Point(destinationUnit.Editor.GetLineLength(destinationUnit.Editor.LinesCount - 1),
					destinationUnit.Editor.LinesCount - 1), emitterUnit.Editor.Text);
			}

			/// <summary>
			/// Works on selected lines. Remove deletes the selection from the destination. Insert
			/// modes copy the differing blocks inside the selection, clipped to it, to the start or
			/// end of the partner of the first or last block. Replace copies each differing block,
			/// or the whole text when everything is selected, as one undo step.
			/// </summary>
			private void SpecialSyncText(CompareUnit emitterUnit, CompareUnit destinationUnit, SyncMode syncMode, bool bActivateDestination) {
				syncMode &= ~SyncMode.Selection;
				int selectionStart;
				int selectionEnd;
				if (syncMode == SyncMode.Remove) {
					CompareSelectionHelper.GetSelectedLines(destinationUnit, out selectionStart, out selectionEnd);
				} else {
					CompareSelectionHelper.GetSelectedLines(emitterUnit, out selectionStart, out selectionEnd);
				}
				if (selectionStart == -1 || selectionEnd == -1) {
					return;
				}

				ResultsContainer sourceResultsContainer;
				ResultsContainer destinationResultsContainer;
				ResultsContainer destinationResultsContainer2;
				GetResultsContainers(emitterUnit, destinationUnit, out sourceResultsContainer, out destinationResultsContainer, out destinationResultsContainer2);

				List<IComparedBlock> resultsToMerge = null;

				bool bReplaceAll;
				if (syncMode != SyncMode.Replace) {
					int linesAdded, linesRemoved;
					IBlockScope destinationNewScope, sourceScope;

					if (syncMode == SyncMode.Remove) {
						sourceScope = new BlockScope(selectionStart, selectionEnd);
						destinationNewScope = BlockScope.Empty;
					} else {
						// selectionEnd is inclusive, hence the +1 for the exclusive end of the
						// copied range.
						resultsToMerge = GetIResults(sourceResultsContainer, selectionStart, selectionEnd, syncMode == SyncMode.InsertBefore);
						if (resultsToMerge.Count == 0) {
							return;
						}
						IComparedBlock firstResult = resultsToMerge[0];
						IComparedBlock lastResult = resultsToMerge[resultsToMerge.Count - 1];
						destinationNewScope = new BlockScope(Math.Max(selectionStart, firstResult.Scope.StartLine),
							Math.Min(selectionEnd + 1, lastResult.Scope.EndLine));
						if (syncMode == SyncMode.InsertBefore) {
							IComparedBlock destinationBlock = destinationResultsContainer.Results.GetBlockByResult(firstResult.Result);
							if (destinationBlock == null) {
								return;
							}
							sourceScope = new BlockScope(destinationBlock.Scope.StartLine, destinationBlock.Scope.StartLine);
						} else if (syncMode == SyncMode.InsertAfter) {
							IComparedBlock destinationBlock = destinationResultsContainer.Results.GetBlockByResult(lastResult.Result);
							if (destinationBlock == null) {
								return;
							}
							sourceScope = new BlockScope(destinationBlock.Scope.EndLine, destinationBlock.Scope.EndLine);
						} else {
							return;
						}
					}
					// Block positions are remapped only after the edit has been made.
					GetSyncLinesRemineded(destinationNewScope, sourceScope, out linesAdded, out linesRemoved);
					if (MergeIText(emitterUnit, destinationUnit, destinationNewScope, sourceScope, syncMode, bActivateDestination)) {
						RemapLines(destinationResultsContainer, destinationResultsContainer2, linesAdded, linesRemoved);
					}
				} else {
					bReplaceAll = CompareSelectionHelper.IsWholeTextSelected(emitterUnit);
					resultsToMerge = GetIResults(sourceResultsContainer, selectionStart, selectionEnd, null);
					if (resultsToMerge.Count == 0 && !bReplaceAll) {
						emitterUnit.Editor.Selection = Rectangle.Empty;
						return;
					}
					// While suspended, each block edit only adds its pair to the pending queue,
					// without duplicates; the resume in finally starts them together.
					owner.SuspendComparison();
					owner.DrawManager.BeginDrawAndRedraw(true);
					destinationUnit.Editor.StartCompoundAction("Replace Selected");
					try {
						if (bReplaceAll) {
							MergeAll(emitterUnit, destinationUnit, sourceResultsContainer, destinationResultsContainer, bActivateDestination);
						} else {
							if (resultsToMerge.Count > 0) {
								foreach (IComparedBlock resultBlock in resultsToMerge) {
									SyncIText(emitterUnit, destinationUnit, resultBlock.Result, SyncMode.Replace, bActivateDestination);
								}
							}
							emitterUnit.Editor.Selection = Rectangle.Empty;
						}
					} finally {
						destinationUnit.Editor.FinishCompoundAction();
						owner.DrawManager.EndDraw();
						owner.ResumeComparison();
					}
				}
			}

			/// <summary>
			/// sourceResultsContainer faces the destination, destinationResultsContainer faces the
			/// source, and destinationResultsContainer2 is the destination's other side.
			/// </summary>
			private void GetResultsContainers(CompareUnit sourceUnit, CompareUnit destinationUnit,
				out ResultsContainer sourceResultsContainer, out ResultsContainer destinationResultsContainer,
				out ResultsContainer destinationResultsContainer2) {
				bool sourceIsLeftDirection, leftIsRightDirection;
				owner.UnitsMapping.GetDirection(sourceUnit, destinationUnit, out sourceIsLeftDirection, out leftIsRightDirection);

				sourceResultsContainer = sourceIsLeftDirection ? sourceUnit.RightResultsContainer : sourceUnit.LeftResultsContainer;

				if (leftIsRightDirection) {
					destinationResultsContainer = destinationUnit.RightResultsContainer;
					destinationResultsContainer2 = destinationUnit.LeftResultsContainer;
				} else {
					destinationResultsContainer = destinationUnit.LeftResultsContainer;
					destinationResultsContainer2 = destinationUnit.RightResultsContainer;
				}
			}

			private void GetSyncLinesRemineded(IBlockScope destinationNewScope, IBlockScope sourceScope, out int linesAdded, out int linesRemoved) {
				linesAdded = sourceScope.EndLine;
				linesRemoved = destinationNewScope.EndLine - destinationNewScope.StartLine - (sourceScope.EndLine - sourceScope.StartLine);
				linesAdded = linesAdded + linesRemoved;
			}

			/// <summary>
			/// Applies the same shift to the result and move lists of both containers given.
			/// </summary>
			private void RemapLines(ResultsContainer sourceResultsContainer, ResultsContainer destinationResultsContainer, int linesAdded, int linesRemoved) {
				sourceResultsContainer.Results.ModifyBlocks(linesAdded, linesRemoved);
				sourceResultsContainer.MoveResults.ModifyBlocks(linesAdded, linesRemoved);
				destinationResultsContainer.Results.ModifyBlocks(linesAdded, linesRemoved);
				destinationResultsContainer.MoveResults.ModifyBlocks(linesAdded, linesRemoved);
			}

			/// <summary>
			/// Collects differing blocks (Changed, NotSimilar or Similar) from the block at
			/// selectionStart to the block at selectionEnd. When none differ, a non-null flag adds
			/// the block at the start (true) or the end (false) anyway, and null adds nothing.
			/// Indexes out of order give an empty list.
			/// </summary>
			private List<IComparedBlock> GetIResults(ResultsContainer sourceResultsContainer, int selectionStart, int selectionEnd, bool? findFirstWhenNoSelection) {
				int blockStart = sourceResultsContainer.Results.GetBlockIndexByLine(selectionStart);
				int blockEnd = sourceResultsContainer.Results.GetBlockIndexByLine(selectionEnd);

				List<IComparedBlock> resultsToMerge = new List<IComparedBlock>();
				if (blockEnd >= blockStart) {
					for (int i = blockStart; i <= blockEnd; i++) {
						IComparedBlock block = sourceResultsContainer.Results[i];
						if (IsDifferentState(block.Result)) {
							resultsToMerge.Add(block);
						}
					}
					if (findFirstWhenNoSelection.HasValue && resultsToMerge.Count == 0) {
						resultsToMerge.Add(sourceResultsContainer.Results[findFirstWhenNoSelection.Value ? blockStart : blockEnd]);
					}
				}
				return resultsToMerge;
			}

			/// <summary>
			/// Copies, inserts or removes one block identified by its result object; a missing or
			/// equal destination block is skipped. Insert modes target an empty point at the
			/// destination block's start or end. After a successful Replace both blocks become
			/// Equal with a new shared result, and navigation is rebuilt.
			/// </summary>
			private void SyncIText(CompareUnit emitterUnit, CompareUnit destinationUnit, IComparedBlockResult result, SyncMode syncMode, bool bActivateDestination) {
				ResultsContainer sourceResultsContainer, destinationResultsContainer, destinationResultsContainer2;
				GetResultsContainers(emitterUnit, destinationUnit, out sourceResultsContainer, out destinationResultsContainer, out destinationResultsContainer2);
				IComparedBlocks destinationResults = destinationResultsContainer.Results;

				IComparedBlock resultBlock = destinationResults.GetBlockByResult(result);
				if (resultBlock == null || resultBlock.Result.State == ComparisonState.Equal) {
					return;
				}

				// Set while the destination is edited and cleared in finally.
				destinationUnit.SuppressScopesQuickModifying = true;
				try {
					IBlockScope oldScope, newScope = resultBlock.Scope;
					IComparedBlock newSourceResult = null;
					if (syncMode != SyncMode.Remove) {
						if (syncMode == SyncMode.InsertBefore) {
							newScope = new BlockScope(newScope.StartLine, newScope.StartLine);
						} else if (syncMode == SyncMode.InsertAfter) {
							newScope = new BlockScope(newScope.EndLine, newScope.EndLine);
						}
						newSourceResult = sourceResultsContainer.Results.GetBlockByResult(result);
						oldScope = newSourceResult.Scope;
					} else {
						oldScope = BlockScope.Empty;
					}

					int newLinesCount, linesRemoved;
					GetSyncLinesRemineded(oldScope, newScope, out newLinesCount, out linesRemoved);

					if (MergeIText(emitterUnit, destinationUnit, oldScope, newScope, syncMode, bActivateDestination)) {
						if (syncMode == SyncMode.Replace) {
							ComparedBlockResult newValue = new ComparedBlockResult(ComparisonState.Equal);
							ChangeResult(sourceResultsContainer.Results, newSourceResult, newValue);
							ChangeResult(destinationResults, resultBlock, newValue);

							emitterUnit.ResetNavigation();
							destinationUnit.ResetNavigation();
						}
						RemapLines(destinationResultsContainer, destinationResultsContainer2, newLinesCount, linesRemoved);
					}
				} finally {
					destinationUnit.SuppressScopesQuickModifying = false;
				}
			}

			/// <summary>
			/// A block with per-character states has every character of each line reset to Equal,
			/// then the block is replaced at the same index by a plain block.
			/// </summary>
			private void ChangeResult(IComparedBlocks results, IComparedBlock block, ComparedBlockResult newResult) {
				if (block is ModifiedComparedBlock) {
					ModifiedComparedBlock oldBlock = block as ModifiedComparedBlock;
					for (int line = block.Scope.StartLine; line < block.Scope.EndLine; line++) {
						int lineLength = oldBlock.SymbolStates().GetCharactersInLine(line);
						for (int ch = 0; ch < lineLength; ch++) {
							oldBlock.SymbolStates().SetCharacterResult(line, ch, ComparisonState.Equal);
						}
					}
				}

				ComparedBlock newBlock = new ComparedBlock(block.Scope, newResult);
				results[results.IndexOf(block)] = newBlock;
			}

			/// <summary>
			/// Takes the line break of the first line; null for an editor with no lines.
			/// </summary>
			private string GetNewLineSequenceForEditor(ITextEditor editor) {
				if (editor.LinesCount == 0) {
					return null;
				}
				return EncodingUtils.GetNewLine(GetLineTextWithConcretedNewline(editor, 0, 1), false);
			}

			/// <summary>
			/// Builds the text to write, then replaces the destination range newScope with emitter
			/// lines oldScope. Breaks are adjusted so joined text keeps one break between lines,
			/// and copied text is converted to the destination's newline style. The edit runs in a
			/// BeginUpdate(true) scope that suppresses scroll sync.
			/// </summary>
			private bool MergeIText(CompareUnit emitterUnit, CompareUnit destinationUnit, IBlockScope oldScope, IBlockScope newScope, SyncMode syncMode, bool bActivateDestination) {
				ITextEditor emitterEditor = emitterUnit.Editor;
				ITextEditor destinationEditor = destinationUnit.Editor;

				int emitterLastLine = emitterEditor.LinesCount - 1;
				int destinationLastLine = destinationEditor.LinesCount - 1;

				string newText = String.Empty;
				if (syncMode == SyncMode.Remove) {
					if (newScope.IsEmpty) {
						return true;
					}
					oldScope = BlockScope.Empty;
				} else {
					if (!oldScope.IsEmpty) {
						newText = GetLineTextWithConcretedNewline(emitterEditor, oldScope.StartLine, oldScope.EndLine);
					}
				}

				// fileNewline defaults to CRLF and takes the destination editor's newline when it
				// has lines, else the emitter's. When both are known and differ, breaks are first
				// collapsed to CR and then expanded, so each break is converted exactly once.
				String fileNewline = "\r\n";
				String emitterNewline = GetNewLineSequenceForEditor(destinationEditor);
				String destinationNewline = GetNewLineSequenceForEditor(emitterEditor);
				if (emitterNewline != null) {
					fileNewline = emitterNewline;
					if (destinationNewline != null && destinationNewline != emitterNewline) {
						newText = newText.Replace("\r\n", "\r");
						newText = newText.Replace("\n", "\r");
						newText = newText.Replace("\r", emitterNewline);
					}
				} else if (destinationNewline != null) {
					fileNewline = destinationNewline;
				}

				// Inserting into a non-empty range joins the copied text with the destination
				// lines there, after them for InsertAfter and before them for InsertBefore. A part
				// taken from the end of its file has no trailing break, so one is added when text
				// follows it.
				if ((syncMode == SyncMode.InsertAfter || syncMode == SyncMode.InsertBefore) && !newScope.IsEmpty) {
					if (oldScope.IsEmpty) {
						return true;
					}
					String destText = GetLineTextWithConcretedNewline(destinationEditor, newScope.StartLine, newScope.EndLine);
					String sText, dText;
					if (syncMode == SyncMode.InsertAfter) {
						sText = destText;
						dText = newText;
						if (newScope.EndLine > destinationLastLine) {
							sText += fileNewline;
						} else if (oldScope.EndLine > emitterLastLine) {
							dText += fileNewline;
						}
					} else {
						sText = newText;
						if (oldScope.EndLine > emitterLastLine) {
							sText += fileNewline;
						}
						dText = destText;
					}
					newText = sText + dText;
				} else if (oldScope.EndLine > emitterLastLine && newScope.EndLine <= destinationLastLine) {
					newText += fileNewline;
				}
				// Copying ordinary lines over the destination's tail drops one trailing break (CR,
				// LF or CRLF), so the destination keeps a last line without a break.
				if (newScope.EndLine > destinationLastLine && oldScope.EndLine <= emitterLastLine && newText.Length > 0) {
					int removeLen = 0;
					if (newText[newText.Length - 1] == '\r') {
						removeLen = 1;
					} else if (newText[newText.Length - 1] == '\n') {
						removeLen = 1;
						if (newText.Length > 1 && newText[newText.Length - 2] == '\r') {
							removeLen = 2;
						}
					}
					if (removeLen > 0) {
						newText = newText.Substring(0, newText.Length - removeLen);
					}
				}

				owner.BeginUpdate(true);
				try {
					bool isEdited = true;
					// A range starting past the last line is appended after a newline; a range
					// reaching past the end is replaced to the end of the last line; otherwise
					// lines start..end are replaced, end exclusive. With nothing copied at the
					// tail and a start above 0, replacement starts at the end of the previous
					// line, so the break before the removed lines goes too.
					if (newScope.StartLine > destinationLastLine) {
						destinationEditor.AppendText(fileNewline + newText);
					} else if (newScope.EndLine > destinationLastLine) {
						if (oldScope.StartLine == oldScope.EndLine && newScope.StartLine > 0) {
							newScope = new BlockScope(newScope.StartLine - 1, newScope.EndLine);
							destinationEditor.ReplaceText(new Point(destinationEditor.GetLineLength(newScope.StartLine), newScope.StartLine), new Point(destinationEditor.GetLineLength(destinationLastLine), destinationLastLine), newText);
						} else {
							destinationEditor.ReplaceText(new Point(0, newScope.StartLine), new Point(destinationEditor.GetLineLength(destinationLastLine), destinationLastLine), newText);
						}
					} else {
						destinationEditor.ReplaceText(new Point(0, newScope.StartLine), new Point(0, newScope.EndLine), newText);
					}

					destinationEditor.CaretPosition = new Point(0, newScope.StartLine);
					if (bActivateDestination && owner.ActiveUnit.Editor != destinationEditor) {
						destinationUnit.Activate();
					}
					return isEdited;
				} finally {
					// With ScrolledUnit cleared, the next redraw does not carry this edit's scroll
					// change to the other panes.
					owner.ScrolledUnit = null;
					owner.EndUpdate();
				}
			}

			/// <summary>
			/// Block at the caret on the given side, preferring an empty block that starts on the
			/// caret line; null when that side has no blocks.
			/// </summary>
			private IComparedBlockResult GetIResult(CompareUnit unit, bool toTheRight) {
				IComparedBlock result = owner.FindBlockAtLine((toTheRight ? unit.RightResultsContainer.Results : unit.LeftResultsContainer.Results), unit.Editor.CaretPosition.Y, true);
				if (result == null) {
					return null;
				}
				return result.Result;
			}

			private bool IsDifferentState(IComparedBlockResult blockResult) {
				return blockResult.State == ComparisonState.Changed || blockResult.State == ComparisonState.NotSimilar || blockResult.State == ComparisonState.Similar;
			}


			private string GetLineTextWithConcretedNewline(ITextEditor editor, int firstLine, int lastLine) {
				TextSpan span;
				if (lastLine == editor.LinesCount) {
					span = new TextSpan(0, firstLine, editor.GetLineLength(lastLine - 1), lastLine - 1);
				} else {
					span = new TextSpan(0, firstLine, 0, lastLine);
				}
				return editor.GetSpanText(span);
			}
		}
	}
}
