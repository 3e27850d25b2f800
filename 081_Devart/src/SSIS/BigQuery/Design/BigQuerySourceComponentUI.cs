/*
 * Design-time editing for the BigQuery source component in the SSIS designer. The designer passes
 * the component metadata and a service provider to Initialize, and Edit later opens a
 * BigQuerySourceEditor over them, so Initialize must run first. The editor adapts the shared
 * preview designer to BigQuery. Table listing and column lookup are scoped to the DataSetId in the
 * connection string, and a chosen table or view becomes a SELECT * FROM query.
 */
namespace Devart.SSIS.BigQuery.Design
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Windows.Forms;
    using Devart.Data.BigQuery;
    using Devart.SSIS.BigQuery;
    using Devart.SSIS.Common.Design;
    using Microsoft.SqlServer.Dts.Pipeline.Design;
    using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
    using Microsoft.SqlServer.Dts.Runtime;

    internal class BigQuerySourceComponentUI : IDtsComponentUI
    {
        private IDTSComponentMetaData100 componentMetadata;
        private IServiceProvider sp;
        public void Initialize(IDTSComponentMetaData100 dtsComponentMetadata, IServiceProvider serviceProvider)
        {
            this.sp = serviceProvider;
            this.componentMetadata = dtsComponentMetadata;
        }

        /// <summary>
        /// Help, New and Delete do nothing; only Edit shows any UI.
        /// </summary>
        public void Help(IWin32Window parentWindow)
        {
        }


        public void New(IWin32Window parentWindow)
        {
        }

        public void Delete(IWin32Window parentWindow)
        {
        }

        /// <summary>
        /// Returns true only when the dialog closes with OK, and the using block disposes the
        /// editor either way. The final true is passed to the editor's enabled parameter.
        /// </summary>
        public bool Edit(IWin32Window parentWindow, Variables vars, Connections cons)
        {
            using (BigQuerySourceEditor editor = new BigQuerySourceEditor(this.sp, this.componentMetadata, vars, cons, true))
            {
                if (editor.ShowDialog(parentWindow) == DialogResult.OK)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
namespace Devart.SSIS.BigQuery.Design
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Windows.Forms;
    using Devart.Data.BigQuery;
    using Devart.SSIS.BigQuery;
    using Devart.SSIS.Common.Design;
    using Microsoft.SqlServer.Dts.Pipeline.Design;
    using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
    using Microsoft.SqlServer.Dts.Runtime;


    internal class BigQuerySourceEditor : SsisPreviewDesigner
    {
        private const string SelectFromTemplate = "SELECT * FROM {0}{1}";
        public BigQuerySourceEditor(IServiceProvider serviceProvider, IDTSComponentMetaData100 componentMetadata, Variables variables, Connections connections, bool enabled) : base(serviceProvider, componentMetadata, variables, connections, enabled)
        {
        }


        /// <summary>
        /// A lone restriction is moved to second place behind the DataSetId from the connection
        /// string, so for table t and dataset d the base lookup gets {d, t}. Null arrays and arrays
        /// of other lengths pass through unchanged.
        /// </summary>
        protected override List<ColumnNode> ReadColumns(DbConnection connection, string[] restrictions)
        {
            // The cast throws InvalidCastException for any connection that is not a
            // BigQueryConnection.
            Devart.Data.BigQuery.BigQueryConnectionStringBuilder builder = new BigQueryConnectionStringBuilder(((BigQueryConnection)connection).ConnectionString);
            if (restrictions != null && restrictions.Length == 1)
            {
                string[] qualified = new string[2];
                qualified[0] = builder.DataSetId;
                qualified[1] = restrictions[0];
                restrictions = qualified;
            }
            return base.ReadColumns(connection, restrictions);
        }

        /// <summary>
        /// Reads the Tables schema collection restricted to the connection's DataSetId and turns
        /// each row's Name, passed through csw.a, into a TableNode; with no rows the list is empty.
        /// </summary>
        protected override List<DbObjectNode> LoadTables(IDbConnection connection)
        {
            List<DbObjectNode> nodes = new List<DbObjectNode>();
            BigQueryConnectionStringBuilder builder = new BigQueryConnectionStringBuilder(((BigQueryConnection)connection).ConnectionString);
            DbConnection dbConnection = connection as DbConnection;
            if (dbConnection != null)
            {
                DbConnection schemaConnection = dbConnection;
                string collectionName = "Tables";
            
                string[] restrictions = new string[1];
                restrictions[0] = builder.DataSetId;
                using (DataTable tables = schemaConnection.GetSchema(collectionName, restrictions))
                {
                    foreach (DataRow row in tables.Rows)
                    {
                        string name = csw.a((string)row["Name"]);
                        TableNode node = new TableNode(name);
                        string dataSet = null;
                        // The DataSet column is optional in the schema result. When it is missing,
                        // or its value is not a string, the node is added without calling a.
                        if (tables.Columns.Contains("DataSet"))
                        {
                            dataSet = row["DataSet"] as string;
                            if (dataSet != null)
                            {
                                node.a(csw.a(dataSet));
                            }
                        }
                        nodes.Add(node);
                    }
                }
            }
            return nodes;
        }
        /// <summary>
        /// The result of table.a() is joined to the name with a dot, so values x and t give SELECT
        /// * FROM x.t; a null from a() still leaves the dot, giving SELECT * FROM .t.
        /// </summary>
        protected override string FormatTableName(TableNode table)
        {
            return string.Format(Devart.SSIS.BigQuery.Design.BigQuerySourceEditor.SelectFromTemplate, table.a() + ".", table.Name);
        }
        /// <summary>
        /// Builds the query for views the same way as FormatTableName does for tables.
        /// </summary>
        protected override string FormatViewName(Devart.SSIS.Common.Design.ViewNode view)
        {
            return string.Format(Devart.SSIS.BigQuery.Design.BigQuerySourceEditor.SelectFromTemplate, view.a() + ".", view.Name);
        }
    }
}
