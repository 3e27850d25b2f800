using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Devart.Shell;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.DbObjects.SqlServer
{
  /// <summary>
  /// The base of the SQL Server object model (databases, tables, views, routines, triggers, logins):
  /// an object named within its database (Owner) and schema, scripted with bracketed names.
  /// Reading the objects from a server needs a SQL Server, which is not at hand; the models are filled by their callers.
  /// </summary>
  public abstract class SqlDbObject : DbObject
  {
    private readonly HashSet<string> describedGroups = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    private IDataConnectionSupport connectionSupport;
    private IServerInformation serverInformation;

    protected SqlDbObject(IIocContainer container, string name, string database, string schema, IDataConnectionSupport connectionSupport, IServerInformation serverInformation)
    {
      Container = container;
      Name = name;
      Owner = database;
      SchemaName = schema;
      this.connectionSupport = connectionSupport;
      this.serverInformation = serverInformation;
      ObjectClass = GetType();
      ObjectState = DbObjectState.Unbuilded;
    }

    protected IIocContainer Container { get; private set; }

    /// <summary>A name as SQL Server reads it: in brackets, a closing bracket doubled.</summary>
    public static string QuoteName(string name)
    {
      return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
    }

    /// <summary>A string literal as SQL Server reads it (N'...', quotes doubled).</summary>
    public static string QuoteString(string value)
    {
      return "N'" + (value ?? string.Empty).Replace("'", "''") + "'";
    }

    /// <summary>The object's name after its schema's, each part in brackets.</summary>
    public string QuotedName
    {
      get { return string.IsNullOrEmpty(SchemaName) ? QuoteName(Name) : QuoteName(SchemaName) + "." + QuoteName(Name); }
    }

    /// <summary>The word that names the object's kind in CREATE, ALTER and DROP (TABLE, VIEW, PROCEDURE...).</summary>
    protected virtual string Keyword
    {
      get { return ObjectType.ToUpperInvariant(); }
    }

    public override string Name { get; set; }
    public override string FullName
    {
      get
      {
        string name = QuotedName;
        return string.IsNullOrEmpty(Owner) || string.IsNullOrEmpty(SchemaName) ? name : QuoteName(Owner) + "." + name;
      }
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
    public override IServerInformation ServerInformation { get { return serverInformation; } }
    public override SchemaType SchemaType { get { return default(SchemaType); } }
    public override bool IsNotCreated { get; set; }
    public override bool IsSystem { get { return string.Equals(SchemaName, "sys", StringComparison.OrdinalIgnoreCase) || string.Equals(SchemaName, "INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase); } }
    public override IDbObject SortEntity { get { return this; } }

    public override void CheckObjectValid()
    {
      if (string.IsNullOrEmpty(Name))
        throw new InvalidOperationException(ObjectType + " needs a name.");
    }

    public override string GetDropText(IOptionGroup options)
    {
      return "DROP " + Keyword + " " + QuotedName;
    }

    /// <summary>sp_rename takes the old name with its schema and the new name alone.</summary>
    public override string GetRenameText(string newName)
    {
      return "EXEC sp_rename " + QuoteString(QuotedName) + ", " + QuoteString(newName);
    }

    public override IDbObject CloneTo(IDbObject destinationObject)
    {
      SqlDbObject copy = destinationObject as SqlDbObject ?? (SqlDbObject)MemberwiseClone();
      copy.Name = Name; copy.Owner = Owner; copy.SchemaName = SchemaName; copy.ObjectType = ObjectType;
      copy.IsNotCreated = IsNotCreated; copy.ObjectState = ObjectState;
      copy.connectionSupport = connectionSupport; copy.serverInformation = serverInformation;
      return copy;
    }

    public override void CreateSchemaObjects(IDataReader reader, string groupName, IList list, bool forceRefresh, CancellationToken cancellation, bool cacheObjects, ITextCache textCache) { throw new NotSupportedException(); }
    public override bool Describe(bool force, IOptionGroup options = null) { return true; }
    public override void DescribeAs(IDbObject dbObject) { CloneTo(dbObject); }
    public override string GetAlternativePath(SchemaType schemaType) { return GetPath(); }
    public override string GetAlterText(IDbObject originalObject, IOptionGroup options, IServerInformation serverInformation) { return GetAlterText(originalObject, options); }
    public override string GetDdlText(IOptionGroup options, IServerInformation serverInformation) { return GetDdlText(options); }
    public override string GetDropText(IOptionGroup options, IServerInformation serverInformation) { return GetDropText(options); }
    public override string GetPath() { return FullName; }
    public override string GetPath(SchemaType schemaType) { return FullName; }
    public override IDataReader GetSchemaInfo(string groupName, SchemaType? schemaType, object[] criteria, string schemaCriteria, IDbCommandExtension command, CancellationToken cancellation) { throw new NotSupportedException(); }
    public override string[] GetSchemaInfoGroups(IOptionGroup optionGroup) { return new string[0]; }
    public override bool IsGroupDescribed(string groupName) { return describedGroups.Contains(groupName); }
    public override void PartialCopyTo(IDbObject dbObject, params string[] data) { CloneTo(dbObject); }
    public override void CopyTo(IDbObject dbObject, bool copyState) { CloneTo(dbObject); }
    public override bool PartialDescribe(bool force, params string[] data) { return true; }
    public override void Rename(string newName) { Name = newName; }
    public override void SetGroupDescribed(string groupName, bool value)
    {
      if (value) describedGroups.Add(groupName); else describedGroups.Remove(groupName);
    }
  }
}
