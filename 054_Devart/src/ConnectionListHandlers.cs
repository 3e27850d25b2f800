/*
 * Backs a connection-list command with a cached list of data connections and keeps open windows
 * attached to connections as connections come and go. Query refills the command's items from the
 * cache and rebuilds the cache only when the updateConnectionList flag is set. OnExec maps the
 * chosen index back into that same list to set the target's ConnectionSupport. Window activation
 * and every connection node event set the flag. Adding a connection also attaches it to windows
 * that have none, and deleting one detaches the windows that held it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor;
using Devart.Shell.Utils;

internal class ConnectionListHandlers
{
	/// <summary>
	/// Starts true so the first Query builds the list. Every event handler and
	/// MarkConnectionListStale set it, and only a rebuild clears it.
	/// </summary>
	private static bool updateConnectionList = true;
	/// <summary>
	/// Query adds one item per entry in order after clearing, so item i of the command is entry i
	/// here, which OnExec relies on.
	/// </summary>
	private static List<IDataConnection> connectionList = new List<IDataConnection>(16);

	/// <summary>Registers the connection list command handlers and subscribes to window and connection events.</summary>
	public static void RegisterConnectionListCommands(ICommandTarget target)
	{
		target.RegisterCommandHandlers("ConnectionList", "SytaTor",
			new CommandHandler(OnExec), new CommandHandler(Query));
		ServiceManager.Windows.WindowActivated += new WindowEventHandler(Windows_WindowActivated);
		MiscUtils.DoWhenServiceCreated<IDataConnectionService>(delegate(IDataConnectionService service)
		{
			service.NodeAdded += new EventHandler<NodeAddedEventArgs>(Connections_NodeAdded);
			service.NodeChanged += new EventHandler<NodeEventArgs>(Connections_NodeChanged);
			service.NodeDeleted += new EventHandler<NodeEventArgs>(Connections_NodeDeleted);
			service.NodeMoved += new EventHandler<NodeAddedEventArgs>(Connections_NodeMoved);

		});
	}

	public static void NotifyToolWindowsClosing()
	{
		foreach (IWindow window in ServiceManager.Windows)
		{
			IToolWindow tw = window as IToolWindow;
			// Tool windows whose control is not created are skipped.
			if (tw != null && tw.IsControlCreated)
			{
				IToolWindowControl iTW = tw.HostedControl as IToolWindowControl;
				if (iTW != null)
				{
					iTW.OnToolWindowClosing();
				}
			}
		}
	}

	#region Private Methods
	internal static void MarkConnectionListStale()
	{
		updateConnectionList = true;
	}

	private static void UpdateConnectionList(IConnectable connectable)
	{
		// The list is built for the connectable passed at rebuild time. Later calls with another
		// connectable reuse it until the flag is set again.
		if (!updateConnectionList)
			return;

		connectionList.Clear();
		connectionList.AddRange(ServiceManager.GetService<IDataConnectionService>().GetConnectionList(connectable));
		updateConnectionList = false;
	}

	private static void Query(ICommand command, ref CommandStatus status, object userData)
	{
		IListCommand cmd = (IListCommand)command;
		IConnectable selectedDb = userData as IConnectable;
		// Falls back to the current connectable when userData is not one. With none found, the
		// command is disabled and its items are left as they were.
		if (selectedDb == null)
			selectedDb = SytaTorUtils.GetConnectable();

		command.Enabled = (selectedDb != null);

		if (selectedDb != null)
		{
			// Selection and highlight are reset before refilling, so no old index outlives the
			// items it pointed to.
			cmd.SelectedIndex = -1; cmd.HighlightItem = null;
			cmd.Clear();
			UpdateConnectionList(selectedDb);
			// ImageList ends up as the list from the last connection that has a non-empty category
			// and a category service, and otherwise stays null.
			cmd.ImageList = null;
			for (int i = 0; i < connectionList.Count; i++)
			{
				IDataConnection connection = connectionList[i];
				int imageIndex = -1;
				if (connection.CategoryId != Guid.Empty)
				{
					ICategoryService catService = ServiceManager.TryGetService<ICategoryService>();
					if (catService != null)
					{
						ICategoryImageProvider prov = catService.GetCategoryImageProvider(connection.ConnectionSupport.Provider);
						cmd.ImageList = prov.GetImageList();
						// IndexOfKey returns -1 for an absent key, the same value as no image.
						if (prov.GetImage(connection.CategoryId) != null)
							imageIndex = cmd.ImageList.Images.IndexOfKey(connection.CategoryId.ToString());
					}
				}
				cmd.AddItem(connection.Name, imageIndex);
				// The item for the connection the target already uses becomes selected and sets
				// the command text.
				if (selectedDb.ConnectionSupport != null && selectedDb.ConnectionSupport.DataConnection == connection)
				{
					cmd.SelectedIndex = i;
					command.Text = cmd.Items[i].Text;
				}
			}
			IDataConnection cur = null;
			// The current connection's name is highlighted even when it differs from the selected
			// item.
			cur = SytaTorUtils.GetCurrentConnection(false);
			if (cur != null) cmd.HighlightItem = cur.Name;
		}
	}

	private static void OnExec(ICommand command, ref CommandStatus status, object userData)
	{
		IListCommand cmd = (IListCommand)command;

		IConnectable selectedDb = userData as IConnectable;
		if (selectedDb == null)
			selectedDb = SytaTorUtils.GetConnectable();

		if (selectedDb == null)
			return;

		if (selectedDb.AllowChangeConnection)
		{
			IDataConnection dataConnection = null;
			// With nothing selected, ConnectionSupport is set to null, which detaches the target.
			if (cmd.SelectedIndex > -1)
				dataConnection = connectionList[cmd.SelectedIndex];

			selectedDb.ConnectionSupport = dataConnection == null ? null : dataConnection.ConnectionSupport;
		}
	}

	private static void Windows_WindowActivated(IWindow sender)
	{
		updateConnectionList = true;
	}

	private static void Connections_NodeAdded(object sender, NodeAddedEventArgs e)
	{
		if (e.NewNode is IDataConnection)
		{
			updateConnectionList = true;
			IDataConnection connection = (IDataConnection)e.NewNode;
			IConnectable connectable;
			// Iterates a copy of the window collection.
			List<IWindow> windows = new List<IWindow>(ServiceManager.Windows);
			for (int i = 0; i < windows.Count; i++)
			{
				if (windows[i] == null)
					continue;
				connectable = null;
				IToolWindow toolWindow = windows[i] as IToolWindow;
				if (toolWindow != null)
				{
					if (toolWindow.IsControlCreated)
						connectable = toolWindow.HostedControl as IConnectable;
				}
				else
				{
					IDocumentWindow document = windows[i] as IDocumentWindow;
					if (document != null)
						connectable = document.Document as IConnectable;
				}
				if (connectable != null)
				{
					// Example: a document with Provider Guid.Empty and no connection takes the new
					// one, while a window that is already connected keeps its connection.
					if (connectable.Provider == Guid.Empty || connectable.Provider == connection.Provider)
					{
						if (connectable.ConnectionSupport == null)
						{
							connectable.ConnectionSupport = connection.ConnectionSupport;
						}
					}
				}
			}
		}
	}

	private static void Connections_NodeChanged(object sender, NodeEventArgs e)
	{
		// Changed nodes, like moved ones, only mark the list stale.
		if (e.Node is IDataConnection)
		{
			updateConnectionList = true;
		}
	}

	private static void Connections_NodeDeleted(object sender, NodeEventArgs e)
	{
		if (e.Node is IDataConnection)
		{
			updateConnectionList = true;
			IDataConnection connection = (IDataConnection)e.Node;
			// Casts to the concrete DataConnection. Windows are scanned only when its connection
			// support has been created, and they are matched by reference.
			if (((DataConnection)connection).IsConnectionSupportCreated)
			{
				IConnectable connectable;
				List<IWindow> windows = new List<IWindow>(ServiceManager.Windows);
				for (int i = 0; i < windows.Count; i++)
				{
					connectable = null;
					IToolWindow toolWindow = windows[i] as IToolWindow;
					if (toolWindow != null)
					{
						if (toolWindow.IsControlCreated)
							connectable = toolWindow.HostedControl as IConnectable;
					}
					else
					{
						IDocumentWindow document = windows[i] as IDocumentWindow;
						if (document != null)
							connectable = document.Document as IConnectable;
					}
					if (connectable != null && connectable.ConnectionSupport == connection.ConnectionSupport)
					{
						connectable.ConnectionSupport = null;
					}
				}
			}
		}
	}

	private static void Connections_NodeMoved(object sender, NodeAddedEventArgs e)
	{
		if (e.NewNode is IDataConnection)
		{
			updateConnectionList = true;
		}
	}
	#endregion
}
