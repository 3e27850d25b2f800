/*
 * Drives a parameter-info popup that lists the declarations available at the caret and marks the
 * current parameter. InnerPreviewEvent scores incoming editor events and ProcessEvent routes them
 * to handlers. The handlers fetch a fresh context from the host manager, then call ShowData, which
 * queries the data provider or reuses the cached list and hands the result to the window.
 * currentContext, currentDeclarations and autoHide are shared by every handler. While autoHide is
 * set, change notifications from the data provider refresh the popup; mouse clicks, focus loss,
 * menu entry and caret moves clear it, and the next successful context check in ShowData sets it
 * again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using ContextEvents;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Resources;
using Devart.Shell;
using Devart.Shell.Interfaces;
using Devart.Shell.Resources;
using ParameterInfoViews;

namespace Devart.SytaTor.ZalbeLia
{
    public class ParameterInfoController : ControllerBase
    {
        private ParameterInfoDataProvider dataProvider;
        private ParameterInfoContentGenerator contentGenerator;
        private IContextHelper contextHelper;
        private ParameterInfoWindow window;
        /// <summary>
        /// Declarations last shown; ShowData(true) redisplays this list without asking the
        /// provider.
        /// </summary>
        private IList<Devart.SytaTor.DeclarationRepository.IDeclaration> currentDeclarations;
        /// <summary>
        /// Gates DataProviderOnChanged: provider changes are acted on only while this is true.
        /// </summary>
        private bool autoHide = true;

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
         Justification = "Is disposed in base destructor")]
        public ParameterInfoController(IIocContainer container, IZalbeLiaWindowHost host,
          IZalbeLiaEnvironmentDescriptor environment, IHostManager assistant,
          LayoutManager layoutManager)
          : base(container, host, environment, assistant, layoutManager)
        {
            // The same generator is passed to the window, so the window renders through it.
            contentGenerator = new ParameterInfoContentGenerator(container.Resolve<IDeclarationRenderer>());
            dataProvider = new ParameterInfoDataProvider(container);
            window = new ParameterInfoWindow(host, contentGenerator);
            Rectangle r = Screen.FromHandle(window.Handle).Bounds;
            // Caps the popup at three quarters of the screen width and half its height, e.g. a
            // 1920x1080 screen gives at most 1440x540.
            window.MaximumSize = new Size(Convert.ToInt32(r.Size.Width * 0.75), Convert.ToInt32(r.Size.Height * 0.5));
            window.Font = Options.GetValue("Font") as Font;
            // Paired with the unsubscribe in Dispose.
            SetProviderEventsSubscription(true);
        }

        private void SetProviderEventsSubscription(bool subscription)
        {
            if (subscription)
            {
                dataProvider.Changed += DataProviderOnChanged;
            }
            else
            {
                dataProvider.Changed -= DataProviderOnChanged;
            }
        }

        protected Point ContextPosition
        {
            // The host's caret position is the point for which every context request is made.
            get { return host.CaretPosition; }
        }

        private bool CheckContext()
        {

          // Fails when any context part is missing, the code context is empty or it lacks the
          // ParameterInfoAllowed flag; ShowData then returns false and shows nothing.
          return (currentContext != null && currentContext.SyntaxContext != null &&
            currentContext.CodeContext != null && !currentContext.CodeContext.IsEmpty &&
            currentContext.CodeContext.GetFlag("ParameterInfoAllowed"));
        }

        protected override ILayoutWindow Window
        {
          get
          {
            return window;
          }
        }

        protected virtual IContextHelper CreateContextHelper()
        {
          return new ParameterInfoContextHelper(this, NameConverter);
        }

        public override ZalbeLiaFeature Feature
        {
            get { return ZalbeLiaFeature.ParameterInfo; }
        }

        public override IContextHelper ContextHelper
        {
            get
            {
                if (contextHelper == null)
                {
                    // Created once on first access; CreateContextHelper is virtual so subclasses
                    // can supply another helper.
                    contextHelper = CreateContextHelper();
                }
                return contextHelper;
            }
        }

        public override bool SupportPlainText
        {
            get { return true; }
        }

        protected override int InnerPreviewEvent(Devart.SytaTor.ZalbeLiaEventArgs eventArgs)
        {
            switch (eventArgs.EventId)
            {
                case "ParameterInfo":
                    return 500;
                case "DownArrow":
                case "UpArrow":
                    // Arrow keys score nothing while the popup is hidden; when shown, the score is
                    // 100 plus the window's display index from the layout manager.
                    if (!window.Visible) return 0;
                    return 100 + layoutManager.GetDisplayIndex(window);
                case "ContextUpdated":
                case "CharTyped":
                    return 300;
                case "CaretPositionChanged":
                case "DeleteSymbols":
                    // During formatting these events score 0; otherwise the base class decides.
                    if (FormatInProgress) return 0;
                    break;
            }
            return base.InnerPreviewEvent(eventArgs);
        }

        public override bool ProcessEvent(Devart.SytaTor.ZalbeLiaEventArgs eventArgs)
        {
            switch (eventArgs.EventId)
            {
                case "ParameterInfo":
                    return OnParameterInfo(eventArgs);
                case "UpArrow":
                    return OnUpArrow(eventArgs);
                case "DownArrow":
                    return OnDownArrow(eventArgs);
                case "ContextUpdated":
                    // The casts assume these event ids always carry these argument types; any
                    // other type throws InvalidCastException.
                    return OnContextUpdated((ContextUpdatedEventArgs)eventArgs);
                case "CharTyped":
                    return OnCharTyped((Devart.SytaTor.ZalbeLiaEventArgs<char>)eventArgs);
            }
            return base.ProcessEvent(eventArgs);
        }

        /// <summary>
        /// If the popup is visible, it only redraws from the cached list when updateData is true,
        /// and hides it if that fails. If hidden, it requests a new context and shows the popup
        /// when the caret text is visible and declarations exist.
        /// </summary>
        private async void UpdateWindowContextAsync(bool updateData)
        {
            if (window.Visible)
            {
                if (updateData && !ShowData(true))
                {
                    HideWindow();
                }
                return;
            }

            // Captured before the await so the visibility check uses the same point the context
            // was requested for.
            Point ctxPosition = ContextPosition;
            try
            {
                Devart.SytaTor.ZalbeLia.UpdateContextResult result = await hostManager.UpdateContextAsync(this, ctxPosition);
                currentContext = result.Context;
                if (host.IsTextVisible(ctxPosition.X, ctxPosition.Y) && ShowData(false))
                {
                    ShowWindow(GetDisplayRect(), PositionType.TextRelative);
                }
            }
            catch (UnableToParseException)
            {
                HideWindow();
            }
        }

        /// <summary>
        /// A private result type, separate from the host manager's UpdateContextResult, which is
        /// why that one is written with its full name.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
         Justification = "Done because of increasing performance")]
        private struct UpdateContextResult
        {
            public bool ContextChanged;
            public bool ParameterIndexChanged;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
         Justification = "contextHelper is disposed in base destructor")]
        private async Task<UpdateContextResult> UpdateWindowContextAsync()
        {
            // -1 stands for no known index before the refresh.
            int currentParameterIndex = (currentContext == null || currentContext.SyntaxContext == null) ? -1 : ((IParameterInfoContext)currentContext.SyntaxContext).CurrentParameterIndex;

            UpdateContextResult result = new UpdateContextResult();
            ICodeContext prevContext = (currentContext == null) ? null : currentContext.CodeContext;

            Devart.SytaTor.ZalbeLia.UpdateContextResult updateResult = await hostManager.UpdateContextAsync(this, ContextPosition);
            result.ContextChanged = updateResult.ContextChanged;
            currentContext = updateResult.Context;

            // An index change counts only when the context did not change and the same code
            // context object is still in place, e.g. typing a comma inside one call moves the
            // index from 0 to 1.
            result.ParameterIndexChanged = (!result.ContextChanged && prevContext != null &&
                ReferenceEquals(prevContext, currentContext.CodeContext) &&
                currentContext.SyntaxContext != null &&
                !(((IParameterInfoContext)currentContext.SyntaxContext).CurrentParameterIndex == currentParameterIndex));
            return result;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private bool ShowData(bool dataChanged)
        {
            // dataChanged true means reuse currentDeclarations; false means ask the data provider
            // again.
            if (!CheckContext()) return false;
            autoHide = true;
            IList<Devart.SytaTor.DeclarationRepository.IDeclaration> res = currentDeclarations;
            if (!dataChanged)
            {
                DataProviderResult dp = dataProvider.GetList(environment, currentContext.SyntaxContext,
                                                             currentContext.CodeContext);
                // A null provider result is treated like an empty list.
                res = dp == null ? null : dp.Declarations;
            }
            currentDeclarations = res;
            // A null or empty list leaves the window untouched and returns false, so callers hide
            // it.
            bool show = res != null && res.Count > 0;
            if (show)
            {
                window.ShowDeclarations(res,
                    ((IParameterInfoContext)currentContext.SyntaxContext).CurrentParameterIndex);
            }
            return show;
        }

        private async void UpdateData()
        {
            // The caret row is saved before the refresh so a move to another line can reposition
            // the popup even when nothing else changed.
            Point currentCaretPos = currentContext.Position;
            int oldCaretPosY = currentCaretPos.Y;
            UpdateContextResult result;
            try
            {
                result = await UpdateWindowContextAsync();
            }
            catch (UnableToParseException)
            {
                HideWindow();
                return;
            }

            if (result.ContextChanged || result.ParameterIndexChanged)
            {
                // When only the parameter index moved, the cached list is redrawn with the new
                // index; when the context changed, the list is queried again.
                if (ShowData(result.ParameterIndexChanged))
                {
                    ShowWindow(GetDisplayRect(), PositionType.TextRelative);
                }
                else
                {
                    HideWindow();
                }
                return;
            }

            // E.g. an unchanged context whose caret row goes from 10 to 11 only moves the window.
            if (oldCaretPosY != currentContext.Position.Y)
            {
                ShowWindow(GetDisplayRect(), PositionType.TextRelative);
            }
        }

        private void DataProviderOnChanged(object sender, EventArgs e)
        {
            if (autoHide)
            {
                // Passing true means a visible popup is redrawn from the cached list, while a
                // hidden one gets a full context update.
                UpdateWindowContextAsync(true);
            }
        }

        private bool OnParameterInfo(Devart.SytaTor.ZalbeLiaEventArgs eventArgs)
        {
            ILaysenseInfo productInfo = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
            if (productInfo != null)
            {
              productInfo.ValidateLaysense(0);
            }

            // Returns before the async work completes; the event is marked handled whether or not
            // the popup appears.
            UpdateWindowContextAsync(false);
            eventArgs.Handled = true;
            return true;
        }

        private bool OnUpArrow(Devart.SytaTor.ZalbeLiaEventArgs eventArgs)
        {
            window.MoveSelection(false);
            // The key is marked handled only when the popup holds more than one declaration to
            // cycle through.
            eventArgs.Handled = window.HasMultipleDeclarations();
            return true;
        }

        private bool OnDownArrow(Devart.SytaTor.ZalbeLiaEventArgs eventArgs)
        {
            window.MoveSelection(true);
            eventArgs.Handled = window.HasMultipleDeclarations();
            return true;
        }

        private bool OnContextUpdated(ContextUpdatedEventArgs eventArgs)
        {
            bool res = false;
            currentContext = eventArgs.GetContext(Feature);
            if (ShowData(false))
            {
                // The event is reported as handled only when more than one declaration is shown.
                if (currentDeclarations.Count > 1)
                {
                    res = true;
                }
                ShowWindow(GetDisplayRect(), PositionType.TextRelative);
            }
            return res;
        }

        protected virtual void DoAutoShow(char character)
        {
            // Only an opening parenthesis or a comma starts a context update, through the host
            // manager's StartUpdateContext rather than an awaited request.
            if ("(,".IndexOf(character) >= 0)
            {
                hostManager.StartUpdateContext(this, ContextPosition);
            }
        }

        private bool OnCharTyped(Devart.SytaTor.ZalbeLiaEventArgs<char> eventArgs)
        {
            if(window.Visible)
            {
                UpdateData();
            }
            else if(Options.EnableAutoParameterInfo)
            {
                DoAutoShow(eventArgs.Data);
            }
            // Always returns false, even after updating the popup.
            return false;
        }

        protected override bool OnMouseButtonDown(Devart.SytaTor.ZalbeLiaEventArgs eventArgs)
        {
            // A click, loss of focus or menu entry stops provider changes from refreshing the
            // popup until ShowData runs again.
            autoHide = false;
            return base.OnMouseButtonDown(eventArgs);
        }

        protected override bool OnLostFocus(Devart.SytaTor.ZalbeLiaEventArgs eventArgs)
        {
            autoHide = false;
            return base.OnLostFocus(eventArgs);
        }

        protected override bool OnEnterMenu(Devart.SytaTor.ZalbeLiaEventArgs eventArgs)
        {
            autoHide = false;
            return base.OnEnterMenu(eventArgs);
        }

        protected override bool OnCaretPositionChanged(Devart.SytaTor.CaretPosChangedZalbeLiaArgs eventArgs)
        {
            base.OnCaretPositionChanged(eventArgs);
            // Caret moves caused by text edits are skipped here; the CharTyped and DeleteSymbols
            // handlers call UpdateData for those edits.
            if (window.Visible && !eventArgs.TextModified)
            {
                UpdateData();
            }
            // Cleared after the update, even when the update ran.
            autoHide = false;
            return false;
        }

        protected override bool OnDeleteSymbols(Devart.SytaTor.ZalbeLiaEventArgs eventArgs)
        {
            if (window.Visible)
            {
                UpdateData();
                return false;
            }
            // The base class handles deletions only while the popup is hidden.
            return base.OnDeleteSymbols(eventArgs);
        }

        protected override bool OnSelectionChanged(Devart.SytaTor.ZalbeLiaEventArgs eventArgs)
        {
            // Selection changes are ignored and never reach the base class.
            return false;
        }

        public override void Dispose()
        {
          base.Dispose();
          // Unsubscribes from the provider after the base is disposed, then disposes the window.
          SetProviderEventsSubscription(false);
          window.Dispose();
        }
    }
}
