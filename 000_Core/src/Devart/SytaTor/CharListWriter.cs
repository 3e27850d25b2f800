using System;
using System.IO;
using System.Text;

namespace Devart.SytaTor
{
  /// <summary>
  /// A TextWriter that appends what is written to a CharList.
  /// </summary>
  public class CharListWriter : TextWriter
  {
    private readonly CharList list;

    public CharListWriter(CharList list)
    {
      this.list = list;
    }

    public override Encoding Encoding
    {
      get { return Encoding.Unicode; }
    }

    public override void Write(char value)
    {
      list.Add(value);
    }

    public override void Write(string value)
    {
      list.AddRange(value);
    }

    public override void Write(char[] buffer, int index, int count)
    {
      list.AddRange(buffer, index, count);
    }
  }
}
