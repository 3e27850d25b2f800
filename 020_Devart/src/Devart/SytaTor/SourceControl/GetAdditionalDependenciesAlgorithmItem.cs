using System;
using System.Collections.Generic;
using System.Threading;
using Devart.SytaTor.Compare;
using Devart.SytaTor.SourceControl.Utils;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
    /// <summary>
    /// Represents the algorithm item implementation responsible for getting additional dependencies.
    /// </summary>
    /// <seealso cref="Devart.SytaTor.SourceControl.AlgorithmItem" />
    [Serializable]
    internal class GetAdditionalDependenciesAlgorithmItem : AlgorithmItem
    {
        /// <summary>
        /// The synchronization service cannot be serialized. After deserialization this field is
        /// null, so both Execute and Dispose would fail.
        /// </summary>
        [NonSerialized]
        private readonly ISchemaSynchronization schemaSynchronization;

        /// <summary>
        /// Initializes a new instance of the <see cref="GetAdditionalDependenciesAlgorithmItem"/> class.
        /// </summary>
        /// <param name="sourceControlModel">The source control model.</param>
        /// <param name="properties">The source control properties.</param>
        public GetAdditionalDependenciesAlgorithmItem(SourceControlModel sourceControlModel, SourceControlProperties properties)
            : base(sourceControlModel, properties)
        {
            // The synchronization is resolved from the comparison service's own container, not
            // from the source control container.
            this.schemaSynchronization = properties.Container.Resolve<IComparisonService>().Container.Resolve<ISchemaSynchronization>();
            // Status-bar updates are turned off, so this background step does not report progress
            // through the shell.
            this.schemaSynchronization.UpdateStatusBar = false;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The synchronization service is disposed without checking the disposing flag.
            this.schemaSynchronization.Dispose();
        }

        /// <summary>
        /// Gets or sets the comparison result.
        /// </summary>
        /// <value>
        /// The comparison result.
        /// </value>
        public IComparisonResult ComparisonResult { get; set; }

        /// <summary>
        /// Gets or sets the checked objects.
        /// </summary>
        /// <value>
        /// The checked objects.
        /// </value>
        public IEnumerable<ComparisonObject> CheckedObjects { get; set; }

        /// <summary>
        /// Gets or sets the type of the target data source.
        /// </summary>
        /// <value>
        /// The type of the target data source.
        /// </value>
        public DataSourceType TargetType { get; set; }

        /// <summary>
        /// Gets the additional dependencies.
        /// </summary>
        /// <value>
        /// The additional dependencies.
        /// </value>
        public ICollection<ISchemaComparisonObject> AdditionalDependencies { get; private set; }

        /// <summary>
        /// Executes the algorithm item.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        protected override void ExecuteInternal(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Checked objects are copied into a list, so the sequence is enumerated only once
            // during the lookups below.
            var checkedObjects = new List<ComparisonObject>(this.CheckedObjects);
            foreach (var comparisonObject in this.ComparisonResult.ComparisonObjects)
            {
                // Every comparison object is reset. It is included only if a checked object has
                // the same name; all the others are excluded, even if they were included before.
                comparisonObject.IncludeInScript = ComparisonUtils.IndexOfTheSameNameComparisonObject(comparisonObject, checkedObjects) >= 0;
            }

            cancellationToken.ThrowIfCancellationRequested();

            // The synchronization must be initialized after the flags above are set, because it
            // takes the comparison result in its current state.
            this.InitializeSchemaSynchronization();

            cancellationToken.ThrowIfCancellationRequested();

            // Dependencies are updated before they are read; reading first would return a stale
            // set.
            this.schemaSynchronization.UpdateAdditionalDependencies();
            this.AdditionalDependencies = this.schemaSynchronization.GetAdditionalDependencies();
        }

        /// <summary>
        /// Initializes the schema synchronization.
        /// </summary>
        private void InitializeSchemaSynchronization()
        {
            var objectMetadataProvider = ComparisonUtils.CreateDbObjectMetadataProvider(this.Properties.Container, this.SourceControlModel);
            var metadataProvider = this.CreateMetadataProvider(this.TargetType);
            this.schemaSynchronization.Initialize(this.ComparisonResult, this.SourceControlModel.Options.SchemaComparisonOptions, objectMetadataProvider, metadataProvider);
            // Source and target maps come from earlier dependency steps. They must already be on
            // the model, or null maps are passed in.
            switch (this.TargetType)
            {
                case DataSourceType.Database:
                    // For a database target, the script-folder map is the source when side A of
                    // the task is the source folder. Any other side A uses the database-folder
                    // map.
                    this.schemaSynchronization.SourceDependencies = this.TaskInfo.SourceTypeA == DataSourceType.SourceFolder ? this.SourceControlModel.SourceFolderDependencies : this.SourceControlModel.DatabaseFolderDependencies;
                    this.schemaSynchronization.TargetDependencies = this.SourceControlModel.DatabaseDependencies;
                    break;
                case DataSourceType.SourceFolder:
                    this.schemaSynchronization.SourceDependencies = this.SourceControlModel.DatabaseDependencies;
                    this.schemaSynchronization.TargetDependencies = this.SourceControlModel.SourceFolderDependencies;
                    break;
                default:
                    // Only the database and source-folder targets are handled; any other target
                    // throws.
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Create specific metadata provider.
        /// </summary>
        /// <param name="dataSourceType">Type of the data source.</param>
        /// <returns></returns>
        private IMetadataProvider CreateMetadataProvider(DataSourceType dataSourceType)
        {
            switch (dataSourceType)
            {
                case DataSourceType.Database:
                    // Each call to GetConnection is made on its own, so the metadata provider gets
                    // its own connection object from the link.
                    return ComparisonUtils.CreateDatabaseMetadataProvider(this.Properties.Container, this.SourceControlModel.Link.GetConnection(),this.SourceControlModel.Link.Database);
                case DataSourceType.SourceFolder:
                    // A script folder still needs server information from the database connection
                    // to parse its scripts.
                    return ComparisonUtils.CreateScriptFolderMetadataProvider(this.Properties.Container, this.SourceControlModel.Link.SourceFolderPath, this.SourceControlModel.Link.GetConnection().ServerInformation, this.SourceControlModel.Link.Database);
                default:
                    throw new ArgumentException();
            }
        }
    }
}
