using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>An object that holds columns (a table, a view, a table type).</summary>
  public interface IDbColumnsContainer
  {
    IList<IDbColumn> Columns { get; }
  }
}
