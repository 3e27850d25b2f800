using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Devart.SytaTor.Comparison.Data;

namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// The schema comparison of a provider's container: pairs the objects of its source and target by kind (ObjectType)
  /// and name (schema and name, whatever their case, as the source control matches them), and tells each pair equal
  /// when both sides' create DDL is the same text, else different; an object on one side only is source or target
  /// only. Each side is a provider of objects already read (<see cref="IDbObjectsMetadataProvider"/>) or a scripts
  /// folder (<see cref="ScriptFolderMetadataProvider"/>); reading a database or a snapshot into objects is in no file
  /// of the tree. It writes nothing to the status
  /// bar, so <see cref="UpdateStatusBar"/> is only kept.
  /// </summary>
  public class SchemaComparison : ISchemaComparison
  {
    /// <summary>The kinds of the SQL Server model in the order a script creates them (a table before the view on it).</summary>
    private static readonly string[] Kinds =
    {
      "Schema", "User", "Assembly", "UserDataType", "ClrType", "XmlSchemaCollection", "UserTableType",
      "PartitionFunction", "PartitionScheme", "FullTextCatalog", "FullTextStoplist", "SearchPropertyList",
      "Certificate", "AsymmetricKey", "SymmetricKey", "Default", "Rule", "Sequence", "Table", "View", "Function",
      "Procedure", "Trigger", "DdlTrigger", "Synonym", "MessageType", "Contract", "Queue", "Service", "Route",
      "RemoteServiceBinding", "BrokerPriority", "EventNotification", "SecurityPolicy"
    };

    public ISchemaComparisonOptions Options { get; set; }

    public bool UpdateStatusBar { get; set; }

    public IMetadataProvider SourceProvider { get; set; }

    public IMetadataProvider TargetProvider { get; set; }

    public string[] SupportedObjectTypes
    {
      get { return (string[])Kinds.Clone(); }
    }

    public IComparisonResult Compare(CancellationToken cancellationToken)
    {
      return new ComparisonResult(Pair(GetObjects(SourceProvider), GetObjects(TargetProvider), Options, cancellationToken));
    }

    /// <summary>The place of a kind in the creation order; kinds outside it come after.</summary>
    public static int GetPriority(string objectType)
    {
      int index = Array.IndexOf(Kinds, objectType);
      return index < 0 ? Kinds.Length : index;
    }

    /// <summary>The pairs of the two sets: the source's objects in their order, then those only in the target.</summary>
    public static IList<IComparisonObject> Pair(IEnumerable<IDbObject> source, IEnumerable<IDbObject> target, Devart.Shell.IOptionGroup options, CancellationToken cancellationToken)
    {
      var pairs = new List<IComparisonObject>();
      var unmatched = new List<IDbObject>(target ?? Enumerable.Empty<IDbObject>());
      foreach (IDbObject sourceObject in source ?? Enumerable.Empty<IDbObject>())
      {
        cancellationToken.ThrowIfCancellationRequested();
        IDbObject targetObject = unmatched.FirstOrDefault(o => IsSameObject(sourceObject, o));
        ComparisonState state = ComparisonState.SourceOnly;
        if (targetObject != null)
        {
          unmatched.Remove(targetObject);
          state = string.Equals(sourceObject.GetDdlText(options), targetObject.GetDdlText(options), StringComparison.Ordinal) ? ComparisonState.Equal : ComparisonState.Different;
        }
        pairs.Add(new SchemaComparisonObject(sourceObject, targetObject, state));
      }
      pairs.AddRange(unmatched.Select(o => new SchemaComparisonObject(null, o, ComparisonState.TargetOnly)));
      return pairs;
    }

    private static bool IsSameObject(IDbObject a, IDbObject b)
    {
      return a.ObjectType == b.ObjectType && string.Equals(a.Name, b.Name, StringComparison.OrdinalIgnoreCase)
        && string.Equals(a.SchemaName ?? string.Empty, b.SchemaName ?? string.Empty, StringComparison.OrdinalIgnoreCase);
    }

    private static IEnumerable<IDbObject> GetObjects(IMetadataProvider provider)
    {
      var objects = provider as IDbObjectsMetadataProvider;
      if (provider is ScriptFolderMetadataProvider)
        return ((ScriptFolderMetadataProvider)provider).ReadObjects();
      if (objects == null)
        throw new NotSupportedException(string.Format("Reading the objects of a {0} for a schema comparison is in no file of the tree.", provider == null ? "null side" : provider.Type.ToString()));
      return objects.Objects.Values.SelectMany(list => list);
    }

    public void Dispose()
    {
    }
  }
}
