using System.Data;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The provider's data adapter, which no file holds; written from its callers (the provider factory,
  /// OracleDataTable and OracleCommandBuilder) on BaseDataAdapter, as DB2's adapter is. Its row events carry
  /// the provider's arguments (OracleRowUpdatingEventArgs; ObjectRowUpdatedEventArgs fills a command's
  /// dotted parameters from the row's object columns), and the command builder's handler runs before the
  /// table's and the user's. ConfigureSchemaTable makes OracleDataTable's columns from a reader's fields.
  /// </summary>
  internal class OracleDataAdapter : BaseDataAdapter
  {
    private static readonly object EventRowUpdating = new object();
    private static readonly object EventRowUpdated = new object();
    private static readonly object EventBuilderRowUpdating = new object();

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

    internal event ValueReadHandler BuilderRowUpdating
    {
      add { Events.AddHandler(EventBuilderRowUpdating, value); }
      remove { Events.RemoveHandler(EventBuilderRowUpdating, value); }
    }

    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, System.Data.StatementType statementType, DataTableMapping tableMapping)
    {
      return new OracleRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, System.Data.StatementType statementType, DataTableMapping tableMapping)
    {
      return new ObjectRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      OracleRowUpdatingEventArgs args = value as OracleRowUpdatingEventArgs;
      if (args == null)
        return;
      ValueReadHandler handler = (ValueReadHandler)Events[EventBuilderRowUpdating];
      if (handler != null)
        handler(this, args);
      handler = (ValueReadHandler)Events[EventRowUpdating];
      if (handler != null)
        handler(this, args);
    }

    /// <summary>
    /// A data table's columns from a reader's fields (OracleDataTable.FillSchema): each field through the
    /// table's mapping to a column, added as the schema action allows (the server's value classes with
    /// providerSpecificTypes); ordinals gets each field's column index (-1: none), columnTypes each object
    /// or collection column's type; with expandObjects an object's attributes get dotted columns beside it.
    /// </summary>
    internal static void ConfigureSchemaTable(DataTable table, OracleDataReader reader, DataTableMapping mapping, bool providerSpecificTypes,
      System.Collections.Hashtable ordinals, out System.Collections.Hashtable columnTypes, bool expandObjects, MissingSchemaAction action)
    {
      columnTypes = CommonHelpers.CreateHashtable(true);
      for (int i = 0; i < reader.FieldCount; i++)
      {
        string name = reader.GetName(i);
        OracleDbType dbType = reader.GetOracleDbType(i);
        OracleTypeInfo typeInfo = reader.GetTypeInfo(i);
        DataColumnMapping columnMapping = mapping != null && mapping.ColumnMappings.Contains(name) ? mapping.ColumnMappings[name] : new DataColumnMapping(name, name);
        DataColumn column = columnMapping.GetDataColumnBySchemaAction(table, OracleIdentifierUtils.GetClrType(dbType, providerSpecificTypes), action);
        if (column != null && column.Table == null)
          table.Columns.Add(column);
        ordinals[i] = column != null ? table.Columns.IndexOf(column) : -1;
        if (column != null && typeInfo != null)
          columnTypes[column.ColumnName] = typeInfo;
        if (column != null && expandObjects && dbType == OracleDbType.Object && typeInfo != null)
          AddAttributeColumns(table, column.ColumnName + ".", typeInfo, providerSpecificTypes, columnTypes, action);
      }
    }

    private static void AddAttributeColumns(DataTable table, string prefix, OracleTypeInfo typeInfo, bool providerSpecificTypes,
      System.Collections.Hashtable columnTypes, MissingSchemaAction action)
    {
      foreach (ObjectAttribute attribute in typeInfo.GetAttributes())
      {
        string name = prefix + attribute.GetName();
        if (attribute.GetDbType() == OracleDbType.Object && attribute.GetObjectType() != null)
        {
          AddAttributeColumns(table, name + ".", attribute.GetObjectType(), providerSpecificTypes, columnTypes, action);
          continue;
        }
        DataColumn column = new DataColumnMapping(name, name).GetDataColumnBySchemaAction(table,
          OracleIdentifierUtils.GetClrType(attribute.GetDbType(), providerSpecificTypes), action);
        if (column != null && column.Table == null)
          table.Columns.Add(column);
        if (column != null && attribute.GetObjectType() != null)
          columnTypes[name] = attribute.GetObjectType();
      }
    }

    protected override void OnRowUpdated(RowUpdatedEventArgs value)
    {
      ObjectRowUpdatedEventArgs args = value as ObjectRowUpdatedEventArgs;
      ValueWrittenHandler handler = (ValueWrittenHandler)Events[EventRowUpdated];
      if (args != null && handler != null)
        handler(this, args);
    }
  }
}
