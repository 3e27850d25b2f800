using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
  /// <summary>
  /// Represents a element in Resolve match search tree
  /// </summary>
  internal class ResolveMatchNode
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ResolveMatchNode"/> class.
    /// </summary>
    /// <param name="declaration">The declaration.</param>
    /// <param name="parent">The parent.</param>
    /// <param name="isChainEnd">if set to <c>true</c> [is chain end].</param>
    public ResolveMatchNode(IDeclaration declaration, ResolveMatchNode parent, bool isChainEnd)
    {
      this.Declaration = declaration;
      this.Parent = parent;
      this.IsChainEnd = isChainEnd;
    }

    /// <summary>
    /// Gets the declaration.
    /// </summary>
    /// <value>The declaration.</value>
    public IDeclaration Declaration { get; private set; }

    /// <summary>
    /// Gets the parent.
    /// </summary>
    /// <value>The parent.</value>
    public ResolveMatchNode Parent { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this instance is chain end.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is chain end; otherwise, <c>false</c>.
    /// </value>
    public bool IsChainEnd { get; private set;}

    /// <summary>
    /// Gets or sets the children.
    /// </summary>
    /// <value>The children.</value>
    public IList<ResolveMatchNode> Children { get; set; }
  }
}
