using System;
using System.Data;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data
{
  /// <summary>
  /// Common adapter base; provider-specific types are never returned.
  /// </summary>
  internal abstract class DataAdapterBase: InternalDbDataAdapter, IDbDataAdapter, IDataAdapter, ICloneable
  {
    public DataAdapterBase():base()
    {
    }

    /// <summary>
    /// Gets or sets a value that determines whether the provider specific
    /// or provider independent types are used when reading data.
    /// </summary>
    /// <value>
    /// True if provider specific types are used; False, if provider independent types are used. The default is false.
    /// </value>
    public override bool ReturnProviderSpecificTypes
    {
      get
      {
        // Always false and the setter ignores values, so readers always use provider-independent
        // types.
        return false;
      }
      set
      {
      }
    }

    /// <summary>
    /// Gets or sets the number of rows that are processed in each round-trip to the server.
    /// </summary>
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
    /// <summary>
    /// Exposes the protected TableMappings collection to callers outside the hierarchy.
    /// </summary>
    public DataTableMappingCollection GetTableMappings()
    {
      return TableMappings;
    }
  }
}
