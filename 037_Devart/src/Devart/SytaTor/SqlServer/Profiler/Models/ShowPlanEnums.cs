using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum BaseStmtInfoTypeStatementOptmEarlyAbortReason {
        
        /// <remarks/>
        TimeOut,
        
        /// <remarks/>
        MemoryLimitExceeded,
        
        /// <remarks/>
        GoodEnoughPlanFound,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum CloneAccessScopeType {
        
        /// <remarks/>
        Primary,
        
        /// <remarks/>
        Secondary,
        
        /// <remarks/>
        Both,
        
        /// <remarks/>
        Either,
        
        /// <remarks/>
        ExactMatch,
        
        /// <remarks/>
        Local,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum ColumnGroupTypeUsage {
        
        /// <remarks/>
        EQUALITY,
        
        /// <remarks/>
        INEQUALITY,
        
        /// <remarks/>
        INCLUDE,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum CompareOpType {
        
        /// <remarks/>
        [XmlEnumAttribute("BINARY IS")]
        BINARYIS,
        
        /// <remarks/>
        [XmlEnumAttribute("BOTH NULL")]
        BOTHNULL,
        
        /// <remarks/>
        EQ,
        
        /// <remarks/>
        GE,
        
        /// <remarks/>
        GT,
        
        /// <remarks/>
        IS,
        
        /// <remarks/>
        [XmlEnumAttribute("IS NOT")]
        ISNOT,
        
        /// <remarks/>
        [XmlEnumAttribute("IS NOT NULL")]
        ISNOTNULL,
        
        /// <remarks/>
        [XmlEnumAttribute("IS NULL")]
        ISNULL,
        
        /// <remarks/>
        LE,
        
        /// <remarks/>
        LT,
        
        /// <remarks/>
        NE,
        
        /// <remarks/>
        [XmlEnumAttribute("ONE NULL")]
        ONENULL,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum CursorPlanTypeCursorConcurrency {
        
        /// <remarks/>
        [XmlEnumAttribute("Read Only")]
        ReadOnly,
        
        /// <remarks/>
        Pessimistic,
        
        /// <remarks/>
        Optimistic,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum CursorPlanTypeOperationOperationType {
        
        /// <remarks/>
        FetchQuery,
        
        /// <remarks/>
        PopulateQuery,
        
        /// <remarks/>
        RefreshQuery,
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum CursorType {
        
        /// <remarks/>
        Dynamic,
        
        /// <remarks/>
        FastForward,
        
        /// <remarks/>
        Keyset,
        
        /// <remarks/>
        SnapShot,
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum ExecutionModeType {
        
        /// <remarks/>
        Row,
        
        /// <remarks/>
        Batch,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan", IncludeInSchema=false)]
    public enum ItemChoiceType {
        
        /// <remarks/>
        Assert,
        
        /// <remarks/>
        BatchHashTableBuild,
        
        /// <remarks/>
        Bitmap,
        
        /// <remarks/>
        Collapse,
        
        /// <remarks/>
        ComputeScalar,
        
        /// <remarks/>
        Concat,
        
        /// <remarks/>
        ConstantScan,
        
        /// <remarks/>
        CreateIndex,
        
        /// <remarks/>
        DeletedScan,
        
        /// <remarks/>
        Extension,
        
        /// <remarks/>
        Filter,
        
        /// <remarks/>
        ForeignKeyReferencesCheck,
        
        /// <remarks/>
        Generic,
        
        /// <remarks/>
        Hash,
        
        /// <remarks/>
        IndexScan,
        
        /// <remarks/>
        InsertedScan,
        
        /// <remarks/>
        LogRowScan,
        
        /// <remarks/>
        Merge,
        
        /// <remarks/>
        MergeInterval,
        
        /// <remarks/>
        NestedLoops,
        
        /// <remarks/>
        OnlineIndex,
        
        /// <remarks/>
        Parallelism,
        
        /// <remarks/>
        ParameterTableScan,
        
        /// <remarks/>
        PrintDataflow,
        
        /// <remarks/>
        Put,
        
        /// <remarks/>
        RemoteFetch,
        
        /// <remarks/>
        RemoteModify,
        
        /// <remarks/>
        RemoteQuery,
        
        /// <remarks/>
        RemoteRange,
        
        /// <remarks/>
        RemoteScan,
        
        /// <remarks/>
        RowCountSpool,
        
        /// <remarks/>
        ScalarInsert,
        
        /// <remarks/>
        Segment,
        
        /// <remarks/>
        Sequence,
        
        /// <remarks/>
        SequenceProject,
        
        /// <remarks/>
        SimpleUpdate,
        
        /// <remarks/>
        Sort,
        
        /// <remarks/>
        Split,
        
        /// <remarks/>
        Spool,
        
        /// <remarks/>
        StreamAggregate,
        
        /// <remarks/>
        Switch,
        
        /// <remarks/>
        TableScan,
        
        /// <remarks/>
        TableValuedFunction,
        
        /// <remarks/>
        Top,
        
        /// <remarks/>
        TopSort,
        
        /// <remarks/>
        Update,
        
        /// <remarks/>
        WindowAggregate,
        
        /// <remarks/>
        WindowSpool,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum OrderType {
        
        /// <remarks/>
        BACKWARD,
        
        /// <remarks/>
        FORWARD,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum ParallelismTypeActivationType {
        
        /// <remarks/>
        CloneLocation,
        
        /// <remarks/>
        Resource,
        
        /// <remarks/>
        SingleBrick,
        
        /// <remarks/>
        Region,
    }
    
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public enum PartitionType {
        
        /// <remarks/>
        Broadcast,
        
        /// <remarks/>
        Demand,
        
        /// <remarks/>
        Hash,
        
        /// <remarks/>
        NoPartitioning,
        
        /// <remarks/>
        Range,
        
        /// <remarks/>
        RoundRobin,
        
        /// <remarks/>
        CloneLocation,
    }
}
