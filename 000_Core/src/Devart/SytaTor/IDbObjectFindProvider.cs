using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>A provider's search of database objects by name, source text or data ("ObjectFindProvider").</summary>
  public interface IDbObjectFindProvider
  {
    FindOptions FindOptions { get; set; }

    /// <summary>The object types that a search of the given mode looks in.</summary>
    List<string> GetSearchObjectTypes(ObjectSearchMode mode);
  }
}
