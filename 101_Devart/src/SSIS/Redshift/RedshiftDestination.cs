/*
 * This SSIS destination component loads rows into Redshift through an S3CopyConnection loader
 * bound to a PgSqlConnection. ProvideComponentProperties adds the BatchSize and UploadBatchSize
 * custom properties, seeded from a default loader. Validate requires AWS credentials on the
 * connection manager when Operation is 0, and initializeLoader configures the loader from those
 * properties and the manager's credentials, region and bucket. FindParameter and RedirectRow
 * adjust parameter lookup and error-row routing for this provider.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Devart.Data.PostgreSql;

namespace Devart.SSIS.Redshift
{
  [DtsPipelineComponent(ComponentType = ComponentType.DestinationAdapter, Description = "Loads or modifies data into an object of the Redshift database.", DisplayName = "Devart Redshift Destination", CurrentVersion = 0, IconResource = "Devart.SSIS.Redshift.Images.destination.ico")]
  public class RedshiftDestination : Devart.SSIS.Common.DestinationComponentBase
  {
    internal override Devart.SSIS.Common.ComponentHelper Helper
    {
      get { return RedshiftComponent.Instance; }
    }

    public override void ProvideComponentProperties()
    {
      base.ProvideComponentProperties();

      // A default loader instance exists here only to supply the initial limit values.
      Devart.Data.Amazone.S3CopyConnection d = new Devart.Data.Amazone.S3CopyConnection();
      IDTSCustomProperty100 batchSize = ComponentMetaData.CustomPropertyCollection.New();
      batchSize.Name = "BatchSize";
      batchSize.Value = d.TotalSizeLimit;
      batchSize.Description = "The max size of data uploaded to Amazon S3 before actually starting import.";

      IDTSCustomProperty100 uploadBatchSize = ComponentMetaData.CustomPropertyCollection.New();
      uploadBatchSize.Name = "UploadBatchSize";
      uploadBatchSize.Value = d.FileSizeLimit;
      uploadBatchSize.Description = "The max size of data, placed to one CSV file before uploading this file to Amazon S3 and starting to write data to a new CSV file.";
    }

    private int BatchSize
    {
      // The stored property value is cast straight to int.
      get { return (int)ComponentMetaData.CustomPropertyCollection["BatchSize"].Value; }
    }

    private int UploadBatchSize
    {
      get { return (int)ComponentMetaData.CustomPropertyCollection["UploadBatchSize"].Value; }
    }

    public override DTSValidationStatus Validate()
    {
      DTSValidationStatus status = base.Validate();

      if (status != DTSValidationStatus.VS_ISVALID)
        return status;

      // The credential checks run only when the first runtime connection has a manager and
      // Operation is 0. A missing key ID or secret key fires an error and returns VS_ISBROKEN.
      if (ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager != null)
      {
        RedshiftConnectionManager connectionManager = (RedshiftConnectionManager)DtsConvert.GetWrapper(ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager).InnerObject;
        if (this.Operation == 0)
        {
          if (String.IsNullOrEmpty(connectionManager.AWSAccessKeyID))
          {
            ComponentMetaData.FireError(0, ComponentMetaData.Name, "AWS Access Key ID is not specified.", "", 0, out cancel);
            return DTSValidationStatus.VS_ISBROKEN;
          }
          if (String.IsNullOrEmpty(connectionManager.AWSSecretKey))
          {
            ComponentMetaData.FireError(0, ComponentMetaData.Name, "AWS Secret Key is not specified.", "", 0, out cancel);
            return DTSValidationStatus.VS_ISBROKEN;
          }
        }
      }
      return status;
    }

    protected override DbProviderFactory ProviderFactory
    {
      get { return Devart.Data.PostgreSql.PgSqlProviderFactory.Instance; }
    }

    protected override Devart.Common.ConnectionBase2 initializeLoader()
    {
      RedshiftConnectionManager connectionManager = (RedshiftConnectionManager)DtsConvert.GetWrapper(ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager).InnerObject;
      // The loader is bound to Table and to the component's connection cast to PgSqlConnection.
      // The limits, credentials, region and bucket are set before LoadColumns is called.
      Devart.Data.Amazone.S3CopyConnection loader = new Devart.Data.Amazone.S3CopyConnection(Table, (PgSqlConnection)this.connection);

      loader.TotalSizeLimit = BatchSize;
      loader.FileSizeLimit = UploadBatchSize;

      loader.AccessKeyId = connectionManager.AWSAccessKeyID;
      loader.SecretKey = connectionManager.AWSSecretKey;
      loader.SessionToken = connectionManager.AWSSecurityToken;

      loader.Region = (Devart.Data.Amazone.AmazonS3BucketRegion)connectionManager.S3BucketRegion;
      loader.BucketName = connectionManager.S3Bucket;

      loader.LoadColumns();

      return loader;
    }

    protected override bool UseSingleInsertsIfBulkFailed
    {
      get { return false; }
    }

    protected override DbParameter FindParameter(DbCommand cmd, Devart.SSIS.Common.ColumnInfo colInfo)
    {
      foreach (DbParameter param in cmd.Parameters)
      {
        // A parameter matches on SourceColumn, and null-mapping parameters are skipped. For
        // primary key columns, only the Original-version parameter qualifies. So when a command
        // has both Current and Original parameters for an id column, the Original one is returned.
        // If nothing matches, KeyNotFoundException is thrown.
        if (param.SourceColumn == colInfo.ColumnName 
          && !param.SourceColumnNullMapping)
        {
          if (colInfo.PrimaryKey)
            if (param.SourceVersion == System.Data.DataRowVersion.Original)
              return param;
            else
              continue;

          return param;
        }
      }
      throw new KeyNotFoundException("Parameter for column '" + colInfo.ColumnName + "'.");
    }

    protected override void RedirectRow(PipelineBuffer buffer, int outputId, int errorIndex, Exception ex, bool singleRow = true, int lastRow = -1)
    {
      // For batch failures, the buffer is moved back to lastRow before the row is redirected.
      if (!singleRow && lastRow > -1)
        buffer.CurrentRow = lastRow;

      if (errorIndex != -1)
        buffer[errorIndex] = ex.Message;

      // A PgSqlException's ErrorCode becomes the error code only when it parses as an integer. For
      // example, "23505" gives 23505, while "42P01" leaves -1.
      int pos = -1;
      if (ex is PgSqlException)
        if (!string.IsNullOrEmpty(((PgSqlException)ex).ErrorCode))
            if (!Int32.TryParse(((PgSqlException)ex).ErrorCode, out pos))
                pos = -1;

      buffer.DirectErrorRow(outputId, pos, -1);
    }
  }
}
