/*
 * Implements an SSIS destination adapter that writes pipeline rows into a MySQL table through the
 * Devart provider, on top of DestinationComponentBase. At design time it adds three custom
 * properties whose defaults come from a fresh MySqlLoader. At run time initializeLoader reads them
 * back by name to set up a bulk loader, so the names in both places must match. FindParameter
 * picks a command parameter for each column, and RedirectRow sends failed rows to an error output
 * with the MySQL error code.
 */
using System;
using System.Resources;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Devart.SSIS.Common;
using Devart.Data.MySql;
using Devart.Common;

namespace Devart.SSIS.MySql
{
  [DtsPipelineComponentAttribute(DisplayName = "Devart MySql Destination", ComponentType = ComponentType.DestinationAdapter, Description = "Loads or modifies data into an object of the MySql database.", IconResource = "Devart.SSIS.MySql.Images.mysqldest.ico", CurrentVersion = 0)]
  public class MySqlDestination : DestinationComponentBase
  {
    internal override ComponentHelperBase Helper
    {
      get
      {
        // The shared MySqlHelper instance supplies the MySQL-specific behaviour that the base
        // class relies on.
        return MySqlHelper.Instance;
      }
    }

    public override void ProvideComponentProperties()
    {
      base.ProvideComponentProperties();

      MySqlLoader loader = new MySqlLoader();

      // buffer size
      IDTSCustomProperty100 backedOffRetries = ComponentMetaData.CustomPropertyCollection.New();
      backedOffRetries.Name = "BufferSize";
      // The default is the loader's own MaxPacketSize; initializeLoader casts this value back to
      // int, so it must stay an integer.
      backedOffRetries.Value = loader.MaxPacketSize;
      backedOffRetries.Description = "The size of data packet loaded to the server.";

      // BulkInsertDelayed
      IDTSCustomProperty100 bulkInsertDelayed = ComponentMetaData.CustomPropertyCollection.New();
      bulkInsertDelayed.Name = "BulkInsertDelayed";
      bulkInsertDelayed.Value = false;
      bulkInsertDelayed.Description = "Determines whether to use INSERT DELAYED statement syntax.";

      //BulkInsertLock
      IDTSCustomProperty100 bulkInsertLock = ComponentMetaData.CustomPropertyCollection.New();
      bulkInsertLock.Name = "BulkInsertLock";
      bulkInsertLock.Value = loader.Lock;
      bulkInsertLock.Description = "Determines whether to add LOCK TABLE clause before data loading.";
    }

    protected override System.Data.Common.DbProviderFactory ProviderFactory
    {
      get
      {
        return MySqlProviderFactory.Instance;
      }
    }

    protected override BulkLoaderBase initializeLoader()
    {
      MySqlLoader loader = new MySqlLoader(base.Table, (MySqlConnection)connection);

      // These casts throw if a property was removed or holds another type, because properties are
      // looked up by name.
      loader.Delayed = (bool)ComponentMetaData.CustomPropertyCollection["BulkInsertDelayed"].Value;
      loader.Lock = (bool)ComponentMetaData.CustomPropertyCollection["BulkInsertLock"].Value;
      loader.MaxPacketSize = (int)ComponentMetaData.CustomPropertyCollection["BufferSize"].Value;
      // The load always runs inside a transaction, whatever the user has set.
      loader.UseTransaction = true;

      for (int i = 0; i < base.columnsInfo.Length; i++)
      {
        // Each pipeline column maps to a loader column of the matching MySQL type, with the three
        // size arguments left at zero.
        loader.Columns.AddColumn(base.columnsInfo[i].ColumnName, global::Devart.Data.MySql.Devart.Data.MySql98838.CollationHelper.TypeToMySqlType(base.columnsInfo[i].RecordType), 0, 0, 0);
      }

      return loader;
    }

    protected override System.Data.Common.DbParameter FindParameter(System.Data.Common.DbCommand cmd, ColumnInfo colInfo)
    {
      foreach (System.Data.Common.DbParameter param in cmd.Parameters)
      {
        if (param.SourceColumn == colInfo.ColumnName)
        {
          // A key column can appear twice, once for the new value and once for the original. Only
          // the parameter bound to the original row version matches here, while a non-key column
          // takes the first parameter with the same source column.
          if (colInfo.PrimaryKey && param.SourceVersion == System.Data.DataRowVersion.Original)
          {
            return param;
          }
          else if (!colInfo.PrimaryKey)
          {
            return param;
          }
        }
      }
      // Reached when no parameter fits the column, for example a key column that has only a
      // current-version parameter.
      throw new System.Collections.Generic.KeyNotFoundException("Parameter for column '" + colInfo.ColumnName + "'.");
    }

    protected override void RedirectRow(PipelineBuffer buffer, int outputId, int errorIndex, System.Exception ex, bool singleRow = true, int lastRow = -1)
    {
      // For batch failures, the cursor moves back to the given row before redirecting; with
      // singleRow true or lastRow -1, the current row is used.
      if (!singleRow && (lastRow > -1))
      {
        buffer.CurrentRow = lastRow;
      }

      // An errorIndex of -1 means there is no column for the message, so the text is dropped.
      if (errorIndex != -1)
        buffer[errorIndex] = ex.Message;
      // Only MySqlError exceptions carry a server code; any other exception reports -1.
      int ssisErrorCode = ((ex is MySqlError) ? (((MySqlError)ex).ErrorCode) : -1);
      buffer.DirectErrorRow(outputId, ssisErrorCode, -1);
    }

  }
}
