/*
 * Abstract adapter base that pins ReturnProviderSpecificTypes to false, passes UpdateBatchSize
 * straight to the base class and exposes TableMappings through a method.
 */
using System.Data;
using System.Data.Common;
using Devart.Common;
using Devart.Data;
using Devart.Data.Sugar;

namespace Devart.Data
{
  internal abstract class DataAdapterBase : DataAdapterCore, IDbDataAdapter
  {
    public DataAdapterBase()
      : base()
    {
    }

    public override bool ReturnProviderSpecificTypes
    {
      get { return false; }
      // Assignments are dropped, so reads always return false.
      set {}
    }

    public override int UpdateBatchSize
    {
      get { return base.UpdateBatchSize; }
      set { base.UpdateBatchSize = value; }
    }

    public DataTableMappingCollection GetTableMappings()
    {
      return TableMappings;
    }
  }
}
