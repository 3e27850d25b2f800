using System.Collections.Generic;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// The table a Create, Update or Delete call writes, as the connection reads it to name the
  /// records of the answer: its columns (the key columns among them), its API object name and
  /// whether it is a data extension (whose keys come back as properties).
  /// </summary>
  internal interface IRequestContext
  {
    IEnumerable<ColumnMetadata> GetColumns();

    string GetObjectName();

    bool IsDataExtension();
  }
}
