using System;
using System.Collections;
using System.Data;
using System.Threading;
using Devart.Shell;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// The base of the object model's database objects; a provider's objects give its members.
  /// </summary>
  public abstract class DbObject : IDbObject, IConnectionProvider, IDependencySortProvider
  {
    public abstract string Name { get; set; }

    public abstract string FullName { get; set; }

    public abstract string Owner { get; set; }

    public abstract string SchemaName { get; set; }

    public abstract Type ObjectClass { get; set; }

    public abstract string ObjectType { get; set; }

    public abstract IDbObject OwnerObject { get; set; }

    /// <summary>The database the object stands in (the source control's repository sets it on each object it reads).</summary>
    public virtual IDbObject Database { get; set; }

    public abstract long ObjectId { get; set; }

    public abstract IDbObjectModel Model { get; }

    public abstract string UID { get; }

    public abstract DbObjectState ObjectState { get; set; }

    public abstract ITextAddress Location { get; }

    public abstract IDataConnectionSupport ConnectionSupport { get; }

    public abstract IServerInformation ServerInformation { get; }

    public abstract SchemaType SchemaType { get; }

    public abstract bool IsNotCreated { get; set; }

    public abstract bool IsSystem { get; }

    public abstract IDbObject SortEntity { get; }

    public abstract void CheckObjectValid();

    /// <summary>A shallow copy of the object; a type with collections of its own copies them too.</summary>
    public virtual object Clone()
    {
      return MemberwiseClone();
    }

    public abstract IDbObject CloneTo(IDbObject destinationObject);

    public abstract void CreateSchemaObjects(IDataReader reader, string groupName, IList list, bool forceRefresh, CancellationToken cancellation, bool cacheObjects, ITextCache textCache);

    public abstract bool Describe(bool force, IOptionGroup options = null);

    public abstract void DescribeAs(IDbObject dbObject);

    public abstract string GetAlternativePath(SchemaType schemaType);

    public abstract string GetAlterText(IDbObject originalObject, IOptionGroup options);

    public abstract string GetAlterText(IDbObject originalObject, IOptionGroup options, IServerInformation serverInformation);

    public abstract string GetDdlText(IOptionGroup options);

    public abstract string GetDdlText(IOptionGroup options, IServerInformation serverInformation);

    public abstract string GetDropText(IOptionGroup options);

    public abstract string GetDropText(IOptionGroup options, IServerInformation serverInformation);

    public abstract string GetPath();

    public abstract string GetPath(SchemaType schemaType);

    public abstract string GetRenameText(string newName);

    public abstract IDataReader GetSchemaInfo(string groupName, SchemaType? schemaType, object[] criteria, string schemaCriteria, IDbCommandExtension command, CancellationToken cancellation);

    public abstract string[] GetSchemaInfoGroups(IOptionGroup optionGroup);

    public abstract bool IsGroupDescribed(string groupName);

    public abstract void PartialCopyTo(IDbObject dbObject, params string[] data);

    /// <summary>Copies the object's definition into another object of its kind, with its described state when copyState is set.</summary>
    public abstract void CopyTo(IDbObject dbObject, bool copyState);

    public abstract bool PartialDescribe(bool force, params string[] data);

    public abstract void Rename(string newName);

    public abstract void SetGroupDescribed(string groupName, bool value);

    /// <summary>
    /// The object's name after its schema's ("schema.name"; the name alone where it has no schema).
    /// With the option "QuoteObjectNames" each part is quoted by the name rules of its provider.
    /// </summary>
    public virtual string GetNameWithSchema(GenericOptions options = null)
    {
      string[] parts = string.IsNullOrEmpty(SchemaName) ? new[] { Name } : new[] { SchemaName, Name };
      if (options == null || !true.Equals(options["QuoteObjectNames"]))
        return string.Join(".", parts);
      ISchemaObjectNameConverter converter = IocContainerExtentions.Resolve<ISchemaObjectNameConverter>(ServiceManager.GetContainer(ConnectionSupport.Provider));
      for (int i = 0; i < parts.Length; i++)
        parts[i] = converter.Validate(parts[i], ValidateOptions.Quote);
      return converter.Build(parts);
    }

    /// <summary>The state of the object as its document sees it.</summary>
    public virtual DbObjectState GetObjectState()
    {
      return ObjectState;
    }

    /// <summary>Marks every group of the object's schema information as not described, so that the next Describe reads it again.</summary>
    public virtual void ResetDescribe()
    {
      string[] groups = GetSchemaInfoGroups(null);
      if (groups != null)
        foreach (string group in groups)
          SetGroupDescribed(group, false);
    }
  }
}
