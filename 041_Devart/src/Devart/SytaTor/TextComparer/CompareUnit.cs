/*
 * Wraps one text editor pane of a text comparison control. It creates and tears down the editor
 * through a comparable host, paints diff colors and block frames over the text, and draws merge
 * buttons. It also draws a navigation map in a side panel, with a screenshot hint shown on hover.
 * Comparison results sit in two ResultsContainer objects (left and right), each holding Results
 * and MoveResults. Rendering, the map, symbol colorizing and line shifting after edits all read
 * these. Editor events (render, scroll, caret, text, mouse, activation) go into HostRender,
 * UpdateScrollState and the map handlers, mostly inside a DrawManager BeginUpdate/EndUpdate pair.
 * CreateEditor must run before any editor-dependent call, and RemoveEditor and Dispose unhook what
 * the constructor and SetupEditor attached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.IoC;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Compare;
using Devart.Shell.Core.Interfaces.Services.Command;
using Devart.Windows.Forms.Utils;
using VelneNo.Editor;

namespace Devart.SytaTor.TextComparer
{
    public class CompareUnit : IDisposable
    {

        #region protected

        /// <summary>
        /// Geometry of the navigation map: the pixel rectangle the map uses, how many map pixels
        /// one editor pixel becomes, and the map height of one editor line. CheckMapParams compares
        /// a fresh value with the stored one through Equals to decide whether the map must be
        /// redrawn.
        /// </summary>
        protected struct DiffMapParams
        {
            /// <summary>
            /// The all-empty value returned whenever the map cannot be laid out; IsValid is false
            /// for it.
            /// </summary>
            public static CompareUnit.DiffMapParams Invalid = new CompareUnit.DiffMapParams(Rectangle.Empty, 0.0, 0.0);

            private readonly Rectangle _mapBounds;

            /// <summary>
            /// Map pixels per editor pixel: an editor Y times this factor, plus Bounds.Y, gives the
            /// map Y.
            /// </summary>
            private readonly double _pixelFactor;

            /// <summary>
            /// Height of one editor line on the map, used by the hover frame and the hint position
            /// math.
            /// </summary>
            private readonly double _lineHeight;

            public DiffMapParams(Rectangle mapBounds, double lineHeight, double pixelFactor)
            {
                // Empty bounds or a non-positive factor collapse the whole value to empty, so
                // IsValid is false for it. A non-positive line height is stored as given, but
                // IsValid rejects it too.
                if (!mapBounds.IsEmpty && pixelFactor > 0.0)
                {
                    _mapBounds = mapBounds;
                    _pixelFactor = pixelFactor;
                    _lineHeight = lineHeight;
                }
                else
                {
                    _mapBounds = Rectangle.Empty;
                    _pixelFactor = 0.0;
                    _lineHeight = 0.0;
                }
            }

            /// <summary>
            /// Also requires a positive line height, which the constructor does not check.
            /// </summary>
            public bool IsValid
            {
                get
                {
                    return !Bounds.IsEmpty && PixelFactor > 0.0 && LineHeight > 0.0;
                }
            }

            public readonly Rectangle Bounds
            {
                get
                {
                    return _mapBounds;
                }
            }

            public readonly double PixelFactor
            {
                get
                {
                    return _pixelFactor;
                }
            }

            public readonly double LineHeight
            {
                get
                {
                    return _lineHeight;
                }
            }
        }

        /// <summary>
        /// One merge button to draw: the compared result it acts on, the client coordinates of its
        /// block, and whether it is the top button. CollectBlockBounds adds a second, bottom button
        /// only for very long blocks.
        /// </summary>
        protected struct ButtonParam
        {
            public readonly IComparedBlockResult Result;

            public readonly BlockCoords Coords;

            public readonly bool IsTopButton;

            public ButtonParam(IComparedBlockResult result, BlockCoords coords, bool isTopButton)
            {
                Result = result;
                Coords = coords;
                IsTopButton = isTopButton;
            }
        }

        /// <summary>
        /// One edge of a visible block frame at a Y coordinate. DrawChangedBlocks sweeps a list of
        /// these, sorted by Coord, while tracking which blocks are open at each Y.
        /// </summary>
        protected struct BlockBound
        {
            public readonly int Coord;

            public readonly ComparisonState ComparisonState;

            public readonly bool IsConflicted;

            public readonly bool IsActive;

            public readonly BlockBoundType Type;

            public BlockBound(int coord, ComparisonState comparisonState, bool isConflicted, bool isActive, BlockBoundType type)
            {
                Coord = coord;
                ComparisonState = comparisonState;
                IsConflicted = isConflicted;
                IsActive = isActive;
                Type = type;
            }
        }

        /// <summary>
        /// Start and End come in pairs from blocks that have height; Single marks a zero-height
        /// block whose top and bottom coincide.
        /// </summary>
        protected enum BlockBoundType
        {
            Start = 0,
            End,
            Single
        }


        /// <summary>
        /// Callback that VisitVisibleBlocks and VisitHintBlocks call for each non-equal block. The
        /// coords passed in are already trimmed so they do not overlap the previously visited
        /// block.
        /// </summary>
        public delegate void BlockVisitMethod(IComparedBlock block, BlockCoords coords);

        #endregion

        #region fields

        /// <summary>
        /// Raised by OnEditorChanged, together with EditorChanged, once CreateEditor has set up a
        /// new editor.
        /// </summary>
        public event EventHandler EditorInitialized;

        private readonly TextCompareControl _compareControl;


        private readonly MapPanel _mapPanel;

        private readonly CollapsedSpanLocator _spanLocator;

        private Shell.Compare.HostPanel _hostPanel;

        private Point _dpi;

        private IComparableHost _host;

        private ITextEditorEx _editor;

        /// <summary>
        /// Map geometry stored by the last DrawMap. CheckMapParams compares a fresh calculation
        /// against it, and the hint code uses its Bounds and LineHeight for hit testing and
        /// placement.
        /// </summary>
        private CompareUnit.DiffMapParams _mapParams;

        /// <summary>
        /// Editor view snapshot from the previous render pass; UpdateScrollState compares against
        /// it to detect scroll, caret line and line count changes.
        /// </summary>
        private EditorViewState _boundsBeforeDraw;
        /// <summary>
        /// Snapshot for the non-render scroll path, kept apart so render passes and plain scroll
        /// notifications each compare against their own previous state.
        /// </summary>
        private EditorViewState _boundsBeforeDrawForCalcScroll;
        /// <summary>
        /// Set when the editor raises Loading. The next EditorTextChanged applies its scroll
        /// position and caret line, then empties it.
        /// </summary>
        private EditorViewState _stateBeforeLoading;

        /// <summary>
        /// Word wrap value seen at the previous render. It is null until the first render, so the
        /// first pass is never blocked from synchronizing because of wrap.
        /// </summary>
        private bool? _beforeWordWrap;


        /// <summary>
        /// Set by Activate and cleared by OnActivated. It lets OnActivated tell an activation made
        /// through Activate from other activations.
        /// </summary>
        private bool _isEditorUserActivate;

        /// <summary>
        /// Both painters are created on first access through ButtonPainter and
        /// InvertedButtonPainter. The inverted one serves the right results container when drawing.
        /// </summary>
        private MergeButtonPainter _buttonPainter;

        private MergeButtonPainter _invertedButtonPainter;

        private bool _isVerticalScrollBarInLeft;

        private bool _isNavigateMapInLeft;
        private bool _isNavigateMapVisible;

        private bool _isEditorInitialized;
        private readonly ILanguageService _languageService;

        /// <summary>
        /// Shows the map hover hint as an image; the CalcSize and CustomDraw handlers size it and
        /// paint it with the hint border.
        /// </summary>
        private DToolTipController _toolTipController;

        /// <summary>
        /// Holds the hint settings (border, indent, lines limit, colors), the captured editor
        /// screenshot, the cropped hint image and the found vertical scroll bar. Reset is called
        /// when text, the Text options or colors change, and when the mouse leaves the map.
        /// </summary>
        private MapHintStorage _hintStorage;

        private IServerInformation _serverInfo;
        private readonly UnitIndex _unitIndex;

        /// <summary>
        /// Holds the delegate assigned to the editor's Colorizer in SetupEditor;
        /// UnsubscribeEditorEvents sets Colorizer back to null.
        /// </summary>
        private SymbolColorizerDelegate _symbolColorizerDelegate;

        /// <summary>
        /// Exposed as LeftResultsContainer; RightResultsContainer wraps the second one. Code that
        /// needs a single container usually takes whichever has results.
        /// </summary>
        private readonly ResultsContainer _firstResultsContainer;

        private readonly ResultsContainer _secondResultsContainer;

        private readonly CompareNavigateHelper _navigateHelper;

        /// <summary>
        /// Hint border in pixels. It is added on each side of the hint image in
        /// ToolTipController_CalcSize and used as the image offset in CustomDraw, so 4 makes the
        /// hint 8 pixels wider and taller than its image.
        /// </summary>
        private readonly int _hintBorder = 4;

        private readonly int _hintIndent = 5;
        /// <summary>
        /// The hint is not shown when the editor has more lines than the limit stored in the hint
        /// storage from this value.
        /// </summary>
        private readonly int _hintLinesLimit = 200;

        /// <summary>
        /// Line number to show hint correctly
        /// </summary>
        private int _prevHitLineNum = -1;
        private readonly IocServiceProvider _serviceProvider;
        #endregion

        /// <summary>
        /// Builds the map panel inside the host panel's side panel, the span locator and navigation
        /// helper that work on this unit, and the hint storage and tooltip. It also hooks the map,
        /// palette, option and own TextChanged events. No editor exists until CreateEditor is
        /// called. serviceProvider, compareControl and hostPanel are null-checked; languageService
        /// and unitIndex are not.
        /// </summary>
        public CompareUnit(IocServiceProvider serviceProvider, TextCompareControl compareControl, Shell.Compare.HostPanel hostPanel, ILanguageService languageService, UnitIndex unitIndex)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            if (compareControl == null)
                throw new ArgumentNullException("compareControl");
            if (hostPanel == null)
                throw new ArgumentNullException("hostPanel");

            _serviceProvider = serviceProvider;

            _compareControl = compareControl;
            _hostPanel = hostPanel;

            _firstResultsContainer = new ResultsContainer();
            _secondResultsContainer = new ResultsContainer();

            // The map starts 10 pixels wide, docked left inside SidePanel. UpdateNavigateMap later
            // docks the side panel itself to the left or right.
            _mapPanel = new MapPanel
            {
                Dock = DockStyle.Left,
                Width = 10,
                Parent = HostPanel.SidePanel
            };
            // Paint gets two handlers on this panel: MapPanelPaint draws the blocks and
            // MapPanelPaintHintFrame, added further down, overlays the hover frame.
            _mapPanel.Paint += MapPanelPaint;
            _mapPanel.Resize += MapPanelResize;
            _mapPanel.MouseDown += MapPanelMouseDown;

            _spanLocator = new CollapsedSpanLocator(this);
            _navigateHelper = new CompareNavigateHelper(this);

            // The palette is a shared instance, so Dispose removes this handler again.
            MapDiffPalette.Instance.Changed += DiffPaletteChanged;

            _languageService = languageService;
            _unitIndex = unitIndex;

            MapHintStorage hintStorage = new MapHintStorage();
            hintStorage.SetBorderWidth(_hintBorder);
            hintStorage.SetIndent(_hintIndent);
            hintStorage.SetLinesLimit(_hintLinesLimit);
            _hintStorage = hintStorage;

            _toolTipController = new DToolTipController();
            _toolTipController.CalcSize += ToolTipController_CalcSize;
            _toolTipController.CustomDraw += ToolTipController_CustomDraw;

            _toolTipController.ShowShadow = true;
            // With the largest possible auto-pop delay, the hint stays up until MapPanelMouseLeave
            // hides it.
            _toolTipController.AutoPopDelay = int.MaxValue;

            _mapPanel.MouseMove += MapPanelMouseMove;
            _mapPanel.MouseLeave += MapPanelMouseLeave;
            _mapPanel.Paint += MapPanelPaintHintFrame;
            // The unit listens to its own TextChanged, so every text edit resets the hint storage.
            TextChanged += CompareUnitTextChanged;
            ServiceManager.Options.OptionsChanged += OnOptionsChanged;
        }

        #region public

        internal TextCompareControl CompareControl
        {
            get
            {
                return _compareControl;
            }
        }

        internal UnitIndex UnitIndex
        {
            get
            {
                return _unitIndex;
            }
        }

        /// <summary>
        /// Ignores null and the instance already held. Otherwise it stores the new value and passes
        /// it to the host if one exists; CreateComparableHost also hands the stored value to a
        /// newly built host.
        /// </summary>
        internal void SetServerInformation(IServerInformation serverInfo)
        {
            if (serverInfo != null && _serverInfo != serverInfo)
            {
                _serverInfo = serverInfo;
                _host?.UpdateEditorSourse(serverInfo);
            }
        }

        public event EventHandler ScrollChanged;

        public event EventHandler TextChanged;

        public event EventHandler RegionScanCompleted;

        public event EventHandler AfterCollapseChanged;

        public event EventHandler Activated;

        public event EventHandler EditorPainting;

        public event EventHandler EditorChanged;

        public event EventHandler EditorRemoving;

        /// <summary>
        /// When the panel changes, both merge button painters are detached first. The host's editor
        /// is then reparented into the new BodyPanel and the map into the new SidePanel, and a null
        /// value reparents both to null. Enumerating Painters creates the painters if they did not
        /// exist yet.
        /// </summary>
        public virtual Shell.Compare.HostPanel HostPanel
        {
            get
            {
                return _hostPanel;
            }
            set
            {
                if ((_hostPanel != value))
                {
                    if (_hostPanel != null)
                    {
                        foreach (var info in Painters)
                        {
                            info.Detach();
                        }
                    }
                    _hostPanel = value;
                    _host?.SetParent(_compareControl, _hostPanel?.BodyPanel);
                    _mapPanel.Parent = _hostPanel?.SidePanel;
                }
            }
        }

        protected MapPanel MapPanel
        {
            get
            {
                return _mapPanel;
            }
        }

        protected CompareUnit.DiffMapParams MapParams
        {
            get
            {
                return _mapParams;
            }
        }

        public ITextEditorEx Editor
        {
            get
            {
                return _editor;
            }
        }

        /// <summary>
        /// Always 0.
        /// </summary>
        public int InitialLine
        {
            get
            {
                return 0;
            }
        }

        public ResultsContainer LeftResultsContainer
        {
            get
            {
                return _firstResultsContainer;
            }
        }

        public ResultsContainer RightResultsContainer
        {
            get
            {
                return _secondResultsContainer;
            }
        }

        /// <summary>
        /// A change rewrites the editor's ScrollBars flags through SetScrollBars; before an editor
        /// exists, only the field changes.
        /// </summary>
        public virtual bool IsVerticalScrollBarInLeft
        {
            get
            {
                return _isVerticalScrollBarInLeft;
            }
            set
            {
                if (value != _isVerticalScrollBarInLeft)
                {
                    _isVerticalScrollBarInLeft = value;
                    SetScrollBars();
                }
            }
        }

        /// <summary>
        /// Both map settings call UpdateNavigateMap, which only touches the side panel when
        /// HostPanel is set.
        /// </summary>
        public bool IsNavigateMapInLeft
        {
            get
            {
                return _isNavigateMapInLeft;
            }
            set
            {
                if (_isNavigateMapInLeft != value)
                {
                    _isNavigateMapInLeft = value;
                    UpdateNavigateMap();
                }
            }
        }

        public bool IsNavigateMapVisible
        {
            get
            {
                return _isNavigateMapVisible;
            }
            set
            {
                if (_isNavigateMapVisible != value)
                {
                    _isNavigateMapVisible = value;
                    UpdateNavigateMap();
                }
            }
        }

        /// <summary>
        /// Read through the editor's property bag, and false without an editor or when the property
        /// is unsupported. When true, the map scales by block line numbers instead of scroll info
        /// (see CalculateMapParams and DrawMapBlocks).
        /// </summary>
        public virtual bool IsVerticalScrollBarInChars
        {
            get
            {
                return _editor != null && _editor.IsPropertySupported("IsVerticalScrollBarInChars") && (bool)_editor.GetProperty("IsVerticalScrollBarInChars");
            }
        }

        internal bool IsCaretChangedAfterModifications
        {
            get
            {
                // Same pattern. When true, EditorTextChanged moves the start of the block shift
                // down by the line delta.
                return _editor != null && _editor.IsPropertySupported("IsCaretChangedAfterModifications") && (bool)_editor.GetProperty("IsCaretChangedAfterModifications");
            }
        }

        public CompareNavigateHelper NavigateHelper
        {
            get
            {
                return _navigateHelper;
            }
        }

        #endregion

        /// <summary>
        /// True when the editor cannot collapse regions or its region scan has finished.
        /// </summary>
        internal bool IsRegionScanCompleted
        {
            get
            {
                ICollapsableEditor collapsableEditor = this.Editor as ICollapsableEditor;
                return (collapsableEditor == null) || collapsableEditor.IsRegionScanCompleted;
            }
        }

        /// <summary>
        /// While set, EditorTextChanged leaves result blocks in place after lines are inserted or
        /// removed.
        /// </summary>
        internal bool IsResultsUpdateLocked { get; set; }

        internal bool IsCaretLineChanged { get; set; }

        internal bool IsShowLineNumbersSupported { get; private set; }

        internal bool IsWordWrapSupported { get; private set; }

        internal bool IsFontSupported { get; private set; }

        /// <summary>
        /// Yields through the creating properties, so enumerating this always creates and returns
        /// both painters.
        /// </summary>
        internal IEnumerable<MergeButtonPainter> Painters
        {
            get
            {
                if (ButtonPainter != null)
                    yield return ButtonPainter;
                if (InvertedButtonPainter != null)
                    yield return InvertedButtonPainter;
            }
        }

        #region private

        protected IocServiceProvider ServiceProvider
        {
            get { return this._serviceProvider; }
        }


        private MergeButtonPainter ButtonPainter
        {
            get
            {
                return this._buttonPainter ?? (this._buttonPainter = new MergeButtonPainter(this.ServiceProvider, this, false));
            }
        }

        private MergeButtonPainter InvertedButtonPainter
        {
            get
            {
                return this._invertedButtonPainter ?? (this._invertedButtonPainter = new MergeButtonPainter(this.ServiceProvider, this, true));
            }
        }

        /// <summary>
        /// Queried only when the editor supports the property; otherwise false.
        /// </summary>
        private bool WordWrap
        {
            get { return this.IsWordWrapSupported && (bool) this._editor.GetProperty("WordWrap"); }
        }

        /// <summary>
        /// Reads two device capabilities from the desktop window's device context on first use,
        /// caches them as a point and releases the context. An empty cached point means not read
        /// yet, so a result of (0, 0) would be read again on every access. Only Y is used, for the
        /// minimum thumb height in CalculateMapParams.
        /// </summary>
        private Point Dpi
        {
            get
            {
                if (this._dpi.IsEmpty)
                {
                    IntPtr hwnd = UnsafeNativeMethods.GetDesktopWindow();
                    IntPtr hdc = UnsafeNativeMethods.GetDC(hwnd);
                    this._dpi = new Point(
                        UnsafeNativeMethods.GetDeviceCaps(hdc, 88),
                        UnsafeNativeMethods.GetDeviceCaps(hdc, 90));
                    UnsafeNativeMethods.ReleaseDC(hwnd, hdc);
                }
                return this._dpi;
            }
        }
        #endregion
        public void GoTo(int lineNum)
        {
            NavigateHelper.GoTo(lineNum);
        }

        internal void SelectCurrentDifference()
        {
            this.NavigateHelper.SelectCurrent();
        }

        /// <summary>
        /// Asks the editor for the line at client Y. If the answer is negative, it binary-searches
        /// the line tops from GetLineTop over LinesCount. A result that is still negative becomes
        /// 0.
        /// </summary>
        public int GetLineIndexByYCoordinate(int y)
        {
            int result = this.Editor.ClientToPos(0, y).Y;
            if (result < 0)
            {
                result = BinarySearchHelper.Search<int>(this.Editor.LinesCount, y, new Converter<int, int>(this.GetLineTop));
            }
            if (result < 0)
            {
                return 0;
            }
            return result;
        }

        private int GetLineTop(int line)
        {
            return this.GetLineY(line, true, false);
        }

        internal int GetLineY(int line, bool isTop, bool inScreenCoords)
        {
            TextSpan textSpan = this.GetCollapsedSpan(isTop ? line : (line - 1));
            if (textSpan != null && !textSpan.IsEmpty)
            {
                line = (isTop ? textSpan.Top : (textSpan.Bottom + 1));
            }
            Point point = this.Editor.PosToClient(line, 0);
            if (inScreenCoords)
            {
                point = this.Editor.ClientToScreen(point);
            }
            return point.Y;
        }

        internal BlockCoords GetScreenCoords(IBlockScope scope)
        {
            return this.GetCoords(scope, true);
        }

        public BlockCoords GetClientCoords(IBlockScope scope)
        {
            return this.GetCoords(scope, false);
        }

        /// <summary>
        /// Treats EndLine as exclusive. If the bottom is not below the top, an empty scope
        /// (StartLine == EndLine) gets zero height at its top. Any other scope gets one line
        /// height, e.g. top 120 and line height 16 give 120..136.
        /// </summary>
        public BlockCoords GetCoords(IBlockScope blockScope, bool inScreenCoords)
        {
            int startLine = blockScope.StartLine;
            int endLine = blockScope.EndLine;
            int num = this.GetLineY(startLine, true, inScreenCoords);
            int num2 = this.GetLineY(endLine, false, inScreenCoords);
            if (num2 <= num)
            {
                num2 = ((startLine == endLine) ? num : (num + (int)this.Editor.GetLineHeight()));
            }
            return new BlockCoords(num, num2);
        }

        private TextSpan GetCollapsedSpan(int line)
        {
            return this._spanLocator.GetSpan(line, 0);
        }

        /// <summary>
        /// Reports whether a block's start or end falls strictly inside a collapsed span; such
        /// blocks get no merge buttons. A start inside a span (not at its Top) makes a multi-line
        /// block partial at once. An empty block whose start is not inside one returns false.
        /// Otherwise the span holding EndLine - 1 decides: it is partial if that line is not the
        /// span's Bottom. For an empty block, this only counts when it is the same span found at
        /// the start.
        /// </summary>
        private bool IsBlockPartiallyCollapsed(IBlockScope scope)
        {
            int startLine = scope.StartLine;
            int endLine = scope.EndLine;
            TextSpan txt = this.GetCollapsedSpan(startLine);
            if (txt != null && !txt.IsEmpty && txt.Top != startLine)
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
            TextSpan txt2 = this.GetCollapsedSpan(endLine - 1);
            return txt2 != null && !txt2.IsEmpty && txt2.Bottom != endLine - 1 && (startLine != endLine || txt == txt2);
        }

        /// <summary>
        /// Both client size readers use the editor's ClientSize property and return 0 without an
        /// editor.
        /// </summary>
        internal int GetEditorClientWidth()
        {
            if (this.Editor != null)
            {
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
        /// Removes any existing editor, then builds or reuses the host, parents it into the body
        /// panel and hooks Render. It then takes the host's editor, configures it and subscribes
        /// its events before raising EditorInitialized and EditorChanged. Compare control UI
        /// updates stay suspended for the whole sequence and are resumed in finally even if a step
        /// throws.
        /// </summary>
        public void CreateEditor()
        {
            this._compareControl.SuspendUpdateUI();
            try
            {
                if (this._editor != null)
                {
                    this.RemoveEditor();
                }

                this._host = this.CreateComparableHost();
                if (this._host != null)
                {
                    this._host.SetParent(this._compareControl, this._hostPanel?.BodyPanel);
                    this._host.Render += this.HostRender;

                    this._editor = this._host.GetEditor();
                    // The flag is set before SetupEditor, so a later RemoveEditor still tears this
                    // editor down if a setup step throws.
                    this._isEditorInitialized = true;
                    this.SetupEditor();
                    this.SubscribeEditorEvents();
                    this.OnEditorChanged();
                    return;
                }

                if (this._editor == null)
                {
                    this._editor = new StubTextEditorBase();
                }
            }
            finally
            {
                this._compareControl.ResumeUpdateUI();
            }
        }
        
        /// <summary>
        /// Does nothing unless CreateEditor got as far as taking an editor. It raises
        /// EditorRemoving first, while the real editor is still in place, then detaches navigation
        /// and unhooks editor events. A stub editor is swapped in before the real one is disposed,
        /// so Editor never returns the disposed instance. Finally the host is unhooked, unparented
        /// and disposed.
        /// </summary>
        public void RemoveEditor()
        {

            if (!this._isEditorInitialized)
                return;

            this.OnEditorRemoving();
            
            this.NavigateHelper.Detach();
            
            if (this._editor != null)
            {
                this.UnsubscribeEditorEvents();
                ITextEditorEx editor = this._editor;
                this._editor = new StubTextEditorBase();
                this._isEditorInitialized = false;

                editor.Dispose();
            }

            if (this._host != null)
            {
                this._host.Render -= this.HostRender;
                
                this._host.SetParent(this._compareControl, null);
                this._host.Dispose();
                this._host = null;
            }
        }
        
        /// <summary>
        /// Marks the activation as user-started before activating the editor; OnActivated reads the
        /// flag and then clears it.
        /// </summary>
        public void Activate()
        {
            this._isEditorUserActivate = true;
            this.Editor.Activate();
        }

        /// <summary>
        /// Runs only when a ColorProvider can be resolved. It takes the hint's back, fore and
        /// border colors from the window background, window text and caption line colors, then
        /// resets the hint storage.
        /// </summary>
        public void UpdateColors()
        {
            if (ServiceProvider.CanResolve(typeof(ColorProvider)))
            {
                var svc = this.ServiceProvider.Resolve<ColorProvider>();
                _hintStorage.SetBackColor(svc.GetColor(ColorIndex.WindowBackground));
                _hintStorage.SetForeColor(svc.GetColor(ColorIndex.WindowText));

                _hintStorage.SetBorderColor(svc.GetColor(ColorIndex.CaptionLine));
                _hintStorage.Reset();
            }
        }

        #region Virtual methods

        protected void OnEditorChanged()
        {
            EditorInitialized?.Invoke(this, EventArgs.Empty);
            EditorChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnEditorRemoving()
        {
            EditorRemoving?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Configures a fresh editor through its property bag. It turns off outlining, line
        /// modifiers, statement contours and split views, turns on double buffering where
        /// supported, and installs the compare line separator. It registers the difference
        /// navigation commands, applies the scroll bar side and map docking, hooks the symbol
        /// colorizer and custom drawing, and records which optional properties the editor supports.
        /// NavigateHelper is attached last, after all of this.
        /// </summary>
        protected virtual void SetupEditor()
        {
            _editor.SetProperty("AllowOutlining", false);
            _editor.SetProperty("DrawLineModifiers", false);
            _editor.SetProperty("DrawStatementContours", false);
            _editor.SetProperty("AllowSplitHorz", false);
            _editor.SetProperty("AllowSplitVert", false);

            if (_editor.IsPropertySupported("DoubleBuffer"))
                _editor.SetProperty("DoubleBuffer", true);

            _editor.SetProperty("LineSeparator", new CompareLineSeparator((ISyntaxEdit)_editor.GetProperty("SyntaxEdit")));

            // Both commands use the TextCompare context. Their Status handlers enable them from
            // NavigateHelper's availability flags, and the Execute handlers navigate forward
            // (true) or backward (false).
            _editor.RegisterCommandHandlers("NavigateNextDifference", "TextCompare", NextDifferenceExecute, NextDifferenceStatus);
            _editor.RegisterCommandHandlers("NavigatePreviousDifference", "TextCompare", PreviousDifferenceExecute, PreviousDifferenceStatus);

            SetScrollBars();
            UpdateNavigateMap();

            if (_editor is ICustomizableTextEditor customizableTextEditor)
            {
                _symbolColorizerDelegate = ColorizeSymbol;
                customizableTextEditor.Colorizer = _symbolColorizerDelegate;
            }

            if (_editor.GetProperty("SyntaxPainter") is ISyntaxPaint syntaxPaint)
                syntaxPaint.CustomDraw += SyntaxPaintCustomDraw;

            (_editor.GetProperty("SyntaxEdit") as ISyntaxEdit).Gutter.LineNumbersLeftIndent = 0;

            // WordWrap checks IsWordWrapSupported before it asks the editor for the property.
            IsShowLineNumbersSupported = _editor.IsPropertySupported("ShowLineNumbers");
            IsWordWrapSupported = _editor.IsPropertySupported("WordWrap");
            IsFontSupported = _editor.IsPropertySupported("Font");

            NavigateHelper.Attach();
        }

        /// <summary>
        /// Creates a TextComparableHost only when none is held and hands it the current server
        /// information; otherwise returns the existing host.
        /// </summary>
        protected IComparableHost CreateComparableHost()
        {
            if (this._host == null)
            {
                _host = new TextComparableHost(_languageService);
                _host.UpdateEditorSourse(_serverInfo);
            }
            return this._host;
        }

        /// <summary>
        /// Reads the editor's ScrollBars flags and sets or clears only the Left flag, leaving the
        /// other flags unchanged. Skipped without an editor.
        /// </summary>
        private void SetScrollBars()
        {
            if (_editor == null)
                return;
            var newSb = (Shell.ScrollBars)_editor.GetProperty("ScrollBars");
            if (_isVerticalScrollBarInLeft)
                newSb |= Shell.ScrollBars.Left;
            else
                newSb &= ~Shell.ScrollBars.Left;

            _editor.SetProperty("ScrollBars", newSb);
        }

        /// <summary>
        /// Loading, collapse and region scan events are hooked only when the editor implements the
        /// matching optional interfaces. UnsubscribeEditorEvents mirrors this, and also clears the
        /// colorizer and the custom draw hook that SetupEditor set.
        /// </summary>
        private void SubscribeEditorEvents()
        {
            this._editor.TextChanged += this.EditorTextChanged;
            this._editor.ScrollChanged += this.EditorScrollChanged;
            this._editor.MouseAction += EditorMouseAction;
            _editor.Activated += EditorActivated;
            this._editor.CaretPositionChanged += EditorCaretPositionChanged;
            var notifier = _editor as ILoadingNotifier;
            if (notifier != null) notifier.Loading += EditorLoading;
            var collapsableEditor = _editor as ICollapsableEditor;
            if (collapsableEditor != null)
            {
                collapsableEditor.AfterCollapseChanged += EditorAfterCollapseChanged;
                collapsableEditor.RegionScanCompleted += EditorRegionScanCompleted;
            }
        }

        private void UnsubscribeEditorEvents()
        {
            this._editor.TextChanged -= this.EditorTextChanged;
            this._editor.ScrollChanged -= this.EditorScrollChanged;
            this._editor.MouseAction -= EditorMouseAction;
            _editor.Activated -= EditorActivated;
            this._editor.CaretPositionChanged -= EditorCaretPositionChanged;
            var notifier = _editor as ILoadingNotifier;
            if (notifier != null) notifier.Loading -= EditorLoading;
            var customizableTextEditor = _editor as ICustomizableTextEditor;
            if (customizableTextEditor != null)
                customizableTextEditor.Colorizer = null;
            var syntaxPaint = _editor.GetProperty("SyntaxPainter") as ISyntaxPaint;
            if (syntaxPaint != null)
                syntaxPaint.CustomDraw -= SyntaxPaintCustomDraw;
            var collapsableEditor = _editor as ICollapsableEditor;
            if (collapsableEditor != null)
            {
                collapsableEditor.AfterCollapseChanged -= EditorAfterCollapseChanged;
                collapsableEditor.RegionScanCompleted -= EditorRegionScanCompleted;
            }
        }

        private void PreviousDifferenceStatus(Shell.ICommand command, ref Shell.CommandStatus status, object parameter)
        {
            command.Enabled = this.NavigateHelper.IsPreviousDifferenceAvailable;
        }

        private void PreviousDifferenceExecute(Shell.ICommand command, ref Shell.CommandStatus status, object parameter)
        {
            this.NavigateHelper.Navigate(false, false);
        }

        private void NextDifferenceStatus(Shell.ICommand command, ref Shell.CommandStatus status, object parameter)
        {
            command.Enabled = this.NavigateHelper.IsNextDifferenceAvailable;
        }

        private void NextDifferenceExecute(Shell.ICommand command, ref Shell.CommandStatus status, object parameter)
        {
            this.NavigateHelper.Navigate(true, false);
        }

        /// <summary>
        /// For editors that support diff tags, gathers character spans from the modified blocks of
        /// both containers and replaces the editor's tags in one call. An empty list is passed when
        /// comparison is not allowed for this unit or symbol colorizing is off.
        /// </summary>
        public void DisplaySymbolResults()
        {
            var diff = _editor as IDiffTagsSupport;
            if (diff != null)
            {
                var tagSpans = new List<TextSpan>();

                AppendSpans(LeftResultsContainer, tagSpans);
                AppendSpans(RightResultsContainer, tagSpans);

                diff.SetDiffTags(tagSpans);
            }
        }

        /// <summary>
        /// Colors one painted line from the block covering it and returns false, leaving the
        /// painter alone, when there is no such block or it is equal. Modified lines keep their
        /// lexer foreground and, when differences are shown, get the source or target symbol
        /// background by unit. For lines present on only one side, the unit lacking the line draws
        /// it hatched like an empty line, and the other unit fills it solid.
        /// </summary>
        private bool ApplyLineColors(CustomDrawEventArgs args)
        {
            ComparisonState state;
            if (!TryGetLineState(args.DrawInfo.Line, out state))
            {
                return false;
            }
            switch (state)
            {
                case ComparisonState.Modified:
                    if (args.DrawInfo.LineStyle != null && args.DrawInfo.LexStyle != null)
                    {
                        args.Painter.TextColor = args.DrawInfo.LexStyle.ForeColor;
                    }

                    if (this.CompareControl.ShowDifferences)
                    {
                        if (args.DrawInfo.LineStyle == null || (int)args.DrawState != 2)
                        {
                            args.Painter.BackColor = DiffPalette.Instance.GetColor(this.UnitIndex == UnitIndex.First ? DiffPaletteColors.SourceBlockSymbol : DiffPaletteColors.TargetBlockSymbol);
                        }
                    }
                    break;

                case ComparisonState.MissedInSource:
                    Color backColorInTarget = DiffPalette.Instance.GetColor(DiffPaletteColors.OnlyInTargetBlock);
                    if (this.UnitIndex == UnitIndex.First)
                    {
                        this.SetupEmptyLineLikeEofSymbol(args, backColorInTarget);
                    }
                    else
                    {
                        args.Painter.BackColor = backColorInTarget;
                    }
                    break;

                case ComparisonState.MissedInTarget:
                    Color backColorInSource = DiffPalette.Instance.GetColor(DiffPaletteColors.OnlyInSourceBlock);
                    if (this.UnitIndex == UnitIndex.First)
                    {
                        args.Painter.BackColor = backColorInSource;
                    }
                    else
                    {
                        this.SetupEmptyLineLikeEofSymbol(args, backColorInSource);
                    }
                    break;
            }

            return true;
        }


        /// <summary>
        /// When the draw text equals the literal "rn", it is blanked and the draw marked handled.
        /// In every case the given color becomes the hatch background.
        /// </summary>
        private void SetupEmptyLineLikeEofSymbol(CustomDrawEventArgs args, Color backColorInSource)
        {
            if (args.DrawInfo.Text == "rn")
            {
                args.DrawInfo.Text = string.Empty;
                args.Handled = true;
            }
            args.Painter.HatchBackColor = backColorInSource;
        }

        /// <summary>
        /// Custom draw hook for the editor's syntax painter, dispatching on draw stage and draw
        /// state values. At stage 0, state 1024 and states holding both the 1024 and 8192 bits go
        /// to DrawLineNumber. Only the second unit applies line colors there, and both units draw
        /// the separator for the caret rows. Other stage 0 states apply line colors or, for the 16
        /// bit, draw a line one pixel below the rect top. At other stages, when the caret is on the
        /// last line, states 1024 and 512 draw a single separator line.
        /// </summary>
        private void SyntaxPaintCustomDraw(object sender, CustomDrawEventArgs e)
        {
            if ((int)e.DrawStage == 0)
            {
                if ((int)e.DrawState == 1024)
                {
                    if (this.UnitIndex == UnitIndex.Second && this.ApplyLineColors(e))
                    {
                        this.DrawLineNumber(e, false);
                        return;
                    }
                }
                else if (((int)e.DrawState & 1024) != 0 && ((int)e.DrawState & 8192) != 0)
                {
                    // True for the caret line and for the line just below it. DrawLineNumber draws
                    // the separator at the rect top, so the lines appear at both the top and
                    // bottom edges of the caret line.
                    bool checkLine = e.DrawInfo.Line == this.Editor.CaretPosition.Y ||
                                     e.DrawInfo.Line - 1 == this.Editor.CaretPosition.Y;
                    if (this.UnitIndex == UnitIndex.Second)
                    {
                        // The non-short-circuit | runs ApplyLineColors even when checkLine is
                        // already true, so caret rows keep their diff colors.
                        if (this.ApplyLineColors(e) | checkLine)
                        {
                            this.DrawLineNumber(e, checkLine);
                            return;
                        }
                    }
                    else if (this.UnitIndex == UnitIndex.First && checkLine)
                    {
                        this.DrawLineNumber(e, checkLine);
                        return;
                    }
                }
                else
                {
                    if ((int)e.DrawState == 2 || ((int)e.DrawState & 8) != 0)
                    {
                        this.ApplyLineColors(e);
                        return;
                    }
                    if ((int)e.DrawState == 256)
                    {
                        this.ApplyLineColors(e);
                        return;
                    }
                    if (((int)e.DrawState & 16) != 0)
                    {
                        Rectangle rectLine = e.Rect;
                        e.Painter.DrawLine(rectLine.Left, rectLine.Top + 1, rectLine.Right, rectLine.Top + 1);
                        e.Handled = true;
                        return;
                    }
                }
            }
            else if ((int)e.DrawState == 1024)
            {
                // The line's Y is the display line count below the first visible line times line
                // height, e.g. 50 display lines, first visible 40 and line height 16 give Y 160.
                if (Editor.LinesCount - 1 == Editor.CaretPosition.Y)
                {
                    int firstVisibleLine;
                    Editor.GetScrollInfo(true, out _, out _, out firstVisibleLine, out _);

                    int count = ((ISyntaxEdit) Editor.GetProperty("SyntaxEdit")).DisplayLines.Count;
                    int spaceBelow = (count - firstVisibleLine) * e.Painter.LineHeight;
                    Rectangle rectLine = e.Rect;
                    e.Painter.BackColor = DiffPalette.Instance.GetColor(DiffPaletteColors.SelectionLine);
                    e.Painter.DrawLine(rectLine.Left, spaceBelow, rectLine.Right, spaceBelow);
                    e.Handled = true;
                    return;
                }
            }
            else if ((int)e.DrawState == 512)
            {
                if (Editor.LinesCount - 1 == Editor.CaretPosition.Y)
                {
                    Rectangle rect = e.Rect;
                    e.Painter.DrawLine(rect.Left, rect.Top, rect.Right, rect.Top);
                    e.Handled = true;
                }
            }
        }


        private void DrawLineNumber(CustomDrawEventArgs a, bool drawSelectionLine)
        {
            ISyntaxEdit syntaxEdit = this.Editor.GetProperty("SyntaxEdit") as ISyntaxEdit;
            IGutter fod = syntaxEdit.Gutter;
            Rectangle rectangle = new Rectangle(a.Rect.Left, a.Rect.Top,
                a.Rect.Width + fod.LineNumbersLeftIndent + fod.LineNumbersRightIndent, a.Rect.Height);
            a.Painter.FillRectangle(rectangle);
            if (!string.IsNullOrEmpty(a.DrawInfo.Text))
            {
                int num = a.Painter.StringWidth(a.DrawInfo.Text);
                a.Painter.TextOut(a.DrawInfo.Text, -1, rectangle,
                    rectangle.Left + rectangle.Width - num - fod.LineNumbersRightIndent,
                    rectangle.Top, false, false);
            }

            a.Painter.DrawDotLine(rectangle.Right - 10, rectangle.Top, rectangle.Right - 10, rectangle.Bottom,
                fod.LineNumbersForeColor,
                (!syntaxEdit.Transparent) ? fod.LineNumbersBackColor : Color.Empty);
            if (drawSelectionLine)
            {
                a.Painter.BackColor = DiffPalette.Instance.GetColor(DiffPaletteColors.SelectionLine);
                a.Painter.DrawLine(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Top);
            }

            a.Painter.ExcludeClipRect(rectangle);
            a.Handled = true;
        }

        /// <summary>
        /// Checks the left results, then the right; null containers are skipped. The first
        /// container that has a block at the line decides, even if that block is equal. It returns
        /// true only for a non-equal state, and with no match the state is None.
        /// </summary>
        private bool TryGetLineState(int line, out ComparisonState state)
        {
            foreach (var container in new IComparedBlocks[] { this.LeftResultsContainer.Results, this.RightResultsContainer.Results })
            {
                if (container == null)
                {
                    continue;
                }

                int index = container.GetBlockIndexByLine(line);
                if (index >= 0)
                {
                    state = container[index].Result.State;
                    return state != ComparisonState.Equal;
                }
            }

            state = ComparisonState.None;
            return false;
        }

        /// <summary>
        /// Editor colorizer callback. When symbol colorizing and differences are both on, it finds
        /// the block at startOffs in each container in turn. A modified block whose symbol state
        /// for the range is neither Equal nor None marks the range with the first or second unit
        /// marker, by UnitIndex. It stops at the first mark; otherwise render stays unchanged.
        /// </summary>
        private void ColorizeSymbol(
            int startOffs,
            int length,
            ref TextMarkerType render)
        {
            if (!this.CompareControl.ColorizeSymbols ||
                !this.CompareControl.ShowDifferences)
                return;

            foreach (IComparedBlocks container in
                new IComparedBlocks[] { this.LeftResultsContainer.Results, this.RightResultsContainer.Results })
            {
                if (container != null)
                {
                    int index = container.GetBlockIndexByLine(startOffs);

                    if (index >= 0)
                    {
                        IModifiedComparedBlock block =
                            container[index] as IModifiedComparedBlock;
                        if (block != null)
                        {
                            ComparisonState state = block.GetSymbolState(startOffs, length);
                            if (state != ComparisonState.Equal &&
                                state != ComparisonState.None)
                            {
                                render = this.UnitIndex == UnitIndex.First
                                    ? TextMarkerType.FirstCompareUnitSymbol
                                    : TextMarkerType.SecondCompareUnitSymbol;
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds spans only when comparison is allowed for this unit, symbols are colorized and the
        /// container has results; only modified blocks contribute.
        /// </summary>
        private void AppendSpans(ResultsContainer container, List<TextSpan> tagSpans)
        {
            if (CompareControl.IsCompareAllowed(this))
            {
                var results = container.Results;
                if (results != null && results.Count > 0 && CompareControl.ColorizeSymbols)
                {
                    foreach (var comparedBlock in results)
                    {
                        if (comparedBlock is IModifiedComparedBlock modifiedComparedBlock)
                        {
                            AppendModifiedBlockSpans(modifiedComparedBlock, tagSpans);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks each line of the block (EndLine exclusive) one character at a time, tracking runs
        /// of equal symbol state. When the state changes, a finished run with a non-equal, non-None
        /// state becomes a span ending at the current column. The column past the line end yields
        /// None, which closes the last run and ends the loop. Example: a line of 5 with states
        /// M,M,M,E,E gives one span covering columns 0..3.
        /// </summary>
        private void AppendModifiedBlockSpans(IModifiedComparedBlock block, List<TextSpan> tagSpans)
        {
            int blockStart = block.Scope.StartLine;
            int blockEnd = block.Scope.EndLine;
            

            for (int line = blockStart; line < blockEnd; line++)
            {
                ComparisonState sstate = ComparisonState.None;
                int startPos = 0;
                ComparisonState tstate;
                var l = Editor.GetLineLength(line);
                int pos = 0;
                do
                {
                    tstate = pos >= l ? ComparisonState.None : block.GetSymbolState(line, pos);
                    if (tstate != sstate)
                    {
                        if (startPos > 0 &&
                            sstate != ComparisonState.None &&
                            sstate != ComparisonState.Equal &&
                            Editor.GetLineLength(line) != 0)
                        {
                            tagSpans.Add(new TextSpan(pos - startPos, line, pos, line));
                        }
                        startPos = 0;
                        sstate = tstate;
                    }
                    startPos++;
                    pos++;
                } while (tstate != ComparisonState.None);
            }
        }

        /// <summary>
        /// Visits the non-equal blocks whose frames fall within the client height plus one line, in
        /// block order, starting at the block under the top edge. Coords are kept from overlapping:
        /// a block ending at or above the last visited bottom is skipped by jumping ahead, and a
        /// partly covered one is trimmed to start at that bottom. Nothing is visited when
        /// comparison is not allowed or there are no blocks.
        /// </summary>
        internal void VisitVisibleBlocks(IComparedBlocks blocks, BlockVisitMethod visit)
        {
            // test whether visualization is allowed
            if (!CompareControl.IsCompareAllowed(this))
            {
                return;
            }

            // test whether blocks exist
            if (blocks.Count == 0)
            {
                return;
            }

            // The extra line lets a block that starts just below the bottom edge still be visited.
            double maxVisible = this.GetEditorClientHeight() + this.Editor.GetLineHeight();

            // get first visible block
            int i = blocks.GetBlockIndexByLine(GetLineIndexByYCoordinate(0));

            // With no block at the top line, the scan starts from the first block.
            if (i < 0)
            {
                i = 0;
            }

            // correctly process blocks in the middle
            if (i > 0 &&
                blocks[i - 1].Scope.EndLine == blocks[i].Scope.StartLine)
            {
                // When the previous block ends exactly where this one starts, step back one, so
                // the block touching the top edge is visited as well.
                i--;
            }

            // Starts below zero so the first block is never trimmed; trimming also needs
            // lastVisited to be 0 or more.
            int lastVisited = -2;

            for (; i < blocks.Count; i++)
            {
                IComparedBlock block = blocks[i];

                BlockCoords coords = this.GetClientCoords(block.Scope);
                if (coords.Y1 >= maxVisible)
                {
                    break; // block is last visible
                }

                if (block.Result.State == ComparisonState.Equal)
                {
                    continue;
                }

                // skip if merged with already visited block
                if (coords.Y1 < lastVisited)
                {
                    // A block fully above the last visited bottom jumps to the block found at that
                    // Y; the loop's i++ then lands on i2. If the found block is not past the
                    // current one, the scan stops.
                    if (coords.Y2 <= lastVisited)
                    {
                        // get last fully visible block
                        int i2 = blocks.GetBlockIndexByLine(GetLineIndexByYCoordinate(lastVisited));
                        if (i2 <= i)
                            break;
                        i = i2 - 1;
                        continue;
                    }

                    if (lastVisited >= 0)
                    {
                        // advance bounds
                        coords = new BlockCoords(lastVisited, coords.Y2);

                    }
                }

                lastVisited = coords.Y2;
                visit(block, coords);
            }
        }

        /// <summary>
        /// Draws each visible, non-equal moved block as a moved-block frame at its trimmed coords.
        /// </summary>
        private void DrawMovedBlocks(IDiffEditorRenderer editorRender, IComparedBlocks blocks)
        {
            BlockVisitMethod v = delegate(IComparedBlock block, BlockCoords coords)
            {
                editorRender.DrawMovedBlock(coords.Y1, coords.Y2);
            };

            this.VisitVisibleBlocks(blocks, v);
        }

        /// <summary>
        /// Adds frame edges for the visible blocks of one container to the shared list. When a
        /// button list is given and b is false, it also queues a top merge button for each
        /// non-equal block that is not partially collapsed. A block longer than 75% of
        /// GetEditorLinesCount and over 20 lines also gets a bottom button, e.g. with 100 lines an
        /// 80-line block qualifies.
        /// </summary>
        private void CollectBlockBounds(IDiffEditorRenderer editorRender, IComparedBlocks blocks, List<ButtonParam> list, List<CompareUnit.BlockBound> lines, bool b)
        {
            if (blocks.Count == 0)
            {
                return;
            }

            int num = lines.Count;
            int editorLinesCount = this.GetEditorLinesCount();

            BlockVisitMethod v = delegate(IComparedBlock block, BlockCoords coords)
            {
                this.AddBlockBounds(lines, block, coords);

                if (list != null && block.Result.State != ComparisonState.Equal && !this.IsBlockPartiallyCollapsed(block.Scope) && !b)
                {
                    list.Add(new ButtonParam(block.Result, coords, true));
                    int num2 = block.Scope.EndLine - block.Scope.StartLine;
                    if (num2 > (int)(editorLinesCount * 0.75) && num2 > 20)
                    {
                        list.Add(new ButtonParam(block.Result, coords, false));
                    }
                }
            };

            this.VisitVisibleBlocks(blocks, v);

            // Sorting by Y happens only when the list already had edges before this call and
            // gained more, i.e. once edges from a second container are mixed in.
            if (num > 0 && lines.Count > num)
            {
                lines.Sort(delegate(CompareUnit.BlockBound block1, CompareUnit.BlockBound block2)
                {
                    return block1.Coord.CompareTo(block2.Coord);
                });
            }
        }

        /// <summary>
        /// A zero-height block gives one Single edge; any other gives a Start at Y1 and an End at
        /// Y2. Active means the block's result is in the control's CurrentDifference.
        /// </summary>
        private void AddBlockBounds(List<CompareUnit.BlockBound> lines, IComparedBlock block, BlockCoords coords)
        {
            bool isActive = CompareControl.CurrentDifference.Contains(block.Result);
            ComparisonState state = block.Result.State;
            bool isConflicted = block.Result.IsConflicted;

            if (coords.Y1 == coords.Y2)
            {
                lines.Add(new BlockBound(coords.Y1, state, isConflicted, isActive, BlockBoundType.Single));
                return;
            }

            lines.Add(new BlockBound(coords.Y1, state, isConflicted, isActive, BlockBoundType.Start));
            lines.Add(new BlockBound(coords.Y2, state, isConflicted, isActive, BlockBoundType.End));
        }

        /// <summary>
        /// Returns the last out value of the vertical GetScrollInfo call.
        /// </summary>
        protected int GetEditorLinesCount()
        {
            int result;
            this.Editor.GetScrollInfo(true, out _, out _, out _, out result);
            return result;
        }

        /// <summary>
        /// Sweeps the sorted edges top to bottom, keeping the states of the blocks open at each Y.
        /// Between two distinct Y values with an open block it draws one range. Several open blocks
        /// are flagged as overlapped and drawn as Modified if their states differ. Example: block A
        /// 10–30 and block B 20–40 with different states draw 10–20 in A's state, 20–30 as
        /// overlapped Modified, and 30–40 in B's state.
        /// </summary>
        protected void DrawChangedBlocks(IDiffEditorRenderer renderer, List<BlockBound> blockBounds)
        {
            // test whether visualization is allowed
            if (!CompareControl.IsCompareAllowed(this))
            {
                return;
            }

            // test whether blocks exist
            if (blockBounds.Count == 0)
            {
                return;
            }

            List<ComparisonState> activeStates = new List<ComparisonState>();
            int activeCount = 0;
            int lastY = 0;
            int conflictedCount = 0;

            for (int i = 0; i < blockBounds.Count; i++)
            {
                BlockBound block = blockBounds[i];

                // Counts open conflicted blocks. A Single one is counted here and dropped right
                // after its own draw, so it only affects its zero-height mark.
                if (block.IsConflicted && block.Type != BlockBoundType.End)
                {
                    ++conflictedCount;
                }

                // draw range
                if (activeStates.Count > 0 && block.Coord != lastY)
                {
                    ComparisonState state = activeStates[0];
                    bool isOverlapped = false;
                    for (int j = 1; j < activeStates.Count; j++)
                    {
                        isOverlapped = true;
                        if (activeStates[j] != state)
                        {
                            state = ComparisonState.Modified;
                        }
                    }
                    // The range up to this edge is drawn before the edge changes the open set, so
                    // it shows the blocks open above this Y. The conflicted and active flags apply
                    // if any open block has them.
                    renderer.DrawBlock(lastY, block.Coord, state, conflictedCount > 0, activeCount > 0, isOverlapped);
                }

                lastY = block.Coord;

                switch (block.Type)
                {
                    case BlockBoundType.Start:
                        activeStates.Add(block.ComparisonState);
                        if (block.IsActive)
                        {
                            ++activeCount;
                        }
                        break;

                    case BlockBoundType.End:
                        // Removes the first open entry with the same state; only the states of
                        // open blocks matter for drawing.
                        activeStates.Remove(block.ComparisonState);
                        if (block.IsActive)
                        {
                            --activeCount;
                        }
                        if (block.IsConflicted)
                        {
                            --conflictedCount;
                        }
                        break;

                    case BlockBoundType.Single:
                        renderer.DrawBlock(lastY, lastY, block.ComparisonState, conflictedCount > 0, block.IsActive, false);
                        if (block.IsConflicted)
                        {
                            --conflictedCount;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Draws the selection line and the up and down buttons for the active block, from the
        /// start and end lines ActiveBlockHelper returns; nothing is drawn if either is -1. The
        /// line runs from 14 pixels below the block top to 3 pixels below its bottom, at 7 pixels
        /// right of the painter's button column. The down button sits one line height below the
        /// block bottom, and ascending picks the inverted painter.
        /// </summary>
        private void DrawActiveBlockSelection(IDiffEditorRenderer editorRender, bool ascending)
        {
            MergeButtonPainter painter = ascending ? InvertedButtonPainter : ButtonPainter;

            int num;
            int num2;
            ActiveBlockHelper.GetActiveBlockLines(this, out num, out num2);
            if (num == -1 || num2 == -1)
            {
                return;
            }

            int num3 = this.GetLineY(num, true, false);
            int num4 = this.GetLineY(num2, false, false);
            int x = painter.GetButtonsLeft() + 7;

            editorRender.DrawSelectionLine(x, num3 + 11 + 3, num4 + 3);
            // up
            painter.DrawButton(editorRender, null, new BlockCoords(num3, -1), true);

            // down
            painter.DrawButton(editorRender, null, new BlockCoords(-1, num4 + (int)this.Editor.GetLineHeight()), false);
        }

        /// <summary>
        /// Draws the queued buttons in list order with the chosen painter; ascending picks the
        /// inverted one.
        /// </summary>
        private void DrawMergeButtons(IDiffEditorRenderer editorRender, bool ascending, List<ButtonParam> list)
        {
            if (list.Count == 0)
            {
                return;
            }

            MergeButtonPainter painter = ascending ? InvertedButtonPainter : ButtonPainter;

            // allow to have a small single frame (1 line or section)
            int halfLineHeight;
            halfLineHeight = (int)Editor.GetLineHeight() / 2;
            int previousY2 = int.MinValue;
            for (int i = 0; i < list.Count; i++)
            {
                int nextTop;
                nextTop = i + 1 < list.Count ? list[i + 1].Coords.Y1 : int.MaxValue;

                BlockCoords coords = list[i].Coords;
                // A zero-height block is skipped when it sits on the previous button's bottom or
                // the next button's top, so two buttons are not drawn at the same Y.
                if (coords.Y1 == coords.Y2 && coords.Y1 == previousY2 ||
                    coords.Y1 == coords.Y2 && coords.Y2 == nextTop)
                    continue;
                // A zero-height block near the top (Y1 below half a line) is stretched to half a
                // line when there is room. With line height 16, half is 8, so Y1 0 becomes 0..8 if
                // the next button starts beyond 24.
                if (coords.Y1 == coords.Y2 && coords.Y1 < halfLineHeight && coords.Y1 < nextTop - 3 * halfLineHeight)
                {
                    coords = new BlockCoords(coords.Y1, coords.Y1 + halfLineHeight);
                }

                // Results the painter cannot draw are skipped, but previousY2 is still updated
                // from their coords.
                if (painter.CanDrawButton(list[i].Result))
                {
                    painter.DrawButton(editorRender, list[i].Result, coords, list[i].IsTopButton);
                }

                previousY2 = coords.Y2;
            }

        }

        /// <summary>
        /// Ignored when this unit is not visible; otherwise runs UpdateScrollState inside a
        /// DrawManager update.
        /// </summary>
        private void EditorScrollChanged(ITextEditor editor, bool isRender)
        {
            if (!CompareControl.UnitsContainer.IsVisibleUnit(this))
            {
                return;
            }

            CompareControl.DrawManager.BeginUpdate();
            try
            {
                UpdateScrollState(isRender);
            }
            finally
            {
                CompareControl.DrawManager.EndUpdate();
            }
        }

        /// <summary>
        /// Handles a caret move like a render pass, so a changed caret line can trigger scroll
        /// synchronization.
        /// </summary>
        private void EditorCaretPositionChanged(object sender, EventArgs e)
        {
            CompareControl.DrawManager.BeginUpdate();
            try
            {
                UpdateScrollState(true);
                CompareControl.RefreshUnits(true); // redraws other unit

            }
            finally
            {
                CompareControl.DrawManager.EndUpdate();
            }
        }

        private void EditorLoading(object sender, EventArgs e)
        {
            _stateBeforeLoading = new EditorViewState(_editor, true);
        }

        /// <summary>
        /// Runs for each editor render pass inside one DrawManager update. It updates scroll state,
        /// raises EditorPainting, and prepares and clears both button painters. It then draws moved
        /// blocks, collects frame edges from both containers into one list and draws them, draws
        /// merge buttons or the active block selection, and finally checks whether the map geometry
        /// changed. Painters are cleared before new buttons are queued, and both containers' edges
        /// must be in the list before DrawChangedBlocks sweeps it.
        /// </summary>
        private void HostRender(object sender, RenderEventArgs e)
        {
            this.CompareControl.DrawManager.BeginUpdate();

            try
            {
                this.UpdateScrollState(true);

                EditorPainting?.Invoke(this, EventArgs.Empty);

                foreach (MergeButtonPainter painter in this.Painters)
                {
                    painter.PrepareRender();
                }

                foreach (MergeButtonPainter painter2 in this.Painters)
                {
                    painter2.ClearButtons();
                }

                // Only a GDI+ renderer is given this unit's index.
                GdiPlusEditorRenderer gdiPlusEditorRenderer = e.EditorRender as GdiPlusEditorRenderer;
                if (gdiPlusEditorRenderer != null)
                {
                    gdiPlusEditorRenderer.CompareUnitIndex = this.UnitIndex;
                }

                // move blocks are drawn from right to left
                this.DrawMovedBlocks(e.EditorRender, this.RightResultsContainer.MoveResults);
                this.DrawMovedBlocks(e.EditorRender, this.LeftResultsContainer.MoveResults);

                bool editorRefreshed = ActiveBlockHelper.IsActiveBlockSelected(this);

                // Set when a visible unit has a writable editor, but left false when this unit has
                // both a left and a right neighbor, so such a unit draws no merge buttons. Only
                // the first writable unit found is considered.
                bool hasEditable = false;
                foreach (CompareUnit unit in this.CompareControl.UnitsContainer.VisibleUnits)
                {
                    if (unit.Editor != null && !unit.Editor.ReadOnly)
                    {
                        if (this.CompareControl.UnitsMapping.GetLeftUnit(this) != null &&
                            this.CompareControl.UnitsMapping.GetRightUnit(this) != null)
                        {
                            break;
                        }
                        hasEditable = true;
                        break;
                    }
                }

                // Null button lists make CollectBlockBounds skip collecting buttons.
                List<ButtonParam> firstUnitButtons = hasEditable ? new List<ButtonParam>() : null;
                List<ButtonParam> secondUnitButtons = hasEditable ? new List<ButtonParam>() : null;
                List<BlockBound> blockBounds = new List<BlockBound>();

                this.CollectBlockBounds(e.EditorRender, this.RightResultsContainer.Results, secondUnitButtons, blockBounds,
                    editorRefreshed);
                this.CollectBlockBounds(e.EditorRender, this.LeftResultsContainer.Results, firstUnitButtons, blockBounds,
                    editorRefreshed);

                this.DrawChangedBlocks(e.EditorRender, blockBounds);

                // With an active block selected, the selection line and its up and down buttons
                // replace the per-block buttons; CollectBlockBounds queued none because
                // editorRefreshed was passed as b.
                if (hasEditable)
                {
                    if (editorRefreshed)
                    {
                        if (RightResultsContainer.Results.Count > 0)
                        {
                            this.DrawActiveBlockSelection(e.EditorRender, true);
                        }
                        if (LeftResultsContainer.Results.Count > 0)
                        {
                            this.DrawActiveBlockSelection(e.EditorRender, false);
                        }
                    }
                    else
                    {
                        this.DrawMergeButtons(e.EditorRender, true, secondUnitButtons);
                        this.DrawMergeButtons(e.EditorRender, false, firstUnitButtons);
                    }
                }

                this.CheckMapParams();
            }
            finally
            {
                this.CompareControl.DrawManager.EndUpdate();
            }
        }

        private void EditorTextChanged(object sender, Shell.TextChangedEventArgs e)
        {
            ITextEditor textEditor = (ITextEditor)sender;
            CompareControl.DrawManager.BeginUpdate();

            // The saved state is emptied before it is applied, so only the first text change after
            // loading restores it.
            if (!_stateBeforeLoading.IsEmpty)
            {
                var temp = _stateBeforeLoading;
                _stateBeforeLoading = EditorViewState.Empty;
                
                textEditor.SetScrollPosition(true, temp.ScrollPosition);
                textEditor.CaretPosition = new Point(0, temp.CaretLine);
            }

            try
            {
                if (!this.IsResultsUpdateLocked)
                {
                    bool flag = false;
                    if (LeftResultsContainer.Results.Count != 0 &&
                        this.Editor.LinesCount !=
                        LeftResultsContainer.Results[LeftResultsContainer.Results.Count - 1].Scope.EndLine)
                    {
                        int leftLinesCount = this.Editor.LinesCount -
                                             this.LeftResultsContainer.Results[
                                                     this.LeftResultsContainer.Results.Count - 1]
                                                 .Scope
                                                 .EndLine;
                        int num2 = this.Editor.CaretPosition.Y;
                        if (IsCaretChangedAfterModifications)
                        {
                            num2 += leftLinesCount;
                        }

                        LeftResultsContainer.Results.ModifyBlocks(num2, leftLinesCount);
                        LeftResultsContainer.MoveResults.ModifyBlocks(num2, leftLinesCount);
                        flag = true;
                    }

                    if (RightResultsContainer.Results.Count != 0 &&
                        this.Editor.LinesCount !=
                        this.RightResultsContainer.Results[this.RightResultsContainer.Results.Count - 1].Scope.EndLine)
                    {
                        int rightLinesCount = this.Editor.LinesCount -
                                              this.RightResultsContainer.Results[
                                                      this.RightResultsContainer.Results.Count - 1]
                                                  .Scope
                                                  .EndLine;
                        int num = this.Editor.CaretPosition.Y;
                        if (IsCaretChangedAfterModifications)
                        {
                            num += rightLinesCount;
                        }

                        RightResultsContainer.Results.ModifyBlocks(num, rightLinesCount);
                        RightResultsContainer.MoveResults.ModifyBlocks(num, rightLinesCount);
                        flag = true;
                    }

                    if (flag)
                    {
                        this.CompareControl.RefreshUnits(true); // refresh both editors
                    }
                }

                this.TextChanged?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                this.CompareControl.DrawManager.EndUpdate();
            }
        }

        /// <summary>
        /// Forwards the event, then refreshes this unit only when the compare control is not inside
        /// an update.
        /// </summary>
        private void EditorAfterCollapseChanged(object sender, EventArgs e)
        {
            AfterCollapseChanged?.Invoke(this, EventArgs.Empty);
            if (CompareControl.UpdateCount == 0)
            {
                CompareControl.DrawManager.Refresh(this, true);
            }
        }

        private void EditorRegionScanCompleted(object sender, EventArgs e)
        {
            RegionScanCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Core of scroll synchronization. Sync is wanted when no other unit is the scroll source
        /// and synchronization is enabled. On a render pass it compares with the previous render
        /// snapshot: a caret line change sets IsCaretLineChanged. Sync runs only if scroll or caret
        /// line moved and word wrap is unchanged, and a scroll or line count change refreshes the
        /// ruler. On a non-render pass only a scroll move triggers sync. Afterwards it clears the
        /// source it set, updates the navigation buttons, raises ScrollChanged and repositions both
        /// painters.
        /// </summary>
        private void UpdateScrollState(bool isRender)
        {
            this.CompareControl.DrawManager.BeginUpdate();
            try
            {
                bool flag = (this.CompareControl.ScrollSourceUnit == null ||
                             this.CompareControl.ScrollSourceUnit == this) && this.CompareControl.IsScrollSynchronized();
                bool flag2 = false;
                try
                {
                    EditorViewState tempBounds = new EditorViewState(_editor, isRender);
                    if (isRender)
                    {
                        EditorViewState previous = this._boundsBeforeDraw;
                        if (previous.CaretLine != tempBounds.CaretLine)
                        {
                            this.IsCaretLineChanged = true;
                        }

                        flag2 = previous.ScrollPosition != tempBounds.ScrollPosition;

                        bool wordWrap = this.WordWrap;
                        // A render where word wrap differs from the previous render does not
                        // synchronize the other units.
                        flag = flag && (flag2 || previous.CaretLine != tempBounds.CaretLine) &&
                               (!this._beforeWordWrap.HasValue || wordWrap == this._beforeWordWrap.Value);
                        this._beforeWordWrap = wordWrap;

                        if (flag)
                        {
                            // When the line count differs from the previous render, the active
                            // unit rather than this one becomes the scroll source.
                            this.CompareControl.ScrollSourceUnit = previous.LinesCount == tempBounds.LinesCount
                                ? this
                                : this.CompareControl.ActiveUnit;
                            this.CompareControl.SynchronizeScroll(true);
                        }

                        if (flag2 || this._boundsBeforeDraw.LinesCount != tempBounds.LinesCount)
                        {
                            this.CompareControl.RefreshRuler(true);
                        }

                        if (flag2)
                        {
                            this.CompareControl.DrawManager.Refresh(this, false);
                        }

                        this._boundsBeforeDraw = tempBounds;
                    }
                    else
                    {
                        flag2 = this._boundsBeforeDrawForCalcScroll.ScrollPosition != tempBounds.ScrollPosition;
                        flag &= flag2;
                        if (flag)
                        {
                            this.CompareControl.ScrollSourceUnit = this;
                            this.CompareControl.SynchronizeScroll(false);
                        }

                        this._boundsBeforeDrawForCalcScroll = tempBounds;
                    }

                    // A full refresh is requested only when UI updates are not suspended and the
                    // control is not inside an update.
                    if (!this.CompareControl.IsUpdateUISuspended &&
                        this.CompareControl.UpdateCount == 0 && (flag2 | flag))
                    {
                        this.CompareControl.DrawManager.Refresh(this, true);
                    }
                }
                finally
                {
                    // Reset only when this call set the source; flag could only be true if no
                    // other unit held it.
                    if (flag)
                    {
                        this.CompareControl.ScrollSourceUnit = null;
                    }
                    this.NavigateHelper.UpdateButtons();
                }

                this.ScrollChanged?.Invoke(this, EventArgs.Empty);

                foreach (MergeButtonPainter painter in this.Painters)
                {
                    painter.UpdatePosition(this._editor);
                }
            }
            finally
            {
                this.CompareControl.DrawManager.EndUpdate();
            }
        }

        /// <summary>
        /// Forwards left down, left up and right down to both button painters; other mouse actions
        /// are ignored.
        /// </summary>
        private void EditorMouseAction(object sender, TextMouseEventArgs e)
        {
            switch (e.MouseAction)
            {
                case TextMouseAction.LeftDown:
                    foreach (MergeButtonPainter painter in Painters)
                        painter.OnMouseLeftDown(sender, e);
                    break;
                case TextMouseAction.LeftUp:
                    foreach (MergeButtonPainter painter2 in Painters)
                        painter2.OnMouseLeftUp(sender, e);
                    break;
                case TextMouseAction.RightDown:
                    foreach (MergeButtonPainter painter3 in Painters)
                        painter3.OnMouseRightDown(sender, e);
                    break;
            }
        }

        /// <summary>
        /// When this unit is not yet active, it becomes ActiveUnit and the units are refreshed. For
        /// VS editors, an activation not made through Activate first empties the previous render
        /// snapshot and runs the scroll handler as a render pass, so the current scroll and caret
        /// count as changed. Activated is raised on every call, and the user flag is cleared.
        /// </summary>
        private void OnActivated()
        {
            if (this.CompareControl.ActiveUnit != this)
            {
                this.CompareControl.ActiveUnit = this;
                this.CompareControl.RefreshUnits(true); // refresh other

                if (!this._isEditorUserActivate && CompareControl.IsVsEditors)
                {
                    this._boundsBeforeDraw = default(EditorViewState);
                    this.EditorScrollChanged(this._editor, true);
                }

                this.NavigateHelper.UpdateButtons();

            }

            this._isEditorUserActivate = false;
            Activated?.Invoke(this, EventArgs.Empty);
        }

        // ReSharper disable once InconsistentNaming
        protected virtual void EditorActivated(object sender, EventArgs e)
        {
            OnActivated();
        }

        internal void RefreshMap()
        {
            this.CompareControl.DrawManager.Refresh(this._mapPanel, false);
        }

        /// <summary>
        /// Shows or hides the whole side panel and, when it is shown, docks it left or right;
        /// nothing happens without a host panel.
        /// </summary>
        private void UpdateNavigateMap()
        {
            if (this.HostPanel == null)
                return;
            this.HostPanel.SidePanel.Visible = this.IsNavigateMapVisible;
            if (this.IsNavigateMapVisible)
            {
                this.HostPanel.SidePanel.Dock = this.IsNavigateMapInLeft
                    ? DockStyle.Left
                    : DockStyle.Right;
            }
        }

        private void MapPanelMouseDown(object sender, MouseEventArgs e)
        {
            this.NavigateToMapPosition(e.Y);
        }

        private void MapPanelResize(object sender, EventArgs e)
        {
            this.CompareControl.DrawManager.Refresh((Panel)sender, false);
        }


        /// <summary>
        /// Exceptions from map drawing are written to the tracer and do not leave the Paint
        /// handler.
        /// </summary>
        private void MapPanelPaint(object sender, PaintEventArgs e)
        {
            try
            {
                this.DrawMap(e.Graphics);
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs after each render: if the geometry computed now differs from what the last DrawMap
        /// stored, the map and the ruler are refreshed.
        /// </summary>
        private void CheckMapParams()
        {
            if (!this._mapParams.Equals(this.CalculateMapParams()))
            {
                this.RefreshMap();
                this.CompareControl.RefreshRuler(false); // refresh only ruler
            }
        }

        /// <summary>
        /// Returns Invalid when both containers have results, so the map is laid out only for a
        /// unit compared on one side. The map runs from the editor's top, converted into map panel
        /// coordinates, down the editor height, capped at the map height left below that point. In
        /// character mode the scale comes from the last block's EndLine. Otherwise it comes from
        /// vertical scroll info, after subtracting scroll buttons and a visible corner panel, and
        /// only when the remaining height exceeds a minimum thumb height.
        /// </summary>
        private CompareUnit.DiffMapParams CalculateMapParams()
        {
            if (this.LeftResultsContainer.Results.Count > 0 && this.RightResultsContainer.Results.Count > 0)
            {
                return CompareUnit.DiffMapParams.Invalid;
            }

            Point point = this._mapPanel.PointToClient(this._editor.ClientToScreen(new Point(0, 0)));
            int num = point.Y;
            int num2 = GetEditorClientHeight();
            // A zero height, or one that would run past the map panel, is replaced by the map
            // height below the editor top.
            if (num2 == 0 || num2 > this._mapPanel.Height - num)
            {
                num2 = this._mapPanel.Height - num;
            }

            double num3 = this._editor.GetLineHeight();
            if (IsVerticalScrollBarInChars)
            {
                ResultsContainer results = this.LeftResultsContainer.Results.Count > 0
                    ? LeftResultsContainer
                    : RightResultsContainer;
                if (num2 > 0 && results.Results.Count > 0)
                {
                    IComparedBlock comparedBlock = results.Results[results.Results.Count - 1];

                    // At least 1 to avoid dividing by zero. E.g. height 600, last block end 200,
                    // line height 16: map line height 600/200 = 3, pixel factor
                    // 600/3200 = 0.1875.
                    int num4 = Math.Max(1, comparedBlock.Scope.EndLine);
                    return new CompareUnit.DiffMapParams(
                        new Rectangle(0, num, this._mapPanel.Width, num2),
                        (double)num2 / num4, num2 / (num4 * num3));
                }

                return CompareUnit.DiffMapParams.Invalid;
            }

            var visibleScrollBars = System.Windows.Forms.ScrollBars.None;
            if (this._editor.IsPropertySupported("VisibleScrollBars"))
                visibleScrollBars = (System.Windows.Forms.ScrollBars)this._editor.GetProperty("VisibleScrollBars");

            if (visibleScrollBars.HasFlag(System.Windows.Forms.ScrollBars.Vertical))
            {
                num += SystemMetricsHelper.ScrollButtonHeight;
                num2 -= SystemMetricsHelper.ScrollButtonHeight;
                if (this._editor.IsPropertySupported("CornerPanel"))
                {
                    var control = this._editor.GetProperty("CornerPanel") as Control;
                    if (control != null && control.Visible)
                    {
                        num2 -= control.Height;
                    }
                }
            }

            int top, last;
            _editor.GetScrollInfo(true, out _, out top, out _, out last);
            // The larger of the two scroll values plus one. Example: height 500, 250 lines, line
            // height 16 give pixelFactor 500 / 4000 = 0.125 and a map line height of 16 × 0.125 =
            // 2.
            int requiredHeight = Math.Max(top, last) + 1;

            int minHeight;
            if (!this.CompareControl.IsVsEditors)
            {
                minHeight = SystemMetricsHelper.MinScrollThumb;
            }
            else
            {
                Point point2 = this.Dpi;
                // 8 scaled by Dpi.Y / 96, e.g. Dpi.Y 144 gives 12.
                minHeight = (int)Math.Round(8.0 * point2.Y / 96.0);
            }

            if (num2 > minHeight && requiredHeight > 0 && num3 > 0.0)
            {
                double num5 = num2 / (requiredHeight * num3);
                return new CompareUnit.DiffMapParams(new Rectangle(0, num, this.MapPanel.Width, num2), num3 * num5,
                    num5);
            }

            return CompareUnit.DiffMapParams.Invalid;
        }

        /// <summary>
        /// Converts a click Y inside the map bounds to an editor line and activates the editor. The
        /// offset from the map top, divided by pixelFactor and then by line height, gives the line:
        /// with factor 0.125 and line height 16, a click 100 pixels down gives 100 / 0.125 / 16 =
        /// 50. Clicks outside the bounds, or with invalid geometry, do nothing.
        /// </summary>
        private void NavigateToMapPosition(int y)
        {
            CompareUnit.DiffMapParams diffMapParams = this.CalculateMapParams();
            if (diffMapParams.IsValid)
            {
                if (diffMapParams.Bounds.Contains(0, y))
                {
                    int line = (int)((y - diffMapParams.Bounds.Top) / diffMapParams.PixelFactor /
                                     this._editor.GetLineHeight());
                    this.NavigateHelper.NavigateToLine(line);
                    this._editor.Activate();
                }
            }
        }

        /// <summary>
        /// Stores freshly computed geometry, clips to it and clears it. It then draws moved blocks
        /// under regular blocks, from the right container if it has results and otherwise from the
        /// left. It draws nothing without an editor, when comparison is not allowed, or when the
        /// new geometry is invalid.
        /// </summary>
        private void DrawMap(Graphics g)
        {
            if (this._editor == null || g == null)
            {
                return;
            }

            if (!this.CompareControl.IsCompareAllowed(this))
            {
                return;
            }

            this._mapParams = this.CalculateMapParams();
            if (!this._mapParams.IsValid)
            {
                return;
            }

            g.SetClip(this._mapParams.Bounds);
            g.Clear(this._mapPanel.BackColor);

            ResultsContainer container =
                this.RightResultsContainer.Results.Count > 0 ? this.RightResultsContainer : this.LeftResultsContainer;
            this.DrawMapBlocks(g, container.MoveResults, this._mapParams);
            this.DrawMapBlocks(g, container.Results, this._mapParams);
        }

        private void DrawMapBlocks(Graphics g, IComparedBlocks blocks, CompareUnit.DiffMapParams mapParams)
        {
            int top = this._editor.PosToClient(0, 0).Y;
            double lineHeight = this._editor.GetLineHeight();

            int num3 = -1;
            foreach (var block in blocks)
            {
                // draw block
                if (block.Result.State != ComparisonState.Equal)
                {
                    bool isCurrent = this.CompareControl.CurrentDifference.Contains(block.Result);

                    int coordsY2;
                    int coordsY1;
                    
                    if (IsVerticalScrollBarInChars)
                    {
                        coordsY1 = (int)(block.Scope.StartLine * lineHeight);
                        coordsY2 = (int)(block.Scope.EndLine * lineHeight);
                    }
                    else
                    {
                        var screenCoord = GetClientCoords(block.Scope);
                        coordsY1 = screenCoord.Y1 - top;
                        coordsY2 = screenCoord.Y2 - top;
                    }
                    
                    int num4 = (int)(coordsY1 * mapParams.PixelFactor) + mapParams.Bounds.Y;
                    int num5 = (int)(coordsY2 * mapParams.PixelFactor) + mapParams.Bounds.Y;
                    ComparisonState state = block.Result.State;
                    if (!isCurrent)
                    {
                        num4 = Math.Max(num3, num4);
                    }
                    num5 = Math.Max(num4 + 3, num5);

                    int num6 = isCurrent ? 1 : 2;
                    Shell.Compare.DrawHelper.SafeFillRectangle(g,
                        MapDiffPalette.Instance.GetMapBrush(new BlockInfo(state, this.UnitIndex, isCurrent, false)),
                        Rectangle.FromLTRB(num6, num4, this._mapPanel.Width - num6, num5));
                    num3 = num5;
                }
            }
        }

        private void DiffPaletteChanged(object sender, EventArgs e)
        {
            this.RefreshMap();
        }

        private void CompareUnitTextChanged(object sender, EventArgs e)
        {
            this._hintStorage.Reset();
        }

        /// <summary>
        /// Depth-first search through child controls for the first DevExpress scroll bar of
        /// vertical type; null if there is none.
        /// </summary>
        private Control FindVerticalScrollBar(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                var scrollBar = control as DevExpress.XtraEditors.IScrollBar;
                if (scrollBar != null && scrollBar.ScrollBarType == DevExpress.XtraEditors.ScrollBarType.Vertical)
                {
                    return control;
                }

                Control diff = this.FindVerticalScrollBar(control);
                if (diff != null)
                {
                    return diff;
                }
            }

            return null;
        }

        /// <summary>
        /// Captures the editor image into the hint storage, disposing any previous capture, and
        /// draws changed-block frames onto it with a GDI+ renderer. The vertical scroll bar under
        /// the host panel is looked up only while none is stored.
        /// </summary>
        private void CreateHintScreenshot()
        {
            this._hintStorage.Screenshot?.Dispose();
            this._hintStorage.Screenshot = this.Editor.GetScreenshot();

            // add move blocks for drawing
            using (Graphics graphics = Graphics.FromImage(this._hintStorage.Screenshot))
            {
                List<BlockBound> blockbounds = new List<BlockBound>();
                GdiPlusEditorRenderer editorRender = new GdiPlusEditorRenderer(this.Editor, graphics);
                this.CollectHintBlockBounds(editorRender, this.RightResultsContainer.Results, blockbounds);
                this.CollectHintBlockBounds(editorRender, this.LeftResultsContainer.Results, blockbounds);
                this.DrawChangedBlocks(editorRender, blockbounds);
            }

            if (this._hintStorage.VerticalScrollBar == null)
            {
                this._hintStorage.VerticalScrollBar = this.FindVerticalScrollBar(this.HostPanel);
            }
        }

        /// <summary>
        /// Picks the screenshot Y to crop the hint from. The map Y offset divided by map line
        /// height gives a line, which is centred by subtracting half the hint's line count and then
        /// multiplied by the editor line height. The result is clamped so the hint fits inside the
        /// image and not above 0. Example: offset 60, map line height 2, 10 lines, line height 16
        /// give (30 - 5) × 16 = 400.
        /// </summary>
        private int GetHintTop(Point location, int imageHeight, int hintHeight, double lineHeight, double mapLineHeight)
        {
            double val = Math.Round((location.Y - this.MapParams.Bounds.Top) / mapLineHeight -
                                    this._hintStorage.GetLinesCount() / 2) * lineHeight;
            if (imageHeight - val < hintHeight)
            {
                return imageHeight - hintHeight;
            }

            if (val < 0.0)
            {
                return 0;
            }

            return (int)val;
        }

        /// <summary>
        /// Copies a width × height strip starting at top from source into a new bitmap, which the
        /// caller then owns.
        /// </summary>
        private Bitmap CropBitmap(Bitmap source, int top, int width, int height)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.DrawImage(source, new Rectangle(0, 0, width, height), new Rectangle(0, top, width, height), GraphicsUnit.Pixel);
            }

            return bitmap;
        }

        /// <summary>
        /// Screenshot version of CollectBlockBounds: every block gives a Start and an End edge (no
        /// Single), with no active or conflict flags and no buttons. It sorts when it adds to a
        /// list that already had edges.
        /// </summary>
        private void CollectHintBlockBounds(IDiffEditorRenderer editorRender, IComparedBlocks blocks, List<BlockBound> blockBounds)
        {
            BlockVisitMethod v = delegate(IComparedBlock block, BlockCoords coords)
            {
                ComparisonState state = block.Result.State;
                blockBounds.Add(new BlockBound(coords.Y1, state, false, false, BlockBoundType.Start));
                blockBounds.Add(new BlockBound(coords.Y2, state, false, false, BlockBoundType.End));
            };

            int num = blockBounds.Count;
            this.VisitHintBlocks(blocks, v);
            if (num > 0 && blockBounds.Count > num)
            {
                blockBounds.Sort(delegate(CompareUnit.BlockBound block1, CompareUnit.BlockBound block2)
                {
                    return block1.Coord.CompareTo(block2.Coord);
                });
            }
        }

        /// <summary>
        /// Same visiting and trimming rules as VisitVisibleBlocks, but Y is line number ×
        /// whole-pixel line height and the limit is the screenshot height plus one line.
        /// </summary>
        private void VisitHintBlocks(IComparedBlocks blocks, BlockVisitMethod visit)
        {
            if (!this.CompareControl.IsCompareAllowed(this))
            {
                return;
            }

            if (blocks.Count == 0)
            {
                return;
            }

            double lineHeight = this.Editor.GetLineHeight();
            double maxVisible = this._hintStorage.Screenshot.Height;

            // because hint height can be lower then editor one 
            maxVisible += lineHeight;

            int i = blocks.GetBlockIndexByLine(this.GetLineIndexByYCoordinate(0));

            if (i < 0)
                i = 0;
            if (i > 0 &&
                blocks[i - 1].Scope.EndLine == blocks[i].Scope.StartLine)
                --i;

            int lastVisited = -2;

            for (; i < blocks.Count; i++)
            {
                IComparedBlock block = blocks[i];

                // The line height is truncated before multiplying, e.g. 16.5 becomes 16 per line.
                var coords = new BlockCoords(block.Scope.StartLine * (int)lineHeight,
                    block.Scope.EndLine * (int)lineHeight);

                if (coords.Y1 >= maxVisible)
                    break;

                if (block.Result.State == ComparisonState.Equal)
                    continue;

                if (coords.Y1 < lastVisited)
                {
                    if (coords.Y2 <= lastVisited)
                    {
                        // get last fully visible block
                        int i2 = blocks.GetBlockIndexByLine(
                            this.GetLineIndexByYCoordinate(lastVisited));
                        if (i2 <= i)
                            break;
                        i = i2 - 1;
                        continue;
                    }

                    if (lastVisited >= 0)
                    {
                        coords = new BlockCoords(lastVisited, coords.Y2);
                    }
                }

                lastVisited = coords.Y2;
                visit(block, coords);
            }
        }


        // ReSharper disable once InconsistentNaming
        private void ToolTipController_CalcSize(object sender, DevExpress.Utils.ToolTipControllerCalcSizeEventArgs e)
        {
            // The tooltip size is the image plus the hint border on each side.
            e.Size = new Size(e.ShowInfo.ToolTipImage.Size.Width + this._hintBorder * 2,
                e.ShowInfo.ToolTipImage.Size.Height + this._hintBorder * 2);
        }

        /// <summary>
        /// Paints the hint itself: clears with the hint back color, draws a one-pixel border inside
        /// the bounds, places the image at the border offset, and marks the draw handled.
        /// </summary>
        private void ToolTipController_CustomDraw(object sender, DevExpress.Utils.ToolTipControllerCustomDrawEventArgs e)
        {
            Image image = e.ShowInfo.ToolTipImage;
            e.Cache.Graphics.Clear(this._hintStorage.GetBackColor());
            e.Cache.Graphics.DrawRectangle(e.Cache.GetPen(this._hintStorage.GetBorderColor()),
                new Rectangle(e.Bounds.Location, new Size(e.Bounds.Width - 1, e.Bounds.Height - 1)));
            e.Cache.Graphics.DrawImage(image, new Point(this._hintBorder, this._hintBorder));
            e.Handled = true;
        }

        /// <summary>
        /// While a screenshot exists and the cursor is over the map bounds, overlays a frame with
        /// alpha 150 that shows the range the hint covers. Its height is the hint line count × map
        /// line height, placed around the cursor and clamped to the map bounds.
        /// </summary>
        private void MapPanelPaintHintFrame(object sender, PaintEventArgs e)
        {
            if (this._hintStorage.Screenshot == null)
                return;

            Point point = this.MapPanel.PointToClient(Cursor.Position);
            if (!this.MapParams.Bounds.Contains(point))
                return;

            using (SolidBrush brush =
                   new SolidBrush(Color.FromArgb(150, this._hintStorage.GetFrameColor())))
            {
                using (Pen pen = new Pen(this._hintStorage.GetBorderColor()))
                {
                    int y = point.Y;
                    int num = this.MapParams.Bounds.Top + this.MapParams.Bounds.Height;
                    int num2 = y - this._hintStorage.GetLinesCount() / 2 * (int)this.MapParams.LineHeight;
                    int num3 = (int)this.MapParams.LineHeight * this._hintStorage.GetLinesCount();
                    if (num2 < 0)
                    {
                        num2 = 0;
                    }
                    else if (num2 + num3 > num)
                    {
                        num2 = num - num3;
                    }
                    
                    if (num2 < this.MapParams.Bounds.Top)
                    {
                        num2 = this.MapParams.Bounds.Top;
                    }
                    
                    Rectangle rect = new Rectangle(0, num2, this.MapPanel.Width - 1, num3 - 1);
                    e.Graphics.FillRectangle(brush, rect);
                    e.Graphics.DrawRectangle(pen, rect);
                }
            }
        }

        /// <summary>
        /// Hides the hint, repaints the map without the hover frame and resets the hint storage.
        /// </summary>
        private void MapPanelMouseLeave(object sender, EventArgs e)
        {
            this._toolTipController.HideHint();
            this.MapPanel.Invalidate(); // force to hide drawing
            this._hintStorage.Reset(); 
        }

        /// <summary>
        /// Shows a screenshot hint of the editor region under the mouse. It returns early when the
        /// geometry is invalid or misses the cursor, when both containers are empty, or when the
        /// editor has more lines than the limit. It also returns when the hint is taller than the
        /// host panel or the vertical scroll value is below its limit. The crop width is 75% of the
        /// host panel width, rounded up, e.g. 801 gives 601.
        /// </summary>
        private void MapPanelMouseMove(object sender, MouseEventArgs e)
        {
            bool needCheckAllRepresent = this.RightResultsContainer.Results.Count == 0 && this.LeftResultsContainer.Results.Count == 0;

            int scrollValue, scrollLimit;
            this.Editor.GetScrollInfo(true, out _, out scrollValue, out _, out scrollLimit);
            bool skipByScroll = scrollValue < scrollLimit;
            bool tooManyLines = this.Editor.LinesCount > this._hintStorage.GetLinesLimit();

            int lineHeight = (int)this.Editor.GetLineHeight();
            int num2 = lineHeight * this._hintStorage.GetLinesCount();
            int num3 = (int)Math.Ceiling(this.HostPanel.Width * 0.75);

            // The non-short-circuit | evaluates each of these conditions before the method
            // returns.
            if ((!this.MapParams.IsValid || !this.MapParams.Bounds.Contains(e.Location)) | skipByScroll |
                needCheckAllRepresent | tooManyLines || num2 > this.HostPanel.Height)
                return;

            // The screenshot is built on the first hover after it has been cleared.
            if (this._hintStorage.Screenshot == null)
            {
                this.CreateHintScreenshot();
            }
            int num4 = this.GetHintTop(new Point(e.X, e.Y), this._hintStorage.Screenshot.Height, num2,
                lineHeight, this.MapParams.LineHeight);
            // The crop is rebuilt only when its top moved or no hint image exists.
            if (num4 != this._prevHitLineNum || this._hintStorage.HintImage == null)
            {
                this._hintStorage.HintImage?.Dispose();
                this._hintStorage.HintImage = this.CropBitmap(this._hintStorage.Screenshot, num4, num3, num2);
            }

            DevExpress.Utils.ToolTipControllerShowEventArgs showEventArgs = new DevExpress.Utils.ToolTipControllerShowEventArgs
            {
                Rounded = false,
                ToolTipLocation = DevExpress.Utils.ToolTipLocation.Fixed,
                ToolTipType = DevExpress.Utils.ToolTipType.Standard,
                ToolTipImage = this._hintStorage.HintImage,
                ToolTip = this._hintStorage.HintImage.GetHashCode().ToString(),
                SelectedObject = this._hintStorage.HintImage
            };
            Point screenCoords = Cursor.Position;
            int borderInInIts2 = this._hintBorder * 2;
            Point parentControl = this.HostPanel.PointToScreen(Point.Empty);
            // With a scroll bar found, X is placed next to the map and scroll bar when the scroll
            // bar is on the left, and to their left otherwise. Y is the cursor's screen Y minus
            // the map top and one map line.
            if (this._hintStorage.VerticalScrollBar != null)
            {
                int num6 = Cursor.Position.Y - this.MapParams.Bounds.Top - (int)this.MapParams.LineHeight;
                screenCoords = this.IsVerticalScrollBarInLeft
                    ? new Point(
                        parentControl.X 
                        + this.MapPanel.Width 
                        + this._hintStorage.VerticalScrollBar.Width,
                        num6)
                    : new Point(
                        parentControl.X + this.HostPanel.Width 
                        - (this.MapPanel.Width 
                           + this._hintStorage.VerticalScrollBar.Width 
                           + this._hintStorage.HintImage.Width 
                           + borderInInIts2),
                        num6);
            }

            // Clamped so the hint and its borders stay within the host panel vertically.
            if (screenCoords.Y < parentControl.Y)
            {
                screenCoords.Y = parentControl.Y;
            }
            else if (screenCoords.Y + this._hintStorage.HintImage.Height + borderInInIts2 >
                     parentControl.Y + this.HostPanel.Height)
            {
                screenCoords.Y = parentControl.Y + this.HostPanel.Height - this._hintStorage.HintImage.Height -
                                 borderInInIts2;
            }

            // Kept so the next move reuses the cropped image when the crop top is the same.
            this._prevHitLineNum = num4;
            this._toolTipController.ShowHint(showEventArgs, screenCoords);
            this.MapPanel.Invalidate();
        }

        private void OnOptionsChanged(object sender, OptionsChangedEventArgs args)
        {
            // Only the Text option group resets the hint.
            if (args.OptionGroupId == "Text")
                this._hintStorage.Reset();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Releases the tooltip, the hint storage and both painters. It unhooks the options handler
        /// (only while the option service is loaded), the map Paint, Resize and MouseDown handlers
        /// and the palette handler, and finally removes the editor.
        /// </summary>
        public virtual void Dispose()
        {
            if (this._toolTipController != null)
            {
                this._toolTipController.Dispose();
                this._toolTipController = null;
            }

            if (this._hintStorage != null)
            {
                this._hintStorage.Dispose();
                this._hintStorage = null;
            }

            if (ServiceManager.IsServiceLoaded<IOptionService>())
                ServiceManager.Options.OptionsChanged -= OnOptionsChanged;
            this._mapPanel.Paint -= MapPanelPaint;
            this._mapPanel.Resize -= MapPanelResize;
            this._mapPanel.MouseDown -= MapPanelMouseDown;
            MapDiffPalette.Instance.Changed -= DiffPaletteChanged;
            if (this._buttonPainter != null)
            {
                this._buttonPainter.Dispose();
                this._buttonPainter = null;
            }

            if (this._invertedButtonPainter != null)
            {
                this._invertedButtonPainter.Dispose();
                this._invertedButtonPainter = null;
            }

            this.RemoveEditor();
        }

        #endregion
    }
}
