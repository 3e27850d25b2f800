// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: a statement's query plan: its top operator, warnings, missing indexes and compile figures.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class QueryPlanType
    {
        public InternalInfoType InternalInfo { get; set; }
        public ThreadStatType ThreadStat { get; set; }
        [XmlArrayItem("MissingIndexGroup", IsNullable = false)]
        public MissingIndexGroupType[] MissingIndexes { get; set; }
        public WarningsType Warnings { get; set; }
        public RelOpType RelOp { get; set; }
        [XmlArrayItem("ColumnReference", IsNullable = false)]
        public ColumnReferenceType[] ParameterList { get; set; }
        [XmlAttribute]
        public int DegreeOfParallelism { get; set; }
        [XmlIgnore]
        public bool DegreeOfParallelismSpecified { get; set; }
        [XmlAttribute]
        public int EffectiveDegreeOfParallelism { get; set; }
        [XmlIgnore]
        public bool EffectiveDegreeOfParallelismSpecified { get; set; }
        [XmlAttribute]
        public string NonParallelPlanReason { get; set; }
        [XmlAttribute]
        public ulong MemoryGrant { get; set; }
        [XmlIgnore]
        public bool MemoryGrantSpecified { get; set; }
        [XmlAttribute]
        public ulong CachedPlanSize { get; set; }
        [XmlIgnore]
        public bool CachedPlanSizeSpecified { get; set; }
        [XmlAttribute]
        public ulong CompileTime { get; set; }
        [XmlIgnore]
        public bool CompileTimeSpecified { get; set; }
        [XmlAttribute]
        public ulong CompileCPU { get; set; }
        [XmlIgnore]
        public bool CompileCPUSpecified { get; set; }
        [XmlAttribute]
        public ulong CompileMemory { get; set; }
        [XmlIgnore]
        public bool CompileMemorySpecified { get; set; }
        [XmlAttribute]
        public bool UsePlan { get; set; }
        [XmlIgnore]
        public bool UsePlanSpecified { get; set; }
    }
}
