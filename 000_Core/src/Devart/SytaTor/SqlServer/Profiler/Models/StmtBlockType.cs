// Part of the SQL Server showplan XML model that 037/038's profiler reads (XmlSerializer classes of the showplan namespace), written from its callers: a block of statements.
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    [Serializable]
    [XmlType(Namespace = "http://schemas.microsoft.com/sqlserver/2004/07/showplan")]
    public class StmtBlockType
    {
        [XmlElement("StmtCond", typeof(StmtCondType))]
        [XmlElement("StmtCursor", typeof(StmtCursorType))]
        [XmlElement("StmtReceive", typeof(StmtReceiveType))]
        [XmlElement("StmtSimple", typeof(StmtSimpleType))]
        [XmlElement("StmtUseDb", typeof(StmtUseDbType))]
        public BaseStmtInfoType[] Items { get; set; }

        /// <summary>The statement with this id in the block, in a condition's branches included, or null.</summary>
        internal static BaseStmtInfoType Find(StmtBlockType block, int statementId)
        {
            if (block == null || block.Items == null)
                return null;
            foreach (var statement in block.Items)
            {
                if (statement.StatementIdSpecified && statement.StatementId == statementId)
                    return statement;
                var condition = statement as StmtCondType;
                if (condition != null)
                {
                    var found = Find(condition.Then?.Statements, statementId) ?? Find(condition.Else?.Statements, statementId);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }
    }
}
