// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: what every statement of a plan has (its text, kind, id, estimates and SET options).
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [XmlInclude(typeof(StmtSimpleType))]
    [XmlInclude(typeof(StmtCondType))]
    [XmlInclude(typeof(StmtCursorType))]
    [XmlInclude(typeof(StmtReceiveType))]
    [XmlInclude(typeof(StmtUseDbType))]
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class BaseStmtInfoType
    {
        public SetOptionsType StatementSetOptions { get; set; }
        [XmlAttribute]
        public int StatementCompId { get; set; }
        [XmlIgnore]
        public bool StatementCompIdSpecified { get; set; }
        [XmlAttribute]
        public double StatementEstRows { get; set; }
        [XmlIgnore]
        public bool StatementEstRowsSpecified { get; set; }
        [XmlAttribute]
        public int StatementId { get; set; }
        [XmlIgnore]
        public bool StatementIdSpecified { get; set; }
        [XmlAttribute]
        public string StatementOptmLevel { get; set; }
        [XmlAttribute]
        public BaseStmtInfoTypeStatementOptmEarlyAbortReason StatementOptmEarlyAbortReason { get; set; }
        [XmlIgnore]
        public bool StatementOptmEarlyAbortReasonSpecified { get; set; }
        [XmlAttribute]
        public string CardinalityEstimationModelVersion { get; set; }
        [XmlAttribute]
        public double StatementSubTreeCost { get; set; }
        [XmlIgnore]
        public bool StatementSubTreeCostSpecified { get; set; }
        [XmlAttribute]
        public string StatementText { get; set; }
        [XmlAttribute]
        public string StatementType { get; set; }
        [XmlAttribute]
        public string QueryHash { get; set; }
        [XmlAttribute]
        public string QueryPlanHash { get; set; }
        [XmlAttribute]
        public bool RetrievedFromCache { get; set; }
        [XmlIgnore]
        public bool RetrievedFromCacheSpecified { get; set; }
        [XmlAttribute]
        public string ParameterizedText { get; set; }
        [XmlAttribute]
        public string PlanGuideDB { get; set; }
        [XmlAttribute]
        public string PlanGuideName { get; set; }
    }
}
