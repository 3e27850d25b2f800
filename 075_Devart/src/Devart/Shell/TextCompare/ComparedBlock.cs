/*
 * Pairs a block's line scope with its comparison result and carries a settable structure element
 * index. The constructor rejects a null scope or result, and ordering by CompareTo puts outer
 * blocks before the blocks they enclose.
 */
using System;

namespace Devart.Shell.TextCompare
{
  public class ComparedBlock : IComparedBlock
  {
    private IBlockScope m_scope;
    private IComparedBlockResult m_result;
    private int m_elementIndex;

    public ComparedBlock(IBlockScope scope, IComparedBlockResult result)
    {
      if (scope == null)
        throw new ArgumentNullException("scope");
      if (result == null)
        throw new ArgumentNullException("result");
      this.Scope = scope;
      this.Result = result;
    }

    public IBlockScope Scope
    {
      get
      {
        return m_scope;
      }
      internal set
      {
        m_scope = value;
      }
    }

    public IComparedBlockResult Result
    {
      get
      {
        return m_result;
      }
      private set
      {
        m_result = value;
      }
    }

    public int StructureElementIndex
    {
      get
      {
        return this.m_elementIndex;
      }
      set
      {
        this.m_elementIndex = value;
      }
    }

    /// <summary>
    /// A null other sorts before this block. Otherwise blocks sort by start line, ascending. On
    /// equal starts the arguments are swapped, so the longer block comes first: (5..20) against
    /// (5..10) gives 10.CompareTo(20) &lt; 0.
    /// </summary>
    public int CompareTo(IComparedBlock other)
    {
      if (other == null)
        return 1;
      int num = this.Scope.StartLine.CompareTo(other.Scope.StartLine);
      if (num == 0)
        num = other.Scope.EndLine.CompareTo(this.Scope.EndLine);
      return num;
    }
  }
}
