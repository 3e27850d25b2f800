using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;
using Devart.Shell;
using Devart.Shell.Core.Utils;
using Devart.Shell.Debugger;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Represents a controller that provides a quick information window feature in 
    /// the ZalbeLia editor functionality.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class QuickInfoController : ControllerBase
    {
        private readonly QuickInfoWindow quickInfoWindow;
        private bool _viewModelInvalidated;
        private Point _lastMousePoint;
        private readonly IDisposable _debuggerServiceDoWhenServiceCreated;
        [SuppressMessage("ReSharper", "PrivateFieldCanBeConvertedToLocalVariable")]
        private QuickInfoViewModel _model;

        /// <summary>
        /// Initializes a new instance of the <see cref="QuickInfoController"/> class.
        /// </summary>
        /// <param name="container">The container that stores a class instances used in ZalbeLia controller.</param>
        /// <param name="host">An object that provides host data and methods for the ZalbeLia functionality</param>
        /// <param name="environment">An object that provides the ZalbeLia environment specific information.</param>
        /// <param name="hostManager">The object that handles ZalbeLia tasks on the host side.</param>
        /// <param name="layoutManager">The object that is provides layout for the ZalbeLia tool window.</param>
        public QuickInfoController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
            : base(container, host, environment, hostManager, layoutManager)
        {
            using (DpiHelper.EnterDpiAwarenessScope(DpiAwarenessContext.SystemAware))
                quickInfoWindow = new QuickInfoWindow(container, host);

            quickInfoWindow.Font = Options.GetValue("Font") as Font;
            quickInfoWindow.ViewModelChanged += quickInfoWindow_ModelUpdated;
            // Milliseconds; GetDelayFromOptions returns false, so this fixed value is used instead
            // of the options value.
            updateContextDelay = 200;

            // Subscribes to Break when the debugger service exists or is created later; the
            // returned handle unsubscribes and is disposed in Dispose.
            _debuggerServiceDoWhenServiceCreated = ServiceManager.DoWhenServiceCreated<IDebuggerService>(m => m.Break += _debuggerService_Break, m => m.Break -= _debuggerService_Break);
        }

        /// <inheritdoc/>
        protected override ILayoutWindow Window
        {
            get { return quickInfoWindow; }
        }

        /// <inheritdoc/>
        protected override bool GetDelayFromOptions
        {
            get { return false; }
        }

        /// <inheritdoc/>
        public override ZalbeLiaFeature Feature
        {
            get { return ZalbeLiaFeature.QuickInfo; }
        }

        /// <inheritdoc/>
        protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
        {
            // The returned numbers rank this controller for each event; caret moves count only
            // while the window is visible.
            switch (eventArgs.EventId)
            {
                case "QuickInfo":
                    return 500;
                case "CaretPositionChanged":
                    return quickInfoWindow.Visible ? 100 : 0;
                case "ViewModelUpdated":
                case "MouseLeave":
                case "MouseMove":
                    return 100;
                default:
                    return base.InnerPreviewEvent(eventArgs);
            }
        }

        /// <inheritdoc/>
        public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
        {
            switch (eventArgs.EventId)
            {
                case "QuickInfo":
                    // Marked handled so the request is not processed further after this controller
                    // shows the tooltip.
                    eventArgs.Handled = true;
                    OnQuickInfo();
                    return true;
                case "ViewModelUpdated":
                    return OnViewModelUpdated((ViewModelUpdatedArgs)eventArgs);
                case "MouseMove":
                    return OnMouseMove(((ZalbeLiaEventArgs<MouseEventArgs>)eventArgs).Data);
                case "MouseLeave":
                    return OnMouseLeave();
                default:
                    return base.ProcessEvent(eventArgs);
            }
        }

        /// <inheritdoc/>
        protected override Rectangle GetDisplayRect()
        {
            return _model == null
                ? base.GetDisplayRect()
                : new Rectangle(_model.DispayStart, Size.Empty);
        }

        /// <inheritdoc/>
        protected override bool OnLostFocus(ZalbeLiaEventArgs eventArgs)
        {
            hostManager.StopUpdateViewModel(this);
            return base.OnLostFocus(eventArgs);
        }

        /// <inheritdoc/>
        protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
        {
            // While a requested tooltip is still loading, moving the caret within its span without
            // editing keeps the window open.
            if (_viewModelInvalidated && !args.TextModified && IsCaretInToolTipRange(args.CaretPosition))
                return false;

            HideWindow();
            return false;
        }

        /// <inheritdoc/>
        protected override bool OnScrollHost(ZalbeLiaEventArgs eventArgs)
        {
            // Scrolling hides the window unless it is visible and still waiting for its model.
            if (quickInfoWindow.Visible && _viewModelInvalidated)
                return base.OnScrollHost(eventArgs);

            HideWindow();
            return false;
        }

        private bool OnViewModelUpdated(ViewModelUpdatedArgs args)
        {
            // Models that arrive while the host is inactive are dropped.
            if (host.IsActive)
                UpdateHints(args.GetViewModel<QuickInfoViewModel>());
            
            return false;
        }

        private bool OnMouseLeave()
        {
            if (quickInfoWindow.Visible && !_viewModelInvalidated)
                HideWindow();
            else
            {
                // HACK: reset mouse idle to do not show window after some time
                hostManager.StopUpdateViewModel(this);
            }
            
            return false;
        }

        /// <inheritdoc/>
        protected override void OnTextOptionsChanged()
        {
            quickInfoWindow.UpdateVisualStyle();
        }

        private bool IsCaretInToolTipRange(Point caretPosition)
        {
            var span = _model?.Span;
            if (span != null)
            {
                var start = span.Start;
                var end = span.End;

                // On a single line only the column range matters; a span over several lines covers
                // its first line from the start column, any lines between, and its last line up to the end column.
                if (start.Y == end.Y)
                    return (caretPosition.Y == start.Y) && (caretPosition.X >= start.X) && (caretPosition.X <= end.X);

                return (caretPosition.Y >= start.Y) && (caretPosition.Y <= end.Y)
                    && (caretPosition.Y > start.Y || caretPosition.X >= start.X)
                    && (caretPosition.Y < end.Y || caretPosition.X <= end.X);
            }

            return false;
        }

        /// <summary>
        /// Handles queik info event.
        /// </summary>
        private void OnQuickInfo()
        {
            if (quickInfoWindow.Visible)
                HideWindow();

            // Marks a loading state so that mouse and caret handlers do not close the window
            // before the model arrives.
            _viewModelInvalidated = true;
            _model = null;

            // NOTE: we invalidate ToolTip content in case of any pressed key,
            // so we always need show loading indicator at first
            ShowWindow();

            // The second argument is passed as true because this request comes from an explicit
            // command.
            quickInfoWindow.UpdateModelAsync(hostManager.UpdateViewModelAsync<QuickInfoViewModel>(this, host.CaretPosition), true);
        }

        private void UpdateHints(QuickInfoViewModel model)
        {
            if (quickInfoWindow.Visible)
                HideWindow();

            // An empty model counts as no model, and the window stays hidden.
            _model = model != null && !model.IsEmpty ? model : null;
            if (_model == null)
                return;

            _viewModelInvalidated = false;
            quickInfoWindow.SetModel(model);
            ShowWindow();
        }

        private void quickInfoWindow_ModelUpdated(object sender, QuickInfoViewModel e)
        {
            if (quickInfoWindow.Visible)
            {
                _model = e;
                // A requested tooltip stays shown even when its model is empty; a tooltip from
                // hover needs content.
                if (_model != null && (_viewModelInvalidated || !_model.IsEmpty))
                {
                    ShowWindow();
                    return;
                }

                HideWindow();
            }
        }

        /// <summary>
        /// Handles <see cref="Control.MouseMove"/> for <see cref="ChromeControl"/>.
        /// </summary>
        /// <param name="args">A <see cref="MouseEventArgs"/> that contains the event data.</param>
        private bool OnMouseMove(MouseEventArgs args)
        {
            if (suppressWindowShown)
                return false;

            // Repeated move events at the same point would otherwise restart the delayed model
            // update.
            if (_lastMousePoint == args.Location)
                return false;

            _lastMousePoint = args.Location;

            var textPoint = host.ScreenToText(args.Location.X, args.Location.Y);

            // If cursor is moving while quik info window is visible close the window
            if (quickInfoWindow.Visible && !_viewModelInvalidated)
            {
                // Hide the window if mouse cursor on this or another line
                if ((textPoint.Y < 0) || !IsCaretInToolTipRange(textPoint))
                    HideWindow();
            }

            if (textPoint.Y >= 0)
            {
                // Hover does not replace a settled, visible tooltip; it starts a new update only
                // when hidden or still loading.
                if (!quickInfoWindow.Visible || _viewModelInvalidated)
                    StartUpdateViewModel(textPoint);
            }
            else
                hostManager.StopUpdateViewModel(this);

            return false;
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            base.Dispose();
            _debuggerServiceDoWhenServiceCreated?.Dispose();
        }

        private void _debuggerService_Break(object sender, DebugBreakEventArgs e)
        {
            // Refreshes the shown tooltip when the debugger breaks, as values shown in it may have
            // changed.
            if (quickInfoWindow.Visible && _model != null)
                quickInfoWindow.SetModel(_model);
        }
    }
}
