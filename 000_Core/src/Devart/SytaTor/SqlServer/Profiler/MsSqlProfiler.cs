using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Devart.SytaTor.SqlServer.Profiler.Models;
using Devart.SytaTor.SqlServer.Profiler.Statistics;

namespace Devart.SytaTor.SqlServer.Profiler
{
    /// <summary>
    /// The SQL Server query profiler, written from its callers (037's provider registration, SQL document, profiler view and history): it runs a query with the server's XML plans turned on and makes, for each statement of each plan, the profiler's elements (diagram, plan tree, top operations, plan XML, table reads); It registers the plan view models the plan's elements are shown through.
    /// </summary>
    internal partial class MsSqlProfiler : SqlProfiler
    {
        /// <summary>The column of the result sets that carry a statement's XML plan.</summary>
        private const string ShowPlanColumn = "Microsoft SQL Server 2005 XML Showplan";

        private static readonly XmlSerializer planSerializer = new XmlSerializer(typeof(ShowPlanXML));

        static MsSqlProfiler()
        {
            ViewModelBuider.RegisterViewModel<StmtSimpleType, StmtSimpleViewModel>();
            ViewModelBuider.RegisterViewModel<StmtCondType, StmtCondViewModel>();
            ViewModelBuider.RegisterViewModel<StmtCondTypeThen, StmtCondThenViewModel>();
            ViewModelBuider.RegisterViewModel<StmtCondTypeElse, StmtCondElseViewModel>();
            ViewModelBuider.RegisterViewModel<StmtCursorType, StmtCursorViewModel>();
            ViewModelBuider.RegisterViewModel<StmtReceiveType, StmtReceiveViewModel>();
            ViewModelBuider.RegisterViewModel<ReceivePlanTypeOperation, ReceivePlanOperationViewModel>();
            ViewModelBuider.RegisterViewModel<StmtUseDbType, StmtUseDbVewModel>();
            ViewModelBuider.RegisterViewModel<FunctionType, FunctionViewModel>();
            ViewModelBuider.RegisterViewModel<RelOpType, RelOperationViewModel>();
        }

        /// <summary>
        /// Whether the server keeps no wait statistics of a session (sys.dm_exec_session_wait_stats came with SQL Server 2016,
        /// version 13); so it is where the server's version is not known.
        /// </summary>
        public bool IsNotSupportWaitStats
        {
            get
            {
                string text = SqlExecutor == null || SqlExecutor.ConnectionSupport == null ? null : SqlExecutor.ConnectionSupport.ServerVersion;
                Version version;
                return string.IsNullOrEmpty(text) || !Version.TryParse(text.Trim().Split(' ')[0], out version) || version.Major < 13;
            }
        }

        /// <summary>A plan read from its XML (the XML kept with it).</summary>
        public static ShowPlanXML ReadPlan(string xml)
        {
            var plan = (ShowPlanXML)planSerializer.Deserialize(new StringReader(xml));
            plan.Xml = xml;
            return plan;
        }

        /// <summary>
        /// Loads a saved plan file (.sqlplan) as the profiler's result, its statements' text as the query; false where
        /// the file is not there or holds no plan.
        /// </summary>
        public bool LoadPlan(string fileName)
        {
            if (!File.Exists(fileName))
                return false;
            ShowPlanXML plan;
            try
            {
                plan = ReadPlan(File.ReadAllText(fileName));
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            ProfilerElement[] elements = CreateProfilerElements(new[] { plan });
            if (elements.Length == 0)
                return false;
            var query = new List<string>();
            foreach (var batch in plan.BatchSequence)
                foreach (var block in batch)
                    if (block.Items != null)
                        foreach (var statement in block.Items)
                            query.Add(statement.StatementText);
            plan.SqlQuery = string.Join(Environment.NewLine, query);
            // A plan file opened with no connection has no server to describe.
            bool connected = SqlExecutor != null && SqlExecutor.ConnectionSupport != null;
            profilerResult = new ProfilerHistoryElement(plan.SqlQuery, File.GetLastWriteTime(fileName), 0, connected ? GetPropertiesTable() : null, elements);
            return true;
        }

        /// <summary>The profiler's element of one statement of a plan: its diagram, plan tree, top operations, plan XML and, where measured, its table reads.</summary>
        public static ProfilerElement CreateProfilerElement(ShowPlanXML plan, BaseStmtInfoType statement, QueryStatistics statistics)
        {
            if (plan == null)
                throw new ArgumentNullException(nameof(plan));
            if (statement == null)
                throw new ArgumentNullException(nameof(statement));
            var statementModel = (StmtInfoViewModel)ViewModelBuider.CreateViewModel(statement.GetType(), statement);
            var elements = new List<ProfilerElement>
            {
                new ProfilerElement("Diagram", new ShowPlanXmlViewModel(plan, statementModel)),
                new ProfilerElement("Plan Tree", statementModel),
                new ProfilerElement("Top Operations", statementModel),
                new ProfilerElement("Plan XML", plan.Xml),
            };
            if (statistics != null)
                elements.Add(new ProfilerElement("TableIO", new QueryStatisticsViewModel(statistics)));
            return new ProfilerElement(statement.StatementText, plan, "Sql", statementModel.HasWarnings, elements.ToArray());
        }

        /// <summary>The elements of each statement of the plans, in their order.</summary>
        public static ProfilerElement[] CreateProfilerElements(IEnumerable<ShowPlanXML> plans)
        {
            var elements = new List<ProfilerElement>();
            foreach (var plan in plans)
                if (plan.BatchSequence != null)
                    foreach (var batch in plan.BatchSequence)
                        foreach (var block in batch)
                            if (block.Items != null)
                                foreach (var statement in block.Items)
                                    elements.Add(CreateProfilerElement(plan, statement, null));
            return elements.ToArray();
        }

        /// <summary>Runs the statement with the XML plans on (estimated plans only, without running it, for a plan only) and reads the plan of each statement.</summary>
        protected override ProfilerHistoryElement GetProfilerInfo()
        {
            DateTime start = DateTime.Now;
            var connectionSupport = SqlExecutor.ConnectionSupport;
            string query = SqlExecutor.IsFragmentaryExecute ? ((SqlExecutor)SqlExecutor).FragmentText : SqlExecutor.Sql;
            var plans = new List<ShowPlanXML>();
            var connection = connectionSupport.LockIDbConnection(null);
            try
            {
                using (command = connectionSupport.CreateCommand(string.Empty))
                {
                    command.Connection = connection;
                    string option = planOnly ? "SHOWPLAN_XML" : "STATISTICS XML";
                    command.CommandText = "SET " + option + " ON";
                    command.ExecuteNonQuery();
                    try
                    {
                        StartMonitor(command, query);
                        command.CommandText = query;
                        using (var reader = command.ExecuteReader())
                            do
                            {
                                bool isPlan = reader.FieldCount == 1 && reader.GetName(0) == ShowPlanColumn;
                                while (reader.Read())
                                    if (isPlan)
                                    {
                                        var plan = ReadPlan(reader.GetString(0));
                                        plan.Actual = !planOnly;
                                        plan.SqlQuery = query;
                                        plans.Add(plan);
                                    }
                            }
                            while (reader.NextResult());
                    }
                    finally
                    {
                        command.CommandText = "SET " + option + " OFF";
                        command.ExecuteNonQuery();
                    }
                }
            }
            finally
            {
                command = null;
                connectionSupport.UnlockIDbConnection(connection);
            }
            var result = new ProfilerHistoryElement(query, start, (float)(DateTime.Now - start).TotalMilliseconds, GetPropertiesTable(), CreateProfilerElements(plans));
            StopMonitor(result);
            return result;
        }
    }
}
