using System.Collections;

namespace Devart.SytaTor
{
  /// <summary>A table's key or constraint as the query builder reads it: its kind ("Primary", "ForeignKey"...) and its columns.</summary>
  public interface IDbConstraint : IDbObject
  {
    string Type { get; }

    ICollection Columns { get; }
  }
}
