/*
 * Declares enums for service action results, database file types and copy-or-move mode. Also
 * declares interfaces for an attach-database view, refreshable and checkable controls, and
 * controls that load data and generate a script.
 */
namespace sytaTor.SqlServer.DatabaseManagement.RestoreDatabase
{
    using System.Collections.Generic;
    using System.Data;
    using Devart.SytaTor;
    using Devart.SytaTor.SqlServer.AttachDatabase;
    using Devart.SytaTor.SqlServer.DatabaseManagement;

    /// <summary>
    /// Values are set explicitly and skip some numbers, so any cast to or from int depends on these
    /// exact values.
    /// </summary>
    internal enum ServiceActionResult
    {
        Failed = 0,
        Succeeded = 1,
        Canceled = 3,
        Unknown = 5,
        Started = 6,
        StartFailed = 7,
        NotDetected = 8,
    }

    internal enum DatabaseFileType
    {
        Unknown = 0,
        LogFile = 1,
        DataFile = 2,
        FullTextCatalog = 3,
        FileStream = 4,
    }

    internal enum FileOperationMode
    {
        Copy = 0,
        Move = 1,
    }

    internal interface IAttachDatabaseView
    {
        System.Windows.Forms.Control View { get; }

        void AddDatabaseInfo();

        void ChangeFileLocation(DatabaseFileInfo fileInfo);

        void CheckDatabase(AttachDatabaseInfo databaseInfo);

        void CheckFileLocation(DatabaseFileInfo fileInfo);

        /// <summary>
        /// Overload that checks the locations of a whole list of files.
        /// </summary>
        void CheckFileLocation(List<DatabaseFileInfo> files);

        void FireModifiedEvent();
    }

    internal interface IRefreshableControl : IManagementControl
    {
        void RefreshData();
    }

    internal interface ICheckable
    {
        bool Checked { get; set; }
    }

    internal interface IScriptSource : IManagementControl
    {
        IDataConnectionSupport ConnectionSupport { get; }

        string GenerateScript(IServerInformation serverInformation);

        /// <summary>
        /// Fills the control from a data reader, given the server information.
        /// </summary>
        void LoadData(IDataReader reader, IServerInformation serverInformation);
    }
}
