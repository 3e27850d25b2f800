using System.Collections.Generic;
using System.Linq;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>The lines of a text split at each '\n' (a line's '\r' stays in it), as a token source gives them.</summary>
  internal class SqlTextLines : List<string>, IStringListEx
  {
    public SqlTextLines(string text)
      : base((text ?? string.Empty).Split('\n'))
    {
    }

    public int TextLength
    {
      get { return this.Sum(line => line.Length + 1) - 1; }
    }

    public bool IsEmpty
    {
      get { return TextLength == 0; }
    }
  }
}
