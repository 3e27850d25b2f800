/*
 * Streams rows into a Salesforce object in insert, update, upsert, delete or hard-delete mode,
 * sending them in batches through either the Bulk API or SOAP calls. PrepareInsert turns the table
 * and columns into field descriptors, checks the mode against the table's permissions and creates
 * the batch processor. Each row is then filled with SetParameterValue and queued with ExecuteRow,
 * which commits a batch when it reaches BatchSize, when the processor reports it full, or before a
 * duplicate external id. CloseCommand commits the last batch and gathers the failure count, and
 * GetResults is valid only after that. ReadOnly marks the loader as open, and each property setter
 * declared here refuses changes while it is set.
 */
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1535678;
using Devart.Data;
using Devart.Data.Internal.PartnerService;
using Devart.Data.Salesforce.Bulk;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Design;
using System.Threading;
using System.Xml;
namespace Devart.Data.Salesforce
{
  [ToolboxBitmap(typeof (SalesforceLoader), "Images.SalesforceLoader.bmp")]
  [ResourceDescription("DbLoader_Description")]
  [Designer("Devart.Data.Salesforce.Design.SalesforceLoaderDesigner, Devart.Data.Salesforce.Design")]
  [DesignerSerializer("Devart.Data.Salesforce.Design.SalesforceLoaderSerializer, Devart.Data.Salesforce.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  internal sealed class SalesforceLoader : DataLoader
  {
    private const int DefaultBatchSize = 5000;
    private const int DefaultUpdateStatusInterval = 1000;
    /// <summary>
    /// 10 × 1024 × 1024 = 10485760, the upper limit for BufferSize and also its starting value.
    /// </summary>
    private const int MaxBufferSize = 10485760;
    private bool useBulkApi;
    private int bufferSize;
    private int batchSize;
    private int updateStatusInterval;
    private bool parallelBatchProcessing;
    private SalesforceLoaderMode mode;
    private ISalesforceClient client;
    private ISchemaProvider table;
    private BulkFieldInfo[] fields;
    /// <summary>
    /// Set only when a column is marked ExternalId; upsert requires it, and the Bulk job receives
    /// its name.
    /// </summary>
    private ColumnMetadata externalIdField;
    /// <summary>
    /// -1 means no external-id column, which turns off the duplicate check in ExecuteRow.
    /// </summary>
    private int externalIdIndex;
    /// <summary>
    /// Holds the external-id values of the rows in the current uncommitted batch, so a repeated
    /// value can be detected before the row is added.
    /// </summary>
    private HashSet<object> externalIdValues;
    private SalesforceLoader.IBatchProcessor batchProcessor;
    /// <summary>
    /// One slot per column, in the same order as fields; SetParameterValue fills it and ExecuteRow
    /// resets it after each row.
    /// </summary>
    private BulkFieldValue[] rowValues;
    /// <summary>
    /// Rows in the batch not yet committed; BulkBatchProcessor.CommitBatch reads it, so it must be
    /// reset only after CommitBatch returns.
    /// </summary>
    private int batchRowCount;
    /// <summary>
    /// Rows queued since PrepareInsert; it sizes the Bulk result array and gives the success count
    /// in CloseCommand.
    /// </summary>
    private int totalRowCount;
    private string assignmentRuleId;

    public SalesforceLoader()
      : this(string.Empty)
    {
    }

    public SalesforceLoader(string tableName)
      : this(tableName, (SalesforceConnection2) null, true)
    {
    }

    public SalesforceLoader(string tableName, SalesforceConnection2 connection)
      : this(tableName, connection, true)
    {
    }

    /// <summary>
    /// Defaults are a 10485760 buffer, batches of 5000 rows, 1000 ms status polling, parallel
    /// processing and Insert mode; the other constructors pass an empty table name, a null
    /// connection or the Bulk API as needed.
    /// </summary>
    public SalesforceLoader(string tableName, SalesforceConnection2 connection, bool useBulkApi)
    {
      this.useBulkApi = useBulkApi;
      this.bufferSize = 10485760;
      this.batchSize = 5000;
      this.updateStatusInterval = 1000;
      this.parallelBatchProcessing = true;
      this.mode = SalesforceLoaderMode.Insert;
      this.TableName = tableName;
      this.Connection = connection;
    }

    [Description("DbLoader_Mode")]
    [DefaultValue(SalesforceLoaderMode.Insert)]
    public SalesforceLoaderMode Mode
    {
      get
      {
        return this.mode;
      }
      set
      {
        this.CheckNotOpen("Mode");
        this.mode = value;
      }
    }

    [DefaultValue(5000)]
    [Description("SalesforceLoader_BatchSize")]
    public int BatchSize
    {
      get
      {
        return this.batchSize;
      }
      set
      {
        this.CheckNotOpen("BatchSize");
        this.batchSize = value;
      }
    }

    [DefaultValue(1000)]
    [Description("SalesforceLoader_UpdateStatusInterval")]
    public int UpdateStatusInterval
    {
      get
      {
        return this.updateStatusInterval;
      }
      set
      {
        this.CheckNotOpen("UpdateStatusInterval");
        this.updateStatusInterval = value;
      }
    }

    [DefaultValue(true)]
    [Description("SalesforceLoader_ParallelBatchProcessing")]
    public bool ParallelBatchProcessing
    {
      get
      {
        return this.parallelBatchProcessing;
      }
      set
      {
        this.CheckNotOpen("ParallelBatchProcessing");
        this.parallelBatchProcessing = value;
      }
    }

    [Browsable(false)]
    public new ColumnMappingCollection Columns
    {
      get
      {
        return (ColumnMappingCollection) base.Columns;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [Browsable(false)]
    [Category("Data")]
    [Description("DbLoader_Connection")]
    public new SalesforceConnection2 Connection
    {
      get
      {
        return (SalesforceConnection2) base.Connection;
      }
      set
      {
        this.CheckNotOpen("Connection");
        base.Connection = (System.Data.Common.DbConnection) value;
      }
    }

    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter("Devart.Data.Design.DbLoaderTableNameConverter, Devart.Data.Salesforce.Design")]
    [Category("Data")]
    [Browsable(false)]
    [Editor("Devart.Data.Design.DbTableNameEditor, Devart.Data.Salesforce.Design", typeof (UITypeEditor))]
    [Description("DbLoader_TableName")]
    public new string TableName
    {
      get
      {
        return base.TableName;
      }
      set
      {
        this.CheckNotOpen("TableName");
        base.TableName = value;
      }
    }

    [Description("DbLoader_BufferSize")]
    [Browsable(false)]
    public int BufferSize
    {
      get
      {
        return this.bufferSize;
      }
      // A value equal to the current one returns before the range check; anything outside 1 to
      // 10485760 throws.
      set
      {
        this.CheckNotOpen("BufferSize");
        if (value == this.BufferSize)
          return;
        if (value > 10485760 || value < 1)
          throw new InvalidOperationException(Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages.GetString("SalesforceLoader_InvalidBufferSize"));
        this.bufferSize = value;
      }
    }

    [Description("SalesforceLoader_AssignmentRuleId")]
    [DefaultValue(null)]
    public string AssignmentRuleId
    {
      get
      {
        return this.assignmentRuleId;
      }
      set
      {
        this.CheckNotOpen("AssignmentRuleId");
        this.assignmentRuleId = value;
      }
    }

    /// <summary>
    /// Closing runs only when disposing; base.Dispose is in the finally block, so it runs even if
    /// CloseCommand throws while committing the last batch.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (!disposing)
          return;
        this.CloseCommand();
        this.table = (ISchemaProvider) null;
        this.externalIdField = (ColumnMetadata) null;
        this.batchProcessor = (SalesforceLoader.IBatchProcessor) null;
        this.client = (ISalesforceClient) null;
        this.rowValues = (BulkFieldValue[]) null;
        this.fields = (BulkFieldInfo[]) null;
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    protected override string QuoteColumnName(string name)
    {
      return SalesforceTypeConverter.EncodeName(name);
    }

    protected override string UnquoteColumnName(string name)
    {
      return SalesforceTypeConverter.DecodeName(name);
    }

    /// <summary>Opens the loader</summary>
    public override void PrepareInsert()
    {
      if (this.ReadOnly)
        return;
      this.CheckConnection();
      this.CheckTableName();
      this.client = (ISalesforceClient) this.Connection.OpenConnection().GetInnerConnection();
      if (this.Columns.Count == 0)
        this.LoadSchema();
      Devart.Data.ConnectionOptions options = (Devart.Data.ConnectionOptions) this.Connection.GetOptions();
      if (options.ReadOnly)
        throw new InvalidOperationException(Devart.Common.Devart.Data.SqlShim1294312.ResourceMessages.GetString("Loader_ReadonlySource"));
      this.table = this.GetTable();
      // Upsert needs both the Createable and the Updateable check, so it passes through this block
      // and the next.
      if (this.mode == SalesforceLoaderMode.Insert || this.mode == SalesforceLoaderMode.Upsert)
      {
        if (!this.table.Createable)
          throw new InvalidOperationException(string.Format("Table '{0}' does not support INSERT operation.", (object) this.table.Name));
      }
      if (this.mode == SalesforceLoaderMode.Update || this.mode == SalesforceLoaderMode.Upsert)
      {
        if (!this.table.Updateable)
          throw new InvalidOperationException(string.Format("Table '{0}' does not support UPDATE operation.", (object) this.table.Name));
      }
      if (this.mode == SalesforceLoaderMode.Delete || this.mode == SalesforceLoaderMode.HardDelete)
      {
        if (!this.table.Deletable)
          throw new InvalidOperationException(string.Format("Table '{0}' does not support DELETE operation.", (object) this.table.Name));
      }
      // Reset first so that a reopened loader does not keep the external-id state from an earlier
      // run.
      this.externalIdField = (ColumnMetadata) null;
      this.externalIdIndex = -1;
      this.externalIdValues = (HashSet<object>) null;
      this.fields = new BulkFieldInfo[this.Columns.Count];
      for (int index = 0; index < this.fields.Length; ++index)
      {
        ColumnMapping mapping = this.Columns[index];
        ColumnMetadata field = this.table.GetTable(mapping.Name);
        // Only the first column marked ExternalId is used; later marks are ignored.
        if (mapping.ExternalId && this.externalIdField == null)
        {
          this.externalIdIndex = index;
          this.externalIdField = field;
          this.externalIdValues = new HashSet<object>();
        }
        // A lookup column needs flag 16384 on the target field and a parent relation of this table
        // that points to the lookup object through this same field, compared by reference;
        // otherwise the method throws.
        if (mapping.IsLookup)
        {
          ISchemaProvider lookupTable = this.client.Parameters.GetColumn(mapping.LookupObject);
          ColumnMetadata lookupField = lookupTable.GetTable(mapping.LookupField);
          if ((lookupField.ProviderFlags & 16384) != 16384)
            throw new InvalidOperationException(SalesforceLoaderMessages.GetFormattedMessage("SalesforceLoader_ColumnNotLookupId", (object) mapping.Name));
          IKey fk = (IKey) null;
          foreach (IKey relation in this.table.ParentRelations)
          {
            if (string.Equals(relation.RelatedObject, lookupTable.Name, StringComparison.CurrentCultureIgnoreCase) && (object) relation.Field == (object) field)
            {
              fk = relation;
              break;
            }
          }
          if (fk == null)
            throw new InvalidOperationException(SalesforceLoaderMessages.GetFormattedMessage("SalesforceLoader_ColumnNotFKColumn", (object) mapping.Name));
          // The last argument is true when the mapped field has flag 65536 set.
          this.fields[index] = new BulkFieldInfo(field.Name, fk.Name, SalesforceTypeConverter.ToSalesforceType(lookupField.DbType), lookupTable.Name, lookupField.Name, (field.ProviderFlags & 65536) == 65536);
        }
        else
          this.fields[index] = new BulkFieldInfo(field.Name, SalesforceTypeConverter.ToSalesforceType(field.DbType), field.Primary);
      }
      // Upsert needs an external-id column, and that field must carry flag 1024.
      if (this.mode == SalesforceLoaderMode.Upsert)
      {
        if (this.externalIdField == null)
          throw new InvalidOperationException(SalesforceLoaderMessages.GetMessage("SalesforceLoader_MarkColumnAsExternalId"));
        if ((this.externalIdField.ProviderFlags & 1024) != 1024)
          throw new InvalidOperationException(SalesforceLoaderMessages.GetFormattedMessage("SalesforceLoader_ColumnNotExternalId", (object) this.externalIdField.Name));
      }
      string ruleId = this.assignmentRuleId;
      // For Lead or Case loaded by the Bulk API (name matched in lower case), with no
      // AssignmentRuleId given and UseAssignmentRules enabled, the active rule is looked up. It is
      // used only when the query is done and returns exactly one record with a non-empty Id;
      // otherwise the rule stays empty.
      if (this.useBulkApi && (this.table.Name.ToLower() == "lead" || this.table.Name.ToLower() == "case") && string.IsNullOrEmpty(ruleId) && ((SalesforceConnectionSettings) this.Connection.GetOptions()).GetParameterStore().UseAssignmentRules)
      {
        string query = string.Format("SELECT Id, SobjectType, Active FROM AssignmentRule WHERE (SobjectType = '{0}') AND (Active = True)", (object) this.table.Name);
        QueryResult queryResult = this.client.QueryAll(query);
        if (queryResult.done && queryResult.size == 1 && !string.IsNullOrEmpty(queryResult.records[0].Id))
          ruleId = queryResult.records[0].Id;
      }
      // ReadOnly is set last, so a failure while creating the processor leaves the loader closed.
      // SalesforceExceptions pass through unchanged and other exceptions are wrapped with the
      // OpenFailed message.
      try
      {
        this.batchProcessor = this.CreateBatchProcessor(ruleId);
        this.batchRowCount = 0;
        this.totalRowCount = 0;
        this.rowValues = new BulkFieldValue[this.Columns.Count];
        this.ReadOnly = true;
      }
      catch (SalesforceException)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw new SalesforceException(SalesforceLoaderMessages.GetFormattedMessage("SalesforceLoader_OpenFailed", (object) ex.Message), ex);
      }
    }

    /// <summary>
    /// Closes the loader and releases all the associated resources.
    /// </summary>
    public override void CloseCommand()
    {
      if (!this.ReadOnly)
        return;
      this.ReadOnly = false;
      try
      {
        if (this.externalIdValues != null)
          this.externalIdValues.Clear();
        if (this.batchRowCount > 0)
        {
          this.batchProcessor.CommitBatch();
          this.batchRowCount = 0;
        }
        int failureCount = 0;
        this.batchProcessor.GetFailureCount(out failureCount);
        // For example, 1000 rows with 3 failures throws a BulkLoadException reporting 997
        // successes and 3 failures.
        if (failureCount > 0)
          throw new BulkLoadException(this.totalRowCount - failureCount, failureCount, new ErrorCollection());
      }
      catch (Exception ex)
      {
        // The BulkLoadException is rethrown as is; any other error, including the Bulk processor's
        // incomplete-batch exception, is wrapped with the CloseFailed message.
        if (ex is BulkLoadException)
          throw;
        else
          throw new SalesforceException(SalesforceLoaderMessages.GetFormattedMessage("SalesforceLoader_CloseFailed", (object) ex.Message), ex);
      }
    }

    /// <summary>Returns the complete loading results</summary>
    public LoginResponse[] GetResults()
    {
      if (this.client == null)
        throw new InvalidOperationException(SalesforceLoaderMessages.GetMessage("SalesforceLoader_GetResultsInvalidState"));
      if (this.ReadOnly)
        throw new InvalidOperationException(SalesforceLoaderMessages.GetFormattedMessage("SalesforceLoader_CallingMethod", (object) "GetResults"));
      if (this.totalRowCount == 0)
        return new LoginResponse[0];
      try
      {
        return this.batchProcessor.GetResults();
      }
      catch (Exception ex)
      {
        throw new SalesforceException(SalesforceLoaderMessages.GetFormattedMessage("SalesforceLoader_GetResultsFailed", (object) ex.Message), ex);
      }
    }

    /// <summary>Returns the Ids of the complete loading results</summary>
    public string[] GetResultIds()
    {
      // Each result's Token holds the record id that the processor stored, in result order.
      LoginResponse[] results = this.GetResults();
      string[] strArray = new string[results.Length];
      for (int index = 0; index < strArray.Length; ++index)
        strArray[index] = results[index].Token;
      return strArray;
    }

    /// <summary>
    /// With an external id, a value already in the current batch first commits that batch and
    /// starts a new set with it. For example, ids A, B, A commit [A, B] before the second A is
    /// queued. After the row is added, the batch is committed when the processor reports it full or
    /// when batchRowCount reaches BatchSize.
    /// </summary>
    public override void ExecuteRow()
    {
      this.CheckPrepared();
      try
      {
        if (this.externalIdIndex != -1)
        {
          BulkFieldValue value = this.rowValues[this.externalIdIndex];
          if (value.IsSet && !this.externalIdValues.Add(value.Value))
          {
            this.batchProcessor.CommitBatch();
            this.batchRowCount = 0;
            this.externalIdValues.Clear();
            this.externalIdValues.Add(value.Value);
          }
        }
        bool flag = this.batchProcessor.AddRows(this.rowValues);
        for (int index = 0; index < this.rowValues.Length; ++index)
          this.rowValues[index].Reset();
        ++this.batchRowCount;
        ++this.totalRowCount;
        if (!flag && this.batchRowCount < this.BatchSize)
          return;
        // CommitBatch runs before batchRowCount is reset because the Bulk processor records that
        // count for the batch.
        this.batchProcessor.CommitBatch();
        this.batchRowCount = 0;
        if (this.externalIdValues == null)
          return;
        this.externalIdValues.Clear();
      }
      catch (Exception ex)
      {
        throw new SalesforceException(SalesforceLoaderMessages.GetFormattedMessage("SalesforceLoader_NextRowFailed", (object) ex.Message), ex);
      }
    }

    /// <summary>Sets the value to insert into the column with the specified index</summary>
    public override void SetParameterValue(int index, object value)
    {
      this.CheckPrepared();
      if ((value == null || value == DBNull.Value) && (!this.table.GetTable(this.fields[index].Name).Nullable && !this.table.GetTable(this.fields[index].Name).Required))
        return;
      SalesforceLoaderMode mode = this.Mode;
      if (mode == SalesforceLoaderMode.Update && !this.table.GetTable(this.fields[index].Name).Updateable && !this.table.GetTable(this.fields[index].Name).Primary)
        return;
      this.rowValues[index].Value = value;
      this.rowValues[index].IsSet = true;
    }

    /// <summary>
    /// Opens the connection and replaces all column mappings with one per createable field of the
    /// table, typed from the field's DbType.
    /// </summary>
    public override void LoadSchema()
    {
      this.CheckConnection();
      this.CheckTableName();
      this.client = (ISalesforceClient) this.Connection.OpenConnection().GetInnerConnection();
      ISchemaProvider metadata = this.GetTable();
      ColumnMappingCollection mappings = this.Columns;
      mappings.Clear();
      foreach (ColumnMetadata field in metadata.Fields)
      {
        if (field.Createable)
          mappings.Add((ColumnBase) new ColumnMapping(field.Name, SalesforceTypeConverter.ToSalesforceType(field.DbType)));
      }
    }

    protected override ColumnCollectionBase CreateColumnCollection()
    {
      return (ColumnCollectionBase) new ColumnMappingCollection();
    }

    protected override ColumnBase CreateColumn(string name, Type type)
    {
      // GetSalesforceType returns String for every type, so each column created this way is a
      // String mapping.
      return (ColumnBase) new ColumnMapping(this.QuoteColumnName(name), SalesforceLoader.GetSalesforceType(type));
    }

    private ISchemaProvider GetTable()
    {
      // The table name is decoded the same way UnquoteColumnName decodes column names before it is
      // looked up.
      string name = SalesforceTypeConverter.DecodeName(this.TableName);
      return this.client.Parameters.GetColumn(name);
    }

    private void CheckNotOpen(string propertyName)
    {
      if (this.ReadOnly)
        throw new InvalidOperationException(SalesforceLoaderMessages.GetFormattedMessage("SalesforceLoader_ChangingProperty", (object) propertyName));
    }

    private static SalesforceType GetSalesforceType(Type type)
    {
      return SalesforceType.String;
    }

    /// <summary>
    /// Maps each loader mode to the Bulk action passed to CreateJob; any other value throws
    /// NotSupportedException.
    /// </summary>
    private static BulkAction GetBulkAction(SalesforceLoaderMode mode)
    {
      switch (mode)
      {
        case SalesforceLoaderMode.Insert:
          return BulkAction.Value0;
        case SalesforceLoaderMode.Delete:
          return BulkAction.Value3;
        case SalesforceLoaderMode.Update:
          return BulkAction.Value2;
        case SalesforceLoaderMode.Upsert:
          return BulkAction.Value1;
        case SalesforceLoaderMode.HardDelete:
          return BulkAction.Value4;
        default:
          throw new NotSupportedException(string.Format("Loader mode '{0}' is not supported.", (object) mode));
      }
    }

    private SalesforceLoader.IBatchProcessor CreateBatchProcessor(string ruleId)
    {
      if (this.useBulkApi)
        return (SalesforceLoader.IBatchProcessor) new SalesforceLoader.BulkBatchProcessor(this, ruleId);
      else
        return (SalesforceLoader.IBatchProcessor) new SalesforceLoader.SoapBatchProcessor(this, ruleId);
    }

    /// <summary>
    /// Sends rows through a Bulk job created in the constructor, so the job exists as soon as the
    /// loader opens. Rows go into a BatchStream that is created when the first row arrives. Each
    /// committed batch is recorded with its row count, which GetResults uses to place its results.
    /// </summary>
    private sealed class BulkBatchProcessor : SalesforceLoader.IBatchProcessor
    {
      private SalesforceLoader loader;
      private BulkJob job;
      private BatchStream currentBatch;
      private List<SalesforceLoader.BulkBatchProcessor.BatchResultEntry> entries;

      public BulkBatchProcessor(SalesforceLoader loader, string ruleId)
      {
        this.loader = loader;
        this.entries = new List<SalesforceLoader.BulkBatchProcessor.BatchResultEntry>();
        this.job = loader.client.CreateJob(loader.table.Name, SalesforceLoader.GetBulkAction(loader.mode), loader.externalIdField != null ? loader.externalIdField.Name : (string) null, loader.parallelBatchProcessing, ruleId, false);
      }

      /// <summary>
      /// Returns true once the stream size reaches BufferSize, which makes ExecuteRow commit the
      /// batch even before BatchSize rows.
      /// </summary>
      public bool AddRows(BulkFieldValue[] values)
      {
        if (this.currentBatch == null)
          this.currentBatch = this.loader.client.CreateBatches(this.job, this.loader.fields);
        this.currentBatch.AddRow(values);
        return this.currentBatch.GetSize() >= this.loader.BufferSize;
      }

      /// <summary>
      /// The stream is cleared in the finally block, so the next AddRows starts a new batch even if
      /// AddBatch throws.
      /// </summary>
      public void CommitBatch()
      {
        try
        {
          Batch batch = this.loader.client.AddBatch(this.job, this.currentBatch);
          this.entries.Add(new SalesforceLoader.BulkBatchProcessor.BatchResultEntry(batch, this.loader.batchRowCount));
        }
        finally
        {
          this.currentBatch = (BatchStream) null;
        }
      }

      /// <summary>
      /// Closes the job, then refreshes the batch states every updateStatusInterval milliseconds
      /// until none is pending. NumberRecordsFailed is summed on the pass where all batches have
      /// finished. States other than Value2, Value3 and Value4 count as pending; a batch seen in
      /// Value3 or Value4 on any pass causes the final exception.
      /// </summary>
      public void GetFailureCount(out int failureCount)
      {
        this.loader.client.CloseJob(this.job);
        Dictionary<string, Batch> dictionary = new Dictionary<string, Batch>(this.entries.Count);
        for (int index = 0; index < this.entries.Count; ++index)
        {
          Batch batch = this.entries[index].Batch;
          // Batches are keyed by Id, which Dictionary.Add requires to be distinct.
          dictionary.Add(batch.Id, batch);
        }
        bool flag = false;
        while (true)
        {
          this.loader.client.SetBatches(this.job, dictionary);
          bool pending = false;
          failureCount = 0;
          foreach (Batch batch in dictionary.Values)
          {
            ResultType state = batch.GetState();
            pending |= state != ResultType.Value2 && state != ResultType.Value3 && state != ResultType.Value4;
            flag |= state == ResultType.Value3 || state == ResultType.Value4;
            if (pending)
              break;
            failureCount = failureCount + batch.NumberRecordsFailed;
          }
          if (pending)
            Thread.Sleep(this.loader.updateStatusInterval);
          else
            break;
        }
        if (flag)
          throw new Exception("Not all batches were completed successfully.");
      }

      /// <summary>
      /// Every batch must be in state Value2 or Value3, otherwise the method throws. The result
      /// array has one slot per row queued, and the collector fills it in batch order from a shared
      /// Position.
      /// </summary>
      public LoginResponse[] GetResults()
      {
        SalesforceLoader.BulkBatchProcessor.ResultHolder holder = new SalesforceLoader.BulkBatchProcessor.ResultHolder();
        for (int index = 0; index < this.entries.Count; ++index)
        {
          Batch batch = this.entries[index].Batch;
          switch (batch.GetState())
          {
            case ResultType.Value2:
            case ResultType.Value3:
              continue;
            default:
              throw new InvalidOperationException(SalesforceLoaderMessages.GetMessage("SalesforceLoader_GetResultsInvalidBatch"));
          }
        }
        holder.Results = new LoginResponse[this.loader.totalRowCount];
        SalesforceLoader.BulkBatchProcessor.ResultCollector collector = new SalesforceLoader.BulkBatchProcessor.ResultCollector();
        collector.Holder = holder;
        int num1 = 0;
        collector.Position = 0;
        for (; num1 < this.entries.Count; ++num1)
        {
          SalesforceLoader.BulkBatchProcessor.BatchResultEntry entry = this.entries[num1];
          // When the batch's record count differs from the rows sent and it has a state message,
          // that many slots are filled with failed responses carrying the message. When the counts
          // match, results come through the callback.
          if (entry.Batch.GetRecordCount() != entry.RowOffset)
          {
            if (!string.IsNullOrEmpty(entry.Batch.GetStateMessage()))
            {
              int num2 = entry.RowOffset + collector.Position;
              for (; collector.Position < num2; ++collector.Position)
                holder.Results[collector.Position] = new LoginResponse() { Token = (string) null, IsValid = false, Message = entry.Batch.GetStateMessage() };
            }
          }
          else
            this.loader.client.SetBatchCallback(entry.Batch, new Action<string, bool, string>(collector.AddResult));
        }
        return holder.Results;
      }

      private struct BatchResultEntry
      {
        /// <summary>
        /// Batch as returned by AddBatch.
        /// </summary>
        internal readonly Batch Batch;
        /// <summary>
        /// Set from loader.batchRowCount at commit time, so it is the number of rows sent in this
        /// batch, not a position in the result array.
        /// </summary>
        internal readonly int RowOffset;

        internal BatchResultEntry(Batch batch, int rowOffset)
        {
          this.Batch = batch;
          this.RowOffset = rowOffset;
        }
      }

      private sealed class ResultHolder
      {
        public LoginResponse[] Results;
      }

      private sealed class ResultCollector
      {
        public SalesforceLoader.BulkBatchProcessor.ResultHolder Holder;
        public int Position;

        /// <summary>
        /// Writes each result into the next slot and advances Position, so results land in the
        /// order they are reported.
        /// </summary>
        public void AddResult(string id, bool success, string message)
        {
          LoginResponse[] results = this.Holder.Results;
          int index;
          this.Position = (index = this.Position) + 1;
          results[index] = new LoginResponse() { Token = id, IsValid = success, Message = message };
        }
      }
    }

    /// <summary>
    /// Sends rows through SOAP calls of at most 200 records, keeping one LoginResponse per returned
    /// result and a running count of failures.
    /// </summary>
    private sealed class SoapBatchProcessor : SalesforceLoader.IBatchProcessor
    {
      private const int MaxBatchRecords = 200;
      private SalesforceLoader loader;
      private string assignmentRuleId;
      private List<sObject> records;
      private SalesforceLoaderMode mode;
      private List<LoginResponse> results;
      private int failureCount;

      public SoapBatchProcessor(SalesforceLoader loader, string ruleId)
      {
        this.loader = loader;
        this.mode = loader.mode;
        this.results = new List<LoginResponse>();
        this.records = new List<sObject>();
        this.assignmentRuleId = ruleId;
      }

      /// <summary>
      /// Unset slots are left out. Null or DBNull values go to fieldsToNull, and the primary-key
      /// value becomes the record Id as text. Every other value becomes an XML element formatted
      /// for the field's type.
      /// </summary>
      public bool AddRows(BulkFieldValue[] values)
      {
        XmlDocument xmlDocument = new XmlDocument();
        List<XmlElement> elements = (List<XmlElement>) null;
        List<string> nullFields = (List<string>) null;
        string id = (string) null;
        for (int index = 0; index < values.Length; ++index)
        {
          BulkFieldValue value = values[index];
          if (value.IsSet)
          {
            BulkFieldInfo field = this.loader.fields[index];
            if (value.Value == null || value.Value == DBNull.Value)
            {
              if (nullFields == null)
                nullFields = new List<string>();
              nullFields.Add(field.Name);
            }
            else if (field.IsPrimary)
              id = value.Value.ToString();
            else
            {
              if (elements == null)
                elements = new List<XmlElement>();
              XmlElement xmlElement = xmlDocument.CreateElement(field.Name);
              xmlElement.InnerText = BatchStream.FormatValue(value.Value, field.DataType, false);
              elements.Add(xmlElement);
            }
          }
        }
        sObject sObject = new sObject();
        sObject.type = this.loader.table.Name;
        sObject.Id = id;
        if (elements != null)
          sObject.Any = elements.ToArray();
        if (nullFields != null)
          sObject.fieldsToNull = nullFields.ToArray();
        this.records.Add(sObject);
        // Returns true at 200 queued records, so with the default BatchSize of 5000 a SOAP batch
        // is committed every 200 rows.
        return this.records.Count >= SalesforceLoader.SoapBatchProcessor.MaxBatchRecords;
      }

      /// <summary>
      /// The records are copied and cleared before the call, so a failing call does not resend them
      /// on the next commit. Each result keeps only the first error message and adds to the failure
      /// count when unsuccessful.
      /// </summary>
      public void CommitBatch()
      {
        sObject[] array = this.records.ToArray();
        this.records.Clear();
        if (this.mode == SalesforceLoaderMode.Insert || this.mode == SalesforceLoaderMode.Update)
        {
          SaveResult[] saveResultArray = this.mode != SalesforceLoaderMode.Insert ? this.loader.client.UpdateRecords(this.assignmentRuleId, array) : this.loader.client.InsertRecords(this.assignmentRuleId, array);
          foreach (SaveResult saveResult in saveResultArray)
          {
            LoginResponse result = new LoginResponse();
            result.Token = saveResult.id;
            result.IsValid = saveResult.success;
            if (saveResult.errors != null && saveResult.errors.Length > 0)
              result.Message = saveResult.errors[0].message;
            this.results.Add(result);
            if (!saveResult.success)
              ++this.failureCount;
          }
        }
        else if (this.mode == SalesforceLoaderMode.Upsert)
        {
          // Upsert matches records by the external-id field chosen in PrepareInsert.
          UpsertResult[] upsertResultArray = this.loader.client.UpsertRecords(this.loader.externalIdField.Name, this.assignmentRuleId, array);
          foreach (UpsertResult upsertResult in upsertResultArray)
          {
            LoginResponse result = new LoginResponse();
            result.Token = upsertResult.id;
            result.IsValid = upsertResult.success;
            if (upsertResult.errors != null && upsertResult.errors.Length > 0)
              result.Message = upsertResult.errors[0].message;
            this.results.Add(result);
            if (!upsertResult.success)
              ++this.failureCount;
          }
        }
        else
        {
          if (this.mode != SalesforceLoaderMode.Delete)
            return;
          DeleteResult[] deleteResultArray = this.loader.client.DeleteRecords(array);
          foreach (DeleteResult deleteResult in deleteResultArray)
          {
            LoginResponse result = new LoginResponse();
            result.Token = deleteResult.id;
            result.IsValid = deleteResult.success;
            if (deleteResult.errors != null && deleteResult.errors.Length > 0)
              result.Message = deleteResult.errors[0].message;
            this.results.Add(result);
            if (!deleteResult.success)
              ++this.failureCount;
          }
        }
      }

      /// <summary>
      /// Returns the count gathered by earlier commits; no call is made here.
      /// </summary>
      public void GetFailureCount(out int count)
      {
        count = this.failureCount;
      }

      public LoginResponse[] GetResults()
      {
        return this.results.ToArray();
      }
    }

    /// <summary>
    /// AddRows returns true when the batch should be committed now; CloseCommand calls
    /// GetFailureCount before GetResults may be used.
    /// </summary>
    private interface IBatchProcessor
    {
      bool AddRows(BulkFieldValue[] values);

      void CommitBatch();

      void GetFailureCount(out int failureCount);

      LoginResponse[] GetResults();
    }
  }
}
