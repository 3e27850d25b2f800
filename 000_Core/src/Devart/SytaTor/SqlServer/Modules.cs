using System;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The ids of the modules the SQL Server provider asks the shell about. No part of the tree holds the SQL Server
  /// object editors module, so nothing registers under its id and the provider's editor commands stay off.
  /// </summary>
  public static class Modules
  {
    public static readonly Guid SqlServerEditorsGuid = new Guid("7B0C6F3A-2F4E-4C1B-9E4D-5A2E8C3D1F60");
  }
}
