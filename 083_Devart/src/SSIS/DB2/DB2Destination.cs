/*
 * Implements a DB2 destination for the SSIS data flow that writes incoming rows either through a
 * bulk loader or through a prepared command for insert, update or delete. At design time
 * ProvideComponentProperties registers the five custom properties, which initializeLoader later
 * reads by the same names to configure the loader's options, batch size, timeout and column list.
 * ProcessInput uses either that loader or the shared command, depending on Operation, and sends
 * each processed row to the success output. When the bulk loader throws Db2BulkException, the
 * input's error disposition decides whether to fail, redirect rows to the error output, or carry
 * on.
 */
using Devart.Common;
using Devart.Data.DB2;
using Devart.SSIS.Common;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using System;
using System.Data;
using System.Data.Common;

namespace Devart.SSIS.DB2
{
  [DtsPipelineComponent(
    DisplayName = "Devart DB2 Destination",
    ComponentType = ComponentType.DestinationAdapter,
    Description = "Loads or modifies data into an object of the DB2 database.",
    IconResource = "Devart.SSIS.DB2.Images.db2dest.ico",
    CurrentVersion = 0)]
  public class DB2Destination : DestinationComponentBase
  {
    /// <summary>
    /// Supplies the DB2-specific helper singleton that the shared destination base uses.
    /// </summary>
    internal override ComponentHelperBase Helper
    {
      get { return Db2ComponentHelper.Instance; }
    }

    /// <summary>
    /// The property names set here must match the strings initializeLoader and ProcessInput look
    /// up, or those lookups fail at run time.
    /// </summary>
    public override void ProvideComponentProperties()
    {
      base.ProvideComponentProperties();
      // A loader is built only to read its defaults, so the BatchSize and Timeout properties start
      // from the loader's own default values.
      DB2Loader defaultLoader = new DB2Loader();
      IDTSCustomProperty100 batchSizeProperty = ComponentMetaData.CustomPropertyCollection.New();
      batchSizeProperty.Name = "BatchSize";
      batchSizeProperty.Value = defaultLoader.BatchSize;
      batchSizeProperty.Description =
          "Specifies the number of rows to be sent as a batch to the server. A value of 0 specifies that one commit " +
          "will be issued at the end of data insertion.";
      IDTSCustomProperty100 timeoutProperty = ComponentMetaData.CustomPropertyCollection.New();
      timeoutProperty.Name = "Timeout";
      timeoutProperty.Value = defaultLoader.CommandTimeout;
      timeoutProperty.Description =
          "Number of seconds for the operation to complete before it times out. The default is zero, " +
          "which means timeout is not set.";
      IDTSCustomProperty100 bulkInsertKeepIdentityProperty = ComponentMetaData.CustomPropertyCollection.New();
      bulkInsertKeepIdentityProperty.Name = "BulkInsertKeepIdentity";
      bulkInsertKeepIdentityProperty.Value = false;
      bulkInsertKeepIdentityProperty.Description =
          "Indicates whether the values supplied for identity columns will be " +
          "copied to the destination. If False? values for identity columns will be auto-generated " +
          "at the destination. Corresponds to the bulk insert KeepIdentity option.";
      IDTSCustomProperty100 bulkInsertTableLockProperty = ComponentMetaData.CustomPropertyCollection.New();
      bulkInsertTableLockProperty.Name = "BulkInsertTableLock";
      bulkInsertTableLockProperty.Value = false;
      bulkInsertTableLockProperty.Description =
          "Specifies that a table-lavel lock is acquired for the duration of the data copy operation. " +
          "Corresponds to the bulk insert TableLock option.";
      IDTSCustomProperty100 bulkInsertTruncateProperty = ComponentMetaData.CustomPropertyCollection.New();
      bulkInsertTruncateProperty.Name = "BulkInsertTruncate";
      bulkInsertTruncateProperty.Value = false;
      bulkInsertTruncateProperty.Description =
          "Clears the data in the destination table before the copy operation starts. " +
          "Corresponds to the bulk insert Truncate option.";
    }

    /// <summary>
    /// Gives the base class the DB2 provider factory, presumably used to create the connection and
    /// command that ProcessInput uses.
    /// </summary>
    protected override DbProviderFactory ProviderFactory
    {
      get { return Db2ProviderRegistry.Instance; }
    }

    /// <summary>
    /// Runs after tableName, connection and columnsInfo have been set, since it reads all three to
    /// build the loader.
    /// </summary>
    protected override BulkLoaderBase initializeLoader()
    {
      // Starts from the Default flags and ORs in one flag per enabled property, so with only
      // TableLock true the result is Default | TableLock.
      IBM.Data.DB2.DB2BulkCopyOptions options = IBM.Data.DB2.DB2BulkCopyOptions.Default;
      // The casts assume the properties still hold a bool, and an int for BatchSize and Timeout,
      // as ProvideComponentProperties stored them.
      if ((bool)ComponentMetaData.CustomPropertyCollection["BulkInsertKeepIdentity"].Value)
        options |= IBM.Data.DB2.DB2BulkCopyOptions.KeepIdentity;
      if ((bool)ComponentMetaData.CustomPropertyCollection["BulkInsertTableLock"].Value)
        options |= IBM.Data.DB2.DB2BulkCopyOptions.TableLock;
      if ((bool)ComponentMetaData.CustomPropertyCollection["BulkInsertTruncate"].Value)
        options |= IBM.Data.DB2.DB2BulkCopyOptions.Truncate;

      DB2Loader bulkInsert = new DB2Loader(DB2Utils.QuoteIfNeed(tableName), (DB2Connection)connection, options);
      bulkInsert.BatchSize = (int)ComponentMetaData.CustomPropertyCollection["BatchSize"].Value;
      bulkInsert.CommandTimeout = (int)ComponentMetaData.CustomPropertyCollection["Timeout"].Value;

      // Columns are registered in columnsInfo order, and the same order is used when values are
      // written per row.
      for (int i = 0; i < columnsInfo.Length; i++)
        bulkInsert.Columns.AddColumn(DB2Utils.QuoteIfNeed(columnsInfo[i].ColumnName), columnsInfo[i].RecordType);

      return bulkInsert;
    }

    public override void ProcessInput(int inputID, PipelineBuffer buffer)
    {
      int columnsCount = columnsInfo.Length;
      IDTSInput100 input = ComponentMetaData.InputCollection[0];
      // Assumes output 0 is the error output and output 1 is the success output.
      IDTSOutput100 suxes_row = ComponentMetaData.OutputCollection[1];
      IDTSOutput100 err_row = ComponentMetaData.OutputCollection[0];

      // Counts full batches within this buffer only, and is reset on every call, so error offsets
      // are relative to the current buffer.
      int succeeded_batches = 0;
      // A buffer marked end-of-rowset is skipped without any write.
      if (!buffer.EndOfRowset)
      {
        try
        {
          switch (Operation)
          {
            case DestinationOperation.BulkInsert:
              {
                DB2Loader bulkInsert = (DB2Loader)loader;
                // The loader is initialized once per buffer and finished after the last row, so a
                // batch can span only rows of one buffer.
                bulkInsert.Initialize();
                int row_in_batch = 0;
                while (buffer.NextRow())
                {
                  for (int i = 0; i < columnsCount; i++)
                    bulkInsert.WriteValue(columnsInfo[i].ColumnName, Devart.SSIS.SqlShim.SsisHelpers.GetColumnValue(buffer, columnsInfo[i].BufferColumnIndex));

                  bulkInsert.AddCurrentRow();
                  row_in_batch++;

                  // With BatchSize 0 the counter never resets and no batch is counted; with
                  // BatchSize 100, every 100th row bumps succeeded_batches.
                  if (bulkInsert.BatchSize > 0 && row_in_batch >= bulkInsert.BatchSize)
                  {
                    succeeded_batches++;
                    row_in_batch = 0;
                  }
                  // The row is sent to the success output as soon as it is queued, before Finish
                  // confirms it was written.
                  buffer.DirectRow(suxes_row.ID);
                }
                bulkInsert.Finish();
              }
              break;

            case DestinationOperation.Insert:
              {
                while (buffer.NextRow())
                {
                  for (int i = 0; i < columnsCount; i++)
                    command.Parameters[columnsInfo[i].ParameterName].Value = Devart.SSIS.SqlShim.SsisHelpers.GetColumnValue(buffer, columnsInfo[i].BufferColumnIndex);

                  // Reads at most one returned row and copies its fields back into key columns,
                  // relying on the reader returning as many fields as keysInfo has entries.
                  using (IDataReader dr = command.ExecuteReader())
                  {
                    if (dr.Read() && keysInfo != null)
                    {
                      for (int i = 0; i < dr.FieldCount; i++)
                        buffer[keysInfo[i].BufferColumnIndex] = dr[keysInfo[i].ColumnName];
                    }
                  }
                  buffer.DirectRow(suxes_row.ID);
                }
                break;
              }

            case DestinationOperation.Update:
              {
                while (buffer.NextRow())
                {
                  // Key columns bind to the "Original_" parameter used in the WHERE clause, so a
                  // key with ParameterName "ID" fills "Original_ID", while other columns fill
                  // their plain names.
                  for (int i = 0; i < columnsCount; i++)
                    if (columnsInfo[i].PrimaryKey)
                      command.Parameters[string.Format("Original_{0}", columnsInfo[i].ParameterName)].Value = Devart.SSIS.SqlShim.SsisHelpers.GetColumnValue(buffer, columnsInfo[i].BufferColumnIndex);
                    else
                      command.Parameters[columnsInfo[i].ParameterName].Value = Devart.SSIS.SqlShim.SsisHelpers.GetColumnValue(buffer, columnsInfo[i].BufferColumnIndex);

                  command.ExecuteNonQuery();
                  buffer.DirectRow(suxes_row.ID);
                }
                break;
              }

            case DestinationOperation.Delete:
              {
                while (buffer.NextRow())
                {
                  // Only key columns are bound for a delete; all other columns are ignored.
                  for (int i = 0; i < columnsCount; i++)
                    if (columnsInfo[i].PrimaryKey)
                      command.Parameters[string.Format("Original_{0}", columnsInfo[i].ParameterName)].Value = Devart.SSIS.SqlShim.SsisHelpers.GetColumnValue(buffer, columnsInfo[i].BufferColumnIndex);

                  command.ExecuteNonQuery();
                  buffer.DirectRow(suxes_row.ID);
                }
                break;
              }
            default:
              throw new InvalidOperationException(String.Format("Unsupported DestinationAction value '{0}'.", Operation));
          }
        }
        catch (Db2BulkException ex)
        {
          switch (input.ErrorRowDisposition)
          {
            case DTSRowDisposition.RD_FailComponent:
              throw new Exception(
                  ComponentHelper.FormatMessage("An exception has occurred during data processing, " +
                      "the message returned from the provider is:\r\n{0}", ex.Message), ex);

            // Rewinds the buffer and walks every row, directing each one to the error output
            // whether or not a matching error is found.
            case DTSRowDisposition.RD_RedirectRow:
              buffer.CurrentRow = 0;

              for (int i = 0; i < buffer.RowCount; i++)
              {
                Db2RowError eInfo = null;
                foreach (Db2RowError e in ex.GetErrorCollection())
                  if (e.InputRowIndex + succeeded_batches * ((DB2Loader)loader).BatchSize == (buffer.CurrentRow + 1))
                  {
                    eInfo = e;
                    break;
                  }

                // Writes the error text only when an error-description column exists, and an empty
                // string for rows without a matching error.
                if (errorDescIdx != -1)
                  buffer[errorDescIdx] = (eInfo != null) ? eInfo.Message : "";

                // Rows without a matching error get error code 1, and -1 is passed as the error
                // column.
                buffer.DirectErrorRow(err_row.ID, (eInfo != null) ? eInfo.Number : 1, -1);
                buffer.NextRow();
              }
              break;

            // For this disposition, and for any value not listed, the exception is swallowed and
            // the buffer is left as it is.
            case DTSRowDisposition.RD_IgnoreFailure:
              break;
          }
        }
        catch (Exception ex)
        {
          // Exceptions thrown inside the Db2BulkException handler skip this clause, so only other
          // failures are wrapped here with the provider message.
          throw new Exception(
            ComponentHelper.FormatMessage("An exception has occurred during data processing, the message returned from the provider is:\r\n{0}", ex.Message), ex);
        }
      }
    }
  }
}
