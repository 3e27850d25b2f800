using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// One text line of the editor's line store (IEditorSettings): its text, one style code per
  /// character (low byte the syntax style index, the bits above it a TokenKind, as the renderers
  /// read them), its LineState bits and the highlighter's state at its start and end.
  /// </summary>
  internal class LineContent : VelneNo.Syntax.IStringItem
  {
    private string text;
    private short[] styles;
    private LineState state;
    private int startState;
    private int endState;

    public LineContent(string text)
    {
      pv(text);
    }

    public string GetText()
    {
      return text;
    }

    /// <summary>The text (077's line item form).</summary>
    public string String
    {
      get { return text; }
      set { pv(value); }
    }

    /// <summary>The style code of the character at index.</summary>
    public short GetTextDataItem(int index)
    {
      return styles[index];
    }

    /// <summary>The number of style codes, one a character.</summary>
    public int GetLength()
    {
      return styles.Length;
    }

    public string pu()
    {
      return text;
    }

    /// <summary>
    /// Sets the text; the style codes are kept for the characters that remain and zero for the
    /// new ones.
    /// </summary>
    public void pv(string value)
    {
      text = value ?? string.Empty;
      short[] result = new short[text.Length];
      if (styles != null)
        Array.Copy(styles, result, Math.Min(styles.Length, result.Length));
      styles = result;
    }

    public short[] GetStyles()
    {
      return styles;
    }

    public short[] pw()
    {
      return styles;
    }

    public void SetStyles(short[] value)
    {
      px(value);
    }

    /// <summary>Takes the codes for as many characters as the line has; missing ones are zero.</summary>
    public void px(short[] value)
    {
      short[] result = new short[text.Length];
      if (value != null)
        Array.Copy(value, result, Math.Min(value.Length, result.Length));
      styles = result;
    }

    public LineState GetState()
    {
      return state;
    }

    public void SetState(LineState value)
    {
      state = value;
    }

    public LineFlags py()
    {
      return (LineFlags)state;
    }

    public void pz(LineFlags value)
    {
      state = (LineState)value;
    }

    public int GetStartState()
    {
      return startState;
    }

    public void SetStartState(int value)
    {
      startState = value;
    }

    public int GetEndState()
    {
      return endState;
    }

    public void SetEndState(int value)
    {
      endState = value;
    }

    /// <summary>
    /// Sets (value true) or clears the kind's bits in the style codes of length characters from
    /// start; the range is cut at the line's end.
    /// </summary>
    public void ApplyStyle(int start, int length, TokenKind kind, bool value)
    {
      Line.a(ref styles, start, length, kind, value);
    }
  }
}
