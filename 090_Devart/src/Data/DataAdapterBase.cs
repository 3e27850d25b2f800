/*
 * Base for data adapters, layered over CommandWrapper and exposing the IDbDataAdapter contract. It
 * reports ReturnProviderSpecificTypes as false whatever is assigned, passes UpdateBatchSize to the
 * base, and GetTableMappings returns the TableMappings property.
 */
using System.Data;
using System.Data.Common;
using System.ComponentModel.Design;

namespace Devart.Data
{
  internal abstract class DataAdapterBase : Devart.Common.CommandWrapper, IDbDataAdapter
  {
    #region Ctor

    public DataAdapterBase()
    {
    }

    #endregion

    #region Properties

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

    #endregion

    #region Table mappings

    public DataTableMappingCollection GetTableMappings()
    {
      return TableMappings;
    }

    #endregion

  }
}
