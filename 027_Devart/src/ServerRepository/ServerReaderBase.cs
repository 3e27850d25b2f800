using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.Repository;

namespace ServerRepository
{
  /// <summary>
  /// Base for readers that run one metadata query and turn each row into models grouped by type.
  /// Call order: BeforeFetch, then GetQuery and Read, then AfterFetch.
  /// </summary>
  internal abstract class ServerReaderBase : IServerReader
  {

    private List<string> dependsOn_;

    /// <summary>
    /// Created anew in BeforeFetch; AddModel throws before that call because this stays null.
    /// </summary>
    private SortedList<DbObjectType, IDescribeModelCollection> refsBuf;

    private string name;

    private IServerReaderContext context;

    public ServerReaderBase(string name)
    {
      Name = name;
    }

    public string Name
    {
      get
      {
        return name;
      }
      private set
      {
        name = value;
      }
    }

    /// <summary>
    /// Reader's context
    /// </summary>
    public IServerReaderContext Context { get { return context; } set { context = value; } }

    /// <summary>
    /// Connection's Sql Statement location
    /// </summary>
    protected ILocation GetLocation()
    {
      // Throws when Context has not been set, unlike GetServerInfo, which returns null.
      return Context.Parent.Location;
    }

    /// <summary>
    /// Properties cache
    /// </summary>
    protected IPropertiesCache GetPropertiesCache()
    {
      return Context.PropertiesCache;
    }

    /// <summary>
    /// Server information
    /// </summary>
    public IServerInformation GetServerInfo()
    {
      if (Context == null)
      {
        return null;
      }
      return Context.ServerInfo;
    }

    /// <summary>
    /// The list with names of readers that should be fetched before current
    /// </summary>
    public ICollection<string> DependsOn
    {
      get
      {
        // Callers get a read-only view or an empty list, so the list can change only through
        // AddDependsOn.
        return dependsOn_ != null ? dependsOn_.AsReadOnly() : CollectionUtils.GetEmptyList<string>();
      }
    }

    /// <summary>
    /// Add reader name to the list of  dependent
    /// </summary>
    public void AddDependsOn(string readerName)
    {
      if (dependsOn_ == null)
      {
        dependsOn_ = new List<string>();
      }
      // Duplicate names are not filtered out.
      dependsOn_.Add(readerName);
    }

    /// <summary>
    /// Get usual sql's string
    /// </summary>
    public abstract string GetQuery(string whereUid);

    /// <summary>
    /// Read result
    /// </summary>
    public abstract void Read(IDataReader dataReader);

    /// <summary>
    /// Сalled before fetching the query
    /// </summary>
    public virtual void BeforeFetch()
    {
      // Each fetch starts with an empty buffer, so models from an earlier fetch are not handed
      // over again.
      refsBuf = new SortedList<DbObjectType, IDescribeModelCollection>();
    }

    /// <summary>
    /// Is called after the query was successfully fetched
    /// </summary>
    public virtual void AfterFetch()
    {
      // Hands this fetch's grouped models to the context under this reader.
      Context.SetCollection(this, refsBuf);
    }

    /// <summary>
    /// Register model in container
    /// </summary>
    protected void AddModel(IDbObjectModel model, DbObjectType secondType = null)
    {
      Context.AddModel(model);
      DbObjectType type = model.Type;
      if (secondType != null)
      {
        // With a second type, the model is grouped under the combined mask, a key apart from its
        // plain type.
        type |= secondType;
      }
      IDescribeModelCollection collection = null;
      if (!refsBuf.TryGetValue(type, out collection))
      {
        collection = new ListModelCollection();
        refsBuf.Add(type, collection);
      }
      collection.Add(model);
    }

    /// <summary>
    /// Create reference to object
    /// </summary>
    protected IDbObjectReference CreateReference(string name, DbObjectType type, string description, ILocation location)
    {
      DbObjectReference result = new DbObjectReference { Description = description, Name = name, Location = location, Type = type };
      // Objects at database level get the context's current database as parent, so references from
      // different databases stay distinct.
      if (DbObjectType.DatabaseLevelObjects.Contains(type))
      {
        result.Parent = CreateLocalReference(Context.GetDatabaseName(), DbObjectType.Database, null); 
      }
      return result;
    }

    /// <summary>
    /// Create reference to object
    /// </summary>
    protected IDbObjectReference CreateLocalReference(string name, DbObjectType type, string description = null)
    {
      return CreateReference(name, type, description, GetLocation());
    }

    /// <summary>
    /// Create reference to object
    /// </summary>
    protected IDbObjectReference CreateReference(DbObjectType type, string description, IDataReader reader, string fieldName)
    {
      string name = ReadValue<string>(reader, fieldName, null);

      // A NULL or empty column gives no reference, and callers must allow for null.
      if (string.IsNullOrEmpty(name))
      {
        return null;
      }
      
      return CreateLocalReference(name, type, description);
    }
    
    /// <summary>
    /// Create reference and bind to child's object reference collection
    /// </summary>
    protected IDbObjectReference AddReference(IDbObjectModel model, string name, DbObjectType type, string description)
    {
      if (model == null)
      {
        // A missing owner model is reported as a binding failure rather than being skipped.
        throw new BindServerModelsException();
      }
      IDbObjectReference reference = CreateReference(name, type, description, model.Location);
      model.AddReference(reference);
      return reference;
    }

    protected IDbObjectReference ReadAndAddReference(IDbObjectModel model, DbObjectType type, string description, IDataReader reader, string fieldName)
    {
      if (model == null)
      {
        throw new BindServerModelsException();
      }
      IDbObjectReference reference = CreateReference(type, description, reader, fieldName);
      // Only a non-null reference is attached; the possible null is still returned.
      if (reference != null)
      {
        model.AddReference(reference);
      }
      return reference;
    }

    /// <summary>
    /// Get value or default from data reader
    /// </summary>
    protected static T ReadValue<T>(IDataReader reader, string fieldName, T defaultValue = default(T))
    {
      int ordinal = reader.GetOrdinal(fieldName);

      if (reader.IsDBNull(ordinal))
      {
        return defaultValue;
      }

      object value = reader.GetValue(ordinal);
      Type type = typeof(T);

      // For Nullable<T> the conversion targets the underlying type, because Convert.ChangeType
      // cannot target Nullable directly.
      Type nullableType = Nullable.GetUnderlyingType(type);
      if (nullableType != null)
      {
        type = nullableType;
      }

      // Invariant culture keeps numbers and dates independent of the client's locale settings.
      return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

    }

    /// <summary>
    /// Find the first model in collection that matches the filter
    /// </summary>
    /// <param name="pos">In or Out</param>
    /// <param name="predicate">Filter</param>
    protected static IDbObjectModel FindModel(IDescribeModelCollection collection, ref int pos
      , Predicate<IDbObjectModel> predicate)
    {
      // The search starts at pos and never goes back, so for sorted input repeated lookups pass
      // over the collection once. On a match pos is set to the match's index; on no match it is
      // left as it was and null is returned.
      for (int i = pos; i < collection.Count; ++i)
      {
        IDbObjectModel descr = collection.Get<int>(i);
        if (predicate(descr))
        {
          pos = i;
          return descr;
        }
      }
      return null;
    }

    /// <summary>
    /// Get model from collection by name or get default
    /// </summary>
    /// <param name="pos">In Or Out</param>
    protected static IDbObjectModel FindModelByName(IDescribeModelCollection collection, string name, ref int pos)
    {
      return FindModel(collection, ref pos, m => m.Name == name);
    }

    /// <summary>
    /// Get model from collection by name or get default
    /// </summary>
    /// <param name="pos">In Or Out</param>
    protected static IDbObjectModel FindModelByNameAndParent(IDescribeModelCollection collection, string parentName, string name, ref int pos)
    {
      // Throws if a model without a parent reaches the name comparison.
      return FindModel(collection, ref pos, m => m.Name == name && m.Parent.Name == parentName);
    }

    /// <summary>
    /// Get model from collection by name or get default
    /// </summary>
    /// <param name="pos">In Or Out</param>
    protected static IDbObjectModel FindModelByQualifiedName(IDescribeModelCollection collection, string schemaName,
      string parentName, string name, ref int pos)
    {
      // Compares name, parent and grandparent, such as column, table and schema. Every model
      // checked must have both ancestors.
      return FindModel(collection, ref pos,
        m => m.Name == name && m.Parent.Name == parentName && m.Parent.Parent.Name == schemaName);
    }
  }
}
