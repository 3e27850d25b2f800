/*
 * Pushes a schema comparison result into a database or a script folder, using the engine and two
 * named strategies resolved from the comparison service's own container. The caller sets
 * ComparisonResult and both data source types before the item runs. Execute then initializes the
 * engine, picks the strategy and dependency sets for the target, resets additional dependencies,
 * and synchronizes. Only a SourceFolder target turns the engine's output into RevisionItems. Every
 * other target leaves RevisionItems null.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using Devart.SytaTor.Compare;
using Devart.SytaTor.Comparison.Data;
using Devart.SytaTor.SourceControl.Utils;
using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.SourceControl
{
    internal partial class SchemaSynchronizationAlgorithmItem : AlgorithmItem
    {
        /// <summary>
        /// The engine and both strategies are held for the item's lifetime and reused by every
        /// execution.
        /// </summary>
        private ISchemaSynchronization synchronization;
        private ISchemaSynchronizationStrategy directSynchronizationStrategy;
        private ISchemaSynchronizationStrategy scriptFolderSynchronizationStrategy;

        public SchemaSynchronizationAlgorithmItem(SourceControlModel sourceControlModel, SourceControlProperties properties)
            : base(sourceControlModel, properties)
        {
            synchronization = properties.Container.Resolve<IComparisonService>().Container.Resolve<ISchemaSynchronization>();
            synchronization.UpdateStatusBar = false;
            directSynchronizationStrategy = properties.Container.Resolve<IComparisonService>().Container.Resolve<ISchemaSynchronizationStrategy>("DirectSynchronizationStrategy");
            scriptFolderSynchronizationStrategy = properties.Container.Resolve<IComparisonService>().Container.Resolve<ISchemaSynchronizationStrategy>("ScriptFolderSynchronizationStrategy");
        }

        /// <summary>
        /// The engine is disposed whatever the disposing flag is. The strategies are not touched
        /// here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            synchronization.Dispose();
        }

        /// <summary>
        /// Picks the strategy, the target metadata provider and whether revision items are built.
        /// Any value other than Database, DatabaseFolder or SourceFolder makes initialization throw
        /// ArgumentException.
        /// </summary>
        public DataSourceType TargetDataSourceType
        {
            get;
            set;
        }

        /// <summary>
        /// Read only for a Database target, where it chooses which dependency set becomes the
        /// source dependencies.
        /// </summary>
        public DataSourceType SourceDataSourceType
        {
            get;
            set;
        }

        public IComparisonResult ComparisonResult
        {
            get;
            set;
        }

        /// <summary>
        /// Rewritten by each successful execution: a list for a SourceFolder target, null for every
        /// other target.
        /// </summary>
        public IList<IRevisionItem> RevisionItems
        {
            get;
            set;
        }

        protected override void ExecuteInternal(CancellationToken cancellationToken)
        {
            Execute(cancellationToken);
        }

        private void Execute(CancellationToken cancellationToken)
        {
            InitializeSynchronization();
            // Cancellation is checked once, after initialization and before the engine starts the
            // synchronization.
            cancellationToken.ThrowIfCancellationRequested();
            // The engine gives each file it wrote with its change code; only a source folder
            // target turns them into revision items to commit.
            IDictionary<string, int> items = synchronization.Synchronize(cancellationToken);
            RevisionItems = TargetDataSourceType == DataSourceType.SourceFolder ? GetRevisionItems(items, cancellationToken) : null;
        }

        private void InitializeSynchronization()
        {
            // GetDataSourceMetadataProvider throws for an unsupported target, so that
            // ArgumentException comes before the switch below is reached.
            synchronization.Initialize(ComparisonResult, SourceControlModel.Options.SchemaComparisonOptions,
                                       ComparisonUtils.CreateDbObjectMetadataProvider(this.Properties.Container, this.SourceControlModel), GetDataSourceMetadataProvider(TargetDataSourceType));

            switch (TargetDataSourceType)
            {
                case DataSourceType.Database:
                    synchronization.SynchronizationStrategy = directSynchronizationStrategy;
                    // Syncing from SourceFolder uses the source folder dependencies. Any other
                    // source, such as DatabaseFolder, uses the database folder dependencies.
                    synchronization.SourceDependencies = SourceDataSourceType == DataSourceType.SourceFolder
                                                             ? SourceControlModel.SourceFolderDependencies
                                                             : SourceControlModel.DatabaseFolderDependencies;
                    synchronization.TargetDependencies = SourceControlModel.DatabaseDependencies;
                    break;
                case DataSourceType.DatabaseFolder:
                case DataSourceType.SourceFolder:
                    synchronization.SynchronizationStrategy = scriptFolderSynchronizationStrategy;
                    // Both sets are cleared explicitly because the same engine instance is reused
                    // by every execution. Otherwise the sets from an earlier Database run would
                    // stay assigned.
                    synchronization.SourceDependencies = null;
                    synchronization.TargetDependencies = null;
                    break;
                default:
                    throw new ArgumentException();
            }

            UpdateAdditionalDependencies();
        }

        private void UpdateAdditionalDependencies()
        {
            // A DatabaseFolder target skips the dependency adjustment.
            if (TargetDataSourceType != DataSourceType.Database && TargetDataSourceType != DataSourceType.SourceFolder)
                return;

            // A snapshot of the objects already excluded as dependencies, taken before the engine
            // recomputes. The cast throws if a comparison object is not an
            // ISchemaComparisonObject.
            List<IComparisonObject> exludeDependencies =
                this.ComparisonResult.ComparisonObjects.Where(c => ((ISchemaComparisonObject)c).IncludedAsDependency == false
                ).ToList();

            synchronization.UpdateAdditionalDependencies();

            // After the recompute, any additional dependency that was excluded in the snapshot is
            // marked excluded again. This keeps an object excluded earlier from being pulled back
            // in by recomputation.
            synchronization.GetAdditionalDependencies().ForEach(c =>
            {
                if (exludeDependencies.Contains(c))
                {
                    c.IncludedAsDependency = false;
                }
            });
        }

        /// <summary>
        /// Both folder kinds use a script folder provider with the linked connection's server
        /// information and database. They differ only in path: the link's source folder path, or
        /// the database folder path from the options.
        /// </summary>
        private IMetadataProvider GetDataSourceMetadataProvider(DataSourceType dataSourceType)
        {
            switch (dataSourceType)
            {
                case DataSourceType.Database:
                    return ComparisonUtils.CreateDatabaseMetadataProvider(this.Properties.Container,
                        this.SourceControlModel.Link.GetConnection(), this.SourceControlModel.Link.Database);

                case DataSourceType.SourceFolder:
                    return ComparisonUtils.CreateScriptFolderMetadataProvider(this.Properties.Container,
                        this.SourceControlModel.Link.SourceFolderPath, this.SourceControlModel.Link.GetConnection().ServerInformation, this.SourceControlModel.Link.Database);

                case DataSourceType.DatabaseFolder:
                    return ComparisonUtils.CreateScriptFolderMetadataProvider(this.Properties.Container,
                        this.SourceControlModel.Options.DatabaseFolderPath, this.SourceControlModel.Link.GetConnection().ServerInformation, this.SourceControlModel.Link.Database);

                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Builds one File revision item per path the engine reported, with an empty third argument
        /// and a null last argument. For example, {"a.sql": 3} yields a Deleted item for "a.sql".
        /// </summary>
        private List<IRevisionItem> GetRevisionItems(IDictionary<string, int> items, CancellationToken cancellationToken)
        {
            List<IRevisionItem> revisionItems = new List<IRevisionItem>();

            foreach (var item in items)
            {
                revisionItems.Add(VersionControlUtils.CreateRevisionItem(RevisionItemType.File, GetChangeType(item.Value), string.Empty, item.Key, null));
            }

            return revisionItems;
        }

        /// <summary>
        /// Maps the engine's codes: 1 to Changed, 2 to ChangedBehindTheScene, 3 to Deleted. Any
        /// other code throws ArgumentOutOfRangeException, which ends Execute before RevisionItems
        /// is assigned.
        /// </summary>
        private static ChangeType GetChangeType(int value)
        {
            switch (value)
            {
                case 1:
                    return ChangeType.Changed;
                case 2:
                    return ChangeType.ChangedBehindTheScene;
                case 3:
                    return ChangeType.Deleted;
                default:
                    throw new ArgumentOutOfRangeException("value");
            }
        }
    }
}
