/*
 * Runs an SQL member-list autocompletion popup inside a text editor host. Editor events first pass
 * through InnerPreviewEvent, which claims an event with a priority of 500, 200 or 100, or declines
 * it with 0, and then reach ProcessEvent, which sends them to handlers that fetch a syntax and
 * code context from hostManager, build the list through dataProvider and show it in a ListWindow.
 * Accepting an item raises an ItemInserting event that comes back into this controller; there the
 * generator turns the item into text and replaces the typed span. In check-box views, checked
 * columns build up in one ColumnCompletionBuilder session that lives until the window hides.
 * Typing a separator can also re-case the word just finished, and this is deferred until a parse
 * finishes when a context update is starting. Character policies returned by routine-call
 * insertions act on later keystrokes only while the events chain version they were stamped with
 * stays current.
 */
namespace Devart.SytaTor.ZalbeLia
{
    using Antlr.Runtime;
    using Antlr.Runtime.Tree;
    using DeclarationRepository;
    using DeclarationRepository.Afp;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Devart.SytaTor;
    using Devart.SytaTor.LanguageService;
    using Devart.Shell;
    using Utils;
    using LanguageService;
    using Devart.Shell.Interfaces;
    using Devart.Shell.Common;
    using Devart.SytaTor.ZalbeLia.ZalbeLiaUtils;
    using Devart.SytaTor.Utils;
    using Devart.SytaTor.DeclarationRepository.Afp.Resources;
    using Declaration = Devart.SytaTor.DeclarationRepository.Declaration;
    using Devart.SytaTor.DeclarationRepository.Expressions;
    using Devart.Shell.Actions;
    using Devart.SytaTor.ZalbeLia.ZalbeLiaUtils.ZalbeLiaExpressions;
    using Devart.SytaTor.ZalbeLia.ViewModels;
    using ColumnCompletion;
    using CompletionInsertion;
    using CompletionPolicies;
    using ContextEvents;
    using Hinting;
    using KeywordItems;
    using MemberListSupport;
    using MemberListWindows;
    using OptionsSupport;

    /// <summary>
    /// MemberListController presents listmembers controller.
    /// </summary>
    public class MemberListController : ObjectListController
    {
        /// <summary>
        /// Kept so that IDeclarationRenderer can be resolved when an insertion error is rewrapped
        /// with extra detail in AccestItemInsertingCore.
        /// </summary>
        private IIocContainer container;
        /// <summary>
        /// A RoutineCallGenerator built in the constructor. It turns a completion item plus
        /// GenerationSettings into a CompletionResult, and it is also handed to every
        /// ColumnCompletionBuilder created here.
        /// </summary>
        private ICompletionTextGenerator generator;
        /// <summary>
        /// Created on first use by the ContextHelper getter through the virtual
        /// CreateContextHelper.
        /// </summary>
        private MemberListContextHelper contextHelper;
        /// <summary>
        /// Supplies list objects and resolves declarations, and raises Changed when loading
        /// finishes, which is handled by DataProvider_Changed. Clear is called on it whenever the
        /// window becomes hidden.
        /// </summary>
        private MemberListDataProvider dataProvider;
        /// <summary>
        /// The column-completion session built from checked items. A non-null value is what
        /// IsTemporalHandlersSet tests; it is created by EnsureExpectedDeclarationExists and set
        /// back to null in OnWindowVisibleChanged.
        /// </summary>
        private ColumnCompletionBuilder expectedDecl;
        /// <summary>
        /// Passed by reference to SytaTorUtils.DoOnce in ExtendCheckedTokens.
        /// IsTemporalAutocommitEnabled treats true as "autocommit on" without looking at the parent
        /// event.
        /// </summary>
        private bool isShowDeclarationGenerated;

        /// <summary>
        /// These five values are copies of the option group, refreshed by UpdateOptions in the
        /// constructor and whenever that group changes, so the per-keystroke checks do not read the
        /// options each time.
        /// </summary>
        private string commitByCharacters;
        private bool commitByTab;
        private bool commitByWhitespace;
        private bool enableAutoCommit;
        private bool breakOnCommitFullyTypedWord;
        /// <summary>
        /// Set while previewing CharTyping, by CheckForMenuShowing, and read while previewing
        /// CharTyped. The controller claims CharTyped only when the preceding CharTyping left this
        /// true. CheckForFilterChanging clears it when the filter would become empty.
        /// </summary>
        private bool formattingEnabled;
        /// <summary>
        /// Policies from the last RoutineCallResult. Each one is stamped with the caret position
        /// and the events chain version; ApplyCharPolicies drops entries whose stamp no longer
        /// matches, and ApplyTempPolicies consumes one when its key character is typed.
        /// </summary>
        private List<CompletionPolicy> charPolicies;
        /// <summary>
        /// The caret recorded at the start of OnCharEvent, before the typed character is inserted.
        /// CommitCheckedToken later reads the token that ends here.
        /// </summary>
        private Point lastCaretPosition = new Point();

    /// <summary>
    /// Flags, that set object type
    /// </summary>
        private readonly BitSet tableSourceItemsExpaned = DeclarationType.TableSource | DeclarationType.TableSourceMembers;
        /// <summary>
        /// Local owners returned through the out parameter of dataProvider.GetList. They choose the
        /// list view kind, decide IsMultipleSelectList, and go into the generation settings and
        /// every column builder.
        /// </summary>
        private LocalOwners scope;
        /// <summary>
        /// Checked items whose table-source members were not loaded when they were checked, keyed
        /// by the resolved declaration. DataProvider_Changed replays an entry once that declaration
        /// appears among the updated declarations. The dictionary is cleared on user actions and
        /// when the window hides.
        /// </summary>
        private Dictionary<IDeclaration, ItemCheckedEventArgs> updatedItems = new Dictionary<IDeclaration, ItemCheckedEventArgs>();
        /// <summary>
        /// Tokens whose case formatting was deferred. UpdateTablesForSmartCaseIfNecessary formats
        /// those still found at their position and then empties the list, stale entries included.
        /// </summary>
        private List<PendingToken> temporalyFormattedTokens = new List<PendingToken>();
        /// <summary>
        /// Tree row paths of declarations whose children the window asked for. When such a
        /// declaration is updated, DataProvider_Changed reloads that row. The map is cleared each
        /// time the list is rebuilt, because the rows are rebuilt too.
        /// </summary>
        private Dictionary<IDeclaration, TreePath> customDeclarations = new Dictionary<IDeclaration, TreePath>();

        /// <summary>
        /// Constructs MemberListController object
        /// </summary>
        /// <param name="container">A container of ioc services.</param>
        /// <param name="host">Window host.</param>
        /// <param name="environment">Environment object.</param>
        /// <param name="hostManager">Host Manager.</param>
        /// <param name="layoutManager">LayoutManager object.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MemberListController(IIocContainer container, IZalbeLiaWindowHost host,
            IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager,
            LayoutManager layoutManager)
            : base(container, host,  environment, hostManager, layoutManager, WindowShowMode.ShowVSIDEAutocompleteWindow)
        {
            // Resolves one NameGenerator and shares it between the call generator and the data
            // provider.
            this.container = container;
            var nameGenerator = container.Resolve<NameGenerator>();
            
            // Formatter comes from the base class, so the base constructor must already have run;
            // it has by the time this body executes.
            generator = new RoutineCallGenerator(container, nameGenerator, Formatter);
            dataProvider = new MemberListDataProvider(Container, nameGenerator);
            // Options are cached before events are subscribed, so the first event handled already
            // sees the current commit settings.
            UpdateOptions();
            // SubscribeControllerEvents dereferences MemberListWindow, so the window set up by the
            // base constructor must be a ListWindow at this point. Dispose undoes this
            // subscription.
            SubscribeControllerEvents(true);
        }

        private Point CurrentCaretPosition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // With a non-empty selection, the selection's top-left corner is used instead of
                // the caret. For example, a selection whose Location is (4, 2) yields (4, 2)
                // wherever the caret sits inside it.
                return host.Selection == Rectangle.Empty ? host.CaretPosition : host.Selection.Location;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SqlSyntaxSchema Syntax()
        {
            // Casts the language service schema. A schema of any other type throws
            // InvalidCastException here.
            return (SqlSyntaxSchema)hostManager.LanguageService.SyntaxSchema;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsAutoListChar(char ch)
        {
            // A character opens the list automatically only when the EnableAutoListMembers option
            // is on and StartCharCheck accepts the character.
            return  Options.EnableAutoListMembers && StartCharCheck(ch);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool StartCharCheck(char ch)
        {
            // Accepts space, tab, '.' and '(' directly, plus any character the schema marks as a
            // parentheses signifier. The method is virtual so a derived controller can change the
            // set.
            return ch == ' ' || ch == '\t' || ch == '.' || ch == '(' || hostManager.LanguageService.SyntaxSchema.GetIsSignifier(ch, SignifierType.Parentheses);
        }

        /// <summary>
        /// Holds the value indicating whether Active Member List menu is available.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsMenuContextAvailable()
        {
            var window = MemberListWindow;
            // The list can accept its checked item only when it is visible, in virtual mode and
            // backed by a syntax context. OnCharEvent and DoAutoFormatting use this as the
            // precondition for a commit.
            return window.Visible && window.IsVirtualMode() && currentContext != null && currentContext.SyntaxContext != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsTemporalHandlersSet()
        {
            // True for as long as a column-completion session exists, that is, from the first
            // column check until the window hides.
            return expectedDecl != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsTemporalAutocommitEnabled()
        {
            // With no session the result is false. Once the show declaration has been generated
            // the result is true. Before that, it is true only when the parent event is Insert or
            // Space. While it is true, caret moves, scrolling, selection changes and deletions
            // leave the window open.
            if (IsTemporalHandlersSet())
            {
                if (!isShowDeclarationGenerated)
                {
                    var parentEvent = hostManager.EventsChain.GetParentEvent();
                    return parentEvent != null && (parentEvent.EventId == "Insert" || parentEvent.EventId == "Space");
                }
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsTemporalEnterEnabled()
        {
            // True when the session already holds at least one column. OnCharTyped then closes the
            // window instead of refreshing it, and Window_CheckedChanged keeps the window frozen.
            return IsTemporalHandlersSet() && expectedDecl.HasColumns();
        }

        private ListWindow MemberListWindow
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Window as ListWindow; }
        }

        private QuickInfoWindow HintControl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Hint as QuickInfoWindow; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ResolveDeclaration(IDeclaration declaration)
        {
            // A true result means the hint can be shown now. A null declaration, or a context
            // without a syntax context, returns true without resolving anything.
            bool needUpdateHint = true;
            if (declaration != null && currentContext != null && currentContext.SyntaxContext != null)
            {
                dataProvider.ResolveDeclaration(declaration, environment, currentContext.SyntaxContext.Start);
                
                // Only table sources and routines have members loaded here. Other declaration
                // types are resolved and the result stays true.
                if ((declaration.Type & DeclarationType.TableSource) != (BitSet)0ul || (declaration.Type & DeclarationType.Routine) != (BitSet)0ul)
                {
                    // UpdateDeclarationMembers returns false when the members are already
                    // available, so the hint can be shown at once. A true result means loading is
                    // still pending, and the caller must wait for DataProvider_Changed.
                    needUpdateHint = !dataProvider.UpdateDeclarationMembers(declaration, environment, currentContext.SyntaxContext.Start);
                }
            }
            return needUpdateHint;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsAutoCommitWordStartChar(char ch)
        {
            // Starts from the CommitByCharacters option and removes the characters the code
            // context forbids. For example, "(.," with "." forbidden becomes "(,", so typing '.'
            // there does not commit.
            string commitCharacters = commitByCharacters;
            if (currentContext != null)
            {
                ICodeContext codeContext = currentContext.CodeContext;
                if (codeContext != null && codeContext.ForbiddenAutoCommitCharacters != null)
                {
                    var characters = new List<char>(commitByCharacters.ToCharArray());
                    characters.RemoveAll(c => codeContext.ForbiddenAutoCommitCharacters.IndexOf(c) >= 0);
                    commitCharacters = new string(characters.ToArray());
                }
            }
            // Space and tab are governed by their own flags. A space therefore commits whenever
            // commitByWhitespace is set, even when enableAutoCommit is off.
            return (enableAutoCommit && commitCharacters.IndexOf(ch) >= 0)
                || (commitByWhitespace && ch == ' ')
                || (commitByTab && ch == '\t');
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsWhitespaceSeparator(char ch)
        {
            // True for any character in noWhitespaceSeparator: punctuation, operators, tab,
            // newline and space. Letters, digits and underscore give false.
            return noWhitespaceSeparator.IndexOf(ch) >= 0;
        }

        /// <summary>
        /// Gets a value indicating whether the active Text Area has selection.
        /// </summary>
        public bool IsSelectionExists
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Any selection with a non-zero width or height counts, including one spread over
                // lines with zero width.
                var rect = host.Selection;
                return rect.Width != 0 || rect.Height != 0;
            }
        }

        /// <summary>
        /// Creates a new instance of the ContextHelper object.
        /// </summary>
        /// <returns>A new instance of the ContextHelper object.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual MemberListContextHelper CreateContextHelper()
        {
            // Virtual, so a derived controller can supply its own helper. The helper is created
            // once, lazily, through ContextHelper.
            return new MemberListContextHelper(this, NameConverter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SubscribeControllerEvents(bool subscribe)
        {
            var window = MemberListWindow;
            // The subscribe and unsubscribe branches must stay mirror images; a handler added
            // without its removal would stay attached to the provider, options and window after
            // Dispose.
            if (subscribe)
            {
                dataProvider.Changed += DataProvider_Changed;
                ServiceManager.Options.OptionsChanged += ZalbeLiaOptions_OptionsChanged;
                window.CheckedChanged += Window_CheckedChanged;
                window.FilterAsync += Window_FilterAsync;
                window.GetFirstChildAsync += Window_GetFirstChildAsync;
                window.GetNextItemAsync += Window_GetNextItemAsync;
            }
            else
            {
                dataProvider.Changed -= DataProvider_Changed;
                ServiceManager.Options.OptionsChanged -= ZalbeLiaOptions_OptionsChanged;
                window.CheckedChanged -= Window_CheckedChanged;
                window.FilterAsync -= Window_FilterAsync;
                window.GetFirstChildAsync -= Window_GetFirstChildAsync;
                window.GetNextItemAsync -= Window_GetNextItemAsync;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Rectangle GetDisplayRect()
        {
            // With a selection, the rectangle runs from the syntax context's display start to the
            // selection's bottom-right corner, so the whole selected range is covered. Otherwise
            // the base rectangle is used.
            if (currentContext != null && currentContext.SyntaxContext != null && IsSelectionExists)
            {
                var start = currentContext.SyntaxContext.DisplayStart;
                return Rectangle.FromLTRB(start.X, start.Y, host.Selection.Right, host.Selection.Bottom);
            }
            return base.GetDisplayRect();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateOptions()
        {
            // Only these five fields are refreshed. Other options, such as EnableAutoListMembers,
            // are read from Options at the moment they are used.
            commitByCharacters = Options.CommitByCharacters;
            commitByTab = Options.CommitByTab;
            commitByWhitespace = Options.CommitByWhitespace;
            enableAutoCommit = Options.EnableAutoCommit;
            breakOnCommitFullyTypedWord = Options.BreakOnCommitFullyTypedWord;
        }

        /// <summary>
        /// Accepts the specified item by generating code specified by the item.
        /// </summary>
        /// <param name="completionItem">The item to generate code by.</param>
        /// <param name="insertMode">The way the item was accepted.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Accept(ICompletionItem completionItem, InsertItemMode insertMode)
        {
            // A multi-word keyword item is replaced by its own completion item unless it was
            // picked manually, so typing or tab inserts the underlying item.
            var keywordItem = completionItem as MultiWordKeywordItem;
            if (keywordItem != null && insertMode != InsertItemMode.Manual)
                completionItem = keywordItem.GetCompletionItem();

            // Requires currentContext and its syntax context to be non-null. The span covered by
            // the syntax context is what the insertion will replace.
            var start = currentContext.SyntaxContext.Start;
            var end = currentContext.SyntaxContext.End;
            var eventArgs = new ItemInsertingEventArgs("ItemInserting", completionItem, start, end, insertMode);
            // Attaching the session makes OnItemInserting reformat the column session instead of
            // inserting the item. It is attached before HideWindow because OnWindowVisibleChanged
            // sets expectedDecl to null once the window becomes invisible.
            eventArgs.SetSession(expectedDecl);

            HideWindow();
            // The insertion runs as a hostManager event, so it comes back through
            // InnerPreviewEvent ("ItemInserting", claimed at 100 while a context exists) and
            // ProcessEvent.
            hostManager.DoEvent(eventArgs);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DoAutoFormatting(char charTyped)
        {
            // Reads the FormattingGeneral group each time this runs, so changes to it take effect
            // at once without UpdateOptions.
            var option = ServiceManager.Options.GetOptionGroup("FormattingGeneral");
            // Word formatting is declined when AutoFormatSingleWord is off. It is also declined
            // when FormatOnDelimiter is on and the typed character is a comma or semicolon
            // signifier.
            if (!option.GetValue<bool>("AutoFormatSingleWord") || (option.GetValue<bool>("FormatOnDelimiter") &&
                (Syntax().GetIsSignifier(charTyped, SignifierType.Comma) || Syntax().GetIsSignifier(charTyped, SignifierType.Semicolon))))
            {
                return false;
            }
            var caretPos = host.CaretPosition;
            // At column 0 there is no previous character to test, so the result is false.
            if (caretPos.X > 0)
            {
                // When this character would auto-commit a visible list item, formatting is
                // skipped.
                var isExpr = IsMenuContextAvailable() && IsAutoCommitWordStartChar(charTyped);
                // Further requires no selection, a separator character, and the Default text state
                // both at the caret and one column to its left. For example, typing ';' right
                // after "from" at column 10 checks the states at (10, y) and (9, y).
                return !IsSelectionExists && !isExpr && IsWhitespaceSeparator(charTyped) &&
                    host.GetStateByPosition(caretPos) == ZalbeLiaTextState.Default && host.GetStateByPosition(new Point(caretPos.X - 1, caretPos.Y)) == ZalbeLiaTextState.Default;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckForMenuShowing(char charTyped)
        {
            // Starts as true, so the else branch keeps formatting enabled unless
            // CheckForFilterChanging clears it.
            formattingEnabled = true;
            var window = MemberListWindow;
            var fragment = host.GetLine(host.CaretPosition.Y);
            // When the list is hidden and the caret sits just before a letter, formatting is
            // allowed only if the previous character exists and is not whitespace. For example, in
            // "selct" with the caret at column 3, fragment[3] is 'c' and fragment[2] is 'l', so
            // DoAutoFormatting decides.
            if (!window.Visible && host.CaretPosition.X < fragment.Length && char.IsLetter(fragment[host.CaretPosition.X]))
            {
                var prevCharIndex = host.CaretPosition.X - 1;
                formattingEnabled = prevCharIndex >= 0 && !char.IsWhiteSpace(fragment[prevCharIndex])
                    ? DoAutoFormatting(charTyped) : false;
            }
            else
            {
                // For a non-virtual window, a whitespace character may empty the filter, and
                // CheckForFilterChanging then hides the window.
                if (!window.IsVirtualMode() && char.IsWhiteSpace(charTyped))
                {
                    CheckForFilterChanging(fragment, false);
                }
            }
            return formattingEnabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckForFilterChanging(string fragment, bool isNotRelevantChar)
        {
            // Looks at the character just before the caret. The filter will be empty when the
            // caret is at column 0 or that character is whitespace.
            var symbolPos = host.CaretPosition.X - 1;
            bool filterWillBeEmpty = symbolPos < 0 || (symbolPos < fragment.Length && char.IsWhiteSpace(fragment[symbolPos]));
            if (filterWillBeEmpty)
            {
                // Stops the pending context update and disables formatting for the coming
                // CharTyped event.
                hostManager.StopUpdateContext(this);
                formattingEnabled = false;
            }

            // The window hides when the filter will be empty, or when the caller marks the
            // character as not relevant; the only call here passes false.
            if (filterWillBeEmpty || isNotRelevantChar)
            {
                HideWindow();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsManualCommitWordStartChar(char ch)
        {
            // The && binds tighter than ||, so the result is a tab while tab commit is off, or a
            // space while whitespace commit is off.
            return ch == '\t' && !commitByTab || ch == ' ' && !commitByWhitespace;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ShowMenuOnCharTyped(ZalbeLiaEventArgs args, bool isWindowVisible)
        {
            // Assumes a char-carrying event. Any other argument type makes the 'as' cast null, and
            // the dereference throws.
            var charTyped = ((args as ZalbeLiaEventArgs<char>).Data);
            // CheckForMenuShowing runs first and always, since it sets formattingEnabled. When it
            // is true, the event is claimed if an open list would commit or if word formatting
            // applies: 500 when the window is visible, 100 otherwise, and 0 to decline.
            var returnValue = CheckForMenuShowing(charTyped) && ((IsMenuContextAvailable() && IsAutoCommitWordStartChar(charTyped)) || DoAutoFormatting(charTyped))
                ? (isWindowVisible ? 500 : 100)
                : 0;
            return returnValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckAutocompleteFunctionParen(ICompletionItem completionItem)
        {
            // Code fragments never count. For other items the BreakOnCommitFullyTypedWord option
            // must be on.
            bool result = completionItem as ICodeFragment == null && breakOnCommitFullyTypedWord;
            if (result)
            {
                var memberListContext = currentContext != null ? currentContext.SyntaxContext as MemberListContext : null;
                // Also requires a member-list context whose filter equals the item text, ignoring
                // case. For example, filter "users" with item "Users" gives true, while filter
                // "use" gives false.
                result = memberListContext != null
                    && !string.IsNullOrEmpty(memberListContext.Filter)
                    && memberListContext.Filter.Equals(completionItem.Text, StringComparison.CurrentCultureIgnoreCase);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyCharPolicies()
        {
            // Walks backwards so that RemoveAt does not shift entries not yet visited. It drops
            // every policy whose stamped version differs from the current events chain version.
            if (charPolicies != null && charPolicies.Count > 0)
            {
                var version = hostManager.EventsChain.Version;
                for (var i = charPolicies.Count - 1; i >= 0; i--)
                {
                    if (charPolicies[i].Flags != version)
                    {
                        charPolicies.RemoveAt(i);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetCharPolicies(List<CompletionPolicy> list)
        {
            // Replaces the list outright; null clears all policies.
            charPolicies = list;
            if (charPolicies != null)
            {
                var caretPos = host.CaretPosition;
                var version = hostManager.EventsChain.Version;
                foreach (var policy in charPolicies)
                {
                    // Every policy gets the current caret and version. ApplyTempPolicies uses the
                    // location for MoveCaret, and ApplyCharPolicies uses the version to expire the
                    // policy.
                    policy.Location = caretPos;
                    policy.Flags = version;
                }
            }
        }

        #region Object Members

        /// <summary>
        /// Identifies this controller as the Active Member List feature to the host;
        /// OnContextUpdated asks for the context by this value.
        /// </summary>
        public override ZalbeLiaFeature Feature
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ZalbeLiaFeature.ActiveMemberList; }
        }

        public override IContextHelper ContextHelper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Built on first access only, and reused afterwards.
                if (contextHelper == null)
                {
                    contextHelper = CreateContextHelper();
                }
                return contextHelper;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
        {
            // Returns the priority with which this controller claims the event. Zero declines it,
            // and a case that breaks out of the switch falls through to the base.
            string eventId = eventArgs.EventId;
            switch (eventId)
            {
                default:
                    return base.InnerPreviewEvent(eventArgs);

                case "RefreshSuggestions":
                    // Claimed at 500 only while the window is visible; ProcessEvent then simply
                    // hides it.
                    if (Window.Visible)
                        return 500;
                    break;

                case "CaretPositionChanged":
                    // Declined while formatting is in progress, so caret moves caused by a format
                    // do not close the list; otherwise the base decides.
                    if (FormatInProgress)
                        return 0;
                    break;

                case "MemberList":
                case "CompleteWord":
                    // Declined in Renaming mode, so explicit list commands do nothing while
                    // renaming.
                    return hostManager.Mode == CompletionMode.Renaming ? 0 : 500;

                case "ItemInserting":
                    // Claimed only when a context exists, because insertion reads currentContext.
                    if (currentContext != null)
                        return 100;
                    return 0;

                case "ContextUpdated":
                case "TextChanged":
                    return 100;

                case "Tab":
                case "Enter":
                    // The base gets the first claim. Only when it declines is the key treated as a
                    // typed character.
                    int returnValue = base.InnerPreviewEvent(eventArgs);
                    if (returnValue != 0)
                        return returnValue;
                    return ShowMenuOnCharTyped(eventArgs, Window.Visible);

                case "CharTyping":
                    // Declined while formatting or when the host is read-only. The false argument
                    // means the event is claimed at 100 at most.
                    if (FormatInProgress || host.ReadOnly)
                        return 0;
                    return ShowMenuOnCharTyped(eventArgs, false);

                case "CharTyped":
                    // Claimed only when CheckForMenuShowing enabled formatting during the matching
                    // CharTyping.
                    if (FormatInProgress || !formattingEnabled)
                        return 0;
                    return 200;

                case "DeleteSymbols":
                    if (FormatInProgress)
                        return 0;
                    return 200;
            }
            return base.InnerPreviewEvent(eventArgs);
        }

        /// <summary>
        /// The characters that end a word for single-word formatting. The set includes tab, newline
        /// and space.
        /// </summary>
        private static readonly string noWhitespaceSeparator = ";.,:\'\"{}[]()?!@#$%^&*-+=|\\/<>\t\n ";
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
        {
            string eventId = eventArgs.EventId;
            switch (eventId)
            {
                default:
                    return base.ProcessEvent(eventArgs);

                case "RefreshSuggestions":
                    HideWindow();
                    return true;
                
                case "MemberList":
                    return OnForceMemberList(eventArgs);
                
                case "CompleteWord":
                    return OnCompleteWord(eventArgs);
                
                case "ItemInserting":
                    return OnItemInserting((ItemInsertingEventArgs)eventArgs);
                
                case "ContextUpdated":
                    return OnContextUpdated(eventArgs);
                
                case "TextChanged":
                    return OnTextChanged(eventArgs);
                
                case "Tab":
                case "Enter":
                    // The base preview is asked again. When it declines, the key goes through
                    // OnCharEvent with mainWindowIsVisible true, which lets any key accept the
                    // checked item once IsMenuContextAvailable holds.
                    return (base.InnerPreviewEvent(eventArgs) == 0
                        ? OnCharEvent((ZalbeLiaEventArgs<char>)eventArgs, true)
                        : base.ProcessEvent(eventArgs));

                case "CharTyping":
                    // Passing false means only auto-commit characters can accept the item, and
                    // only when the provider is not loading.
                    return OnCharEvent((ZalbeLiaEventArgs<char>)eventArgs, false);

                case "CharTyped":
                    return OnCharTyped((ZalbeLiaEventArgs<char>)eventArgs);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OnCompleteWord(ZalbeLiaEventArgs eventArgs)
        {
            IndentMemberList(ShowReason.CompleteWord);
            // Marked handled at once, although the list is built asynchronously after this
            // returns.
            eventArgs.Handled = true;
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OnForceMemberList(ZalbeLiaEventArgs eventArgs)
        {
            IndentMemberList(ShowReason.ForceListMembers);
            eventArgs.Handled = true;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ApplyTempPolicies(ZalbeLiaEventArgs<char> eventArgs)
        {
            if (charPolicies != null)
            {
                // Only the first policy whose key equals the typed character is used.
                int index = charPolicies.FindIndex(item => item.Key == eventArgs.Data);
                if (index >= 0)
                {
                    CompletionPolicy policy = charPolicies[index];
                    if (policy.Behavior == PolicyKind.CharPolicyMode.MoveCaret)
                    {
                        // MoveCaret places the caret one column past the stored location. A policy
                        // stamped at (10, 3) moves the caret to (11, 3), stepping over a closing
                        // character that is already there.
                        host.CaretPosition = policy.Location + new Size(1, 0);
                    }
                    charPolicies.RemoveAt(index);
                    // The policy is consumed whatever its behavior. The key stays unhandled only
                    // for PassThrough while other policies remain; PassThrough on the last policy
                    // is still handled.
                    eventArgs.Handled = policy.Behavior != PolicyKind.CharPolicyMode.PassThrough || charPolicies.Count == 0;
                }
            }
            return eventArgs.Handled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CommitCheckedToken(char charTyped, bool deferFormatting)
        {
            // Nothing happens unless single-word formatting applies to this character.
            if (!DoAutoFormatting(charTyped))
            {
                return false;
            }
            // Uses the caret recorded before the character was inserted, so the token found is the
            // word just finished.
            Point position = lastCaretPosition;
            SqlToken token = GetTokenAt(position);
            if (token == null)
            {
                return false;
            }
            int tokenType = ((Antlr.Runtime.Token)token).Type;
            // Whitespace, comments and other hidden tokens, as well as delimiters, are never
            // re-cased.
            if (Syntax().IsHidden(tokenType) || Syntax().IsDelimiter(tokenType))
            {
                return false;
            }
            // Formats at once when not deferring and the token is reserved or the source is not
            // dirty. Otherwise the token is queued, and when not deferring a parse is started to
            // flush the queue.
            if (!deferFormatting && (Syntax().IsReserved(tokenType) || !host.CodeSource.IsDirty))
            {
                FormatToken(token, position);
            }
            else
            {
                // When deferring, the queue waits for OnContextUpdated to flush it after the
                // context update that OnCharTyped started.
                temporalyFormattedTokens.Add(new PendingToken(position, token));
                if (!deferFormatting)
                {
                    ParseAndFormatPendingTokens();
                }
            }
            // True means a token was formatted or queued. OnCharTyped returns this to the host.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTablesForSmartCaseIfNecessary()
        {
            // Only tokens still found at their recorded position are formatted. IsTokenActual
            // compares token references, so a token replaced by a reparse is skipped.
            foreach (PendingToken pending in temporalyFormattedTokens.Where(IsTokenActual))
            {
                FormatToken(pending.GetToken(), pending.GetPosition());
            }
            // Clears stale entries too, so each queued token is tried once.
            temporalyFormattedTokens.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FormatToken(SqlToken token, Point position)
        {
            // The case option comes from the token kind. When formatting leaves the text
            // unchanged, nothing is edited.
            string formattedText = Formatter.FormatWord(((Antlr.Runtime.Token)token).Text, GetTextCaseOption(token));
            if (formattedText == ((Antlr.Runtime.Token)token).Text)
            {
                return;
            }
            Point caretPosition = host.CaretPosition;
            try
            {
                host.ReplaceText(token.TextSpan.Start, token.TextSpan.End, formattedText);
            }
            finally
            {
                // The caret is restored even when the replace throws, so re-casing a word does not
                // move it.
                host.CaretPosition = caretPosition;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void ParseAndFormatPendingTokens()
        {
            try
            {
                // This is async void: only UnableToParseException is swallowed, and then the queue
                // stays filled until the next flush from OnContextUpdated. Any other exception is
                // not observed by a caller.
                await host.CodeSource.ParseAsync();
                UpdateTablesForSmartCaseIfNecessary();
            }
            catch (UnableToParseException)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTextCaseOption(Devart.Shell.LanguageService.ICodeToken token)
        {
            // Uses RealType rather than Type. The checks run in order, data type then built-in
            // function then keyword, so the first match wins; any other token yields an empty
            // option name.
            int tokenType = ((SqlToken)token).RealType;
            if (Syntax().IsDataType(tokenType))
            {
                return "TextCase_DataType";
            }
            if (Syntax().IsFunction(tokenType, false))
            {
                return "TextCase_Builtin";
            }
            if (Syntax().IsKeyword(tokenType))
            {
                return "TextCase_Keyword";
            }
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SqlToken GetTokenAt(Point position)
        {
            string line = host.GetLine(position.Y);
            // Returns null when the line is missing or the position lies past its end.
            if (line == null || position.X > line.Length)
            {
                return null;
            }
            var token = GetPrevToken(position);
            // Rejects tokens without a span and tokens that span several lines.
            if (token == null || token.TextSpan == null || token.TextSpan.End.Y != token.TextSpan.Start.Y)
            {
                return null;
            }
            // The token must be non-empty and start before position.X. For example, in "select x"
            // at X = 6, "select" starts at 0 and 6 − 0 > 0, so it is returned.
            if (string.IsNullOrEmpty(token.Text) || position.X - token.TextSpan.Start.X <= 0)
            {
                return null;
            }
            return (SqlToken)token;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsTokenActual(PendingToken pending)
        {
            // Reference equality: the pending token counts as current only if the very same token
            // object is still found at its position.
            return pending.GetToken() == GetTokenAt(pending.GetPosition());
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OnCharEvent(ZalbeLiaEventArgs<char> eventArgs, bool mainWindowIsVisible)
        {
            // Recorded before anything else, because CommitCheckedToken reads it on the following
            // CharTyped event.
            lastCaretPosition = host.CaretPosition;
            // A matching character policy takes precedence and ends processing when it handles the
            // key.
            if (ApplyTempPolicies(eventArgs))
            {
                return true;
            }
            // Needs an acceptable menu context. With mainWindowIsVisible any key accepts;
            // otherwise only an auto-commit character does, and only when the provider is not
            // loading.
            bool result = IsMenuContextAvailable() && (mainWindowIsVisible || (!dataProvider.IsLoading && IsAutoCommitWordStartChar(eventArgs.Data)));
            if (result)
            {
                OnCharPreComplete(eventArgs);
            }
            return result;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCharPreComplete(ZalbeLiaEventArgs<char> eventArgs)
        {
            var mode = InsertItemMode.CharTyping;
            // A quote character records the closing quote kind on the context and is swallowed.
            // This needs the syntax context to be a MemberListContext, or the cast throws.
            var quoteKind = NameConverter.GetQuoteKind(eventArgs.Data);
            if (quoteKind != QuoteKind.None)
            {
                eventArgs.Handled = true;
                ((MemberListContext)currentContext.SyntaxContext).EndQuote = quoteKind;
            }
            else
            {
                // Tab switches the mode to Tab and is swallowed. Other characters stay unhandled
                // in CharTyping mode, so they are still typed after the item is inserted.
                if (eventArgs.Data == '\t')
                {
                    mode = InsertItemMode.Tab;
                    eventArgs.Handled = true;
                }
            }
            Accept(MemberListWindow.CheckedItem(), mode);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OnCharTyped(ZalbeLiaEventArgs<char> eventArgs)
        {
            var wasVisible = Window.Visible;
            var charTyped = eventArgs.Data;
            bool needBeginUpdate = false;
            if (wasVisible)
            {
                // With a visible list, a session holding columns closes the list and stops context
                // updating.
                if (IsTemporalEnterEnabled())
                {
                    HideWindow();
                    hostManager.StopUpdateContext(this);
                }
                else if (hostManager.TryEnlargeContext(this, CurrentCaretPosition, out currentContext))
                {
                    HideWindow();
                    
                    if (IsAutoListChar(charTyped))
                    {
                        hostManager.StartUpdateContext(this, CurrentCaretPosition);
                        needBeginUpdate = true;
                    }
                }
                else
                {
                    IndentMemberListCore(ShowReason.ListMembers);
                }
            }
            else
            {
                // When the list is hidden, an auto-list character starts a context update, except
                // a tab with a non-empty selection. Any other character may reset the context.
                if (IsAutoListChar(charTyped) && (charTyped != '\t' || host.Selection.IsEmpty))
                {
                    hostManager.StartUpdateContext(this, CurrentCaretPosition);
                    needBeginUpdate = true;
                }
                else
                {
                    ResetContext(NeedResetContext(charTyped));
                }
            }
            // Returns true when a token was committed or the list was open, so a keystroke seen by
            // a visible list counts as processed.
            return CommitCheckedToken(eventArgs.Data, needBeginUpdate) || wasVisible;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool NeedResetContext(char typedChar)
        {
            // Without a member-list context the context is always reset.
            var context = currentContext != null ? currentContext.SyntaxContext as IMemberListContext : null;
            if (context == null)
            {
                return true;
            }
            bool filterIsEmpty = string.IsNullOrEmpty(context.Filter);

            // The context is kept when a start quote was typed, or when the filter is empty and
            // the character starts a literal.
            if (context.IsStartQuoteTyped || (filterIsEmpty && hostManager.LanguageService.SyntaxSchema.GetIsSignifier(typedChar, SignifierType.LiteralStart)))
            {
                return false;
            }
            // Otherwise it is reset when the filter is empty or the character is not a parameter
            // placeholder. For example, filter "ab" followed by a placeholder character keeps the
            // context.
            return filterIsEmpty || !hostManager.LanguageService.SyntaxSchema.GetIsSignifier(typedChar, SignifierType.ParameterPlaceholder);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool OnDeleteSymbols(ZalbeLiaEventArgs eventArgs)
        {
            if (!Window.Visible)
            {
                return base.OnDeleteSymbols(eventArgs);
            }
            // While a session is autocommitting, deletion leaves the list alone. A session without
            // autocommit closes the list; with no session the context is updated.
            if (!IsTemporalAutocommitEnabled())
            {
                if (expectedDecl != null)
                {
                    HideWindowAndResetContext();
                }
                else
                {
                    UpdateContext(eventArgs);
                }
            }
            // A visible list always claims the deletion.
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void UpdateContext(ZalbeLiaEventArgs eventArgs)
        {
            bool refreshList;
            ZalbeLiaEventArgs<Size> sizeInfo = eventArgs as ZalbeLiaEventArgs<Size>;
            // A one-column deletion on a single line (Size 1×0) uses the synchronous
            // TryCompressContext. Success there leaves refreshList false, which hides the list.
            if (sizeInfo != null && sizeInfo.Data.Height == 0 && sizeInfo.Data.Width == 1)
            {
                refreshList = !hostManager.TryCompressContext(this, CurrentCaretPosition, out currentContext);
            }
            else
            {
                try
                {
                    // Any other deletion re-queries the context asynchronously. The list is
                    // refreshed only when the context did not change.
                    UpdateContextResult result = await hostManager.UpdateContextAsync(this, CurrentCaretPosition);
                    currentContext = result.Context;
                    refreshList = !result.ContextChanged;
                }
                catch (UnableToParseException)
                {
                    // A parse failure closes the list and drops the context.
                    HideWindowAndResetContext();
                    return;
                }
            }
            if (!refreshList)
            {
                HideWindowAndResetContext();
            }
            else
            {
                // A refresh without full reset, so CreateMemberList re-filters when its cache is
                // still valid.
                CreateMemberList(false);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HideWindowAndResetContext()
        {
            HideWindow();
            // ResetContext(true) comes from the base class; it is always paired with hiding here.
            ResetContext(true);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private GenerationSettings GetGenerationSettings(ItemInsertingEventArgs itemInsertingEventArgs, ZalbeLiaEventArgs parentEvent)
        {
            if (currentContext == null)
            {
                // Throws ArgumentNullException when there is no context. The text passed is used
                // as the exception's parameter name.
                throw new ArgumentNullException("CurrentContext can't be null");
            }
            var generationSettings = new GenerationSettings();
            CreateGeneralGenerationSettings(generationSettings, itemInsertingEventArgs.GetInsertMode(), itemInsertingEventArgs.GetItem(), parentEvent);
            return generationSettings;
        }

        /// <summary>
        /// Creates base of generation settings for memberlist and showparameterinfo.
        /// </summary>
        /// <param name="settings">Settings, that are changed by function.</param>
        /// <param name="insertItemMode">Insert mode.</param>
        /// <param name="parentEvent">Parent event.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void CreateGeneralGenerationSettings(GenerationSettings settings, InsertItemMode insertItemMode, ICompletionItem completionItem, ZalbeLiaEventArgs parentEvent)
        {
            // These keys are what the generator reads. The code reads currentContext and its
            // Environment without null checks, so callers must ensure they exist.
            settings["SyntaxContext"] = currentContext.SyntaxContext;
            settings["CodeContext"] = currentContext.CodeContext;
            settings["Environment"] = currentContext.Environment;
            settings["LocalOwners"] = scope;
            settings["DefaultOwners"] = currentContext.Environment.GetDefaultOwners(currentContext.Position);

            // The syntax context must implement IMemberListContext, or the cast throws.
            var context = (IMemberListContext)currentContext.SyntaxContext;
            ICodeContext codeContext = currentContext.CodeContext;
            // FullName is true when the syntax context has no search criteria.
            settings["FullName"] = ((ISyntaxContext)context).SearchCriteria == null || ((ISyntaxContext)context).SearchCriteria.Count == 0;
            settings["ValidateTableVariable"] = IsAutoCommitTypeContext(currentContext, "ValidateTableVariable");
            settings["AvaliableTypes"] = ZalbeLiaExtensionUtils.GetAvaliableTypes(codeContext);
            settings["InsertMode"] = insertItemMode;

            // CharData is present only when the item was accepted by a typed character.
            if (parentEvent != null && parentEvent.EventId == "CharTyping")
            {
                settings["CharData"] = ((ZalbeLiaEventArgs<char>)parentEvent).Data;
            }

            // An alias is generated in table-source contexts, except for CompleteWord.
            settings["GenerateAlias"] = insertItemMode != InsertItemMode.CompleteWord && (currentContext.CodeContext is TableSourceContext);
            settings["GenerateAsClause"] = true;
            settings["ForceQuote"] = ZalbeLiaExtensionUtils.NeedForceQuote(context);
            settings["QuotesKind"] = ZalbeLiaExtensionUtils.GetQuotesKind(context);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AccestItemInsertingCore(ItemInsertingEventArgs itemInsertedEventArgs, InsertItemEventArgs itemInsertingEventArgs)
        {
            var item = itemInsertedEventArgs.GetItem();
            ZalbeLiaEventArgs parentEvent = hostManager.EventsChain.GetParentEvent();
            // Settings are built first, then the declaration is resolved so that table-source or
            // routine members can load, and only then is the text generated.
            GenerationSettings settings = GetGenerationSettings(itemInsertedEventArgs, parentEvent);
            ResolveDeclaration(item as IDeclaration);
            CompletionResult result = generator.Generate(item, settings);

            Point textBegin = currentContext.SyntaxContext.DisplayStart;
            Point textEnd = currentContext.SyntaxContext.End;
            // When the syntax context spans several lines, the end is pulled back to its Position
            // so that later lines are not replaced.
            if (textEnd.Y != textBegin.Y)
            {
                textEnd = currentContext.SyntaxContext.Position;
            }
            // A selection overrides the end; Location + Size gives its bottom-right corner.
            if (IsSelectionExists)
            {
                textEnd = host.Selection.Location + host.Selection.Size;
            }
            try
            {
                ReplaceText(textBegin, textEnd, result);

                RoutineCallResult rcR = result as RoutineCallResult;
                // Only routine-call results carry policies; every other result clears them.
                ResetCharPolicies(rcR != null ? rcR.Policies : null);
                if (rcR != null)
                {
                    if (rcR.ShowParameters)
                    {
                        hostManager.DoEvent(new ZalbeLiaEventArgs("ParameterInfo"));
                    }
                    // CancelInput marks the parent event handled, so a character that triggered
                    // the insertion is not also typed.
                    if (rcR.CancelInput && parentEvent != null)
                    {
                        parentEvent.Handled = true;
                    }
                }
            }
            catch (ArgumentException ex)
            {
                // Only "Invalid offset" errors are rewrapped. The new message adds the item type,
                // declaration type, code context type and item text, and keeps the original as
                // inner exception; other errors are rethrown unchanged.
                if (ex.Message.StartsWith("Invalid offset"))
                {
                    string msg = string.Format(CultureInfo.CurrentCulture, "{0}\r\nInserting item ({1})", ex.Message, item.GetType().FullName);
                    var declaration = item as IDeclaration;
                    if (declaration != null)
                    {
                        msg = msg + "\r\nDeclaration: " + container.Resolve<IDeclarationRenderer>().GetTypeString(declaration.Type, false);
                    }
                    if (currentContext != null && currentContext.CodeContext != null)
                    {
                        msg = msg + "\r\nCurrent context: " + currentContext.CodeContext.GetType().FullName;
                    }
                    msg = msg + "\r\nText: " + item.Text;
                    throw new ArgumentException(msg, ex);
                }
                throw;
            }
            // A line break is requested only for manual acceptance of a fully typed word.
            // WithCharTyped marks acceptance by typing.
            itemInsertingEventArgs.WithLineBreak = itemInsertedEventArgs.GetInsertMode() == InsertItemMode.Manual && CheckAutocompleteFunctionParen(itemInsertedEventArgs.GetItem());
            itemInsertingEventArgs.WithCharTyped = itemInsertedEventArgs.GetInsertMode() == InsertItemMode.CharTyping;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsNeedExpandTableSourceMembers(ICompletionItem item)
        {
            var declaration = item as IDeclaration;
            // True for declarations with TableSourceMembers bits whose parent is missing or is not
            // an UnnamedQuery.
            return declaration != null && ((declaration.Type & DeclarationType.TableSourceMembers) != DeclarationType.None
                && (declaration.Parent == null || declaration.Parent.Type != DeclarationType.UnnamedQuery));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OnItemInserting(ItemInsertingEventArgs eventArgs)
        {
            // A request carrying a session reformats the built columns. Otherwise the single item
            // is inserted. The result is false either way.
            if (eventArgs.HasSession())
            {
                FormatCompletionSession(eventArgs.GetSession());
            }
            else
            {
                InsertItem(eventArgs);
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InsertItem(ItemInsertingEventArgs eventArgs)
        {
            InsertItemEventArgs itemInsertingEventArgs = new InsertItemEventArgs("ItemInserted", eventArgs.GetItem(), currentContext);
            // In a check-column context, a table-source member is written through a column
            // builder. The session may be null here, in which case GenerateShowDeclaration creates
            // a temporary builder.
            if (IsMultipleSelectList(eventArgs.GetItem()))
            {
                GenerateShowDeclaration(eventArgs.GetSession(), (Declaration)eventArgs.GetItem(), true);
            }
            else
            {
                AccestItemInsertingCore(eventArgs, itemInsertingEventArgs);
            }
            // ItemInserted is raised on both paths, but WithLineBreak and WithCharTyped are set
            // only by AccestItemInsertingCore.
            hostManager.DoEvent(itemInsertingEventArgs);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsMultipleSelectList(ICompletionItem item)
        {
            // Reads currentContext without a null check. This path is reached only after
            // InnerPreviewEvent claimed ItemInserting, which needs a context.
            if (ZalbeLiaExtensionUtils.GetFlag(currentContext.CodeContext, "AllowCheckColumns")
                || ZalbeLiaExtensionUtils.GetFlag(currentContext.CodeContext, "AllowCheckGroupedColumnsOnly"))
            {
                if (scope == null || !scope.HasScopeOwners)
                {
                    if (IsNeedExpandTableSourceMembers(item))
                    {
                        // Multiple selection applies only with no local scope owners, an
                        // expandable member and no search criteria.
                        return currentContext.SyntaxContext.SearchCriteria.Count == 0;
                    }
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FormatCompletionSession(ColumnCompletionBuilder builder)
        {
            Point start = builder.TextSpan.Start;
            Point end = builder.TextSpan.End;
            string text = null;
            string formattedText = null;
            // The caret is saved as an offset, so it can be shifted by the change in text length
            // afterwards.
            int caretOffset = host.LineColumnToOffset(host.CaretPosition);
            if (builder.HasSources())
            {
                // With sources, the text is formatted from the statement start to the builder's
                // end as whole text.
                start = currentContext.StatementSpan.Start;
                text = host.GetTextInRange(start, end);
                formattedText = Formatter.FormatText(text);
            }
            else
            {
                // Without sources, only the builder span is formatted, as a Fragment starting at
                // the column index of its start.
                var formatterSettings = new CodeFormatterSettings(StartParseRule.Fragment);
                formatterSettings.SetStartPosition(Point.Empty, ZalbeLiaExtensionUtils.CalcColumnIndex(host, start));
                text = host.GetTextInRange(start, end);
                formattedText = Formatter.FormatText(text, (IOptionGroup)null, formatterSettings);
            }
            ReplaceText(start, end, formattedText, formattedText.Length, false);
            // Shifts the caret by the length difference. For example, offset 120 with text of 30
            // characters formatted to 34 gives 124.
            host.CaretPosition = host.OffsetToLineColumn(caretOffset + (formattedText.Length - text.Length));
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OnContextUpdated(ZalbeLiaEventArgs eventArgs)
        {
            // The context for this feature replaces the current one before anything else is
            // checked.
            currentContext = ((ContextUpdatedEventArgs)eventArgs).GetContext(Feature);
            // This local named scope shadows the field scope; the field is not changed here.
            ISyntaxContext scope = null;
            if (host.IsActive && currentContext.CodeContext != null && !currentContext.CodeContext.IsEmpty)
            {
                scope = currentContext.SyntaxContext;
                // The list is shown only while the host is active, the code context is not empty,
                // and TextSpan.Contains returns 0 for the caret.
                if (scope != null && new TextSpan(scope.Start, scope.End).Contains(host.CaretPosition) == 0)
                {
                    IndentMemberListCore(ShowReason.ListMembers);
                }
            }
            // Deferred tokens are flushed on every context update, whether or not the list was
            // shown.
            UpdateTablesForSmartCaseIfNecessary();
            return false;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool OnTextChanged(ZalbeLiaEventArgs eventArgs)
        {
            // Text changes only expire stale character policies.
            ApplyCharPolicies();
            return false;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool OnUserAction(ZalbeLiaEventArgs eventArgs)
        {
            ApplyCharPolicies();
            // Clears deferred checks, so a later provider change does not re-apply a check the
            // user has moved past.
            updatedItems.Clear();
            return base.OnUserAction(eventArgs);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool OnEnterMenu(ZalbeLiaEventArgs eventArgs)
        {
            // Entering or leaving the menu, Escape and losing focus all expire stale policies and
            // then defer to the base.
            ApplyCharPolicies();
            return base.OnEnterMenu(eventArgs);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool OnExitMenu(ZalbeLiaEventArgs eventArgs)
        {
            ApplyCharPolicies();
            return base.OnExitMenu(eventArgs);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool OnEscape(ZalbeLiaEventArgs eventArgs)
        {
            ApplyCharPolicies();
            return base.OnEscape(eventArgs);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool OnLostFocus(ZalbeLiaEventArgs eventArgs)
        {
            ApplyCharPolicies();
            return base.OnLostFocus(eventArgs);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
        {
            // The base handles the move first. The list then hides when the caret leaves the
            // syntax context, unless a session is autocommitting.
            base.OnCaretPositionChanged(args);
            var window = Window;
            if (window.Visible && !IsTemporalAutocommitEnabled())
            {
                // Dereferences SyntaxContext when currentContext is set, so a context without one
                // would throw here.
                if (currentContext == null || !currentContext.SyntaxContext.Contains(CurrentCaretPosition))
                {
                    HideWindow();
                }
            }
            ApplyCharPolicies();
            return false;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void IndentMemberList(ShowReason reason)
        {
            // Calls ValidateLaysense when the product info implements ILaysenseInfo, before any
            // context work.
            var laysenseInfo = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
            if (laysenseInfo != null)
            {
                laysenseInfo.ValidateLaysense(0);
            }
            try
            {
                // This is async void: only parse failures are caught, and they hide the window.
                currentContext = (await hostManager.UpdateContextAsync(this, CurrentCaretPosition)).Context;
                if (currentContext != null)
                {
                    // When host.ExpandLine at the display start returns true, the context is
                    // fetched again, because the earlier one was computed before that call.
                    if (currentContext.SyntaxContext != null && host.ExpandLine(currentContext.SyntaxContext.DisplayStart.Y, currentContext.SyntaxContext.DisplayStart.X))
                    {
                        currentContext = (await hostManager.UpdateContextAsync(this, CurrentCaretPosition)).Context;
                    }
                    IndentMemberListCore(reason);
                }
            }
            catch (UnableToParseException)
            {
                HideWindow();
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IndentMemberListCore(ShowReason reason)
        {
            // The window is shown only when CreateMemberList reports something to show and did not
            // auto-commit.
            if (CreateMemberList(reason, false))
            {
                ShowWindow(GetDisplayRect(), PositionType.TextRelative);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateMemberList(bool fullReset)
        {
            return CreateMemberList(ShowReason.ListMembers, fullReset);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CreateMemberList(ShowReason reason, bool fullReset)
        {
            // Row paths are dropped because the rows may be rebuilt below.
            customDeclarations.Clear();
            var context = currentContext.SyntaxContext as IMemberListContext;
            var codeCtx = currentContext.CodeContext;
            // A missing code context gives false and leaves the window as it was.
            if (codeCtx == null)
                return false;
            var window = MemberListWindow;
            bool unsupported = !ZalbeLiaExtensionUtils.GetFlag(codeCtx, "Supported");
            window.SetUnsupported(unsupported);
            if (unsupported)
            {
                window.ClearItems();
                // An unsupported context clears the list. It is still shown, empty, for explicit
                // requests, since only ListMembers returns false.
                return reason != ShowReason.ListMembers;
            }
            // Rebuilds when forced, when the window has no items, or when the provider cache is
            // stale. Otherwise only the filter is reapplied.
            if (fullReset || !window.HasItems() || !dataProvider.IsCacheActual(environment, context, codeCtx))
            {
                var objects = dataProvider.GetList(currentContext, hostManager.Mode == CompletionMode.Default, out scope);
                var viewKind = GetListViewKind(currentContext, scope);
                window.BuildHierarchicalItems(objects, context.Filter, dataProvider.IsLoading, viewKind);
            }
            else
            {
                window.UpdateCheckItems(context.Filter);
            }

            // An automatic commit has already hidden the window, so nothing is to be shown.
            if (TryCommit(reason))
            {
                return false;
            }
            // The list is shown for explicit requests, when it has items, or while loading; in the
            // last case DataProvider_Changed fills it later.
            return reason == ShowReason.ForceListMembers || reason == ShowReason.CompleteWord || window.ItemsCount() > 0 || dataProvider.IsLoading;
        }

        /// <summary>
        /// Find the item corresponding to the filter.
        /// If it is the only item in the list it will be accepted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryCommit(ShowReason reason)
        {
            // CompleteWord accepts at once when the filter is non-empty, exactly one item remains,
            // the window is in virtual mode and nothing is selected. For example, "emp" matching
            // only "employees" inserts it without showing the list.
            var context = currentContext.SyntaxContext as IMemberListContext;
            var window = MemberListWindow;
            bool canAcceptCompleteWord = reason == ShowReason.CompleteWord
                && context != null && !string.IsNullOrEmpty(context.Filter)
                && window.FilteredItemsCount() == 1 && window.IsVirtualMode()
                && !IsSelectionExists;
            if (canAcceptCompleteWord)
            {
                Accept(window.CheckedItem(), InsertItemMode.CompleteWord);
            }
            return canAcceptCompleteWord;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsAutoCommitTypeContext(EntireContext ctx, string flagName)
        {
            // Null-safe wrapper: a missing context reads as false.
            if (ctx == null)
            {
                return false;
            }
            return ZalbeLiaExtensionUtils.GetFlag(ctx.CodeContext, flagName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ListViewKind GetListViewKind(EntireContext currentContext, LocalOwners scope)
        {
            IMemberListContext context = currentContext.SyntaxContext as IMemberListContext;
            // Flat is the default. Check and expanded views are chosen only when there are no
            // search criteria.
            ListViewKind viewKind = ListViewKind.FlatView;
            if (((ISyntaxContext)context).SearchCriteria.Count == 0)
            {
                if (ZalbeLiaExtensionUtils.GetFlag(currentContext.CodeContext, "AllowCheckColumns"))
                {
                    // Checkable columns expand by table when the scope has owners.
                    viewKind = (scope != null && scope.HasScopeOwners) ? ListViewKind.SimpleExpandedCheckView : ListViewKind.SimpleCheckView;
                }
                else if (ZalbeLiaExtensionUtils.GetFlag(currentContext.CodeContext, "AllowCheckGroupedColumnsOnly"))
                {
                    viewKind = ListViewKind.SimpleCheckView;
                }
                else if (scope != null && scope.HasScopeOwners && ZalbeLiaExtensionUtils.GetFlag(currentContext.CodeContext, "GroupColumnsByTables"))
                {
                    viewKind = ListViewKind.ExpandedView;
                }
            }
            // In SELECT statements the check views become hierarchical. For example,
            // AllowCheckColumns with owners gives SimpleExpandedCheckView, which becomes
            // CheckExpandedView.
            if (IsAutoCommitTypeContext(currentContext, "IsSelectStatement"))
            {
                if (viewKind == ListViewKind.SimpleCheckView)
                {
                    return ListViewKind.CheckHierarchicalView;
                }
                if (viewKind == ListViewKind.SimpleExpandedCheckView)
                {
                    return ListViewKind.CheckExpandedView;
                }
            }
            return viewKind;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_FilterAsync(object sender, FilterEventArgs e)
        {
            if (currentContext == null)
            {
                return;
            }
            var context = currentContext.SyntaxContext as IMemberListContext;
            var codeContext = currentContext.CodeContext;
            if (context == null || codeContext == null)
            {
                return;
            }
            if (e.ActivateSelection && e.SelectedIndex >= 0)
            {
                // The window's wish to activate its selected row can only be vetoed here, never
                // granted.
                e.ActivateSelection = CanActivateSelection(e.FilteredRows[e.SelectedIndex].Item as ICompletionItem, codeContext, context);
            }
            // In clause-complete contexts with an empty filter, a join condition in the first row
            // is selected.
            if (ZalbeLiaExtensionUtils.GetFlag(codeContext, "SupportsClauseComplete") && e.FilteredRows.Count > 0 && string.IsNullOrEmpty(e.NewFilter))
            {
                var declaration = e.FilteredRows[0].Item as IDeclaration;
                if (declaration != null && declaration.Type == DeclarationType.JoinCondition)
                {
                    e.SelectedIndex = 0;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CanActivateSelection(ICompletionItem item, ICodeContext codeContext, IMemberListContext context)
        {
            // Activation is refused when a declaration is expected and the option to select items
            // is off, when the context forbids auto-commit, when the filter is empty, or while
            // loading.
            if ((ZalbeLiaExtensionUtils.GetFlag(codeContext, "DeclarationExpected") && !Options.SelectItemsWhenUserInputExpected)
                || !context.CanAutoCommit || string.IsNullOrEmpty(context.Filter) || dataProvider.IsLoading)
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_GetFirstChildAsync(object sender, TreeCancelEventArgs e)
        {
            IDeclaration dd = e.Item as IDeclaration;
            if (dd != null)
            {
                // The row path is stored so that DataProvider_Changed can reload these children
                // when the declaration's members arrive; resolving starts that load.
                customDeclarations[dd] = e.RowPath;
                ResolveDeclaration(dd);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_GetNextItemAsync(object sender, TreeCancelEventArgs e)
        {
            IDeclaration dd = e.Item as IDeclaration;
            if (dd != null)
            {
                // Once the window moves past the item, its row is no longer tracked for reloads.
                customDeclarations.Remove(dd);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the declaration changes shold be processed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool NeedUpdateMemberList(DeclarationUpdateInfo info)
        {
            // Only structure changes that come from parsing force a full rebuild of the list.
            return info.Reason == DeclarationUpdateReason.Parsing && info.ContentType == DeclarationContentType.Structure;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DataProvider_Changed(object sender, ProviderChangedEventArgs e)
        {
            // Provider changes are ignored while the list is hidden.
            if (!Window.Visible)
            {
                return;
            }

            bool hintUpdateItem = false;
            if (e.UpdatedDeclarations != null && currentContext != null)
            {
                bool memberListUpdate = false;

                string database;
                currentContext.Environment.GetDefaultOwners(currentContext.Position).TryGetValue(DeclarationType.Database, out database);
                foreach (DeclarationUpdateInfo item in e.UpdatedDeclarations)
                {
                    // Comment-only updates neither reload rows nor refresh the hint.
                    if (item.ContentType != DeclarationContentType.Comment)
                    {
                        var dd = item.Declaration;
                        TreePath rowPath;
                        if (customDeclarations.TryGetValue(dd, out rowPath))
                        {
                            MemberListWindow.GetChildrenAsync(rowPath);
                        }
                        memberListUpdate |= NeedUpdateMemberList(item);
                        if (!hintUpdateItem)
                        {
                            // The hint is refreshed when the updated declaration is the hint item
                            // or the declaration a hint reference points to.
                            hintUpdateItem = dd == hintItem;
                            if (!hintUpdateItem)
                            {
                                var afpRef = hintItem as IDeclarationReference;
                                if (afpRef != null)
                                {
                                    hintUpdateItem = dd == afpRef.ReferencedDeclaration;
                                }
                            }
                        }
                    }
                }
                // A full reset happens only when some update needs it. Otherwise CreateMemberList
                // checks its cache.
                CreateMemberList(memberListUpdate);
            }
            else if (e.AddedScope != null)
            {
                // A newly added scope always forces a full rebuild.
                CreateMemberList(true);
            }

            if (hintUpdateItem)
            {
                ShowHint();
            }

            foreach (var evt in updatedItems)
            {
                // Checks deferred in Window_CheckedChanged are replayed once their declaration
                // appears among the updates.
                if (e.UpdatedDeclarations != null && e.UpdatedDeclarations.FirstOrDefault(s => s.Declaration == evt.Key) != null)
                {
                    ExtendCheckedTokens(evt.Value);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExtendCheckedTokens(ItemCheckedEventArgs e)
        {
            // The work is passed to SytaTorUtils.DoOnce together with isShowDeclarationGenerated.
            SytaTorUtils.DoOnce(ref isShowDeclarationGenerated, delegate
            {
                var declarationReference = e.Item as IDeclarationReference;
                // A reference with a target is replaced by that target; otherwise the item itself
                // must be a Declaration.
                var decl = (declarationReference != null && declarationReference.ReferencedDeclaration != null)
                    ? declarationReference.ReferencedDeclaration as Declaration
                    : e.Item as Declaration;
                EnsureExpectedDeclarationExists();
                var window = MemberListWindow;
                // In hierarchical and expanded views the checked row is expanded.
                if (window.GetViewKind() == ListViewKind.CheckHierarchicalView || window.GetViewKind() == ListViewKind.ExpandedView || window.GetViewKind() == ListViewKind.CheckExpandedView)
                {
                    window.ExpandItem(e.InternalIndex);
                }
                // Members of a table source are added to or removed from the session one at a
                // time. For other items, every checked item under the row is added or removed
                // together, and nothing happens when none are checked.
                if ((decl.Type & DeclarationType.TableSourceMembers) != DeclarationType.None)
                {
                    GenerateShowDeclaration(expectedDecl, decl, e.IsChecked);
                }
                else
                {
                    var items = window.GetCheckedItems(e.InternalIndex, e.CheckState);
                    if (items.Count == 0)
                    {
                        return;
                    }
                    var declItems = Wintellect.PowerCollections.Algorithms.TypedAs<Declaration>((IList)items);
                    InnerGenerateStarResult(expectedDecl, declItems, e.IsChecked);
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ZalbeLiaOptions_OptionsChanged(object sender, OptionsChangedEventArgs e)
        {
            // The hint is cleared on any options change. For this controller's own group, the
            // cached options reload and the context is dropped, so the next use fetches a fresh
            // one.
            OptionsHelper.ClearHint();
            if (e.OptionGroup == Options)
            {
                UpdateOptions();
                currentContext = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnTextOptionsChanged()
        {
            // Text options apply to both the list window and the hint window.
            MemberListWindow.ApplyTextOptions();
            HintControl.ApplyVisualStyle();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnCompletionAccepted(object sender, ZalbeLiaEventArgs<ICompletionItem> e)
        {
            // Enter on a fully typed word is left unhandled, matching the WithLineBreak flag set
            // on insertion.
            e.Handled = e.EventId != "Enter" || !CheckAutocompleteFunctionParen(e.Data);
            Accept(e.Data, InsertItemMode.Manual);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnWindowVisibleChanged(object sender, EventArgs e)
        {
            base.OnWindowVisibleChanged(sender, e);
            if (!Window.Visible)
            {
                // Hiding ends the session: the provider is cleared, the column builder dropped and
                // deferred checks forgotten.
                dataProvider.Clear();
                expectedDecl = null;
                updatedItems.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ShowHint()
        {
            var declaration = MemberListWindow.CheckedItem() as IDeclaration;
            // The hint waits while members are still loading; DataProvider_Changed calls ShowHint
            // again when the hint item is updated.
            if (ResolveDeclaration(declaration))
            {
                base.ShowHint();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool OnScrollHost(ZalbeLiaEventArgs eventArgs)
        {
            // Scrolling is not passed to the base while a session is autocommitting.
            return !IsTemporalAutocommitEnabled() && base.OnScrollHost(eventArgs);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool OnSelectionChanged(ZalbeLiaEventArgs eventArgs)
        {
            // Selection changes are ignored during an autocommitting session.
            if (IsTemporalAutocommitEnabled())
            {
                return false;
            }
            return base.OnSelectionChanged(eventArgs);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EnsureExpectedDeclarationExists()
        {
            if (expectedDecl == null)
            {
                // The session is created once per window showing. With a selection, the selected
                // range becomes the span that the session replaces.
                expectedDecl = new ColumnCompletionBuilder(generator, currentContext, scope);
                if (IsSelectionExists)
                {
                    expectedDecl.TextSpan = TextSpan.FromRectangle(host.Selection);
                }
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GenerateShowDeclaration(ColumnCompletionBuilder e, Declaration decl, bool add)
        {
            if (e == null)
            {
                // Without a session, a temporary builder writes just this one column.
                e = new ColumnCompletionBuilder(generator, currentContext, scope);
            }
            CompletionResult newResult = add ? e.AddColumnAndGetResult(decl) : e.RemoveColumnAndGetResult(decl);
            // The replaced range is stored back on the builder, so the next add or remove rewrites
            // the same text.
            e.TextSpan = ReplaceText(e.TextSpan, newResult, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InnerGenerateStarResult(ColumnCompletionBuilder e, IList<Declaration> decls, bool selected)
        {
            // Adds or removes a batch of columns together, then rewrites the builder's span in the
            // same way.
            CompletionResult newResult = selected ? e.AddColumns(decls) : e.RemoveColumns(decls);
            e.TextSpan = ReplaceText(e.TextSpan, newResult, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Window_CheckedChanged(object sender, ItemCheckedEventArgs e)
        {
            if (e.IsChecked)
            {
                // Checking freezes the window's horizontal position.
                layoutManager.SetFreezeMode(Window, FreezeMode.FreezeX);
            }
            var declarationReference = e.Item as IDeclarationReference;
            var dd = (declarationReference != null && declarationReference.ReferencedDeclaration != null)
                ? declarationReference.ReferencedDeclaration
                : e.Item as IDeclaration;
            // Only table sources and their members take part. A reference is replaced by its
            // target first.
            if ((dd.Type & tableSourceItemsExpaned) != DeclarationType.None)
            {
                if (e.IsChecked && (dd.Type & DeclarationType.TableSource) != DeclarationType.None)
                {
                    // Checking a table source puts a show declaration for it at the front of the
                    // window's list.
                    MemberListWindow.PrependTableShowDeclaration(e.InternalIndex);
                }
                // Members of a table source can be written out at once. A table source itself is
                // written only when ResolveDeclaration reports that its members are already
                // loaded, which it does by returning true.
                if ((dd.Type & DeclarationType.TableSourceMembers) != DeclarationType.None || ResolveDeclaration(dd))
                {
                    ExtendCheckedTokens(e);
                }
                else
                {
                    // The check is kept until DataProvider_Changed reports that this declaration
                    // has loaded.
                    updatedItems[dd] = e;
                }
            }
            if (!IsTemporalEnterEnabled())
            {
                // The freeze is lifted unless the session already has columns.
                layoutManager.SetFreezeMode(Window, FreezeMode.None);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
            // The base is disposed first; the controller's own handlers are removed afterwards.
            base.Dispose();
            SubscribeControllerEvents(false);
        }
        #endregion

        /// <summary>
        /// Inside this class, the name Action refers to this delegate rather than System.Action.
        /// </summary>
        public delegate void Action();

        /// <summary>
        /// Immutable pair of a token and the caret position it was taken at, checked again by
        /// IsTokenActual before formatting.
        /// </summary>
        private class PendingToken
        {
            private readonly Point position;
            private readonly SqlToken token;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public PendingToken(Point position, SqlToken token)
            {
                this.position = position;
                this.token = token;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Point GetPosition()
            {
                return position;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public SqlToken GetToken()
            {
                return token;
            }
        }

        /// <summary>
        ///  A enumeration type used for defining list members invoking method.
        /// </summary>
        protected enum ShowReason
        {
            /// <summary>
            /// Used for MemberList operation.
            /// </summary>
            ListMembers,
            /// <summary>
            /// Used for CompleteWord operation.
            /// </summary>
            CompleteWord,
            /// <summary>
            /// Used for forced ListMembers operation.
            /// </summary>
            ForceListMembers
        }
    }
}
