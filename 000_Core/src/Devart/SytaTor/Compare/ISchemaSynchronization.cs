using System;
using System.Collections.Generic;
using System.Threading;

namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// Brings a comparison's target in line with its source (the engine is not in the tree): initialized with the
  /// comparison result, its options and both sides' metadata, it finds the objects that the chosen ones depend on.
  /// </summary>
  public interface ISchemaSynchronization : IDisposable
  {
    bool UpdateStatusBar { get; set; }

    ISchemaSynchronizationStrategy SynchronizationStrategy { get; set; }

    IDictionary<IDbObject, IList<DependencyInfo>> SourceDependencies { get; set; }

    IDictionary<IDbObject, IList<DependencyInfo>> TargetDependencies { get; set; }

    void Initialize(IComparisonResult comparisonResult, ISchemaComparisonOptions options, IDbObjectsMetadataProvider sourceProvider, IMetadataProvider targetProvider);

    void UpdateAdditionalDependencies();

    List<ISchemaComparisonObject> GetAdditionalDependencies();

    /// <summary>Writes the chosen changes through the strategy; gives each file written with its change code
    /// (1 added, 2 changed, 3 deleted), as 020's SchemaSynchronizationAlgorithmItem reads them.</summary>
    IDictionary<string, int> Synchronize(CancellationToken cancellationToken);
  }
}
