/*
 * Builds a tree of highlight items keyed by int token. Each node stores its token, a list of
 * items, a link to its parent and a map of children sorted by token. AddNode attaches a child and
 * sets its Parent, and FindNode looks up a direct child by token.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;

namespace Devart.SytaTor.ZalbeLia
{
  internal class HighlightItemNode
  {
    #region Private Members

    int _token;
    HighlightItemNode _parent;
    SortedList<int, HighlightItemNode> _children;
    readonly List<HighlightItem> _items = new List<HighlightItem>();

    #endregion

    #region Constructor

    [MethodImpl(MethodImplOptions.NoInlining)]
    public HighlightItemNode(int token)
    {
      Token = token;
    }

    #endregion

    #region Public Methods

    #region Public Properties

    public int Token
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _token; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      private set { _token = value; }
    }

    public List<HighlightItem> Items
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _items; }
    }

    public HighlightItemNode Parent
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _parent; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal set { _parent = value; }
    }

    /// <summary>
    /// Returns null rather than an empty sequence until the first child is added, so callers must
    /// check before they enumerate.
    /// </summary>
    public IEnumerable<HighlightItemNode> Children
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        if (_children == null)
        {
          return null;
        }

        return _children.Values;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public HighlightItemNode FindNode(int token)
    {
      HighlightItemNode result;		
      // Returns null when the node has no children yet or when no direct child has this token;
      // deeper levels are not searched.
      if (_children == null || !_children.TryGetValue(token, out result))
      {
        return null;
      }

      return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddNode(HighlightItemNode child)
    {
      // Parent is set before the insert, and SortedList.Add throws ArgumentException if the token
      // is already present. A duplicate child is therefore left pointing at this node without
      // having been added.
      child.Parent = this;

      if (_children == null)
      {
        _children = new SortedList<int, HighlightItemNode>();
      }

      _children.Add(child.Token, child);
    }

    #endregion

    #endregion

  }
}
