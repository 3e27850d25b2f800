using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor
{
  /// <summary>
  /// Reads objects of a group (GroupName) that match Criteria from the server into DescribedObjects.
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

    string DatabaseName { get; set; }

    string GroupName { get; set; }

    string SchemaCriteria { get; set; }

    object[] Criteria { get; set; }

    bool CacheObjects { get; set; }

    bool ForceRefresh { get; set; }

    bool IsDone { get; }

    bool CancelRequested { get; }

    List<IDbObject> DescribedObjects { get; }

    /// <summary>Describes the group in the calling thread.</summary>
    void Invoke();

    void Cancel();

    void DescribeSingleObject(IDbObject dbObject);
  }
}
