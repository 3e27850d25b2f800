using System.Runtime.InteropServices;

namespace Devart.AdoNetWrapper
{
  /// <summary>
  /// COM view of a data table (a schema collection or a reader's schema table), as IConnectionWrapper.GetSchema
  /// and IDataReaderWrapper.GetSchemaTable hand it out. No file calls its members; it has none yet.
  /// </summary>
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IDataTableWrapper
  {
  }
}
