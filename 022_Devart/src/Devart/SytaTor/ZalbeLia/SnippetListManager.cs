/*
 * Runs the code snippet suggestion popup in the editor. Opening the list starts a text span at the
 * caret; typed characters and deletions move its end to the caret, and Suggest reloads the
 * environment's snippets and filters the window by the text inside the span. Tab, or accepting a
 * completion, hides the window and raises InsertSnippet with the chosen snippet and the span. The
 * popup closes when the caret moves outside the span or when the span scrolls out of view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;

namespace Devart.SytaTor.ZalbeLia
{
	#region SnippetListManager

	internal sealed class SnippetListManager : ObjectListController
	{
		#region Private Fields

		private readonly SnippetListUtils zalbeLiaSnippetListUtils;

		/// <summary>
		/// The start stays where the list was opened, and the end follows the caret while the user
		/// types or deletes.
		/// </summary>
		private TextSpan commentSpan;

		#endregion

		#region Constructors

		public SnippetListManager(
			IIocContainer container,
			IZalbeLiaWindowHost provider,
			IZalbeLiaEnvironmentDescriptor environmentProvider,
			IHostManager hostCallback,
			LayoutManager layoutManager)
			: base(container, provider, environmentProvider, hostCallback, layoutManager, WindowShowMode.SuggestionList)
		{
			zalbeLiaSnippetListUtils = new SnippetListUtils();
		}

		#endregion

		#region Properties

		public override ZalbeLiaFeature Feature
		{
			get { return ZalbeLiaFeature.CodeSnippetList; }
		}

		private SnippetListLayoutWindow SnippetListWindow
		{
			get { return Window as SnippetListLayoutWindow; }
		}

		#endregion

		#region Overrides

		/// <summary>
		/// CharTyped and Tab are claimed with a non-zero value only while the window is visible,
		/// and return 0 otherwise. ShowSnippetsList is always claimed, and any other event falls
		/// through to the base class.
		/// </summary>
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs e)
		{
			switch (e.EventId)
			{
				case "CharTyped":
					{
						if(!Window.Visible)
							return 0;

						return 300;
					}
				case "Tab":
					{
						if(!Window.Visible)
							return 0;
						
						return 100;
					}
				case "ShowSnippetsList":
					return 500;
			}

			return base.InnerPreviewEvent(e);
		}

		/// <summary>
		/// The leave trace is written in finally, so it is logged even if a handler throws.
		/// </summary>
		public override bool ProcessEvent(ZalbeLiaEventArgs e)
		{
			Tracer.WriteInfoLine(string.Format("ZalbeLia (Enter CodeSnippetList): process event {0}", e.EventId));
			try
			{
				switch (e.EventId)
				{
					case "CharTyped":
						return ProcessCharTyped(e);
					case "Tab":
						return ProcessTabEvent(e);
					case "ShowSnippetsList":
						return ProcessShowCodeSnippetList(e);
					default:
						return base.ProcessEvent(e);
				}
			}
			finally
			{
				Tracer.WriteInfoLine(string.Format("ZalbeLia (Leave CodeSnippetList): process event {0}", e.EventId));
			}
		}

		protected override void OnCompletionAccepted(object sender, ZalbeLiaEventArgs<ICompletionItem> e)
		{
			HideWindow();

			// The cast assumes that every item in this window is a SnippetListItem.
			SnippetListItem item = (SnippetListItem)e.Data;

			hostManager.DoEvent(new InsertSnippetArgs("InsertSnippet", item.Snippet, commentSpan));
		}

		private bool ProcessCharTyped(ZalbeLiaEventArgs e)
		{
		    // Only the span end moves, so the filter text grows from the opening point. For
		    // example, a span opened at column 4 with the caret now at column 7 filters by the
		    // three typed characters.
		    this.commentSpan.End = this.host.CaretPosition;
            this.Suggest();
            return true;
		}

		private bool ProcessTabEvent(ZalbeLiaEventArgs e)
		{
			// No item may be active, in which case the window still closes without inserting
			// anything. The event is marked handled either way, so the Tab key is consumed.
			SnippetListItem listBoxItem = (SnippetListItem)SnippetListWindow.GetActiveData();

			HideWindow();

			if (listBoxItem != null)
				hostManager.DoEvent(new InsertSnippetArgs("InsertSnippet", listBoxItem.Snippet, commentSpan));

			e.Handled = true;
			return true;
		}

		protected override bool OnDeleteSymbols(ZalbeLiaEventArgs e)
		{
			if (Window.Visible)
			{
				// A result of 0 is treated as the caret lying within the span. Deleting back past
				// the start closes the list, and otherwise the filter shrinks to the remaining
				// text.
				if (commentSpan.Contains(host.CaretPosition) == 0)
				{
					commentSpan.End = host.CaretPosition;
					Suggest();
				}
				else
					HideWindow();
			}

			return base.OnDeleteSymbols(e);
		}

		protected override bool OnScrollHost(ZalbeLiaEventArgs e)
		{
			if (Window.Visible)
			{
				// The list is re-shown at the span start after a scroll, so it follows the text.
				// It closes if that point is no longer on screen.
				if (host.IsTextVisible(commentSpan.Left, commentSpan.Top))
					ShowSnippetsList(commentSpan.Start);
				else
					HideWindow();
			}
			return false;
		}

		protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs e)
		{
			if (Window.Visible && commentSpan.Contains(e.CaretPosition) != 0)
				HideWindow();
			return base.OnCaretPositionChanged(e);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The span starts out empty, so the first Suggest filters by empty text.
		/// </summary>
		private bool ProcessShowCodeSnippetList(ZalbeLiaEventArgs e)
		{
			Point start = host.CaretPosition;
			commentSpan = new TextSpan(start, start);

            Suggest();

			ShowSnippetsList(host.CaretPosition);

			e.Handled = true;

			return true;
		}

		private void ShowSnippetsList(Point position)
		{
			layoutManager.ShowWindow(SnippetListWindow, position, PositionType.TextRelative);
		}

		/// <summary>
		/// Because this is async void, callers continue before the list is refreshed and cannot
		/// observe exceptions from RefreshListBox. The typed text is read before the first await.
		/// </summary>
		private async void Suggest()
		{
			string typedText = host.GetTextInRange(commentSpan.Start, commentSpan.End);

			IList<ICompletionItem> suggestionItems = zalbeLiaSnippetListUtils.GetSnippets(environment.FactoryId);

			await SnippetListWindow.RefreshListBox(suggestionItems, typedText, false, default(ListViewKind));
		}

		#endregion
	}

	#endregion SnippetListManager
}
