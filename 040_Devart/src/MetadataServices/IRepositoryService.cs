/*
 * Declares an asynchronous service that loads database metadata through a connection context,
 * covering databases, schemas and child objects. It also runs scripts that install or uninstall
 * the test framework or apply to a database or class, reporting through a progress sink and
 * returning a result. Listeners learn of updates and of removed sub-repositories through its two
 * events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DatabaseModels;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.SytaTor.TestSupport.SqlServer;

namespace MetadataServices
{
    /// <summary>
    /// The Guid attribute gives the interface a fixed identifier.
    /// </summary>
    [Guid("539D7027-F605-4F8E-BC8E-05B5B0EC4991")]
    internal interface IRepositoryService
    {
        Task<IList<IDbObjectModel>> LoadDatabases(IDataConnectionSupport context, bool includeTSQLtInfo);
        Task<TestDatabaseModel> LoadDatabase(IDataConnectionSupport context, string database);
        Task<IList<IDbObjectModel>> LoadSchemas(IDataConnectionSupport context, string database);
        Task<IList<IDbObjectModel>> LoadChildObjects(IDataConnectionSupport context, string database, string schema);
        Task<IList<IDbObjectModel>> LoadChildObjects(IDataConnectionSupport context, string database);
        Task<RepositoryResult> ExecuteScript(IDataConnectionSupport context, string database, IProgress progress);
        Task<RepositoryResult> InstallTestFramework(IDataConnectionSupport context, string database, IProgress progress);
        Task<RepositoryResult> UninstallTestFramework(IDataConnectionSupport context, string database, IProgress progress);
        Task<RepositoryResult> ExecuteScriptForDatabase(IDataConnectionSupport context, string database, string @class, IProgress progress);
        /// <summary>
        /// Builds a test object for the given table and returns it inside the result.
        /// </summary>
        Task<RepositoryResult<IDbObjectModel>> CreateTestObject(IDataConnectionSupport context, string database, string schema, string table, IProgress progress);
        Task<bool> HasTestFramework(IDbObjectModel test);
        event Action<IUpdateResult> Updated;
        event Action<IDataConnectionSupport> SubRepositoryRemoved;
    }
}
