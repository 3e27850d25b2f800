// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: the physical operations of a plan's operators; the order puts together the ranges the statement column compares (from Sort to Clustered Index Update the index operators shown with a non-clustered kind, from Nested Loops to Stream Aggregate those shown with a clustered kind).
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum PhysicalOpType
    {
        [XmlEnum("Adaptive Join")]
        AdaptiveJoin,
        Assert,
        [XmlEnum("Batch Hash Table Build")]
        BatchHashTableBuild,
        Bitmap,
        Collapse,
        [XmlEnum("Columnstore Index Delete")]
        ColumnstoreIndexDelete,
        [XmlEnum("Columnstore Index Insert")]
        ColumnstoreIndexInsert,
        [XmlEnum("Columnstore Index Merge")]
        ColumnstoreIndexMerge,
        [XmlEnum("Columnstore Index Scan")]
        ColumnstoreIndexScan,
        [XmlEnum("Columnstore Index Update")]
        ColumnstoreIndexUpdate,
        [XmlEnum("Compute Scalar")]
        ComputeScalar,
        Concatenation,
        [XmlEnum("Constant Scan")]
        ConstantScan,
        [XmlEnum("Constant Table Get")]
        ConstantTableGet,
        [XmlEnum("Deleted Scan")]
        DeletedScan,
        Filter,
        [XmlEnum("Foreign Key References Check")]
        ForeignKeyReferencesCheck,
        Generic,
        [XmlEnum("Hash Match")]
        HashMatch,
        Insert,
        [XmlEnum("Inserted Scan")]
        InsertedScan,
        [XmlEnum("Key Lookup")]
        KeyLookup,
        [XmlEnum("Log Row Scan")]
        LogRowScan,
        [XmlEnum("Merge Interval")]
        MergeInterval,
        [XmlEnum("Merge Join")]
        MergeJoin,
        [XmlEnum("Online Index Insert")]
        OnlineIndexInsert,
        Parallelism,
        [XmlEnum("Parameter Table Scan")]
        ParameterTableScan,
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
        [XmlEnum("RID Lookup")]
        RIDLookup,
        [XmlEnum("Row Count Spool")]
        RowCountSpool,
        Segment,
        Sequence,
        [XmlEnum("Sequence Project")]
        SequenceProject,
        Split,
        Switch,
        [XmlEnum("Table-valued function")]
        TableValuedFunction,
        [XmlEnum("Table Delete")]
        TableDelete,
        [XmlEnum("Table Insert")]
        TableInsert,
        [XmlEnum("Table Scan")]
        TableScan,
        [XmlEnum("Table Spool")]
        TableSpool,
        [XmlEnum("Table Update")]
        TableUpdate,
        [XmlEnum("Table Merge")]
        TableMerge,
        [XmlEnum("TFP Predicate")]
        TFPPredicate,
        Top,
        UDX,
        [XmlEnum("Window Aggregate")]
        WindowAggregate,
        [XmlEnum("Window Spool")]
        WindowSpool,
        Sort,
        [XmlEnum("Index Delete")]
        IndexDelete,
        [XmlEnum("Index Insert")]
        IndexInsert,
        [XmlEnum("Index Scan")]
        IndexScan,
        [XmlEnum("Index Seek")]
        IndexSeek,
        [XmlEnum("Index Spool")]
        IndexSpool,
        [XmlEnum("Index Update")]
        IndexUpdate,
        [XmlEnum("Clustered Index Update")]
        ClusteredIndexUpdate,
        [XmlEnum("Nested Loops")]
        NestedLoops,
        [XmlEnum("Clustered Index Delete")]
        ClusteredIndexDelete,
        [XmlEnum("Clustered Index Insert")]
        ClusteredIndexInsert,
        [XmlEnum("Clustered Index Merge")]
        ClusteredIndexMerge,
        [XmlEnum("Clustered Index Scan")]
        ClusteredIndexScan,
        [XmlEnum("Clustered Index Seek")]
        ClusteredIndexSeek,
        [XmlEnum("Clustered Update")]
        ClusteredUpdate,
        [XmlEnum("Stream Aggregate")]
        StreamAggregate,
    }
}
