// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: the logical operations of a plan's operators.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum LogicalOpType
    {
        Aggregate,
        [XmlEnum("Anti Diff")]
        AntiDiff,
        Assert,
        [XmlEnum("Async Concat")]
        AsyncConcat,
        [XmlEnum("Batch Hash Table Build")]
        BatchHashTableBuild,
        [XmlEnum("Bitmap Create")]
        BitmapCreate,
        [XmlEnum("Clustered Index Scan")]
        ClusteredIndexScan,
        [XmlEnum("Clustered Index Seek")]
        ClusteredIndexSeek,
        [XmlEnum("Clustered Update")]
        ClusteredUpdate,
        Collapse,
        [XmlEnum("Compute Scalar")]
        ComputeScalar,
        Concatenation,
        [XmlEnum("Constant Scan")]
        ConstantScan,
        [XmlEnum("Constant Table Get")]
        ConstantTableGet,
        [XmlEnum("Cross Join")]
        CrossJoin,
        Delete,
        [XmlEnum("Deleted Scan")]
        DeletedScan,
        [XmlEnum("Distinct Sort")]
        DistinctSort,
        Distinct,
        [XmlEnum("Distribute Streams")]
        DistributeStreams,
        [XmlEnum("Eager Spool")]
        EagerSpool,
        Filter,
        [XmlEnum("Flow Distinct")]
        FlowDistinct,
        [XmlEnum("Foreign Key References Check")]
        ForeignKeyReferencesCheck,
        [XmlEnum("Full Outer Join")]
        FullOuterJoin,
        [XmlEnum("Gather Streams")]
        GatherStreams,
        Generic,
        [XmlEnum("Index Scan")]
        IndexScan,
        [XmlEnum("Index Seek")]
        IndexSeek,
        [XmlEnum("Inner Join")]
        InnerJoin,
        Insert,
        [XmlEnum("Inserted Scan")]
        InsertedScan,
        Intersect,
        [XmlEnum("Intersect All")]
        IntersectAll,
        [XmlEnum("Lazy Spool")]
        LazySpool,
        [XmlEnum("Left Anti Semi Join")]
        LeftAntiSemiJoin,
        [XmlEnum("Left Diff")]
        LeftDiff,
        [XmlEnum("Left Diff All")]
        LeftDiffAll,
        [XmlEnum("Left Outer Join")]
        LeftOuterJoin,
        [XmlEnum("Left Semi Join")]
        LeftSemiJoin,
        [XmlEnum("Log Row Scan")]
        LogRowScan,
        Merge,
        [XmlEnum("Merge Interval")]
        MergeInterval,
        [XmlEnum("Merge Stats")]
        MergeStats,
        [XmlEnum("Local Stats")]
        LocalStats,
        [XmlEnum("Parameter Table Scan")]
        ParameterTableScan,
        [XmlEnum("Partial Aggregate")]
        PartialAggregate,
        Print,
        Put,
        Rank,
        [XmlEnum("Remote Delete")]
        RemoteDelete,
        [XmlEnum("Remote Index Scan")]
        RemoteIndexScan,
        [XmlEnum("Remote Index Seek")]
        RemoteIndexSeek,
        [XmlEnum("Remote Insert")]
        RemoteInsert,
        [XmlEnum("Remote Query")]
        RemoteQuery,
        [XmlEnum("Remote Scan")]
        RemoteScan,
        [XmlEnum("Remote Update")]
        RemoteUpdate,
        [XmlEnum("Repartition Streams")]
        RepartitionStreams,
        [XmlEnum("RID Lookup")]
        RIDLookup,
        [XmlEnum("Right Anti Semi Join")]
        RightAntiSemiJoin,
        [XmlEnum("Right Diff")]
        RightDiff,
        [XmlEnum("Right Diff All")]
        RightDiffAll,
        [XmlEnum("Right Outer Join")]
        RightOuterJoin,
        [XmlEnum("Right Semi Join")]
        RightSemiJoin,
        Segment,
        Sequence,
        Sort,
        Split,
        Switch,
        [XmlEnum("Table-valued function")]
        TableValuedFunction,
        [XmlEnum("Table Scan")]
        TableScan,
        Top,
        [XmlEnum("Top N Sort")]
        TopNSort,
        UDX,
        Union,
        [XmlEnum("Union All")]
        UnionAll,
        Update,
        [XmlEnum("Window Aggregate")]
        WindowAggregate,
        [XmlEnum("Window Spool")]
        WindowSpool,
        [XmlEnum("Key Lookup")]
        KeyLookup,
        Apply,
    }
}
