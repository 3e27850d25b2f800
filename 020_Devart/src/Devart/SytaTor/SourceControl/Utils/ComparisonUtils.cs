/*
 * Builds metadata providers for the comparison engine and matches comparison objects by identity.
 * Each Create method resolves a provider interface from the container held by IComparisonService,
 * not from the passed container itself. It then fills in connection, folder, repository or server
 * details and sets the schema name from the database name. The matching helpers identify an object
 * by its Source side, or by its Target side when Source is null. Two objects count as the same
 * when name and schema match case-insensitively and the object type is equal.
 * FilterComparisonResult uses that matching to narrow a result to the checked objects.
 */
using System.Collections.Generic;
using Devart.SytaTor.Comparison.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.Compare;
using Devart.SytaTor.VersionControl;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl.Utils
{
	internal static class ComparisonUtils
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static IDbObjectsMetadataProvider CreateDbObjectMetadataProvider(IIocContainer container, SourceControlModel sourceControlModel)
		{
			// Resolution goes through the comparison service's own container, so the provider must
			// be registered there.
			IDbObjectsMetadataProvider dbObjectsModel = container.Resolve<IComparisonService>().Container.Resolve<IDbObjectsMetadataProvider>();
			// Starts the provider with a new, empty object map keyed by string.
			dbObjectsModel.Objects = new Dictionary<string, IList<IDbObject>>();
			// Server information is taken from the link's connection, so the link must be able to
			// supply one at this point.
			dbObjectsModel.SetServerInformation(sourceControlModel.Link.GetConnection().ServerInformation);
			((IMetadataProvider)dbObjectsModel).SchemaName = sourceControlModel.Link.Database;

			return dbObjectsModel;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static IScriptFolderMetadataProvider CreateScriptFolderMetadataProvider(IIocContainer container, string folderPath, IServerInformation serverInformation, string database)
		{
			IScriptFolderMetadataProvider scriptFolderModel = container.Resolve<IComparisonService>().Container.Resolve<IScriptFolderMetadataProvider>();
			scriptFolderModel.FolderPath = folderPath;
			scriptFolderModel.SetServerInformation(serverInformation);
			((IMetadataProvider)scriptFolderModel).SchemaName = database;

			return scriptFolderModel;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static IDatabaseMetadataProvider CreateDatabaseMetadataProvider(IIocContainer container, IDataConnectionSupport connection, string database)
		{
			IDatabaseMetadataProvider databaseModel = container.Resolve<IComparisonService>().Container.Resolve<IDatabaseMetadataProvider>();
			databaseModel.ConnectionSupport = connection;
			((IMetadataProvider)databaseModel).SchemaName = database;

			return databaseModel;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ISourceControlMetadataProvider CreateSourceControlMetadataProvider(IIocContainer container, IRepositoryInfo repositoryInfo, string revisionId, string collation, IServerInformation serverInformation)
		{
			// The same resolved instance is configured through both ISourceControlMetadataProvider
			// and IScriptFolderMetadataProvider, so it has to implement both or the casts throw.
			ISourceControlMetadataProvider sourceControlModel = container.Resolve<IComparisonService>().Container.Resolve<ISourceControlMetadataProvider>();
			((IScriptFolderMetadataProvider)sourceControlModel).SetServerInformation(serverInformation);
			sourceControlModel.RepositoryInfo = repositoryInfo;
			sourceControlModel.RevisionId = revisionId;
			// ServerVersion is copied from serverInformation, so serverInformation must not be
			// null.
			sourceControlModel.ServerVersion = serverInformation.ServerVersion;
			((IScriptFolderMetadataProvider)sourceControlModel).Collation = collation;

			return sourceControlModel;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void FilterComparisonResult(IComparisonResult comparisonResult, IEnumerable<ComparisonObject> checkedObjects)
		{
			// Nothing changes when either input is null or the result is empty. A null
			// checkedObjects therefore leaves every object's flags as they were instead of
			// excluding all of them.
			if (checkedObjects == null || comparisonResult == null || comparisonResult.ComparisonObjects.Count == 0)
				return;

			foreach (IComparisonObject obj in comparisonResult.ComparisonObjects)
			{
				bool isChecked = FindTheSameNameComparisonObject(obj, checkedObjects) != null;
				// The &= can only clear IncludeInScript: unchecked objects drop out of the script,
				// and checked ones keep their current flag. The dependency flag is then set for
				// checked objects that are not in the script, and is never cleared. For example,
				// IncludeInScript false and checked gives IncludedAsDependency true.
				// IncludeInScript true and unchecked becomes false and leaves the dependency flag
				// unchanged.
				obj.IncludeInScript &= isChecked;
				((ISchemaComparisonObject)obj).IncludedAsDependency |= !obj.IncludeInScript && isChecked;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ComparisonObject FindTheSameNameComparisonObject(IComparisonObject comparisonObject, IEnumerable<ComparisonObject> comparisonObjects)
		{
			// Lists use the indexed search, and any other sequence is scanned with FirstOrDefault.
			// Both return the first match or null.
			IList<ComparisonObject> comparisonObjectsList = comparisonObjects as IList<ComparisonObject>;
			if (comparisonObjectsList != null)
			{
				int index = IndexOfTheSameNameComparisonObject(comparisonObject, comparisonObjectsList);
				return index != -1 ? comparisonObjectsList[index] : null;
			}
			IDbObject dbObject = (comparisonObject.Source ?? comparisonObject.Target);
			return comparisonObjects.FirstOrDefault(tempComparisonObject => IsTheSameNameComparisonObject(dbObject, tempComparisonObject.Source ?? tempComparisonObject.Target));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int IndexOfTheSameNameComparisonObject(IComparisonObject comparisonObject, IList<ComparisonObject> comparisonObjects)
		{
			// Identity comes from Source, falling back to Target for objects that exist only on
			// the target side.
			IDbObject dbObject = (comparisonObject.Source ?? comparisonObject.Target);

			for (int i = 0; i < comparisonObjects.Count; i++)
			{
				ComparisonObject tempComparisonObject = comparisonObjects[i];
				IDbObject tempDbObject = (tempComparisonObject.Source ?? tempComparisonObject.Target);
				if (IsTheSameNameComparisonObject(dbObject, tempDbObject))
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Same search over IComparisonObject lists. A separate overload is needed because
		/// IList&lt;T&gt; is not covariant, so an IList&lt;ComparisonObject&gt; cannot be passed as
		/// an IList&lt;IComparisonObject&gt;.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int IndexOfTheSameNameComparisonObject(IComparisonObject comparisonObject, IList<IComparisonObject> comparisonObjects)
		{
			IDbObject dbObject = comparisonObject.Source ?? comparisonObject.Target;

			for (int i = 0; i < comparisonObjects.Count; i++)
			{
				IComparisonObject tempComparisonObject = comparisonObjects[i];
				IDbObject tempDbObject = (tempComparisonObject.Source ?? tempComparisonObject.Target);
				if (IsTheSameNameComparisonObject(dbObject, tempDbObject))
				{
					return i;
				}
			}

			return -1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsTheSameNameComparisonObject(IDbObject a, IDbObject b)
		{
			// Name and schema use a culture-sensitive, case-insensitive compare, so "dbo.Orders"
			// and "DBO.orders" match. ObjectType must also be equal, so a table and a view with
			// the same name do not match.
			return string.Compare(a.Name, b.Name, true) == 0 &&
				   string.Compare(a.SchemaName, b.SchemaName, true) == 0 &&
				   a.ObjectType == b.ObjectType;
		}
	}
}
