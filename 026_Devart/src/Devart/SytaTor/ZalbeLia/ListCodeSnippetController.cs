/*
 * Drives the modal snippet list window through the shared currentSpan. ShowSnippetsList opens an
 * empty span at the caret, then fills and shows the list. Each typed char moves the span end to
 * the caret and refilters by the span's text. Tab or an accepted completion hides the window and
 * raises InsertSnippet with the snippet and the span. Leaving the span, deleting past it, or
 * scrolling it out of view hides the window.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using Devart.SytaTor.LanguageService;
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using Devart.Shell;
	using Devart.Shell.LanguageService;
	using Devart.SytaTor.LanguageService.Lexer;
	using Devart.Shell.Common;
	using System.Collections;
	using System.Collections.Generic;

	internal class ListCodeSnippetController : ObjectListController
	{
		private CodeSnippetDataProvider snippetDataProvider;
		/// <summary>
		/// Starts at the caret where the list opened; its end follows the caret while typing, and
		/// its text is the filter.
		/// </summary>
		private TextSpan currentSpan;

		public ListCodeSnippetController(IIocContainer container,
			IZalbeLiaWindowHost host,
			IZalbeLiaEnvironmentDescriptor environment,
			IHostManager hostManager,
			LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager, WindowShowMode.Modal)
		{
			this.snippetDataProvider = new CodeSnippetDataProvider();
		}

		public override ZalbeLiaFeature Feature
		{
			get { return ZalbeLiaFeature.CodeTemplates; }
		}

		private MemberListWindow MemberListWindow
		{
			get { return Window as MemberListWindow; }
		}

		/// <summary>
		/// Priorities: 500 for ShowSnippetsList, 100 for Tab and 300 for CharTyped while the window
		/// is visible, and 0 for those two when hidden; other events defer to the base.
		/// </summary>
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId)
			{
				case "CharTyped":
					if (!Window.Visible)
						return 0;
					break;

				case "Tab":
					if (!Window.Visible)
						return 0;
					else
						return 100;

				case "ShowSnippetsList":
					return 500;

				default:
					return base.InnerPreviewEvent(eventArgs);
			}

			// Reached only by CharTyped while the window is visible.
			return 300;
		}

		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			Tracer.WriteInfoLine(String.Format("ZalbeLia (Enter CodeSnippetList): process event {0}", eventArgs.EventId));

			try
			{
				switch (eventArgs.EventId)
				{
					case "CharTyped":
						return OnCharTyped(eventArgs);

					case "Tab":
						return OnTab(eventArgs);

					case "ShowSnippetsList":
						return OnShowSnippetsList(eventArgs);

					default:
						return base.ProcessEvent(eventArgs);
				}
			}
			finally
			{
				Tracer.WriteInfoLine(String.Format("ZalbeLia (Leave CodeSnippetList): process event {0}", eventArgs.EventId));
			}
		}

		private void FillWindow()
		{
			// The span text is the filter, e.g. typing "se" after opening narrows the list to
			// items matching "se".
			string substring = this.host.GetTextInRange(this.currentSpan.Start, this.currentSpan.End);

			IList list = this.snippetDataProvider.GetList(this.environment.FactoryId);

			MemberListWindow.UpdateData(list, substring, false, ListViewKind.FlatView);
		}

		private void ShowListWindow(Point location)
		{
			layoutManager.ShowWindow(MemberListWindow, location, PositionType.TextRelative);
		}

		protected override void OnCompletionAccepted(object sender, Devart.SytaTor.ZalbeLiaEventArgs<ICompletionItem> e)
		{
			// The window is hidden before insertion is requested, as OnTab does.
			this.HideWindow();

			var completionItem = (CodeSnippetWrapper)e.Data;

			this.hostManager.DoEvent(new InsertSnippetArgs("InsertSnippet",
				completionItem.Snippet, this.currentSpan));
		}

		private bool OnCharTyped(ZalbeLiaEventArgs eventArgs)
		{
			this.currentSpan.End = this.host.CaretPosition;
			this.FillWindow();

			return true;
		}

		private bool OnTab(ZalbeLiaEventArgs eventArgs)
		{
			var item = (CodeSnippetWrapper)this.MemberListWindow.SelectedItem;

			this.HideWindow();

			// With no selection, Tab is still consumed and the window closes without inserting.
			if (item != null)
				this.hostManager.DoEvent(new InsertSnippetArgs("InsertSnippet",
					item.Snippet, this.currentSpan));

			eventArgs.Handled = true;

			return true;
		}

		protected override bool OnDeleteSymbols(ZalbeLiaEventArgs eventArgs)
		{
			if (Window.Visible)
			{
			    // Contains returning 0 is taken as the caret inside the span: the span shrinks to
			    // the caret and the list refilters; otherwise the window hides.
			    if (this.currentSpan.Contains(this.host.CaretPosition) == 0)
			    {
			        this.currentSpan.End = this.host.CaretPosition;
			        this.FillWindow();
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
				// The window is re-placed at the span start while the span's top-left stays
				// visible.
				if (this.host.IsTextVisible(this.currentSpan.Left, this.currentSpan.Top))
				{
					this.ShowListWindow(this.currentSpan.Start);
				}
				else
				{
					this.HideWindow();
				}
			}

			// Always false, visible or not.
			return false;
		}

		protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
		{
			if (Window.Visible && this.currentSpan.Contains(args.CaretPosition) != 0)
			{
				this.HideWindow();
			}

			return base.OnCaretPositionChanged(args);
		}

		private bool OnShowSnippetsList(ZalbeLiaEventArgs eventArgs)
		{
			Point position = this.host.CaretPosition;
			// A zero-length span gives an empty filter at first, so the full list shows.
			this.currentSpan = new TextSpan(position, position);

			FillWindow();
			ShowListWindow(this.host.CaretPosition);

			eventArgs.Handled = true;

			return true;
		}
	}
}
