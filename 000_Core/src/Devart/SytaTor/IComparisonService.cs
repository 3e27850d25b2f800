using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>The schema comparison engine of a provider: the script that turns one object into another.</summary>
  public interface IComparisonService
  {
    /// <summary>The engine's own container (its options, ISchemaComparisonOptions).</summary>
    IIocContainer Container { get; }

    /// <summary>
    /// The script that makes target like source: a create script where target is null. includeDependencies
    /// adds the objects that must change with it; withRefactoring wraps renames as refactoring.
    /// </summary>
    string GetAlterScript(IDbObject source, IDbObject target, IOptionGroup options, bool includeDependencies, bool withRefactoring);
  }
}
