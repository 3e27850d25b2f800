using System;

namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A property of a search property list: its set GUID, integer id and description.</summary>
  public class SqlSearchProperty
  {
    public string Name { get; set; }

    public Guid SetGuid { get; set; }

    public int IntId { get; set; }

    public string Description { get; set; }
  }
}
