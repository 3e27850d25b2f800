// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: the plan document (its batches of statements) and what the profiler keeps beside it.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [XmlRoot(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan", IsNullable = false)]
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ShowPlanXML
    {
        [XmlArrayItem("Batch", IsNullable = false)]
        [XmlArrayItem("Statements", typeof(StmtBlockType), IsNullable = false, NestingLevel = 1)]
        public StmtBlockType[][] BatchSequence { get; set; }
        [XmlAttribute]
        public string Version { get; set; }
        [XmlAttribute]
        public string Build { get; set; }
        [XmlAttribute]
        public bool ClusteredMode { get; set; }
        [XmlIgnore]
        public bool ClusteredModeSpecified { get; set; }
        /// <summary>The plan's XML as read.</summary>
        [XmlIgnore]
        public string Xml { get; set; }
        /// <summary>An actual plan (with run-time counters), not an estimated one.</summary>
        [XmlIgnore]
        public bool Actual { get; set; }
        /// <summary>A plan read from a running request.</summary>
        [XmlIgnore]
        public bool Live { get; set; }
        [XmlIgnore]
        public bool HasLiveStatistics { get; set; }
        [XmlIgnore]
        public bool LiveCanceled { get; set; }
        [XmlIgnore]
        public string SqlQuery { get; set; }

        /// <summary>The statement of the plan (nested ones included) with this id, or null.</summary>
        public BaseStmtInfoType GetStatement(int statementId)
        {
            if (BatchSequence == null)
                return null;
            foreach (var batch in BatchSequence)
                if (batch != null)
                    foreach (var block in batch)
                    {
                        var found = StmtBlockType.Find(block, statementId);
                        if (found != null)
                            return found;
                    }
            return null;
        }
    }
}
