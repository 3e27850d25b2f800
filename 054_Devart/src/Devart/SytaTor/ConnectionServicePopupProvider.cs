/*
 * Supplies the context-menu commands for the data-connection tree, on a HierarchyPopupProvider
 * bound to DataConnectionService. Initialize adds a create-connection command and ties it to its
 * handler and its enabling check. A delete of two or more nodes goes through ConfirmDeleteNodes:
 * ConnectionsToDeleteDocuments finds the open documents that use those connections, the user is
 * asked, and those documents are closed (saved if dirty) before DataConnectionService removes the
 * nodes. A delete of fewer nodes goes to the base class. CanRefresh narrows the nested check for
 * connections whose support has not been created while no popup menu is showing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
  /// <summary>
  /// Provides the popup menu commands for the Connection Service
  /// </summary>
  public class ConnectionServicePopupProvider : HierarchyPopupProvider
  {
    private const int adt = 300;

    public ConnectionServicePopupProvider()
      : base(typeof(DataConnectionService))
    {
    }

    protected override void Initialize(string commandGroup, string commandPrefix)
    {
      base.Initialize(commandGroup, commandPrefix);
      // Registers the create-connection command in the "SytaTor" group as a button with the value
      // 260. The next call binds CreateConnection to run it and EnableCreateConnectionCommand to
      // set its state.
      RegisterCommandInfo("NewConnectionNew", "SytaTor", 260,
        CommandBarControlType.Controlml_Button);
      RegisterCommandHandlers("NewConnectionNew", "SytaTor", CreateConnection, EnableCreateConnectionCommand);
    }

    protected override bool ConfirmDeleteNodes(IList<INode> nodes)
    {
      // Starts from the multiple-removal question and appends a note only when some open document
      // uses one of the connections.
      string message = CommonServicesSR.DataConnection_ConfirmRemoveMultiple;
      List<IDocument> documentsToClose = ConnectionsToDeleteDocuments(nodes);
      if (documentsToClose.Count > 0)
        message += CommonServicesSR.DataConnection_ConfirmRemoveNoteMultiple;

      // True only if the user agrees and, when documents were found, CloseDocuments also returns
      // true. Short-circuiting means nothing is closed after a "no". With no affected documents no
      // close is attempted.
      return ServiceManager.Messages.AskQuestion(ServiceManager.Windows.DialogOwner, message) &&
        (documentsToClose.Count == 0 || ServiceManager.Documents.CloseDocuments(documentsToClose, SaveOptions.SaveIfDirty));
    }

    protected override void DoDelete(ICommand command, ref CommandStatus status, object instance)
    {
      // A null instance, a non-list instance or a list of fewer than two nodes goes to the base
      // handler.
      status = CommandStatus.CommandStatus_NotSupported;
      IList<INode> nodes = instance as IList<INode>;
      if (nodes == null || nodes.Count < 2)
        base.DoDelete(command, ref status, instance);
      else
      {
        if (nodes != null && ConfirmDeleteNodes(nodes))
        {
          // The whole list goes to the parent hierarchy of the first node, which must be a
          // DataConnectionService or the cast throws. Status becomes Enabled even when the user
          // declines, so the command counts as handled.
          DataConnectionService connectionService = (DataConnectionService)nodes[0].ParentHierarchy;
          connectionService.DeleteNodes(nodes);
        }
        status = CommandStatus.CommandStatus_Enabled;
      }
    }

    protected override bool CanRefresh(ICommand command, INode node, bool checkNested)
    {
      // For a DataConnection without created connection support, and only while no popup menu is
      // visible, the nested check is turned off. For other nodes, or with the menu open, the
      // caller's checkNested passes through unchanged.
      DataConnection connection = node.NodeObject as DataConnection;
      if (connection != null)
        if (!connection.IsConnectionSupportCreated)
          if (!ServiceManager.GetService<IPopupService>().PopupMenuVisible)
            checkNested = false;
      return base.CanRefresh(command, node, checkNested);
    }

    private List<IDocument> ConnectionsToDeleteDocuments(IList<INode> nodes)
    {
      List<IDocument> documentsToClose = new List<IDocument>();
      IConnectable connectable;

      // Documents are matched against the node list by nodes.Contains, so the list's items must be
      // the connection objects themselves. An IConnectable document is tested only through its
      // ConnectionSupport, never through UsedConnections.
      foreach (IDocument document in ServiceManager.Documents)
      {
        connectable = document as IConnectable;
        if (connectable != null)
        {
          if (connectable.ConnectionSupport != null && nodes.Contains(connectable.ConnectionSupport.DataConnection))
            documentsToClose.Add(document);
        }
        else
        {
          IDataConnectionUser docUser = document as IDataConnectionUser;
          if (docUser != null && docUser.UsedConnections != null)
            foreach (IDataConnection dataConnection in docUser.UsedConnections)
              if (nodes.Contains(dataConnection))
              {
                // The break stops at the first matching connection, so each document is added at
                // most once.
                documentsToClose.Add(document);
                break;
              }
        }
      }
      return documentsToClose;
    }

    private void EnableCreateConnectionCommand(ICommand command, ref CommandStatus status, object instance)
    {
      // Enabled and visible for a single IDataConnection, an empty IList, or a list made only of
      // IDataConnection items. For example [conn, conn] shows the command, while [conn, other]
      // hides it because the loop stops at the first non-connection. Null and other types also
      // hide it.
      bool enable = instance is IDataConnection;
      if(!enable)
      {
        IList list = instance as IList;
        if (list != null)
        {
          enable = (list.Count == 0);
          if (!enable)
            foreach (object item in list)
            {
              enable = item is IDataConnection;
              if (!enable) break;
            }
        }
      }
      
      command.Enabled = enable;
      command.Visible = enable;
    }

    private void CreateConnection(ICommand command, ref CommandStatus status, object instance)
    {
      // Status and instance are not used; the prompt goes through IDataConnectionService with
      // Guid.Empty and true.
      ServiceManager.GetService<IDataConnectionService>().PromptAndAddConnection(Guid.Empty, true);
    }

    private void Delete(ICommand command, ref CommandStatus status, object instance)
    {
      status = CommandStatus.CommandStatus_NotSupported;
      INode node = null;
      IList<INode> nodes = instance as IList<INode>;

      if (nodes != null && nodes.Count == 1)
        node = nodes[0];
      else
        node = instance as INode;
      if (node != null)
      {
        if (node != null && node.ParentHierarchy.HierarchyWindow != null)
        {
          node.ParentHierarchy.HierarchyWindow.DeleteNode(node);
          status = CommandStatus.CommandStatus_Enabled;
        }
      }
      else
      {
        if (nodes != null && ConfirmDeleteNodes(nodes))
        {
          IHierarchy hierarchyForCommandProcessing = nodes[0].ParentHierarchy;
        }
        status = CommandStatus.CommandStatus_Enabled;
      }
    }

    private static bool GetPropertyValueBool(IHierarchy hierarchy, string name)
    {
      IPropertyProvider provider = hierarchy as IPropertyProvider;
      return provider != null && provider.IsPropertySupported(name) && (bool)provider.GetProperty(name);
    }

    private void Delete_UpdateStatus(ICommand command, ref CommandStatus status, object instance)
    {
      INode node = instance as INode;
      bool enabled = false;
      if (node != null)
      {
        enabled = node.CanDeleteNode && GetPropertyValueBool(node.ParentHierarchy, "AllowDelete");
      }
      else
      {
        IList nodes = instance as IList;
        if (nodes != null)
        {
          enabled = true;
          if (enabled && nodes.Count > 1)
            enabled = CanMultiDelete();
        }
      }

      command.Enabled = enabled;
      command.Visible = enabled;
    }
  }
}
