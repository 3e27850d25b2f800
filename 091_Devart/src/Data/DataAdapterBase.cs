/*
 * Base data adapter that always reports provider-specific types as off and ignores attempts to
 * turn them on, passes the update batch size straight to the base adapter, and exposes its table
 * mappings through GetTableMappings.
 */
using System;
using System.Data;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data
{
  /// <summary>
  /// Represents a data adapter.
  /// </summary>
  internal abstract class DataAdapterBase : AdapterBase, IDbDataAdapter, IDataAdapter, ICloneable
  {
    public DataAdapterBase()
    {
    }

    public override bool ReturnProviderSpecificTypes
    {
      get
      {
        return false;
      }
      set
      {
      }
    }

    public override int UpdateBatchSize
    {
      get { return base.UpdateBatchSize; }
      set { base.UpdateBatchSize = value; }
    }

    public DataTableMappingCollection GetTableMappings()
    {
      return this.TableMappings;
    }
  }
}
