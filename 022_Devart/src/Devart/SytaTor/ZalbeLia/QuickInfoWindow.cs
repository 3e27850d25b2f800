/*
 * Shows a borderless, topmost, auto-sizing popup that describes a declaration. The popup stacks a
 * caption with an icon, an engine label, a table, an HTML description, a plain description and a
 * row count in a table layout. SetModel applies a QuickInfoViewModel by showing, hiding and
 * filling each section. When the model asks for an update, UpdateModelAsync runs UpdateModel on a
 * worker task, which loads the incomplete info into the declaration repository and rebuilds the
 * model; the result is applied unless the window was hidden or disposed meanwhile. While a load is
 * pending, an Animator supplies caption frames, and separator lines are painted between the
 * visible sections.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.UI;
using DevExpress.Utils.DPI;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.ZalbeLia
{
    internal class QuickInfoWindow : LayoutWindow
    {
        /// <summary>
        /// Supplies the caption's loading image; its FrameChanged event repaints the caption, and
        /// it runs while _stopCounter is above zero.
        /// </summary>
        private readonly Animator _animator = new Animator();

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel _layout;
        private LabelControl _lbCaption;
        private LabelControl _lbEngine;
        private TableControl _tableControl;
        private CustomLabelControl _lbHtmlDescription;
        private CustomLabelControl _lbRowCount;
        private CustomLabelControl _lbDescription;

        /// <summary>
        /// Number of UpdateModelAsync calls still pending; the animation stops only when this drops
        /// back to zero.
        /// </summary>
        private int _stopCounter;
        private QuickInfoViewModel _model;
        /// <summary>
        /// Set when the window becomes hidden so that a model arriving afterwards is discarded;
        /// each UpdateModelAsync call clears it again.
        /// </summary>
        private bool _needCancel;

        static QuickInfoWindow()
        {
            // The vertical DPI is read once from a screen device context and shared by all
            // instances, so a later DPI change is not picked up.
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                _dpi = graphics.DpiY;
            }
        }

        private static readonly float _dpi;

        public QuickInfoWindow(IIocContainer iocContainer, IZalbeLiaWindowHost windowHost) : base(iocContainer, windowHost)
        {
            InitializeComponent();
            InitializeComponentEx();

            // A 1-pixel-wide, 16-pixel-high blank image gives the engine label an image area
            // without drawing anything visible.
            var emptyImage = new Bitmap(1, 16);
            _lbEngine.Appearance.Image = emptyImage;

            ShowMode = WindowShowMode.ExactPositionShrink;

            _animator.FrameChanged += OnAnimationFrameChanged;
        }

        public override Font Font
        {
            get { return base.Font; }
            set
            {
                _lbDescription.Appearance.Font = _tableControl.Font = _lbEngine.Font = _lbCaption.Font = base.Font = value;

                // Above 96 DPI the caption and engine get a larger font than the other sections:
                // 120 DPI adds (120 - 96) / 48 = 0.5 point, and 144 DPI adds a full point.
                if (_dpi > 96)
                {
                    float sizeOffset = _dpi - 96;
                    sizeOffset = sizeOffset / 48; // 48 = 144 - 96 
                    _lbEngine.Font = _lbCaption.Font = new Font(value.FontFamily, value.SizeInPoints + sizeOffset);
                }
            }
        }

        public event EventHandler<QuickInfoViewModel> ViewModelChanged;

        /// <summary>
        /// The caller passes a task that is already started, and needReset first shows the
        /// incomplete placeholder. Calls can nest: SetModel may start another UpdateModelAsync
        /// before this call's finally runs. The counter then goes 1, 2, 1, 0, so the animation
        /// keeps running until the inner load ends.
        /// </summary>
        public async void UpdateModelAsync(Task<QuickInfoViewModel> getModelTask, bool needReset)
        {
            StartAnimation();
            _needCancel = false;

            try
            {
                if (needReset)
                    SetModel(QuickInfoViewModel.Incomplete);

                var viewModel = await getModelTask;

                // A result that arrives after the window was hidden or disposed is dropped, and
                // ViewModelChanged is not raised for it.
                if (_needCancel || IsDisposed)
                    return;

                SetModel(viewModel);
                ViewModelChanged?.Invoke(this, viewModel);
            }
            finally
            {
                StopAnimation();
            }
        }

        /// <summary>
        /// A null model is stored but leaves the controls as they are. While UpdateInfo still
        /// requires an update, another reload is chained, and the chain ends once UpdateModel
        /// returns a model without that flag.
        /// </summary>
        public void SetModel(QuickInfoViewModel model)
        {
            _model = model;

            if (model == null)
                return;

            AdjustComponents();

            if (model.UpdateInfo != null && model.UpdateInfo.IsUpdateRequired)
                UpdateModelAsync(Task.Factory.StartNew(() => UpdateModel()), false);
        }

        private void StartAnimation()
        {
            ++_stopCounter;
            _animator.Start();
        }

        private void StopAnimation()
        {
            if (--_stopCounter == 0)
                _animator.Stop();
        }

        /// <summary>
        /// Runs on a worker task and blocks until the repository load finishes. Without a
        /// DeclarationPath, the data is rebuilt from the syntax and code context; with one, it is
        /// rebuilt from the path. Both use the requested position.
        /// </summary>
        private QuickInfoViewModel UpdateModel()
        {

            try
            {
                var updateInfo = _model.UpdateInfo;
                var repo = ServiceManager.GetService<IDeclarationRepository>();

                var version = repo.Version;
                repo.LoadUp(updateInfo.IncompleteInfo).Wait();
                // When the repository had nothing to load (its version did not grow), the update
                // info is cleared. The model then comes back without requiring a further update,
                // which ends the reload chain.
                if (repo.Version == version)
                {
                    _model.UpdateInfo = null;
                    return _model;
                }

                return (updateInfo.DeclarationPath == null)
                    ? updateInfo.DataProvider.GetData(updateInfo.SyntaxContext, updateInfo.CodeContext, updateInfo.RequestedPosition)
                    : updateInfo.DataProvider.GetData(updateInfo.DeclarationPath, updateInfo.RequestedPosition);
            }
            catch (Exception)
            {
                // A failure after the window is disposed becomes a null result, which
                // UpdateModelAsync ignores through its IsDisposed check; any other failure
                // propagates to the awaiting call.
                if (IsDisposed)
                    return null;

                throw;
            }
        }

        private Image GetImage(DevExpress.Utils.DPI.ScaleHelper scaleHelper)
        {
            // Order matters here. A loading or update-pending model shows the current animation
            // frame, a non-empty model shows its declaration image with the overlay, and only an
            // empty model gets the fixed fallback image.
            if (_model.ForceLoading || (_model.UpdateInfo != null && _model.UpdateInfo.IsUpdateRequired))
                return _animator.CurrentFrame;

            if (!_model.IsEmpty)
                return TableControl.CombineDeclarationImage(_model.Image, _model.Overlay, scaleHelper);

            return ServiceManager.Images.GetImage(20); // Incomplete Object
        }

        private void AdjustComponents()
        {
            SuspendLayoutWindow();

            try
            {
                // Each section's visibility is assigned from its availability check, and its
                // content is filled only when it is visible, so hidden controls keep whatever they
                // showed before.
                if (_lbCaption.Visible = IsCaptionDataAvailable)
                {
                    _lbCaption.Text = _model.Caption;
                    _lbCaption.Appearance.Image = GetImage(ScaleHelper.CreateScaleHelperByDPI(_lbCaption));
                }

                if (_lbEngine.Visible = IsEngineDataAvailable)
                {
                    _lbEngine.Text = _model.Engine;
                }

                if (_tableControl.Visible = IsConfirmationDataAvailable)
                {
                    _tableControl.DataSource = _model.DataTable;
                }

                if (_lbDescription.Visible = IsDescriptionDataAvailable)
                {
                    SetLabelText(_lbDescription, _model.Description, 0.3);
                }

                if (_lbRowCount.Visible = IsRowCountDataAvailable)
                {
                    // The row count is formatted with group separators; for example, 1234567
                    // becomes 1,234,567 under an English culture.
                    SetLabelText(_lbRowCount, string.Format(ZalbeLiaSR.QuickInfoRowCount, _model.RowCount.ToString("N0")), 1.0);
                }

                if (_lbHtmlDescription.Visible = IsHtmlDescriptionDataAvailable)
                {
                    SetLabelText(_lbHtmlDescription, _model.HtmlDescription, 1);
                }
            }
            finally
            {
                ResumeLayoutWindow();
            }
        }

        private bool IsCaptionDataAvailable
        {
            get { return !string.IsNullOrEmpty(_model.Caption); }
        }

        private bool IsEngineDataAvailable
        {
            get { return _model.Engine != null; }
        }

        private bool IsDescriptionDataAvailable
        {
            get { return !string.IsNullOrEmpty(_model.Description); }
        }

        private bool IsHtmlDescriptionDataAvailable
        {
            get { return !string.IsNullOrEmpty(_model.HtmlDescription); }
        }

        private bool IsRowCountDataAvailable
        {
            // A count of zero is still shown; only a negative count hides the row-count label.
            get { return _model.RowCount >= 0; }
        }

        private bool IsConfirmationDataAvailable
        {
            get { return _model.DataTable != null && _model.DataTable.Count > 0; }
        }

        private void SuspendLayoutWindow()
        {
            _layout.SuspendLayout();
            SuspendLayout();
        }

        private void ResumeLayoutWindow()
        {
            // The inner panel is laid out before the window, so the auto-sizing window measures
            // the panel's new size; Refresh repaints at once only when the window is shown.
            _layout.ResumeLayout(false);

            _layout.PerformLayout();

            ResumeLayout(false);
            PerformLayout();

            if (Visible)
                Refresh();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            var g = e.Graphics;
            using (var pen = new Pen(this.GetBackgroundBrush()))
            {
                if (_tableControl.Visible)
                {
                    // Each separator sits halfway across the gap between two sections: a caption
                    // bottom of 20 and a table top of 26 give y = 26 - (26 - 20) / 2 = 23.
                    int y = _tableControl.Top - (_tableControl.Top - _lbCaption.Bottom) / 2;
                    g.DrawLine(pen, ClientRectangle.Left, y, ClientRectangle.Right, y);
                }

                if (_lbHtmlDescription.Visible)
                {
                    int top = _lbHtmlDescription.Visible ? _lbCaption.Bottom : _lbCaption.Bottom;
                    int y = _lbHtmlDescription.Top - (_lbHtmlDescription.Top - top) / 2;
                    g.DrawLine(pen, ClientRectangle.Left, y, ClientRectangle.Right, y);
                }
                else if (_lbDescription.Visible)
                {
                    // Without an HTML description, the line above the plain description is
                    // centered against the table if it is shown, else against the caption.
                    int top = _tableControl.Visible ? _tableControl.Bottom : _lbCaption.Bottom;
                    int y = _lbDescription.Top - (_lbDescription.Top - top) / 2;
                    g.DrawLine(pen, ClientRectangle.Left, y, ClientRectangle.Right, y);
                }

                if (_lbRowCount.Visible)
                {
                    // The row-count separator is measured from the lowest visible section above
                    // it, checked in the order description, HTML description, table, caption.
                    int top = _lbDescription.Visible ? _lbDescription.Bottom : (_lbHtmlDescription.Visible ? _lbHtmlDescription.Bottom : (_tableControl.Visible ? _tableControl.Bottom : _lbCaption.Bottom));
                    int y = _lbRowCount.Top - (_lbRowCount.Top - top) / 2;
                    g.DrawLine(pen, ClientRectangle.Left, y, ClientRectangle.Right, y);
                }
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            _needCancel = !Visible;
        }

        #region Methods

        public void UpdateVisualStyle()
        {
            SetupVisualStyle(ServiceManager.TryGetService<IVisualStyleService>());
        }

        protected override void SetupVisualStyle(IVisualStyleService visualStyle)
        {
            base.SetupVisualStyle(visualStyle);

            // Colors come from the editor's "Code" font-color setting when the options supply a
            // list; otherwise the window's current colors are kept.
            var colorElements = (SortedList<string, ColoredElement>) ServiceManager.Options.GetValue("Text", "FontColorsOptions");

            ColoredElement regularText = null;
            if (colorElements != null)
            {
                regularText = colorElements["Code"];
            }

            var backColor = this.BackColor;
            var foreColor = this.ForeColor;

            if (regularText != null)
            {
                backColor = regularText.BackColor;
                foreColor = regularText.ForeColor;
            }

            // A transparent editor background falls back to the skin's control color, or to the
            // window's own without a style service. The brightness variants below would be
            // meaningless against a transparent color.
            if (backColor == Color.Transparent)
            {
                backColor = visualStyle != null ? visualStyle.GetColor(SkinColors.Control) : this.BackColor;
            }

            // The description area and the margin use the background adjusted by 0.05, and the
            // caption uses it adjusted by 0.2, so each section stands apart slightly from the
            // editor background.
            var descriptionColor = backColor.ChangeBrightness(0.05f);
            SetDescriptionBackColor(descriptionColor);

            SetMarginColor(descriptionColor);

            SetCaptionBackColor(backColor.ChangeBrightness(0.2f));

            this.ForeColor = _lbDescription.Appearance.ForeColor = _tableControl.ForeColor = foreColor;
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Only the caption shows animation frames, so only the caption is invalidated.
        /// </summary>
        private void OnAnimationFrameChanged(object sender, Image e)
        {
            _lbCaption.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Builds a grid of two auto-sized columns, with caption and engine sharing the first row,
        /// then one auto-sized row each for the table, HTML description, description and row count.
        /// Both the panel and the window grow and shrink with their content.
        /// </summary>
        private void InitializeComponent()
        {
            _lbCaption = new LabelControl();
            _lbEngine = new LabelControl();
            _tableControl = new TableControl();
            _lbDescription = new CustomLabelControl();
            _lbRowCount = new CustomLabelControl();
            _lbHtmlDescription = new CustomLabelControl();
            _layout = new TableLayoutPanel();
            _layout.SuspendLayout();
            SuspendLayout();
            // 
            // lbCaption
            // 
            _lbCaption.Appearance.BackColor = Color.Transparent;
            _lbCaption.Appearance.Options.UseBackColor = true;
            _lbCaption.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            _lbCaption.ImageAlignToText = ImageAlignToText.LeftCenter;
            _lbCaption.Dock = DockStyle.Left;
            _lbCaption.Name = "lbCaption";
            _lbCaption.AllowHtmlString = true;
            _lbCaption.Margin = new Padding(2, 0, 0, 0);
            _lbCaption.Padding = new Padding(0);
            // 
            // lbEngine
            // 
            _lbEngine.Appearance.BackColor = Color.Transparent;
            _lbEngine.Appearance.Options.UseBackColor = true;
            _lbEngine.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            _lbEngine.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            _lbEngine.ImageAlignToText = ImageAlignToText.LeftCenter;
            _lbEngine.Dock = DockStyle.Right;
            _lbEngine.Name = "lbEngine";
            _lbEngine.AllowHtmlString = true;
            _lbEngine.Margin = new Padding(0, 0, 3, 0);
            _lbEngine.Padding = new Padding(0);
            // 
            // tableControl
            // 
            _tableControl.DataSource = null;
            _tableControl.Name = "tableControl";
            _tableControl.BorderStyle = BorderStyle.None;
            _tableControl.Dock = DockStyle.Fill;
            _tableControl.Margin = new Padding(0);
            _tableControl.Padding = new Padding(6, 2, 0, 2);
            // 
            // lbDescription
            // 
            _lbDescription.Appearance.BackColor = Color.Transparent;
            _lbDescription.Appearance.Options.UseBackColor = true;
            _lbDescription.Appearance.Options.UseForeColor = true;
            _lbDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
            _lbDescription.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            _lbDescription.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            _lbDescription.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            _lbDescription.LineColor = Color.Transparent;
            _lbDescription.Name = "lbDescription";
            _lbDescription.Margin = new Padding(0, 2, 0, 2);
            _lbDescription.Padding = new Padding(6, 0, 0, 0);
            // 
            // lbRowCount
            // 
            _lbRowCount.Appearance.BackColor = Color.Transparent;
            _lbRowCount.Appearance.Options.UseBackColor = true;
            _lbRowCount.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            _lbRowCount.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            _lbRowCount.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            _lbRowCount.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            _lbRowCount.LineColor = Color.Transparent;
            _lbRowCount.AllowHtmlString = true;
            _lbRowCount.Name = "lbRowCount";
            _lbRowCount.Margin = new Padding(6, 0, 0, 0);
            _lbRowCount.Padding = new Padding(0, 0, 0, 0);
            // 
            // lbHtmlDescription
            // 
            _lbHtmlDescription.Appearance.BackColor = Color.Transparent;
            _lbHtmlDescription.Appearance.Options.UseForeColor = true;
            _lbHtmlDescription.Appearance.Options.UseBackColor = true;
            _lbHtmlDescription.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            _lbHtmlDescription.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            _lbHtmlDescription.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            _lbHtmlDescription.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            _lbHtmlDescription.LineColor = Color.Transparent;
            _lbHtmlDescription.AllowHtmlString = true;
            _lbHtmlDescription.Name = "lbHtmlDescription";
            _lbHtmlDescription.Margin = new Padding(6, 0, 0, 0);
            _lbHtmlDescription.Padding = new Padding(0, 0, 0, 0);
            // 
            // tableLayoutPanel
            // 
            _layout.ColumnCount = 2;
            _layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            _layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            _layout.RowCount = 5;
            _layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            _layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            _layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            _layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            _layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            _layout.Controls.Add(_lbCaption, 0, 0);
            _layout.Controls.Add(_lbEngine, 1, 0);
            _layout.Controls.Add(_tableControl, 0, 1);
            _layout.Controls.Add(_lbHtmlDescription, 0, 2);
            _layout.Controls.Add(_lbDescription, 0, 3);
            _layout.Controls.Add(_lbRowCount, 0, 4);
            _layout.AutoSize = true;
            _layout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _layout.BackColor = Color.Transparent;
            _layout.Name = "tableLayoutPanel";
            // 
            // QuickInfoWindow
            // 
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(_layout);
            FormBorderStyle = FormBorderStyle.None;
            Name = "QuickInfoWindow";
            TopMost = true;
            _layout.ResumeLayout(false);
            _layout.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private void InitializeComponentEx()
        {
        }
    }
}
