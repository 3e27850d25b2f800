/*
 * Drives a fading list window of code snippets anchored to a caret-based text span. A show-list
 * request pins the span's start and end at the caret, fills the list from the provider, and shows
 * the window there. Typed characters and deletions then move only the span's end and refresh the
 * list. Tab or an accepted completion hides the window and raises an insert event carrying the
 * chosen snippet and the span. The window is hidden when the caret leaves the span or when
 * scrolling takes the span's start out of view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using App.Snippets.Loading;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using SnippetCompletion;

namespace Snippets.Completion.List
{
    internal class SnippetListController : ObjectListController
    {
        SnippetListProvider snippetListProvider;
        /// <summary>
        /// The range whose text is handed to the list window. Its start stays at the caret position
        /// of the last show-list request, while its end follows typing and deletions.
        /// </summary>
        Devart.Shell.TextSpan emptySpan;

        public SnippetListController(Devart.Shell.IIocContainer container,
            IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment,
            IHostManager hostManager, LayoutManager layoutManager)
            : base(container, host, environment, hostManager, layoutManager, WindowShowMode.Fade)
        {
            this.snippetListProvider = new SnippetListProvider();
        }

        public override ZalbeLiaFeature Feature
        {
            get { return ZalbeLiaFeature.CodeSnippets; }
        }

        /// <summary>
        /// A return of 0 declines the event. Typed characters (300) and Tab (100) are claimed only
        /// while the window is visible. A show-list request is claimed with 500 regardless of
        /// visibility, and any other event is left to the base class.
        /// </summary>
        protected override int InnerPreviewEvent(ZalbeLiaEventArgs args)
        {
            switch (args.EventId)
            {
                case "CharTyped":
                    if (!this.Window.Visible)
                        return 0;
                    else
                        return 300;
                case "Tab":
                    if (this.Window.Visible)
                        return 100;
                    else
                        return 0;
                case "ShowSnippetsList":
                    return 500;
                default:
                    return base.InnerPreviewEvent(args);
            }
        }

        public override bool ProcessEvent(ZalbeLiaEventArgs args)
        {
            // The enter and leave trace lines bracket the dispatch in try/finally, so the leave
            // line is written even when a handler throws.
            Devart.Shell.Common.Tracer.WriteInfoLine(string.Format("ZalbeLia (Enter CodeSnippetList): process event {0}", (object)args.EventId));
            try
            {
                switch (args.EventId)
                {
                    case "CharTyped":
                        return ProcessCharTyped(args);
                    case "Tab":
                        return ProcessTab(args);
                    case "ShowSnippetsList":
                        return ProcessShowList(args);
                    default:
                        return base.ProcessEvent(args);
                }
            }
            finally
            {
                Devart.Shell.Common.Tracer.WriteInfoLine(string.Format("ZalbeLia (Leave CodeSnippetList): process event {0}", (object)args.EventId));
            }
        }

        /// <summary>
        /// Reads the text typed since the list opened. For example, a list opened at column 10 with
        /// the caret now at column 13 yields those three characters. That text is passed to the
        /// window together with the snippets for the environment's FactoryId.
        /// </summary>
        void ShowCompletionList()
        {
            string text = host.GetTextInRange(emptySpan.Start, emptySpan.End);
            IList snippets = snippetListProvider.GetSnippetList(environment.FactoryId);
            CodeSnippetWindow.DisplaySnippets(snippets, text, false, ListViewKind.FlatView);
        }

        void ShowWindow(Point position)
        {
            layoutManager.ShowWindow(CodeSnippetWindow, position, PositionType.TextRelative);
        }

        /// <summary>
        /// The window is hidden before the insert event is raised. The cast assumes every accepted
        /// item is a SnippetCompletionItem, and the same span used for the list text goes with the
        /// snippet.
        /// </summary>
        protected override void OnCompletionAccepted(object sender, ZalbeLiaEventArgs<ICompletionItem> e)
        {
            HideWindow();
            var cs = (SnippetCompletionItem)e.Data;
            hostManager.DoEvent(new InsertSnippetArgs("InsertSnippet", cs.Snippet, emptySpan));
        }

        bool ProcessCharTyped(ZalbeLiaEventArgs e)
        {
            // Extends the span to the new caret so the refreshed list sees the newly typed
            // character.
            this.emptySpan.End = host.CaretPosition;
            ShowCompletionList();
            return true;
        }

        bool ProcessTab(ZalbeLiaEventArgs e)
        {
            // When nothing is selected, the window is still hidden and the Tab is marked handled,
            // so the key is consumed without inserting anything.
            SnippetCompletionItem item = (SnippetCompletionItem)this.CodeSnippetWindow.GetSelectedCompletionItem();
            this.HideWindow();
            if (item != null)
            {
                hostManager.DoEvent(new InsertSnippetArgs("InsertSnippet", item.Snippet, emptySpan));
            }
            e.Handled = true;
            return true;
        }

        protected override bool OnDeleteSymbols(ZalbeLiaEventArgs args)
        {
            if (this.Window.Visible)
            {
                // A Contains result of 0 counts as the caret being inside the span. In that case
                // the span end shrinks to the caret and the list is refreshed; any other result
                // hides the window. The base handler runs in every case.
                if (this.emptySpan.Contains(host.CaretPosition) == 0)
                {
                    this.emptySpan.End = host.CaretPosition;
                    ShowCompletionList();
                }
                else
                {
                    HideWindow();
                }
            }
            return base.OnDeleteSymbols(args);
        }

        protected override bool OnScrollHost(ZalbeLiaEventArgs args)
        {
            if (this.Window.Visible)
            {
                // Re-shows the window at the span start if that point is still visible, otherwise
                // hides it. The method returns false either way.
                if (host.IsTextVisible(emptySpan.Left, emptySpan.Top))
                    ShowWindow(emptySpan.Start);
                else
                    HideWindow();
            }
            return false;
        }

        protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
        {
            // Hides the list once the caret moves outside the span, then defers to the base
            // handling.
            if (Window.Visible && emptySpan.Contains(args.CaretPosition) != 0)
                HideWindow();
            return base.OnCaretPositionChanged(args);
        }

        bool ProcessShowList(ZalbeLiaEventArgs args)
        {
            Point point = host.CaretPosition;
            // A zero-length span at the caret makes the first list refresh read empty text.
            this.emptySpan = new Devart.Shell.TextSpan(point, point);

            ShowCompletionList();
            ShowWindow(host.CaretPosition);
            args.Handled = true;
            return true;
        }

        ListWindow CodeSnippetWindow
        {
            get { return Window as ListWindow; }
        }
    }
}
