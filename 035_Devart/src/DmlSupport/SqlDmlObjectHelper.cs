/*
 * Supplies SQL Server statements to wrap a DML operation on a table, and rules for which columns
 * may be written. GetPreDmlStatements must run first because it rebuilds the list that
 * GetPostDmlStatements later returns, so the two form a paired ON/OFF bracket around the
 * operation.
 */
namespace DmlSupport
{
   internal class SqlDmlObjectHelper : Devart.SytaTor.IDmlObjectHelper
   {
	  /// <summary>
	  /// Filled by the most recent GetPreDmlStatements call and null until that method has run.
	  /// </summary>
	  private System.Collections.Generic.IList<string> postDmlStatements;

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public System.Collections.Generic.IList<string> GetPreDmlStatements(Devart.SytaTor.IDbTable table, System.Collections.Generic.IList<int> usedColumns)
      {
         System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
         this.postDmlStatements = new System.Collections.Generic.List<string>();
         // A null column list yields no statements and leaves the post list empty.
         if (usedColumns == null)
         {
            return new string[0];
         }
         foreach (int index in usedColumns)
         {
            if (((Devart.SytaTor.DbObjects.SqlServer.SqlColumn) table.Columns[index]).IsIdentity)
            {
               list.Add(string.Format("SET IDENTITY_INSERT {0} ON", table.FullName));
			   this.postDmlStatements.Add(string.Format("SET IDENTITY_INSERT {0} OFF", table.FullName));
               // One identity column is enough. For example, usedColumns [0, 2] with column 2 as
               // identity adds ON to the pre list and OFF to the post list once, then the loop
               // stops.
               break;
            }
         }
         return (System.Collections.Generic.IList<string>) list;
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      public System.Collections.Generic.IList<string> GetPostDmlStatements()
      {
         return this.postDmlStatements;
      }

      public bool PreDmlModifiesSessionIrreversibly
      {
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
         get
         {
            return false;
         }
      }

      public bool CanInsertInto(Devart.SytaTor.IDbColumn column)
      {
         return column.DataType.Name != "timestamp";
      }

      public bool CanUpdateColumn(Devart.SytaTor.IDbColumn column)
      {
         // Timestamp columns are never updatable, and other columns are updatable unless they are
         // identity columns. The cast requires the column to be a SqlColumn.
         if (column.DataType.Name != "timestamp")
            return !((Devart.SytaTor.DbObjects.SqlServer.SqlColumn) column).IsIdentity;
         else
            return false;
      }
   }
}
