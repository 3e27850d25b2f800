/*
 * Drives the popup list of code snippets in the editor. A ShowSnippetsList event opens the list at
 * the caret and starts an empty text span there. Typing and deleting stretch that span to the
 * caret, and each time the span's text is passed to the window along with items rebuilt from
 * SnippetListProvider. Tab or an accepted completion hides the list and raises an InsertSnippet
 * event carrying the chosen snippet and the saved span. Scrolling re-anchors or hides the window,
 * and moving the caret outside the span closes it.
 */
namespace FoDi
{
    #region Using Directives
    using System.Collections;
    using System.Drawing;

    using Devart.Shell;
    using Devart.SytaTor;
    using Devart.SytaTor.ZalbeLia;
    #endregion

    /// <summary>
    /// Code snippets list controller.
    /// </summary>
    internal sealed class CodeSnippetListController : ObjectListController
    {
        #region Fields
        /// <summary>
        /// Source of snippet list items for the environment's factory.
        /// </summary>
        private readonly SnippetListProvider service;
        /// <summary>
        /// Range from where the list was opened to the caret; its text is passed to the window, and
        /// it is the range sent with InsertSnippet.
        /// </summary>
        private Devart.Shell.TextSpan savedContextSpan;

        #endregion

        #region Constructors
        public CodeSnippetListController(Devart.Shell.IIocContainer serviceProvider,
            IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment,
            IHostManager hostManager, LayoutManager layoutManager)
            : base(serviceProvider, host, environment, hostManager, layoutManager, WindowShowMode.ByDemand)
        {
            this.service = new SnippetListProvider();
        }
        #endregion

        #region Methods

        public override ZalbeLiaFeature Feature
        {
            get { return ZalbeLiaFeature.TagsList; }
        }

        private CodeSnippetListWindow SnippetsWindow
        {
            get {
                return this.Window as CodeSnippetListWindow;
            }
        }

        /// <summary>
        /// Returns 0 for CharTyped and Tab while the list is hidden, 300 for CharTyped and 100 for
        /// Tab while it is shown, and 500 for ShowSnippetsList at any time; other events are left
        /// to the base class.
        /// </summary>
        protected override int InnerPreviewEvent(ZalbeLiaEventArgs args)
        {
            switch (args.EventId)
            {
                case "CharTyped":
                    {
                        if (!this.Window.Visible)
                            return 0;
                    }
                    // A visible window falls through to the 300 result below.
                    break;
                case "Tab":
                    {
                        if (this.Window.Visible)
                            return 100;
                        return 0;
                    }
                case "ShowSnippetsList":
                    {
                        return 500;
                    }
                default:
                    return base.InnerPreviewEvent(args);
            }
            return 300;
        }

        public override bool ProcessEvent(ZalbeLiaEventArgs args)
        {
            // Enter and leave trace lines bracket every event, even when a handler throws.
            Devart.Shell.Common.Tracer.WriteInfoLine(string.Format("ZalbeLia (Enter CodeSnippetList): process event {0}", args.EventId));
            try
            {
                switch (args.EventId)
                {
                    case "CharTyped":
                        return OnCharTyped(args);
                    case "Tab":
                        return AcceptItemFromKeyboard(args);
                    case "ShowSnippetsList":
                        return ShowSnippetsListFromKeyboard(args);
                    default:
                        return base.ProcessEvent(args);
                }
            }
            finally
            {
                Devart.Shell.Common.Tracer.WriteInfoLine(string.Format("ZalbeLia (Leave CodeSnippetList): process event {0}", args.EventId));
            }
        }

        private void UpdateSnippetsList()
        {
            // Text between the span's start and its current end, passed to the window with the
            // items.
            string symbol = this.host.GetTextInRange(this.savedContextSpan.Start, this.savedContextSpan.End);
            // Items are fetched anew on each update for the current environment's factory.
            IList items = this.service.GetSnippetItems(this.environment.FactoryId);
            this.SnippetsWindow.SetListItems(items, symbol, false, ListViewKind.FlatView, default(CodeContexts));
        }

        private void ShowSnippetsList(Point position)
        {
            this.layoutManager.ShowWindow(this.SnippetsWindow, position, PositionType.TextRelative);
        }

        protected override void OnCompletionAccepted(object sender, ZalbeLiaEventArgs<ICompletionItem> e)
        {
            // The window is hidden before the insert event is raised.
            this.HideWindow();
            CodeSnippetListItem item = (CodeSnippetListItem)e.Data;
            this.hostManager.DoEvent(
                new InsertSnippetArgs("InsertSnippet", item.Snippet, this.savedContextSpan));
        }

        private bool OnCharTyped(ZalbeLiaEventArgs args)
        {
            // Extends the span to the caret so that the newly typed character is part of the list
            // text.
            savedContextSpan.End = host.CaretPosition;
            UpdateSnippetsList();
            return true;
        }

        private bool AcceptItemFromKeyboard(ZalbeLiaEventArgs args)
        {
            // The window's selection may be null; the list is still hidden and the Tab key is
            // still marked handled.
            CodeSnippetListItem snippetItem = (CodeSnippetListItem)this.SnippetsWindow.GetSelectedItem();
            this.HideWindow();
            if (snippetItem != null)
                this.hostManager.DoEvent(
                    new InsertSnippetArgs("InsertSnippet", snippetItem.Snippet, this.savedContextSpan));
            args.Handled = true;
            return true;
        }

        protected override bool OnDeleteSymbols(ZalbeLiaEventArgs args)
        {
            if (Window.Visible)
            {
                // Contains returning 0 is treated as the caret lying in the span, so the list
                // follows the caret; any other result closes the list.
                if (this.savedContextSpan.Contains(this.host.CaretPosition) == 0)
                {
                    this.savedContextSpan.End = this.host.CaretPosition;
                    UpdateSnippetsList();
                }
                else
                    this.HideWindow();
            }
            return base.OnDeleteSymbols(args);
        }

        protected override bool OnScrollHost(ZalbeLiaEventArgs args)
        {
            if (Window.Visible)
            {
                // The list is shown again at the span start while that point is on screen, and
                // hidden once it scrolls out of view.
                if (host.IsTextVisible(this.savedContextSpan.Left, this.savedContextSpan.Top))
                    this.ShowSnippetsList(this.savedContextSpan.Start);
                else
                    this.HideWindow();
            }
            return false;
        }

        protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
        {
            // Moving the caret out of the span closes the list, using the same Contains test as
            // deletion.
            if (Window.Visible
			    && this.savedContextSpan.Contains(args.CaretPosition) != 0)
                this.HideWindow();

            return base.OnCaretPositionChanged(args);
        }

        private bool ShowSnippetsListFromKeyboard(ZalbeLiaEventArgs args)
        {
            Point caretPosition = this.host.CaretPosition;
            // Starts a zero-width span at the caret, which later typing and deleting extend.
            this.savedContextSpan = new Devart.Shell.TextSpan(caretPosition, caretPosition);
            this.UpdateSnippetsList();
            // The list is filled before it is shown.
            this.ShowSnippetsList(this.host.CaretPosition);
            args.Handled = true;
            return true;
        }
        #endregion
    }
}
