/*
 * A node of the resolve tree. It holds a declaration (null for the root and for placeholder
 * steps), a link back to its parent, a chain-end flag, and a children list.
 */
using System.Collections.Generic;
namespace Devart.SytaTor.ZalbeLia
{
	using System.Collections.Generic;
	using Devart.SytaTor.DeclarationRepository;
	using Devart.Shell;

	internal class ResolveMatchNode
	{
		IDeclaration declaration;
		ResolveMatchNode parent;
		bool isChainEnd;
		IList<ResolveMatchNode> children;

		public ResolveMatchNode(IDeclaration declaration, ResolveMatchNode parent, bool isChainEnd)
		{
			this.Declaration = declaration;
			this.Parent = parent;
			this.IsChainEnd = isChainEnd;
		}

		public IDeclaration Declaration
		{
			get { return this.declaration; }
			private set { this.declaration = value; }
		}

		public ResolveMatchNode Parent
		{
			get { return this.parent; }
			private set { this.parent = value; }
		}

		public bool IsChainEnd
		{
			get { return isChainEnd; }
			private set { this.isChainEnd = value; }
		}

		/// <summary>
		/// Null means no children. The setter is public so the tree builder can create the list
		/// when the first child is added.
		/// </summary>
		public IList<ResolveMatchNode> Children
		{
			get { return children; }
			set { children = value; }
		}
	}
}
