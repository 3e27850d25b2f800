/*
 * Runs an editor hint window that offers to turn the text at the caret into generated code: an
 * asterisk expanded into a list, insert, update or exec statements built from members or
 * parameters, or a routine body built from a declaration. Host events come in through
 * InnerPreviewEvent and ProcessEvent. Context updates and item insertions go through
 * HandleContextUpdate, which builds a SmartTagInfo in updateTagInfo and shows the window. Tab
 * accepts the offer: HideTooltip marks it Accepted and PerformAction writes the text through
 * ReplaceText. When declaration data finishes loading later, dataProvider_Changed either reruns an
 * accepted deferred action or asks the host for a fresh context. The shared state is tagInfo,
 * currentContext and justInserted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ContextEvents;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using SmartTagUi;

namespace Devart.SytaTor.ZalbeLia {
    using FormatIntention = Devart.SytaTor.StartParseRule;

    /// <summary>
    /// Keeps one pending offer in tagInfo at a time. The window shows it, and it is cleared once
    /// its text has been written or once the window hides before the offer was accepted.
    /// </summary>
    public class SmartTagController : ControllerBase {

        private SmartTagDataProvider dataProvider;
        private SmartTagContextHelper contextHelper;
        private SmartTagWindow window;
        /// <summary>
        /// Set on ItemInserted when the insertion came with a typed char. HandleTyping reads it for
        /// the next char only and then resets it.
        /// </summary>
        private bool justInserted;
        /// <summary>
        /// True only while host.ReplaceText runs. Caret moves caused by this controller's own edit
        /// are then previewed as 0.
        /// </summary>
        private bool requestReplaceText;

        protected SmartTagTextGenerator textGenerator;
        /// <summary>
        /// Null when no offer applies. Each kind of offer fills either Routine or DeclarationList.
        /// </summary>
        protected SmartTagInfo tagInfo;

        #region SmartTagController()

        /// <summary>
        /// The window must exist before SmartTagController_SubscribeToObjects runs, because that
        /// method hooks window.VisibleChanged. The font comes from options through "as", so it is
        /// null when the option value is not a Font.
        /// </summary>
        public SmartTagController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager) : base(container, host, environment, hostManager, layoutManager) {

            this.dataProvider = new SmartTagDataProvider(container);
            this.contextHelper = new SmartTagContextHelper(this, NameConverter);
            this.textGenerator = container.Resolve<SmartTagTextGenerator>(host, Formatter);
            this.window = new SmartTagWindow();
            this.window.ShowMode = WindowShowMode.Semimodal;
            this.window.Font = this.Options.GetValue("Font") as System.Drawing.Font;
            this.SmartTagController_SubscribeToObjects(true);

        }

        #endregion SmartTagController()

        #region Properties

        protected override ILayoutWindow Window {
            get {
                return this.window;
            }

        }

        public override ZalbeLiaFeature Feature {
            get {
                return ZalbeLiaFeature.SmartTags;
            }
        }

        public override IContextHelper ContextHelper {
            get {
                return this.contextHelper;
            }
        }

        #endregion Properties

        #region events handlers and other protected methods

        /// <summary>
        /// Typing keys return 0 while the window is hidden. Caret moves return 0 during this
        /// controller's own replacement or while the host is read-only. Any other unlisted id falls
        /// through to the base.
        /// </summary>
        protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs) {

            string eventId = eventArgs.EventId;
            switch (eventId) {
                case "CharTyped":
                case "Tab":
                case "Enter":
                    if (this.Window.Visible)
                        return 500;
                    return 0;

                case "CaretPositionChanged":
                    if (this.requestReplaceText || this.host.ReadOnly)
                        return 0;
                    return 100;

                case "ContextUpdated":
                    return 500;

                case "Undo":
                case "Redo":
                    return 500;

                case "ItemInserted":
                    return 500;

            }

            return base.InnerPreviewEvent(eventArgs);

        }

        /// <summary>
        /// Tab always consumes the key and accepts any pending offer. Undo and Redo only close the
        /// window and return false. The finally block writes the leave trace even when a handler
        /// throws.
        /// </summary>
        public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs) {

            Tracer.WriteInfoLine(string.Format("ZalbeLia (Enter SmartTag): process event {0}", eventArgs.EventId));
            try {
                string eventId = eventArgs.EventId;
                switch (eventId) {
                    case "CharTyped":
                    case "Enter":
                        // Enter is cast to the char-carrying args the same way CharTyped is, so
                        // HandleTyping can read the char.
                        return HandleTyping((ZalbeLiaEventArgs<char>)eventArgs);
                    case "Tab":
                        this.HideTooltip();
                        eventArgs.Handled = true;
                        return true;
                    case "ContextUpdated":
                        this.currentContext = (eventArgs as ContextUpdatedEventArgs).GetContext(ZalbeLiaFeature.SmartTags);
                        this.HandleContextUpdate(null);
                        return true;
                    case "Undo":
                    case "Redo":
                        this.HideWindow();
                        return false;

                    case "ItemInserted":
                        var insertArgs = (InsertItemEventArgs)eventArgs;
                        // Remembers whether a char came with this insertion, so HandleTyping keeps
                        // the window open for that char.
                        this.justInserted = insertArgs.WithCharTyped;
                        this.currentContext = insertArgs.Context;
                        return HandleContextUpdate(insertArgs.Item);

                    default:
                        return base.ProcessEvent(eventArgs);

                }
            } finally {
                Tracer.WriteInfoLine(string.Format("ZalbeLia (Leave SmartTag): process event {0}", eventArgs.EventId));
            }

        }

        /// <summary>
        /// With the window visible, an ExpandAsterix offer closes on any caret move. Other offers
        /// shorten the update delay and request a new context. With the window hidden, an update is
        /// requested only when the host is active and the char left of the caret is '*'. Otherwise
        /// pending updates stop. The method always returns false.
        /// </summary>
        protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args) {

            if (this.Window.Visible) {
                if (this.tagInfo.TagType == SmartTagTypes.ExpandAsterix) {
                    this.HideWindow();
                } else {
                    decreaseUpdateDelay();
                    this.hostManager.StartUpdateContext(this, this.host.CaretPosition);
                }
            } else if (this.host.IsActive && isAllAsterix()) {
                this.hostManager.StartUpdateContext(this, this.host.CaretPosition);
            } else {
                this.hostManager.StopUpdateContext(this);
            }

            return false;

        }

        /// <summary>
        /// A zero-size rectangle at the caret, used as the anchor for TextRelative placement.
        /// </summary>
        protected override System.Drawing.Rectangle GetDisplayRect() {
            var point = this.host.CaretPosition;
            return new System.Drawing.Rectangle(point.X, point.Y, 0, 0);
        }

        /// <summary>
        /// Drops offset and keepScrollPos and routes through the private overload, so
        /// requestReplaceText is set during the edit.
        /// </summary>
        protected override void ReplaceText(Point start, Point end, string text, int offset, bool keepScrollPos) {
            this.ReplaceText(start, end, text);
        }

        #endregion events handlers and other protected methods

        #region virtual protected methods

        /// <summary>
        /// A virtual hook for the repository lookup. isUpdating reports whether the data is still
        /// being loaded.
        /// </summary>
        protected virtual IRepositorySearchResult<IList<IDeclaration>> RetrieveDeclarations(ISmartTagContext syntaxContext, ICodeContext codeContext, out bool isUpdating) {
            return this.dataProvider.GetList(this.environment, syntaxContext, codeContext, out isUpdating);
        }

        #endregion virtual protected methods

        #region private methods

        /// <summary>
        /// Notifies only on a real change. For example, a delay of 200 becomes 50 and fires
        /// OnDelayChanged, while a second call does nothing.
        /// </summary>
        private void decreaseUpdateDelay() {
            if (this.updateContextDelay != 50) {
                this.updateContextDelay = 50;
                this.OnDelayChanged();
            }
        }

        private bool HandleTyping(ZalbeLiaEventArgs<char> args) {

            // A char that arrives right after an item insertion belongs to that insertion, so the
            // hint stays open. That char clears the flag, and is consumed when it is whitespace.
            if (!this.justInserted && this.window.Visible) {
                this.HideWindow();
            }

            if (char.IsWhiteSpace(args.Data) && this.justInserted) {
                justInserted = false;
                return true;
            }
            justInserted = false;
            return false;

        }

        /// <summary>
        /// An item that is not an IDeclaration returns false without closing the window. A null
        /// item means the declarations are looked up from the current context instead. The window
        /// is shown only when updateTagInfo produced a tagInfo.
        /// </summary>
        private bool HandleContextUpdate(ICompletionItem item = null) {

            if (item != null && !(item is IDeclaration)) {
                return false;
            }

            if (this.host.IsActive) {
                this.updateTagInfo((IDeclaration)item);
                if (this.tagInfo != null) {
                    this.showWindow();
                    return true;
                }
            }

            this.HideWindow();
            return false;
        }

        /// <summary>
        /// An already visible window keeps its current text, even if the tag type of the new
        /// context differs.
        /// </summary>
        private void showWindow() {
            if (this.window.Visible) {
                return;
            }

            this.window.SetText(this.GetDisplayText(ZalbeLiaExtensionUtils.GetSmartTagType(this.currentContext.CodeContext)));
            this.ShowWindow(this.GetDisplayRect(), PositionType.TextRelative);
        }

        /// <summary>
        /// Unlisted types, None included, get an empty string.
        /// </summary>
        protected virtual string GetDisplayText(int type) {
            switch (type) {
                case SmartTagTypes.ExpandAsterix:
                    return ZalbeLiaSR.SmartTagWindow_lbText_ExpandAsterix;
                case SmartTagTypes.CreateInsertStatement:
                    return ZalbeLiaSR.SmartTagWindow_lbText_ExpandInsertStatement;
                case SmartTagTypes.CreateUpdateStatement:
                    return ZalbeLiaSR.SmartTagWindow_lbText_ExpandUpdateStatement;
                case SmartTagTypes.CreateRoutineBody:
                    return ZalbeLiaSR.SmartTagWindow_lbText_ExpandRoutineBody;
                case SmartTagTypes.CreateExecStatement:
                    return ZalbeLiaSR.SmartTagWindow_lbText_ExpandExecStatement;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Decides whether the offer is built at once from one declaration. Insert, exec and update
        /// do so only when their data is no longer updating. A routine body always does.
        /// ExpandAsterix and other types return false and take the list branch in updateTagInfo.
        /// </summary>
        private Boolean checkDelay(int type, bool updating) {
            switch (type) {
                case SmartTagTypes.CreateInsertStatement:
                case SmartTagTypes.CreateExecStatement:
                case SmartTagTypes.CreateUpdateStatement:
                    return !updating;
                case SmartTagTypes.CreateRoutineBody:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only the single char left of the caret is checked. For the line "SELECT *" with the
        /// caret at X=8, index 7 is '*', so the result is true. With the caret at X=0 the index is
        /// -1, so the result is false.
        /// </summary>
        private bool isAllAsterix() {

            Point caretPosition = this.host.CaretPosition;
            string line = this.host.GetLine(caretPosition.Y);
            int asterixPos = caretPosition.X - 1;
            if (
                String.IsNullOrEmpty(line)
                || asterixPos < 0
                || asterixPos >= line.Length
                || line[asterixPos] != '*'
            ) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Needs a smart-tag syntax context, a code context and a type other than None. AllowedType
        /// is compared only for ExpandAsterix; the other types pass whatever it holds.
        /// </summary>
        private bool checkExpandAsterix() {
            if (this.currentContext == null) {
                return false;
            }
            var syntaxContext = this.currentContext.SyntaxContext as ISmartTagContext;
            var codeContext = this.currentContext.CodeContext;
            return syntaxContext != null
                && codeContext != null
                && ZalbeLiaExtensionUtils.GetSmartTagType(codeContext) != SmartTagTypes.None
                && (ZalbeLiaExtensionUtils.GetSmartTagType(codeContext) != SmartTagTypes.ExpandAsterix || syntaxContext.AllowedType == ZalbeLiaExtensionUtils.GetSmartTagType(codeContext)
            );
        }

        /// <summary>
        /// Failing the context check always nulls tagInfo. When checkDelay is false and the data is
        /// still updating, tagInfo keeps its previous value.
        /// </summary>
        private void updateTagInfo(IDeclaration item) {

            if (!this.checkExpandAsterix()) {
                this.tagInfo = null;
                return;
            }

            var syntaxContext = this.currentContext.SyntaxContext as ISmartTagContext;
            var codeContext = this.currentContext.CodeContext;

            bool updating;
            IRepositorySearchResult<IList<IDeclaration>> repositorySearchResult = null;
            if (item == null) {
                repositorySearchResult = this.RetrieveDeclarations(syntaxContext, codeContext, out updating);
            } else {
                // A reference is first resolved to its target, and the target is then refreshed
                // through the provider.
                item = getDeclaration(item);
                this.dataProvider.UpdateDeclaration(this.environment, item, out updating);
            }

            // && binds tighter than ||, so this reads as either a non-empty search result or a
            // supplied item.
            if (repositorySearchResult != null && repositorySearchResult.Result != null && repositorySearchResult.Result.Count > 0 || item != null) {
                int type = ZalbeLiaExtensionUtils.GetSmartTagType(codeContext);

                if (this.checkDelay(type, updating)) {
                    // Without an item, the first result is used only if it is an
                    // IDeclarationReference. Otherwise null is passed and getTagInfo returns null.
                    this.tagInfo = getTagInfo(item ?? repositorySearchResult.Result[0] as IDeclarationReference, syntaxContext, type);
                    return;
                } else if (!updating && repositorySearchResult != null) {
                    // The list branch keeps the whole search result and flags it incomplete when
                    // the repository says so.
                    this.tagInfo = new SmartTagInfo(type, repositorySearchResult.Result) {
                        IsIncomplete = repositorySearchResult.IncompleteInfo != null && repositorySearchResult.IncompleteInfo.IsIncomplete
                    };
                }

            }

        }

        /// <summary>
        /// The offer's Position is the caret, the end of a span that starts at the syntax context
        /// start. Insert and update use Column members, exec uses parameters, and routine body uses
        /// the declaration itself. Any other type returns null.
        /// </summary>
        private SmartTagInfo getTagInfo(IDeclaration declaration, ISmartTagContext syntaxContext, int type) {
            if (declaration == null) {
                return null;
            }

            var span = new TextSpan(syntaxContext.Start, this.host.CaretPosition);

            SmartTagInfo result;

            var realRoutine = getDeclaration(declaration);
            if (type == SmartTagTypes.CreateInsertStatement || type == SmartTagTypes.CreateUpdateStatement) {
                result = this.createTagInfoForMembers(type, realRoutine, DeclarationType.Column);
            } else if (type == SmartTagTypes.CreateExecStatement) {
                result = this.createTagInfoForParameters(type, realRoutine);
            } else if (type == SmartTagTypes.CreateRoutineBody) {
                result = this.createTagInfoForDeclaration(type, realRoutine);
            } else {
                return null;
            }

            if (result != null) {
                result.Position = span.End;
            }
            return result;
        }

        /// <summary>
        /// A reference whose target is null is returned as it is.
        /// </summary>
        private IDeclaration getDeclaration(IDeclaration declaration) {
            var reference = declaration as IDeclarationReference;
            if (reference != null) {
                return reference.ReferencedDeclaration ?? reference;
            } else {
                return declaration;
            }
        }

        /// <summary>
        /// Null when the declaration is missing or has no members of the requested types.
        /// </summary>
        private SmartTagInfo createTagInfoForMembers(int type, IDeclaration declaration, BitSet memberTypes) {
            if (declaration != null) {
                IList<IDeclaration> declarationList = declaration.GetMembers(memberTypes);
                if (declarationList != null && declarationList.Count > 0) {
                    return new SmartTagInfo(type, declarationList);
                }
            }
            return null;
        }

        /// <summary>
        /// Only composite declarations qualify, and only when they have at least one parameter and
        /// every typed parameter is valid.
        /// </summary>
        private SmartTagInfo createTagInfoForParameters(int type, IDeclaration declaration) {
            var composite = declaration as ICompositeDeclaration;
            if (composite != null) {
                var parameters = ZalbeLiaExtensionUtils.GetParameters(composite);
                if (parameters != null && parameters.Count > 0 && allParametersValid(parameters)) {
                    return new SmartTagInfo(type, parameters);
                }
            }
            return null;
        }

        /// <summary>
        /// Parameters that are not ITypedDeclaration skip the check. An empty list yields true, but
        /// the caller already requires Count &gt; 0.
        /// </summary>
        private bool allParametersValid(IList<IDeclaration> declarationList) {
            foreach (IDeclaration parameter in declarationList) {
                var typedParameter = parameter as ITypedDeclaration;
                if (typedParameter != null) {
                    if (String.IsNullOrEmpty(typedParameter.Name) || typedParameter.DataTypeInfo == null) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Rejects declarations outside SourceTextObjects, those whose SourceText is NotApplicable,
        /// and those whose supported ExtendedProperty is true.
        /// </summary>
        private SmartTagInfo createTagInfoForDeclaration(int type, IDeclaration declaration) {
            if (declaration == null || (declaration.Type & DeclarationType.SourceTextObjects) == DeclarationType.None || declaration.Properties.GetPropertyStatus("SourceText") == PropertyStatus.NotApplicable ||
                    (declaration.Properties.IsPropertySupported("ExtendedProperty") && declaration.Properties.GetProperty<bool>("ExtendedProperty"))
                ) {
                return null;
            } else {
                return new SmartTagInfo(type, declaration);
            }
        }

        private TextSpan getSourceTextSpan(IDeclaration declarationObject) {
            return declarationObject.GetProperty<TextSpan>("TextSpan");
        }

        /// <summary>
        /// The routine is refreshed first. If the refresh is deferred or the result lacks
        /// SourceText support, the method returns and tagInfo stays Accepted, so
        /// dataProvider_Changed can run PerformAction again once the data arrives. tagInfo is
        /// cleared only after the text has been written.
        /// </summary>
        private void sendReplaceTextRequestForRoutine() {
            if (this.tagInfo == null || this.tagInfo.Routine == null) {
                return;
            }

            IDeclaration routine = this.tagInfo.Routine;
            bool isValid;

            routine = this.UpdateDeclaration(routine, d => d == null || d.Properties == null || !d.Properties.IsPropertySupported("SourceText"), out isValid);

            if (!isValid) {
                return;
            }

            var span = this.currentContext.StatementSpan;
            if (span != null) {
                CompletionResult result = this.textGenerator.GenerateText(this.tagInfo.TagType, new List<IDeclaration>() { routine }, this.currentContext);
                if (result != null) {
                    this.ReplaceText(span.Start, this.tagInfo.Position, result);
                    this.tagInfo = null;
                }
            }
        }

        /// <summary>
        /// isValid is true only when the provider did not defer and additionalValidation does not
        /// reject the result. The host becomes read-only whenever the update was deferred.
        /// dataProvider_Changed turns read-only off again.
        /// </summary>
        protected IDeclaration UpdateDeclaration(IDeclaration declaration, Func<IDeclaration, bool> additionalValidation, out bool isValid) {
            bool isDeferred;
            var result = this.dataProvider.UpdateDeclaration(this.environment, declaration, out isDeferred);
            isValid = !isDeferred;

            if (additionalValidation == null || (isValid = isValid && !additionalValidation(result)) == false) {
                if (isDeferred) {
                    this.host.ReadOnly = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces the whole syntax context range. The finally block clears tagInfo even when
        /// generation throws.
        /// </summary>
        private void replaceTextForTable() {
            try {
                CompletionResult result = this.textGenerator.GenerateText(this.tagInfo.TagType, this.tagInfo.DeclarationList, this.currentContext);
                this.ReplaceText(this.currentContext.SyntaxContext.Start, this.currentContext.SyntaxContext.End, result.Text);
            } finally {
                this.tagInfo = null;
            }
        }

        /// <summary>
        /// Inserts at the offer position without removing text. Insert keeps
        /// SearchConditionExpression, while update and exec switch to their own format mode. The
        /// syntax check is off, the result is trimmed at both ends, and the start column from the
        /// host aligns the formatted text with the caret line. The finally block always clears
        /// tagInfo.
        /// </summary>
        private void sendReplaceTextRequestForCreateStatement() {
            try {
                Point position = this.tagInfo.Position;
                CompletionResult completionResult = this.textGenerator.GenerateText(this.tagInfo.TagType, this.tagInfo.DeclarationList, this.currentContext);
                FormatIntention formatMoe = FormatIntention.SearchConditionExpression;
                if (this.tagInfo.TagType == SmartTagTypes.CreateUpdateStatement)
                    formatMoe = FormatIntention.UpdateExpression;
                else if (this.tagInfo.TagType == SmartTagTypes.CreateExecStatement)
                    formatMoe = FormatIntention.ExecStatementExpression;
                var creatrFormattingOptions = new CodeFormatterSettings(formatMoe);
                creatrFormattingOptions.SyntaxCheckEnabled = false;
                creatrFormattingOptions.TrimMode = FormatTrimMode.TrimStartEnd;
                creatrFormattingOptions.SetStartPosition(position, ZalbeLiaExtensionUtils.CalcColumnIndex(this.host, position));

                this.ReplaceText(position, position, Formatter.FormatText(completionResult.Text, null, creatrFormattingOptions));
            } finally {
                this.tagInfo = null;
            }

        }

        /// <summary>
        /// Accepted is set before PerformAction, so a deferred routine action survives the window
        /// hiding and can complete in dataProvider_Changed.
        /// </summary>
        private void HideTooltip() {
            if (this.tagInfo != null) {
                this.tagInfo.Accepted = true;
                this.PerformAction();

            }
            this.HideWindow();
        }

        /// <summary>
        /// Expects a non-null tagInfo. Types other than routine body and ExpandAsterix all go to
        /// the statement path.
        /// </summary>
        protected virtual void PerformAction() {
            if (this.tagInfo.TagType == SmartTagTypes.CreateRoutineBody) {
                this.sendReplaceTextRequestForRoutine();
            } else if (this.tagInfo.TagType == SmartTagTypes.ExpandAsterix) {
                this.replaceTextForTable();
            } else {
                this.sendReplaceTextRequestForCreateStatement();
            }
        }

        /// <summary>
        /// The finally block resets the flag even if the host throws, so later caret moves are no
        /// longer ignored.
        /// </summary>
        private void ReplaceText(Point start, Point end, string text) {

            try {

                this.requestReplaceText = true;
                this.host.ReplaceText(start, end, text);

            } finally {

                this.requestReplaceText = false;

            }

        }

        #endregion

        #region event handlers

        /// <summary>
        /// Removing a new EventHandler works because delegates compare equal by target and method.
        /// </summary>
        private void SmartTagController_SubscribeToObjects(bool subscribe) {
            if (subscribe) {
                this.dataProvider.Changed += this.dataProvider_Changed;
                this.window.VisibleChanged += new EventHandler(SmartTagWindow_VisibleChanged);
            } else {
                this.dataProvider.Changed -= this.dataProvider_Changed;
                this.window.VisibleChanged -= new EventHandler(SmartTagWindow_VisibleChanged);
            }
        }

        /// <summary>
        /// Read-only is lifted first, since new data has arrived. An accepted offer that allows
        /// deferred triggering and still matches the context is performed. Otherwise a fresh
        /// context is fetched and re-evaluated, and a parse failure leaves the state as it was.
        /// </summary>
        private async void dataProvider_Changed(object sender, ProviderChangedEventArgs e) {
            this.host.ReadOnly = false;
            if (this.tagInfo != null && this.tagInfo.Accepted && this.DefferedTriggeringAllowed(this.tagInfo.TagType) && this.checkExpandAsterix()) {
                this.PerformAction();
            } else {
                try {
                    var response = await this.hostManager.UpdateContextAsync(this, this.host.CaretPosition);
                    this.currentContext = response.Context;
                    this.HandleContextUpdate();
                } catch (UnableToParseException) {

                }
            }
        }

        /// <summary>
        /// On hide, an offer that was not accepted is dropped. An accepted one is kept for deferred
        /// completion.
        /// </summary>
        private void SmartTagWindow_VisibleChanged(object sender, EventArgs e) {
            if (!this.window.Visible) {

                this.CheckDelayOption();

                if (this.tagInfo != null && !this.tagInfo.Accepted) {
                    this.tagInfo = null;
                }

            }
        }

        #endregion event handlers

        /// <summary>
        /// Only routine bodies may complete after deferred loading, unless a subclass widens this.
        /// </summary>
        protected virtual bool DefferedTriggeringAllowed(int tagType) {
            return tagType == SmartTagTypes.CreateRoutineBody;
        }

        #region IDispose implementation

        /// <summary>
        /// Unsubscribes before disposing the window, so no handler runs on a disposed window.
        /// </summary>
        public override void Dispose() {

            base.Dispose();
            this.SmartTagController_SubscribeToObjects(false);
            this.window.Dispose();

        }

        #endregion IDispose implementation

        /// <summary>
        /// The routine constructor leaves DeclarationList null, and the list constructor leaves
        /// Routine null. Position is set only on the path through getTagInfo.
        /// </summary>
        protected class SmartTagInfo {

            public SmartTagInfo(int tagType, IDeclaration routine) {
                this.TagType = tagType;
                this.Routine = routine;
            }

            public SmartTagInfo(int tagType, IList<IDeclaration> declarationList) {
                this.TagType = tagType;
                this.DeclarationList = declarationList;
            }

            #region public properties

            public int TagType { get; private set; }

            public IDeclaration Routine { get; private set; }

            public IList<IDeclaration> DeclarationList { get; private set; }

            public bool Accepted { get; set; }

            public bool IsIncomplete { get; set; }

            public Point Position { get; set; }

            #endregion public properties

        }

    }

}
