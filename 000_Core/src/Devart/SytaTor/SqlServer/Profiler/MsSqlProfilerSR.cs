namespace Devart.SytaTor.SqlServer.Profiler
{
    /// <summary>
    /// The SQL Server profiler's string table (Devart.SytaTor.SqlServer.Profiler.MsSqlProfilerSR.resources). The tables were not shipped: 000_Core/resources holds it with each key answering its own name.
    /// </summary>
    public class MsSqlProfilerSR
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal MsSqlProfilerSR()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("Devart.SytaTor.SqlServer.Profiler.MsSqlProfilerSR", typeof(MsSqlProfilerSR).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string ActualDataSize
        {
            get { return ResourceManager.GetString("ActualDataSize", resourceCulture); }
        }

        public static string ActualExecutions
        {
            get { return ResourceManager.GetString("ActualExecutions", resourceCulture); }
        }

        public static string ActualRebinds
        {
            get { return ResourceManager.GetString("ActualRebinds", resourceCulture); }
        }

        public static string ActualRewinds
        {
            get { return ResourceManager.GetString("ActualRewinds", resourceCulture); }
        }

        public static string ActualRows
        {
            get { return ResourceManager.GetString("ActualRows", resourceCulture); }
        }

        public static string BatchCost
        {
            get { return ResourceManager.GetString("BatchCost", resourceCulture); }
        }

        public static string Diagram
        {
            get { return ResourceManager.GetString("Diagram", resourceCulture); }
        }

        public static string Else
        {
            get { return ResourceManager.GetString("Else", resourceCulture); }
        }

        public static string EstCPUCost
        {
            get { return ResourceManager.GetString("EstCPUCost", resourceCulture); }
        }

        public static string EstCost
        {
            get { return ResourceManager.GetString("EstCost", resourceCulture); }
        }

        public static string EstIOCost
        {
            get { return ResourceManager.GetString("EstIOCost", resourceCulture); }
        }

        public static string EstOperatorCost
        {
            get { return ResourceManager.GetString("EstOperatorCost", resourceCulture); }
        }

        public static string EstSubtreeCost
        {
            get { return ResourceManager.GetString("EstSubtreeCost", resourceCulture); }
        }

        public static string EstimateCPUCost
        {
            get { return ResourceManager.GetString("EstimateCPUCost", resourceCulture); }
        }

        public static string EstimatedCost
        {
            get { return ResourceManager.GetString("EstimatedCost", resourceCulture); }
        }

        public static string EstimatedDataSize
        {
            get { return ResourceManager.GetString("EstimatedDataSize", resourceCulture); }
        }

        public static string EstimatedExecutions
        {
            get { return ResourceManager.GetString("EstimatedExecutions", resourceCulture); }
        }

        public static string EstimatedIOCost
        {
            get { return ResourceManager.GetString("EstimatedIOCost", resourceCulture); }
        }

        public static string EstimatedOperatorCost
        {
            get { return ResourceManager.GetString("EstimatedOperatorCost", resourceCulture); }
        }

        public static string EstimatedRebinds
        {
            get { return ResourceManager.GetString("EstimatedRebinds", resourceCulture); }
        }

        public static string EstimatedRewinds
        {
            get { return ResourceManager.GetString("EstimatedRewinds", resourceCulture); }
        }

        public static string EstimatedRows
        {
            get { return ResourceManager.GetString("EstimatedRows", resourceCulture); }
        }

        public static string EstimatedTotalSubtreeCost
        {
            get { return ResourceManager.GetString("EstimatedTotalSubtreeCost", resourceCulture); }
        }

        public static string Explain
        {
            get { return ResourceManager.GetString("Explain", resourceCulture); }
        }

        public static string FullUpdateForOnlineIndexBuild
        {
            get { return ResourceManager.GetString("FullUpdateForOnlineIndexBuild", resourceCulture); }
        }

        public static string HashSpillDetails
        {
            get { return ResourceManager.GetString("HashSpillDetails", resourceCulture); }
        }

        public static string InfoPanelText
        {
            get { return ResourceManager.GetString("InfoPanelText", resourceCulture); }
        }

        public static string LOBLogicalReads
        {
            get { return ResourceManager.GetString("LOBLogicalReads", resourceCulture); }
        }

        public static string LOBPhysicalReads
        {
            get { return ResourceManager.GetString("LOBPhysicalReads", resourceCulture); }
        }

        public static string LOBReadAheadReads
        {
            get { return ResourceManager.GetString("LOBReadAheadReads", resourceCulture); }
        }

        public static string LogicalReads
        {
            get { return ResourceManager.GetString("LogicalReads", resourceCulture); }
        }

        public static string MissingIndex
        {
            get { return ResourceManager.GetString("MissingIndex", resourceCulture); }
        }

        public static string MissingIndexDetailsCmdText
        {
            get { return ResourceManager.GetString("MissingIndexDetailsCmdText", resourceCulture); }
        }

        public static string NoJoinPredicate
        {
            get { return ResourceManager.GetString("NoJoinPredicate", resourceCulture); }
        }

        public static string Object
        {
            get { return ResourceManager.GetString("Object", resourceCulture); }
        }

        public static string Ordered
        {
            get { return ResourceManager.GetString("Ordered", resourceCulture); }
        }

        public static string Parallel
        {
            get { return ResourceManager.GetString("Parallel", resourceCulture); }
        }

        public static string Partitioned
        {
            get { return ResourceManager.GetString("Partitioned", resourceCulture); }
        }

        public static string PhysicalReads
        {
            get { return ResourceManager.GetString("PhysicalReads", resourceCulture); }
        }

        public static string PlanTree
        {
            get { return ResourceManager.GetString("PlanTree", resourceCulture); }
        }

        public static string PlanXml
        {
            get { return ResourceManager.GetString("PlanXml", resourceCulture); }
        }

        public static string ProfilerCostByCmdText
        {
            get { return ResourceManager.GetString("ProfilerCostByCmdText", resourceCulture); }
        }

        public static string ProfilerCostByCmdToolTip
        {
            get { return ResourceManager.GetString("ProfilerCostByCmdToolTip", resourceCulture); }
        }

        public static string ProfilerCostCPUCmdText
        {
            get { return ResourceManager.GetString("ProfilerCostCPUCmdText", resourceCulture); }
        }

        public static string ProfilerCostCPUCmdToolTip
        {
            get { return ResourceManager.GetString("ProfilerCostCPUCmdToolTip", resourceCulture); }
        }

        public static string ProfilerCostIOCmdText
        {
            get { return ResourceManager.GetString("ProfilerCostIOCmdText", resourceCulture); }
        }

        public static string ProfilerCostIOCmdToolTip
        {
            get { return ResourceManager.GetString("ProfilerCostIOCmdToolTip", resourceCulture); }
        }

        public static string ProfilerCostNoneCmdText
        {
            get { return ResourceManager.GetString("ProfilerCostNoneCmdText", resourceCulture); }
        }

        public static string ProfilerCostNoneCmdToolTip
        {
            get { return ResourceManager.GetString("ProfilerCostNoneCmdToolTip", resourceCulture); }
        }

        public static string ProfilerCostOperatorCmdText
        {
            get { return ResourceManager.GetString("ProfilerCostOperatorCmdText", resourceCulture); }
        }

        public static string ProfilerCostOperatorCmdToolTip
        {
            get { return ResourceManager.GetString("ProfilerCostOperatorCmdToolTip", resourceCulture); }
        }

        public static string ProfilerLineWidthDataSizeCmdText
        {
            get { return ResourceManager.GetString("ProfilerLineWidthDataSizeCmdText", resourceCulture); }
        }

        public static string ProfilerLineWidthDataSizeCmdToolTip
        {
            get { return ResourceManager.GetString("ProfilerLineWidthDataSizeCmdToolTip", resourceCulture); }
        }

        public static string ProfilerLineWidthRowsCmdText
        {
            get { return ResourceManager.GetString("ProfilerLineWidthRowsCmdText", resourceCulture); }
        }

        public static string ProfilerLineWidthRowsCmdToolTip
        {
            get { return ResourceManager.GetString("ProfilerLineWidthRowsCmdToolTip", resourceCulture); }
        }

        public static string ProfilerLineWidthesByCmdText
        {
            get { return ResourceManager.GetString("ProfilerLineWidthesByCmdText", resourceCulture); }
        }

        public static string ProfilerLineWidthesByCmdToolTip
        {
            get { return ResourceManager.GetString("ProfilerLineWidthesByCmdToolTip", resourceCulture); }
        }

        public static string QueryPlanCostTooltip
        {
            get { return ResourceManager.GetString("QueryPlanCostTooltip", resourceCulture); }
        }

        public static string ReadAheadReads
        {
            get { return ResourceManager.GetString("ReadAheadReads", resourceCulture); }
        }

        public static string SaveExecutionPlanCmdText
        {
            get { return ResourceManager.GetString("SaveExecutionPlanCmdText", resourceCulture); }
        }

        public static string ScanCount
        {
            get { return ResourceManager.GetString("ScanCount", resourceCulture); }
        }

        public static string ScanMore100Rows
        {
            get { return ResourceManager.GetString("ScanMore100Rows", resourceCulture); }
        }

        public static string SortSpillDetails
        {
            get { return ResourceManager.GetString("SortSpillDetails", resourceCulture); }
        }

        public static string SpatialGuess
        {
            get { return ResourceManager.GetString("SpatialGuess", resourceCulture); }
        }

        public static string SqlLiveProfilingModeCmdText
        {
            get { return ResourceManager.GetString("SqlLiveProfilingModeCmdText", resourceCulture); }
        }

        public static string SqlLiveProfilingModeCmdToolTip
        {
            get { return ResourceManager.GetString("SqlLiveProfilingModeCmdToolTip", resourceCulture); }
        }

        public static string StatementOrOperation
        {
            get { return ResourceManager.GetString("StatementOrOperation", resourceCulture); }
        }

        public static string StoredProc
        {
            get { return ResourceManager.GetString("StoredProc", resourceCulture); }
        }

        public static string Table
        {
            get { return ResourceManager.GetString("Table", resourceCulture); }
        }

        public static string TableIO
        {
            get { return ResourceManager.GetString("TableIO", resourceCulture); }
        }

        public static string Then
        {
            get { return ResourceManager.GetString("Then", resourceCulture); }
        }

        public static string TopOperations
        {
            get { return ResourceManager.GetString("TopOperations", resourceCulture); }
        }

        public static string UDF
        {
            get { return ResourceManager.GetString("UDF", resourceCulture); }
        }
    }
}
