/*
 * Builds index and constraint models from one metadata row per Read call, choosing the model by
 * the row's "type" column. "PK" and "UQ" rows yield a relational index plus a unique-key model
 * linked to it both ways, "C" and "D" rows yield check and default constraints, and "IX" rows
 * yield an XML, spatial, columnstore or relational index by index_type and provider feature
 * support. The constructor flags decide whether storage and FILESTREAM locations are read, and
 * Azure always skips them. Each model is added under the row's schema and parent name.
 */
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;

namespace Devart.SytaTor.ZalbeLia.MetadataProvider.SqlServer.Handlers
{
  abstract class IndexesHandlerBase : BackupSupportHandler
  {
    /// <summary>
    /// Set once by the constructor; gates ReadIndexLocation in ReadRelationalIndex.
    /// </summary>
    private bool readLocation;
    /// <summary>
    /// Only takes effect when readLocation is also set and the server passes IsKatmai.
    /// </summary>
    private bool includeFileStream;
    public IndexesHandlerBase(DbObjectType type, string handlerName, string name, string schemaName, bool location, bool fileStream)
      : base(type, handlerName, name, schemaName)
    {
      readLocation = location;
      includeFileStream = fileStream;
    }
    /// <summary>
    /// Any other type value creates nothing, but schema_name and parent_name are still read and so
    /// must exist in every row.
    /// </summary>
    public override void Read(IDataReader dr)
    {
      SqlIndexModel sqlIndexModel = null;
      DbObjectModel constraintModel = null;

      string type = dr.GetString(dr.GetOrdinal("type"));
      switch(type)
      {
        case "PK":
        case "UQ":
          {
            sqlIndexModel = ReadRelationalIndex(dr);
            // type == "PK" marks the wrapper primary; "UQ" gives a non-primary key sharing the
            // index name.
            constraintModel = CreateUniqueKeyModelWrapper(sqlIndexModel as SqlRelationalIndexModel, type == "PK");
            break;
          }
        case "C":
          {
            constraintModel = ReadCheckConstraint(dr);
            break;
          }
        case "D":
          {
            constraintModel = ReadDefaultConstraint(dr);
            break;
          }
        case "IX":
          {
            // Read as a byte, so the query must return index_type as tinyint or GetByte fails.
            int indexType = dr.GetByte(dr.GetOrdinal("index_type"));
            // Each special index kind is chosen only when the provider supports its feature;
            // otherwise, or for any other value such as 1, the row falls back to a relational
            // index.
            if(GetPropertiesProvider().IsPropertySupported("XmlType") && indexType == 3)
            {
              sqlIndexModel = ReadXmlIndex(dr);
            }
            else if(GetPropertiesProvider().IsPropertySupported("SupportsSpatial") && indexType == 4)
            {
              sqlIndexModel = ReadSpatialIndex(dr);
            }
            else if(GetPropertiesProvider().IsPropertySupported("SupportsColumnstoreIndex") && (indexType == 5 || indexType == 6))
            {
              // false here means columnstore storage is never read on this path, whatever the
              // constructor flags say.
              sqlIndexModel = ReadColumnstoreIndex(dr, false);
            }
            else
            {
              sqlIndexModel = ReadRelationalIndex(dr);
            }
            break;
          }
      }

      // Constraint readers set IsSystem themselves, so this covers index models only.
      if(sqlIndexModel != null)
      {
        sqlIndexModel.IsSystem = dr.GetField("is_system", false);
      }
      string schemaName = dr.GetString(dr.GetOrdinal("schema_name"));
      string parentName = dr.GetString(dr.GetOrdinal("parent_name"));

      // The constraint is added before its index, so for "PK"/"UQ" rows the key precedes the index
      // it references.
      if(constraintModel != null)
      {
        AddMember(constraintModel, schemaName, parentName);
      }
      if(sqlIndexModel != null)
      {
        AddMember(sqlIndexModel, schemaName, parentName);
      }
    }
    /// <summary>
    /// Links both ways by name and type: the index gets an "Index_RelatedKey" reference to the key,
    /// and the key gets a "Key_RelatedIndex" reference back.
    /// </summary>
    private UniqueKeyModel CreateUniqueKeyModelWrapper(SqlRelationalIndexModel relationalIndexModel, bool bIsPrimary)
    {
      UniqueKeyModel uniqueKeyModel = new SqlUniqueKeyModel(new ObjectModelName(Context.NameConverter), GetFileArgs());
      uniqueKeyModel.IsPrimary = bIsPrimary;
      uniqueKeyModel.Name = relationalIndexModel.Name;
      uniqueKeyModel.IsSystemNamed = relationalIndexModel.IsSystemNamed;
      CreateReference(relationalIndexModel, uniqueKeyModel.Name, uniqueKeyModel.Type, "Index_RelatedKey");
      CreateReference(uniqueKeyModel, relationalIndexModel.Name, relationalIndexModel.Type, "Key_RelatedIndex");
      return uniqueKeyModel;
    }
    protected SqlRelationalIndexModel ReadRelationalIndex(IDataReader dr)
    {
      SqlRelationalIndexModel index = new SqlRelationalIndexModel(new ObjectModelName(Context.NameConverter), GetFileArgs());
      readIndexBase(index, dr, true);
      // Newer servers report clustering as index_type (1 means clustered here); older ones supply
      // an is_clustered column instead.
      if(IsYukon())
      {
        index.IsClustered = dr.GetByte(dr.GetOrdinal("index_type")) == 1;
      }
      else 
      {
        index.IsClustered = dr.GetBoolean(dr.GetOrdinal("is_clustered"));
      }
      index.IsSystemNamed = dr.GetBoolean(dr.GetOrdinal("is_system_named"));
      // filter_definition is read only for these server kinds; a null column leaves
      // FilterPredicate null.
      if(IsKatmai() || IsAzure())
      {
        index.FilterPredicate = dr.GetField("filter_definition", (string)null);
      }

      if(readLocation && !IsAzure())
      {
        ReadIndexLocation(dr, index);
        // A FILESTREAM filegroup takes precedence; a partition scheme is looked up only when no
        // filegroup reference results.
        if(includeFileStream && IsKatmai())
        {
          index.FileStreamOption = ReadFileGroupOrPartitionScheme(DbObjectType.FileGroup, "FileStream", dr, "filestream_filegroup");
          if(index.FileStreamOption == null)
          {
            index.FileStreamOption = ReadFileGroupOrPartitionScheme(DbObjectType.PartitionScheme, null, dr, "filestream_partitionscheme");
          }
        } 
      }
      return index;
    }
    protected SqlXmlIndexModel ReadXmlIndex(IDataReader dr)
    {
      SqlXmlIndexModel index = new SqlXmlIndexModel(new ObjectModelName(Context.NameConverter), GetFileArgs());
      readIndexBase(index, dr, true);
      // Points the XML index at the index named by parent_index.
      LinkReference(index, DbObjectType.Index, "Index_PrimaryIndex", dr, "parent_index");     
      // An empty or null description keeps the model's default XmlIndexType.
      string indexType = dr.GetField("secondary_type_desc", (string)null);
      if (!string.IsNullOrEmpty(indexType))
      {
        index.XmlIndexType = indexType;
      }
      return index;
    }
    /// <summary>
    /// The readLocation parameter hides the field of the same name, so only the argument controls
    /// storage reading here.
    /// </summary>
    protected SqlColumnstoreIndexModel ReadColumnstoreIndex(IDataReader dr, bool readLocation)
    {
      SqlColumnstoreIndexModel index = new SqlColumnstoreIndexModel(new ObjectModelName(Context.NameConverter), GetFileArgs());
      // Lock options are not read for columnstore indexes, leaving the model defaults.
      readIndexBase(index, dr, false);
      // index_type 5 sets clustered and 6 leaves it false; Read routes only these two values here.
      index.IsClustered = dr.GetByte(dr.GetOrdinal("index_type")) == 5;
      if(readLocation)
      {
        index.Storage = ReadFileGroupOrPartitionScheme(DbObjectType.FileGroup, "Storage", dr, "file_group");
        index.IsDefaultFileGroup = dr.GetField("is_default_filegroup", false);
      }
      return index;
    }

    private SqlSpatialIndexModel ReadSpatialIndex(IDataReader dr)
    {
      SqlSpatialIndexModel index = new SqlSpatialIndexModel(new ObjectModelName(Context.NameConverter), GetFileArgs());
      readIndexBase(index, dr, true);

      // Spatial storage is read regardless of the constructor's location flag, but never on Azure.
      if(!IsAzure())
      {
        index.Storage = ReadFileGroupOrPartitionScheme(DbObjectType.FileGroup, "Storage", dr, "file_group");
        index.IsDefaultFileGroup = dr.GetField("is_default_filegroup", false);
      }

      return index;
    }

    /// <summary>
    /// Fills fields shared by every index kind; missing or null optional columns fall back to
    /// false, 0 or true as written, while name and is_unique must be present.
    /// </summary>
    protected void readIndexBase(SqlIndexModel index, IDataReader dr, bool readLocks)
    {
      index.Name = dr.GetString(dr.GetOrdinal("name"));
      index.PadIndex = dr.GetField("is_padded", false);
      index.Fillfactor = dr.GetField("fill_factor", 0);
      index.IgnoreDupKey = dr.GetField("ignore_dup_key", false);
      index.StatisticsNoRecompute = dr.GetField("is_statistic_no_recompute", false);
      index.IsUnique = dr.GetBoolean(dr.GetOrdinal("is_unique"));

      // Disabled state and lock options exist only on newer servers; older ones keep the model
      // defaults.
      if(IsYukon())
      {
        index.IndexState = dr.GetField("is_disabled", false) ? IndexState.Disabled : IndexState.Enabled;

        if(readLocks)
        {
          // A null value counts as allowed: allow_page_locks null gives AllowPageLocks = true.
          index.AllowPageLocks = dr.GetField("allow_page_locks", true);
          index.AllowRowLocks = dr.GetField("allow_row_locks", true);
        }
      }
    }

    protected SqlCheckConstraintModel ReadCheckConstraint(IDataReader dr)
    {
      SqlCheckConstraintModel newCheckConstraint = new SqlCheckConstraintModel(new ObjectModelName(Context.NameConverter), GetFileArgs());
      newCheckConstraint.Name = dr.GetString(dr.GetOrdinal("name"));
      newCheckConstraint.IsSystemNamed = dr.GetBoolean(dr.GetOrdinal("is_system_named"));
      newCheckConstraint.IsSystem = dr.GetField("is_system", false);
      newCheckConstraint.IsNotForReplication = dr.GetBoolean(dr.GetOrdinal("is_not_for_replication"));
      newCheckConstraint.Enabled = !dr.GetBoolean(dr.GetOrdinal("is_disabled"));

      // When is_not_trusted is null the model's own default is kept rather than forced to false.
      if(!dr.IsDBNull(dr.GetOrdinal("is_not_trusted")))
      {
        newCheckConstraint.IsNotTrusted = dr.GetBoolean(dr.GetOrdinal("is_not_trusted"));
      }
      string srcLogString = dr.GetField("check_definition", string.Empty);
      // The stored definition is passed through RepeatsReducer with '(' and ')' before becoming
      // the expression.
      newCheckConstraint.LogicalExpression = RepeatsReducer.ReduceRepeats(srcLogString, '(', ')');

      string name = dr.GetField("column_name", (string)null);
      // Only column-level constraints carry column_name; table-level ones get no column reference.
      if(!string.IsNullOrEmpty(name))
      {
        newCheckConstraint.AddReference(Create(name, DbObjectType.Column, "CheckConstraint_Column"));
      }
      return newCheckConstraint;
    }

    protected SqlDefaultConstraintModel ReadDefaultConstraint(IDataReader dr)
    {
      SqlDefaultConstraintModel newDefaultConstraint = new SqlDefaultConstraintModel(new ObjectModelName(Context.NameConverter), GetFileArgs());
      newDefaultConstraint.Name = dr.GetString(dr.GetOrdinal("name"));
      newDefaultConstraint.IsSystemNamed = dr.GetBoolean(dr.GetOrdinal("is_system_named"));
      newDefaultConstraint.IsSystem = dr.GetField("is_system", false);
      string srcLogString = dr.GetField("default_definition", string.Empty);
      newDefaultConstraint.Expression = RepeatsReducer.ReduceRepeats(srcLogString, '(', ')');

      string name = dr.GetField("column_name", (string)null);
      if (!string.IsNullOrEmpty(name))
      {
        newDefaultConstraint.AddReference(Create(name, DbObjectType.Column, "DefaultConstraint_Column"));
      }
      return newDefaultConstraint;
    }

    /// <summary>
    /// A filegroup wins over a partition scheme: a row with partition_scheme "ps" and file_group
    /// "fg" stores a FileGroup reference to "fg".
    /// </summary>
    private void ReadIndexLocation(IDataReader dr, IDataStorageModel targetModel)
    {
      string partitionScheme = dr.GetField("partition_scheme", (string)null);
      string filegroup = dr.GetField("file_group", (string)null);
      bool isPartition = !string.IsNullOrEmpty(partitionScheme);
      bool isFileGroup = !string.IsNullOrEmpty(filegroup);
      // With neither name present, Storage and IsDefaultFileGroup are left untouched.
      if(!isPartition && !isFileGroup)
      {
        return;
      }
      string refName = isFileGroup ? filegroup : partitionScheme;
      DbObjectType refType = isFileGroup ? DbObjectType.FileGroup : DbObjectType.PartitionScheme;
      targetModel.Storage = CreateCachedReference(refName, refType, null, null);
      targetModel.IsDefaultFileGroup = dr.GetField("is_default_filegroup", false);
    }
  }
}
