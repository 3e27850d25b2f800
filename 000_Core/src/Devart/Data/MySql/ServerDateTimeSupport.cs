namespace Devart.Data.MySql
{
  /// <summary>
  /// What a MySQL server knows of date-time values (MySqlConnection.bc): ac() is true for a
  /// server older than 5.6.4, which keeps no fractional seconds, so that the statement preparer
  /// writes date-time parameters in whole seconds.
  /// </summary>
  internal class ServerDateTimeSupport
  {
    private const int FractionalSecondsVersion = 50604;
    private readonly int serverVersion;

    public ServerDateTimeSupport(int serverVersion)
    {
      this.serverVersion = serverVersion;
    }

    public bool ac()
    {
      return serverVersion < FractionalSecondsVersion;
    }
  }
}
