// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: an insert, update or delete of a table or index and its input.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class UpdateType : RowsetType
    {
        public ScalarExpressionType SetPredicate { get; set; }
        public RelOpType RelOp { get; set; }
        [XmlAttribute]
        public bool DMLRequestSort { get; set; }
        [XmlIgnore]
        public bool DMLRequestSortSpecified { get; set; }
    }
}
