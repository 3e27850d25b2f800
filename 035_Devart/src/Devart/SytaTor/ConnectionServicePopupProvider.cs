/*
 * Adds data-connection commands to the popup menu of the DataConnectionService hierarchy and
 * changes how the base hierarchy deletes and refreshes nodes. Deleting two or more connections
 * goes through ConfirmDeleteNodes. That method uses GetConnectedDocs to find open documents bound
 * to those connections and closes them only after the user agrees. The update handlers set Enabled
 * and Visible to the same value, so a disabled entry is also hidden.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
    /// <summary>
    /// Represents the popup provider for data connections.
    /// </summary>
    public class ConnectionServicePopupProvider : HierarchyPopupProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionServicePopupProvider"/> class.
        /// </summary>
        public ConnectionServicePopupProvider() : base(typeof(DataConnectionService))
        {
        }

        /// <summary>
        /// Registers the "NewConnectionNew" popup entry under the "SytaTor" group and wires it to
        /// the new-connection prompt. Base registration runs first so the standard hierarchy
        /// commands exist before this one is added.
        /// </summary>
        protected override void Initialize(string commandGroup, string commandPrefix)
        {
            base.Initialize(commandGroup, commandPrefix);
            RegisterCommandInfo("NewConnectionNew", "SytaTor",
                110, CommandBarControlType.PopupMenu);
            RegisterCommandHandlers("NewConnectionNew", "SytaTor",
                PromptNewConnection, UpdateCommand<IDataConnection>);
        }

        /// <summary>
        /// Returns true only if the user agrees and, when documents use any of these connections,
        /// all of those documents close. Because of the short-circuit, no document is closed if the
        /// user declines. The note about open documents is added to the question only when at least
        /// one such document exists.
        /// </summary>
        protected override bool ConfirmDeleteNodes(IList<INode> nodes)
        {
            string msg = CommonServicesSR.DataConnection_ConfirmRemoveMultiple;
            List<IDocument> docs = GetConnectedDocs(nodes);
            if (docs.Count > 0)
            {
                msg += CommonServicesSR.DataConnection_ConfirmRemoveNoteMultiple;
            }
            return ServiceManager.Messages.AskQuestion(ServiceManager.Windows.DialogOwner, msg) &&
                (docs.Count == 0 || ServiceManager.Documents.CloseDocuments(docs, SaveOptions.YesNoCancel));
        }

        /// <summary>
        /// Non-list instances and lists of zero or one node go to the base class. Only selections
        /// of two or more nodes are deleted here, in one DeleteNodes call on the first node's
        /// hierarchy cast to DataConnectionService. Status ends as Done whether or not the user
        /// confirmed.
        /// </summary>
        protected override void DoDelete(ICommand command, ref CommandStatus status, object instance)
        {
            status = CommandStatus.Unsupported;
            IList<INode> nodeList = instance as IList<INode>;
            if (nodeList == null || nodeList.Count < 2)
            {
                base.DoDelete(command, ref status, instance);
                return;
            }
            if (nodeList != null && ConfirmDeleteNodes(nodeList))
            {
                IHierarchy hierarchy = nodeList[0].ParentHierarchy;
                ((DataConnectionService)hierarchy).DeleteNodes(nodeList);
            }
            status = CommandStatus.Done;
        }

        /// <summary>
        /// For a connection whose connection support has not been created yet, nested nodes are
        /// left out of the check unless the popup menu is currently visible.
        /// </summary>
        protected override bool CanRefresh(ICommand command, INode node, bool checkNested)
        {
            if (node.NodeObject is DataConnection &&
                !((DataConnection)node.NodeObject).IsConnectionSupportCreated && !ServiceManager.GetService<IPopupService>().PopupMenuVisible)
                checkNested = false;

            return base.CanRefresh(command, node, checkNested);
        }

        /// <summary>
        /// A document that implements IConnectable is matched only through
        /// ConnectionSupport.DataConnection, and the continue stops it from also being tested as
        /// IDataConnectionUser. Other documents match when any of their UsedConnections is among
        /// the nodes, and the break adds each one once. Example: a document using connections A and
        /// B, with nodes [A, B], is added once.
        /// </summary>
        private List<IDocument> GetConnectedDocs(IList<INode> nodes)
        {
            List<IDocument> list = new List<IDocument>();
            foreach (IDocument doc in ServiceManager.Documents)
            {
                IConnectable connectable = doc as IConnectable;
                if (connectable != null)
                {
                    if (connectable.ConnectionSupport != null && nodes.Contains((INode)connectable.ConnectionSupport.DataConnection))
                    {
                        list.Add(doc);
                    }
                    continue;
                }
                IDataConnectionUser user = doc as IDataConnectionUser;
                if (user != null && user.UsedConnections != null)
                {
                    foreach (IDataConnection connection in user.UsedConnections)
                    {
                        if (nodes.Contains((INode)connection))
                        {
                            list.Add(doc);
                            break;
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Param enables the command when it is a T, an empty list, or a list whose items are all
        /// T. Null or anything else disables it. Example with T = IDataConnection: [conn1, conn2]
        /// enables it, while a list whose second item is not an IDataConnection stops there and
        /// disables it.
        /// </summary>
        void UpdateCommand<T>(ICommand command, ref CommandStatus status, object param)
            where T : class
        {
            // Instance objects are a container. Checking that all objects support a specific interface.
            bool enableCommand = param is T;
            if (!enableCommand)
            {
                System.Collections.IList list = param as System.Collections.IList;
                if (list != null)
                {
                    enableCommand = list.Count == 0;
                    if (!enableCommand)
                    {
                        foreach (object item in list)
                        {
                            enableCommand = item is T;
                            if (!enableCommand)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            command.Enabled = enableCommand;
            command.Visible = enableCommand;
        }

        /// <summary>
        /// Ignores its arguments and leaves status as it was passed in.
        /// </summary>
        void PromptNewConnection(ICommand command, ref CommandStatus status, object param)
        {
            IDataConnectionService ds = ServiceManager.GetService<IDataConnectionService>();
            ds.PromptAndAddConnection(Guid.Empty, true);
        }

        /// <summary>
        /// A single node, given directly or as the only list entry, is removed through its
        /// hierarchy window, and status becomes Done only if that window exists. On the other path
        /// status ends as Done whatever the user answers, even when param is neither a node nor a
        /// list.
        /// </summary>
        void DeleteConnection(ICommand command, ref CommandStatus status, object param)
        {
            status = CommandStatus.Unsupported;
            INode node = null;
            System.Collections.Generic.IList<INode> nodeList = param as System.Collections.Generic.IList<INode>;
            if (nodeList != null && nodeList.Count == 1)
            {
                node = nodeList[0];
            }
            else
            {
                node = param as INode;
            }

            if (node != null)
            {
                if (node != null && node.ParentHierarchy.HierarchyWindow != null)
                {
                    node.ParentHierarchy.HierarchyWindow.DeleteNode(node);
                    status = CommandStatus.Done;
                }
            }
            else
            {
                if (nodeList != null && ConfirmDeleteNodes(nodeList))
                {
                    IHierarchy hierarchy = nodeList[0].ParentHierarchy;
                }
                status = CommandStatus.Done;
            }
        }

        /// <summary>
        /// True only when the hierarchy is an IPropertyProvider that supports the named property
        /// and returns true for it. Any other hierarchy gives false.
        /// </summary>
        static bool CanMultiDelete(IHierarchy hierarchy, string name)
        {
            IPropertyProvider provider = hierarchy as IPropertyProvider;
            return provider != null && provider.IsPropertySupported(name) && (bool)provider.GetProperty(name);
        }

        /// <summary>
        /// A single node needs both its own CanDeleteNode and the hierarchy's AllowDelete property.
        /// A list of zero or one entries is enabled outright, and only longer lists consult the
        /// parameterless CanMultiDelete.
        /// </summary>
        void UpdateDeleteCommand(ICommand command, ref CommandStatus status, object param)
        {
            INode node = param as INode;
            bool enable = false;

            if (node != null)
            {
                enable = node.CanDeleteNode && CanMultiDelete(node.ParentHierarchy, "AllowDelete");
            }
            else
            {
                System.Collections.IList list = param as System.Collections.IList;
                if (list != null)
                {
                    enable = true;
                    if (enable && list.Count > 1)
                    {
                        enable = this.CanMultiDelete();
                    }
                }
            }
            command.Enabled = enable;
            command.Visible = enable;
        }

    }
}
