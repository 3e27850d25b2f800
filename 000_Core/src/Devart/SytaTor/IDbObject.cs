using System;
using System.Collections;
using System.Data;
using System.Threading;
using Devart.Shell;
using Devart.SytaTor.Data;

namespace Devart.SytaTor
{
  /// <summary>
  /// A database object of a connection (database, schema, table, column, procedure ...): its names, owner,
  /// state, and the DDL that creates, alters, renames and drops it.
  /// </summary>
  public interface IDbObject : IDependencySortProvider
  {
    string Name { get; set; }

    string FullName { get; set; }

    string Owner { get; set; }

    string SchemaName { get; set; }

    Type ObjectClass { get; set; }

    string ObjectType { get; set; }

    IDbObject OwnerObject { get; set; }

    long ObjectId { get; set; }

    IDbObjectModel Model { get; }

    string UID { get; }

    DbObjectState ObjectState { get; set; }

    ITextAddress Location { get; }

    IDataConnectionSupport ConnectionSupport { get; }

    IServerInformation ServerInformation { get; }

    SchemaType SchemaType { get; }

    bool IsNotCreated { get; set; }

    bool IsSystem { get; }

    void CheckObjectValid();

    IDbObject CloneTo(IDbObject destinationObject);

    void CreateSchemaObjects(IDataReader reader, string groupName, IList list, bool forceRefresh, CancellationToken cancellation, bool cacheObjects, ITextCache textCache);

    bool Describe(bool force, IOptionGroup options = null);

    void DescribeAs(IDbObject dbObject);

    string GetAlternativePath(SchemaType schemaType);

    string GetAlterText(IDbObject originalObject, IOptionGroup options);

    string GetAlterText(IDbObject originalObject, IOptionGroup options, IServerInformation serverInformation);

    string GetDdlText(IOptionGroup options);

    string GetDdlText(IOptionGroup options, IServerInformation serverInformation);

    string GetDropText(IOptionGroup options);

    string GetDropText(IOptionGroup options, IServerInformation serverInformation);

    string GetPath();

    string GetPath(SchemaType schemaType);

    string GetRenameText(string newName);

    IDataReader GetSchemaInfo(string groupName, SchemaType? schemaType, object[] criteria, string schemaCriteria, IDbCommandExtension command, CancellationToken cancellation);

    string[] GetSchemaInfoGroups(IOptionGroup optionGroup);

    bool IsGroupDescribed(string groupName);

    void PartialCopyTo(IDbObject dbObject, params string[] data);

    bool PartialDescribe(bool force, params string[] data);

    void Rename(string newName);

    void SetGroupDescribed(string groupName, bool value);
  }
}
