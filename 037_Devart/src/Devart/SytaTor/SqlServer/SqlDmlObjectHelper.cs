/*
 * Supplies SQL Server statements to run around a DML operation and decides which columns may be
 * written. When any inserted column is an identity column, GetPreDmlStatements returns SET
 * IDENTITY_INSERT ON and prepares the matching OFF statement. GetPostDmlStatements returns the
 * list built by the most recent GetPreDmlStatements call, so that call must come first. Timestamp
 * columns are never inserted or updated, and identity columns are never updated.
 */
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.SqlServer
{
    class SqlDmlObjectHelper : IDmlObjectHelper
    {
        public bool PreDmlModifiesSessionIrreversibly
        {
            get { return false; }
        }

        IList<string> postDmlStatements;
        public IList<string> GetPreDmlStatements(IDbTable dmlTable, IList<int> insertIndexList)
        {
            List<string> preDmlStatements = new List<string>();
            postDmlStatements = new List<string>();

            // The post list has already been reset, so a null index list leaves no post
            // statements.
            if (insertIndexList == null)
                return new String[] { };

            foreach (int insertIndex in insertIndexList)
            {
                if (((Devart.SytaTor.DbObjects.SqlServer.SqlColumn)dmlTable.Columns[insertIndex]).IsIdentity)
                {
                    preDmlStatements.Add(string.Format("SET IDENTITY_INSERT {0} ON", dmlTable.FullName));
                    postDmlStatements.Add(string.Format("SET IDENTITY_INSERT {0} OFF", dmlTable.FullName));
                    // One ON/OFF pair per table is enough, so the scan stops at the first identity
                    // column.
                    break;
                }
            }

            return preDmlStatements;
        }

        public IList<string> GetPostDmlStatements()
        {
            return postDmlStatements;
        }

        public bool CanInsertInto(IDbColumn column)
        {
            return column.DataType.Name != "timestamp" ;
        }

        public bool CanUpdateColumn(IDbColumn column)
        {
            return column.DataType.Name != "timestamp" && !((Devart.SytaTor.DbObjects.SqlServer.SqlColumn)column).IsIdentity;
        }
    }
}
