/*
 * Builds the metadata providers that serve as comparison sides, and narrows a comparison result to
 * the objects the user checked. Each Create method resolves its provider from the container
 * exposed by the resolved IComparisonService, then sets server information, schema name and
 * settings specific to that source before returning it. The matching helpers key a database object
 * on its Source, or on its Target when Source is null. Two objects count as the same when name and
 * schema name match ignoring case and their object types are equal.
 */
using System.Collections.Generic;
using Devart.SytaTor.Comparison.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace MetadataFactories
{
    using Devart.SytaTor.Compare;
    using Devart.SytaTor;
    using Devart.Shell;
    using ComparisonStates;
    using TaskContexts;

    internal static class MetadataProviderFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IDbObjectsMetadataProvider CreateDbObjectsMetadataProvider(IIocContainer services, TaskContext localStorePools)
        {
            // The provider is given a new empty Objects dictionary, so objects held by the
            // resolved instance are dropped. Server information and schema name both come from the
            // connection held by the task context.
            IDbObjectsMetadataProvider databaseObjectsProvider = services.Resolve<IComparisonService>().Container.Resolve<IDbObjectsMetadataProvider>();

            databaseObjectsProvider.Objects = new Dictionary<string, IList<IDbObject>>();
            databaseObjectsProvider.SetServerInformation(localStorePools.GetConnection().GetConnectionSupport().ServerInformation);
            databaseObjectsProvider.SchemaName = localStorePools.GetConnection().Database;

            return databaseObjectsProvider;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IScriptFolderMetadataProvider CreateScriptFolderMetadataProvider(IIocContainer services, string scriptsRepository, IServerInformation serverInfo, string schemaName)
        {
            IScriptFolderMetadataProvider localVCDatabaseObjects = services.Resolve<IComparisonService>().Container.Resolve<IScriptFolderMetadataProvider>();
            localVCDatabaseObjects.FolderPath = scriptsRepository;
            localVCDatabaseObjects.SetServerInformation(serverInfo);
            localVCDatabaseObjects.SchemaName = schemaName;
            return localVCDatabaseObjects;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IDatabaseMetadataProvider CreateDatabaseMetadataProvider(IIocContainer services, IDataConnectionSupport target, string schemaName)
        {
            // Only the connection support and the schema name are set here; this method does not
            // assign server information.
            IDatabaseMetadataProvider databaseObjectsProvider = services.Resolve<IComparisonService>().Container.Resolve<IDatabaseMetadataProvider>();
            databaseObjectsProvider.ConnectionSupport = target;
            databaseObjectsProvider.SchemaName = schemaName;
            return databaseObjectsProvider;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ISourceControlMetadataProvider CreateSourceControlMetadataProvider(IIocContainer services, Devart.SytaTor.VersionControl.IRepositoryInfo repositoryInfo, string revisionId, string collation, IServerInformation serverInformation)
        {
            ISourceControlMetadataProvider vcObjectsProvider = services.Resolve<IComparisonService>().Container.Resolve<ISourceControlMetadataProvider>();

            vcObjectsProvider.SetServerInformation(serverInformation);
            vcObjectsProvider.RepositoryInfo = repositoryInfo;
            vcObjectsProvider.RevisionId = revisionId;
            // ServerVersion is read from serverInformation as well as being passed to
            // SetServerInformation, so serverInformation must not be null.
            vcObjectsProvider.ServerVersion = serverInformation.ServerVersion;
            vcObjectsProvider.Collation = collation;

            return vcObjectsProvider;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FilterComparisonResult(IComparisonResult comparisonResult, IEnumerable<ComparisonPair> checkedObjects)
        {
            // A null checked list, a null result or an empty result leaves every flag as it was
            // rather than clearing them.
            if (checkedObjects == null || comparisonResult == null || comparisonResult.ComparisonObjects.Count == 0)
                return;

            foreach (IComparisonObject comparisonObject in comparisonResult.ComparisonObjects)
            {
                bool isChecked = FindMatchingComparisonItem(comparisonObject, checkedObjects) != null;
                // IncludeInScript can only be cleared here, never set. Example: an excluded but
                // checked object keeps IncludeInScript false and gets IncludedAsDependency set to
                // true. An included and checked object stays included, with its dependency flag
                // unchanged. An unchecked object is excluded and its dependency flag is left
                // alone. The cast on the next line needs every comparison object to implement
                // ISchemaComparisonObject. Each lookup is a linear scan, so the cost grows with
                // both list sizes.
                comparisonObject.IncludeInScript &= isChecked;
                ((ISchemaComparisonObject)comparisonObject).IncludedAsDependency |= !comparisonObject.IncludeInScript & isChecked;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ComparisonPair FindMatchingComparisonItem(IComparisonObject comparisonObject, IEnumerable<ComparisonPair> comparisonObjects)
        {
            // An IList takes the index-based search, and any other sequence is scanned with
            // FirstOrDefault. Both paths return the first match, or null when nothing matches.
            IList<ComparisonPair> list = comparisonObjects as IList<ComparisonPair>;

            if (list != null)
            {
                int index = FindIndexOfMatchingItem(comparisonObject, list);
                return index == -1 ? null : list[index];
            }

            // At least one of Source and Target must be set, because IsSameObject reads properties
            // of the object chosen here.
            IDbObject dbObject = comparisonObject.Source ?? comparisonObject.Target;
            return comparisonObjects.FirstOrDefault(tempComparisonObject =>
                {
                    IDbObject tempObject = tempComparisonObject.GetSource() ?? tempComparisonObject.GetTarget();
                    return IsSameObject(dbObject, tempObject);
                });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int FindIndexOfMatchingItem(IComparisonObject comparisonObject, IList<ComparisonPair> comparisonObjects)
        {
            IDbObject dbObject = comparisonObject.Source ?? comparisonObject.Target;
            // A linear scan that returns the first matching position, or -1 when nothing matches
            // or the list is empty.
            for (int index = 0; index < comparisonObjects.Count; index++)
            {
                ComparisonPair tempObject = comparisonObjects[index];
                IDbObject dbObject2 = tempObject.GetSource() ?? tempObject.GetTarget();
                if (IsSameObject(dbObject, dbObject2))
                    return index;
            }

            return -1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int FindIndexOfMatchingObject(IComparisonObject comparisonObject, IList<IComparisonObject> comparisonObjects)
        {
            // The same search as FindIndexOfMatchingItem, except that the candidates expose Source
            // and Target as properties instead of through GetSource and GetTarget.
            IDbObject dbObject = comparisonObject.Source ?? comparisonObject.Target;
            for (int index = 0; index < comparisonObjects.Count; index++)
            {
                IComparisonObject tempObject = comparisonObjects[index];
                IDbObject dbObject2 = tempObject.Source ?? tempObject.Target;
                if (IsSameObject(dbObject, dbObject2))
                    return index;
            }

            return -1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsSameObject(IDbObject dbObject, IDbObject dbObject2)
        {
            // Name and SchemaName are compared ignoring case under the current culture, while
            // ObjectType must be exactly equal. For example, "Orders" and "ORDERS" in schema "dbo"
            // match when they have the same type.
            return string.Compare(dbObject.Name, dbObject2.Name, true) == 0 && string.Compare(dbObject.SchemaName, dbObject2.SchemaName, true) == 0 && dbObject.ObjectType == dbObject2.ObjectType;
        }
    }
}
