using System;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The ids of the SQL Server provider's document factories: the SQL document (SqlDocumentFactory's Guid) and the
  /// object document (SqlObjectDocumentFactory's Guid).
  /// </summary>
  public static class DocumentFactories
  {
    public static readonly Guid SqlServerCommonDocumentIdGuid = new Guid("2991ACCE-39DD-4AD4-825A-30FFE1445E16");

    public static readonly Guid SqlServerObjectDocumentIdGuid = new Guid("5E4C2A71-93B8-4D0F-A6E2-1C7F9B3D8E45");
  }
}
