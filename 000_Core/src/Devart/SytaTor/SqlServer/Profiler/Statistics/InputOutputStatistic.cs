using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Statistics
{
    /// <summary>The reads of one table by a statement (its scans, logical, physical and read-ahead reads, the same of its large objects).</summary>
    public class InputOutputStatistic
    {
        [XmlAttribute]
        public string TableName { get; set; }
        [XmlAttribute]
        public int ScanCount { get; set; }
        [XmlAttribute]
        public int LogicalReads { get; set; }
        [XmlAttribute]
        public int PhysicalReads { get; set; }
        [XmlAttribute]
        public int ReadAheadReads { get; set; }
        [XmlAttribute]
        public int LobLogicalReads { get; set; }
        [XmlAttribute]
        public int LobPhysicalReads { get; set; }
        [XmlAttribute]
        public int LobReadAheadReads { get; set; }
    }
}
