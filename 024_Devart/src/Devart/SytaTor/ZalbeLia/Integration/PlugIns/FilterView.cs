/*
 * Provides a small search panel that sits over its parent's right edge, either at the top or at
 * the bottom, with a search box, previous/next/close buttons, three option toggles and a thin
 * progress bar. Once the panel has a parent, it subscribes to the parent's SizeChanged event, and
 * every size change on either side goes through UpdatePosition. The Waiting property switches
 * between locking the editor while progress runs and unlocking it at 100. The InvalidSearch
 * property and the skin colours feed the border that OnPaint draws on the search box. Call Close
 * to unsubscribe from the parent, detach and dispose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Controls;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using Devart.Shell;
using DevExpress.XtraEditors.Controls;

using Devart.SytaTor.Controls;
using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor.ZalbeLia.Integration.PlugIns
{
    /// <summary>
    /// The static constructor below runs LicenseManager.Validate once for the type, so a missing or
    /// rejected licence throws before any instance is built.
    /// </summary>
    [LicenseProvider(typeof(Provider))]
    public class FilterView : XtraUserControl
    {
        /// <summary>
        /// Progress bar colour while the search box has focus; _color is the colour used when it
        /// does not.
        /// </summary>
        private Color _activeColor;
        private Color _color;

        /// <summary>
        /// Border colour that OnPaint uses on the search box: the skin's error colour when
        /// InvalidSearch is true, otherwise the normal border colour.
        /// </summary>
        private Color _errorColor;
        private RoundBorder _roundBorder;
        private bool _waiting;
        private bool _invalidSearch;
        private int _bottomPadding;
        private bool _active;
        private bool _dockOnTop;

        private System.ComponentModel.IContainer components;
        private TransparentButton btnPrev;
        private TransparentButton btnNext;
        private TransparentButton btnClose;
        private TransparentButton btnMatchCase;
        private TransparentButton btnMatchWholeWord;
        private ButtonEdit editSearch;
        private MVVMContext _mvvmContext;
        private TransparentButton btnRegEx;
        private SytaTorProgressBarControl progressBar;
        private TransparentButton btnDockSide;
        private TableLayoutPanel tableLayout;
        private FlowLayoutPanel flowLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel;

        static FilterView()
        {
            LicenseManager.Validate(typeof(FilterView));
        }

        /// <summary>
        /// Read from the MVVM context on every access, so it cannot be used once Dispose has nulled
        /// _mvvmContext.
        /// </summary>
        public FilterViewModel ViewModel
        {
            get { return _mvvmContext.GetViewModel<FilterViewModel>(); }
        }

        public bool Waiting
        {
            get { return _waiting; }
            set
            {
                _waiting = value;
                UpdateControls(_waiting);
            }
        }

        /// <summary>
        /// Stored as the caption of the first editor button, so it needs the buttons that
        /// InitializeComponent adds.
        /// </summary>
        public string CountText
        {
            get { return editSearch.Properties.Buttons[0].Caption; }
            set { editSearch.Properties.Buttons[0].Caption = value; }
        }

        public bool InvalidSearch
        {
            get { return _invalidSearch; }
            set
            {
                _invalidSearch = value;
                // Because the colour is fetched here, setting the property to its current value
                // still reapplies the skin colour; OnVisualStyleChanged relies on this.
                _errorColor = ServiceManager.VisualStyle.GetColor(_invalidSearch
                    ? SkinColors.SearchBoxErrorColor
                    : SkinColors.SearchBoxBorder);
                editSearch.Invalidate();
            }
        }

        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public bool DockOnTop
        {
            get { return _dockOnTop; }
            private set { _dockOnTop = value; }
        }

        public int BottomPadding
        {
            get { return _bottomPadding; }
            set
            {
                // Repositions only when the value changes, which avoids layout work on repeated
                // assignments.
                if (_bottomPadding != value)
                {
                    _bottomPadding = value;
                    UpdatePosition();
                }
            }
        }

        /// <summary>
        /// While processing, the text editor, its focus and the option toggles are locked. The
        /// progress bar is reset to 0 with animation turned off so it jumps instead of sliding
        /// back, then animation is turned back on so later values animate. Finishing re-enables
        /// everything and fills the bar to 100.
        /// </summary>
        private void UpdateControls(bool processing)
        {
            if (processing)
            {
                editSearch.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
                editSearch.Properties.AllowFocused = false;
                btnMatchCase.Enabled = false;
                btnMatchWholeWord.Enabled = false;
                btnRegEx.Enabled = false;
                progressBar.Properties.AllowAnimationOnValueChanged = DefaultBoolean.False;
                progressBar.Position = 0;
                progressBar.Properties.AllowAnimationOnValueChanged = DefaultBoolean.True;
            }
            else
            {
                editSearch.Properties.AllowFocused = true;
                editSearch.Properties.TextEditStyle = TextEditStyles.Standard;
                btnMatchCase.Enabled = true;
                btnMatchWholeWord.Enabled = true;
                btnRegEx.Enabled = true;
                progressBar.Position = 100;
            }

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            editSearch.Focus();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Hooks the new parent and positions the panel at once, so it does not wait for the
            // parent's first resize.
            if (Parent != null)
            {
                Parent.SizeChanged += OnOwnerSizeChanged;
                OnOwnerSizeChanged(null, EventArgs.Empty);
            }
        }

        public void SetSearchFocus()
        {
            if (IsHandleCreated)
            {
                editSearch.Focus();
            }
        }

        public void SelectAllText()
        {
            if (IsHandleCreated)
            {
                editSearch.SelectAll();
            }
        }

        /// <summary>
        /// Parent must still be set here, because the handler is removed from it before the panel
        /// detaches and disposes itself.
        /// </summary>
        public void Close()
        {
            Parent.SizeChanged -= OnOwnerSizeChanged;
            Parent = null;
            Dispose();
        }

        /// <summary>
        /// Returns without images when no image repository service is registered.
        /// </summary>
        private void SetImages()
        {
            var vImageRepository = ServiceManager.GetService<IImageRepository>();
            if (vImageRepository == null)
            {
                return;
            }

            btnMatchCase.ImageOptions.ImageList = vImageRepository.ImageList;
            btnMatchCase.ImageOptions.ImageIndex = vImageRepository.GetImageIndex(300);

            btnMatchWholeWord.ImageOptions.ImageList = vImageRepository.ImageList;
            btnMatchWholeWord.ImageOptions.ImageIndex = vImageRepository.GetImageIndex(301);

            btnRegEx.ImageOptions.ImageList = vImageRepository.ImageList;
            btnRegEx.ImageOptions.ImageIndex = vImageRepository.GetImageIndex(302);
        }

        private void OnVisualStyleChanged(IVisualStyleService service)
        {
            // InvalidSearch is reassigned last so the border colour also comes from the new skin.
            // Start and end colours are kept equal so the bar is drawn as a single solid colour.
            BackColor = service.GetColor(SkinColors.SearchPanelBackColor);
            _activeColor = service.GetColor(SkinColors.ProgressActiveColor);
            _color = service.GetColor(SkinColors.ProgressColor);
            _roundBorder.Color = service.GetColor(SkinColors.ProgressColor);
            progressBar.BackColor = service.GetColor(SkinColors.SearchPanelBackColor);
            progressBar.Properties.EndColor = progressBar.Properties.StartColor = _activeColor;
            InvalidSearch = _invalidSearch;
        }

        private void OnOwnerSizeChanged(object sender, EventArgs e)
        {
            UpdatePosition();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdatePosition();
        }

        /// <summary>
        /// The panel is right-aligned and sits either at the top or above BottomPadding. For
        /// example, with a parent client area of 800x600, a 272x58 panel and padding 10, it goes to
        /// (528, 532), or to (528, 0) when docked on top. The maximum width is 80% of the parent's
        /// full Width (640 here), and the height is capped at the current value.
        /// </summary>
        private void UpdatePosition()
        {
            if (Parent == null)
            {
                return;
            }
            if (DockOnTop)
            {
                Location = new Point(Parent.ClientSize.Width - Width,
                    0);
            }
            else
            {
                Location = new Point(Parent.ClientSize.Width - Width,
                    Parent.ClientSize.Height - Height - BottomPadding);
            }
            this.MaximumSize = new Size((int)(Parent.Width * 0.8), Height);
        }

        /// <summary>
        /// Wired to both Enter and Leave, and reads EditorContainsFocus so a single handler colours
        /// the bar active on entry and idle on exit.
        /// </summary>
        private void OnEditSearchGotFocus(object sender, EventArgs e)
        {
            Active = editSearch.EditorContainsFocus;
            progressBar.Properties.EndColor = progressBar.Properties.StartColor = Active
                ? _activeColor : _color;
        }

        private void OnEditSearchButtonPressed(object sender, ButtonPressedEventArgs e)
        {
            // A Close-kind button only refocuses. Any other button, including the Delete kind
            // shown while there is text, cancels the running search first.
            if (e.Button.Kind == ButtonPredefines.Close)
            {
                editSearch.Focus();
                return;
            }
            ViewModel.CancelSearch();
            editSearch.Focus();
        }

        private void OnSearchOptionsButtonClicked(object sender, EventArgs e)
        {
            ((TransparentButton)sender).Toggle();
        }

        private void EditSearchTextChanged(object sender, EventArgs e)
        {
            // Runs after the 400 ms buffered edit delay. An empty box shows a Close button, while
            // any text turns it into Delete, which changes what OnEditSearchButtonPressed does.
            editSearch.Properties.Buttons[1].Kind = string.IsNullOrEmpty(editSearch.Text)
              ? ButtonPredefines.Close
              : ButtonPredefines.Delete;
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            // The rectangle is shrunk by one pixel because DrawRectangle covers width+1 pixels. A
            // 172x22 clip gives a frame over pixels 0..171 and 0..21.
            RectangleF rect = e.Graphics.ClipBounds;
            using (Pen pen = new Pen(_errorColor))
            {
                e.Graphics.DrawRectangle(pen, rect.Left, rect.Top, rect.Width - 1, rect.Height - 1);
            }
        }

        private void OnDockTopClicked(object sender, EventArgs e)
        {
            // The flag is flipped first, then the progress bar and border move to the opposite
            // edge, and finally the panel is repositioned against the parent.
            DockOnTop = !DockOnTop;
            SetDockSide(DockOnTop);
            OnOwnerSizeChanged(null, EventArgs.Empty);
        }

        private void OnEditSearchKeyUp(object sender, KeyEventArgs e)
        {
            // Handles Ctrl+C and Ctrl+A when the key is released, copying or selecting the search
            // text.
            if (e.Control && e.KeyCode == Keys.C)
            {
                editSearch.Copy();
            }
            if (e.Control && e.KeyCode == Keys.A)
            {
                editSearch.SelectAll();
            }
        }

        private void SetDockSide(bool dockOnTop)
        {
            // Docked on top puts the progress bar at the bottom, and the button then offers to
            // move down; docked at the bottom does the reverse.
            if (dockOnTop)
            {
                progressBar.Dock = DockStyle.Bottom;
                btnDockSide.Kind = ButtonPredefines.Down;
                btnDockSide.ToolTip = "Dock to bottom";
                _roundBorder.SetAnchors(AnchorStyles.Left | AnchorStyles.Bottom);
            }
            else
            {
                progressBar.Dock = DockStyle.Top;
                btnDockSide.Kind = ButtonPredefines.Up;
                btnDockSide.ToolTip = "Dock to top";
                _roundBorder.SetAnchors(AnchorStyles.Left | AnchorStyles.Top);
            }
            // Repaints the parent and its children so the area the panel has left is redrawn.
            Parent?.Invalidate(true);
           
        }

        private void OnVisualStyleChanged(object sender, EventArgs e)
        {
            // The sender must be the visual style service, otherwise the cast throws.
            OnVisualStyleChanged((IVisualStyleService)sender);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The view model is disposed before the context because ViewModel reads it from
                // the context. Nulling each field makes a second Dispose skip it.
                if (_mvvmContext != null)
                {
                    ViewModel.Dispose();
                    _mvvmContext.Dispose();
                    _mvvmContext = null;
                }
                if (_roundBorder != null)
                {
                    _roundBorder.Dispose();
                    _roundBorder = null;
                }
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
            }
            base.Dispose(disposing);
        }

        #region Auto-generated code

        /// <summary>
        /// Builds an outer table with the dock button in column 0. Column 1 holds the search box
        /// with previous, next and close buttons, and under it a flow of three option toggles.
        /// Below the table a 4-pixel progress bar is docked. The search box raises EditValueChanged
        /// in buffered mode after 400 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            this.btnClose = new Devart.Shell.Controls.TransparentButton();
            this.btnRegEx = new Devart.Shell.Controls.TransparentButton();
            this.btnMatchWholeWord = new Devart.Shell.Controls.TransparentButton();
            this.btnPrev = new Devart.Shell.Controls.TransparentButton();
            this.btnNext = new Devart.Shell.Controls.TransparentButton();
            this.btnMatchCase = new Devart.Shell.Controls.TransparentButton();
            this.editSearch = new DevExpress.XtraEditors.ButtonEdit();
            this.btnDockSide = new Devart.Shell.Controls.TransparentButton();
            this._mvvmContext = new DevExpress.Utils.MVVM.MVVMContext(this.components);
            this.progressBar = new Devart.SytaTor.Controls.SytaTorProgressBarControl();
            this.tableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.editSearch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.editSearch.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._mvvmContext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBar.Properties)).BeginInit();
            this.tableLayout.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.AllowFocus = false;
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.Close;
            this.btnClose.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btnClose.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown;
            this.btnClose.Location = new System.Drawing.Point(224, 0);
            this.btnClose.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.Pushed = false;
            this.btnClose.Size = new System.Drawing.Size(22, 22);
            this.btnClose.TabIndex = 7;
            this.btnClose.TabStop = false;
            this.btnClose.TextColor = System.Drawing.Color.Empty;
            this.btnClose.ToolTip = "Close";
            this.btnClose.Transparent = true;
            // 
            // btnRegEx
            // 
            this.btnRegEx.AllowFocus = false;
            this.btnRegEx.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.Close;
            this.btnRegEx.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btnRegEx.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph;
            this.btnRegEx.Location = new System.Drawing.Point(48, 0);
            this.btnRegEx.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.btnRegEx.Name = "btnRegEx";
            this.btnRegEx.Pushed = false;
            this.btnRegEx.Size = new System.Drawing.Size(20, 20);
            this.btnRegEx.TabIndex = 6;
            this.btnRegEx.TabStop = false;
            this.btnRegEx.TextColor = System.Drawing.Color.Empty;
            this.btnRegEx.ToolTip = "Use Regular Expressions";
            this.btnRegEx.Transparent = true;
            this.btnRegEx.Click += new System.EventHandler(this.OnSearchOptionsButtonClicked);
            // 
            // btnMatchWholeWord
            // 
            this.btnMatchWholeWord.AllowFocus = false;
            this.btnMatchWholeWord.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.Close;
            this.btnMatchWholeWord.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btnMatchWholeWord.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph;
            this.btnMatchWholeWord.Location = new System.Drawing.Point(24, 0);
            this.btnMatchWholeWord.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.btnMatchWholeWord.Name = "btnMatchWholeWord";
            this.btnMatchWholeWord.Pushed = false;
            this.btnMatchWholeWord.Size = new System.Drawing.Size(20, 20);
            this.btnMatchWholeWord.TabIndex = 5;
            this.btnMatchWholeWord.TabStop = false;
            this.btnMatchWholeWord.TextColor = System.Drawing.Color.Empty;
            this.btnMatchWholeWord.ToolTip = "Match whole word";
            this.btnMatchWholeWord.Transparent = true;
            this.btnMatchWholeWord.Click += new System.EventHandler(this.OnSearchOptionsButtonClicked);
            // 
            // btnPrev
            // 
            this.btnPrev.AllowFocus = false;
            this.btnPrev.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnPrev.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.Close;
            this.btnPrev.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btnPrev.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Left;
            this.btnPrev.Location = new System.Drawing.Point(172, 0);
            this.btnPrev.Margin = new System.Windows.Forms.Padding(0);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Pushed = false;
            this.btnPrev.Size = new System.Drawing.Size(22, 22);
            this.btnPrev.TabIndex = 2;
            this.btnPrev.TabStop = false;
            this.btnPrev.TextColor = System.Drawing.Color.Empty;
            this.btnPrev.ToolTip = "Find previous";
            this.btnPrev.Transparent = true;
            // 
            // btnNext
            // 
            this.btnNext.AllowFocus = false;
            this.btnNext.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnNext.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.Close;
            this.btnNext.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btnNext.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Right;
            this.btnNext.Location = new System.Drawing.Point(194, 0);
            this.btnNext.Margin = new System.Windows.Forms.Padding(0);
            this.btnNext.Name = "btnNext";
            this.btnNext.Pushed = false;
            this.btnNext.Size = new System.Drawing.Size(22, 22);
            this.btnNext.TabIndex = 3;
            this.btnNext.TabStop = false;
            this.btnNext.TextColor = System.Drawing.Color.Empty;
            this.btnNext.ToolTip = "Find next";
            this.btnNext.Transparent = true;
            // 
            // btnMatchCase
            // 
            this.btnMatchCase.AllowFocus = false;
            this.btnMatchCase.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.Close;
            this.btnMatchCase.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btnMatchCase.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph;
            this.btnMatchCase.Location = new System.Drawing.Point(0, 0);
            this.btnMatchCase.Margin = new System.Windows.Forms.Padding(0);
            this.btnMatchCase.Name = "btnMatchCase";
            this.btnMatchCase.Pushed = false;
            this.btnMatchCase.Size = new System.Drawing.Size(20, 20);
            this.btnMatchCase.TabIndex = 4;
            this.btnMatchCase.TabStop = false;
            this.btnMatchCase.TextColor = System.Drawing.Color.Empty;
            this.btnMatchCase.ToolTip = "Match case";
            this.btnMatchCase.Transparent = true;
            this.btnMatchCase.Click += new System.EventHandler(this.OnSearchOptionsButtonClicked);
            // 
            // editSearch
            // 
            this.editSearch.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.editSearch.EditValue = "";
            this.editSearch.Location = new System.Drawing.Point(0, 0);
            this.editSearch.Margin = new System.Windows.Forms.Padding(0);
            this.editSearch.Name = "editSearch";
            this.editSearch.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.editSearch.Properties.Appearance.Options.UseFont = true;
            this.editSearch.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, false, true, false, editButtonImageOptions1),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Close)});
            this.editSearch.Properties.EditValueChangedDelay = 400;
            this.editSearch.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            this.editSearch.Properties.NullValuePrompt = "Find...";
            this.editSearch.Properties.NullValuePromptShowForEmptyValue = true;
            this.editSearch.Properties.ValidateOnEnterKey = true;
            this.editSearch.Properties.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.OnEditSearchButtonPressed);
            this.editSearch.Size = new System.Drawing.Size(172, 22);
            this.editSearch.TabIndex = 1;
            this.editSearch.ToolTip = "Search term";
            this.editSearch.EditValueChanged += new System.EventHandler(this.EditSearchTextChanged);
            this.editSearch.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
            this.editSearch.Enter += new System.EventHandler(this.OnEditSearchGotFocus);
            this.editSearch.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnEditSearchKeyUp);
            this.editSearch.Leave += new System.EventHandler(this.OnEditSearchGotFocus);
            // 
            // btnDockSide
            // 
            this.btnDockSide.AllowFocus = false;
            this.btnDockSide.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnDockSide.ButtonType = DevExpress.XtraEditors.ViewInfo.CalcButtonType.Close;
            this.btnDockSide.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btnDockSide.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Down;
            this.btnDockSide.Location = new System.Drawing.Point(6, 4);
            this.btnDockSide.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.btnDockSide.Name = "btnDockSide";
            this.btnDockSide.Pushed = false;
            this.btnDockSide.Size = new System.Drawing.Size(14, 22);
            this.btnDockSide.TabIndex = 4;
            this.btnDockSide.TabStop = false;
            this.btnDockSide.TextColor = System.Drawing.Color.Empty;
            this.btnDockSide.ToolTip = "Dock panel bottom.";
            this.btnDockSide.Transparent = true;
            this.btnDockSide.Click += new System.EventHandler(this.OnDockTopClicked);
            // 
            // _mvvmContext
            // 
            this._mvvmContext.ContainerControl = this;
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar.Location = new System.Drawing.Point(0, 54);
            this.progressBar.Margin = new System.Windows.Forms.Padding(0);
            this.progressBar.Name = "progressBar";
            this.progressBar.Properties.AllowFocused = false;
            this.progressBar.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.progressBar.Properties.FlowAnimationEnabled = true;
            this.progressBar.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.progressBar.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.progressBar.Properties.PercentView = false;
            this.progressBar.Properties.ProgressViewStyle = DevExpress.XtraEditors.Controls.ProgressViewStyle.Solid;
            this.progressBar.Properties.Step = 1;
            this.progressBar.Size = new System.Drawing.Size(272, 4);
            this.progressBar.TabIndex = 1;
            // 
            // tableLayout
            // 
            this.tableLayout.AutoSize = true;
            this.tableLayout.ColumnCount = 2;
            this.tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayout.Controls.Add(this.tableLayoutPanel, 1, 0);
            this.tableLayout.Controls.Add(this.btnDockSide, 0, 0);
            this.tableLayout.Controls.Add(this.flowLayoutPanel2, 1, 1);
            this.tableLayout.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayout.Location = new System.Drawing.Point(0, 0);
            this.tableLayout.Name = "tableLayout";
            this.tableLayout.Padding = new System.Windows.Forms.Padding(4);
            this.tableLayout.RowCount = 2;
            this.tableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayout.Size = new System.Drawing.Size(272, 54);
            this.tableLayout.TabIndex = 3;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.ColumnCount = 4;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.Controls.Add(this.btnClose, 3, 0);
            this.tableLayoutPanel.Controls.Add(this.btnNext, 2, 0);
            this.tableLayoutPanel.Controls.Add(this.btnPrev, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.editSearch, 0, 0);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(22, 4);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(246, 22);
            this.tableLayoutPanel.TabIndex = 4;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoSize = true;
            this.flowLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel2.Controls.Add(this.btnMatchCase);
            this.flowLayoutPanel2.Controls.Add(this.btnMatchWholeWord);
            this.flowLayoutPanel2.Controls.Add(this.btnRegEx);
            this.flowLayoutPanel2.Location = new System.Drawing.Point(22, 30);
            this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(68, 20);
            this.flowLayoutPanel2.TabIndex = 7;
            // 
            // FilterView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.tableLayout);
            this.Controls.Add(this.progressBar);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MinimumSize = new System.Drawing.Size(272, 0);
            this.Name = "FilterView";
            this.Size = new System.Drawing.Size(272, 58);
            ((System.ComponentModel.ISupportInitialize)(this.editSearch.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.editSearch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._mvvmContext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBar.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBar)).EndInit();
            this.tableLayout.ResumeLayout(false);
            this.tableLayout.PerformLayout();
            this.tableLayoutPanel.ResumeLayout(false);
            this.flowLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region UI Strings
        
        /// <summary>
        /// Replaces the designer's literal tooltips with values from the MsZalbeLiaRes resources.
        /// </summary>
        private void ReloadUIStrings()
        {
            btnClose.ToolTip = MsZalbeLiaRes.FilterView_btnClose_ToolTip;
            btnRegEx.ToolTip = MsZalbeLiaRes.FilterView_btnRegEx_ToolTip;
            btnMatchWholeWord.ToolTip = MsZalbeLiaRes.FilterView_btnMatchWholeWord_ToolTip;
            btnPrev.ToolTip = MsZalbeLiaRes.FilterView_btnPrev_ToolTip;
            btnNext.ToolTip = MsZalbeLiaRes.FilterView_btnNext_ToolTip;
            btnMatchCase.ToolTip = MsZalbeLiaRes.FilterView_btnMatchCase_ToolTip;
            editSearch.ToolTip = MsZalbeLiaRes.FilterView_editSearch_ToolTip;
			btnDockSide.ToolTip = MsZalbeLiaRes.FilterView_btnDockSide_ToolTip;
        }

        
        #endregion
    }
}
