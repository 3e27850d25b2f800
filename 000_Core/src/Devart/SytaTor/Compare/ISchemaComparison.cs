using System;

namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// A provider's schema comparison, resolved from <see cref="IComparisonService.Container"/> (the engine is not in
  /// the tree): it compares the objects of its source and target providers with its options.
  /// </summary>
  public interface ISchemaComparison : IDisposable
  {
    ISchemaComparisonOptions Options { get; set; }

    bool UpdateStatusBar { get; set; }

    IMetadataProvider SourceProvider { get; set; }

    IMetadataProvider TargetProvider { get; set; }
  }
}
