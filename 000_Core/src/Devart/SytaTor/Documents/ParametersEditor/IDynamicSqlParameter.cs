using System;
using System.Collections.Generic;

namespace Devart.SytaTor.Documents.ParametersEditor
{
  /// <summary>
  /// A parameter of a SQL text whose value the user gives before it runs.
  /// </summary>
  public interface IDynamicSqlParameter
  {
    string Name { get; }

    string Text { get; set; }

    bool Ignored { get; set; }

    /// <summary>The offsets in the SQL text where the parameter stands.</summary>
    IList<int> Entries { get; }

    void AddEntry(int offset);
  }
}
