// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: the run-time counters of an operator on one thread.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class RunTimeInformationTypeRunTimeCountersPerThread
    {
        [XmlAttribute]
        public int Thread { get; set; }
        [XmlAttribute]
        public int BrickId { get; set; }
        [XmlIgnore]
        public bool BrickIdSpecified { get; set; }
        [XmlAttribute]
        public ulong ActualRebinds { get; set; }
        [XmlIgnore]
        public bool ActualRebindsSpecified { get; set; }
        [XmlAttribute]
        public ulong ActualRewinds { get; set; }
        [XmlIgnore]
        public bool ActualRewindsSpecified { get; set; }
        [XmlAttribute]
        public ulong ActualRows { get; set; }
        [XmlAttribute]
        public ulong ActualRowsRead { get; set; }
        [XmlIgnore]
        public bool ActualRowsReadSpecified { get; set; }
        [XmlAttribute]
        public ulong Batches { get; set; }
        [XmlIgnore]
        public bool BatchesSpecified { get; set; }
        [XmlAttribute]
        public ulong ActualEndOfScans { get; set; }
        [XmlAttribute]
        public ulong ActualExecutions { get; set; }
        [XmlAttribute]
        public ExecutionModeType ActualExecutionMode { get; set; }
        [XmlIgnore]
        public bool ActualExecutionModeSpecified { get; set; }
        [XmlAttribute]
        public ulong FirstActiveTime { get; set; }
        [XmlIgnore]
        public bool FirstActiveTimeSpecified { get; set; }
        [XmlAttribute]
        public ulong LastActiveTime { get; set; }
        [XmlIgnore]
        public bool LastActiveTimeSpecified { get; set; }
        [XmlAttribute]
        public ulong OpenTime { get; set; }
        [XmlIgnore]
        public bool OpenTimeSpecified { get; set; }
        [XmlAttribute]
        public ulong FirstRowTime { get; set; }
        [XmlIgnore]
        public bool FirstRowTimeSpecified { get; set; }
        [XmlAttribute]
        public ulong LastRowTime { get; set; }
        [XmlIgnore]
        public bool LastRowTimeSpecified { get; set; }
        [XmlAttribute]
        public ulong CloseTime { get; set; }
        [XmlIgnore]
        public bool CloseTimeSpecified { get; set; }
        [XmlAttribute]
        public ulong ActualElapsedms { get; set; }
        [XmlIgnore]
        public bool ActualElapsedmsSpecified { get; set; }
        [XmlAttribute]
        public ulong ActualCPUms { get; set; }
        [XmlIgnore]
        public bool ActualCPUmsSpecified { get; set; }
        [XmlAttribute]
        public ulong ActualScans { get; set; }
        [XmlIgnore]
        public bool ActualScansSpecified { get; set; }
        [XmlAttribute]
        public ulong ActualLogicalReads { get; set; }
        [XmlIgnore]
        public bool ActualLogicalReadsSpecified { get; set; }
        [XmlAttribute]
        public ulong ActualPhysicalReads { get; set; }
        [XmlIgnore]
        public bool ActualPhysicalReadsSpecified { get; set; }
        [XmlAttribute]
        public ulong ActualReadAheads { get; set; }
        [XmlIgnore]
        public bool ActualReadAheadsSpecified { get; set; }
        [XmlAttribute]
        public ulong ActualLobLogicalReads { get; set; }
        [XmlIgnore]
        public bool ActualLobLogicalReadsSpecified { get; set; }
        [XmlAttribute]
        public ulong ActualLobPhysicalReads { get; set; }
        [XmlIgnore]
        public bool ActualLobPhysicalReadsSpecified { get; set; }
        [XmlAttribute]
        public ulong ActualLobReadAheads { get; set; }
        [XmlIgnore]
        public bool ActualLobReadAheadsSpecified { get; set; }
        [XmlAttribute]
        public ulong SegmentReads { get; set; }
        [XmlIgnore]
        public bool SegmentReadsSpecified { get; set; }
        [XmlAttribute]
        public ulong SegmentSkips { get; set; }
        [XmlIgnore]
        public bool SegmentSkipsSpecified { get; set; }
        [XmlAttribute]
        public ulong InputMemoryGrant { get; set; }
        [XmlIgnore]
        public bool InputMemoryGrantSpecified { get; set; }
        [XmlAttribute]
        public ulong OutputMemoryGrant { get; set; }
        [XmlIgnore]
        public bool OutputMemoryGrantSpecified { get; set; }
        [XmlAttribute]
        public ulong UsedMemoryGrant { get; set; }
        [XmlIgnore]
        public bool UsedMemoryGrantSpecified { get; set; }
    }
}
