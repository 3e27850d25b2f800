/*
 * Carries the parent node and the nested hierarchy unfolded beneath it for an event.
 */
using System;
using Devart.Shell;

namespace Devart.SytaTor.UI.Tree
{
	public class HierarchyUnfoldingEventArgs : EventArgs
	{
		public INode ParentNode;
		public IHierarchy NestedHierarchy;

		public HierarchyUnfoldingEventArgs(INode parentNode, IHierarchy nestedHierarchy)
		{
			ParentNode = parentNode;
			NestedHierarchy = nestedHierarchy;
		}
	}
}
