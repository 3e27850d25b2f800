using System;
using System.Data;

namespace Devart.Data.MySql
{
  /// <summary>
  /// What a MySQL connection holds while it is closed: no server, no version, and no database to
  /// change to.
  /// </summary>
  internal sealed class ClosedInnerConnection : InternalConnection
  {
    public static readonly ClosedInnerConnection Instance = new ClosedInnerConnection();

    private ClosedInnerConnection()
    {
    }

    public override string ServerVersion
    {
      get { throw new InvalidOperationException(ErrorMessages.GetString("ConnMustOpen")); }
    }

    public override string ServerVersionString
    {
      get { return string.Empty; }
    }

    public override void ChangeDatabase(string databaseName)
    {
      throw new InvalidOperationException(ErrorMessages.GetString("ConnMustOpen"));
    }
  }
}
