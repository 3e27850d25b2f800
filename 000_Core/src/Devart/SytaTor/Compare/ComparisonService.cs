using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Devart.Shell;
using Devart.SytaTor.Comparison.Data;

namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// The comparison service of a provider's container (<see cref="IocModuleRegistration"/>): its container is the
  /// provider's, and it writes the script that brings objects as they stand (target) to objects as they should be
  /// (source) from the objects' own DDL: CREATE for an object only in the source, DROP for one only in the target,
  /// the ALTER the source writes against the target for one that differs. Drops come first (the later kinds first),
  /// then creates and alters in the kinds' creation order; each statement ends with a GO line, as the SQL Server
  /// editor splits batches. No dependency builder or grant script is in the tree, so dependencies and grants are not
  /// added. The indexer answers the service itself as the maker of the provider's comparison wizard.
  /// </summary>
  public class ComparisonService : IComparisonService, IFactory
  {
    public ComparisonService(IIocContainer container)
    {
      Container = container;
    }

    public IFactory this[Guid providerId]
    {
      get { return this; }
    }

    /// <summary>The provider's "SchemaComparisonWizard" (001's project command asks for it so).</summary>
    public object CreateObject(string objectType)
    {
      if (objectType != "SchemaComparisonWizard")
        throw new NotSupportedException(objectType);
      return Container.Resolve<ISchemaComparisonWizard>();
    }

    public IIocContainer Container { get; private set; }

    /// <summary>The object's create DDL when there is no original, else its alter DDL against the original.</summary>
    public string GetAlterScript(IDbObject dbObject, IDbObject originalObject, ISchemaComparisonOptions options, bool includeDependencies, bool singleTransaction)
    {
      string text = originalObject == null ? dbObject.GetDdlText(options) : dbObject.GetAlterText(originalObject, options);
      var writer = new StringWriter();
      WriteStatements(writer, new[] { text }, singleTransaction);
      return writer.ToString();
    }

    public string GetAlterScript(IList<IDbObject> objects, IList<IDbObject> originalObjects, IOptionGroup options, bool includeDependencies, bool singleTransaction, bool generateGrants)
    {
      var writer = new StringWriter();
      WriteScript(writer, SchemaComparison.Pair(objects, originalObjects, options, CancellationToken.None), options, singleTransaction);
      return writer.ToString();
    }

    public string GetAlterScript(IComparisonServiceParameters parameters)
    {
      return GetAlterScript(parameters.Source, parameters.Target, parameters.Options, false, false, false);
    }

    public void WriteAlterScript(TextWriter writer, IList<IDbObject> objects, IList<IDbObject> targetObjects, ISchemaComparisonOptions options, bool singleTransaction)
    {
      WriteScript(writer, SchemaComparison.Pair(objects, targetObjects, options, CancellationToken.None), options, singleTransaction);
    }

    /// <summary>The synchronization script of the pairs that go into it (IncludeInScript).</summary>
    public static void WriteScript(TextWriter writer, IEnumerable<IComparisonObject> pairs, IOptionGroup options, bool singleTransaction)
    {
      List<IComparisonObject> included = pairs.Where(p => p.IncludeInScript && p.State != ComparisonState.Equal).ToList();
      IEnumerable<string> drops = included.Where(p => p.State == ComparisonState.TargetOnly)
        .OrderByDescending(p => SchemaComparison.GetPriority(p.Target.ObjectType)).Select(p => p.Target.GetDropText(options));
      IEnumerable<string> changes = included.Where(p => p.State != ComparisonState.TargetOnly)
        .OrderBy(p => SchemaComparison.GetPriority(p.Source.ObjectType))
        .Select(p => p.Target == null ? p.Source.GetDdlText(options) : p.Source.GetAlterText(p.Target, options));
      WriteStatements(writer, drops.Concat(changes).ToList(), singleTransaction);
    }

    private static void WriteStatements(TextWriter writer, IList<string> statements, bool singleTransaction)
    {
      List<string> script = statements.Where(s => !string.IsNullOrWhiteSpace(s)).ToList();
      if (singleTransaction && script.Count > 0)
      {
        script.Insert(0, "BEGIN TRANSACTION");
        script.Add("COMMIT TRANSACTION");
      }
      foreach (string statement in script)
      {
        writer.WriteLine(statement.TrimEnd());
        writer.WriteLine("GO");
      }
    }
  }
}
