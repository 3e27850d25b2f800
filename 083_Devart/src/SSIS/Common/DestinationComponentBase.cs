/*
 * Writes SSIS data-flow rows to a database table by bulk load, row inserts, updates or deletes. At
 * design time it declares the TableName and Operation properties, one input, and two outputs that
 * are synchronous with that input and share one exclusion group: the error output at index 0 and
 * the rows output at index 1. It validates that metadata against the table's live schema and can
 * rebuild it from that schema. At run time, PreExecute maps input columns to buffer indexes in
 * columnsInfo and keysInfo, then builds a loader or command; ProcessInput pushes each buffer
 * through it, and PostExecute disposes them and clears the per-run state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;
using Devart.Common;
using Devart.SSIS.Common.Design;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Microsoft.SqlServer.Dts.Pipeline;

namespace Devart.SSIS.Common
{
  /// <summary>
  /// ProviderFactory and initializeLoader return null here, and InitializeCommands calls through
  /// both, so a derived class supplies the provider factory and, for BulkInsert, the loader.
  /// </summary>
  public abstract class DestinationComponentBase : PipelineComponentBase
  {
    #region Protected members

    /// <summary>
    /// Created only for BulkInsert in InitializeCommands; opened and closed once per buffer, and
    /// disposed and nulled in PostExecute.
    /// </summary>
    protected BulkLoaderBase loader;
    /// <summary>
    /// Starts in InitializeCommands as a TableDirect select over Table, then is replaced by the
    /// builder's insert, update or delete command, whose parameters SetParameterValue fills for
    /// each row.
    /// </summary>
    protected DbCommand command;
    /// <summary>
    /// One entry per input column, in input column order, built in PreExecute: buffer index, target
    /// column name, parameter name, record type and key flag.
    /// </summary>
    protected ColumnInfo[] columnsInfo;
    /// <summary>
    /// Entries for the rows output's columns when that output is attached and has columns;
    /// otherwise null, which also decides whether Insert may use the transactional path.
    /// </summary>
    protected ColumnInfo[] keysInfo;
    /// <summary>
    /// Base table name from the first schema row, falling back to Table; set by
    /// ReinitializeMetaData and external validation, and by InitializeCommands only while it is
    /// still empty.
    /// </summary>
    protected string tableName = string.Empty;
    /// <summary>
    /// Buffer index of the ErrorDescription column, or -1 when that column is not in the input
    /// buffer; RedirectRow writes the message only when the index is not -1.
    /// </summary>
    protected int errorDescIdx = -1;

    protected string Table
    {
      get
      {
        // Reads the raw TableName text, then tries to resolve it against the package variables; a
        // null result falls back to the raw text, so a literal table name comes back unchanged.
        string table = (string)BufferValueReader.GetCustomProperty(ComponentMetaData, "TableName").Value;
        return BufferValueReader.ResolveValue<string>(table, VariableDispenser) ?? table;
      }
    }

    /// <summary>
    /// Casts the stored custom property, which ProvideComponentProperties defaults to BulkInsert;
    /// every switch on it reads the property again.
    /// </summary>
    protected virtual DestinationOperation Operation
    {
      get { return (DestinationOperation)ComponentMetaData.CustomPropertyCollection["Operation"].Value; }
    }

    /// <summary>
    /// When a derived class returns true and no key columns are read back, Insert runs the whole
    /// buffer inside one transaction instead of row by row.
    /// </summary>
    protected virtual bool UseTransaction
    {
      get { return false; }
    }

    /// <summary>
    /// When true, a failed bulk load under the RedirectRow disposition is replayed row by row
    /// through ProcessBufferUsingSingleInsert instead of failing the buffer.
    /// </summary>
    protected virtual bool UseSingleInsertsIfBulkFailed
    {
      get { return true; }
    }

    #endregion

    #region Design-Time methods
    /// <summary>
    /// The rest of the class reaches the outputs by index, so the error output must be created
    /// first (index 0) and the rows output second (index 1).
    /// </summary>
    public override void ProvideComponentProperties()
    {
      base.ProvideComponentProperties();
      IDTSCustomProperty100 tableNameProperty = ComponentMetaData.CustomPropertyCollection.New();
      tableNameProperty.Name = "TableName";
      tableNameProperty.TypeConverter = typeof(TablesListConverter).AssemblyQualifiedName;
      tableNameProperty.Description = "The name of the database object to copy data into.";

      IDTSCustomProperty100 operationProperty = ComponentMetaData.CustomPropertyCollection.New();
      operationProperty.Name = "Operation";
      operationProperty.TypeConverter = typeof(DestinationOperation).AssemblyQualifiedName;
      operationProperty.Description = "Destination operation";
      operationProperty.Value = DestinationOperation.BulkInsert;
      // Setup destination input
      IDTSInput100 input = ComponentMetaData.InputCollection.New();
      input.Name = "input";
      // Marks the input as having side effects, so the data flow keeps the component even when
      // nothing reads its outputs.
      input.HasSideEffects = true;
      input.ErrorRowDisposition = DTSRowDisposition.RD_FailComponent;
      input.ErrorOrTruncationOperation = "Insert operation";
      input.ExternalMetadataColumnCollection.IsUsed = true;
      // Enables per-row error dispositions; ProcessInput reads the resulting ErrorRowDisposition
      // to choose between redirecting a row and failing.
      ComponentMetaData.UsesDispositions = true;

      // Setup the error output
      IDTSOutput100 errorOut = ComponentMetaData.OutputCollection.New();
      errorOut.Name = "Error Output";
      errorOut.IsErrorOut = true;
      // Sharing exclusion group 1 with the rows output means each row goes to exactly one of them,
      // through DirectRow or DirectErrorRow.
      errorOut.ExclusionGroup = 1;
      // Because the output is synchronous, its ErrorDescription column lives in the input buffer,
      // which is where PreExecute looks it up.
      errorOut.SynchronousInputID = input.ID;
      IDTSOutputColumn100 errorColumn = errorOut.OutputColumnCollection.New();
      errorColumn.Name = "ErrorDescription";
      // Receives the exception message that RedirectRow writes before it directs a row to this
      // output.
      errorColumn.SetDataTypeProperties(DataType.DT_WSTR, 1024, 0, 0, 0);

      // Setup the rows output
      IDTSOutput100 rowsOut = ComponentMetaData.OutputCollection.New();
      rowsOut.Name = "Output";
      rowsOut.ExclusionGroup = 1;
      // Also synchronous, so the key columns that ReinitializeMetaData adds here are found in the
      // input buffer as well.
      rowsOut.SynchronousInputID = ComponentMetaData.InputCollection[0].ID;
      rowsOut.ExternalMetadataColumnCollection.IsUsed = true;
    }

    /// <summary>
    /// The checks run in order and return at the first failure. The live schema comparison runs
    /// only when a connection exists and ValidateExternalMetadata is set, and the input-to-external
    /// mapping check runs after it.
    /// </summary>
    public override DTSValidationStatus Validate()
    {
      DTSValidationStatus status = base.Validate();

      if (status != DTSValidationStatus.VS_ISVALID)
        return status;

      // Check the number of inputs
      if (ComponentMetaData.InputCollection.Count != 1)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "The number of inputs is incorrect. There must be exactly {0} inputs."
          .Localize("1"), "", 0, out cancel);
        return DTSValidationStatus.VS_ISCORRUPT;
      }

      //check the number of outputs
      if (ComponentMetaData.OutputCollection.Count > 2)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "Should not have any ouput objects.", "", 0, out cancel);
        return DTSValidationStatus.VS_ISCORRUPT;
      }

      // Perform basic checks
      IDTSCustomProperty100 tableNameProperty = ComponentMetaData.CustomPropertyCollection["TableName"];
      // An empty or missing table name returns VS_NEEDSNEWMETADATA, which prompts the designer to
      // call ReinitializeMetaData.
      if (tableNameProperty.Value == null || ((string)tableNameProperty.Value).Length == 0)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "The name of the database object is not specified.", "", 0, out cancel);
        return DTSValidationStatus.VS_NEEDSNEWMETADATA;
      }

      if (ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection.Count == 0)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "The number of external metadata columns for {0} cannot be zero."
          .Localize(ComponentMetaData.InputCollection[0].IdentificationString), "", 0, out cancel);
        return DTSValidationStatus.VS_ISBROKEN;
      }

      if (ComponentMetaData.InputCollection[0].InputColumnCollection.Count == 0)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "The number of input columns for {0} cannot be zero."
          .Localize(ComponentMetaData.InputCollection[0].IdentificationString), "", 0, out cancel);
        return DTSValidationStatus.VS_NEEDSNEWMETADATA;
      }

      if (isConnected &&
          ComponentMetaData.ValidateExternalMetadata)
      {
        status = ValidateExternalMetadataColumns();
      }

      if (status != DTSValidationStatus.VS_ISVALID)
        return status;

      status = ValidationExternalMetadataHaveMatchColumns();
      return status;
    }

    /// <summary>
    /// Rebuilds the input's external columns from the live schema of Table. Existing external
    /// columns are reused by name, so mapped input columns keep their IDs. New columns are inserted
    /// at their schema position, and external columns missing from the schema are removed, along
    /// with the input columns mapped to them. The rows output's key columns are rebuilt from
    /// scratch.
    /// </summary>
    public override void ReinitializeMetaData()
    {
      if (!isConnected)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.", "", 0, out cancel);
        throw new Exception("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
      }

      // get the metadata column collection from input
      IDTSExternalMetadataColumnCollection100 extMetaData = ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection;
      IDTSInputColumnCollection100 inputCols = ComponentMetaData.InputCollection[0].InputColumnCollection;
      // create the dictionary of external metadata columns by name
      Dictionary<string, IDTSExternalMetadataColumn100> extMetaDict = new Dictionary<string, IDTSExternalMetadataColumn100>();
      // Dictionary.Add throws on a repeated name, so the external column names must be unique.
      foreach (IDTSExternalMetadataColumn100 item in extMetaData)
        extMetaDict.Add(item.Name, item);
      // create the dictionary of input columns
      Dictionary<int, int> inputToExtColumnMapping = new Dictionary<int, int>();
      // Records each input column's external column ID before the external collection changes, so
      // orphaned input columns can be found at the end.
      foreach (IDTSInputColumn100 iCol in ComponentMetaData.InputCollection[0].InputColumnCollection)
        inputToExtColumnMapping.Add(iCol.ID, iCol.ExternalMetadataColumnID);

      // The key metadata and output columns of the rows output are cleared here and recreated
      // below, one for each key column in the schema.
      IDTSExternalMetadataColumnCollection100 tableKeys = ComponentMetaData.OutputCollection[1].ExternalMetadataColumnCollection;
      tableKeys.RemoveAll();
      ComponentMetaData.OutputCollection[1].OutputColumnCollection.RemoveAll();
      DataTable columnsInfo = null;
      try
      {
        columnsInfo = Helper.GetQuerySchema(Table, connection, true);
        // An empty schema, or a null BaseTableName in its first row, leaves tableName equal to
        // Table.
        tableName = columnsInfo.Rows.Count > 0 && columnsInfo.Rows[0][SchemaTableColumn.BaseTableName] != DBNull.Value ? (string)columnsInfo.Rows[0][SchemaTableColumn.BaseTableName] : Table;
      }
      catch (Exception ex)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "Failed to get the schema from data source. Detailed error messages are: {0}".Localize(ex.Message), "", 0, out cancel);
        throw new Exception("Failed to get the schema from data source. Detailed error messages are: {0}".Localize(ex.Message), ex);
      }

      string colName = string.Empty;
      DataType dataType = DataType.DT_EMPTY;
      int length = 0;
      int precision = 0;
      int scale = 0;
      int codePage = 0;
      IDTSExternalMetadataColumn100 extCol = null;
      int keyOut = 0;

      Hashtable processedColumns = new Hashtable();

      // Retrieve column meta data
      for (int i = 0; i < columnsInfo.Rows.Count; i++)
      {
        Helper.MapColumnMetadata(out colName, out dataType, out length, out scale, out precision, out codePage, columnsInfo.Rows[i]);

        // Taking a reused column out of the dictionary leaves the dictionary holding only the
        // external columns that no longer exist in the schema.
        if (extMetaDict.ContainsKey(colName))
        {
          extCol = extMetaDict[colName];
          extMetaDict.Remove(colName);
        }
        else
        {
          // NewAt(i) places a new column at its schema position; for example, a new third table
          // column is inserted at index 2.
          extCol = extMetaData.NewAt(i);
        }

        // Hashtable.Add throws if the same external column ID is processed twice, for example when
        // the schema repeats a column name.
        processedColumns.Add(extCol.ID, null);

        extCol.Name = colName;
        extCol.DataType = dataType;
        extCol.Length = length;
        extCol.Scale = scale;
        extCol.Precision = precision;
        extCol.CodePage = codePage;

        // A key column gets a second external column in the rows output's collection, at position
        // keyOut, plus an output column created from it; the input's external column has already
        // been updated at this point.
        if ((bool)columnsInfo.Rows[i][SchemaTableColumn.IsKey])
        {
          extCol = tableKeys.NewAt(keyOut++);
          extCol.Name = colName;
          extCol.DataType = dataType;
          extCol.Length = length;
          extCol.Scale = scale;
          extCol.Precision = precision;
          extCol.CodePage = codePage;
          BufferValueReader.NewObject(ComponentMetaData.OutputCollection[1].OutputColumnCollection, extCol);
        }

      }

      //remove all other external columns from collection
      if (extMetaDict.Count > 0)
        foreach (KeyValuePair<string, IDTSExternalMetadataColumn100> col in extMetaDict)
          extMetaData.RemoveObjectByID(col.Value.ID);

      // Any input column whose external column was not produced from the schema is removed; for
      // example, an input mapped to a dropped column "Old" disappears together with it.
      foreach (KeyValuePair<int, int> kplm in inputToExtColumnMapping)
        if (!processedColumns.ContainsKey(kplm.Value))
          inputCols.RemoveObjectByID(kplm.Key);
    }

    /// <summary>
    /// Applies the type properties directly to the named column on any output, without further
    /// checks.
    /// </summary>
    public override void SetOutputColumnDataTypeProperties(int iOutputID, int iOutputColumnID, DataType eDataType, int iLength, int iPrecision, int iScale, int iCodePage)
    {
      ComponentMetaData.OutputCollection.GetObjectByID(iOutputID).OutputColumnCollection.GetObjectByID(iOutputColumnID).SetDataTypeProperties(eDataType, iLength, iPrecision, iScale, iCodePage);
    }

    /// <summary>
    /// Output columns come only from ProvideComponentProperties and ReinitializeMetaData, so user
    /// requests to add them are rejected with an HRESULT exception.
    /// </summary>
    public override IDTSOutputColumn100 InsertOutputColumnAt(int outputID, int outputColumnIndex, string name, string description)
    {
      throw new PipelineComponentHResultException(-1071611889);
    }

    /// <summary>
    /// Deleting output columns is rejected the same way as inserting them.
    /// </summary>
    public override void DeleteOutputColumn(int outputID, int outputColumnID)
    {
      throw new PipelineComponentHResultException(-1071611889);
    }
    #endregion

    #region Runtime methods

    /// <summary>
    /// Requires a live connection. It builds columnsInfo and then keysInfo from the input buffer
    /// layout, and only then calls InitializeCommands, which reads both; any failure aborts the
    /// run.
    /// </summary>
    public override void PreExecute()
    {
      if (!isConnected)
        throw new Exception("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");

      IDTSInput100 input = ComponentMetaData.InputCollection[0];
      IDTSInputColumnCollection100 iCols = input.InputColumnCollection;
      IDTSVirtualInput100 vInput = input.GetVirtualInput();
      IDTSVirtualInputColumnCollection100 vInputCols = vInput.VirtualInputColumnCollection;
      IDTSExternalMetadataColumnCollection100 extCols = input.ExternalMetadataColumnCollection;

      int inColsCount = iCols.Count;
      columnsInfo = new ColumnInfo[inColsCount];
      IDTSExternalMetadataColumn100 extCol = null;
      IDTSOutput100 errOut = ComponentMetaData.OutputCollection[0];
      for (int i = 0; i < iCols.Count; i++)
      {
        try
        {
          columnsInfo[i] = new ColumnInfo();
          // The buffer index comes from the column's lineage ID; if the lookup fails, it is
          // rethrown with that lineage ID in the message.
          columnsInfo[i].BufferColumnIndex = BufferManager.FindColumnByLineageID(input.Buffer, iCols[i].LineageID);
        }
        catch (Exception ex)
        {
          throw new InvalidOperationException("Cannot find the column with LineageID {0} in input buffer."
            .Localize(iCols[i].LineageID.ToString()), ex);
        }

        try
        {
          // If the error output column is not in the buffer, the lookup throws, and errorDescIdx
          // keeps its earlier value: -1 after construction or after PostExecute.
          errorDescIdx = BufferManager.FindColumnByLineageID(input.Buffer, errOut.OutputColumnCollection["ErrorDescription"].LineageID);
        }
        catch (Exception)
        {
          //Error description column isn't attached
        }

        // Each input column is expected to map to an existing external column, which
        // ValidationExternalMetadataHaveMatchColumns checks during validation.
        extCol = extCols.FindObjectByID(iCols[i].ExternalMetadataColumnID);
        columnsInfo[i].ColumnName = extCol.Name;
        columnsInfo[i].ParameterName = GetParameterName(columnsInfo[i].ColumnName);
        columnsInfo[i].RecordType = PipelineComponent.BufferTypeToDataRecordType(extCol.DataType);
        // When the buffer type has no direct record type, the type is first converted to one that
        // fits a managed type and then mapped again; the LOB flag is not used.
        if (columnsInfo[i].RecordType == null)
        {
          bool treatMemDataAsLob = false;
          columnsInfo[i].RecordType = PipelineComponent.BufferTypeToDataRecordType(PipelineComponent.ConvertBufferDataTypeToFitManaged(extCol.DataType, ref treatMemDataAsLob));
        }

        IDTSCustomProperty100 iskey = null;

        try
        {
          // The iskey property is optional; the indexer throws when it is absent, and the column
          // then stays a non-key column.
          iskey = extCol.CustomPropertyCollection["iskey"];
        }
        catch
        {
          //no key prop
        }

        if (iskey != null && iskey.Value != null && (bool)iskey.Value)
          columnsInfo[i].PrimaryKey = true;
      }

      // Key columns are read only when the rows output at index 1 is attached and has columns;
      // otherwise keysInfo is null.
      IDTSOutput100 keyOut = ComponentMetaData.OutputCollection[1];
      if (keyOut.IsAttached && keyOut.OutputColumnCollection.Count > 0)
      {
        extCols = keyOut.ExternalMetadataColumnCollection;
        keysInfo = new ColumnInfo[keyOut.OutputColumnCollection.Count];

        for (int i = 0; i < keysInfo.Length; i++)
        {
          keysInfo[i] = new ColumnInfo();

          try
          {
            // The rows output is synchronous, so its key columns are located in the input buffer.
            keysInfo[i].BufferColumnIndex = BufferManager.FindColumnByLineageID(input.Buffer, keyOut.OutputColumnCollection[i].LineageID);
          }
          catch (Exception ex)
          {
            throw new InvalidOperationException("Cannot find the column with LineageID {0} in input buffer."
              .Localize(keyOut.OutputColumnCollection[i].LineageID.ToString()), ex);
          }

          extCol = extCols.FindObjectByID(keyOut.OutputColumnCollection[i].ExternalMetadataColumnID);
          keysInfo[i].ColumnName = extCol.Name;
          keysInfo[i].ParameterName = GetParameterName(keysInfo[i].ColumnName);
          keysInfo[i].RecordType = PipelineComponent.BufferTypeToDataRecordType(extCol.DataType);
          if (keysInfo[i].RecordType == null)
            keysInfo[i].RecordType = PipelineComponent.BufferTypeToDataRecordType(extCol.DataType);
          // Every column of the rows output is treated as a key, whatever the schema says.
          keysInfo[i].PrimaryKey = true;
        }
      }
      else
      {
        keysInfo = null;
      }

      try
      {
        // A failure while building the commands is reported with the provider message and
        // rethrown, which aborts the run.
        InitializeCommands();
      }
      catch (Exception ex)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "An exception has occurred during data processing, the message returned from the provider is:\r\n{0}".Localize(ex.Message), "", 0, out cancel);
        throw new Exception("An exception has occurred during data processing, the message returned from the provider is:\r\n{0}".Localize(ex.Message), ex);
      }
    }

    /// <summary>
    /// Replaces spaces with underscores, so "Order Date" becomes "Order_Date"; FindParameter looks
    /// parameters up by this name, so an override must match the names the command builder
    /// generates.
    /// </summary>
    protected virtual string GetParameterName(string columnName)
    {
      return columnName.IndexOf(' ') >= 0 ? columnName.Replace(' ', '_') : columnName;
    }

    /// <summary>
    /// Reads the schema again, marks key columns for Update and Delete, then builds a TableDirect
    /// select. A command builder uses that select as its source to derive the insert, update or
    /// delete command that replaces it.
    /// </summary>
    protected virtual void InitializeCommands()
    {
      DataTable schemaTable = null;
      try
      {
        schemaTable = Helper.GetQuerySchema(Table, connection, true);
        if (string.IsNullOrEmpty(tableName))
          tableName = schemaTable.Rows.Count > 0 && schemaTable.Rows[0][SchemaTableColumn.BaseTableName] != DBNull.Value
            ? (string)schemaTable.Rows[0][SchemaTableColumn.BaseTableName]
            : Table;

        // For Update and Delete, each schema key column found in columnsInfo by exact name gets
        // PrimaryKey set; SingleOrDefault throws if two entries share one name.
        if (Operation != DestinationOperation.Insert && Operation != DestinationOperation.BulkInsert)
        {
          foreach (DataRow row in schemaTable.Rows)
          {
            if ((bool)row[SchemaTableColumn.IsKey])
            {
              string columnName = (string)row[SchemaTableColumn.ColumnName];
              ColumnInfo col = columnsInfo.SingleOrDefault(c => c.ColumnName == columnName);
              if (col != null)
                col.PrimaryKey = true;
            }
          }
        }
      }
      catch (Exception ex)
      {
        ComponentMetaData.FireError(0,
          ComponentMetaData.Name,
          "Failed to get the schema from data source. Detailed error messages are: {0}".Localize(ex.Message), "", 0,
          out cancel);
        throw new Exception(
          "Failed to get the schema from data source. Detailed error messages are: {0}".Localize(
            ex.Message), ex);
      }

      // The TableDirect command over Table is the adapter's select command, which the builder
      // reads to learn the table's columns and keys.
      command = ProviderFactory.CreateCommand();
      command.CommandType = CommandType.TableDirect;
      command.CommandText = Table;
      command.Connection = (DbConnection)connection;

      DbDataAdapter da = ProviderFactory.CreateDataAdapter();
      da.SelectCommand = command;

      CommandBuilderBase builder = (CommandBuilderBase)ProviderFactory.CreateCommandBuilder();
      builder.DataAdapter = da;
      // OverwriteChanges makes the builder identify rows by key values only, not by comparing all
      // original values.
      builder.ConflictOption = ConflictOption.OverwriteChanges;
      // Set only when key columns feed the rows output; BulkInsert sets it back to false after the
      // loader is created.
      if (keysInfo != null && keysInfo.Length > 0)
        builder.SetAllValues = true;

      if (Operation == DestinationOperation.Update ||
          Operation == DestinationOperation.Delete)
      {
        // The private field is set by reflection only when CommandBuilderBase declares it;
        // otherwise nothing changes.
        var field = typeof(CommandBuilderBase).GetField("clearUniqueFieldsforSSISDestinations", BindingFlags.Instance | BindingFlags.NonPublic);
        if (field != null)
          field.SetValue(builder, true);
      }

      StringBuilder whereClause = new StringBuilder();
      StringBuilder orderClause = new StringBuilder();
      switch (Operation)
      {
        case DestinationOperation.Insert:
        case DestinationOperation.BulkInsert:
          {
            // For example, columns Id and Name become quoted names joined by ";", and are then
            // split and unquoted into ["Id","Name"].
            foreach (ColumnInfo dbColumn in columnsInfo)
              whereClause.Append(Helper.QuoteIdentifier(dbColumn.ColumnName) + ";");
            // The column lists are semicolon-separated quoted names; the builder takes them split and unquoted.
            string[] updatingColumns = Array.ConvertAll(whereClause.ToString().TrimEnd(';').Split(';'), Helper.UnquoteIdentifier);

            if (Operation == DestinationOperation.Insert)
            {
              if (keysInfo != null)
              {
                foreach (ColumnInfo col in keysInfo)
                  orderClause.Append(Helper.QuoteIdentifier(col.ColumnName) + ";");
                // The builder's insert over the listed columns reads no row back, so
                // ExecuteAndReadKeyValues finds no key values to write to the rows output.
              }
            }

            try
            {
              // The insert command is kept for BulkInsert too, because
              // ProcessBufferUsingSingleInsert runs it when bulk loading fails.
              command = builder.GetInsertCommand(updatingColumns, true);
            }
            catch (Exception ex)
            {
              ComponentMetaData.FireError(0, ComponentMetaData.Name, "An exception has occurred during initialization: {0}".Localize(ex.Message), "", 0, out cancel);
              throw new Exception("An exception has occurred during initialization: {0}".Localize(ex.Message), ex);
            }

            if (Operation == DestinationOperation.BulkInsert)
            {
              // The loader comes from the derived class; with the base implementation it would be
              // null.
              loader = initializeLoader();
              builder.SetAllValues = false;
            }
            break;
          }
        case DestinationOperation.Update:
          {
            // Non-key columns become the updated columns, and key columns locate the row; for
            // example, with key Id plus Name and Price, the updating list is ["Name","Price"].
            foreach (ColumnInfo col in columnsInfo)
            {
              if (col.PrimaryKey)
                orderClause.Append(Helper.QuoteIdentifier(col.ColumnName) + ";");
              else
                whereClause.Append(Helper.QuoteIdentifier(col.ColumnName) + ";");
            }
            string[] updatingColumns = Array.ConvertAll(whereClause.ToString().TrimEnd(';').Split(';'), Helper.UnquoteIdentifier);
            try
            {
              command = builder.GetUpdateCommand(updatingColumns, true);
            }
            catch (Exception ex)
            {
              ComponentMetaData.FireError(0, ComponentMetaData.Name, "An exception has occurred during initialization: {0}".Localize(ex.Message), "", 0, out cancel);
              throw new Exception("An exception has occurred during initialization: {0}".Localize(ex.Message), ex);
            }
            break;
          }
        case DestinationOperation.Delete:
          {
            // Only key columns are passed to the delete command; for example, a key Id gives
            // ["Id"].
            whereClause = new StringBuilder();
            foreach (ColumnInfo col in columnsInfo)
            {
              if (col.PrimaryKey)
                orderClause.Append(Helper.QuoteIdentifier(col.ColumnName) + ";");
            }
            string[] orderingColumns = Array.ConvertAll(orderClause.ToString().TrimEnd(';').Split(';'), Helper.UnquoteIdentifier);
            try
            {
              command = builder.GetDeleteCommand(orderingColumns, true);
            }
            catch (Exception ex)
            {
              ComponentMetaData.FireError(0, ComponentMetaData.Name, "An exception has occurred during initialization: {0}".Localize(ex.Message), "", 0, out cancel);
              throw new Exception("An exception has occurred during initialization: {0}".Localize(ex.Message), ex);
            }
            break;
          }
        default:
          {
            throw new InvalidOperationException(string.Format("Unsupported DestinationAction value '{0}.'", Operation));
          }
      }
    }

    /// <summary>
    /// Dispatches each buffer on Operation, and skips the final end-of-rowset buffer. An exception
    /// escaping the switch is reported and rethrown unless the disposition is RD_IgnoreFailure; in
    /// that case it is swallowed, and the remaining rows of the buffer are left unprocessed.
    /// </summary>
    public override void ProcessInput(int inputID, PipelineBuffer buffer)
    {
      int columnCount = columnsInfo.Length;

      IDTSInput100 input = ComponentMetaData.InputCollection[0];
      IDTSOutput100 errOut = ComponentMetaData.OutputCollection[0];
      IDTSOutput100 rowsOut = ComponentMetaData.OutputCollection[1];

      int nextRowForRedirection = -1;

      if (!buffer.EndOfRowset)
      {
        try
        {
          switch (Operation)
          {
            case DestinationOperation.BulkInsert:
              {
                ProcessBufferUsingBulkInsert(buffer, input);
                break;
              }
            case DestinationOperation.Insert:
              {
                //using transaction for all records insertion
                if (UseTransaction && (keysInfo == null || keysInfo.Length == 0))
                {
                  try
                  {
                    FailoverCall(() =>
                    {
                      int result = 0;
                      IDbTransaction t = null;
                      try
                      {
                        t = connection.BeginTransaction();

                        while (buffer.NextRow())
                        {
                          // Remembers the last row attempted, so that after the commit rows 0 to
                          // this one can be directed to the rows output in one pass.
                          nextRowForRedirection = buffer.CurrentRow;

                          for (int i = 0; i < columnCount; i++)
                            SetParameterValue(buffer, command, columnsInfo[i]);

                          command.ExecuteNonQuery();
                        }

                        // Commit runs only after every row succeeds; on an exception it is skipped
                        // and the transaction is still disposed in finally.
                        t.Commit();
                      }
                      finally
                      {
                        if (t != null)
                          try
                          {
                            t.Dispose();
                          }
                          catch
                          {
                            // do nothing
                          }
                      }
                      return result;
                    });
                  }
                  catch (Exception ex)
                  {
                    // Clearing the marker keeps the failed batch from being sent out as
                    // successful; under RedirectRow, unless the error was a timeout, the whole
                    // buffer is replayed row by row instead.
                    nextRowForRedirection = -1;
                    if (!Helper.IsCommandTimeoutException(ex) && input.ErrorRowDisposition == DTSRowDisposition.RD_RedirectRow)
                      ProcessBufferUsingSingleInsert(buffer);
                    else
                      throw;
                  }

                  // This calls the three-argument overload, which directs rows 0 to the last row
                  // to the rows output.
                  if (nextRowForRedirection != -1)
                    RedirectRow(buffer, 0, nextRowForRedirection);
                }
                else
                {
                  // Row-by-row path: a failing row goes to the error output when the disposition
                  // is RedirectRow and the error is not a timeout; otherwise the exception reaches
                  // the outer catch.
                  while (buffer.NextRow())
                  {
                    try
                    {
                      for (int i = 0; i < columnCount; i++)
                        SetParameterValue(buffer, command, columnsInfo[i]);

                      // Executes through a reader so that key values returned by the command can
                      // be written into the buffer's key columns.
                      ExecuteAndReadKeyValues(buffer, command, keysInfo);

                      // A row reaches the rows output only after its command succeeded.
                      buffer.DirectRow(rowsOut.ID);
                    }
                    catch (Exception ex)
                    {
                      if (!Helper.IsCommandTimeoutException(ex) &&
                          input.ErrorRowDisposition ==
                          DTSRowDisposition.RD_RedirectRow)
                        RedirectRow(buffer, errOut.ID, errorDescIdx, ex);
                      else
                        throw;
                    }
                  }
                }
                break;
              }
            // Every column is bound for an update, and the builder uses the key columns to locate
            // the row.
            case DestinationOperation.Update:
              {
                while (buffer.NextRow())
                {
                  try
                  {
                    for (int i = 0; i < columnCount; i++)
                      SetParameterValue(buffer, command, columnsInfo[i]);

                    FailoverCall(() =>
                    {
                      return command.ExecuteNonQuery();
                    });

                    buffer.DirectRow(rowsOut.ID);
                  }
                  catch (Exception ex)
                  {
                    if (!Helper.IsCommandTimeoutException(ex) &&
                        input.ErrorRowDisposition ==
                        DTSRowDisposition.RD_RedirectRow)
                      RedirectRow(buffer, errOut.ID, errorDescIdx, ex);
                    else
                      throw;
                  }
                }
                break;
              }
            case DestinationOperation.Delete:
              {
                // Only key columns are bound for a delete, because they are the only parameters
                // the delete command was built with.
                while (buffer.NextRow())
                {
                  try
                  {
                    for (int i = 0; i < columnCount; i++)
                      if (columnsInfo[i].PrimaryKey)
                        SetParameterValue(buffer, command, columnsInfo[i]);

                    FailoverCall(() =>
                    {
                      return command.ExecuteNonQuery();
                    });

                    buffer.DirectRow(rowsOut.ID);
                  }
                  catch (Exception ex)
                  {
                    if (!Helper.IsCommandTimeoutException(ex) &&
                        input.ErrorRowDisposition ==
                        DTSRowDisposition.RD_RedirectRow)
                      RedirectRow(buffer, errOut.ID, errorDescIdx, ex);
                    else
                      throw;
                  }
                }
                break;
              }
            default:
              {
                throw new InvalidOperationException(string.Format("Unsupported DestinationAction value '{0}'.", Operation));
              }
          }
        }
        catch (Exception ex)
        {
          // Under RD_IgnoreFailure the exception is dropped here, so the rows still in this buffer
          // are not written.
          if (input.ErrorRowDisposition != DTSRowDisposition.RD_IgnoreFailure)
          {
            ComponentMetaData.FireError(0, ComponentMetaData.Name, "An exception has occurred during data processing, the message returned from the provider is:\r\n{0}".Localize(ex.Message), "", 0, out cancel);
            throw new Exception("An exception has occurred during data processing, the message returned from the provider is:\r\n{0}".Localize(ex.Message), ex);
          }
        }
      }
    }

    /// <summary>
    /// Streams the buffer into the loader. On success, rows from rowsProcessedSuccessfully to the
    /// last row written go to the rows output. On failure it either replays the buffer through
    /// single inserts or rethrows.
    /// </summary>
    private void ProcessBufferUsingBulkInsert(PipelineBuffer buffer, IDTSInput100 input)
    {
      int nextRowForRedirection = -1;
      int rowsProcessedSuccessfully = 0;

      try
      {
        // Execute the bulk copy
        FailoverCall(() =>
        {
          int result = 0;

          // The loader is opened and closed once for each buffer, not once for the whole run.
          loader.Open();
          try
          {
            while (buffer.NextRow())
            {
              nextRowForRedirection = buffer.CurrentRow;

              for (int i = 0; i < columnsInfo.Length; i++)
                loader.SetColumnValue(
                  columnsInfo[i].ColumnName, SsisHelpers.GetColumnValue(buffer, columnsInfo[i].BufferColumnIndex));

              try
              {
                loader.WriteRow();
              }
              catch (Exception ex)
              {
                // The base hook returns true, so the error is rethrown; an override can return
                // false to skip the row and adjust rowsProcessedSuccessfully through the ref
                // argument.
                if (AllowBulkInsertException(buffer, ex, ref rowsProcessedSuccessfully))
                  throw;
              }
            }

            try
            {
              // Errors raised while closing go through the same hook as row errors.
              loader.Close();
            }
            catch (Exception ex)
            {
              if (AllowBulkInsertException(buffer, ex, ref rowsProcessedSuccessfully))
                throw;
            }
          }
          catch
          {
            // Rewinds the buffer, closes the loader while ignoring close errors, and rethrows the
            // original exception to the outer handler.
            buffer.CurrentRow = 0;
            try
            {
              loader.Close();
            }
            catch { }
            throw;
          }
          return result;
        });
      }
      catch (Exception ex)
      {
        // Clearing the marker keeps rows from being directed as successful after a failed load.
        nextRowForRedirection = -1;
        // Check if we should try to insert the rows one by one
        if (UseSingleInsertsIfBulkFailed &&
            !Helper.IsCommandTimeoutException(ex) &&
            input.ErrorRowDisposition ==
            DTSRowDisposition.RD_RedirectRow)
          ProcessBufferUsingSingleInsert(buffer);
        else
          throw;
      }

      // For example, with rowsProcessedSuccessfully 0 and a last row of 99, rows 0 to 99 go to the
      // rows output; an override that moved the counter past the last row stops any redirection.
      if (nextRowForRedirection != -1 && rowsProcessedSuccessfully <= nextRowForRedirection)
        RedirectRow(buffer, rowsProcessedSuccessfully, nextRowForRedirection);
    }

    /// <summary>
    /// Hook for loader errors: true rethrows, false lets loading go on; the ref value is the start
    /// row that ProcessBufferUsingBulkInsert later directs from.
    /// </summary>
    protected virtual bool AllowBulkInsertException(PipelineBuffer buffer, Exception loaderException, ref int nextRowForRedirection)
    {
      return true;
    }


    /// <summary>
    /// Reads only the first result row and copies field i into keysInfo[i]'s buffer column, looked
    /// up by column name; the reader's field count is the loop bound, so it must not exceed
    /// keysInfo.Length.
    /// </summary>
    protected virtual void ExecuteAndReadKeyValues(PipelineBuffer buffer,
      DbCommand command, ColumnInfo[] keysInfo)
    {
      using (IDataReader reader = FailoverCall(() => command.ExecuteReader()))
        if (reader.Read() && keysInfo != null)
          for (int i = 0; i < reader.FieldCount; i++)
            buffer[keysInfo[i].BufferColumnIndex] =
              reader[keysInfo[i].ColumnName];
    }

    /// <summary>
    /// Disposes the loader and command and clears the column maps, so the next PreExecute rebuilds
    /// everything from current metadata.
    /// </summary>
    public override void PostExecute()
    {
      if (loader != null)
      {
        loader.Dispose();
        loader = null;
      }
      if (command != null)
      {
        command.Dispose();
        command = null;
      }
      errorDescIdx = -1;
      columnsInfo = null;
      keysInfo = null;
    }

    /// <summary>
    /// Rewinds to row 0, and the do-while handles that row before NextRow advances. Each row is
    /// sent to the rows or error output on its own; only a timeout stops the loop and rethrows.
    /// </summary>
    protected void ProcessBufferUsingSingleInsert(PipelineBuffer buffer)
    {
      int columnCount = columnsInfo.Length;
      int rowsOut = ComponentMetaData.OutputCollection[1].ID;
      int errOut = ComponentMetaData.OutputCollection[0].ID;
      buffer.CurrentRow = 0;

      do
      {
        try
        {
          for (int i = 0; i < columnCount; i++)
            SetParameterValue(buffer, command, columnsInfo[i]);

          FailoverCall(() =>
          {
            return command.ExecuteNonQuery();
          });

          buffer.DirectRow(rowsOut);
        }
        catch (Exception ex)
        {
          if (!Helper.IsCommandTimeoutException(ex))
            RedirectRow(buffer, errOut, errorDescIdx, ex);
          else
            throw;
        }
      } while (buffer.NextRow());
    }

    /// <summary>
    /// Directs rows firstRow to lastSuccessedRow, inclusive, to the rows output; for example, 0 and
    /// 2 direct rows 0, 1 and 2, and firstRow is always directed before the bound is checked.
    /// </summary>
    private void RedirectRow(PipelineBuffer buffer, int firstRow, int lastSuccessedRow)
    {
      IDTSOutput100 rowsOut = ComponentMetaData.OutputCollection[1];
      buffer.CurrentRow = firstRow;
      do
      {
        buffer.DirectRow(rowsOut.ID);
      } while (buffer.NextRow() && buffer.CurrentRow <= lastSuccessedRow);
    }
    #endregion

    #region Protected methods

    /// <summary>
    /// Null here, and InitializeCommands calls CreateCommand on it, so derived classes override it.
    /// </summary>
    protected virtual DbProviderFactory ProviderFactory
    {
      get { return null; }
    }

    /// <summary>
    /// Null here; BulkInsert relies on an override that returns a usable loader.
    /// </summary>
    protected virtual BulkLoaderBase initializeLoader()
    {
      return null;
    }

    /// <summary>
    /// Returns the table names available on the current connection, through Helper.
    /// </summary>
    internal string[] GetConnectionTables()
    {
      return Helper.GetTableNames(connection);
    }

    /// <summary>
    /// For a null value, it first sets to 1 every original-version null-mapping parameter bound to
    /// this source column, following the ADO.NET convention that such a flag marks a null original
    /// value; then it assigns the value itself to the parameter found by name.
    /// </summary>
    protected void SetParameterValue(PipelineBuffer buffer, DbCommand cmd, ColumnInfo colInfo)
    {
      object value = SsisHelpers.GetColumnValue(buffer, colInfo.BufferColumnIndex);

      if (value == null || value == DBNull.Value)
      {
        foreach (DbParameter param in cmd.Parameters)
          if (param.SourceColumn == colInfo.ColumnName &&
              param.SourceVersion == DataRowVersion.Original &&
              param.SourceColumnNullMapping)
            param.Value = 1;
      }

      FindParameter(cmd, colInfo).Value = value;
    }

    /// <summary>
    /// Looks the parameter up by ParameterName, which GetParameterName derived from the column
    /// name.
    /// </summary>
    protected virtual DbParameter FindParameter(DbCommand cmd, ColumnInfo colInfo)
    {
      return cmd.Parameters[colInfo.ParameterName];
    }

    /// <summary>
    /// Writes the exception message into ErrorDescription when that column is present, then directs
    /// the current row to the given output with -1 for both the error code and the column.
    /// </summary>
    protected virtual void RedirectRow(PipelineBuffer buffer, int outputId, int errorIndex, Exception ex, bool singleRow = true, int lastRow = -1)
    {
      if (errorIndex != -1)
        buffer[errorIndex] = ex.Message;
      // redirect the current row
      buffer.DirectErrorRow(outputId, -1, -1);
    }

    #endregion

    #region Private Members

    /// <summary>
    /// Compares each external column with the live schema. A changed or missing column is an error
    /// when an input column maps to it and only a warning otherwise; table columns with no external
    /// column produce warnings. An unreadable schema returns VS_NEEDSNEWMETADATA.
    /// </summary>
    private DTSValidationStatus ValidateExternalMetadataColumns()
    {
      DataTable schemaTable = null;
      try
      {
        schemaTable = Helper.GetQuerySchema(Table, connection, true);
        tableName = schemaTable.Rows.Count > 0 && schemaTable.Rows[0][SchemaTableColumn.BaseTableName] != DBNull.Value ? (string)schemaTable.Rows[0][SchemaTableColumn.BaseTableName] : Table;
      }
      catch (Exception ex)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "Failed to get the schema from data source. Detailed error messages are: {0}".Localize(ex.Message), "", 0, out cancel);
        return DTSValidationStatus.VS_NEEDSNEWMETADATA;
      }


      int tableColumnIndex = -1;
      string columnName = string.Empty;
      int length = 0;
      int precision = 0;
      int scale = 0;
      int codePage = 0;
      DataType dataType = DataType.DT_EMPTY;
      string warningString = string.Empty;
      bool hasMatchedInput = false;
      // One flag per schema row, set when an external column matches it; flags still false
      // afterwards mark new table columns.
      bool[] tableColumnsFound = new bool[schemaTable.Rows.Count];

      IDTSExternalMetadataColumnCollection100 metadataColumns = ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection;

      // Used as a set of the external column IDs that some input column maps to.
      Hashtable matchedExternalMetadataColumns = new Hashtable(ComponentMetaData.InputCollection[0].InputColumnCollection.Count);
      for (int i = 0; i < ComponentMetaData.InputCollection[0].InputColumnCollection.Count; i++)
        matchedExternalMetadataColumns[ComponentMetaData.InputCollection[0].InputColumnCollection[i].ExternalMetadataColumnID] = null;

      for (int i = 0; i < metadataColumns.Count; i++)
      {
        tableColumnIndex = SsisHelpers.FindColumnIndex(metadataColumns[i].Name, schemaTable);
        hasMatchedInput = matchedExternalMetadataColumns.ContainsKey(metadataColumns[i].ID);
        if (tableColumnIndex > -1)
        {
          Helper.MapColumnMetadata(out columnName, out dataType, out length, out scale, out precision, out codePage, schemaTable.Rows[tableColumnIndex]);

          if (!SsisHelpers.ValidateExternalColumn(metadataColumns[i], dataType, length,
            scale, precision, codePage, out warningString, false))
          {
            if (hasMatchedInput)
            {
              ComponentMetaData.FireError(0, ComponentMetaData.Name, "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available destination columns.".Localize(metadataColumns[i].IdentificationString, warningString), "", 0, out cancel);
              return DTSValidationStatus.VS_ISBROKEN;
            }
            else
            {
              ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available destination columns.".Localize(metadataColumns[i].IdentificationString, warningString), "", 0);
            }
          }
          // The flag is set for a type mismatch as well as for a match, so a mismatched column is
          // never also reported as new.
          tableColumnsFound[tableColumnIndex] = true;
        }
        else
        {
          if (hasMatchedInput)
          {
            ComponentMetaData.FireError(0, ComponentMetaData.Name, "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available destination columns if needed.".Localize(metadataColumns[i].IdentificationString), "", 0, out cancel);
            return DTSValidationStatus.VS_ISBROKEN;
          }
          else
          {
            ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available destination columns if needed.".Localize(metadataColumns[i].IdentificationString), "", 0);
          }
        }
      }
      for (int i = 0; i < tableColumnsFound.Length; i++)
      {
        if (!tableColumnsFound[i])
          ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available destination columns if needed.".Localize((string)schemaTable.Rows[i][SchemaTableColumn.ColumnName]), "", 0);
      }
      return DTSValidationStatus.VS_ISVALID;
    }

    /// <summary>
    /// Returns VS_NEEDSNEWMETADATA at the first input column whose external column ID is not in the
    /// collection, which FindObjectByID signals with a COMException.
    /// </summary>
    private DTSValidationStatus ValidationExternalMetadataHaveMatchColumns()
    {
      IDTSInputColumnCollection100 inputColumns = ComponentMetaData.InputCollection[0].InputColumnCollection;
      IDTSExternalMetadataColumnCollection100 metadataColumns = ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection;
      for (int i = 0; i < inputColumns.Count; i++)
      {
        try
        {
          metadataColumns.FindObjectByID(inputColumns[i].ExternalMetadataColumnID);
        }
        catch (System.Runtime.InteropServices.COMException)
        {
          // The input column does not match to an external metadata column.
          ComponentMetaData.FireError(0, ComponentMetaData.Name, "The {0} is mapped to an external metadata column that does not exist.".Localize(inputColumns[i].IdentificationString), "", 0, out cancel);
          return DTSValidationStatus.VS_NEEDSNEWMETADATA;
        }
      }
      return DTSValidationStatus.VS_ISVALID;
    }
    #endregion
  }
}
