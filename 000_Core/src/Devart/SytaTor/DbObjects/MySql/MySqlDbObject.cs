using System;
using System.Collections;
using System.Data;
using System.Threading;
using Devart.Shell;
using Devart.SytaTor.Data;
using Devart.SytaTor.MySql;

namespace Devart.SytaTor.DbObjects.MySql
{
  /// <summary>
  /// The base of the MySQL object model that the query builder reads (tables, views, their columns and keys):
  /// an object named within its database (Owner), read from information_schema by its connection support.
  /// It writes no DDL; what the builder does not call is not supported.
  /// </summary>
  public abstract class MySqlDbObject : DbObject
  {
    private readonly IDataConnectionSupport connectionSupport;

    protected MySqlDbObject(string objectType, string name, string database, IDataConnectionSupport connectionSupport)
    {
      ObjectType = objectType;
      Name = name;
      Owner = database;
      this.connectionSupport = connectionSupport;
      ObjectClass = GetType();
      ObjectState = DbObjectState.Unbuilded;
    }

    public override string Name { get; set; }
    /// <summary>The database and the name, each quoted where MySQL needs it (`studio_test`.orders).</summary>
    public override string FullName
    {
      get { return new MySqlNameConverter().Build(Owner, Name); }
      set { }
    }
    public override string Owner { get; set; }
    public override string SchemaName { get; set; }
    public override Type ObjectClass { get; set; }
    public override string ObjectType { get; set; }
    public override IDbObject OwnerObject { get; set; }
    public override long ObjectId { get; set; }
    public override IDbObjectModel Model { get { return null; } }
    public override string UID { get { return ObjectType + "|" + FullName; } }
    public override DbObjectState ObjectState { get; set; }
    public override ITextAddress Location { get { return null; } }
    public override IDataConnectionSupport ConnectionSupport { get { return connectionSupport; } }
    public override IServerInformation ServerInformation { get { return connectionSupport == null ? null : connectionSupport.ServerInformation; } }
    public override SchemaType SchemaType { get { return default(SchemaType); } }
    public override bool IsNotCreated { get; set; }
    public override bool IsSystem { get { return Array.Exists(new[] { "information_schema", "mysql", "performance_schema", "sys" }, d => string.Equals(d, Owner, StringComparison.OrdinalIgnoreCase)); } }
    public override IDbObject SortEntity { get { return this; } }

    public override void CheckObjectValid() { }
    public override IDbObject CloneTo(IDbObject destinationObject) { return (IDbObject)Clone(); }
    public override void CreateSchemaObjects(IDataReader reader, string groupName, IList list, bool forceRefresh, CancellationToken cancellation, bool cacheObjects, ITextCache textCache) { throw new NotSupportedException(); }
    public override bool Describe(bool force, IOptionGroup options = null) { return true; }
    public override void DescribeAs(IDbObject dbObject) { throw new NotSupportedException(); }
    public override string GetAlternativePath(SchemaType schemaType) { return GetPath(); }
    public override string GetAlterText(IDbObject originalObject, IOptionGroup options) { throw new NotSupportedException(); }
    public override string GetAlterText(IDbObject originalObject, IOptionGroup options, IServerInformation serverInformation) { throw new NotSupportedException(); }
    public override string GetDdlText(IOptionGroup options) { throw new NotSupportedException(); }
    public override string GetDdlText(IOptionGroup options, IServerInformation serverInformation) { throw new NotSupportedException(); }
    public override string GetDropText(IOptionGroup options) { throw new NotSupportedException(); }
    public override string GetDropText(IOptionGroup options, IServerInformation serverInformation) { throw new NotSupportedException(); }
    public override string GetPath() { return FullName; }
    public override string GetPath(SchemaType schemaType) { return FullName; }
    public override string GetRenameText(string newName) { throw new NotSupportedException(); }
    public override IDataReader GetSchemaInfo(string groupName, SchemaType? schemaType, object[] criteria, string schemaCriteria, IDbCommandExtension command, CancellationToken cancellation) { throw new NotSupportedException(); }
    public override string[] GetSchemaInfoGroups(IOptionGroup optionGroup) { return new string[0]; }
    public override bool IsGroupDescribed(string groupName) { return ObjectState != DbObjectState.Unbuilded; }
    public override void PartialCopyTo(IDbObject dbObject, params string[] data) { throw new NotSupportedException(); }
    public override void CopyTo(IDbObject dbObject, bool copyState) { throw new NotSupportedException(); }
    public override bool PartialDescribe(bool force, params string[] data) { return Describe(force); }
    public override void Rename(string newName) { Name = newName; }
    public override void SetGroupDescribed(string groupName, bool value) { }
  }
}
