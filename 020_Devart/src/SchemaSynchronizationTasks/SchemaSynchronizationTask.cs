/*
 * Synchronizes a database schema as a task, given a comparison result and the source and target
 * sides. The constructor resolves the direct and script-folder synchronization strategies by name.
 * InitializeSchemaSynchronization builds a synchronization and initializes it with the comparison
 * result, the context's comparison options, a database-objects metadata provider and a provider
 * for the source side from step; it then picks the strategy and dependencies from the source mode.
 * Execute runs FetchChanges. GetRevsionItemList turns a map of keys to numeric change codes into
 * revision items.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Devart.SytaTor;
using Devart.SytaTor.Compare;
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using App.Services;
using App.Tasks;
using MetadataFactories;

namespace SchemaSynchronizationTasks
{
    internal partial class SchemaSynchronizationTask : TaskBase
    {
        /// <summary>
        /// Created by InitializeSchemaSynchronization rather than the constructor, so it is null
        /// before that call.
        /// </summary>
        private ISchemaSynchronization schemaSynchronization;

        /// <summary>
        /// Used when the source mode is Database.
        /// </summary>
        private ISchemaSynchronizationStrategy globalStrategy;

        /// <summary>
        /// Used when the source mode is ScriptsFolder or SourceControl.
        /// </summary>
        private ISchemaSynchronizationStrategy folderStrategy;

        /// <summary>
        /// Chooses both the metadata provider in step and the strategy; only Database,
        /// ScriptsFolder and SourceControl are accepted, and others throw ArgumentException.
        /// </summary>
        private ComparisonSide _sourceLocation;

        private ComparisonSide _targetLocation;

        private IComparisonResult comparisonResult;

        private IList<IRevisionItem> list;



        [MethodImpl(MethodImplOptions.NoInlining)]
        public SchemaSynchronizationTask(TaskContext context, ServiceContext services) : base(context, services)
        {
            globalStrategy = services.GetContainer().Resolve<IComparisonService>().Container.Resolve<ISchemaSynchronizationStrategy>("DirectSynchronizationStrategy");
            folderStrategy = services.GetContainer().Resolve<IComparisonService>().Container.Resolve<ISchemaSynchronizationStrategy>("ScriptFolderSynchronizationStrategy");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public ComparisonSide GetSourceMode()
        {
            return _sourceLocation;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetSourceMode(ComparisonSide value)
        {
            _sourceLocation = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public ComparisonSide GetTargetMode()
        {
            return _targetLocation;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetTargetMode(ComparisonSide value)
        {
            _targetLocation = value;
        }

        public IComparisonResult ComparisonResult
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return comparisonResult;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                comparisonResult = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public IList<IRevisionItem> GetRevisionItems()
        {
            return list;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetRevisionItems(IList<IRevisionItem> value)
        {
            list = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Execute(CancellationToken cancellationToken)
        {
            FetchChanges(cancellationToken);
        }

        /// <summary>
        /// ComparisonResult and both modes are read here, so they should be set first. Step runs
        /// before the switch, so an unsupported source mode throws from step before a strategy is
        /// chosen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeSchemaSynchronization()
        {
            schemaSynchronization = GetScope().GetContainer().Resolve<IComparisonService>().Container.Resolve<ISchemaSynchronization>();
            IDbObjectsMetadataProvider source = MetadataProviderFactory.CreateDbObjectsMetadataProvider(GetScope().GetContainer(), GetContext());
            ((IStorageSynchronization)schemaSynchronization).Initialize(ComparisonResult, GetContext().Options.SchemaComparisonOptions, 
				source, step(GetSourceMode()));
            switch (GetSourceMode())
            {
                case ComparisonSide.Database:
                    schemaSynchronization.SynchronizationStrategy = globalStrategy;
                    // When the target is SourceControl, the source dependencies come from the
                    // content; otherwise they come from the comparison. Folder source modes leave
                    // both dependency sets unchanged here.
                    schemaSynchronization.SourceDependencies = GetTargetMode() == ComparisonSide.SourceControl ? 
						GetContext().GetContentDependencies() : GetContext().GetCompareDependencies();

                    schemaSynchronization.TargetDependencies = GetContext().GetMetadataDependencies();
                    return;
                case ComparisonSide.ScriptsFolder:
                case ComparisonSide.SourceControl:
                    schemaSynchronization.SynchronizationStrategy = folderStrategy;
                    return;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Builds the provider for one side. Database reads the target's live connection.
        /// SourceControl reads the target's SourceFolderPath and ScriptsFolder reads the options'
        /// DatabaseFolderPath, both built with that connection's server information and the target
        /// database.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IMetadataProvider step(ComparisonSide side)
        {
            switch (side)
            {
                case ComparisonSide.Database:
                    return MetadataProviderFactory.CreateDatabaseMetadataProvider(GetScope().GetContainer(), GetContext().GetTarget().GetConnection(),
						GetContext().GetTarget().Database);
                case ComparisonSide.SourceControl:
                    return MetadataProviderFactory.CreateScriptFolderMetadataProvider(GetScope().GetContainer(), 
						GetContext().GetTarget().SourceFolderPath, GetContext().GetTarget().GetConnection().ServerInformation,
						GetContext().GetTarget().Database);
                case ComparisonSide.ScriptsFolder:
                    return MetadataProviderFactory.CreateScriptFolderMetadataProvider(GetScope().GetContainer(),
						GetContext().Options.DatabaseFolderPath, GetContext().GetTarget().GetConnection().ServerInformation, 
						GetContext().GetTarget().Database);
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Creates one DbObject revision item per entry, in the dictionary's enumeration order,
        /// passing the key as the fourth argument and the value as the change code; for example
        /// {"t": 3} gives one Delete item. A code outside 1 to 3 throws, and no list is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<IRevisionItem> GetRevsionItemList(IDictionary<string, int> fileActions, CancellationToken cancellationToken)
        {
            List<IRevisionItem> list = new List<IRevisionItem>();
            foreach (KeyValuePair<string, int> current in fileActions)
            {
				list.Add(VersionControlUtils.CreateRevisionItem(RevisionItemType.DbObject, GetChangeType(current.Value), 
					string.Empty, current.Key, null));
            }
			return list;
        }

        /// <summary>
        /// Maps 1, 2 and 3 to Add, Modify and Delete; any other code, such as 0 or 4, throws
        /// NotImplementedException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ChangeType GetChangeType(int i)
        {
            switch (i)
            {
                case 1:
                    return ChangeType.Add;
                case 2:
                    return ChangeType.Modify;
                case 3:
                    return ChangeType.Delete;
                default:
                    throw new NotImplementedException();
            }
        }


    }
}
