/*
 * Delegates for fetching child nodes and refreshing a node during an async UI operation. The
 * handler may change errorAction, which is passed by reference.
 */
using System.Collections;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor;

namespace SytaTor.UI
{
	internal delegate IList GetChildNodesHandler(IAsyncUIOperation operation, INode parentNode, bool recursive, bool rootBranch, ref HierarchyErrorAction errorAction);

	internal delegate void RefreshNodeHandler(IAsyncUIOperation operation, INode node, bool force);
}
