/*
 * Drives code-snippet insertion in the editor. It watches typing and caret moves and asks the host
 * manager to refresh context. When the token just before the caret is a known snippet shortcut, it
 * prepares that snippet and shows a smart-tag window offering to insert it. InnerPreviewEvent
 * weighs each event for this controller, and ProcessEvent dispatches it. Tab, Escape or a
 * completion-list insertion then either puts the prepared snippet over the shortcut token or moves
 * between the fields of a snippet already being edited. While IsEditingMode is set, most handlers
 * commit field text with SetTextToReferences instead of refreshing context.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;
using CompletionInsertion;
using ContextEvents;
using SmartTagUi;

namespace Devart.SytaTor.ZalbeLia
{
    public class CodeSnippetController : SnippetControllerBase
    {
        /// <summary>
        /// Builds the snippet text for GenerateSnippetResult; resolved once from the container in
        /// the constructor.
        /// </summary>
        private SnippetGenerator codeFragmentProcessor;
        
        /// <summary>
        /// The smart-tag label is set before any event arrives. Window must be a SmartTagWindow
        /// here, because the result of the as-cast is used without a null check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// Initializes a new instance of the <see cref="CodeSnippetController" /> class.
        /// </summary>
        /// <param name="container">IOC-container.</param>
        /// <param name="host">The editor window host.</param>
        public CodeSnippetController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
            : base(container, host, environment, hostManager, layoutManager)
        {
            (this.Window as SmartTagWindow).SetText(ZalbeLiaSR.SmartTagWindow_lbText_InsertSnippet);
            this.codeFragmentProcessor = container.Resolve<SnippetGenerator>();
        }

        /// <summary>
        /// The base class reads this to pick how its window is shown; this controller always
        /// returns DialogWindowDoesNotShow.
        /// </summary>
        protected override WindowShowMode WindowShowMode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return WindowShowMode.DialogWindowDoesNotShow;
            }
        }

        public override ZalbeLiaFeature Feature
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return ZalbeLiaFeature.Snippets;
            }
        }

        /// <summary>
        /// Tab is accepted only with no modifier or with Shift alone. The comparison is exact
        /// equality, so Ctrl+Tab or Ctrl+Shift+Tab returns false. Every other event is left to the
        /// base rule.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool CheckModifierKey(ZalbeLiaEventArgs eventArgs)
        {
            if (eventArgs.EventId == "Tab")
            {
                return (Control.ModifierKeys == Keys.Shift) || (Control.ModifierKeys == Keys.None);
            }
            return base.CheckModifierKey(eventArgs);
        }

        /// <summary>
        /// Returns a weight per event, with 0 in each branch whose condition fails. For example,
        /// Tab gives 500 while the window is visible or a snippet is being edited, 100 when only
        /// ImmidiateCommitSnippet is on, and 0 otherwise. ItemInserting gives 300 only when the
        /// ZalbeLiaEventArgs overload of SuggestionsItemInserting accepts the item.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Int32 InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
        {
            switch (eventArgs.EventId)
            {
                case "CharTyped":
                    return host.IsActive ? 100 : 0;
                case "CaretPositionChanged":
                    return host.ReadOnly ? 0 : 100;
                case "ContextUpdated":
                    return 100;
                case "ItemInserting":
                    // eventArgs is typed ZalbeLiaEventArgs, so this binds to the checking overload
                    // at the end of the class, not the one that inserts.
                    if (SuggestionsItemInserting(eventArgs))
                        return 300;
                    return 0;
                case "ItemInserted":
                    return IsEditingMode ? 0 : 100;
                case "InsertSnippet":
                    return 500;
                case "Tab":
                    if (Window.Visible || IsEditingMode)
                        return 500;
                    if (Options.ImmidiateCommitSnippet)
                        return 100;
                    return 0;
                case "Escape":
                    if (Window.Visible || IsEditingMode)
                        return 100;
                    return 0;
            }
            return base.InnerPreviewEvent(eventArgs);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// Processes the event.
        /// </summary>
        /// <param name="eventArgs">The <see cref="Devart.SytaTor.ZalbeLiaEventArgs" /> instance containing the event data.</param>
        public override Boolean ProcessEvent(ZalbeLiaEventArgs eventArgs)
        {
            // The enter and leave trace lines bracket every event, and the finally block writes
            // the leave line even when a handler throws.
            Tracer.WriteInfoLine(String.Format("ZalbeLia (Enter CodeSnippetController): process event {0}", eventArgs.EventId));
            try
            {
                switch (eventArgs.EventId)
                {
                    case "CharTyped":
                        return CharTyped(eventArgs);
                    case "ItemInserting":
                        // The cast selects the ItemInsertingEventArgs overload, which inserts the
                        // snippet. Tab and caret events are not listed here and go to
                        // base.ProcessEvent.
                        return SuggestionsItemInserting((ItemInsertingEventArgs)eventArgs);
                    case "ItemInserted":
                        // After a completion item is inserted, context is refreshed so a shortcut
                        // now before the caret can raise the smart tag.
                        hostManager.StartUpdateContext(this, Point.Empty);
                        return false;
                    case "InsertSnippet":
                        return SnippetInsertSnippet((InsertSnippetArgs)eventArgs);
                    case "Escape":
                        return Escape(eventArgs);
                    case "ContextUpdated":
                        return ContextUpdated(null);
                    default:
                        return base.ProcessEvent(eventArgs);
                }
            }
            finally
            {
                Tracer.WriteInfoLine(String.Format("ZalbeLia (Leave CodeSnippet): process event {0}", eventArgs.EventId));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// Called when the caret position changed.
        /// </summary>
        /// <param name="args">The <see const="Devart.SytaTor.CaretPosChangedZalbeLiaArgs"/> instance containing the event data.</param>
        protected override Boolean OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
        {
            // Outside editing mode, any caret move hides a smart tag that may be showing for the
            // old position.
            if (!IsEditingMode)
                HideWindow();

            base.OnCaretPositionChanged(args);
            // Only pure caret moves in an active host are handled here. In editing mode the
            // current field text is copied to its linked references; otherwise a context refresh
            // is started, which later arrives as ContextUpdated.
            if (!args.TextModified && host.IsActive)
            {
                if (IsEditingMode)
                {
                    SetTextToReferences();
                    return false;
                }
                hostManager.StartUpdateContext(this, Point.Empty);
            }

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// Handles the event when the context is updated.
        /// </summary>
        /// <param name="context">The <see cref="ContextUpdatedEventArgs" /> instance containing the event data.</param>
        private Boolean ContextUpdated(ContextUpdatedEventArgs context)
        {
            // InsertShortcut only prepares snippet data; the window is shown at the text-relative
            // display rectangle only when a snippet matched.
            if (InsertShortcut())
                ShowWindow(GetDisplayRect(), PositionType.TextRelative);
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// Charactes the typed.
        /// </summary>
        /// <param name="args">The <see cref="Devart.SytaTor.ZalbeLiaEventArgs" /> instance containing the event data.</param>
        private Boolean CharTyped(ZalbeLiaEventArgs args)
        {
            // While a snippet is being edited, typing leaves the window and the context alone.
            if (!IsEditingMode)
            {
                HideWindow();
                hostManager.StartUpdateContext(this, Point.Empty);
            }

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// Suggestion items are inserting.
        /// </summary>
        /// <param name="args">The <see cref="ItemInsertingEventArgs" /> instance containing the event data.</param>
        private Boolean SuggestionsItemInserting(ItemInsertingEventArgs args)
        {
            // The item must be a CodeSnippet, or the cast throws. The snippet replaces the text
            // between the start and end locations given by the completion list, and marking the
            // args handled returns true.
            var codeFragment = (CodeSnippet)args.GetItem();
            CreateSnippetData(codeFragment, host.TextHighlighter);
            InsertSnippet(args.GetStartLocation(), args.GetEndLocation());
            args.Handled = true;
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// Snippets the insert snippet.
        /// </summary>
        /// <param name="args">The <see cref="InsertSnippetArgs" /> instance containing the event data.</param>
        private Boolean SnippetInsertSnippet(InsertSnippetArgs args)
        {
            // A snippet already being edited is committed and closed before the new one is
            // inserted over args.Span.
            if (IsEditingMode)
            {
                SetTextToReferences();
                EndEditingMode();
            }
            var codeFragment = (CodeSnippet)args.CodeFragment;
            CreateSnippetData(codeFragment, host.TextHighlighter);
            InsertSnippet(args.Span.Start, args.Span.End);
            ((ZalbeLiaEventArgs)args).Handled = true;
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Boolean InsertShortcut()
        {
            // Only prepares snippet data and does not change text. With no shortcut, no provider
            // for FactoryId (FindSnippet returns null) or no match, it returns false. With several
            // matches, the first one found is used.
            var inserted = false;
            var shortcut = GetShortcutText();
            if (!String.IsNullOrEmpty(shortcut))
            {
                var snipps = ServiceManager.GetService<ICodeSnippetService>().FindSnippet(environment.FactoryId, shortcut);
                inserted = (snipps != null && snipps.Count > 0);
                if (inserted)
                    CreateSnippetData((CodeSnippet)snipps[0], host.TextHighlighter);
            }
            return inserted;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// Called when Esc key is pressed.
        /// </summary>
        /// <param name="args">The <see cref="Devart.SytaTor.ZalbeLiaEventArgs"/> instance containing the event data.</param>
        private Boolean Escape(ZalbeLiaEventArgs args)
        {
            // With the smart tag visible, Escape goes to the base OnEscape; otherwise it commits
            // the field text and leaves editing mode. Either way the key is reported handled.
            if (Window.Visible)
                OnEscape(args);
            else
            {
                SetTextToReferences();
                EndEditingMode();
            }
            args.Handled = true;
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void InsertSnippet(Point startPoint, Point endPoint)
        {
            base.InsertSnippet(startPoint, endPoint);
            // When the generated snippet has fields, the first one is selected right after
            // insertion so the user can type over it.
            if (ContainsMacroses)
                SelectNext(/*valuesMode:*/true, /*includeTabStop:*/true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override SnippetGenerateResult GenerateSnippetResult(CodeSnippet snippet, Point startPoint)
        {
            return codeFragmentProcessor.Generate(snippet, startPoint, host, environment);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void MultiReplace(IEnumerable<KeyValuePair<TextSpan, String>> spans)
        {
            // Each span is applied in the order enumerated, using its coordinates as given.
            foreach (var kvp in spans)
                host.ReplaceText(kvp.Key.Start, kvp.Key.End, kvp.Value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void StartEditingMode()
        {
            // The host manager mode is set before the base call runs.
            hostManager.Mode = CompletionMode.SnippetEditing;
            base.StartEditingMode();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        /// <summary>
        /// Checks and inserts snippet.
        /// </summary>
        private Boolean CheckAndInsertSnippet()
        {
            // The prepared snippet replaces the token just before the caret. For example, with
            // "for" typed and the caret right after it, the text "for" is overwritten by the
            // snippet body.
            var inserted = InsertShortcut();
            if (inserted)
            {
                var token = GetPrevToken(host.CaretPosition);
                InsertSnippet(token.TextSpan.Start, token.TextSpan.End);
            }
            return inserted;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override Boolean OnTabPressed(ZalbeLiaEventArgs eventArgs)
        {
            // Starts as handled. Outside editing mode, Tab inserts only when the smart tag is
            // visible or ImmidiateCommitSnippet is set, and reports whether an insertion happened.
            Boolean result = eventArgs.Handled = true;
            if (!IsEditingMode)
            {
                if (Window.Visible || Options.ImmidiateCommitSnippet)
                    result = eventArgs.Handled = CheckAndInsertSnippet();
            }
            else
            {
                // In editing mode, field text is committed first. If the caret is on a field,
                // SelectNext receives false as its first argument when Shift is held; otherwise
                // Tab is reported unhandled.
                SetTextToReferences();
                if (IsEditingMode && IsCaretOnItem())
                    SelectNext(Control.ModifierKeys != Keys.Shift, IsMultiMarkers);
                else
                    result = eventArgs.Handled = false;
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private String GetShortcutText()
        {
            var token = GetPrevToken(host.CaretPosition);
            // The token must end exactly at the caret and must not be a comment or string. For
            // example, "for|" yields "for", while "for |" yields null because the token ends
            // before the caret.
            if ((token == null) || (token.TextSpan.End != host.CaretPosition) || TokenInfo.IsComment(token.Type) || TokenInfo.IsString(token.Type))
                return null;
            return token.Text;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Boolean SuggestionsItemInserting(ZalbeLiaEventArgs a)
        {
            var args = (ItemInsertingEventArgs)a;
            // Accepts only a completion without a session, committed with Enter or Tab, whose item
            // is a CodeSnippet, and only when no snippet is being edited.
            if (!args.HasSession() && (args.GetInsertMode() == InsertItemMode.Enter || args.GetInsertMode() == InsertItemMode.Tab))
            {
                if (args.GetItem() is CodeSnippet)
                    return !IsEditingMode;
            }
            return false;
        }
    }
}
