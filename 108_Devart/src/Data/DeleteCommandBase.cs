/*
 * Prepares and runs a delete against a table described by the statement. Construction rejects
 * RETURNING and non-deletable tables. It then builds either a SELECT of every table field for
 * preview mode, or a delete command plus an optional SELECT that fetches the keys of the rows to
 * delete. Read follows whichever path was prepared. In preview mode it returns the selected rows.
 * With a key select, it streams the selected keys into the delete command. Otherwise it runs the
 * delete directly with merged parameters.
 */
using System;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data
{
  internal abstract class DeleteCommandBase<T0, T1> : DmlStatementBuilder<T0, SqlDelete> where T0: IDataCommand
  {
    private bool isPreview;
    private IDataReaderCore deleteCommand;
    private IDataReaderCore selectCommand;
    private IParameterCollection deleteParameters;
    protected SqlDelete statement;
    internal DeleteCommandBase(T0 dataProvider, SqlDelete deletestm)
      : base(dataProvider, deletestm)
    {
      // The statement field holds the delete only while Initialize runs and is null afterwards.
      statement = deletestm;
      Initialize(deletestm);
      statement = null;
    }

    protected override void ReleaseResources(bool disposing)
    {
      if (disposing)
      {
        if (selectCommand != null)
        {
          selectCommand.Dispose();
          selectCommand = null;
        }

        if (deleteCommand != null)
        {
          deleteCommand.Dispose();
          deleteCommand = null;
        }
      }

      base.ReleaseResources(disposing);
    }

    public override IDataRecordReader Read(IParameterCollection parameters, FetchMode behavior)
    {
      IDataRecordReader rr = null;
      if (selectCommand != null)
      {
        if (isPreview)
          return new cs(selectCommand.Read(parameters, behavior), -1);
        // The key reader is disposed once the delete command has consumed it, and only the delete
        // command's reader is returned.
        using (IDataRecordReader ldr = selectCommand.Read(parameters, behavior))
          rr = deleteCommand.bm3(new bw(ldr));
      }
      else
      {
        // Caller parameters are merged into the parameters built from the statement when both
        // exist. Otherwise whichever collection is non-null is passed on.
        if (parameters != null && deleteParameters != null)
          deleteParameters.fq(parameters);
        rr = deleteCommand.Read(deleteParameters ?? parameters, behavior);
      }

      return rr;
    }

    private void Initialize(SqlDelete delete)
    {
      if (delete.HasReturning)
        throw new InvalidOperationException("RETURNING is not supported by DELETE statement.");
      if (!a().Deletable)
        throw new InvalidOperationException(string.Format("Table '{0}' does not support DELETE statement.", a().Name));

      // The assignment inside the condition stores the preview flag that Read checks later.
      if ((isPreview = delete.Preview))
      {
        SqlSelect sqlSelect = new SqlSelect();
        sqlSelect.From = (SqlTable)delete.Table.Clone();
        if (delete.Where != null)
          sqlSelect.Where = (SqlNode)delete.Where.Clone();

        // One column is added per table field, with the alias equal to the name, so preview rows
        // carry every field under its own name.
        foreach (ColumnDefinition jsonMetadataColumn in a().Fields)
        {
          SqlSelect sqlSelect1 = sqlSelect;
          SqlColumn sqlColumn = new SqlColumn();
          sqlColumn.Name = jsonMetadataColumn.Name;
          sqlColumn.Alias = jsonMetadataColumn.Name;
          sqlSelect1.AddColumn(sqlColumn);
        }
        selectCommand = g().CreateStatement(sqlSelect, false);
      }
      else
      {
        SqlSelect keySelect;
        SqlDelete sqlDelete = BuildDelete(delete, ik(a()), out keySelect);
        // Only when the WHERE builder produced a key select does Read take the two-step
        // select-then-delete path.
        if (keySelect != null)
          selectCommand = g().CreateStatement(keySelect, false);
        deleteCommand = CreateCommand(sqlDelete);
      }
    }

    private SqlDelete BuildDelete(SqlDelete delete, ColumnDefinition[] keyColumns, out SqlSelect keySelect)
    {
      // Falls back to a new a3 instance when av.a returns null, so deleteParameters is never null
      // after this line.
      deleteParameters = av.a(delete) ?? new a3();

      SqlDelete sqlDelete = new SqlDelete();
      sqlDelete.Table = (SqlTable)delete.Table.Clone();
      sqlDelete.Where = DmlStatementBuilder<T0, SqlDelete>.a(delete.Table, delete.Where, keyColumns, null, deleteParameters, out keySelect);
      return sqlDelete;
    }
    protected abstract class DeleteBinding : StatementExecutorBase<T0, T1, SqlDelete>
    {
      public DeleteBinding(T0 jSonProvider, SqlDelete stmt) : base(jSonProvider, stmt) { }
      protected override ISchemaProvider ResolveTable(SqlDelete stmt)
      {
        return this.h().bo7(stmt.Table.Name);
      }

      /// <summary>
      /// Returns null because deletes produce no returned columns, which matches the RETURNING
      /// check in Initialize.
      /// </summary>
      protected override ColumnInfoCollection BuildReturning(ISchemaProvider table, SqlDelete stmt)
      {
        return null;
      }
    }
  }
}
