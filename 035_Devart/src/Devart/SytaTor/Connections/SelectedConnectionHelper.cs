/*
 * Collects the distinct data connections behind a hierarchy window's selection by mapping each
 * selected node to its top-level node.
 */
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.Connections
{
    internal static class SelectedConnectionHelper
    {
        internal static IList<global::Devart.SytaTor.IDataConnection> GetSelectedConnections(IHierarchyWindow hierarchyWindow)
        {
            List<global::Devart.SytaTor.IDataConnection> list = new List<global::Devart.SytaTor.IDataConnection>();
            global::Devart.SytaTor.IDataConnection item;
            foreach (global::Devart.Shell.INode node in hierarchyWindow.SelectedNodes)
            {
                // Several selected children of one connection yield that connection once, and
                // top-level nodes that are not IDataConnection are skipped.
                item = hierarchyWindow.GetTopLevelNode(node) as global::Devart.SytaTor.IDataConnection;
                if (item != null && !list.Contains(item))
                {
                    list.Add(item);
                }
            }
            return list;
        }
    }
}
