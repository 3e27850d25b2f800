using System;
using System.Data.Common;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor
{
  /// <summary>
  /// What a backup holds: metadata, data, or both.
  /// </summary>
  public enum BackupMode
  {
    Metadata,
    Data,
    All
  }

  public delegate void DelegateAddItem(IFindObjectResult findResult);

  /// <summary>
  /// Reads the value of one field, by ordinal, from the current row of the reader.
  /// </summary>
  public delegate object RetrieveDataMethod(DbDataReader reader, int field);
}
namespace Devart.SytaTor
{
  #region Reader, Script scroller

  /// <summary>
  /// Type of buffered items.
  /// </summary>
  public enum ReaderItemType
  {
    /// <summary>
    /// Simple string.
    /// </summary>
    Data,

    /// <summary>
    /// Sql script statement.
    /// </summary>
    Statement,

    /// <summary>
    /// Indicates the new table information.
    /// </summary>
    NewTableDataInfo,

    /// <summary>
    /// Indoicates the end of table data.
    /// </summary>
    EndOfTableData,

    /// <summary>
    /// Indicates the end of dml part.
    /// </summary>
    EndOfDml,

    /// <summary>
    /// Indicates the begin of script.
    /// </summary>
    BeginScript,

    /// <summary>
    /// Indicates the end of script.
    /// </summary>
    EndScript,

    /// <summary>
    /// Represent the header of script.
    /// </summary>
    ScriptHeader,
    
    /// <summary>
    /// Character.
    /// </summary>
    Char
  }

  #endregion
}
namespace Devart.SytaTor
{
  /// <summary>
  /// Represent the reader state.
  /// </summary>
  public enum BufferAsyncOperationState
  {
    /// <summary>
    /// Not start.
    /// </summary>
    None,

    /// <summary>
    /// Running.
    /// </summary>
    Running,

    /// <summary>
    /// Completed.
    /// </summary>
    Completed,

    /// <summary>
    /// Fault.
    /// </summary>
    Failed
  }
}
namespace Devart.SytaTor
{
  /// <summary>
  /// Subtasks availible in SytaTor
  /// </summary>
  public enum SubTaskTypes
  {
    /// <summary>
    /// Schema and Data are the whole parts. SchemaBeforeData and SchemaAfterData split the schema
    /// around the data part.
    /// </summary>
    None,
    Schema,
    SchemaBeforeData,
    SchemaAfterData,
    Data
  }
}
namespace Devart.SytaTor.Internal
{
  /// <summary>
  /// Delegate that carries an exception raised during an asynchronous operation.
  /// </summary>
  internal delegate void AsyncExceptionHandler(AsyncExceptionEventArgs e);
}
