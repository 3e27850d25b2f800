using System;
using System.Collections.Generic;
using System.Threading;
using Devart.SytaTor.Compare;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
    /// <summary>
    /// Represents the algorithm item implementation responsible for building dependencies.
    /// </summary>
    /// <seealso cref="Devart.SytaTor.SourceControl.AlgorithmItem" />
    [Serializable]
    internal class BuildDependenciesAlgorithmItem : AlgorithmItem
    {
        /// <summary>
        /// Gets or sets the data source type.
        /// </summary>
        /// <value>
        /// The data source type.
        /// </value>
        public DataSourceType SourceType { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BuildDependenciesAlgorithmItem"/> class.
        /// </summary>
        /// <param name="sourceControlModel">The source control model.</param>
        /// <param name="properties">The source control properties.</param>
        public BuildDependenciesAlgorithmItem(SourceControlModel sourceControlModel, SourceControlProperties properties)
            : base(sourceControlModel, properties)
        {
        }

        /// <summary>
        /// Executes the algorithm item and build dependencies.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        protected override void ExecuteInternal(CancellationToken cancellationToken)
        {
            // Each source type writes its own slot on the model, so building one map never
            // replaces another. Only the database source passes true, so only the database map
            // includes triggers.
            switch (this.SourceType)
            {
                case DataSourceType.SourceFolder:
                    this.SourceControlModel.SourceFolderDependencies = this.BuildDependencies(this.Properties.Container.Resolve<IDependencyBuilder>("Folder"), this.Properties.SourceFolderRepository.DbObjects, false);
                    break;
                case DataSourceType.Database:
                    this.SourceControlModel.DatabaseDependencies = this.BuildDependencies(this.Properties.Container.Resolve<IDependencyBuilder>("Database"), this.Properties.DatabaseRepository.DbObjects, true);
                    break;
                case DataSourceType.DatabaseFolder:
                    this.SourceControlModel.DatabaseFolderDependencies = this.BuildDependencies(this.Properties.Container.Resolve<IDependencyBuilder>("Folder"), this.Properties.DatabaseFolderRepository.DbObjects, false);
                    break;
                default:
                    // A source type with no matching case stops the step here rather than leaving
                    // a dependency map unset.
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Builds the dependencies.
        /// </summary>
        /// <param name="dependencyBuilder">The dependency builder.</param>
        /// <param name="dbObjects">The database objects.</param>
        /// <param name="includeTriggers">if set to <c>true</c> [include triggers].</param>
        /// <returns></returns>
        private IDictionary<IDbObject, IList<DependencyInfo>> BuildDependencies(IDependencyBuilder dependencyBuilder, IEnumerable<IDbObject> dbObjects, bool includeTriggers)
        {
            // The link must give a connection; a null one fails at the guard before anything is
            // opened.
            var connection = this.SourceControlModel.Link.GetConnection();
            Guard.ArgumentNotNull(connection, "connection");

            // The connection is opened even for folder sources, because its server information is
            // passed to the builder in both cases.
            connection.Open();

            // Triggers are read through the live connection, so the connection is passed only when
            // triggers are included. The link's single database is the only database given to the
            // builder.
            dependencyBuilder.Initialize(new[] { this.SourceControlModel.Link.Database }, this.GroupObjectsByType(dbObjects), includeTriggers ? connection : null, connection.ServerInformation, null, this.SourceControlModel.Options.SchemaComparisonOptions);
            return dependencyBuilder.BuildDependencies();
        }

        /// <summary>
        /// Groups the objects by Type.
        /// </summary>
        /// <param name="objects">The objects.</param>
        /// <returns></returns>
        private IDictionary<string, IList<IDbObject>> GroupObjectsByType(IEnumerable<IDbObject> objects)
        {
            // Objects are keyed by their ObjectType string. An empty input gives an empty
            // dictionary, and objects keep their input order within each type's list.
            var objectsGroupedByType = new Dictionary<string, IList<IDbObject>>();
            foreach (var dbObject in objects)
            {
                IList<IDbObject> objectsList = null;
                if (objectsGroupedByType.ContainsKey(dbObject.ObjectType))
                {
                    objectsList = objectsGroupedByType[dbObject.ObjectType];
                }
                else
                {
                    // The new list is assigned and added in one expression, so the Add below
                    // always writes to the list stored under that type.
                    objectsGroupedByType.Add(dbObject.ObjectType, objectsList = new List<IDbObject>());
                }
                objectsList.Add(dbObject);
            }
            return objectsGroupedByType;
        }
    }
}
