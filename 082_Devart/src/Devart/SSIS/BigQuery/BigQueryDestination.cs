using Devart.Common;
using Devart.Data;
using Devart.Data.BigQuery;
using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ColumnInfo = Devart.SSIS.SqlShim.ColumnInfo;

namespace Devart.SSIS.BigQuery
{
  [DtsPipelineComponent(ComponentType = ComponentType.DestinationAdapter, DisplayName = "Devart BigQuery Destination", Description = "Loads or modifies data into an object of the BigQuery.", IconResource = "Devart.SSIS.BigQuery.Images.Destination.ico", CurrentVersion = 0)]
  public class BigQueryDestination : DestinationComponent
  {
    internal const string ComponentDisplayName = "Devart BigQuery Destination";
    internal const string ComponentDescription = "Loads or modifies data into an object of the BigQuery.";
    internal const string IconResourceName = "Devart.SSIS.BigQuery.Images.Destination.ico";
    /// <summary>
    /// This is 30 MiB (31457280 = 30 × 1024 × 1024), the default size of one CSV file before
    /// upload.
    /// </summary>
    internal const int DefaultUploadBatchSize = 31457280;

    protected override int DefaultBatchSize
    {
      get
      {
        // The default bulk batch is ten upload files, 300 MiB of data, before the import starts.
        return 10 * BigQueryDestination.DefaultUploadBatchSize;
      }
    }

    protected override string ConnectionName
    {
      get
      {
        return "BigQueryConnectionManager";
      }
    }

    protected override string ConnectionType
    {
      get
      {
        return "DevartBigQuery";
      }
    }

    protected override string ConnectionDescription
    {
      get
      {
        return "Devart Connection Manager for BigQuery connections";
      }
    }

    protected int UploadBatchSize
    {
      get
      {
        return (int) SsisHelpers.FindCustomProperty(this.ComponentMetaData, "UploadBatchSize").Value;
      }
    }

    protected bool BulkInsert
    {
      get
      {
        return (bool) SsisHelpers.FindCustomProperty(this.ComponentMetaData, "BulkInsert").Value;
      }
    }

    protected override string SchemaQuery
    {
      get
      {
        return string.Format("SELECT * FROM {0}", (object) this.GetQualifiedTableName());
      }
    }

    internal override ComponentBase Helper
    {
      get
      {
        return BigQueryConnectionManager2.Instance;
      }
    }

    public override void ProvideComponentProperties()
    {
      base.ProvideComponentProperties();
      // BatchSize already exists in the base properties, so only its description is replaced here.
      SsisHelpers.FindCustomProperty(this.ComponentMetaData, "BatchSize").Description = "The max size of data uploaded to Google Cloud Storage before actually starting import.This property is applied only if BulkInsert = True.";
      IDTSCustomProperty100 customProperty1 = this.ComponentMetaData.CustomPropertyCollection.New();
      customProperty1.Name = "UploadBatchSize";
      customProperty1.Description = "The max size of data, placed to one CSV file before uploading this file to Google Cloud Storage and starting to write data to a new CSV file.This property is applied only if BulkInsert = True.";
      customProperty1.Value = (object) BigQueryDestination.DefaultUploadBatchSize;
      IDTSCustomProperty100 customProperty2 = this.ComponentMetaData.CustomPropertyCollection.New();
      customProperty2.Name = "BulkInsert";
      customProperty2.Description = "When this property is set to true, and the Action is set to Insert, Devart BigQuery Destination uploads data to Google Cloud Storage as CSV files to import large volumes of data with the highest performance.";
      customProperty2.Value = (object) true;
      // Output 1's columns are cleared so it starts empty. ProcessColumnInformation fills columns
      // only for columns that are added later.
      this.ComponentMetaData.OutputCollection[(object) 1].OutputColumnCollection.RemoveAll();
    }

    protected override void SetupIdColumn(IDTSOutputColumn100 column)
    {
      // Row ids are written as Unicode strings of up to 200 characters.
      column.SetDataTypeProperties(DataType.DT_WSTR, 200, 0, 0, 0);
    }

    public override DTSValidationStatus Validate()
    {
      DTSValidationStatus validationStatus = base.Validate();
      if (validationStatus != DTSValidationStatus.VS_ISVALID)
        return validationStatus;
      if (this.ComponentMetaData.RuntimeConnectionCollection[(object) 0].ConnectionManager != null)
      {
        BigQueryConnectionManager wrapper = (BigQueryConnectionManager) Microsoft.SqlServer.Dts.Runtime.DtsConvert.GetWrapper(this.ComponentMetaData.RuntimeConnectionCollection[(object) 0].ConnectionManager).InnerObject;
        // Only bulk inserts need a bucket, because only the bulk loader uploads to Cloud Storage.
        if (this.Action == DestinationAction.Insert && this.BulkInsert && string.IsNullOrEmpty(wrapper.CloudStorageBucketName))
        {
          this.OnError("The name of the Cloud Storage bucket is not specified.", new object[0]);
          return DTSValidationStatus.VS_ISBROKEN;
        }
      }
      return validationStatus;
    }

    protected override void ProcessColumnInformation()
    {
      base.ProcessColumnInformation();
      IDTSOutput100 idtsOutput100 = this.ComponentMetaData.OutputCollection[(object) 1];
      // Nothing is mapped when output 1 is detached or has no columns. In that case ctf keeps its
      // earlier value.
      if (!idtsOutput100.IsAttached || idtsOutput100.OutputColumnCollection.Count <= 0)
        return;
      IDTSExternalMetadataColumnCollection100 columnCollection = idtsOutput100.ExternalMetadataColumnCollection;
      for (int index = 0; index < idtsOutput100.OutputColumnCollection.Count; ++index)
      {
        IDTSExternalMetadataColumn100 externalMetadataColumn = columnCollection.FindObjectByID(idtsOutput100.OutputColumnCollection[(object) index].ExternalMetadataColumnID);
        // Output columns are matched to loader columns by their external metadata column name.
        // Columns with no match are skipped.
        ColumnInfo columnInfo = ((IEnumerable<ColumnInfo>) columnsInfo).FirstOrDefault<ColumnInfo>((Func<ColumnInfo, bool>) (c => c.ColumnName == externalMetadataColumn.Name));
        if (columnInfo != null)
        {
          try
          {
            columnInfo.TargetIndex = this.BufferManager.FindColumnByLineageID(this.ComponentMetaData.InputCollection[(object) 0].Buffer, idtsOutput100.OutputColumnCollection[(object) index].LineageID);
          }
          catch (Exception ex)
          {
            throw new InvalidOperationException(Messages.Format("Cannot find the column with LineageID {0} in input buffer.", idtsOutput100.OutputColumnCollection[(object) index].LineageID.ToString()), ex);
          }
        }
      }
    }

    private string GetQualifiedTableName()
    {
      // "ds.tbl" uses ds as the dataset. Any earlier parts of a longer name are dropped. A single
      // name takes the dataset from the connection string.
      string[] strArray = ObjectName.Split('.');
      string tableName;
      string dataSetId;
      if (strArray.Length > 1)
      {
        tableName = SsisHelpers.UnquoteIdentifier(strArray[strArray.Length - 1]);
        dataSetId = SsisHelpers.UnquoteIdentifier(strArray[strArray.Length - 2]);
      }
      else
      {
        tableName = SsisHelpers.UnquoteIdentifier(strArray[0]);
        dataSetId = new BigQueryConnectionStringBuilder(connection.ConnectionString).DataSetId;
      }
      // Without a dataset, the bare quoted table name is returned.
      if (string.IsNullOrEmpty(dataSetId))
        return BigQueryReservedWords.Quote(tableName, false);
      return BigQueryReservedWords.Quote(dataSetId, false) + "." + BigQueryReservedWords.Quote(tableName, false);
    }

    protected override Devart.Common.DataLoader CreateLoader()
    {
      // The bulk path is used only for Insert with BulkInsert set. Every other case, including
      // Insert without bulk, uses the row loader below.
#if BIGQUERY_CLOUD_STORAGE
      if (this.Action == DestinationAction.Insert && this.BulkInsert)
      {
        BigQueryConnectionManager wrapper = (BigQueryConnectionManager) Microsoft.SqlServer.Dts.Runtime.DtsConvert.GetWrapper(this.ComponentMetaData.RuntimeConnectionCollection[(object) 0].ConnectionManager).InnerObject;
        BigQueryBulkLoader uploadLoader = new BigQueryBulkLoader(this.GetQualifiedTableName(), (BigQueryConnection) connection);
        uploadLoader.b(this.BatchSize);
        uploadLoader.a(this.UploadBatchSize);
        BigQueryBulkLoader storageUploadLoader = uploadLoader;
        storageUploadLoader.b(wrapper.CloudStorageBucketName);
        // The loader columns follow the order of columnsInfo, which ComponentUtils.a(buffer,
        // columnInfo.b, …) reads by index.
        for (int index = 0; index < columnsInfo.Count; ++index)
          storageUploadLoader.l().a(columnsInfo[index].c, ComponentUtils.a(columnsInfo[index].e), 0, 0, 0);
        return storageUploadLoader;
      }
#endif
      BigQueryLoader loader = new BigQueryLoader(this.GetQualifiedTableName(), (DataConnection) (BigQueryConnection) connection);
      loader.BatchSize = 1;
      switch (this.Action)
      {
        case DestinationAction.Insert:
          loader.Mode = LoaderMode.Insert;
          break;
        case DestinationAction.Update:
          loader.Mode = LoaderMode.Update;
          break;
        case DestinationAction.Delete:
          loader.Mode = LoaderMode.Delete;
          break;
      }
      List<string> stringList = new List<string>();
      for (int index = 0; index < columnsInfo.Count; ++index)
      {
        loader.Columns.AddColumn(columnsInfo[index].ColumnName, SsisHelpers.ToDbType(columnsInfo[index].DataType), 0, 0, 0);
        // Columns flagged f are passed as the key list, which Update and Delete use to find rows.
        if (columnsInfo[index].IsNullable)
          stringList.Add(columnsInfo[index].ColumnName);
      }
      loader.KeyFields = stringList.ToArray();
      return loader;
    }

    protected override Devart.Common.DataLoader PrepareLoader()
    {
      return this.CreateLoader();
    }

    /// <summary>
    /// Each result lines up with one buffer row in order, and the buffer advances once per result.
    /// </summary>
    protected override void ProcessResults(PipelineBuffer buffer, IDTSOutput100 output, IDTSOutput100 errorOutput, bool redirect)
    {
      try
      {
        this.loader.Load();
      }
      catch (BulkLoadException)
      {
        // With redirect on and a loader that reports per-row results, a load failure is swallowed
        // and the rows are routed one by one below. Otherwise, the whole buffer fails with the
        // collected messages.
        if (!redirect || !(this.loader is BulkLoader))
        {
          string message = "Load failed.";
          ParameterValue[] array = ((IEnumerable<ParameterValue>) (this.loader is BulkLoader ? ((BulkLoader) this.loader).GetResults() : new ParameterValue[0])).Where<ParameterValue>((Func<ParameterValue, bool>) (r =>
          {
            // Errors flagged b, or with empty text, are left out of the thrown message.
            if (!r.IsNullable)
              return !string.IsNullOrEmpty(r.Name);
            return false;
          })).ToArray<ParameterValue>();
          if (array.Length != 0)
          {
            message += "Errors:";
            foreach (ParameterValue loaderError in array)
              message = message + Environment.NewLine + loaderError.Name;
          }
          throw new Exception(message);
        }
      }
      // Only loaders that report per-row results route rows, so the bulk loader does no routing
      // here.
      if (!(this.loader is BulkLoader))
        return;
      ParameterValue[] results = ((BulkLoader) this.loader).GetResults();
      for (int index = 0; index < results.Length; ++index)
      {
        if (results[index].Name != null)
        {
          if (this.errorDescIdx != -1)
            buffer[this.errorDescIdx] = (object) (results[index].Name.Length > ErrorDescLenght ? results[index].Name.Substring(0, ErrorDescLenght) : results[index].Name);
          buffer.DirectErrorRow(errorOutput.ID, -1, -1);
        }
        else if (output != null)
        {
          // Only columns mapped to output 1 (ctf >= 0) are copied before the row is sent there.
          foreach (ColumnInfo columnInfo in ((IEnumerable<ColumnInfo>) columnsInfo).Where<ColumnInfo>((Func<ColumnInfo, bool>) (c => c.TargetIndex >= 0)))
            SsisHelpers.SetColumnValue(buffer, columnInfo.TargetIndex, columnInfo.DataType, SsisHelpers.GetColumnValue(buffer, columnInfo.SourceIndex, true));
          buffer.DirectRow(output.ID);
        }
        buffer.NextRow();
      }
    }
  }
}
