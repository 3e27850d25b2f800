using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.Internal;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Drives the member list: the ListMembers and CompleteWord commands (and, with the option, a
	/// typed '.') load the member list view model at the caret into the window; typing narrows it,
	/// the arrows move its selection, and Enter, Tab or a double click insert the selected item in
	/// place of the text typed.
	/// </summary>
	internal class MemberListController : ControllerBase
	{
		private readonly MemberListWindow window;
		private MemberListViewModel model;

		public MemberListController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment,
			IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager)
		{
			window = new MemberListWindow(container, WindowShowMode.Popup, Options, "MemberList");
			window.Font = Options.GetValue("Font") as Font ?? window.Font;
			window.ItemInserting += (sender, e) => InsertItem(e.Data, InsertItemMode.Manual);
		}

		public override ZalbeLiaFeature Feature { get { return ZalbeLiaFeature.MemberList; } }

		protected override ILayoutWindow Window { get { return window; } }

		/// <summary>Text is selected in the editor: the context is then cut at the caret.</summary>
		public bool IsSelectionExists
		{
			get
			{
				Rectangle selection = host.Selection;
				return selection.Width != 0 || selection.Height != 0;
			}
		}

		public override void FillSettings(Core.Features.Common.ContextHelperCreationSettings settings)
		{
			settings.IsSelectionExists = IsSelectionExists;
		}

		protected override Rectangle GetDisplayRect()
		{
			return model == null || model.FilterSpan == null ? base.GetDisplayRect() : new Rectangle(model.FilterSpan.Start, Size.Empty);
		}

		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId)
			{
				case "ListMembers":
				case "MemberList":
				case "CompleteWord":
					return hostManager.Mode == CompletionMode.Renaming ? 0 : 500;
				case "CharTyped":
					return window.Visible || Options.EnableAutoListMembers ? 200 : 0;
				case "Enter":
				case "Tab":
					// Only an active selection (the best match of the text typed, or one moved to) is inserted.
					return window.Visible && window.SelectedItemIsComplex ? 300 : 0;
				case "UpArrow":
				case "DownArrow":
				case "PageUp":
				case "PageDown":
					return window.Visible ? 300 : 0;
			}
			return base.InnerPreviewEvent(eventArgs);
		}

		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId)
			{
				case "ListMembers":
				case "MemberList":
				case "CompleteWord":
					ILaysenseInfo productInfo = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
					if (productInfo != null)
						productInfo.ValidateLaysense(0);
					eventArgs.Handled = true;
					ListMembers(eventArgs.EventId == "CompleteWord", true);
					return true;
				case "CharTyped":
					return OnCharTyped(((ZalbeLiaEventArgs<char>) eventArgs).Data);
				case "Enter":
				case "Tab":
					eventArgs.Handled = true;
					InsertItem(window.SelectedItem, eventArgs.EventId == "Tab" ? InsertItemMode.Tab : InsertItemMode.Manual);
					return true;
				case "UpArrow":
				case "DownArrow":
				case "PageUp":
				case "PageDown":
					eventArgs.Handled = true;
					window.SendKeyDown((int) (eventArgs.EventId == "UpArrow" ? Keys.Up : eventArgs.EventId == "DownArrow" ? Keys.Down
						: eventArgs.EventId == "PageUp" ? Keys.PageUp : Keys.PageDown));
					return true;
			}
			return base.ProcessEvent(eventArgs);
		}

		private bool OnCharTyped(char c)
		{
			if (!window.Visible)
			{
				if (c == '.')
					ListMembers(false, false);
			}
			else if (char.IsLetterOrDigit(c) || c == '_')
				UpdateFilter();
			else if (c == '.')
				ListMembers(false, false);
			else
				HideWindow();
			return false;
		}

		protected override bool OnDeleteSymbols(ZalbeLiaEventArgs eventArgs)
		{
			if (window.Visible)
				UpdateFilter();
			return false;
		}

		protected override bool OnCaretPositionChanged(CaretPosChangedZalbeLiaArgs args)
		{
			// Typing and deleting move the caret too; they update the filter themselves.
			if (!args.TextModified && window.Visible && GetFilter() == null)
				HideWindow();
			return false;
		}

		/// <summary>The text from the start of the model's filter to the caret; null when the caret has left it.</summary>
		private string GetFilter()
		{
			if (model == null || model.FilterSpan == null)
				return null;
			Point start = model.FilterSpan.Start;
			Point caret = host.CaretPosition;
			string line = host.GetLine(caret.Y);
			if (caret.Y != start.Y || caret.X < start.X || line == null || caret.X > line.Length)
				return null;
			return line.Substring(start.X, caret.X - start.X);
		}

		private void UpdateFilter()
		{
			string filter = GetFilter();
			if (filter == null)
				HideWindow();
			else
				window.SetTitle(filter);
		}

		/// <summary>A command (explicit) shows the window even empty; a typed '.' only with items.</summary>
		private async void ListMembers(bool completeWord, bool explicitRequest)
		{
			MemberListViewModel newModel = await hostManager.UpdateViewModelAsync<MemberListViewModel>(this, host.CaretPosition);
			// Members not read yet (a server table's columns) are loaded, and the list is made again with them.
			if (newModel != null && newModel.IncompleteInfo != null && newModel.IncompleteInfo.IsIncomplete)
			{
				await ServiceManager.GetService<Devart.SytaTor.DeclarationRepository.IDeclarationRepository>().LoadUp(newModel.IncompleteInfo);
				newModel = await hostManager.UpdateViewModelAsync<MemberListViewModel>(this, host.CaretPosition);
			}
			model = newModel;
			if (model == null || model.SuppressedByUser)
			{
				HideWindow();
				return;
			}
			IList items = CompletionItemsBuilder.CreateItems(model, hostManager.Mode).ToList();
			window.SetData(items, GetFilter() ?? model.Filter, false, ListViewKind.FlatView);
			// Complete Word inserts the only item that the text typed leaves at once.
			if (completeWord && window.Count == 1 && window.SelectedItem != null && !IsSelectionExists)
				InsertItem(window.SelectedItem, InsertItemMode.CompleteWord);
			else if (explicitRequest || window.Count > 0)
				ShowWindow();
			else
				HideWindow();
		}

		/// <summary>
		/// Replaces the text typed (the model's filter span, up to the caret) by the item's text: a
		/// declaration's as the completion generator makes it (quoted, qualified, with its alias or
		/// call), another item's as it reads.
		/// </summary>
		private void InsertItem(ICompletionItem item, InsertItemMode mode)
		{
			HideWindow();
			if (item == null || model == null || model.FilterSpan == null)
				return;
			Point start = model.FilterSpan.Start;
			Point end = model.FilterSpan.End;
			if (host.CaretPosition.Y == end.Y && host.CaretPosition.X > end.X)
				end = host.CaretPosition;
			string text = item.Text;
			int offset = text.Length;
			DeclarationCompletionItem declaration = item as DeclarationCompletionItem;
			if (declaration != null)
			{
				CompletionResultModel result = new CompletionGeneratorService(Container).Generate(model, declaration.GetPath(), '\0', mode, environment);
				text = result.Text;
				offset = result.Offset;
			}
			ReplaceText(start, end, text, offset, host.BufferVersion);
			hostManager.DoEvent(new InsertItemEventArgs("ItemInserted", item, model));
		}
	}
}
