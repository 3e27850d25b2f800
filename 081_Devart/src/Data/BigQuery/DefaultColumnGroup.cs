using System.Collections.Generic;

namespace Devart.Data.BigQuery
{
  /// <summary>
  /// Column group with no owner, used to hold nested child columns.
  /// </summary>
  internal sealed class DefaultColumnGroup : EntityDefinition
  {
    public DefaultColumnGroup() 
			: base(null)
    {
    }

    public ICollection<ColumnInfo> ColumnValues()
    {
      return ebb.Values;
    }

    /// <summary>
    /// Intentionally empty: this group has nothing to reset.
    /// </summary>
    internal override void Reset()
    {
    }
  }
}
