using System;

namespace Devart.SytaTor
{
  public interface IDatabase
  {
    /// <summary>The database's name.</summary>
    string Name { get; }

    /// <summary>The connection support of the database's connection.</summary>
    IDataConnectionSupport ConnectionSupport { get; }

    /// <summary>The kind of schema the database's objects stand in.</summary>
    SchemaType SchemaType { get; }

    /// <summary>The database's default collation.</summary>
    string CollationName { get; }

    /// <summary>The database's objects of a kind ("Table", "View"...), read through the command (anew when force).</summary>
    IDbObjectCollection GetObjects(string objectType, Devart.SytaTor.Data.IDbCommandExtension command, Devart.Shell.IAsyncOperation asyncOperation, bool force);
  }
}
