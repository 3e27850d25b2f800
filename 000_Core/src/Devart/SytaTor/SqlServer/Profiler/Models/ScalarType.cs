// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: a scalar expression: its text and its operator.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class ScalarType
    {
        [XmlElement("Assign", typeof(AssignType))]
        [XmlElement("Intrinsic", typeof(IntrinsicType))]
        [XmlElement("Logical", typeof(LogicalType))]
        [XmlElement("MultipleAssign", typeof(MultAssignType))]
        [XmlElement("ScalarExpressionList", typeof(ScalarExpressionListType))]
        [XmlElement("Sequence", typeof(ScalarSequenceType))]
        [XmlElement("Subquery", typeof(SubqueryType))]
        public object Item { get; set; }
        [XmlAttribute]
        public string ScalarString { get; set; }
        public override string ToString()
        {
            return ScalarString ?? (Item == null ? string.Empty : Item.ToString());
        }
    }
}
