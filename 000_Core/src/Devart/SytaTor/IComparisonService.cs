using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// A provider's schema comparison: writes the script that brings objects from one state to another. As a service of
  /// the shell (001's project command asks for it so), the projects module gives it (Studio/registry).
  /// </summary>
  [Guid("A01773FD-93DB-4E16-BA56-7AAA0DEA02DF")]
  public interface IComparisonService
  {
    /// <summary>The maker of the provider's comparison objects ("SchemaComparisonWizard"...).</summary>
    IFactory this[Guid providerId] { get; }

    IIocContainer Container { get; }

    /// <summary>The script that turns <paramref name="originalObject"/> into <paramref name="dbObject"/> (creates it when the original is null).</summary>
    string GetAlterScript(IDbObject dbObject, IDbObject originalObject, ISchemaComparisonOptions options, bool includeDependencies, bool singleTransaction);
    string GetAlterScript(IList<IDbObject> objects, IList<IDbObject> originalObjects, IOptionGroup options, bool includeDependencies, bool singleTransaction, bool generateGrants);
    string GetAlterScript(IComparisonServiceParameters parameters);

    /// <summary>Writes the script that creates <paramref name="objects"/>, with <paramref name="targetObjects"/> as they stand now.</summary>
    void WriteAlterScript(TextWriter writer, IList<IDbObject> objects, IList<IDbObject> targetObjects, ISchemaComparisonOptions options, bool singleTransaction);
  }
}
