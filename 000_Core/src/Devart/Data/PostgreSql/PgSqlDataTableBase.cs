using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using Devart.Common;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// The self-filling data table base that 101's PgSqlDataTable derives from (the PostgreSQL
  /// version of DbDataTable, under the obfuscated member names that PgSqlDataTable overrides and
  /// calls). Its steps are DbDataTable's: kb makes the adapter (CreateDataCommand), kc fills from
  /// a data source (FillTable), kd builds the columns' rules from the schema (FillSchema), ke adds
  /// a condition to the select (AddWhereClause), kf/kg read a row (SetColumnValue, FillRowValues),
  /// kh/ki run before and after the changed rows are sent (Update), kj/kk/kl/ko give a bound row
  /// its properties, km fills a new row, kn fills from the select command (Fill), kp/kq reset the
  /// adapter and reader state and kr answers the schema table. The accessors a5 to bu are the
  /// table's connection, commands, mapping and names.
  /// </summary>
  internal abstract class PgSqlDataTableBase : NDataTable
  {
    /// <summary>The data adapter (made by kb).</summary>
    protected DataCommand cxq;
    /// <summary>Descriptors a designer bound to the table (none outside a designer).</summary>
    protected PropertyDescriptorCollection cwo;
    /// <summary>True while the table fills or updates for its owner (row events are not raised).</summary>
    protected bool cww;
    /// <summary>The schema table of the select (kept until the select or the adapter changes).</summary>
    protected DataTable cxk;
    private string schemaName;
    private PgSqlDataTableOptions options;

    protected PgSqlDataTableBase()
    {
      TableNewRow += delegate(object sender, DataTableNewRowEventArgs e) { km(e.Row); };
    }

    protected PgSqlDataTableBase(SerializationInfo info, StreamingContext context)
    {
      TableNewRow += delegate(object sender, DataTableNewRowEventArgs e) { km(e.Row); };
    }

    /// <summary>The command builder of the adapter.</summary>
    protected DbCommandBuilder cxr { get { return FCommandBuilder; } set { FCommandBuilder = value; } }
    /// <summary>The select command.</summary>
    protected DbCommand cvo { get { return FSelectCommand; } }
    /// <summary>The reader being filled from.</summary>
    protected IDataReader cvt { get { return FDataReader; } }
    /// <summary>Reader ordinal to table column index.</summary>
    protected Hashtable cwp { get { return FColumnOrdinals; } set { FColumnOrdinals = value; } }
    /// <summary>True when values are read as the provider's own types.</summary>
    protected bool cwx { get { return FReturnProviderSpecificValues; } }
    /// <summary>The table whose columns a new row gets its initial values for.</summary>
    protected DataTable cvj { get { return this; } }

    protected override void CreateDataCommand() { kb(); }
    protected override void FillTable(object dataSource) { kc(dataSource); }
    protected override void FillSchema(bool throwIfNoSchema) { kd(throwIfNoSchema); }
    protected override string AddWhereClause(string sql, string condition) { return ke(sql, condition); }
    protected override void SetColumnValue(DataRow row, int columnIndex, IDataReader dataReader, int ordinal) { kf(row, columnIndex, dataReader, ordinal); }
    protected override void FillRowValues(DataRow row) { kg(row); }
    protected override PropertyDescriptorCollection GetPropertiesFromSchemaTable(PropertyDescriptor[] props) { return kj(props); }
    protected override object GetRealValueForExpandableObject(object value, Type pdType, IEditableObject editableObject, PropertyDescriptor parentProperty) { return kk(value, pdType, editableObject, parentProperty); }
    protected override Type GetTypeForExpandableProperty(Type pdType) { return kl(pdType); }
    protected override int Fill(DbCommand selectCommand, int startRecord, int maxRecords) { return kn(selectCommand, startRecord, maxRecords); }

    /// <summary>The adapter becomes the table's data command and maps its result onto the table.</summary>
    protected virtual void kb()
    {
      FDataCommand = cxq;
      base.CreateDataCommand();
    }

    protected virtual void kc(object value) { b(value); }

    protected virtual void kd(bool required) { base.FillSchema(required); }

    protected virtual string ke(string sql, string condition) { return base.AddWhereClause(sql, condition); }

    protected virtual void kf(DataRow dataRow, int columnIndex, IDataReader reader, int ordinal) { base.SetColumnValue(dataRow, columnIndex, reader, ordinal); }

    protected virtual void kg(DataRow dataRow) { base.FillRowValues(dataRow); }

    /// <summary>Before a changed row is sent.</summary>
    protected virtual void kh(DataRow dataRow) { }

    /// <summary>After the rows were sent.</summary>
    protected virtual void ki(DataRow dataRow) { }

    /// <summary>The properties of a bound row: one a column (ko), or the table's view's for a nested path.</summary>
    protected virtual PropertyDescriptorCollection kj(PropertyDescriptor[] listAccessors)
    {
      if (listAccessors != null && listAccessors.Length != 0)
        return base.GetPropertiesFromSchemaTable(listAccessors);
      PropertyDescriptorCollection properties = new PropertyDescriptorCollection(null);
      foreach (DataColumn column in Columns)
        ko(properties, column);
      return properties;
    }

    protected virtual object kk(object value, Type type, IEditableObject owner, PropertyDescriptor descriptor) { return base.GetRealValueForExpandableObject(value, type, owner, descriptor); }

    protected virtual Type kl(Type type) { return base.GetTypeForExpandableProperty(type); }

    /// <summary>A new row's initial values (the columns' defaults stand).</summary>
    protected virtual void km(DataRow dataRow) { }

    protected virtual int kn(DbCommand command, int startRecord, int maxRecords) { return base.Fill(command, startRecord, maxRecords); }

    /// <summary>Adds the descriptor of a column (a designer's one where it has it).</summary>
    protected virtual void ko(PropertyDescriptorCollection properties, DataColumn column)
    {
      PropertyDescriptor descriptor = cwo != null ? cwo.Find(column.ColumnName, false) : null;
      if (descriptor == null)
        descriptor = ((ITypedList)DefaultView).GetItemProperties(null).Find(column.ColumnName, false);
      if (descriptor != null)
        properties.Add(descriptor);
    }

    /// <summary>The adapter is made again and the schema read again on the next use.</summary>
    protected virtual void kp()
    {
      cxk = null;
      if (cxq != null)
        cxq.TableMappings.Clear();
      cxq = null;
      FDataCommand = null;
    }

    protected virtual void kq() { cxk = null; }

    protected virtual DataTable kr() { return cxk ?? BaseSchemaTable; }

    /// <summary>Makes the adapter when there is none yet (or the select changed).</summary>
    protected void @as()
    {
      EvaluateStatement();
      if (cxq == null)
        kb();
    }

    /// <summary>The select command gets the table's connection.</summary>
    protected void ai()
    {
      if (FSelectCommand != null && FSelectCommand.Connection == null)
        FSelectCommand.Connection = BaseConnection;
    }

    protected DataTableMapping a5() { return BaseDataTableMapping; }
    protected DbConnection a6() { return BaseConnection; }
    protected DbCommand a7() { return BaseSelectCommand; }
    protected DbCommand a8() { return BaseInsertCommand; }
    protected DbCommand a9() { return BaseUpdateCommand; }
    protected DbCommand ba() { return BaseDeleteCommand; }

    protected void b(DbConnection value)
    {
      BaseConnection = value;
      ai();
      kp();
    }

    protected void b(DbCommand value)
    {
      BaseSelectCommand = value;
      ai();
      kp();
    }

    protected void c(DbCommand value) { BaseInsertCommand = value; }
    protected void d(DbCommand value) { BaseUpdateCommand = value; }
    protected void e(DbCommand value) { BaseDeleteCommand = value; }

    /// <summary>Fills from a data source (a reader).</summary>
    protected void b(object dataSource) { FillTableCore(dataSource); }

    protected void b(PgSqlDataTableOptions value) { options = value; }
    protected PgSqlDataTableOptions bt() { return options; }

    /// <summary>Writes a value edited through a bound row's view back to its cell; answers the value.</summary>
    protected object b(DataRowView row, object component, PropertyDescriptor descriptor)
    {
      DataColumn column = Columns[descriptor.Name];
      if (column != null)
        row.Row[column] = component ?? DBNull.Value;
      return component;
    }

    protected string bp() { return base.TableName; }
    protected void i(string value) { base.TableName = value; }
    protected string bq() { return BaseDataTableMapping.SourceTable; }
    protected void j(string value) { BaseDataTableMapping.SourceTable = value; }
    protected string br() { return schemaName; }
    protected void k(string value) { schemaName = value; }
    protected string bu() { return Namespace; }
    protected void l(string value) { Namespace = value; }

    protected DataColumnCollection bl() { return Columns; }
    protected ConstraintCollection bm() { return Constraints; }
    protected bool bx() { return ReturnProviderSpecificTypes; }
    protected MissingSchemaAction b0() { return MissingSchemaAction; }

    /// <summary>With AddWithKey the select is read with its key columns.</summary>
    protected CommandBehavior b3()
    {
      return MissingSchemaAction == MissingSchemaAction.AddWithKey ? CommandBehavior.KeyInfo : CommandBehavior.Default;
    }

    protected void a(DataColumn[] key) { SetPrimaryKey(key); }

    /// <summary>Sends the changed rows to the database; kh runs on each row before, ki after.</summary>
    public new int Update()
    {
      @as();
      DataRow[] rows = new DataRow[Rows.Count];
      Rows.CopyTo(rows, 0);
      foreach (DataRow row in rows)
        kh(row);
      int count = base.Update();
      foreach (DataRow row in rows)
        if (row.RowState != DataRowState.Detached)
          ki(row);
      return count;
    }
  }
}
