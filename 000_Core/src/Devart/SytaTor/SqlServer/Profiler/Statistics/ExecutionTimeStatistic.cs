using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Statistics
{
    /// <summary>A statement's CPU and elapsed times in milliseconds.</summary>
    public class ExecutionTimeStatistic
    {
        [XmlAttribute]
        public int CpuTime { get; set; }

        [XmlAttribute]
        public int ElapsedTime { get; set; }
    }
}
