using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>The window that saves a database's schema as a snapshot or a scripts folder.</summary>
  public interface IDataSourceExportForm : IWindow
  {
    void InitFromDb(IDataConnection connection, string database, StorageTypes type);
  }
}
