/*
 * Represents a tree node with an id, display name, description and sort order, plus a list of
 * child nodes.
 */
#region

using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

#endregion

namespace Devart.Shell.NewItemForm
{
	[DebuggerDisplay("{Name}")]
	internal class Node
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Node()
		{
			// The list is created here and its setter is private, so Items is never null and
			// callers change children only through the list itself.
			Items = new List<Node>();
		}

		public string Id { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
		public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
		public string Description { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
		public int Order { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
		public IList<Node> Items { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
	}
}
