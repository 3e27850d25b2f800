using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class IntrinsicType {
        
        private ScalarType[] scalarOperatorField;
        
        private string functionNameField;
        
        [XmlElementAttribute("ScalarOperator")]
        public ScalarType[] ScalarOperator {
            get {
                return this.scalarOperatorField;
            }
            set {
                this.scalarOperatorField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public string FunctionName {
            get {
                return this.functionNameField;
            }
            set {
                this.functionNameField = value;
            }
        }
        
        public override string ToString()
        {
            if (String.IsNullOrEmpty(FunctionName))
                return base.ToString();
            return FunctionName;
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class LogicalType {
        
        private ScalarType[] scalarOperatorField;
        
        private LogicalOperationType operationField;
        
        [XmlElementAttribute("ScalarOperator")]
        public ScalarType[] ScalarOperator {
            get {
                return this.scalarOperatorField;
            }
            set {
                this.scalarOperatorField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public LogicalOperationType Operation {
            get {
                return this.operationField;
            }
            set {
                this.operationField = value;
            }
        }
        
        public override string ToString()
        {
            object[] attributes = typeof(LogicalOperationType).GetField(Operation.ToString()).GetCustomAttributes(typeof(XmlEnumAttribute), false);
            if (attributes.Length == 0)
                return Operation.ToString();
			return ((XmlEnumAttribute)attributes[0]).Name;
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class MultAssignType {
        
        private AssignType[] assignField;
        
        [XmlElementAttribute("Assign")]
        public AssignType[] Assign {
            get {
                return assignField;
            }
            set {
                assignField = value;
            }
        }
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ScalarExpressionListType {
        
        private ScalarType[] scalarOperatorField;
        
        [XmlElementAttribute("ScalarOperator")]
        public ScalarType[] ScalarOperator {
            get {
                return this.scalarOperatorField;
            }
            set {
                this.scalarOperatorField = value;
            }
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ScalarSequenceType {
        
        private string functionNameField;
        
        [XmlAttributeAttribute()]
        public string FunctionName {
            get {
                return this.functionNameField;
            }
            set {
                this.functionNameField = value;
            }
        }
        
        public override string ToString()
        {
            if (String.IsNullOrEmpty(FunctionName))
                return base.ToString();
            return FunctionName;
        }
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class SubqueryType {
        
        private ScalarType scalarOperatorField;
        
        private RelOpType relOpField;
        
        private SubqueryOperationType operationField;
        
        public ScalarType ScalarOperator {
            get {
                return this.scalarOperatorField;
            }
            set {
                this.scalarOperatorField = value;
            }
        }
        
        public RelOpType RelOp {
            get {
                return this.relOpField;
            }
            set {
                this.relOpField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public SubqueryOperationType Operation {
            get {
                return this.operationField;
            }
            set {
                this.operationField = value;
            }
        }
        
        public override string ToString()
        {
            object[] attributes = typeof(SubqueryOperationType).GetField(Operation.ToString()).GetCustomAttributes(typeof(XmlEnumAttribute), false);
            if (attributes.Length == 0)
                return Operation.ToString();
            return ((XmlEnumAttribute)attributes[0]).Name;
        }
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    [PlanPropertyBrowsable("LogicalOp")]
    [PlanPropertyBrowsable("PhysicalOp")]
    [PlanPropertyConverter("AvgRowSize", typeof(DoubleToUnitByteConverter))]
    public class RelOpType {
        
        private ColumnReferenceType[] outputListField;
        
        private WarningsType warningsField;
        
        private MemoryFractionsType memoryFractionsField;
        
        private RunTimeInformationTypeRunTimeCountersPerThread[] runTimeInformationField;

        private RunTimePartitionSummaryType runTimePartitionSummaryField;
        
        private InternalInfoType internalInfoField;
        
        private RelOpBaseType itemField;
        
        private ItemChoiceType itemElementNameField;
        
        private double avgRowSizeField;
        
        private double estimateCPUField;
        
        private double estimateIOField;
        
        private double estimateRebindsField;
        
        private double estimateRewindsField;
        
        private ExecutionModeType estimatedExecutionModeField;
        
        private bool estimatedExecutionModeFieldSpecified;
        
        private bool groupExecutedField;
        
        private bool groupExecutedFieldSpecified;
        
        private double estimateRowsField;
        
        private LogicalOpType logicalOpField;
        
        private int nodeIdField;
        
        private bool parallelField;
        
        private bool remoteDataAccessField;
        
        private bool remoteDataAccessFieldSpecified;
        
        private bool partitionedField;
        
        private bool partitionedFieldSpecified;
        
        private PhysicalOpType physicalOpField;
        
        private double estimatedTotalSubtreeCostField;
        
        private double tableCardinalityField;
        
        private bool tableCardinalityFieldSpecified;
        
        private ulong statsCollectionIdField;
        
        private bool statsCollectionIdFieldSpecified;

        private System.TimeSpan? activeTimeField;

        [XmlArrayItemAttribute("ColumnReference", IsNullable=false)]
        public ColumnReferenceType[] OutputList {
            get {
                return outputListField;
            }
            set {
                outputListField = value;
            }
        }
        
        public WarningsType Warnings {
            get {
                return warningsField;
            }
            set {
                warningsField = value;
            }
        }
        
        public MemoryFractionsType MemoryFractions {
            get {
                return memoryFractionsField;
            }
            set {
                memoryFractionsField = value;
            }
        }
        
        [XmlArrayItemAttribute("RunTimeCountersPerThread", IsNullable=false)]
        public RunTimeInformationTypeRunTimeCountersPerThread[] RunTimeInformation {
            get {
                return runTimeInformationField;
            }
            set {
                runTimeInformationField = value;
            }
        }

        public RunTimePartitionSummaryType RunTimePartitionSummary {
            get {
                return runTimePartitionSummaryField;
            }
            set {
                runTimePartitionSummaryField = value;
            }
        }
        
        public InternalInfoType InternalInfo {
            get {
                return internalInfoField;
            }
            set {
                internalInfoField = value;
            }
        }
        
        [XmlElementAttribute("InsertedScan", typeof(RowsetType))]
        [XmlElementAttribute("LogRowScan", typeof(RelOpBaseType))]
        [XmlElementAttribute("Merge", typeof(MergeType))]
        [XmlElementAttribute("MergeInterval", typeof(SimpleIteratorOneChildType))]
        [XmlElementAttribute("OnlineIndex", typeof(CreateIndexType))]
        [XmlElementAttribute("Parallelism", typeof(ParallelismType))]
        [XmlElementAttribute("ParameterTableScan", typeof(RelOpBaseType))]
        [XmlElementAttribute("PrintDataflow", typeof(RelOpBaseType))]
        [XmlElementAttribute("Put", typeof(PutType))]
        [XmlElementAttribute("RemoteFetch", typeof(RemoteFetchType))]
        [XmlElementAttribute("NestedLoops", typeof(NestedLoopsType))]
        [XmlElementAttribute("IndexScan", typeof(IndexScanType))]
        [XmlElementAttribute("Assert", typeof(FilterType))]
        [XmlElementAttribute("Generic", typeof(GenericType))]
        [XmlElementAttribute("ForeignKeyReferencesCheck", typeof(ForeignKeyReferencesCheckType))]
        [XmlElementAttribute("Filter", typeof(FilterType))]
        [XmlElementAttribute("Extension", typeof(UDXType))]
        [XmlElementAttribute("DeletedScan", typeof(RowsetType))]
        [XmlElementAttribute("CreateIndex", typeof(CreateIndexType))]
        [XmlElementAttribute("ConstantScan", typeof(ConstantScanType))]
        [XmlElementAttribute("Concat", typeof(ConcatType))]
        [XmlElementAttribute("ComputeScalar", typeof(ComputeScalarType))]
        [XmlElementAttribute("Collapse", typeof(CollapseType))]
        [XmlElementAttribute("Bitmap", typeof(BitmapType))]
        [XmlElementAttribute("BatchHashTableBuild", typeof(BatchHashTableBuildType))]
        [XmlElementAttribute("Hash", typeof(HashType))]
        [XmlElementAttribute("RemoteModify", typeof(RemoteModifyType))]
        [XmlElementAttribute("RemoteRange", typeof(RemoteRangeType))]
        [XmlElementAttribute("RemoteScan", typeof(RemoteType))]
        [XmlChoiceIdentifier("ItemElementName")]
        [XmlElementAttribute("WindowSpool", typeof(WindowType))]
        [XmlElementAttribute("WindowAggregate", typeof(WindowAggregateType))]
        [XmlElementAttribute("RemoteQuery", typeof(RemoteQueryType))]
        [XmlElementAttribute("TopSort", typeof(TopSortType))]
        [XmlElementAttribute("Top", typeof(TopType))]
        [XmlElementAttribute("TableValuedFunction", typeof(TableValuedFunctionType))]
        [XmlElementAttribute("TableScan", typeof(TableScanType))]
        [XmlElementAttribute("Switch", typeof(SwitchType))]
        [XmlElementAttribute("StreamAggregate", typeof(StreamAggregateType))]
        [XmlElementAttribute("Update", typeof(UpdateType))]
        [XmlElementAttribute("Split", typeof(SplitType))]
        [XmlElementAttribute("Sort", typeof(SortType))]
        [XmlElementAttribute("SimpleUpdate", typeof(SimpleUpdateType))]
        [XmlElementAttribute("SequenceProject", typeof(ComputeScalarType))]
        [XmlElementAttribute("Sequence", typeof(SequenceType))]
        [XmlElementAttribute("Segment", typeof(SegmentType))]
        [XmlElementAttribute("ScalarInsert", typeof(ScalarInsertType))]
        [XmlElementAttribute("RowCountSpool", typeof(SpoolType))]
        [XmlElementAttribute("Spool", typeof(SpoolType))]
        public RelOpBaseType Item {
            get {
                return itemField;
            }
            set {
                itemField = value;
            }
        }

        [XmlIgnore]
        public ItemChoiceType ItemElementName {
            get {
                return itemElementNameField;
            }
            set {
                itemElementNameField = value;
            }
        }

        [XmlElement("Progress")] 
        public double? ExecutionProgress { get; set; }
        
        [XmlAttributeAttribute()]
        public double AvgRowSize {
            get {
                return this.avgRowSizeField;
            }
            set {
                this.avgRowSizeField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public double EstimateCPU {
            get {
                return this.estimateCPUField;
            }
            set {
                this.estimateCPUField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public double EstimateIO {
            get {
                return this.estimateIOField;
            }
            set {
                this.estimateIOField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public double EstimateRebinds {
            get {
                return this.estimateRebindsField;
            }
            set {
                this.estimateRebindsField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public double EstimateRewinds {
            get {
                return this.estimateRewindsField;
            }
            set {
                this.estimateRewindsField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public ExecutionModeType EstimatedExecutionMode {
            get {
                return this.estimatedExecutionModeField;
            }
            set {
                this.estimatedExecutionModeField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool EstimatedExecutionModeSpecified {
            get {
                return this.estimatedExecutionModeFieldSpecified;
            }
            set {
                this.estimatedExecutionModeFieldSpecified = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public bool GroupExecuted {
            get {
                return this.groupExecutedField;
            }
            set {
                this.groupExecutedField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool GroupExecutedSpecified {
            get {
                return this.groupExecutedFieldSpecified;
            }
            set {
                this.groupExecutedFieldSpecified = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public double EstimateRows {
            get {
                return this.estimateRowsField;
            }
            set {
                this.estimateRowsField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public LogicalOpType LogicalOp {
            get {
                return this.logicalOpField;
            }
            set {
                this.logicalOpField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public int NodeId {
            get {
                return this.nodeIdField;
            }
            set {
                this.nodeIdField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public bool Parallel {
            get {
                return this.parallelField;
            }
            set {
                this.parallelField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public bool RemoteDataAccess {
            get {
                return this.remoteDataAccessField;
            }
            set {
                this.remoteDataAccessField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool RemoteDataAccessSpecified {
            get {
                return this.remoteDataAccessFieldSpecified;
            }
            set {
                this.remoteDataAccessFieldSpecified = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public bool Partitioned {
            get {
                return this.partitionedField;
            }
            set {
                this.partitionedField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool PartitionedSpecified {
            get {
                return this.partitionedFieldSpecified;
            }
            set {
                this.partitionedFieldSpecified = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public PhysicalOpType PhysicalOp {
            get {
                return this.physicalOpField;
            }
            set {
                this.physicalOpField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public double EstimatedTotalSubtreeCost {
            get {
                return this.estimatedTotalSubtreeCostField;
            }
            set {
                this.estimatedTotalSubtreeCostField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public double TableCardinality {
            get {
                return this.tableCardinalityField;
            }
            set {
                this.tableCardinalityField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool TableCardinalitySpecified {
            get {
                return this.tableCardinalityFieldSpecified;
            }
            set {
                this.tableCardinalityFieldSpecified = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public ulong StatsCollectionId {
            get {
                return this.statsCollectionIdField;
            }
            set {
                this.statsCollectionIdField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool StatsCollectionIdSpecified {
            get {
                return this.statsCollectionIdFieldSpecified;
            }
            set {
                this.statsCollectionIdFieldSpecified = value;
            }
        }

        [XmlAttribute("ActiveTime")] 
        public string ActiveTimeString {
            get {
                if (activeTimeField.HasValue)
                    return activeTimeField.Value.ToString("c");
                else return null;
            }
            set {
                TimeSpan res;
                if (TimeSpan.TryParse(value, out res))
                    this.activeTimeField = res;
            }
        }

        [XmlIgnore]
        public TimeSpan? ActiveTime {
            get {
                return activeTimeField;
            }
            set {
                this.activeTimeField = value;
            }
        }

        public ulong ActualRows {
            get {
                if (!ActualRowsSpecified)
                    return 0;
                ulong res = 0;
                for (int i = 0; i < RunTimeInformation.Length; i++)
                    res += RunTimeInformation[i].ActualRows;
             return res;
            }
        }

        public ulong ActualRebinds {
            get {
                if (!ActualRebindsSpecified)
                    return 0;
                ulong res = 0;
                for (int i = 0; i < RunTimeInformation.Length; i++)
                    res += RunTimeInformation[i].ActualRebinds;
                return res;
            }
        }

        public ulong ActualRewinds {
            get {
                if (!ActualRewindsSpecified)
                    return 0;
                ulong res = 0;
                for (int i = 0; i < RunTimeInformation.Length; i++)
                    res += RunTimeInformation[i].ActualRewinds;
                return res;
            }
        }

        internal UnitByte AvgRowSizeInUnitByte {
            get { return ProfilerUtils.ConvertToUnitByte(AvgRowSize); }
        }

        [XmlAttribute("LogicalOp")] 
        public string LogicalOperation {
            get {
                if (String.IsNullOrEmpty(Item.CustomName))
                    return BasePropertyDescriptor.GetDisplayName(LogicalOp.ToString(), false);
                else return BasePropertyDescriptor.GetDisplayName(Item.CustomName, false);
            }
        }

        [XmlAttribute("PhysicalOp")] 
        public string PhysicalOperation {
            get {
                if (String.IsNullOrEmpty(Item.CustomName))
                    return BasePropertyDescriptor.GetDisplayName(PhysicalOp.ToString(), false);
                else return BasePropertyDescriptor.GetDisplayName(Item.CustomName, false);
            }
        }

        internal string[] OutputLists {
            get {
                if (OutputList == null || OutputList.Length == 0)
                    return new string[0];
                else {
                    ManyObjectsState many = OperationsUtils.DetermineHasManyObjects(OutputList);
                    RowsetType rowset = Item as RowsetType;

                    if (rowset == null)
                        many = ManyObjectsState.HasManyDatabases;
                    else {
                        if (rowset.Tables == null || rowset.Tables.Length == 0)
                            many = ManyObjectsState.HasManyTables;
                        if (rowset.Objects == null || rowset.Objects.Length == 0)
                            many = ManyObjectsState.HasManyDatabases;     
                    }
                        

                    string[] res = new string[OutputList.Length];
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    
                    for (int i = 0; i < OutputList.Length; i++) {
                        ColumnReferenceType item = OutputList[i];

                        if ((many & ManyObjectsState.HasManyDatabases) == ManyObjectsState.HasManyDatabases)
                            if (!String.IsNullOrEmpty(item.Database))
                                sb.Append(item.Database).Append('.');

                        if ((many & ManyObjectsState.hasManySchemas) == ManyObjectsState.hasManySchemas)
                            if (!String.IsNullOrEmpty(item.Schema))
                                sb.Append(item.Schema).Append('.');

                        if ((many & ManyObjectsState.HasManyTables) == ManyObjectsState.HasManyTables)
                            if (!String.IsNullOrEmpty(item.Table))
                                sb.Append(item.Table).Append('.');

                        sb.Append(item.Column);

                        res[i] = sb.ToString();
                        sb.Length = 0;
                    }

                    return res;
                }
            }
        }

        [XmlIgnore] 
        public ulong ActualExecutions {
            get {
                if (!ActualExecutionsSpecified) 
                    return 0;
                ulong res = 0;
                for (int i = 0; i < RunTimeInformation.Length; i++)
                    res += RunTimeInformation[i].ActualExecutions;
                return res;
            }
        }

        [XmlIgnore] 
        public bool ActualExecutionsSpecified {
            get {
                return ActualRowsSpecified;
            }
        }

        [XmlIgnore] 
        public ulong? ActualRowsRead {
            get {
                if (this.RunTimeInformation == null || this.RunTimeInformation.Length == 0)
                    return null;
                
                var specified = false;
                ulong res = 0;

                foreach (var item in this.RunTimeInformation) {
                    if (item.ActualRowsReadSpecified) {
                        res += item.ActualRowsRead;
                        specified = true;
                    }
                }

                if (specified)
                    return res;
                else return null;
            }
        }

        [XmlIgnore] 
        public string PhysicalOpName {
            get {
                if (String.IsNullOrEmpty(Item.CustomName))
                    return PhysicalOp.ToString();
                else return Item.CustomName;
            }
        }

        [XmlIgnore] 
        public bool ActualRowsSpecified {
            get {
                return RunTimeInformation != null && RunTimeInformation.Length != 0;
            }
        }

        [XmlIgnore] 
        public bool ActualRebindsSpecified {
            get {
                return ActualRowsSpecified;
            }
        }

        [XmlIgnore] public bool ActualRewindsSpecified {
            get {
                return ActualRowsSpecified;
            }
        }
        [XmlIgnore]
        [System.ComponentModel.Browsable(true)]
        public double EstimatedExecutions {
            get {
                return Math.Round(EstimateRewinds + EstimateRebinds + 1);
            }
        }

        [XmlIgnore]
        [System.ComponentModel.Browsable(true)]
        public string EstimatedOperatorCost {
            get;
            internal set; }
    }

    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class WarningsType {
        
        private object[] itemsField;
        
        private bool noJoinPredicateField;
        
        private bool noJoinPredicateFieldSpecified;
        
        private bool spatialGuessField;
        
        private bool spatialGuessFieldSpecified;
        
        private bool unmatchedIndexesField;
        
        private bool unmatchedIndexesFieldSpecified;
        
        private bool fullUpdateForOnlineIndexBuildField;
        
        private bool fullUpdateForOnlineIndexBuildFieldSpecified;
        
        [XmlElementAttribute("SortSpillDetails", typeof(SortSpillDetailsType))]
        [XmlElementAttribute("Wait", typeof(WaitWarningType))]
        [XmlElementAttribute("ColumnsWithNoStatistics", typeof(ColumnReferenceListType1))]
        [XmlElementAttribute("HashSpillDetails", typeof(HashSpillDetailsType))]
        [XmlElementAttribute("PlanAffectingConvert", typeof(AffectingConvertWarningType))]
        [XmlElementAttribute("SpillToTempDb", typeof(SpillToTempDbType))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public bool NoJoinPredicate {
            get {
                return this.noJoinPredicateField;
            }
            set {
                this.noJoinPredicateField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool NoJoinPredicateSpecified {
            get {
                return this.noJoinPredicateFieldSpecified;
            }
            set {
                this.noJoinPredicateFieldSpecified = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public bool SpatialGuess {
            get {
                return this.spatialGuessField;
            }
            set {
                this.spatialGuessField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool SpatialGuessSpecified {
            get {
                return this.spatialGuessFieldSpecified;
            }
            set {
                this.spatialGuessFieldSpecified = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public bool UnmatchedIndexes {
            get {
                return this.unmatchedIndexesField;
            }
            set {
                this.unmatchedIndexesField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool UnmatchedIndexesSpecified {
            get {
                return this.unmatchedIndexesFieldSpecified;
            }
            set {
                this.unmatchedIndexesFieldSpecified = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public bool FullUpdateForOnlineIndexBuild {
            get {
                return this.fullUpdateForOnlineIndexBuildField;
            }
            set {
                this.fullUpdateForOnlineIndexBuildField = value;
            }
        }
        
        [XmlIgnoreAttribute()]
        public bool FullUpdateForOnlineIndexBuildSpecified {
            get {
                return this.fullUpdateForOnlineIndexBuildFieldSpecified;
            }
            set {
                this.fullUpdateForOnlineIndexBuildFieldSpecified = value;
            }
        }
        
        public string SpatialGuessWarning {
            get {
                if (SpatialGuessSpecified && SpatialGuess == true)
                    return MsSqlProfilerSR.SpatialGuess;
                return null;
            }
        }

        public string FullUpdateForOnlineIndexBuildWarning {
            get {
                if (FullUpdateForOnlineIndexBuildSpecified && FullUpdateForOnlineIndexBuild == true)
                    return MsSqlProfilerSR.FullUpdateForOnlineIndexBuild;
                return null;
            }
        }

        public string NoJoinPredicateWarning {
            get {
                if (NoJoinPredicateSpecified && NoJoinPredicate == true)
                    return MsSqlProfilerSR.NoJoinPredicate;
                return null;
            }
        }
    }
}
