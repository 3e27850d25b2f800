using System;
using System.Collections;
using System.Data;
using System.Threading;
using Devart.Shell;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// A parameter of a stored procedure or function, with the value given for its runs. The
  /// parameter is described with its procedure (its owner): it reads no schema of its own, and
  /// its connection, model and path are the owner's.
  /// </summary>
  public class DbParameter : DbObject, IDataParameter
  {
    private string fullName;
    private readonly IIocContainer container;

    public DbParameter(IIocContainer container, string name, DbObject owner)
    {
      this.container = container;
      Name = name;
      OwnerObject = owner;
      ObjectType = "Parameter";
      Direction = ParameterDirection.Input;
      SourceVersion = DataRowVersion.Current;
    }

    /// <summary>The container the parameter was made with.</summary>
    protected IIocContainer Container { get { return container; } }

    /// <summary>The parameter's data type as the server writes it ("int", "varchar(20)"...).</summary>
    public virtual string DataType { get; set; }

    public DbType DbType { get; set; }

    public ParameterDirection Direction { get; set; }

    public bool IsNullable { get; set; }

    public string ParameterName
    {
      get { return Name; }
      set { Name = value; }
    }

    public string SourceColumn { get; set; }

    public DataRowVersion SourceVersion { get; set; }

    public object Value { get; set; }

    public override string Name { get; set; }

    public override string FullName
    {
      get { return fullName ?? Name; }
      set { fullName = value; }
    }

    public override string Owner { get; set; }

    public override string SchemaName { get; set; }

    public override Type ObjectClass { get; set; }

    public override string ObjectType { get; set; }

    public override IDbObject OwnerObject { get; set; }

    public override long ObjectId { get; set; }

    public override IDbObjectModel Model { get { return OwnerObject != null ? OwnerObject.Model : null; } }

    public override string UID { get { return OwnerObject != null ? OwnerObject.UID + "." + Name : Name; } }

    public override DbObjectState ObjectState { get; set; }

    public override ITextAddress Location { get { return null; } }

    public override IDataConnectionSupport ConnectionSupport { get { return OwnerObject != null ? OwnerObject.ConnectionSupport : null; } }

    public override IServerInformation ServerInformation { get { return OwnerObject != null ? OwnerObject.ServerInformation : null; } }

    public override SchemaType SchemaType { get { return OwnerObject != null ? OwnerObject.SchemaType : default(SchemaType); } }

    public override bool IsNotCreated { get; set; }

    public override bool IsSystem { get { return false; } }

    public override IDbObject SortEntity { get { return OwnerObject ?? this; } }

    public override void CheckObjectValid()
    {
      if (string.IsNullOrEmpty(Name))
        throw new InvalidOperationException("The parameter has no name.");
    }

    public override IDbObject CloneTo(IDbObject destinationObject)
    {
      CopyTo(destinationObject, true);
      return destinationObject;
    }

    /// <summary>A parameter holds no objects of its own.</summary>
    public override void CreateSchemaObjects(IDataReader reader, string groupName, IList list, bool forceRefresh, CancellationToken cancellation, bool cacheObjects, ITextCache textCache)
    {
    }

    /// <summary>The parameter is described with its procedure, so there is nothing more to read.</summary>
    public override bool Describe(bool force, IOptionGroup options = null)
    {
      return true;
    }

    public override void DescribeAs(IDbObject dbObject)
    {
      DbParameter source = dbObject as DbParameter;
      if (source != null)
        source.CopyTo(this, true);
    }

    public override string GetAlternativePath(SchemaType schemaType)
    {
      return GetPath(schemaType);
    }

    /// <summary>A parameter is altered through its procedure's text: no statement of its own.</summary>
    public override string GetAlterText(IDbObject originalObject, IOptionGroup options)
    {
      return string.Empty;
    }

    public override string GetAlterText(IDbObject originalObject, IOptionGroup options, IServerInformation serverInformation)
    {
      return string.Empty;
    }

    /// <summary>The parameter's declaration: its name and data type.</summary>
    public override string GetDdlText(IOptionGroup options)
    {
      return string.IsNullOrEmpty(DataType) ? Name : Name + " " + DataType;
    }

    public override string GetDdlText(IOptionGroup options, IServerInformation serverInformation)
    {
      return GetDdlText(options);
    }

    public override string GetDropText(IOptionGroup options)
    {
      return string.Empty;
    }

    public override string GetDropText(IOptionGroup options, IServerInformation serverInformation)
    {
      return string.Empty;
    }

    public override string GetPath()
    {
      return OwnerObject != null ? OwnerObject.GetPath() + "/" + Name : Name;
    }

    public override string GetPath(SchemaType schemaType)
    {
      return OwnerObject != null ? OwnerObject.GetPath(schemaType) + "/" + Name : Name;
    }

    public override string GetRenameText(string newName)
    {
      return string.Empty;
    }

    public override IDataReader GetSchemaInfo(string groupName, SchemaType? schemaType, object[] criteria, string schemaCriteria, IDbCommandExtension command, CancellationToken cancellation)
    {
      return null;
    }

    public override string[] GetSchemaInfoGroups(IOptionGroup optionGroup)
    {
      return new string[0];
    }

    public override bool IsGroupDescribed(string groupName)
    {
      return true;
    }

    public override void PartialCopyTo(IDbObject dbObject, params string[] data)
    {
      CopyTo(dbObject, false);
    }

    /// <summary>Copies name, type, direction and value into another parameter.</summary>
    public override void CopyTo(IDbObject dbObject, bool copyState)
    {
      DbParameter target = dbObject as DbParameter;
      if (target == null)
        return;
      target.Name = Name;
      target.fullName = fullName;
      target.Owner = Owner;
      target.SchemaName = SchemaName;
      target.DataType = DataType;
      target.DbType = DbType;
      target.Direction = Direction;
      target.IsNullable = IsNullable;
      target.SourceColumn = SourceColumn;
      target.SourceVersion = SourceVersion;
      target.Value = Value;
      if (copyState)
        target.ObjectState = ObjectState;
    }

    public override bool PartialDescribe(bool force, params string[] data)
    {
      return true;
    }

    public override void Rename(string newName)
    {
      Name = newName;
    }

    public override void SetGroupDescribed(string groupName, bool value)
    {
    }
  }
}
