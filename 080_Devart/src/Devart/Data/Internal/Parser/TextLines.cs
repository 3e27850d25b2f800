using System;
using System.Collections.Generic;
using System.IO;
using System.Text;


namespace Devart.Data.Internal.Parser
{
  /// <summary>
  /// Represents a line-oriented document model.
  /// </summary>
  internal class TextLines : List<string>
  {
    /// <summary>
    /// Sorted indexes of lines that end with a bare '\n' rather than lineSeparator. Lines are added
    /// in increasing order, which keeps BinarySearch valid.
    /// </summary>
    private List<int> lfLineIndexes;
    private string lineSeparator = "\r\n";
    /// <summary>
    /// Initializes a new instance of the <see cref="TextLines"/> class.
    /// </summary>
    public TextLines()
    {
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="TextLines"/> class.
    /// </summary>
    /// <param name="reader">A <see cref="TextReader"/> that reads lines of content to be loaded into the document model.</param>
    public TextLines(TextReader reader)
    {
      string line;
      while ((line = reader.ReadLine()) != null)
        Add(line);
    }
    /// <summary>
    /// Returns the content of the document model.
    /// </summary>
    public virtual string GetText()
    {
      StringBuilder stringBuilder = new StringBuilder();
      for (int index = 0; index < Count; ++index)
      {
        stringBuilder.Append(GetLine(index));
        // Lines listed in lfLineIndexes get back their bare '\n'. Every other line gets
        // lineSeparator.
        if (lfLineIndexes != null && lfLineIndexes.BinarySearch(index) > -1)
          stringBuilder.Append('\n');
        else
          stringBuilder.Append(lineSeparator);
      }
      // This removes the separator that was appended after the last line.
      if (Count != 0)
        stringBuilder.Remove(stringBuilder.Length - GetLineSeparatorAt(Count - 1).Length, GetLineSeparatorAt(Count - 1).Length);
      return stringBuilder.ToString();
    }
    /// <summary>
    /// Replaces the current content of the document model with the specified string.
    /// </summary>
    /// <param name="text">A string that contains lines of content to be loaded into the document model.</param>
    public virtual void SetText(string text)
    {
      Clear();
      lfLineIndexes = null;
      if (text == null || text == string.Empty)
        return;
      StringReader stringReader = new StringReader(text);
      int offset = 0;
      int length = text.Length;
      int lineNumber = 0;
      string line;
      while ((line = stringReader.ReadLine()) != null)
      {
        Add(line);
        offset += line.Length;
        // StringReader.ReadLine drops the separator, so offset is moved past it here: by one for a
        // lone '\r' or '\n', and by two for "\r\n".
        if (offset + 1 < length)
        {
          if (text[offset] != '\r' || text[offset + 1] != '\n')
          {
            ++offset;
            if (lfLineIndexes == null)
              lfLineIndexes = new List<int>();
            lfLineIndexes.Add(lineNumber);
          }
          else
            offset += 2;
        }
        ++lineNumber;
      }
      // A trailing empty line is added when the text ends with a separator or yields no lines, so
      // there is always a line to continue on. For example, "a\r\n" gives the lines "a" and "".
      if (Count != 0 && text[length - 1] != '\r' && text[length - 1] != '\n')
        return;
      Add(string.Empty);
    }
    /// <summary>
    /// Returns the default line separator, "\r\n" unless it has been changed.
    /// </summary>
    public string GetLineSeparator()
    {
      return lineSeparator;
    }
    public void SetLineSeparator(string separator)
    {
      if (!(lineSeparator != separator))
        return;
      lineSeparator = separator;
    }
    /// <summary>
    /// Gets the line at the specified position in the document.
    /// </summary>
    /// <param name="index">The zero based position of the line to get.</param>
    public string GetLine(int index)
    {
      return base[index];
    }
    public void SetLine(int index, string line)
    {
      base[index] = line;
    }
    public IList<int> GetLfLineIndexes()
    {
      return lfLineIndexes;
    }
    public bool IsEmpty()
    {
      if (Count != 0)
        return Count == 1 && string.IsNullOrEmpty(GetLine(0));
      return true;
    }
    public int GetLineLength(int index)
    {
      return GetLine(index).Length;
    }
    /// <summary>
    /// Example: for the lines "ab" and "cd" with "\r\n", column 1 on line 1 gives 2 + 2 + 1 = 5.
    /// Line indexes past the end count zero characters plus a separator, and the column is clamped
    /// to the line length.
    /// </summary>
    public int GetOffset(int column, int line)
    {
      int count = Count;
      int offset = 0;
      for (int index = 0; index < line; ++index)
      {
        int separatorLength = lfLineIndexes != null && lfLineIndexes.BinarySearch(index) > -1 ? 1 : lineSeparator.Length;
        offset += (index < count ? base[index].Length : 0) + separatorLength;
      }
      if (line < count)
        offset += Math.Min(column, base[line].Length);
      return offset;
    }
    public string GetLineSeparatorAt(int index)
    {
      if (lfLineIndexes != null && lfLineIndexes.BinarySearch(index) > -1)
        return '\n'.ToString();
      return GetLineSeparator();
    }
  }
}
