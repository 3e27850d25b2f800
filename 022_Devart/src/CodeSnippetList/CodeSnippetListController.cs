/*
 * Drives a flat combo list of code snippet templates. ShowSnippetsList opens an empty span at the
 * caret, fills the list with the environment's templates filtered by the text in that span and
 * shows it there. Typing or deleting moves the span's end to the caret and refilters. Tab on a
 * selected item, or accepting an item, hides the list and raises InsertSnippet with the snippet
 * and the span. Moving the caret out of the span hides the list, and scrolling re-shows it at the
 * span's start or hides it.
 */
using System;
using System.Collections;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

using CodeSnippetItems;
using SnippetListViews;
using SnippetTemplates;

namespace CodeSnippetList
{
	internal class CodeSnippetListController : ObjectListController
	{
		private SnippetTemplateProvider provider;
		/// <summary>
		/// Region typed since the list opened; OnShowSnippets sets it and the other handlers read
		/// it, so it has to be set before the list is filled.
		/// </summary>
		private TextSpan textSpan;

		public CodeSnippetListController(
			IIocContainer container,
            IZalbeLiaWindowHost window,
			IZalbeLiaEnvironmentDescriptor environment,
			IHostManager hostManager,
            LayoutManager layoutManager)
			: base(container, window, environment, hostManager, layoutManager, WindowShowMode.FlatCombo)
		{
			this.provider = new SnippetTemplateProvider();
		}

		#region Data

        public override ZalbeLiaFeature Feature
		{
			get
			{
                return ZalbeLiaFeature.CodeSnippet;
			}
		}

		#endregion

		/// <summary>
		/// CharTyped and Tab give 0 whenever the list is hidden, while ShowSnippetsList gives its
		/// value whether or not the list is shown.
		/// </summary>
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs args)
		{
            switch (args.EventId)
            {
                case "CharTyped":
                    {
                        if (!Window.Visible)
                        {
                            return 0;
                        }

                        return 300;
                    }
                case "Tab":
                    {
                        return Window.Visible ? 100 : 0;
                    }
                case "ShowSnippetsList":
                    return 500;
            }

			return base.InnerPreviewEvent(args);
		}

		public override bool ProcessEvent(ZalbeLiaEventArgs args)
		{
            Tracer.WriteInfoLine(string.Format("ZalbeLia (Enter CodeSnippetList): process event {0}", args.EventId));
            // The leave trace sits in finally so it is written even when a handler throws.
            try
            {
                switch (args.EventId)
                {
                    case "CharTyped":
                        return this.OnCharTyped(args);
                    case "Tab":
                        return this.OnSnippetTab(args);
                    case "ShowSnippetsList":
                        return this.OnShowSnippets(args);
                    default:
                        return base.ProcessEvent(args);
                }
            } finally
            {
                Tracer.WriteInfoLine(string.Format("ZalbeLia (Leave CodeSnippetList): process event {0}", args.EventId));
            }
		}

		private void ShuffleItems()
		{
			// The text between the span's start and end is the filter applied to all templates of
			// the current factory.
			string enteredText = host.GetTextInRange(this.textSpan.Start, this.textSpan.End);

			IList templateList = provider.GetTemplateList(environment.FactoryId);

			this.ListView.LoadItems(templateList, enteredText, false, ListViewKind.FlatView);
		}

		private void ShowWindowAt(Point caret)
		{
			layoutManager.ShowWindow(this.ListView, caret, PositionType.TextRelative);
		}

        protected override void OnCompletionAccepted(object sender, ZalbeLiaEventArgs<ICompletionItem> e)
		{
            this.HideWindow();
			TemplateItem item = (TemplateItem)e.Data;

            hostManager.DoEvent(new InsertSnippetArgs("InsertSnippet", item.Snippet, this.textSpan));
		}

		private bool OnCharTyped(ZalbeLiaEventArgs args)
		{
			// Only the end moves, so the start stays where the list was opened and the filter
			// grows with each typed character.
			this.textSpan.End = host.CaretPosition;
			this.ShuffleItems();
			return true;
		}

		private bool OnSnippetTab(ZalbeLiaEventArgs args)
		{
			// With no item selected, Tab is left unhandled.
			TemplateItem item = (TemplateItem)this.ListView.GetSelectedItem();
			if (item == null)
			{
				return false;
			}

			// As in OnCompletionAccepted, the list is hidden before the insert event is raised;
			// the args are marked handled so Tab is consumed.
			this.HideWindow();
            hostManager.DoEvent(new InsertSnippetArgs("InsertSnippet", item.Snippet, this.textSpan));

			args.Handled = true;
			return true;
		}

		protected override bool OnDeleteSymbols(ZalbeLiaEventArgs args)
		{
			if (this.Window.Visible)
			{
				// A Contains result of 0 is treated as the caret still inside the span: the end
				// follows the caret back and the list refilters, while any other result closes the
				// list.
				var intr = this.textSpan.Contains(host.CaretPosition);
				if (intr == 0)
				{
					this.textSpan.End = host.CaretPosition;
					this.ShuffleItems();
				}
				else
				{
					this.HideWindow();
				}
			}

			return base.OnDeleteSymbols(args);
		}

		protected override bool OnScrollHost(ZalbeLiaEventArgs args)
		{
			if (this.Window.Visible)
			{
				// Re-anchors the list at the span's start while that point is still visible; the
				// method returns false in every case, so scrolling is never consumed here.
				if (host.IsTextVisible(this.textSpan.Left, this.textSpan.Top))
				{
					this.ShowWindowAt(this.textSpan.Start);
				}
				else
				{
					this.HideWindow();
				}
			}

			return false;
		}

		protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
		{
			if (this.Window.Visible && this.textSpan.Contains(args.CaretPosition) != 0)
			{
				this.HideWindow();
			}

			return base.OnCaretPositionChanged(args);
		}

		private bool OnShowSnippets(ZalbeLiaEventArgs args)
		{
			Point p = host.CaretPosition;
			this.textSpan = new TextSpan(p, p);

			this.ShuffleItems();

			this.ShowWindowAt(host.CaretPosition);

			args.Handled = true;
			return true;
		}

		private SnippetListView ListView
		{
			get
			{
				return this.Window as SnippetListView;
			}
		}
	}
}
