using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Runtime.Serialization;

using Devart.Common;

namespace Devart.Data.Oracle
{
  [DesignerSerializer("Devart.Data.Oracle.Design.OracleDataTableSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [Designer("Devart.Data.Oracle.Design.OracleDataTableDesigner, Devart.Data.Oracle.Design")]
  [ResourceDescription("DbDataTable_Description")]
  [DesignTimeVisible(true)]
  [ToolboxItem(true)]

  internal class OracleDataTable : DbDataTableBase, ITypedList
  {
    // Fields
    private static readonly object EventRowUpdating = new object();
    private static readonly object EventRowUpdated = new object();

    bool flatMode;
    bool expandObjects;
    internal Hashtable columnTypes;
    private SchemaMode accessMode;
    private bool providerSpecificValues;
    private bool providerSpecificTypes;
    private bool serializeConnection;
    private bool serializeSelectCommand;
    private bool serializeUpdateCommand;
    private bool serializeInsertCommand;
    private bool serializeDeleteCommand;
    // The descriptors of an earlier property list that AddColumns would reuse; none is kept.
    private PropertyDescriptorCollection tempCollection;

    // Methods
    public OracleDataTable()
    {
      this.flatMode = true;
      this.accessMode = SchemaMode.Default;
      this.columnTypes = CommonHelpers.CreateHashtable(true);
    }

    public OracleDataTable(string name) : this()
    {
      this.TableName = name;
    }

    public OracleDataTable(OracleCommand command) : this()
    {
      this.SelectCommand = command;
    }

    public OracleDataTable(OracleCommand command, OracleConnection connection) : this()
    {
      this.SelectCommand = command;
      this.Connection = connection;
    }

    public OracleDataTable(string commandText, OracleConnection connection) : this()
    {
      this.SelectCommand = new OracleCommand(commandText, connection);
      this.Connection = connection;
    }

    public OracleDataTable(string commandText, string connectionString) : this()
    {
      this.Connection = new OracleConnection(connectionString);
      this.SelectCommand = new OracleCommand(commandText, this.Connection);
    }

    protected OracleDataTable(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      this.flatMode = true;
      this.accessMode = SchemaMode.Default;
      this.columnTypes = CommonHelpers.CreateHashtable(true);
    }

    protected override char ParameterMarker()
    {
      return ':';
    }

    protected override string MakeParameterName(string name)
    {
      return ":" + name;
    }

    #region Event handlers
    public event ValueReadHandler RowUpdating
    {
      add { Events.AddHandler(EventRowUpdating, value); }
      remove { Events.RemoveHandler(EventRowUpdating, value); }
    }

    public event ValueWrittenHandler RowUpdated
    {
      add { Events.AddHandler(EventRowUpdated, value); }
      remove { Events.RemoveHandler(EventRowUpdated, value); }
    }
  #endregion

  #region Properties

    /// <summary>
    /// A command or connection is serialized when it is set or the matching flag is raised.
    /// </summary>
    private bool ShouldSerializeConnection()
    {
      return this.serializeConnection || this.Connection != null;
    }

    private bool ShouldSerializeSelectCommand()
    {
      return this.serializeSelectCommand || this.SelectCommand != null;
    }

    private bool ShouldSerializeUpdateCommand()
    {
      return this.serializeUpdateCommand || this.UpdateCommand != null;
    }

    private bool ShouldSerializeInsertCommand()
    {
      return this.serializeInsertCommand || this.InsertCommand != null;
    }

    private bool ShouldSerializeDeleteCommand()
    {
      return this.serializeDeleteCommand || this.DeleteCommand != null;
    }

    /// <summary>
    /// Only applies at design time, when Site is set. Preserved columns lose their sites but stay;
    /// otherwise all columns are removed.
    /// </summary>
    private void ResetColumns()
    {
      if (this.Site != null)
      {
        if (this.PreserveColumns)
        {
          for (int i = 0; i < Columns.Count; i++)
          {
            DataColumn c = Columns[i];
            if (c != null)
              c.Site = null;
          }
          return;
        }
        Columns.Clear();
      }
    }

    /// <summary>
    /// The mapping is serialized only when it differs from an empty one.
    /// </summary>
    private bool ShouldSerializeTableMapping()
    {
      return ((this.TableMapping != null) && ((this.TableMapping.ColumnMappings.Count > 0) || (this.TableMapping.DataSetTable != "") || (this.TableMapping.SourceTable != null)));
    }
    #endregion

    /// <summary>
    /// Caches the schema table. When no open reader is available it runs the select command in
    /// SchemaOnly mode and closes that reader afterwards. It returns null when there is no select
    /// command or connection.
    /// </summary>
    protected virtual DataTable ReadSchemaTable()
    {
      if (BaseSchemaTable == null)
      {
        IDataReader reader = FDataReader;
        bool reported = false;
        if (reader == null || reader.IsClosed)
        {
          if (dataAdapter.SelectCommand == null || dataAdapter.SelectCommand.Connection == null)
            return null;
          reader = dataAdapter.SelectCommand.ExecuteReader(FillCommandBehavior | CommandBehavior.SingleResult | CommandBehavior.SchemaOnly |
            CommandBehavior.SequentialAccess);
          reported = true;
        }

        try
        {
          OracleDataReader r = reader as OracleDataReader;
          if (r != null)
          {
            // The KeyInfo bit follows MissingSchemaAction, so key columns are requested only when
            // AddWithKey will use them.
            CommandBehavior b = r.GetCommandBehavior();
            if (MissingSchemaAction == MissingSchemaAction.AddWithKey)
              b |= CommandBehavior.KeyInfo;
            else
              b &= ~CommandBehavior.KeyInfo;
            r.SetCommandBehavior(b);
          }
          BaseSchemaTable = reader.GetSchemaTable();
        }
        finally
        {
          // Only a reader opened here is closed; a reader owned by the caller is left open.
          if (reported)
            reader.Close();
        }
      }

      return this.BaseSchemaTable;
    }

    protected virtual string BuildQualifiedName(string schema, string name)
    {
      if (string.IsNullOrEmpty(schema))
        return OracleIdentifierUtils.QuoteIdentifier(name);
      return OracleIdentifierUtils.QuoteIdentifier(schema) + "." + OracleIdentifierUtils.QuoteIdentifier(name);
    }

    /// <summary>
    /// Table mappings on the previous adapter are cleared before it is replaced. The row events are
    /// routed through this table's own event list.
    /// </summary>
    protected override void InitializeAdapter()
    {
      if (dataAdapter != null)
        dataAdapter.TableMappings.Clear();

      OracleDataAdapter adapter = new OracleDataAdapter();
      dataAdapter = adapter;
      dataAdapter.SelectCommand = BaseSelectCommand;
      adapter.ReturnProviderSpecificTypes = ReturnProviderSpecificTypes;

      OracleCommandBuilder builder = new OracleCommandBuilder(adapter);
      FCommandBuilder = builder;
      builder.ProviderSpecificValues = this.providerSpecificValues;
      builder.ProviderSpecificTypes = this.providerSpecificTypes;

      adapter.RowUpdating += new ValueReadHandler(this.UpdatingRow);
      adapter.RowUpdated += new ValueWrittenHandler(this.UpdatedRow);

      base.InitializeAdapter();
    }

    private void UpdatedRow(object sender, ObjectRowUpdatedEventArgs e)
    {
      ValueWrittenHandler handler = (ValueWrittenHandler)Events[EventRowUpdated];

      if (handler != null)
        handler(sender, e);
    }

    private void UpdatingRow(object sender, OracleRowUpdatingEventArgs e)
    {
      ValueReadHandler handler = (ValueReadHandler)Events[EventRowUpdating];

      if (handler != null)
        handler(sender, e);
    }

    /// <summary>
    /// Field detection is switched on before the base load so that object attributes are already
    /// resolved when type infos are read below.
    /// </summary>
    protected override void LoadColumnTypes(bool keyInfoAvailable)
    {
      OracleDataReader r = this.FDataReader as OracleDataReader;
      if (r != null)
        r.SetDetectFields(true);

      base.LoadColumnTypes(keyInfoAvailable);

      if (this.IsBoundToStorage)
      {
        int fcount = r.FieldCount;
        // columnTypes is rebuilt from scratch and keyed by column name, so entries from an earlier
        // schema do not survive. Result fields that map to no column are skipped.
        this.columnTypes = new Hashtable();
        for (int i = 0; i < fcount; i++)
        {
          object index = FColumnOrdinals[i];
          if (index != null)
          {
            int index2 = (int)index;
            OracleTypeInfo typeInfo = r.GetTypeInfo(i);
            if (typeInfo != null)
              columnTypes[Columns[index2].ColumnName] = typeInfo;
          }
        }
      }
    }

    /// <summary>
    /// With required set, a missing schema is an error; otherwise the table keeps its current
    /// columns. A reader of another provider falls back to the adapter's FillSchema.
    /// </summary>
    protected override void FillSchema(bool required)
    {
      DataTable schemaTable = ReadSchemaTable();
      if (schemaTable == null)
      {
        if (required)
          throw new ArgumentNullException("schemaTable");
      }
      else
      {
        OracleDataReader r = this.FDataReader as OracleDataReader;
        if (r != null)
        {
          r.SetSchemaMode(this.accessMode);
          this.FColumnOrdinals = new Hashtable();
          r.SetDetectFields(true);

          // Objects are expanded into dotted field columns only when FlatMode is off and
          // ExpandObjects is on; every other path below makes the same test.
          OracleDataAdapter.ConfigureSchemaTable(this, r, this.TableMapping, this.ReturnProviderSpecificTypes,
            this.FColumnOrdinals, out this.columnTypes, (!this.flatMode && this.expandObjects), MissingSchemaAction);

          // Key detection runs only when every schema row that names both a base table and a base
          // schema names the same pair; a result drawn from two tables leaves tableName null, so
          // no primary key is set and no column is marked unique.
          if (schemaTable != null && MissingSchemaAction == MissingSchemaAction.AddWithKey)
          {
            int schemaRowCount = schemaTable.Rows.Count;

            string tableName = null;
            string schemaName = null;
            for (int i = 0; i < schemaRowCount; i++)
            {
              DataRow row = schemaTable.Rows[i];
              string btName = row[SchemaTableColumn.BaseTableName] as string;
              string bsName = row[SchemaTableColumn.BaseSchemaName] as string;

              if (!string.IsNullOrEmpty(btName) &&
                  !string.IsNullOrEmpty(bsName))
              {
                if (tableName == null)
                {
                  tableName = btName;
                  schemaName = bsName;
                }
                else
                {
                  // The first differing table or schema ends the scan, because one mismatch is
                  // enough to rule out a single source table.
                  if (tableName != btName ||
                      schemaName != bsName)
                  {
                    tableName = null;
                    schemaName = null;
                    break;
                  }
                }
              }
            }

            if (tableName != null)
            {
              List<DataColumn> keyColumns = new List<DataColumn>();
              for (int i = 0; i < schemaRowCount; i++)
              {
                int index = (int)FColumnOrdinals[i];
                if (index >= 0)
                {
                  DataRow row = schemaTable.Rows[i];
                  DataColumn c = Columns[index];

                  // A key column goes into the primary key list and keeps its default Unique flag;
                  // only non-key columns take IsUnique from the schema row.
                  bool isKey = (bool)row[SchemaTableColumn.IsKey];
                  if (isKey)
                    keyColumns.Add(c);

                  if (!isKey)
                    c.Unique = (bool)row[SchemaTableColumn.IsUnique];
                }
              }

              // Unique indexes are read before the primary key is set, so AddSecondaryKey compares
              // each index against the same keyColumns list that SetPrimaryKey receives.
              AddSecondaryKey(schemaTable, tableName, schemaName, keyColumns);
              if (keyColumns.Count > 0)
                SetPrimaryKey(keyColumns.ToArray());
            }

            // ReadOnly and AllowDBNull are copied for every mapped column, even when the columns
            // came from several tables and no key was detected.
            for (int i = 0; i < schemaRowCount; i++)
            {
              if (FColumnOrdinals.ContainsKey(i))
              {
                int index = (int)FColumnOrdinals[i];
                if (index >= 0)
                {
                  DataRow row = schemaTable.Rows[i];
                  DataColumn c = Columns[index];
                  c.ReadOnly = (bool)row[SchemaTableOptionalColumn.IsReadOnly];
                  c.AllowDBNull = (bool)row[SchemaTableColumn.AllowDBNull];
                }
              }
            }
          }
        }
        else
          this.Adapter.FillSchema(this, SchemaType.Mapped);
      }
    }

    /// <summary>
    /// Adds a UniqueConstraint for each unique index that has more than one column when all of its
    /// columns appear in the result. An index whose column set equals keyColumns is skipped,
    /// because the primary key already enforces it. Single-column unique indexes are skipped here
    /// because their uniqueness comes from the IsUnique flag set on the column.
    /// </summary>
    private void AddSecondaryKey(DataTable schemaTable, string tableName, string schemaName, List<DataColumn> keyColumns)
    {
      if (Connection == null)
        return;
      DataTable indexes = Connection.GetSchema("Indexes", new string[] { null, null, schemaName, tableName });
      DataTable indexColumns = null;
      foreach (DataRow indexRow in indexes.Rows)
      {
        if (((string)indexRow["IsUnique"]) == "Yes")
        {
          string indexName = (string)indexRow["Name"];

          // Index columns are fetched once, on the first unique index, and the same table is
          // scanned for every later index.
          if (indexColumns == null)
            indexColumns = Connection.GetSchema("IndexColumns", new string[] { null, null, schemaName, tableName, null });

          List<DataColumn> columnList = new List<DataColumn>();
          bool columnsFound = true;
          foreach (DataRow indexColumnRow in indexColumns.Rows)
          {
            if (((string)indexColumnRow["Index"]) == indexName)
            {
              string cname = (string)indexColumnRow["Name"];
              int index = -1;
              for (int i = 0; i < schemaTable.Rows.Count; i++)
                if ((schemaTable.Rows[i][SchemaTableColumn.BaseColumnName] as string) == cname)
              {
                index = (int)FColumnOrdinals[i];
                break;
              }
              // One index column that is missing from the result rules out the whole index, since
              // a constraint on only part of its columns would be stricter than the database.
              if (index >= 0)
              {
                DataColumn c = Columns[index];
                columnList.Add(c);
              }
              else
              {
                columnsFound = false;
                break;
              }
            }
          }

          if (columnsFound && columnList.Count > 1)
          {
            bool createConstraint = false;
            // Equal length plus containment means the same set of columns in any order. For
            // example, an index on (B, A) matches keys [A, B] and gets no constraint.
            if (columnList.Count == keyColumns.Count)
            {
              createConstraint = true;
              for (int i = 0; i < columnList.Count; i++)
              {
                if (!keyColumns.Contains(columnList[i]))
                {
                  createConstraint = false;
                  break;
                }
              }
            }

            if (!createConstraint)
            {
              UniqueConstraint constraint = new UniqueConstraint(indexName, columnList.ToArray());
              Constraints.Add(constraint);
            }
          }
        }
      }
    }

    /// <summary>
    /// Walks the object's attributes and copies scalar ones into columns named prefix + attribute
    /// name, for example "ADDR.CITY". Nested objects recurse with a longer prefix, such as
    /// "ADDR.GEO.LAT". An attribute with no matching column is skipped.
    /// </summary>
    private void ReadFields(string prefix, LoaderStringValue obj, DataRow row, ObjectAttributeCollection fields)
    {
      for (int i = 0; i < fields.Count; i++)
      {
        ObjectAttribute fld = fields[i];

        string fullName = prefix + fld.Name;
        int colIndex = this.Columns.IndexOf(fullName);
        if (colIndex >= 0 && fld.ObjectType == null)
        {
          row[colIndex] = obj.GetAttributeValue(fld);
        }

        if (fld.ObjectType != null)
        {
          OracleDbType dbType = fld.DbType;
          if (dbType == OracleDbType.Object)
          {
            LoaderStringValue val = obj.GetAttributeValue(fld) as LoaderStringValue;
            if (val != null)
              ReadFields(fullName + ".", val, row, fld.GetObjectType().GetAttributes());
          }
        }
      }
    }

    protected override void SetColumnValue(DataRow row, int columnIndex, IDataReader reader, int sourceIndex)
    {
      OracleDataReader r = (OracleDataReader)reader;
      OracleDbType dbType = r.GetOracleDbType(sourceIndex);
      object value;
      if (ReturnProviderSpecificTypes)
        value = r.GetProviderSpecificValue(sourceIndex);
      else
        value = r.GetValue(sourceIndex);

      // An expanded object column stores nothing itself; its value is spread into its field
      // columns instead.
      if (dbType == OracleDbType.Object && !this.flatMode && this.expandObjects)
      {
        LoaderStringValue obj = value as LoaderStringValue;
        if (obj != null)
        {
          ReadFields(this.Columns[(int)FColumnOrdinals[sourceIndex]].ColumnName + ".", obj, row, obj.GetAttributes());
        }
      }
      else
        row[columnIndex] = value;

    }

    /// <summary>
    /// In expanded mode every reader field goes through SetColumnValue, including unmapped ones
    /// with index -1, so that object fields can still fill their dotted columns.
    /// </summary>
    protected override void FillRowValues(DataRow row)
    {
      if (this.flatMode || !this.expandObjects)
        base.FillRowValues(row);
      else
      {
        int count = this.FDataReader.FieldCount;
        for (int index = 0; index < count; index++)
        {
          object col = this.FColumnOrdinals[index];
          int colIndex = -1;
          if (col != null)
            colIndex = (int)col;

          SetColumnValue(row, colIndex, this.FDataReader, index);
        }
      }
    }

    /// <summary>
    /// This is the reverse of ReadFields: it builds the object from the dotted columns of the row.
    /// Nested objects are created empty, filled first and then attached.
    /// </summary>
    private void WriteFields(string prefix, LoaderStringValue obj, DataRow row)
    {
      ObjectAttributeCollection attributes = obj.TypeInfo.GetAttributes();
      foreach (ObjectAttribute fld in attributes)
      {
        string fullName = prefix + fld.Name;
        if (fld.ObjectType == null)
          obj.SetAttributeValue(fld, row[fullName]);
        else
        {
          OracleTypeInfo realField = fld.ObjectType;
          if (realField.GetDbType() == OracleDbType.Object)
          {
            LoaderStringValue subObj = new LoaderStringValue(realField);
            WriteFields(fullName + ".", subObj, row);
            obj.SetAttributeValue(fld, subObj);
          }
        }
      }
    }

    /// <summary>
    /// Before an added or modified row is written, it swaps DBNull in object, array and nested
    /// table columns for empty typed values. A column without a known type stays DBNull.
    /// </summary>
    protected virtual void InitializeNullObjects(DataRow row)
    {
      if (flatMode)
        return;

      if (row.RowState != DataRowState.Added && row.RowState != DataRowState.Modified)
        return;

      for (int i = 0; i < Columns.Count; i++)
      {
        DataColumn c = Columns[i];
        if (c.DataType == typeof(LoaderStringValue) || c.DataType == typeof(OracleNestedTable) || c.DataType == typeof(OracleArray))
          if (row[c] == DBNull.Value)
          {
            OracleTypeInfo field = columnTypes[c.ColumnName] as OracleTypeInfo;
            if (field != null)
            {
              if (field.DbType == OracleDbType.Object)
              {
                LoaderStringValue obj = new LoaderStringValue(field);

                if (expandObjects)
                  WriteFields(c.ColumnName + ".", obj, row);
                row[c] = obj;
              }
              else
                if (field.DbType == OracleDbType.Array)
                  row[c] = new OracleArray(field);
              else
                if (field.DbType == OracleDbType.Table)
                  row[c] = new OracleNestedTable(field);
            }
          }
      }
    }

    /// <summary>
    /// Clears expanded object values again after an update, so the dotted field columns remain the
    /// only copy of the data in the row.
    /// </summary>
    protected virtual void ResetObjectValues(DataRow row)
    {
      if (!flatMode && this.expandObjects)
      {
        for (int i = 0; i < Columns.Count; i++)
        {
          DataColumn c = Columns[i];
          if (c.DataType == typeof(LoaderStringValue))
            if (row[c] != DBNull.Value)
              row[c] = DBNull.Value;
        }
      }
    }

    /// <summary>
    /// A first accessor that names no column is handed to the base class. A column with no type
    /// info yields an empty property collection.
    /// </summary>
    protected override PropertyDescriptorCollection GetPropertiesFromSchemaTable(PropertyDescriptor[] accessors)
    {
      if (accessors == null || accessors.Length == 0 || Columns.IndexOf(accessors[0].Name) < 0)
        return base.GetPropertiesFromSchemaTable(accessors);

      PropertyDescriptorCollection collection = new PropertyDescriptorCollection(null);
      PropertyDescriptor accessor = accessors[0];
      OracleTypeInfo field = (OracleTypeInfo)columnTypes[accessor.Name];
      if (field != null)
      {
        if (field.GetDbType() == OracleDbType.Array ||
            field.GetDbType() == OracleDbType.Table)
          ArrayPropertyDescriptor.FillItemProperties(collection, field, accessors, 1);

        else
          ObjectPropertyDescriptor.AddItemProperties(collection, field, accessors, 1);
      }
      else
        collection.Clear();

      return collection;
    }
    internal object GetColumnValueForListFromDb(object value, Type listType, IEditableObject editableObject, PropertyDescriptor propertyDescriptor)
    {
      return this.GetRealValueForExpandableObject(value, listType, editableObject, propertyDescriptor);
    }

    /// <summary>
    /// For a fallback descriptor the part of the name after the first dot is read as an attribute
    /// of the object. For example, "ADDR.CITY" reads attribute "CITY".
    /// </summary>
    protected override object GetRealValueForExpandableObject(object value, Type listType, IEditableObject editableObject, PropertyDescriptor propertyDescriptor)
    {
      if (propertyDescriptor is FallbackPropertyDescriptor)
      {
        LoaderStringValue obj = value as LoaderStringValue;
        if (obj != null)
        {
          int index = propertyDescriptor.Name.IndexOf('.');
          if (index >= 0)
          {
            string temp = propertyDescriptor.Name.Substring(index + 1);
            return obj.GetAttributeValue(temp);
          }
        }
      }

      OracleTypeInfo field = ((OracleTypeInfo)columnTypes[propertyDescriptor.Name]);

      if (listType == typeof(OracleNestedTable))
        return new NestedTablePropertyDescriptor((OracleNestedTable)value, field, editableObject, propertyDescriptor);

      else if (listType == typeof(OracleArray))
        return new ArrayPropertyDescriptor((OracleArray)value, field, editableObject, propertyDescriptor);

      else if (listType == typeof(LoaderStringValue))
        return new ObjectPropertyDescriptor((LoaderStringValue)value, field, editableObject, propertyDescriptor);

      else
        return base.GetRealValueForExpandableObject(value, listType, editableObject, propertyDescriptor);
    }

    protected override object UnwrapBindingValue(object value, Type listType, IEditableObject editableObject, PropertyDescriptor propertyDescriptor)
    {
      if (value is NestedTablePropertyDescriptor)
        return ((NestedTablePropertyDescriptor)value).GetRows();

      else if (value is ArrayPropertyDescriptor)
        return ((ArrayPropertyDescriptor)value).GetRows();

      else if (value is ObjectPropertyDescriptor)
        return ((ObjectPropertyDescriptor)value).Value;

      else
        return base.UnwrapBindingValue(value, listType, editableObject, propertyDescriptor);
    }

    protected override Type GetTypeForExpandableProperty(Type type)
    {
      if (type == typeof(OracleNestedTable))
        return typeof(NestedTablePropertyDescriptor);

      else if (type == typeof(OracleArray))
        return typeof(ArrayPropertyDescriptor);

      else if (type == typeof(LoaderStringValue))
        return typeof(ObjectPropertyDescriptor);

      return type;
    }

    /// <summary>
    /// In expanded mode an object column stays DBNull, because its data sits in the dotted columns.
    /// </summary>
    protected override void InitializeObjectColumns(DataRow newRow)
    {
      base.InitializeObjectColumns(newRow);

      foreach (DataColumn c in Columns)
        if (newRow[c.ColumnName] == DBNull.Value)
        {
          OracleTypeInfo field = (OracleTypeInfo)columnTypes[c.ColumnName];

          if (c.DataType == typeof(LoaderStringValue))
          {
            if (flatMode || !this.expandObjects)
              newRow[c.ColumnName] = new LoaderStringValue(field);
          }
          else if (c.DataType == typeof(OracleArray))
            newRow[c.ColumnName] = new OracleArray(field);
          else if (c.DataType == typeof(OracleNestedTable))
            newRow[c.ColumnName] = new OracleNestedTable(field);
        }
    }

    /// <summary>
    /// A connection that was closed is opened here, and CloseConnection hands its closing to the
    /// reader, which the finally block always closes. When the query fails before a reader
    /// exists, the connection is closed here.
    /// </summary>
    protected override int Fill(DbCommand command, int mode, int totalRecords)
    {
      CommandBehavior mode2 = FillCommandBehavior;
      bool openedHere = false;
      if (command.Connection != null && command.Connection.State == ConnectionState.Closed)
      {
        command.Connection.Open();
        openedHere = true;
        mode2 |= CommandBehavior.CloseConnection;
      }

      OracleDataReader myreader;
      try
      {
        myreader = ((OracleCommand)command).ExecuteReader(mode2);
      }
      catch
      {
        if (openedHere)
          command.Connection.Close();
        throw;
      }
      myreader.SetSchemaMode(accessMode);
      myreader.SetDetectFields(true);
      try
      {
        return FillFromReader(myreader, mode, totalRecords);
      }
      finally
      {
        myreader.Close();
      }
    }

    /// <summary>
    /// Adds one descriptor per scalar or REF attribute and recurses into nested objects by a dotted
    /// prefix. Names already present are not added twice. A descriptor found in tempCollection is
    /// reused before a fallback one is made.
    /// </summary>
    private void AddColumns(string prefix, PropertyDescriptorCollection collection, ObjectAttributeCollection attributes)
    {
      foreach (ObjectAttribute field in attributes)
      {
        string fullName = prefix + field.Name;
        if (field.ObjectType == null || field.DbType == OracleDbType.Ref)
        {
          if (collection[fullName] == null)
          {
            Type type = OracleIdentifierUtils.GetDefaultType(field.DbType);
            PropertyDescriptor tempDescriptor = null;
            if (tempCollection != null)
              tempDescriptor = tempCollection.Find(fullName, false);

            if (tempDescriptor == null)
              tempDescriptor = new FallbackPropertyDescriptor(type, fullName);

            collection.Add(tempDescriptor);
          }
        }
        else if (field.DbType == OracleDbType.Object)
          AddColumns(fullName + ".", collection, field.ObjectType.Attributes);
      }
    }

    /// <summary>
    /// Without expansion an object column is shown as its dotted attributes instead of itself. With
    /// expansion the object column is hidden, because its fields exist as real columns.
    /// </summary>
    protected override void CopySchemaTable(PropertyDescriptorCollection columns, DataColumn sourceColumnInfo)
    {
      if (!flatMode && !this.expandObjects)
      {
        OracleTypeInfo field = (OracleTypeInfo)columnTypes[sourceColumnInfo.ColumnName];
        if (field != null && field.GetDbType() == OracleDbType.Object)
        {
          AddColumns(sourceColumnInfo.ColumnName + ".", columns, field.Attributes);
          return;
        }
      }
      if (!flatMode && this.expandObjects && sourceColumnInfo.DataType == typeof(LoaderStringValue))
        return;

      base.CopySchemaTable(columns, sourceColumnInfo);
    }

    /// <summary>
    /// Modified rows get their object values rebuilt before the base update, and those values are
    /// cleared in finally even when the update throws. Added rows are not collected here, so they
    /// are not reset afterwards.
    /// </summary>
    public new int Update()
    {
      ArrayList items = new ArrayList();
      bool reg = SetAllValues;
      FCommandBuilder.SetAllValues = reg;

      if (columnTypes.Count > 0 && !flatMode)
      {
        foreach (DataRow row in Rows)
        {
          if (row.RowState == DataRowState.Modified)
          {
            InitializeNullObjects(row);
            items.Add(row);
          }

        }
      }

      try
      {
        return base.Update();
      }
      finally
      {
        if (items.Count > 0)
          for (int i = 0; i < items.Count; i++)
          {
            DataRow row = (DataRow)items[i];
            ResetObjectValues(row);
          }
      }
    }

    internal object GetColumnValueForDbFromListType(DbDataRowView collection, object value, PropertyDescriptor propertyDescriptor)
    {
      return this.GetColumnValueForDbFromListTypeimpl(collection, value, propertyDescriptor);
    }

    /// <summary>
    /// A bound object's or collection's value given back to its row: its stored form put in the row's
    /// column (for "ADDR.CITY" the column ADDR), so that the row is marked changed; that value is returned.
    /// </summary>
    private object GetColumnValueForDbFromListTypeimpl(DbDataRowView rowView, object value, PropertyDescriptor propertyDescriptor)
    {
      string columnName = propertyDescriptor.Name;
      int dot = columnName.IndexOf('.');
      if (dot >= 0)
        columnName = columnName.Substring(0, dot);
      object stored = UnwrapBindingValue(value, propertyDescriptor.PropertyType, rowView, propertyDescriptor);
      rowView.GetRow()[columnName] = stored ?? DBNull.Value;
      return stored;
    }

    /// <summary>
    /// The shared Empty instances act as markers; CreateObjectValue turns each one into a fresh
    /// value typed from the column's type info.
    /// </summary>
    protected override bool IsObjectValueType(object value)
    {
      if (value == LoaderStringValue.Empty || value == OracleArray.Empty || value == OracleNestedTable.EmptyTable)
        return true;

      return base.IsObjectValueType(value);
    }

    /// <summary>
    /// A value that is not one of the markers goes to the base class.
    /// </summary>
    protected override object CreateObjectValue(object value, DataColumn col)
    {
      if (value == LoaderStringValue.Empty || value == OracleArray.Empty || value == OracleNestedTable.EmptyTable)
      {
        OracleTypeInfo field = (OracleTypeInfo)columnTypes[col.ColumnName];
        if (value == LoaderStringValue.Empty)
          return new LoaderStringValue(field);
        if (value == OracleArray.Empty)
          return new OracleArray(field);
        if (value == OracleNestedTable.EmptyTable)
          return new OracleNestedTable(field);
      }
      return base.CreateObjectValue(value, col);
    }

    /// <summary>
    /// Pending changes on the adapter are accepted before it is returned.
    /// </summary>
    internal DbDataAdapter Adapter
    {
      get
      {
        EvaluateStatement();
        return dataAdapter;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(null)]
    public OracleConnection Connection
    {
      get { return (OracleConnection)BaseConnection; }
      set { BaseConnection = value; }
    }

    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(null)]
    public OracleCommand SelectCommand
    {
      get { return (OracleCommand)BaseSelectCommand; }
      set { BaseSelectCommand = value; }
    }

    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(null)]
    public OracleCommand InsertCommand
    {
      get { return (OracleCommand)BaseInsertCommand; }
      set { BaseInsertCommand = value; }
    }

    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(null)]
    public OracleCommand UpdateCommand
    {
      get { return (OracleCommand)BaseUpdateCommand; }
      set { BaseUpdateCommand = value; }
    }

    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(null)]
    public OracleCommand DeleteCommand
    {
      get { return (OracleCommand)BaseDeleteCommand; }
      set { BaseDeleteCommand = value; }
    }

    public DataTableMapping TableMapping
    {
      get { return BaseDataTableMapping; }
    }

    [DefaultValue(true)]
    public bool FlatMode
    {
      get { return this.flatMode; }
      set { this.flatMode = value; }
    }

    [DefaultValue(false)]
    public bool ExpandObjects
    {
      get { return this.expandObjects; }
      set { this.expandObjects = value; }
    }

    public SchemaMode AccessMode
    {
      get { return this.accessMode; }
      set { this.accessMode = value; }
    }

    public string MappingName
    {
      get { return GetTableOverride(); }
      set { SetTableOverride(value); }
    }

    public string SchemaName
    {
      get { return GetSchema(); }
      set { SetSchema(value); }
    }

    public string CatalogName
    {
      get { return GetCatalog(); }
      set { SetCatalog(value); }
    }

    public string ColumnName
    {
      get { return GetColumnOverride(); }
      set { SetColumnOverride(value); }
    }

    /// <summary>
    /// Before the command builder exists the value is kept in the field; afterwards the builder
    /// holds it. The setter writes both, so the value carries over when CreateDataCommand creates
    /// the builder.
    /// </summary>
    [DefaultValue(false)]
    public bool ProviderSpecificValues
    {
      get
      {
        if (FCommandBuilder == null)
          return providerSpecificValues;
        else
          return AdapterOptions.ProviderSpecificValues;
      }
      set
      {
        if (ProviderSpecificValues != value)
        {
          providerSpecificValues = value;
          if (FCommandBuilder != null)
            AdapterOptions.ProviderSpecificValues = value;
        }
      }
    }

    [DefaultValue(false)]
    public bool ProviderSpecificTypes
    {
      get
      {
        if (FCommandBuilder == null)
          return providerSpecificTypes;
        else
          return AdapterOptions.ProviderSpecificTypes;
      }
      set
      {
        if (ProviderSpecificTypes != value)
        {
          providerSpecificTypes = value;
          if (FCommandBuilder != null)
            AdapterOptions.ProviderSpecificTypes = value;
        }
      }
    }

    protected OracleCommandBuilder AdapterOptions
    {
      get { return (OracleCommandBuilder)FCommandBuilder; }
    }

    protected override void ResetState(object value)
    {
      base.ResetStateCore(value);
    }

    /// <summary>Whether the command builder's UPDATE sets every column rather than the changed ones.</summary>
    private bool SetAllValues { get; set; }

    /// <summary>At design time, whether a new select keeps the table's columns (their sites dropped) rather than clearing them.</summary>
    [DefaultValue(false)]
    public bool PreserveColumns { get; set; }

    /// <summary>The table is filling from this provider's reader, its fields mapped to columns.</summary>
    private bool IsBoundToStorage
    {
      get { return FDataReader is OracleDataReader && FColumnOrdinals != null; }
    }

    internal bool SetAllValuesEnabled
    {
      set { SetAllValues = value; }
    }

    internal Hashtable GetColumnMap
    {
      get { return FColumnOrdinals; }
    }
    #region ITypedList Members

    public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public string GetListName(PropertyDescriptor[] listAccessors)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    #endregion
  }

  internal class OracleNestedTable : OracleArray
#if OCI // the OCI mode's collection (on the OCI layer, which no file holds; nothing opens that mode)
    , IConnectionBound
#endif
  {
    // Methods
    public OracleNestedTable(OracleTypeInfo field) : base(field)
    {
    }

    public static OracleNestedTable EmptyTable
    {
      get { return emptyTable; }
    }

#if OCI
    BorderStyleFlags IConnectionBound.Create(OracleConnection connection)
    {
      BorderStyleFlags base2 = new ISyntaxNodeList(MetaData, connection);
      this.FillCollection(connection, base2);
      return base2;
    }
#endif

    protected override OracleArray CreateEmptyCopy()
    {
      return new OracleNestedTable(MetaData);
    }

    // Fields
    private static OracleNestedTable emptyTable = new OracleNestedTable(OracleTypeInfo.TableType);
  }

  internal class NestedTablePropertyDescriptor : ArrayPropertyDescriptor
  {
    // Methods
    public NestedTablePropertyDescriptor(OracleNestedTable table, OracleTypeInfo field, IEditableObject parent, PropertyDescriptor childProperty)
      : base(table, field, parent, childProperty)
    {
    }

    // A nested table has no element limit (a VARRAY's is its type's), so a new item is always allowed.
    protected override bool CanAddNew()
    {
      return true;
    }
  }

  internal sealed class ObjectAttributeCollection : CollectionBase
  {
    // Methods
    internal ObjectAttributeCollection()
    {
    }

    /// <summary>
    /// Exact name first, then the invariant upper-case form. It throws when neither is found.
    /// </summary>
    public ObjectAttribute this[string name]
    {
      get
      {
        ObjectAttribute item = FindAttribute(name);
        if (item == null)
        {
          item = FindAttribute(name.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
        }

        if (item == null)
          throw new InvalidOperationException();
        return item;
      }
    }
    internal ObjectAttribute FindAttribute(string name)
    {
      foreach (ObjectAttribute attribute in this.InnerList)
      {
        if (attribute.Name == name)
          return attribute;
      }
      return null;
    }

    internal void AddAttribute(ObjectAttribute attribute)
    {
      this.InnerList.Add(attribute);
    }
    public ObjectAttribute this[int index]
    {
      get { return (ObjectAttribute)InnerList[index]; }
    }
  }

  [Serializable]
  [ToolboxItemFilter("Devart.Data.Oracle.OracleDataSet", ToolboxItemFilterType.Allow)]
  [ToolboxItem(typeof(OracleDataSetInfo))]
  internal class OracleDataSetInfo : DbDataSetToolboxItem
  {
    public OracleDataSetInfo() : base(typeof(OracleDataSet)){}

    private OracleDataSetInfo(SerializationInfo info, StreamingContext context)
    {
      Deserialize(info, context);
    }

    public OracleDataSetInfo(Type component, Bitmap bitmap) : base(typeof(DataSet))
    {
      this.DisplayName = "OracleDataSet";
      Bitmap = bitmap;
    }

    protected override string BaseToolboxItemName
    {
      get { return "Oracle"; }
    }

    protected override string BaseToolboxItemWebName
    {
      get { return "obleZa for Oracle"; }
    }

    protected override string BaseToolboxItemBaseKey
    {
      get { return "Software\\Devart\\obleZa\\Oracle"; }
    }

    protected override DataSet GetInstance()
    {
      return new OracleDataSet();
    }

  }

  [DesignTimeVisible(true)]
  [ToolboxItem(typeof(OracleDataSetInfo))]
  [Designer("Devart.Data.Oracle.Design.OracleDataSetDesigner, Devart.Data.Oracle.Design")]
  [DesignerSerializer("Devart.Data.Oracle.Design.OracleDataSetSerializer, Devart.Data.Oracle.Design",
              "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]

  internal class OracleDataSet : DbDataSet
  {
    bool serializeConnection;

    public OracleDataSet(){}

    private bool ShouldSerializeConnection()
    {
      return serializeConnection || Connection != null;
    }

    public OracleDataSet(SerializationInfo info, StreamingContext context, bool noEvents) : base (info, context, noEvents)
    {
    }

    public override DbDataTable CreateTable()
    {
      return new OracleDataTable();
    }

    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(null)]
    public OracleConnection Connection
    {
      get { return (OracleConnection)BaseConnection; }
      set { BaseConnection = value; }
    }

    public DataTableCollection TableCollection
    {
      get { return Tables; }
    }

    public DataRelationCollection RelationCollection
    {
      get { return Relations; }
    }

  }
}
