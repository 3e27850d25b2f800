using System;
using Devart.Shell.Common.Text;
using Devart.Shell.Core.TextEditor;
using Devart.Shell.Core;

namespace Devart.Shell
{
  #region FindTextHexEngine

  /// <summary>
  /// Searches source for the byte pattern data, forward or backward, wrapping around once at the
  /// buffer edge.
  /// </summary>
  public class FindTextHexEngine
  {
    #region Private Fields

    // Source is buffer will looking in
    private readonly byte[] source;
    // Data is pattern
    private readonly byte[] data;

    // Indicator of boundary passing
    private bool boundPassed;

    // Direction of search (1 - to down, -1 - to up)
    private readonly int MethodDirection;

    //  Start position in buffer for looking
    private int currentPosition;
    // Initial search position
    private int initPosition;

    // The most important field !!!
    // Index of founded text in buffer
    private ITextAddress founding;

    #endregion Private Fields

    /// <summary>
    /// Original constructor.
    /// </summary>
    /// <param name="source">Source data buffer.</param>
    /// <param name="data">Pattern to find.</param>
    /// <param name="options">Search options.</param>
    public FindTextHexEngine(byte[] source, byte[] data, FindReplaceOptions options)
    {
      // A pattern longer than the buffer cannot match.
      if (source == null || data == null || data.Length > source.Length)
        throw new ArgumentException("Invalid constructor parameters");

      this.source = source; this.data = data;
      if ((options & FindReplaceOptions.IsSearchUp) != 0)
      {
        // An upward search starts at the last byte of the buffer.
        MethodDirection = -1; initPosition = source.Length; currentPosition = source.Length - 1;
      }
      else
      {
        MethodDirection = 1; initPosition = currentPosition = 0;
      }
    }

    /// <summary>
    /// Start position for searching in buffer
    /// </summary>
    public int StartPosition
    {
      // Setting a start position also resets the wrap state.
      set { boundPassed = false; initPosition = currentPosition = value; }
      get { return initPosition; }
    }

    /// <summary>
    /// Result of search, may be null if text not found
    /// </summary>
    public ITextAddress SearchResult
    {
      get { return founding; }
    }

    /// <summary>
    /// Readonly boundary passed boolean
    /// </summary>
    public bool BoundPassed
    {
      get { return boundPassed; }
    }

    /// <summary>
    /// Finding first occurrence of needed pattern
    /// </summary>
    /// <returns>TextAddress of founding pattern or null</returns>
    public ITextAddress GetFirst()
    {
      founding = null; int i, j, k;
      while (!stop())
      {
        // The finally block advances the position even when a match is returned, so a later call
        // resumes past that match.
        try
        {
          // Searching down, k points at the pattern's first byte. Searching up, it points at the
          // last byte and the comparison walks backward.
          k = currentPosition; i = (MethodDirection > 0) ? 0 : data.Length - 1;
          // The loop ends once i leaves the pattern, meaning every byte matched, or on the first
          // mismatch or at the edge of the buffer.
          while (!compareRange(i) && k >= 0 && k < source.Length && source[k] == data[i])
          { k += MethodDirection; i += MethodDirection; }

          if (compareRange(i))
          {
            // Example: an upward search with currentPosition 9 and a 3-byte pattern matches bytes
            // 7 to 9, giving the address 7 to 10.
            j = (MethodDirection > 0) ? currentPosition : currentPosition - data.Length + 1;
            return founding = new TextAddress(string.Empty, null, j, j + data.Length);
          }
        }
        finally { iterIterator(); }
      }
      return founding;
    }

    #region Support functions
    private bool compareRange(int iter)
    {
      return (((iter < 0) || (iter >= (data.Length))));
    }

    // Condition of while (iterating) loop
    private bool stop()
    {
      // A forward search stops after it has wrapped and come back to its start.
      return ((boundPassed && MethodDirection > 0 && (currentPosition >= initPosition)) ||
            (boundPassed && MethodDirection < 0 && (currentPosition <= initPosition)));
    }
    
    private void iterIterator()
    {
      currentPosition = currentPosition + MethodDirection;
      if (!boundPassed)
      {
        // A forward search wraps to 0 once the pattern would no longer fit before the end.
        if (((MethodDirection > 0) && ((currentPosition + data.Length) > source.Length)))
        {
          currentPosition = 0; boundPassed = true;
        }
        else if (((MethodDirection < 0) && ((currentPosition - data.Length + 1) < 0)))
        {
          currentPosition = source.Length - 1; boundPassed = true;
        }
      }
    }
    #endregion
  }
  #endregion
}
