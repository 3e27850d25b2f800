/*
 * Loads the databases of a transfer's source and target servers on a background worker and hands a
 * merged list to the page. UpdateDatabasesList starts the worker. The worker reads the source
 * server's databases, attaches any matching entry from the transfer's Databases by name, then
 * reads the target server and attaches a Target record to each source entry with the same name.
 * When it finishes, the page stops waiting and either shows the error or fills its grid.
 * SelectDatabaseInfo turns the source and target records into a status text and a CanOperate flag.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Devart.SytaTor.Utils;
using Devart.Shell.Controls;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.DbObjects.SqlServer;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
	internal class SelectDatabasesPageController
    {
        /// <summary>
        /// Column names read from the result of GetDatabaseShortInfoQuery on both servers; each is
        /// looked up by ordinal per row.
        /// </summary>
        private const string NameColumn = "name";
        private const string UserAccessColumn = "user_access";
        private const string StateDescColumn = "state_desc";
        private const string IsSystemColumn = "isSystem";

        private readonly SelectDatabasesPage _page;
        /// <summary>
        /// One worker is reused for every refresh, so only one load can run at a time.
        /// </summary>
        private readonly BackgroundWorker _getDatabaseBgWorker;

        public SelectDatabasesPageController(SelectDatabasesPage thePage)
        {
            _page = thePage;

            _getDatabaseBgWorker = new BackgroundWorker();
            _getDatabaseBgWorker.DoWork += getDatabaseBgWorker_DoWork;
            _getDatabaseBgWorker.RunWorkerCompleted += getDatabaseBgWorker_RunWorkerCompleted;
        }

        public void UpdateDatabasesList(TransferDatabasesInfo info)
        {
            // A call made while a load is running is dropped, not queued, so the info passed in
            // that call is never used.
            if (_getDatabaseBgWorker.IsBusy)
                return;
            _page.BeginWaiting();
            _getDatabaseBgWorker.RunWorkerAsync(info);
        }

        private void getDatabaseBgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Waiting ends before the error check, so the page leaves its waiting state whether
            // the load failed or succeeded.
            _page.EndWaiting();
            if (e.Error != null)
            {
                Devart.Shell.ServiceManager.Messages.ShowError(_page, e.Error);
                return;
            }
            _page.FillGrid((List<SelectDatabaseInfo>)e.Result);
        }

        /// <summary>
        /// Runs on the worker thread and reads the source server before the target, because target
        /// rows can only attach to entries the source pass created.
        /// </summary>
        private void getDatabaseBgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            TransferDatabasesInfo transferInfo = (TransferDatabasesInfo)e.Argument;
            List<SelectDatabaseInfo> result = new List<SelectDatabaseInfo>();

            int index = 0;
            QueryHelper.ExecuteReader(transferInfo.SourceConnection,
                SqlMetadataSql.GetDatabaseShortInfoQuery(transferInfo.SourceConnection.ServerInformation),
                (reader) =>
                    {
                        while (reader.Read())
                        {
                            SelectDatabaseInfo info = new SelectDatabaseInfo();
                            info.Source = new DbInfo
                            {
                                Name = reader.GetString(reader.GetOrdinal(NameColumn)),
                                IsSystem = reader.GetBoolean(reader.GetOrdinal(IsSystemColumn)),
                                IsSingleUser = reader.GetInt32(reader.GetOrdinal(UserAccessColumn)) == 1,
                                State = reader.GetString(reader.GetOrdinal(StateDescColumn)),
                            };

                            // Takes the first transfer entry whose DatabaseName equals the source
                            // name exactly; with no match, OperationInfo stays null.
                            index = transferInfo.Databases.FindIndex(nfo =>
                                {
                                    if (nfo.DatabaseName == info.Source.Name) return true;
                                    return false;
                                });
                            if (index != -1)
                                info.OperationInfo = transferInfo.Databases[index];

                            result.Add(info);
                        }
                    });

            // Must be reset here: the source pass can leave -1, and FindIndex with a start of -1
            // would throw.
            index = 0;
            QueryHelper.ExecuteReader(transferInfo.TargetConnection,
                SqlMetadataSql.GetDatabaseShortInfoQuery(transferInfo.TargetConnection.ServerInformation),
                (reader) =>
                    {
                        while (reader.Read())
                        {
                            string name = reader.GetString(reader.GetOrdinal(NameColumn));
                            // Searches only from the current index onward, so matching relies on
                            // both servers returning names in the same order. For example, after a
                            // match at 3 the next target name is searched from 4.
                            index = result.FindIndex(index, nfo =>
                                {
                                    if (nfo.Source.Name == name) return true;
                                    return false;
                                });
                            if (index != -1)
                            {
                                result[index].Target = new DbInfo
                                {
                                    Name = name,
                                    IsSystem = reader.GetBoolean(reader.GetOrdinal(IsSystemColumn)),
                                    IsSingleUser = reader.GetInt32(reader.GetOrdinal(UserAccessColumn)) == 1,
                                    State = reader.GetString(reader.GetOrdinal(StateDescColumn)),
                                };
                            }
                            // After a match this moves the start past the matched entry. After a
                            // miss FindIndex gave -1, so this resets it to 0 and the next search
                            // starts from the beginning again.
                            index++;
                        }
                    });

            e.Result = result;
        }

        internal class SelectDatabaseInfo
        {
            private const string OnlineState = "ONLINE";
            public DbInfo Source { get; set; }

            public DbInfo Target { get; set; }

            public DatabaseOperationInfo OperationInfo { get; set; }

            /// <summary>
            /// A system source returns only the system text. Otherwise a single-user text, or else
            /// a state text for a non-ONLINE source, is followed by the target part. For example, a
            /// source in OFFLINE state with an ONLINE target gives the state text and then the
            /// already-exists text.
            /// </summary>
            public string StatusMessage
            {
                get
                {
                    StringBuilder bld = new StringBuilder();
                    if (Source.IsSystem)
                    {
                        bld.Append(MsSqlSR.SystemDatabaseText);
                        return bld.ToString();
                    }

                    if (Source.IsSingleUser)
                        bld.Append(MsSqlSR.SingleUserDatabaseText);
                    else if (Source.State != OnlineState)
                        bld.AppendFormat(MsSqlSR.StateDatabaseFormatText, Source.State);
                    if (Target == null)
                    {
                        // OK is shown only when there is no target and the source added nothing.
                        if (bld.Length == 0)
                            bld.Append(SR.OkText);
                    }
                    else
                    {
                        bld.Append(MsSqlSR.DatabaseAlreadyExistsText);
                        if (Target.State != OnlineState)
                            bld.AppendFormat(MsSqlSR.StateTargetDatabaseFormatText, Target.State);
                    }

                    return bld.ToString();
                }
            }

            /// <summary>
            /// Both sides must be non-system, multi-user, exactly "ONLINE" and not marked for
            /// replication. When no target exists, only the source is checked.
            /// </summary>
            public bool CanOperate
            {
                get
                {
                    bool sourceCanOperate = !Source.IsSingleUser && !Source.IsSystem && Source.State == OnlineState &&
                               !Source.IsMarkedForReplication;
                    if (Target != null)
                    {
                        bool targetCanOperate = !Target.IsSingleUser && !Target.IsSystem && Target.State == OnlineState &&
                                    !Target.IsMarkedForReplication;

                        return sourceCanOperate && targetCanOperate;
                    }
                    return sourceCanOperate;
                }
            }
        }

        /// <summary>
        /// State is compared case-sensitively against "ONLINE" by SelectDatabaseInfo.
        /// </summary>
        internal class DbInfo
        {
            public string Name { get; set; }

            public string State { get; set; }

            public bool IsSystem { get; set; }

            public bool IsSingleUser { get; set; }

            public bool IsMarkedForReplication { get; set; }
        }
    }
}
