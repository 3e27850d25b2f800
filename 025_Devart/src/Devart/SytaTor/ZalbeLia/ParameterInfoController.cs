/*
 * Drives the parameter info popup. It reacts to editor events, refreshes the context through the
 * host manager, asks the data provider for matching declarations and hands them to the window,
 * which renders them with the content generator. Typing '(' or ',' with auto show enabled starts a
 * context update; the ContextUpdated event that follows sets currentContext, fills the window
 * through UpdateDisplayData and shows it. While the window is visible, typed characters, deletions
 * and caret moves go through UpdateDataByTypedChar, which re-reads the context and then refreshes,
 * repositions or hides. currentDeclarations caches the last list so an argument change is redrawn
 * without querying the provider.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.LanguageService.Parsing;
using Devart.Shell;
using Devart.Shell.Common;
using System.Threading.Tasks;
using Devart.Shell.UI;


namespace Devart.SytaTor.ZalbeLia
{
    public class ParameterInfoController : ControllerBase
    {
        /// <summary>
        /// Characters that open the popup automatically when auto parameter info is enabled.
        /// </summary>
        private const string AutoShowCharacters = "(,";

        private ParameterInfoDataProvider provider;
        private ParameterInfoContentGenerator generator;
        private IContextHelper helper;
        private ParameterInfoWindow window;
        private IList<IDeclaration> currentDeclarations;
        /// <summary>
        /// Set back to true by every display update and to false by mouse clicks, focus loss, menu
        /// entry and caret moves; provider Changed events refresh the popup only while it is true.
        /// </summary>
        private bool processProviderChanged = true;

        public ParameterInfoController(IIocContainer container, IZalbeLiaWindowHost host,
            IZalbeLiaEnvironmentDescriptor environment, IHostManager assistant, LayoutManager layoutManager)
            : base(container, host, environment, assistant, layoutManager)
        {
            generator = new ParameterInfoContentGenerator(container.Resolve<IDeclarationRenderer>());
            provider = new ParameterInfoDataProvider(container);
            window = new ParameterInfoWindow(host, generator);
            // The window is capped to three quarters of the width and half the height of the
            // screen it is on, so a 1920x1080 screen gives 1440x540.
            var screen = System.Windows.Forms.Screen.FromHandle(window.Handle);
            window.MaximumSize = new Size(Convert.ToInt32(screen.Bounds.Size.Width * 0.75), Convert.ToInt32(screen.Bounds.Size.Height * 0.5));

            // A font option that is not a Font yields null because of the as cast.
            window.Font = Options.GetValue("Font") as System.Drawing.Font;

            SubscribeEvents(true);
        }

        #region IDisposable Members

        public override void Dispose()
        {
            base.Dispose();

            SubscribeEvents(false);
            window.Dispose();
        }

        private void SubscribeEvents(bool subscribe)
        {
            if (subscribe)
                provider.Changed += provider_Changed;
            else
                provider.Changed -= provider_Changed;
        }

        #endregion
        #region Private types

        /// <summary>
        /// ParameterIndexChanged is set only when the context itself did not change, letting
        /// callers redraw from the cache.
        /// </summary>
        private struct UpdateContextResult
        {
            public bool ContextChanged;
            public bool ParameterIndexChanged;
        }

        #endregion
        #region Private properties

        protected Point ContextPosition
        {
            get { return host.CaretPosition; }
        }

        /// <summary>
        /// Needs both syntax and non-empty code context and the code context's
        /// "ParameterInfoAllowed" flag.
        /// </summary>
        private bool IsValidContext
        {
            get
            {
                return currentContext != null &&
                    !(currentContext.SyntaxContext == null ||
                    currentContext.CodeContext == null ||
                    currentContext.CodeContext.IsEmpty) &&
                    currentContext.CodeContext.GetFlag("ParameterInfoAllowed");
                    
            }
        }

        protected override ILayoutWindow Window
        {
            get { return window; }
        }

        #endregion
        #region Acync data

        private async Task<UpdateContextResult> UpdateContext()
        {
            // The index and code context are captured before the update so they can be compared
            // afterwards; -1 stands for no syntax context.
            int paramIndex = currentContext == null || currentContext.SyntaxContext == null ? -1 : ((IParameterInfoContext)(object)currentContext.SyntaxContext).CurrentParameterIndex;
            ICodeContext codeContext = currentContext == null ? null : currentContext.CodeContext;
            UpdateContextResult result;
            Devart.SytaTor.ZalbeLia.UpdateContextResult updContext = await this.hostManager.UpdateContextAsync(this, this.ContextPosition);
            result.ContextChanged = updContext.ContextChanged;
            currentContext = updContext.Context;
            // Code contexts are compared by reference, so this is true only when the same context
            // now reports another argument, e.g. the caret moving from argument 0 to 1.
            result.ParameterIndexChanged = !result.ContextChanged && codeContext != null && codeContext == currentContext.CodeContext && (currentContext.SyntaxContext != null) &&
                ((IParameterInfoContext)(object)currentContext.SyntaxContext).CurrentParameterIndex != paramIndex;
            return result;
        }
        
        #endregion
        #region Content generation

        protected virtual IContextHelper CreateContextHelper()
        {
            return new ParameterInfoContextHelper(this, NameConverter);
        }

        /// <summary>
        /// With useCache the cached declarations are redrawn with the new current index; otherwise
        /// the provider is queried. A false result leaves the window untouched and callers hide it.
        /// </summary>
        private bool UpdateDisplayData(bool useCache)
        {
            if (!IsValidContext)
                return false;

            processProviderChanged = true;
            IList<IDeclaration> list = currentDeclarations;
            if (!useCache)
            {
                DataProviderResult data = provider.GetList(environment, currentContext.SyntaxContext, currentContext.CodeContext);
                list = data != null ? data.Declarations : null;
            }

            currentDeclarations = list;
            bool res = (list != null && list.Count > 0);
            if (res)
                window.UpdateData(list, ((IParameterInfoContext)(object)currentContext.SyntaxContext).CurrentParameterIndex);

            return res;
        }

        private async void UpdateDataByTypedChar()
        {
            // The line is remembered so that moving to another line without any context change
            // still repositions the window.
            int currentLine = currentContext.Position.Y;
            UpdateContextResult result;
            try
            {
                result = await this.UpdateContext();
            }
            catch (UnableToParseException)
            {
                HideWindow();
                return;
            }

            if (result.ContextChanged || result.ParameterIndexChanged)
            {
                // An index-only change reuses cached declarations, while a full context change
                // queries the provider again.
                if (UpdateDisplayData(result.ParameterIndexChanged))
                    ShowWindow(GetDisplayRect(), PositionType.TextRelative);
                else
                    HideWindow();
            }
            else if (currentLine != currentContext.Position.Y)
                ShowWindow(GetDisplayRect(), PositionType.TextRelative);

        }

        /// <summary>
        /// A visible window is only redrawn from the cache when updateData is set. A hidden one is
        /// shown after a fresh context update only if the caret text is visible and declarations
        /// exist.
        /// </summary>
        private async void ShowParameterInfo(bool updateData)
        {
            if (window.Visible)
            {
                if (updateData && !UpdateDisplayData(true))
                    HideWindow();

                return;
            }

            Point pos = ContextPosition;
            try
            {
                Devart.SytaTor.ZalbeLia.UpdateContextResult updContext = await hostManager.UpdateContextAsync(this, pos);
                currentContext = updContext.Context;
                if (host.IsTextVisible(pos.X, pos.Y) && UpdateDisplayData(false))
                    ShowWindow(GetDisplayRect(), PositionType.TextRelative);
            }
            catch (UnableToParseException)
            {
                HideWindow();
            }
        }

        #endregion
        #region Overrides

        public override ZalbeLiaFeature Feature
        {
            get { return ZalbeLiaFeature.ParameterInfo; }
        }

        public override IContextHelper ContextHelper
        {
            get
            {
                if (helper == null)
                    helper = CreateContextHelper();
                
                return helper;
            }
        }

        public override bool SupportPlainText
        {
            get { return true; }
        }

        /// <summary>
        /// Explicit requests score 500, context updates and typed characters 300, arrows 100 plus
        /// the window's display index but only while visible. Deletions and caret moves drop to 0
        /// during formatting.
        /// </summary>
        protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
        {
            switch (eventArgs.EventId)
            {
                case "ParameterInfo":
                    return 500;
                case "UpArrow":
                case "DownArrow":
                    if (!window.Visible)
                        return 0;
                    return 100 + layoutManager.GetDisplayIndex(window);
                case "ContextUpdated":
                case "CharTyped":
                    return 300;
                case "DeleteSymbols":
                case "CaretPositionChanged":
                    return FormatInProgress ? 0 : base.InnerPreviewEvent(eventArgs);
                default:
                    return base.InnerPreviewEvent(eventArgs);
            }
        }

        public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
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
                    return OnContextUpdated((ContextUpdatedArgs)eventArgs);
                case "CharTyped":
                    return OnCharTyped((ZalbeLiaEventArgs<char>)eventArgs);
            }

            return base.ProcessEvent(eventArgs);
        }

        protected override bool OnMouseButtonDown(ZalbeLiaEventArgs eventArgs)
        {
            processProviderChanged = false;
            return base.OnMouseButtonDown(eventArgs);
        }

        protected override bool OnLostFocus(ZalbeLiaEventArgs eventArgs)
        {
            processProviderChanged = false;
            return base.OnLostFocus(eventArgs);
        }

        protected override bool OnEnterMenu(ZalbeLiaEventArgs eventArgs)
        {
            processProviderChanged = false;
            return base.OnEnterMenu(eventArgs);
        }

        /// <summary>
        /// Only caret moves without text changes refresh here, since edits arrive as CharTyped or
        /// DeleteSymbols; returning false leaves the event to others.
        /// </summary>
        protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs eventArgs)
        {
            base.OnCaretPositionChanged(eventArgs);

            if (window.Visible && !eventArgs.TextModified)
                UpdateDataByTypedChar();

            processProviderChanged = false;
            return false;
        }

        protected override bool OnDeleteSymbols(ZalbeLiaEventArgs eventArgs)
        {
            // While visible, a deletion refreshes the popup and is not consumed.
            if (window.Visible)
            {
                UpdateDataByTypedChar();
                return false;
            }

            return base.OnDeleteSymbols(eventArgs);
        }

        /// <summary>
        /// Selection changes are ignored and never consumed.
        /// </summary>
        protected override bool OnSelectionChanged(ZalbeLiaEventArgs eventArgs)
        {
            return false;
        }

        #endregion
        #region Event actions

        private void provider_Changed(object sender, EventArgs e)
        {
            if (processProviderChanged)
                ShowParameterInfo(true);
        }

        private bool OnParameterInfo(ZalbeLiaEventArgs eventArgs)
        {
            // When the product info implements ILicenseInfo it is validated before the popup
            // opens.
            ILicenseInfo li = Devart.Shell.ServiceManager.Shell.ProductInfo as ILicenseInfo;
            if (li != null)
                li.ValidateLicense(true);
            ShowParameterInfo(false);
            eventArgs.Handled = true;
            return true;
        }

        private bool OnUpArrow(ZalbeLiaEventArgs eventArgs)
        {
            // Shows the previous overload; the key is marked handled only when overloads exist, so
            // otherwise it still reaches the editor.
            this.window.ShowNextFunction(false);
            eventArgs.Handled = this.window.ContainsOverloads;

            return true;
        }

        private bool OnDownArrow(ZalbeLiaEventArgs eventArgs)
        {
            this.window.ShowNextFunction(true);
            eventArgs.Handled = this.window.ContainsOverloads;

            return true;
        }

        private bool OnContextUpdated(ContextUpdatedArgs eventArgs)
        {
            bool preventDefault = false;
            // The context comes from the event for this feature and the provider is always queried
            // fresh.
            currentContext = eventArgs.GetContext(Feature);
            if (UpdateDisplayData(false))
            {
                // Returns true only when overloads are shown, i.e. more than one declaration.
                if (currentDeclarations.Count > 1)
                    preventDefault = true;

                ShowWindow(GetDisplayRect(), PositionType.TextRelative);
            }

            return preventDefault;
        }

        protected virtual void DoAutoShow(char character)
        {
            // Only starts an asynchronous update; its result arrives later as a ContextUpdated
            // event.
            if (AutoShowCharacters.IndexOf(character) >= 0)
                hostManager.StartUpdateContext(this, ContextPosition);
        }

        private bool OnCharTyped(ZalbeLiaEventArgs<char> eventArgs)
        {
            // Always returns false so the character still reaches the editor.
            if (window.Visible)
                UpdateDataByTypedChar();
            else if (Options.EnableAutoParameterInfo)
                DoAutoShow(eventArgs.Data);

            return false;
        }

        #endregion
    }
}
