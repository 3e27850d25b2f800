using System;
using System.Threading;

namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// A provider's schema comparison, resolved from <see cref="IComparisonService.Container"/> (SchemaComparison in
  /// the SQL Server provider's container): it compares the objects of its source and target providers with its options. Its compare and
  /// supported types are written from 020's SchemaComparisonAlgorithmItem, which groups both sides by type for it.
  /// </summary>
  public interface ISchemaComparison : IDisposable
  {
    ISchemaComparisonOptions Options { get; set; }

    bool UpdateStatusBar { get; set; }

    IMetadataProvider SourceProvider { get; set; }

    IMetadataProvider TargetProvider { get; set; }

    /// <summary>The object types the comparison handles (a side with another type is refused).</summary>
    string[] SupportedObjectTypes { get; }

    /// <summary>Compares the source provider's objects with the target provider's.</summary>
    IComparisonResult Compare(CancellationToken cancellationToken);
  }
}
