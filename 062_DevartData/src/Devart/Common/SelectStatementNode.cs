/*
 * Tracks one fragment of a SELECT statement by its start and end positions in the text, with -1
 * meaning unset. Update marks the node as changed so its length comes from ToString instead of the
 * span, and Accept clears that mark.
 */
namespace Devart.Common
{
  public class SelectStatementNode
  {
    internal void Update()
    {
      updated = true;
    }

    internal void Accept()
    {
      updated = false;
    }

    /// <summary>
    /// Shifts only positions that are set, so -1 stays unset.
    /// </summary>
    internal void UpdateOffset(int offset)
    {
      if (startPosition != -1)
        startPosition += offset;
      if (endPosition != -1)
        endPosition += offset;
    }

    internal virtual string ToString(string asKeyword)
    {
      return ToString();
    }
 
    internal int Length
    {
      get 
      {
        // The span is inclusive: a start of 7 and an end of 12 give a length of 6.
        return Current ? endPosition - startPosition + 1 : ToString().Length; 
      }
    }

    internal bool Current
    {
      get
      {
        return !updated && Binded;
      }
    }

    internal bool Binded
    {
      get
      {
        return startPosition != -1;
      } 
    }

    internal bool Marker
    {
      get
      {
        // A marker has a start position but no end.
        return startPosition != -1 && endPosition == -1;
      } 
    }

    internal int startPosition = -1;
    internal int endPosition = -1;
    private bool updated = false;
  }
}
