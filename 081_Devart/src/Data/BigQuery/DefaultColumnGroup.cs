/*
 * A standalone column group with no owning lookup. Its columns are only those that callers add,
 * because loading does nothing.
 */
using System.Collections.Generic;

namespace Devart.Data.BigQuery
{
  internal sealed class DefaultColumnGroup : BigQueryTable
  {
    public DefaultColumnGroup() 
			: base(null)
    {
    }

    public ICollection<ColumnMetadata> ColumnValues()
    {
      // Returns the live value collection of the field map, not a snapshot.
      return fields.Values;
    }

    internal override void EnsureLoaded()
    {
    }
  }
}
