/*
 * Loads objects that sit directly under the database and attaches each one to the database root
 * model. BeforeFetch must run before any Read, because it caches the root model that
 * SetDatabaseParent reads for the parent name and UID.
 */
using System.Data;

using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.Repository;

namespace MetadataQueries.Base
{
  /// <summary>
  /// Base class for items contained in Database
  /// </summary>
  internal abstract class DatabaseChildQuery : CollectionQueryBase
  {
    /// <summary>
    /// Stays null until BeforeFetch runs, so SetDatabaseParent dereferences it only after that
    /// call.
    /// </summary>
    protected IDbObjectModel DatabaseModel;

    public DatabaseChildQuery(string name)
      : base(name)
    {
    }
    
    public override void BeforeFetch()
    { 
      base.BeforeFetch();
      // cache value
      DatabaseModel = Context.GetRootModel(DbObjectType.Database);
    }

    /// <summary>
    /// Links object with parent
    /// </summary>
    protected void SetDatabaseParent(IDbObjectModel iDbObjectModel, DbObjectType objectType = null)
    {
      iDbObjectModel.Parent = CreateLocalReference(DatabaseModel.Name, DbObjectType.Database);
      // The database is both the root and the direct parent here, so both UIDs get the same value.
      iDbObjectModel.RootUID = iDbObjectModel.ParentUID = DatabaseModel.UID;
      AddModel(iDbObjectModel, objectType);
    }

    protected virtual void Read(IDbObjectModel iDbObjectModel, IDataReader idr)
    {
      // Every derived query must return a column called "name" for this to work.
      iDbObjectModel.Name = idr.GetString(idr.GetOrdinal("name"));
      SetDatabaseParent(iDbObjectModel);
    }
  }
} 
