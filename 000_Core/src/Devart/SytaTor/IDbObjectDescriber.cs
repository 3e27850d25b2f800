using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor
{
  /// <summary>
  /// Reads the objects of a group (object type) of a database from the server, or one object,
  /// reporting each object, the progress and the errors; a provider gives it.
  /// </summary>
  public interface IDbObjectDescriber
  {
    event EventHandler<AsyncExceptionEventArgs> Failed;

    event EventHandler<ObjectDescribedEventArgs> ObjectDescribed;

    event EventHandler<ObjectDescribingEventArgs> ObjectDescribing;

    event EventHandler<GroupDescribingEventArgs> GroupDescribing;

    event EventHandler<DescribeProgressEventArgs> Progress;

    event EventHandler<DbObjectErrorEventArgs> Error;

    IDataConnectionSupport ConnectionSupport { get; set; }

    SchemaType SchemaType { get; set; }

    IDbCommandExtension Command { get; set; }

    IOptionGroup Options { get; set; }

    /// <summary>The database whose objects are read.</summary>
    string DatabaseName { get; set; }

    /// <summary>The group (object type) to read.</summary>
    string GroupName { get; set; }

    /// <summary>The schema that the criteria belong to.</summary>
    string SchemaCriteria { get; set; }

    /// <summary>The names or objects to read; null for all objects of the group.</summary>
    object[] Criteria { get; set; }

    /// <summary>Whether the objects read are kept in the connection's object cache.</summary>
    bool CacheObjects { get; set; }

    /// <summary>Whether objects are read again from the server even when cached.</summary>
    bool ForceRefresh { get; set; }

    /// <summary>The objects read by the last run.</summary>
    IList<IDbObject> DescribedObjects { get; }

    bool CancelRequested { get; }

    bool IsDone { get; }

    /// <summary>Reads the objects of the group by the criteria.</summary>
    void Invoke();

    /// <summary>Reads the one object.</summary>
    void DescribeSingleObject(IDbObject dbObject);

    void Cancel();
  }
}
