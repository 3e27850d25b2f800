using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;

namespace ysxA
{
  /// <summary>
  /// A node of the highlight token tree: the highlight context helper stores each highlight item at the node
  /// that the item's token types lead to from the root (-1), so items that begin with the same tokens share
  /// a path; the caret word state walks it as tokens come and gathers the items below the node reached.
  /// </summary>
  internal class OsQn
  {
    private readonly int token;
    private readonly List<HighlightItem> items = new List<HighlightItem>();
    private List<OsQn> children;

    public OsQn(int token)
    {
      this.token = token;
    }

    /// <summary>The child reached by the token type, or null.</summary>
    public OsQn zsQ7(int tokenType)
    {
      if (children != null)
        foreach (OsQn child in children)
          if (child.token == tokenType)
            return child;
      return null;
    }

    /// <summary>Adds a child node.</summary>
    public void GsQG(OsQn child)
    {
      if (children == null)
        children = new List<OsQn>();
      children.Add(child);
    }

    /// <summary>The highlight items whose token path ends at this node.</summary>
    public List<HighlightItem> bssO()
    {
      return items;
    }

    /// <summary>The child nodes, or null while there are none.</summary>
    public IList<OsQn> Dssc()
    {
      return children;
    }
  }
}
