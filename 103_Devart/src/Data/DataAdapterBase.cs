using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;

using Devart.Common;

namespace Devart.Data {
  /// <summary>
  /// Shared adapter base. It fixes ReturnProviderSpecificTypes to false and forwards the batch size
  /// unchanged.
  /// </summary>
  internal abstract class DataAdapterBase : CommonDataAdapter, IDbDataAdapter, IDataAdapter, ICloneable {
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="DataAdapterBase"/> class. 
    /// </summary>
    public DataAdapterBase() {
    }
    #endregion

    #region DbDataAdapter properties

    /// <summary>
    /// Gets or sets a value indicating whether the adapter will allow
    /// changes only to the provider-specific types, or only the standard 
    /// types.
    /// </summary>
    /// <value>The <see cref="bool"/> value indicating whether the
    /// adapter will allow changes only to the provider-specific types, or
    /// only the standard types.</value>
    public override bool ReturnProviderSpecificTypes {
      get { return false; }
      // Assignments are ignored, so the getter always reports false.
      set { }
    }

    /// <summary>
    /// Gets or sets the number of inserted, updated or deleted rows
    /// that get transferred together between client and server.
    /// </summary>
    /// <value>The <see cref="int"/> value that specifies the number of rows
    /// in a batch.</value>
    public override int UpdateBatchSize 
    {
      get { return base.UpdateBatchSize; }
      // Passes the value through, so range checks are those of the base adapter.
      set { base.UpdateBatchSize = value; }
    }
    #endregion

    /// <summary>
    /// Exposes the protected-access TableMappings collection itself, not a copy.
    /// </summary>
    public DataTableMappingCollection GetTableMappings() { return TableMappings; }
  }
}
