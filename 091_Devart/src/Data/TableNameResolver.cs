/*
 * Gathers the distinct table names in a SQL tree by visiting it with TableNameCollector.
 * ResolveDataSources then maps each name to an EntityBase through br5 on the given MetadataSource,
 * while CollectTableNames returns the names themselves. Both return null, not an empty array, when
 * the tree holds no table. The names are read before the using block disposes the collector,
 * because Dispose drops the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Data
{
  internal static class TableNameResolver
  {
    internal static EntityBase[] ResolveDataSources(MetadataSource A_0, Devart.Data.Expressions.SqlNode A_1)
    {
      using (TableNameResolver.TableNameCollector collector = new TableNameResolver.TableNameCollector())
      {
        collector.Visit(A_1);
        string[] stringArray = collector.GetTableNames();
        if (stringArray == null)
          return (EntityBase[]) null;
        // The result follows HashSet enumeration order, which is not guaranteed to match the order
        // of the tables in the tree.
        return ((IEnumerable<string>) stringArray).Select<string, EntityBase>(new Func<string, EntityBase>(new TableNameResolver.ResolverClosure() { SourceMap = A_0 }.Resolve)).ToArray<EntityBase>();
      }
    }

    internal static string[] CollectTableNames(Devart.Data.Expressions.SqlNode A_0)
    {
      using (TableNameResolver.TableNameCollector collector = new TableNameResolver.TableNameCollector())
      {
        collector.Visit(A_0);
        return collector.GetTableNames();
      }
    }

    private sealed class TableNameCollector : Devart.Data.Expressions.SqlVisitor
    {
      /// <summary>
      /// Created only when the first table is visited, so it stays null for trees with no tables.
      /// </summary>
      private HashSet<string> tableNames;

      internal string[] GetTableNames()
      {
        if (this.tableNames != null)
        {
          string[] strArray = new string[this.tableNames.Count];
          int num = 0;
          foreach (string tableName in this.tableNames)
            strArray[num++] = tableName;
          return strArray;
        }
        return (string[]) null;
      }

      public override void Dispose()
      {
        if (this.tableNames != null)
        {
          this.tableNames.Clear();
          this.tableNames = (HashSet<string>) null;
        }
      }

      internal override void VisitTable(Devart.Data.Expressions.SqlTable expr)
      {
        if (this.tableNames == null)
          this.tableNames = new HashSet<string>();
        // The default comparer is case-sensitive, so names differing only in case are both kept,
        // while exact repeats are kept once.
        this.tableNames.Add(expr.Name);
        // Calling the base visitor keeps the traversal going below this node.
        base.VisitTable(expr);
      }
    }

    private sealed class ResolverClosure
    {
      public MetadataSource SourceMap;

      public EntityBase Resolve(string A_0)
      {
        return this.SourceMap.br5(A_0);
      }
    }
  }
}
