/*
 * Offers the active document window's views as a "DocumentViews" list command in the "Standard"
 * group. It is registered only when the command bar service exists and has a "CRViewMenu" menu;
 * otherwise nothing is registered and windowManager stays null. Updating the command installs a
 * load callback that fills the list on demand. Running an item shows its document window and makes
 * its view active.
 */
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.Shell.Studio.Services.CommandBars;

namespace Devart.Shell.Studio
{
	class DocumentWindowActivator
	{
		CommandTargetHelper commandTargetHelper;
		WindowManager windowManager;

		public DocumentWindowActivator(WindowManager windowManager)
		{
			ICommandBar commandBar = null;

			if (ServiceManager.CommandBars != null)
			{
				commandBar = ((CommandBarService)ServiceManager.CommandBars).FindMenu("CRViewMenu");
			}

			if (commandBar != null)
			{
				this.windowManager = windowManager;

				commandTargetHelper = new CommandTargetHelper();
				ServiceManager.UIShell.AddCommandsFilter(commandTargetHelper);

				commandTargetHelper.RegisterCommandHandlers(
					"DocumentViews",
					"Standard", ExecWindowMenu, UpdateWindowMenu);
			}
		}

		void ExecWindowMenu(ICommand command, ref CommandStatus status, object args)
		{
			var activateDocumentViewItem = args as DocumentViewListCommandItem;

			// Items lacking a window or a view are ignored.
			if (activateDocumentViewItem != null && activateDocumentViewItem.DocumentWindow != null && activateDocumentViewItem.DocumentView != null)
			{
				activateDocumentViewItem.DocumentWindow.Show();
				activateDocumentViewItem.DocumentWindow.ShowView(activateDocumentViewItem.DocumentView, true);
			}
		}

		void UpdateWindowMenu(ICommand command, ref CommandStatus status, object args)
		{
			var item = command as IListCommand;
			if (item != null)
			{
				item.LoadAction = WindowMenuItemClick;
			}
		}

		/// <summary>
		/// Lists views only for a document window with more than one view, and only those with
		/// ShowInSelector; the active view's item is selected. Otherwise the list is empty.
		/// Example: three views, one hidden from the selector, give two items.
		/// </summary>
		void WindowMenuItemClick(IListCommandLoadParams args)
		{
			var items = new System.Collections.Generic.List<ListCommandImageItem>(10);

			IDocumentWindow docWindow = windowManager.ActiveWindow as IDocumentWindow;

			if (docWindow != null && docWindow.Views.Count > 1)
			{
				foreach (IDocumentView view in docWindow.Views)
				{
					if (view.ShowInSelector)
					{
						items.Add(new DocumentViewListCommandItem(docWindow, view));

						if (view == docWindow.ActiveView)
						{
							args.SelectedItem = items[items.Count - 1];
						}
					}
				}
			}

			args.Items = items;
		}

		/// <summary>
		/// List entry that carries the window and view it activates; its text and image come from
		/// the view.
		/// </summary>
		class DocumentViewListCommandItem : ListCommandImageItem
		{
			readonly IDocumentView documentView;
			readonly IDocumentWindow documentWindow;

			public DocumentViewListCommandItem(IDocumentWindow documentWindow, IDocumentView documentView)
			{
				this.documentView = documentView;
				this.documentWindow = documentWindow;
				Name = "MenuViewActivateDocumentView" + documentView.Name;
				Text = documentView.Caption;
				ImageIndex = ServiceManager.Images.GetImageIndex(documentView.ImageId);
			}

			public IDocumentView DocumentView
			{
				get { return this.documentView; }
			}

			public IDocumentWindow DocumentWindow
			{
				get { return this.documentWindow; }
			}
		}
	}
}
