using Devart.SytaTor.SqlServer;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Wizards;
using System;
using System.Data;
using System.Text;

namespace Devart.SytaTor.Wizards.SqlServer
{
    internal class SqlWizardFactory : WizardFactory
    {
        public SqlWizardFactory(IIocContainer container)
            : base(container)
        {
        }

        public override IWizard CreateWizard(string wizardType)
        {
            switch (wizardType)
            {
                case "ExecuteScriptWizard":
                    return new SqlExecuteScriptWizard
                    {
                        DatabaseCaption = MsSqlRes.SqlDataConnectionEditor_lbDatabase_Text
                    };
                case "DataExportWizard":
                    {
                        IWizard wizard = base.CreateWizard(wizardType);
                        // Row count provider for data export: a DataTable is counted in memory and
                        // a table is counted from server metadata; anything else gives null.
                        wizard.SetProperty("GetTotalRowsCountFunction", new Func<object, long?>(delegate (object obj)
                        {
                            DataTable dataTable = obj as DataTable;
                            if (dataTable != null)
                            {
                                return new long?((long)dataTable.Rows.Count);
                            }
                            IDbTable dbTable = obj as IDbTable;
                            if (dbTable == null)
                            {
                                return null;
                            }
                            IDataConnectionSupport connectionSupport = dbTable.ConnectionSupport;
                            // Servers before version 9000000 read sysindexes; newer ones read
                            // sys.partitions. Index id below 2 covers the heap or the clustered
                            // index only.
                            StringBuilder stringBuilder = new StringBuilder().Append((connectionSupport.ServerInformation.ServerVersionNumber < 9000000) ? "SELECT\r\n  rowcnt\r\nFROM\r\n  sysindexes AS si WITH(NOLOCK)\r\nWHERE\r\n  indid < 2\r\n  and si.id = " : "SELECT\r\n  spa.rows\r\nFROM\r\n  sys.partitions AS spa WITH(NOLOCK)\r\nWHERE\r\n  spa.index_id < 2\r\n  AND spa.object_id = ").Append(dbTable.ObjectId);
                            long? result = null;
                            QueryHelper.ExecuteReader(connectionSupport, stringBuilder.ToString(), null, delegate (IDataReader reader)
                            {
                                while (reader.Read())
                                {
                                    if (!reader.IsDBNull(0))
                                    {
                                        // Rows are summed across partitions, skipping NULLs; if
                                        // every row is NULL or there are no rows, the result stays
                                        // null.
                                        result = (result ?? 0L) + reader.GetInt64(0);
                                    }
                                }
                            }, dbTable.Owner);
                            return result;
                        }));
                        return wizard;
                    }
                case "RestoreDatabaseWizard":
                    // Backup and restore wizards always use the SQL provider container, whatever
                    // the factory was built with.
                    return new SqlRestoreWizard(ServiceManager.GetContainer(Devart.Shell.Constants.SqlProviderId));
                case "BackupWizard":
                    return new SqlBackupWizard(ServiceManager.GetContainer(Devart.Shell.Constants.SqlProviderId));
                case "SchemaExportWizard":
                    return new SqlSchemaExportWizard();
                case "SchemaImportWizard":
                    return new SqlSchemaImportWizard();
#if SQL_FORMATTING_WIZARD // the formatting wizard (SqlFormattingWizard) stands in no file of the tree
                case "SqlFormattingWizard":
                    return WizardFactory.Instantiate(() =>
                    {
                        IIocContainer iocContainer = ServiceManager.GetContainer(Devart.Shell.Constants.SqlProviderId);
                        return new SqlFormattingWizard(iocContainer, iocContainer.ResolveDbLanguage());
                    });
#endif
            }
            return base.CreateWizard(wizardType);
        }
    }

}
