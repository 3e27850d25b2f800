using System;

namespace Devart.SytaTor
{
  public enum SchemaType
  {
    Databases,
    Default,
    CurrentDatabaseObjects,
    OtherDatabaseObjects,
    MetaData,
    OtherSchema,
    SchemaOnly,
    SchemaAndData,
    Old,

    /// <summary>The objects of the whole server.</summary>
    Server,

    /// <summary>The objects grouped by their kind.</summary>
    Group,

    /// <summary>The objects as the connection's cache of them holds them.</summary>
    Cache,

    /// <summary>No kind of schema (an object that no schema lists, such as a missing index of a plan).</summary>
    Undefined,

    /// <summary>A connection shows the objects of its current schema only.</summary>
    None,

    /// <summary>A connection shows the objects of all schemas, grouped by schema.</summary>
    GroupBySchema,

    /// <summary>A connection shows the objects of all schemas in one list.</summary>
    AllSchemas,

    /// <summary>The objects of the database's own schemas (the object search's catalog queries).</summary>
    Normal,

    /// <summary>A connection shows all databases of the server.</summary>
    Full,

    /// <summary>A connection shows its current database alone.</summary>
    Database,

    /// <summary>The objects as the server holds them now (read again, not from a cache).</summary>
    Actual,

    /// <summary>The objects in the server's own grouping (databases, then schemas).</summary>
    Native,

    /// <summary>A database of a server from SQL Server 2005 on (schemas apart from owners).</summary>
    MSSQL2005,

    /// <summary>The security manager lists users grouped by their host.</summary>
    Host,

    /// <summary>The security manager lists users by name.</summary>
    User
  }
}
