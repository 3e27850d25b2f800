/*
 * Holds a named piece of text with a fixed length and a start position and text that can both
 * change. GetPrecedingIndex and SetStartAfterLength convert between the start and an index one gap
 * of length plus one before it, and each undoes the other.
 */
using System.Runtime.CompilerServices;

namespace TextRanges
{
  internal class TextRange
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TextRange(string name, string text, int start, int length)
    {
      _name = name;
      _text = text;
      _start = start;
      // A zero length is replaced by the name's length plus one, so the name "id" gives 3; a null
      // name with zero length throws here.
      _length = length == 0 ? name.Length + 1 : length;
    }

    /// <summary>
    /// Copies all four fields, so a later SetText or SetStart on either instance leaves the other
    /// unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TextRange(TextRange other)
    {
      _name = other._name;
      _text = other._text;
      _start = other._start;
      _length = other._length;
    }

    public string Name
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return _name; }
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetText()
    {
      return _text;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetText(string text)
    {
      _text = text;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetStart()
    {
      return _start;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetStart(int start)
    {
      _start = start;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetLength()
    {
      return _length;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetPrecedingIndex()
    {
      // Example: start 10 and length 3 give 6, and SetStartAfterLength(6) brings the start back to
      // 10.
      return _start - _length - 1;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetStartAfterLength(int index)
    {
      _start = index + _length + 1;
    }

    private readonly string _name;
    private string _text;
    private int _start;
    private readonly int _length;
  }
}
