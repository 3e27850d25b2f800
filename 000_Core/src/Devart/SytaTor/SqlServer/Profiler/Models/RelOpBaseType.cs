// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: what every operator's element has; the operator's inputs stand in its RelOp member, which the view models read.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [XmlInclude(typeof(RowsetType))]
    [XmlInclude(typeof(IndexScanType))]
    [XmlInclude(typeof(TableScanType))]
    [XmlInclude(typeof(CreateIndexType))]
    [XmlInclude(typeof(UpdateType))]
    [XmlInclude(typeof(SimpleUpdateType))]
    [XmlInclude(typeof(ScalarInsertType))]
    [XmlInclude(typeof(SimpleIteratorOneChildType))]
    [XmlInclude(typeof(FilterType))]
    [XmlInclude(typeof(ComputeScalarType))]
    [XmlInclude(typeof(ConcatType))]
    [XmlInclude(typeof(SwitchType))]
    [XmlInclude(typeof(ConstantScanType))]
    [XmlInclude(typeof(CollapseType))]
    [XmlInclude(typeof(BitmapType))]
    [XmlInclude(typeof(BatchHashTableBuildType))]
    [XmlInclude(typeof(HashType))]
    [XmlInclude(typeof(MergeType))]
    [XmlInclude(typeof(NestedLoopsType))]
    [XmlInclude(typeof(ParallelismType))]
    [XmlInclude(typeof(SortType))]
    [XmlInclude(typeof(TopSortType))]
    [XmlInclude(typeof(StreamAggregateType))]
    [XmlInclude(typeof(SegmentType))]
    [XmlInclude(typeof(SequenceType))]
    [XmlInclude(typeof(SpoolType))]
    [XmlInclude(typeof(SplitType))]
    [XmlInclude(typeof(TableValuedFunctionType))]
    [XmlInclude(typeof(TopType))]
    [XmlInclude(typeof(UDXType))]
    [XmlInclude(typeof(WindowType))]
    [XmlInclude(typeof(GenericType))]
    [XmlInclude(typeof(RemoteType))]
    [XmlInclude(typeof(RemoteFetchType))]
    [XmlInclude(typeof(RemoteModifyType))]
    [XmlInclude(typeof(RemoteQueryType))]
    [XmlInclude(typeof(RemoteRangeType))]
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class RelOpBaseType
    {
        public InternalInfoType InternalInfo { get; set; }
        /// <summary>A name the view shows in place of the physical operator's (set by the profiler), or null.</summary>
        [XmlIgnore]
        public string CustomName { get; set; }
    }
}
