namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// A SQL Server connection to a Compact database file: it works as the SQL Server connection
  /// support, and tells of its server through 037's SqlServerCeInformation.
  /// </summary>
  internal class SqlCeConnectionSupport : SqlDataConnectionSupport, ICeDataConnectionSupport
  {
    private IServerInformation ceInformation;

    public override IServerInformation ServerInformation
    {
      get
      {
        if (this.ceInformation == null)
          this.ceInformation = new SqlServerCeInformation(this);
        return this.ceInformation;
      }
    }
  }
}
