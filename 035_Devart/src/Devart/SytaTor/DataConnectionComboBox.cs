/*
 * Drives a connection combo box and its Open and Close commands through the shell's command
 * system. RegisterCommandHandlers wires the three commands to their handlers. It also subscribes
 * to window activation and to data-connection hierarchy events, which set a static stale flag and,
 * on add or delete, bind or unbind the connectables of open windows. ConnectionList_UpdateStatus
 * refills the combo from a static cache that FillConnectionList rebuilds only when the flag is
 * set, so combo index i always means cache entry i. GetCurrentConnection maps the selection back
 * to a connection for the Open and Close handlers, and ConnectionList_Execute binds the chosen
 * connection to the active connectable.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor {
#region DataConnectionComboBox
  /// <summary>
  /// Provides a UI and methods for selecting data connection.
  /// </summary>
  /// <remarks>
  /// This is a helper class that implements a list box with available connections to databases of MS SQL Server server, as well as the ability
  /// to open and close a connection.
  /// </remarks>
  public class DataConnectionComboBox {
    /// <summary>
    /// Starts true so the first status update fills the cache. Any event that sets it makes the
    /// next FillConnectionList rebuild the cache.
    /// </summary>
    private static bool resetConnectionList = true;
    /// <summary>
    /// Shared cache behind the combo box: list item i corresponds to currentConnections[i], and
    /// every handler relies on that mapping.
    /// </summary>
    private static List<IDataConnection> currentConnections = new List<IDataConnection>(16);

    /// <summary>
    /// Registers methods as handlers for data connection commands.
    /// </summary>
    /// <remarks>
    /// This method registers methods as handlers for UI commands: ConnectionList ( <see cref="ConnectionList_Execute" />,
    /// <see cref="ConnectionList_UpdateStatus" />),
    /// OpenConnection ( <see cref="OpenConnection_Execute" />, <see cref="OpenConnection_UpdateStatus" />) and
    /// CloseConnection ( <see cref="CloseConnection_Execute" />, <see cref="CloseConnection_UpdateStatus" />).
    /// </remarks>
    /// <param name="commandTarget">An object that contains methods for registering handlers for UI commands.</param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void RegisterCommandHandlers(ICommandTarget commandTarget) {
      commandTarget.RegisterCommandHandlers("ConnectionList", "SytaTor", ConnectionList_Execute, ConnectionList_UpdateStatus);
      commandTarget.RegisterCommandHandlers("OpenConnection", "SytaTor", OpenConnection_Execute, OpenConnection_UpdateStatus);
      commandTarget.RegisterCommandHandlers("CloseConnection", "SytaTor", CloseConnection_Execute, CloseConnection_UpdateStatus);
      // Window activation marks the cache stale because the connection list is fetched per
      // connectable, and the active connectable may now differ.
      ServiceManager.DoWhenServiceCreated<IWindowService>(
        delegate(IWindowService s) {
          s.WindowActivated += delegate { resetConnectionList = true; };
        }, null);

      ServiceManager.DoWhenServiceCreated<IDataConnectionService>(
        delegate(IDataConnectionService s) {
          ((IHierarchy)s).NodeAdded += delegate(object sender, NodeAddedEventArgs e) {
            // A new connection also marks the cache stale. It is then offered to each open window
            // whose connectable has no binding yet and whose provider matches it or is unset.
            if (e.NewNode is IDataConnection) {
              resetConnectionList = true;
              IDataConnection newConnection = (IDataConnection)e.NewNode;
              IWindowService windowService = ServiceManager.Windows;
              foreach (IWindow window in windowService) {
                if (window != null) {
                  IConnectable connectable = null;
                  IToolWindow tw = window as IToolWindow;
                  if (tw != null) {
                    // A tool window is only consulted once its hosted control exists; windows
                    // whose control is not yet created are skipped.
                    if (tw.IsControlCreated) {
                      connectable = tw.HostedControl as IConnectable;
                    }
                  } else {
                    IDocumentWindow dw = window as IDocumentWindow;
                    if (dw != null) {
                      connectable = dw.Document as IConnectable;
                    }
                  }
                  if (connectable != null) {
                    // A Guid.Empty provider on the connectable accepts a connection from any
                    // provider.
                    if (connectable.Provider == Guid.Empty ||
                      connectable.Provider == newConnection.Provider
                      ) {
                      // Existing bindings are kept. Example: if one window is already bound and
                      // another has a null ConnectionSupport, only the second receives the new
                      // connection.
                      if (connectable.ConnectionSupport == null) {
                        connectable.ConnectionSupport = newConnection.ConnectionSupport;
                      }
                    }
                  }
                }
              }
            }
          };
          ((IHierarchy)s).NodeChanged += delegate(object sender, NodeEventArgs e) {
            // Changes such as a rename make the cached names stale.
            if (e.Node is IDataConnection) {
              resetConnectionList = true;
            }
          };
          ((IHierarchy)s).NodeDeleted += delegate(object sender, NodeEventArgs e) {
            if (e.Node is IDataConnection) {
              resetConnectionList = true;
              IDataConnection connection = (IDataConnection)e.Node;
              // Windows are scanned only when the deleted connection's support object has been
              // created; otherwise the loop is skipped entirely.
              if (((DataConnection)connection).IsConnectionSupportCreated) {
                IWindowService windowService = ServiceManager.Windows;
                foreach (IWindow window in windowService) {
                  IConnectable connectable = null;
                  IToolWindow tw = window as IToolWindow;
                  if (tw != null) {
                    if (tw.IsControlCreated) {
                      connectable = tw.HostedControl as IConnectable;
                    }
                  } else {
                    IDocumentWindow dw = window as IDocumentWindow;
                    if (dw != null) {
                      connectable = dw.Document as IConnectable;
                    }
                  }
                  // Unbinding matches the ConnectionSupport by reference, so only windows sharing
                  // the deleted connection's support object are cleared.
                  if (connectable != null && connectable.ConnectionSupport == connection.ConnectionSupport) {
                    connectable.ConnectionSupport = null;
                  }
                }
              }
            }
          };
          ((IHierarchy)s).NodeMoved += delegate(object sender, NodeAddedEventArgs e) {
            // A move can change the order or membership of the list, so the cache is marked stale.
            if (e.NewNode is IDataConnection) {
              resetConnectionList = true;
            }
          };
        }, null);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static IDataConnection GetCurrentConnection() {
      // The cast assumes the registered ConnectionList command implements IListCommand.
      IListCommand listCommand = (IListCommand)ServiceManager.Commands.FindCommand("ConnectionList", "SytaTor");
      // A disabled list means UpdateStatus found no connectable, so null is returned.
      if (listCommand.Enabled) {
        if (listCommand.SelectedIndex >= 0) {
          // An index past the cache means the combo and cache are out of sync. The exception
          // reports both values, e.g. index 3 with a count of 2.
          if (listCommand.SelectedIndex >= DataConnectionComboBox.currentConnections.Count) {
            throw new InvalidOperationException("listCommand.SelectedIndex = " + listCommand.SelectedIndex + "  currentConnections.Count = " + DataConnectionComboBox.currentConnections.Count);
          }
          return DataConnectionComboBox.currentConnections[listCommand.SelectedIndex];
        } else {
          // With no selection but a non-empty list, the first cached connection counts as current.
          // Example: 2 items, SelectedIndex -1, so currentConnections[0] is returned.
          if (listCommand.Items.Length > 0) {
            if (DataConnectionComboBox.currentConnections.Count == 0) {
              throw new InvalidOperationException("currentConnections.Count == 0");
            }
            return DataConnectionComboBox.currentConnections[0];
          }
        }
      }
      return null;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void CloseConnection_UpdateStatus(ICommand sender, ref CommandStatus e, object p) {
      IDataConnection conn = DataConnectionComboBox.GetCurrentConnection();
      // The button is enabled only for an existing connection that is open, mirroring
      // OpenConnection_UpdateStatus.
      sender.ImageId = 1204;
      sender.Enabled = conn != null && conn.IsOpen;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void CloseConnection_Execute(ICommand sender, ref CommandStatus e, object p) {
      // No null check here: the call relies on CloseConnection_UpdateStatus having disabled the
      // command when there is no current open connection.
      DataConnectionComboBox.GetCurrentConnection().Close();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void OpenConnection_UpdateStatus(ICommand sender, ref CommandStatus e, object p) {
      IDataConnection conn = DataConnectionComboBox.GetCurrentConnection();
      sender.ImageId = 1203;
      sender.Enabled = conn != null && !conn.IsOpen;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void OpenConnection_Execute(ICommand sender, ref CommandStatus e, object p) {
      // Likewise relies on OpenConnection_UpdateStatus enabling the command only when a closed
      // connection is current.
      DataConnectionComboBox.GetCurrentConnection().Open();
    }

    /// <summary>
    /// Notifies the tool windows that it is about to be closed.
    /// </summary>
    /// <remarks>
    /// Subscribe this method to the IDE Closing event.
    /// </remarks>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void ToolWindowsClosing() {
      // Only tool windows with a created control that implements IToolWindowControl are notified.
      foreach (IWindow w in ServiceManager.Windows) {
        IToolWindow tw = w as IToolWindow;
        if (tw != null && tw.IsControlCreated) {
          IToolWindowControl twc = tw.HostedControl as IToolWindowControl;
          if (twc != null) {
            twc.OnToolWindowClosing();
          }
        }
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void ResetConnectionList() {
      // Lets other code in the assembly force a rebuild on the next status update.
      resetConnectionList = true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void FillConnectionList(IConnectable connectable) {
      // While the cache is fresh, the connectable argument is ignored. The cached list reflects
      // the connectable passed at the last rebuild.
      if (!resetConnectionList) return;
      DataConnectionComboBox.currentConnections.Clear();
      DataConnectionComboBox.currentConnections.AddRange(ServiceManager.GetService<IDataConnectionService>().GetConnectionList(connectable));
      // The flag is cleared only after a successful refill. If GetConnectionList throws, the cache
      // stays cleared and the flag stays true.
      resetConnectionList = false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void ConnectionList_UpdateStatus(ICommand sender, ref CommandStatus e, object p) {
      IListCommand listCommand = (IListCommand)sender;
      // A connectable passed with the command takes priority; otherwise the current one is looked
      // up.
      IConnectable connectable = p as IConnectable;
      if (connectable == null)
        connectable = SytaTorUtils.GetConnectable(false);
      sender.Enabled = connectable != null;
      if (connectable != null) {
        // Selection and highlight are reset before clearing, so no stale index refers to removed
        // items.
        listCommand.SelectedIndex = -1;
        listCommand.HighlightItem = null;
        listCommand.Clear();
        FillConnectionList(connectable);
        listCommand.ImageList = null;
        for (int i = 0; i < DataConnectionComboBox.currentConnections.Count; i++) {
          IDataConnection connection = DataConnectionComboBox.currentConnections[i];
          int imageIndex = -1;
          // Images are looked up only for categorized connections and only when a category service
          // exists; otherwise the item is added with image index -1.
          if (connection.CategoryId != Guid.Empty) {
            ICategoryService service = ServiceManager.TryGetService<ICategoryService>();
            if (service != null) {
              ICategoryImageProvider prov = service.GetCategoryImageProvider(connection.ConnectionSupport.Provider);
              // The image list is replaced for each categorized connection by that connection's
              // provider's list, so the list set last is the one kept.
              listCommand.ImageList = prov.GetImageList();
              if (prov.GetImage(connection.CategoryId) != null) {
                // Images are keyed by the category Guid's string form.
                imageIndex = listCommand.ImageList.IndexOfKey(connection.CategoryId.ToString());
              }
            }
          }
          listCommand.AddItem(connection.Name, imageIndex);
          // The selected item is the connection already bound to the connectable, compared by
          // reference, and its text is shown on the command.
          if (connectable.ConnectionSupport != null && connectable.ConnectionSupport.DataConnection == connection) {
            listCommand.SelectedIndex = i;
            sender.Text = listCommand.Items[i].Text;
          }
        }
        IDataConnection connd = null;
        // The highlighted item can differ from the selected one, since it comes from SytaTorUtils
        // and not from the active window's binding.
        connd = SytaTorUtils.GetCurrentConnection(false);
        if (connd != null) {
          // The highlight is matched by connection name rather than by index.
          listCommand.HighlightItem = connd.Name;
        }
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static void ConnectionList_Execute(ICommand sender, ref CommandStatus e, object p) {
      IListCommand listCommand = (IListCommand)sender;
      IConnectable connectable = p as IConnectable;
      if (connectable == null) {
        connectable = SytaTorUtils.GetConnectable(false);
      }
      if (connectable == null) {
        return;
      }
      // Connectables that disallow changing their connection ignore the selection.
      if (connectable.AllowChangeConnection) {
        IDataConnection conn = null;
        // An index of -1 leaves conn null, which unbinds the connectable by setting
        // ConnectionSupport to null.
        if (listCommand.SelectedIndex > -1) {
          conn = DataConnectionComboBox.currentConnections[listCommand.SelectedIndex];
        }
        connectable.ConnectionSupport = (conn == null ? null : conn.ConnectionSupport);
      }
    }
  }
#endregion
}
