using System;

namespace Devart.Shell.TextCompare
{
  /// <summary>
  /// Represents a block scope.
  /// </summary>
  public struct BlockScope : IBlockScope
  {
    #region Fields
    /// <summary>
    /// The start line.
    /// </summary>
    public int StartLine;
    /// <summary>
    /// The end line.
    /// </summary>
    public int EndLine;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="BlockScope"/> structure.
    /// </summary>
    /// <param name="startLine">The start line.</param>
    /// <param name="endLine">The end line.</param>
    public BlockScope(int startLine, int endLine)
    {
      StartLine = startLine;
      EndLine = endLine;
    }
    #endregion

    #region Properties
    public bool IsEmpty
    {
      // A scope with equal start and end is empty, so the end line is exclusive; for example 5:5
      // has no lines.
      get { return StartLine == EndLine; }
    }
    #endregion

    /// <summary>
    /// An empty block.
    /// </summary>
    public static readonly BlockScope Empty = new BlockScope(0, 0);
    
    #region Methods
    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
    {
      return string.Format("{0}:{1}", StartLine, EndLine);
    }
    #endregion

    #region IBlockScope Members

    public int CompareTo(IBlockScope other)
    {
      // Orders by start line, then by end line, both ascending.
      int result = StartLine.CompareTo(other.StartLine);
      if (result == 0)
        result = EndLine.CompareTo(other.EndLine);
      return result;
    }

    /// <summary>
    /// Explicit accessors let the interface write the public fields; through a boxed interface the
    /// copy is changed, not the original struct.
    /// </summary>
    int IBlockScope.StartLine
    {
      get { return StartLine; }
      set { StartLine = value; }
    }

    int IBlockScope.EndLine
    {
      get { return EndLine; }
      set { EndLine = value; }
    }
    #endregion
  }
}
