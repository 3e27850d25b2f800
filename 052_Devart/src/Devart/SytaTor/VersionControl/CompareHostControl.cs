/*
 * Hosts a comparison view with a toolbar that switches between a text comparer, a data comparer
 * and a warning page. Callers construct the control, call Initialize once with the parent split
 * container, then feed content through SetTexts or UpdateDataCompare. Setting Mode selects the
 * navigation page and decides which toolbar toggles are shown. Each toggle flips a property on the
 * inner comparer and reads it back into its Pushed state. The expand/collapse button shrinks the
 * parent split container down to the toolbar and restores it later. Commands from the shell are
 * answered here in Data mode, or forwarded to the active inner comparer.
 */
namespace Devart.SytaTor.VersionControl
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.ViewInfo;
    using Devart.ComponentModel;
    using Devart.SytaTor.Compare;
    using Devart.SytaTor.Comparison.Data;
    using Devart.SytaTor.Utils;
    using Devart.Shell;
    using Devart.Shell.Controls;
    using Devart.Shell.Drawing;
    using Devart.Shell.Resources;
    using Devart.Windows.Forms;
    using Devart.Windows.Forms.XtraBars.Navigation;
    using Devart.Windows.Forms.XtraEditors;
    
    public class CompareHostControl : XtraUserControl, ICommandTarget, IShortcutContextProvider
    {
        /// <summary>
        /// Bundles everything UpdateDataCompare passes to the data comparer in one call: the object
        /// to compare, four tab captions and the synchronization direction.
        /// </summary>
        public class UpdateDataCompareParams
        {
            public enum Direction
            {
                Undefined = 0,
                Forward,
                Backward
            }

            public IComparisonObject ComparisonObject;

            public string SourceCaption;
            public string TargetCaption;

            public string DifferentCaption;
            public string EqualCaption;

            public Direction SynchronizationDirection;

            /// <summary>
            /// Maps the direction to the nullable flag that ChangeDirection takes: Forward gives
            /// true, Backward gives false and Undefined gives null. Any value cast outside the
            /// three members throws.
            /// </summary>
            internal bool? GetIsLeftToRightDirection()
            {
                switch (SynchronizationDirection)
                {
                    case Direction.Undefined:
                        return null;
                    case Direction.Forward:
                        return true;
                    case Direction.Backward:
                        return false;
                    default:
                        throw new NotImplementedException();
                }
            }
        }
        
        readonly DTableLayoutPanel tlpTop;
        readonly TransparentButton btWordWrap;
        readonly TransparentButton btShowLineNumbers;
        readonly TransparentButton btViewSpaces;
        readonly TransparentButton btLockKeyColumns;
        readonly TransparentButton btHideUnmodifiedColumns;
        readonly TransparentButton btHideEmptyColumns;
        readonly TransparentButton btExpandCollapse;
        readonly DLabelControl lbSource;
        readonly DLabelControl lbTarget;
        readonly DPictureBox pbEquality;
        readonly DNavigationFrame nfComparer;
        readonly DNavigationPage npWarning;
        readonly DNavigationPage npSchema;
        readonly DNavigationPage npData;

        /// <summary>
        /// Created in Initialize. Until then SetTexts, SetShowDifferences, the text toggles and
        /// Schema mode cannot work.
        /// </summary>
        ITextCompareControl textCompareControl;
        /// <summary>
        /// Stays null when the DataComparer feature is unavailable or Initialize has not run.
        /// UpdateDataCompare then does nothing, and setting Mode to Data throws.
        /// </summary>
        IDataComparisonResultsControl dataCompareControl;

        /// <summary>
        /// Starts on Warning, so the constructor's UpdateStates call selects the warning page and
        /// never needs either inner comparer.
        /// </summary>
        VersionControlCompareMode mode = VersionControlCompareMode.Warning;
        bool isCollapsed;
        /// <summary>
        /// Holds the splitter position taken at the moment of collapse, so that expanding can
        /// restore it.
        /// </summary>
        int splitterPositionOnCollapse;
        /// <summary>
        /// Guards Initialize so it can run only once per instance.
        /// </summary>
        bool initialized;

        public CompareHostControl()
        {
            Name = nameof(CompareHostControl);

            #region Layout

            // The main grid has a 32-pixel toolbar row above a row that fills the rest of the
            // height with the navigation frame.
            DTableLayoutPanel tlpMain = new DTableLayoutPanel { Name = "tlpMain", RowCount = 2, ColumnCount = 1 };
            tlpMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            tlpMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 32));
            tlpMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

            // The toolbar is split 50% / auto / 50%, so the equality picture in the middle column
            // stays centered between the source and target halves.
            this.tlpTop = new DTableLayoutPanel { Name = "tlpTop", RowCount = 1, ColumnCount = 3 };
            tlpTop.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            tlpTop.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            tlpTop.ColumnStyles.Add(new ColumnStyle());
            tlpTop.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            tlpMain.Controls.Add(tlpTop, 0, 0);

            DTableLayoutPanel tlpLeft = new DTableLayoutPanel { Name = "tlpLeft", RowCount = 1 };
            tlpLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            // Column indexes match the Add calls below: the six toggle buttons go in columns 0–5
            // and the source caption in column 6.
            tlpLeft.InitColumnStyles(7, (6, new ColumnStyle(SizeType.Percent, 100)));
            tlpTop.Controls.Add(tlpLeft, 0, 0);

            this.btWordWrap = GetCommandButton();
            btWordWrap.Name = "btWordWrap";
            btWordWrap.ToolTip = SourceControlSR.WordWrapCmdTooltip;
            btWordWrap.Click += btWordWrap_Click;
            tlpLeft.Controls.Add(btWordWrap, 0, 0);

            this.btShowLineNumbers = GetCommandButton();
            btShowLineNumbers.Name = "btShowLineNumbers";
            btShowLineNumbers.ToolTip = SourceControlSR.ShowLineNumbersCmdTooltip;
            btShowLineNumbers.Click += btShowLineNumbers_Click;
            tlpLeft.Controls.Add(btShowLineNumbers, 1, 0);

            this.btViewSpaces = GetCommandButton();
            btViewSpaces.Name = "btViewSpaces";
            btViewSpaces.ToolTip = SourceControlSR.ViewWhiteSpaceTooltip;
            btViewSpaces.Click += btViewSpaces_Click;
            tlpLeft.Controls.Add(btViewSpaces, 2, 0);

            this.btLockKeyColumns = GetCommandButton();
            btLockKeyColumns.Name = "btLockKeyColumns";
            btLockKeyColumns.ToolTip = CompareSR.LockKeyColumnsToolTip;
            btLockKeyColumns.Click += btLockKeyColumns_Click;
            tlpLeft.Controls.Add(btLockKeyColumns, 3, 0);

            this.btHideUnmodifiedColumns = GetCommandButton();
            btHideUnmodifiedColumns.Name = "btHideUnmodifiedColumns";
            btHideUnmodifiedColumns.ToolTip = CompareSR.HideUnmodifiedColumnsToolTip;
            btHideUnmodifiedColumns.Click += btHideUnmodifiedColumns_Click;
            tlpLeft.Controls.Add(btHideUnmodifiedColumns, 4, 0);

            this.btHideEmptyColumns = GetCommandButton();
            btHideEmptyColumns.Name = "btHideEmptyColumns";
            btHideEmptyColumns.ToolTip = CompareSR.HideEmptyColumnsToolTip;
            btHideEmptyColumns.Click += HideEmptyColumnsChecEditOnCheckedChanged;
            tlpLeft.Controls.Add(btHideEmptyColumns, 5, 0);

            // The source caption is right-aligned with its image to the right of the text. The
            // target caption mirrors this on the left, so both images sit next to the central
            // equality picture. Long captions are trimmed with an ellipsis.
            this.lbSource = new DLabelControl
            {
                Name = "lbSource",
                AllowHtmlString = true,
                AutoSizeMode = LabelAutoSizeMode.Horizontal,
                Dock = DockStyle.Fill,
                ImageAlignToText = ImageAlignToText.RightCenter
            };
            lbSource.Appearance.ImageAlign = ContentAlignment.MiddleRight;
            lbSource.Appearance.Options.UseImageAlign = true;
            lbSource.Appearance.Options.UseTextOptions = true;
            lbSource.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            lbSource.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            lbSource.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            tlpLeft.Controls.Add(lbSource, 6, 0);

            this.pbEquality = new DPictureBox { Name = "pbEquality" };
            tlpTop.Controls.Add(pbEquality, 1, 0);

            DTableLayoutPanel tlpRight = new DTableLayoutPanel { Name = "tlpRight", RowCount = 1 };
            tlpRight.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            tlpRight.InitColumnStyles(2, (0, new ColumnStyle(SizeType.Percent, 100)));
            tlpTop.Controls.Add(tlpRight, 2, 0);

            this.lbTarget = new DLabelControl
            {
                Name = "lbTarget",
                AllowHtmlString = true,
                AutoSizeMode = LabelAutoSizeMode.Horizontal,
                Dock = DockStyle.Fill,
                ImageAlignToText = ImageAlignToText.LeftCenter
            };
            lbTarget.Appearance.ImageAlign = ContentAlignment.MiddleLeft;
            lbTarget.Appearance.Options.UseImageAlign = true;
            lbTarget.Appearance.Options.UseTextOptions = true;
            lbTarget.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            lbTarget.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            lbTarget.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            tlpRight.Controls.Add(lbTarget, 0, 0);

            // This button has no image-list entry. UpdateViewState sets its Kind to an Up or Down
            // glyph instead.
            this.btExpandCollapse = GetCommandButton();
            btExpandCollapse.Name = "btExpandCollapse";
            btExpandCollapse.Click += btExpandCollapse_Click;
            tlpRight.Controls.Add(btExpandCollapse, 1, 0);

            this.nfComparer = new DNavigationFrame { Name = "nfComparer", Margin = Padding.Empty };
            nfComparer.AllowTransitionAnimation = DevExpress.Utils.DefaultBoolean.False;
            tlpMain.Controls.Add(nfComparer, 0, 1);

            this.npWarning = new DNavigationPage { Name = "npWarning", Padding = Padding.Empty };
            npWarning.Enabled = true;

            this.npSchema = new DNavigationPage { Name = "npSchema", Padding = Padding.Empty };
            npSchema.Enabled = true;

            this.npData = new DNavigationPage { Name = "npData", Padding = Padding.Empty };
            npData.Enabled = true;

            // The warning page is chosen before any comparer exists, which agrees with the initial
            // Warning mode.
            nfComparer.SelectedPage = npWarning;

            nfComparer.Pages.AddRange(new[]
            {
                npSchema,
                npData,
                npWarning
            });

            DLabelControl lbWarning = new DLabelControl
            {
                Name = "lbWarning",
                AutoSizeMode = LabelAutoSizeMode.Horizontal,
                Dock = DockStyle.Fill,
                Text = VersionControlSR.CompareHostControl_lbWarning_Text
            };
            lbWarning.Appearance.Options.UseTextOptions = true;
            lbWarning.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            lbWarning.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;

            npWarning.Controls.Add(lbWarning);

            Controls.Add(tlpMain);

            #endregion
            
            // Icons are assigned before UpdateViewState. UpdateViewState returns early here
            // because ParentSplitContainer is not yet set, so it only sets button visibility and
            // the warning page.
            InitializeIcons();
            
            UpdateViewState();
        }
        
        /// <summary>
        /// Always builds the text comparer. The data comparer is built only when the DataComparer
        /// feature is available.
        /// </summary>
        void CreateSchemaCompare(IIocContainer container)
        {
            SetupTextCompareControl();

            if (ServiceManager.Features.IsAvailable("DataComparer"))
            {
                SetupDataComparer(container);
            }
        }

        /// <summary>
        /// Replaces whatever is on the data page with a new data comparer. It then seeds the three
        /// data toggles' Pushed state from that comparer's current settings. The
        /// ComparisonObjectChanged subscription refreshes which optional data buttons are shown
        /// when the compared object changes.
        /// </summary>
        void SetupDataComparer(IIocContainer container)
        {
            dataCompareControl = UIUtils.CreateDataCompareControl(container);
            Control dataComparerControl = (Control)dataCompareControl;
            npData.Controls.Clear();
            npData.Controls.Add(dataComparerControl);

            btLockKeyColumns.Pushed = dataCompareControl.KeyColumnsLocked;
            btHideUnmodifiedColumns.Pushed = dataCompareControl.HideUnmodifiedColumns;
            btHideEmptyColumns.Pushed = dataCompareControl.HideEmptyColumns;
            btHideUnmodifiedColumns.Visible = dataCompareControl.AllowChangeHideUnmodifiedColumns;

            dataCompareControl.ComparisonObjectChanged += DataCompareComponent_ComparisonObjectChanged;
        }

        /// <summary>
        /// Puts a new text comparer on the schema page and copies its current word-wrap,
        /// line-number and whitespace settings into the buttons. The PropertyChanged subscription
        /// keeps the buttons in step when those settings change through something other than these
        /// buttons.
        /// </summary>
        void SetupTextCompareControl()
        {
            textCompareControl = UIUtils.CreateTextComparerControl();
            Control textComparerControl = (Control)textCompareControl;
            npSchema.Controls.Clear();
            npSchema.Controls.Add(textComparerControl);

            this.btWordWrap.Pushed = textCompareControl.WordWrap;
            this.btShowLineNumbers.Pushed = textCompareControl.ShowLineNumbers;
            this.btViewSpaces.Pushed = textCompareControl.ShowWhiteSpaces;

            textCompareControl.PropertyChanged += RestoreButtonState;
        }

        public string SourceCaption
        {
            get { return lbSource.Text; }
            set { lbSource.Text = value; }
        }

        public string TargetCaption
        {
            get { return this.lbTarget.Text; }
            set { this.lbTarget.Text = value; }        
        }

        /// <summary>
        /// The getter returns null when the picture box holds an image that is not an
        /// ImageDescriptor.
        /// </summary>
        public ImageDescriptor EqualityImage
        {
            get { return pbEquality.Image as ImageDescriptor; }
            set { pbEquality.Image = value; }
        }

        /// <summary>
        /// Indexes into the shared image list that InitializeIcons assigns. If no image repository
        /// was found, the labels have no list to index.
        /// </summary>
        public int SourceImageIndex
        {
            get { return lbSource.Appearance.ImageIndex; }
            set { lbSource.Appearance.ImageIndex = value; }
        }

        public int TargetImageIndex
        {
            get { return lbTarget.Appearance.ImageIndex; }
            set { lbTarget.Appearance.ImageIndex = value; }        
        }

        /// <summary>
        /// Every assignment re-runs UpdateStates. Setting Schema before Initialize, or Data without
        /// a data comparer, throws ArgumentException from there.
        /// </summary>
        public VersionControlCompareMode Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                UpdateStates();
            }
        }

        /// <summary>
        /// The setter is private; only the expand/collapse button changes it. Each change
        /// re-applies the layout through UpdateViewState.
        /// </summary>
        public bool Collapsed
        {
            get { return isCollapsed; }
            private set 
            {
                isCollapsed = value;
                UpdateViewState();
            }
        }

        /// <summary>
        /// Returns null when focus lies outside this control or the warning page is showing. The
        /// zero value of the mode enum reports "TextEditor". Any other mode asks the data comparer,
        /// which must implement IShortcutContextProvider.
        /// </summary>
        public string ShortcutContext
        {
            get
            {
                if (!ContainsFocus || Mode == VersionControlCompareMode.Warning)
                {
                    return null;
                }
                return Mode == default ? "TextEditor" : ((IShortcutContextProvider)dataCompareControl).ShortcutContext;
            }
        }

        /// <summary>
        /// Set once by Initialize. While it is null, UpdateViewState only updates the toolbar and
        /// leaves the splitter alone.
        /// </summary>
        SplitContainerControl ParentSplitContainer { get; set; }

        /// <summary>
        /// Does nothing if no data comparer was created. Otherwise it makes the data comparer the
        /// active large-object data provider, loads the comparison object and captions, and sets
        /// the direction. Only then does it switch to Data mode. Doing the steps in this order
        /// means the data page and buttons appear only after the comparer holds the new object.
        /// </summary>
        public void UpdateDataCompare(UpdateDataCompareParams args)
        {
            if (dataCompareControl == null)
            {
                return;
            }

            ServiceManager.GetService<IDataViewService>().ActiveLobDataControl = (ILobDataProvider)dataCompareControl;

            dataCompareControl.SetComparisonObject(args.ComparisonObject, null);
            // Only four caption slots are filled; the first and last positions are passed as null.
            dataCompareControl.SetTabPageCaptions(null, args.SourceCaption, args.DifferentCaption, args.TargetCaption, args.EqualCaption, null);
            dataCompareControl.ChangeDirection(args.GetIsLeftToRightDirection());

            Mode = VersionControlCompareMode.Data;
        }

        /// <summary>
        /// Must be called exactly once, before Schema or Data mode is used. A second call throws
        /// InvalidOperationException. The split container is checked only after the
        /// already-initialized check, so a second call fails the same way whatever is passed.
        /// </summary>
        public void Initialize(IIocContainer container, SplitContainerControl parentSplitContainer)
        {
            if (initialized)
            {
                throw new InvalidOperationException("Instance is already initialized");
            }
            
            Argument.VerifyNotNull(parentSplitContainer, nameof(parentSplitContainer));
            
            initialized = true;
            
            ParentSplitContainer = parentSplitContainer;
            
            CreateSchemaCompare(container);

            // Panel2's minimum size becomes the toolbar's preferred height, so the panel can never
            // be dragged smaller than the toolbar row. The navigation frame is hidden only for the
            // span of this measurement and shown again right after.
            nfComparer.Visible = false;
            ParentSplitContainer.Panel2.MinSize = tlpTop.GetPreferredSize(Size.Empty).Height;
            nfComparer.Visible = true;
        }

        /// <summary>
        /// Relies on Initialize having created the text comparer.
        /// </summary>
        public void SetShowDifferences(bool needShow)
        {
            textCompareControl.ShowDifferences = needShow;
        }

        /// <summary>
        /// Passes both texts and the optional option group straight to the text comparer. It does
        /// not change Mode, so the caller must switch to Schema mode to show them.
        /// </summary>
        public void SetTexts(string sourceText, string targetText, IOptionGroup options = null)
        {
            textCompareControl.SetTexts(sourceText, targetText, options);
        }

        /// <summary>
        /// Without an image repository service the buttons and labels keep no image list and show
        /// no icons. All six toggles and both captions share one image list, so caption image
        /// indexes refer to the same list as the buttons.
        /// </summary>
        void InitializeIcons()
        {
            IImageRepository imageRepository = ServiceManager.GetService<IImageRepository>();
            
            if (imageRepository == null)
            {
                return;
            }

            TransparentButton[] buttons = new[]
            {
                btWordWrap,
                btShowLineNumbers,
                btViewSpaces,
                btLockKeyColumns,
                btHideUnmodifiedColumns,
                btHideEmptyColumns
            };

            var imageList = imageRepository.ImageList;
            lbSource.Appearance.ImageList = lbTarget.Appearance.ImageList = imageList;
            foreach (var button in buttons)
            {
                button.ImageList = imageList;
            }

            btWordWrap.ImageIndex = imageRepository.GetImageIndex(212);
            btShowLineNumbers.ImageIndex = imageRepository.GetImageIndex(218);
            btViewSpaces.ImageIndex = imageRepository.GetImageIndex(213);
            btLockKeyColumns.ImageIndex = imageRepository.GetImageIndex(1825);
            btHideUnmodifiedColumns.ImageIndex = imageRepository.GetImageIndex(1827);
            btHideEmptyColumns.ImageIndex = imageRepository.GetImageIndex(1842);
        }

        /// <summary>
        /// Every toggle shares this look: a 24×24 transparent glyph button that starts unpushed. It
        /// cannot take focus or be reached by Tab, so clicking it leaves keyboard focus where it
        /// was.
        /// </summary>
        TransparentButton GetCommandButton()
        {
            return new TransparentButton
            {
                AllowFocus = false,
                ButtonType = CalcButtonType.Simple,
                Kind = ButtonPredefines.Glyph,
                ImageLocation = ImageLocation.MiddleCenter,
                Pushed = false,
                TabStop = false,
                Size = new Size(24, 24),
                Transparent = true,
                Margin = Paddings.DefaultMargin
            };
        }

        /// <summary>
        /// Updates the expand/collapse glyph and tooltip, then toolbar visibility, then hides or
        /// shows the navigation frame. If a parent split container is attached, it also resizes
        /// that container. For example, with the splitter at 400 on collapse, 400 is saved and the
        /// splitter moves to the toolbar's preferred height. Expanding puts it back to 400.
        /// </summary>
        void UpdateViewState()
        {
            btExpandCollapse.Kind = Collapsed ? ButtonPredefines.Down : ButtonPredefines.Up;
            btExpandCollapse.ToolTip = Collapsed ? ControlsSR.ExpandToolbarToolTip : ControlsSR.CollapseToolbarToolTip;
            
            UpdateStates();
            
            nfComparer.Visible = !Collapsed;

            if (ParentSplitContainer == null)
            {
                return;
            }
            
            // Layout is suspended so the fixed-panel, position and lock changes are applied
            // together.
            ParentSplitContainer.SuspendLayout();
            
            // While collapsed, Panel2 is the fixed panel and the splitter cannot be dragged. Both
            // are released on expand.
            ParentSplitContainer.FixedPanel = Collapsed ? SplitFixedPanel.Panel2 : SplitFixedPanel.None;
            
            if (Collapsed)
            {
                splitterPositionOnCollapse = ParentSplitContainer.SplitterPosition;
                ParentSplitContainer.SplitterPosition = tlpTop.GetPreferredSize(Size.Empty).Height;
            }
            else
            {
                ParentSplitContainer.SplitterPosition = splitterPositionOnCollapse;
            }
            ParentSplitContainer.IsSplitterFixed = Collapsed;
            
            ParentSplitContainer.ResumeLayout();
        }

        /// <summary>
        /// First hides all six toggles. The chained assignment sets both text buttons and the local
        /// flag to false, and the loop hides the other four. When collapsed it stops there, so
        /// every toggle stays hidden and the selected page is left unchanged. Otherwise the mode
        /// picks the page and re-shows only the buttons that apply to it.
        /// </summary>
        void UpdateStates()
        {
            TransparentButton[] buttons = new[]
            {
                btLockKeyColumns,
                btHideUnmodifiedColumns,
                btHideEmptyColumns,
                btShowLineNumbers
            };
            
            bool visible = btViewSpaces.Visible = btWordWrap.Visible = false;

            foreach (var button in buttons)
            {
                button.Visible = visible;
            }
            
            if (Collapsed)
            {
                return;
            }

            switch (Mode)
            {
                // Schema mode shows the three text toggles. The data toggles stay hidden from the
                // reset above.
                case VersionControlCompareMode.Schema:
                {
                    if (textCompareControl == null)
                    {
                        throw new ArgumentException("Assign textCompareControl firstly.");
                    }

                    nfComparer.SelectedPage = npSchema;
                    TransparentButton[] schemaCompareButtons = new[]
                    {
                        btShowLineNumbers,
                        btViewSpaces,
                        btWordWrap
                    };
                    
                    visible = true;

                    foreach (var button in schemaCompareButtons)
                    {
                        button.Visible = visible;
                    }

                    btHideEmptyColumns.Visible = false;
                    break;
                }
                // Lock Key Columns is always shown in Data mode. The other two data toggles appear
                // only when the data comparer allows them.
                case VersionControlCompareMode.Data:
                {
                    if (dataCompareControl == null)
                    {
                        throw new ArgumentException("Assign dataCompareControl firstly.");
                    }

                    nfComparer.SelectedPage = npData;
                    btLockKeyColumns.Visible = true;
                    btHideUnmodifiedColumns.Visible = dataCompareControl.AllowChangeHideUnmodifiedColumns;
                    btHideEmptyColumns.Visible = dataCompareControl.AllowHideEmptyColumns;
                    break;
                }
                // The warning page shows no toggles.
                case VersionControlCompareMode.Warning:
                {
                    nfComparer.SelectedPage = npWarning;
                    btHideEmptyColumns.Visible = false;
                    break;
                }
                default:
                {
                    throw new NotSupportedException(Mode.ToString());
                }
            }
        }
        
        /// <summary>
        /// Each Change method flips the comparer's setting and then reads it back, so the button
        /// shows the value the comparer actually holds. The toolbar buttons and InvokeCommand both
        /// go through these methods.
        /// </summary>
        void ChangeHideUnmodifiedColumnsState()
        {
            dataCompareControl.HideUnmodifiedColumns = !dataCompareControl.HideUnmodifiedColumns;
            btHideUnmodifiedColumns.Pushed = dataCompareControl.HideUnmodifiedColumns;
        }
        
        void ChangeLockKeyColumnsState()
        {
            dataCompareControl.KeyColumnsLocked = !dataCompareControl.KeyColumnsLocked;
            btLockKeyColumns.Pushed = dataCompareControl.KeyColumnsLocked;
        }

        private void ChangeHideEmptyColumnsState()
        {
            dataCompareControl.HideEmptyColumns = !dataCompareControl.HideEmptyColumns;
            btHideEmptyColumns.Pushed = dataCompareControl.HideEmptyColumns;
            
            // Also updates the checked state of the matching shell command in the DocumentCompare
            // group, so that command agrees with the button.
            ServiceManager.Commands.FindCommand("DataCompareHideEmptyColumns", "DocumentCompare").Checked = dataCompareControl.HideEmptyColumns;
        }

        /// <summary>
        /// Called by the text comparer when one of its properties changes. Only the three
        /// properties that have toolbar buttons are mirrored; any other value is ignored.
        /// </summary>
        void RestoreButtonState(TextCompareControlProperties changedProperty)
        {
            switch (changedProperty)
            {
                case TextCompareControlProperties.ShowLineNumbers:
                {
                    btShowLineNumbers.Pushed = textCompareControl.ShowLineNumbers;
                    break;
                }
                case TextCompareControlProperties.WordWrap:
                {
                    btWordWrap.Pushed = textCompareControl.WordWrap;
                    break;
                }
                case TextCompareControlProperties.ShowWhiteSpaces:
                {
                    btViewSpaces.Pushed = textCompareControl.ShowWhiteSpaces;
                    break;
                }
            }
        }

        /// <summary>
        /// Re-reads which optional data buttons apply to the new comparison object. This runs
        /// whatever the current mode, so UpdateStates may later override it.
        /// </summary>
        void DataCompareComponent_ComparisonObjectChanged(object sender, EventArgs e)
        {
            btHideUnmodifiedColumns.Visible = dataCompareControl.AllowChangeHideUnmodifiedColumns;
            btHideEmptyColumns.Visible = dataCompareControl.AllowHideEmptyColumns;
        }

        /// <summary>
        /// The three text toggles flip the comparer's setting, then copy it back into the button's
        /// Pushed state.
        /// </summary>
        void btWordWrap_Click(object sender, EventArgs e)
        {
            textCompareControl.WordWrap = !textCompareControl.WordWrap;
            btWordWrap.Pushed = textCompareControl.WordWrap;
        }

        void btShowLineNumbers_Click(object sender, EventArgs e)
        {
            textCompareControl.ShowLineNumbers = !textCompareControl.ShowLineNumbers;
            btShowLineNumbers.Pushed = textCompareControl.ShowLineNumbers;
        }

        void btViewSpaces_Click(object sender, EventArgs e)
        {
            textCompareControl.ShowWhiteSpaces = !textCompareControl.ShowWhiteSpaces;
            btViewSpaces.Pushed = textCompareControl.ShowWhiteSpaces;
        }

        void btLockKeyColumns_Click(object sender, EventArgs e)
        {
            ChangeLockKeyColumnsState();
        }

        void btHideUnmodifiedColumns_Click(object sender, EventArgs e)
        {
            ChangeHideUnmodifiedColumnsState();
        }

        void HideEmptyColumnsChecEditOnCheckedChanged(object sender, EventArgs e)
        {
            ChangeHideEmptyColumnsState();
        }

        /// <summary>
        /// Toggling goes through the private Collapsed setter, which runs UpdateViewState.
        /// </summary>
        void btExpandCollapse_Click(object sender, EventArgs e)
        {
            Collapsed = !Collapsed;
        }

        // ICommandTarget: commands are answered by name below (or by the inner comparer), none is registered.
        void ICommandTarget.RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invokeHandler, CommandHandler updateHandler) { throw new NotSupportedException(); }

        /// <summary>
        /// In Data mode the three data-toggle commands report the comparer's current setting as
        /// their checked state. Any other command is passed to the data comparer, which must
        /// implement ICommandTarget. In the zero mode the shell's command service resolves the
        /// command against the text comparer. Any other mode hides the command.
        /// </summary>
        public CommandStatus UpdateCommand(ICommand command, object instance)
        {
            if (Mode == VersionControlCompareMode.Data)
            {
                switch (command.Name)
                {
                    case "LockKeyColumns":
                    {
                        command.Checked = dataCompareControl.KeyColumnsLocked;
                        return CommandStatus.Enabled;
                    }
                    case "HideUnmodifiedColumns":
                    {
                        command.Checked = dataCompareControl.HideUnmodifiedColumns;
                        return CommandStatus.Enabled;
                    }
                    case "DataCompareHideEmptyColumns":
                    {
                        command.Checked = dataCompareControl.HideEmptyColumns;
                        return CommandStatus.Enabled;
                    }
                    default:
                        return ((ICommandTarget)dataCompareControl).UpdateCommand(command, instance);
                }
            }
            if (Mode == default)
            {
                return ServiceManager.Commands.UpdateCommand(command, instance, new ICommandTarget[] { (ICommandTarget)textCompareControl });
            }

            return CommandStatus.SuppressedAndInvisible;
        }
        
        /// <summary>
        /// Mirrors UpdateCommand's routing. The three data toggles reuse the same Change methods as
        /// the buttons, so button state and comparer state stay in step.
        /// </summary>
        public CommandStatus InvokeCommand(ICommand command, object instance)
        {
            if (Mode == VersionControlCompareMode.Data)
            {
                switch (command.Name)
                {
                    case "LockKeyColumns":
                    {
                        ChangeLockKeyColumnsState();
                        return CommandStatus.Enabled;
                    }
                    case "HideUnmodifiedColumns":
                    {
                        ChangeHideUnmodifiedColumnsState();
                        return CommandStatus.Enabled;
                    }
                    case "DataCompareHideEmptyColumns":
                    {
                        ChangeHideEmptyColumnsState();
                        return CommandStatus.Enabled;
                    }
                    default:
                        return ((ICommandTarget)dataCompareControl).InvokeCommand(command, instance);
                }
            }
            if (Mode == default)
            {
                return ServiceManager.Commands.InvokeCommand(command, instance, new ICommandTarget[] { (ICommandTarget)textCompareControl });
            }

            return CommandStatus.SuppressedAndInvisible;
        }
    }
}
