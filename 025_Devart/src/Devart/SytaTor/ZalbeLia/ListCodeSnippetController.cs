/*
 * Shows a filterable list of all snippets for the environment's provider and inserts the chosen
 * one. ShowSnippetsList opens an empty input span at the caret, and the span's end then follows
 * the caret as the user types. The text inside the span filters the list, and choosing an item by
 * Tab or acceptance hides the list. It then raises an InsertSnippet event with that span, which
 * CodeSnippetController handles by replacing the typed text with the snippet. Moving the caret out
 * of the span, deleting before it or scrolling it out of view hides the list.
 */
using System;
using System.Drawing;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;
using TextSpan = Devart.Shell.TextSpan;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// List code snippet controller
	/// </summary>
	internal class ListCodeSnippetController : ObjectListController
	{
		private CodeSnippetDataProvider provider;
		/// <summary>
		/// Text typed since the list opened; it is both the filter and the region the inserted
		/// snippet replaces.
		/// </summary>
		private TextSpan inputNameSpan;

		/// <summary>
		/// Initializes a new instance of the <see cref="ListCodeSnippetController"/> class.
		/// </summary>
		/// <param name="container">The container.</param>
		/// <param name="host">The host.</param>
		/// <param name="environment">The environment.</param>
		/// <param name="hostManager">The host manager.</param>
		/// <param name="layoutManager">The layout manager.</param>
		public ListCodeSnippetController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager, WindowShowMode.Complex)
		{
			provider = new CodeSnippetDataProvider();
		}

		/// <summary>
		/// Gets the feature.
		/// </summary>
		/// <value>
		/// The feature.
		/// </value>
		public override ZalbeLiaFeature Feature
		{
			get { return ZalbeLiaFeature.CodeSnippetsList; }
		}

		/// <summary>
		/// Innders the preview event.
		/// </summary>
		/// <param name="eventArgs">The <see cref="Devart.SytaTor.ZalbeLiaEventArgs"/> instance containing the event data.</param>
		/// <returns></returns>
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			// Typing and Tab are claimed only while the list is shown.
			switch (eventArgs.EventId)
			{
				case ZalbeLiaEvents.CharTyped:
					{
						if (!Window.Visible)
							return ControllerProcessingResult.Skip;

						return 300;
					}
				case ZalbeLiaEvents.Tab:
					{
						if (!Window.Visible)
							return ControllerProcessingResult.Skip;

						return 100;
					}
				case ZalbeLiaEvents.ShowSnippetsList:
					return 500;
				default:
					return base.InnerPreviewEvent(eventArgs);
			}
		}

		/// <summary>
		/// Processes the event.
		/// </summary>
		/// <param name="eventArgs">The <see cref="Devart.SytaTor.ZalbeLiaEventArgs" /> instance containing the event data.</param>
		/// <returns></returns>
		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			Tracer.WriteInfoLine(string.Format("ZalbeLia (Enter CodeSnippetList): process event {0}", eventArgs.EventId));
			try
			{
				switch (eventArgs.EventId)
				{
					case ZalbeLiaEvents.CharTyped:
						return OnCharTyped(eventArgs);
					case ZalbeLiaEvents.Tab:
						return OnTabPressed(eventArgs);
					case ZalbeLiaEvents.ShowSnippetsList:
						return OnShowSnippetsList(eventArgs);
				}
				return base.ProcessEvent(eventArgs);
			}
			finally
			{
				Tracer.WriteInfoLine(string.Format("ZalbeLia (Leave CodeSnippetList): process event {0}", eventArgs.EventId));
			}
		}

		private void UpdateData()
		{
			// Each update reloads and re-sorts the full snippet list, then filters it by the span
			// text.
			var filterString = host.GetTextInRange(inputNameSpan.Start, inputNameSpan.End);
			var itemList = provider.GetList(environment.FactoryId);
			ListWindow.UpdateData(itemList, filterString, false, ListViewKind.FlatView);
		}

		private void ShowSnippetsList(Point position)
		{
			layoutManager.ShowWindow(ListWindow, position, PositionType.TextRelative);
		}

		protected override void OnCompletionAccepted( object sender, ZalbeLiaEventArgs<ICompletionItem> e )
		{
			this.HideWindow();
			var item = ( CodeSnippetWrapper ) e.Data;
			this.hostManager.DoEvent( new InsertSnippetArgs( ZalbeLiaEvents.InsertSnippet, item.Snippet, this.inputNameSpan ) );
		}

		private bool OnCharTyped(ZalbeLiaEventArgs eventArgs)
		{
			// The span grows with each typed character: start "|", type "fo", the span covers "fo"
			// and filters on it.
			inputNameSpan.End = host.CaretPosition;
			UpdateData();
			return true;
		}

		private bool OnTabPressed(ZalbeLiaEventArgs eventArgs)
		{
			// The selected item is null when nothing matches; the list is hidden either way and
			// the Tab is marked handled so it is not typed.
			var snippetItem = (CodeSnippetWrapper)ListWindow.SelectedItem;
			HideWindow();

			if (snippetItem != null)
				hostManager.DoEvent(new InsertSnippetArgs(ZalbeLiaEvents.InsertSnippet, snippetItem.Snippet, inputNameSpan));

			eventArgs.Handled = true;
			return true;
		}

		protected override bool OnDeleteSymbols(ZalbeLiaEventArgs eventArgs)
		{
			if (Window.Visible)
			{
				// When Contains gives zero for the caret, the span end follows it and the filter
				// is reapplied; any other result hides the list.
				if (inputNameSpan.Contains(host.CaretPosition) == 0)
				{
					inputNameSpan.End = host.CaretPosition;
					UpdateData();
				}
				else
					HideWindow();
			}

			return base.OnDeleteSymbols(eventArgs);
		}

		protected override bool OnScrollHost(ZalbeLiaEventArgs eventArgs)
		{
			if (Window.Visible)
			{
				// The list is shown again at the span start if that point is still visible after
				// scrolling.
				if (host.IsTextVisible(inputNameSpan.Left, inputNameSpan.Top))
					ShowSnippetsList(inputNameSpan.Start);
				else
					HideWindow();
			}

			return false;
		}

		protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
		{
			// Same rule as deletion: a caret outside the span closes the list.
			if (Window.Visible && inputNameSpan.Contains(args.CaretPosition) != 0)
				HideWindow();
			return base.OnCaretPositionChanged(args);
		}

		private bool OnShowSnippetsList(ZalbeLiaEventArgs eventArgs)
		{
			Point position = host.CaretPosition;
			// The span starts empty at the caret, so the first filter is the empty string.
			inputNameSpan = new TextSpan(position, position);
			UpdateData();
			ShowSnippetsList(host.CaretPosition);
			eventArgs.Handled = true;
			return true;
		}

		private MemberListWindow ListWindow
		{
			get { return Window as MemberListWindow; }
		}
	}

}
