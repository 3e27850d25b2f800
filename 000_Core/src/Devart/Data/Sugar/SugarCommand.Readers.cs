using System.Data.Common;

namespace Devart.Data.Sugar
{
  /// <summary>
  /// The reader half of 105's SugarCommand that no file holds: the command keeps the reader it opened last
  /// (SugarDataReader tells it), and DisposeDataReader closes that reader when the command moves to
  /// another connection.
  /// </summary>
  internal partial class SugarCommand
  {
    private DbDataReader openReader;

    internal void SetOpenReader(DbDataReader reader)
    {
      openReader = reader;
    }

    private void DisposeDataReader()
    {
      if (openReader != null && !openReader.IsClosed)
        openReader.Dispose();
      openReader = null;
    }
  }
}
