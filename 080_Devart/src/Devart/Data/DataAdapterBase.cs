/*
 * Abstract base for data adapters. ReturnProviderSpecificTypes always reads false and ignores
 * assignments, UpdateBatchSize forwards to the base implementation, and GetTableMappings hands the
 * inherited TableMappings collection to callers.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data
{
  internal abstract class DataAdapterBase : Devart.Common.AbstractDataAdapter, IDbDataAdapter, IDataAdapter, ICloneable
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
      get
      {
        return base.UpdateBatchSize;
      }
      set
      {
        base.UpdateBatchSize = value;
      }
    }

    public DataTableMappingCollection GetTableMappings()
    {
      return TableMappings;
    }
  }
}
