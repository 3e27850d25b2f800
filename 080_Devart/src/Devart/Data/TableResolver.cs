/*
 * Collects the distinct names of the tables referenced in a SQL tree by walking it with
 * TableNameCollector. CollectTableNames returns those names, and ResolveTables maps each one
 * through source.GetColumn. The collector's set is created only when it meets a table, so a tree
 * with no tables yields null from both methods rather than an empty array.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.Data
{
    internal static class TableResolver
    {
        internal static ISchemaProvider[] ResolveTables(IColumnCollection source, Expressions.SqlNode sqlNode)
        {
            using (TableNameCollector schemaWriter = new TableNameCollector())
            {
                schemaWriter.Visit(sqlNode);
                string[] tableIdentifiers = schemaWriter.ToArray();
                // A table-free tree passes through as null; otherwise there is one resolved entry
                // per distinct name.
                return tableIdentifiers == null ? null : tableIdentifiers.Select(identifier => source.GetColumn(identifier)).ToArray();
            }
        }

        internal static string[] CollectTableNames(Expressions.SqlNode sqlNode)
        {
            using (TableNameCollector schemaWriter = new TableNameCollector())
            {
                schemaWriter.Visit(sqlNode);
                // ToArray is read inside the using block because Dispose empties and drops the
                // set.
                return schemaWriter.ToArray();
            }
        }

        private sealed class TableNameCollector : Expressions.SqlVisitor
        {
            private HashSet<string> tableNames;

            internal TableNameCollector()
            {
            }

            internal string[] ToArray()
            {
                if (tableNames != null)
                {
                    string[] tablesIdentifiers = new string[tableNames.Count];
                    int i = 0;
                    foreach (string item in tableNames)
                        tablesIdentifiers[i++] = item;
                    return tablesIdentifiers;
                }
                return null;
            }

            public override void Dispose()
            {
                if (tableNames != null)
                {
                    tableNames.Clear();
                    tableNames = null;
                }
            }

            internal override void VisitTable(Expressions.SqlTable expr)
            {
                if (tableNames == null)
                    tableNames = new HashSet<string>();
                // The default string comparer keeps names that differ only in case as separate
                // entries.
                tableNames.Add(expr.Name);
                base.VisitTable(expr);
            }
        }
    }
}
