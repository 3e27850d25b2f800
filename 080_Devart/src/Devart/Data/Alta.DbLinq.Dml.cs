/*
 * Plans a DELETE when the builder is constructed and runs it on Read. The constructor passes the
 * AST to ValidateDelete, which rejects RETURNING and non-deletable tables, then prepares either a
 * preview SELECT of the affected rows or the real DELETE plus, when BuildSelectStatement yields
 * one, a SELECT whose rows feed it. Read chooses its path by which commands exist, and
 * ReleaseResources disposes both.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Data.Expressions;
using System.Data.Common;

namespace Devart.Data
{
    internal abstract class DeleteBuilderBase<TConnection, TResult>
        : DmlStatementBuilder<TConnection, SqlDelete>

        where TConnection : IDataCommand
    {
        protected SqlDelete SqlAst { get; set; }

        internal DeleteBuilderBase(TConnection connection, SqlDelete ast)
            : base(connection, ast)
        {
            // SqlAst holds the statement only while ValidateDelete runs and is null afterwards, so
            // members reading it see the statement only during validation.
            SqlAst = ast;
            ValidateDelete(ast);
            SqlAst = null;
        }

        protected override void ReleaseResources(bool disposing)
        {
            if (disposing)
            {
                if (resultCommmand != null)
                {
                    resultCommmand.Dispose();
                    resultCommmand = null;
                }
                if (mainCommmand != null)
                {
                    mainCommmand.Dispose();
                    mainCommmand = null;
                }
            }
            base.ReleaseResources(disposing);
        }

        public override IDataRecordReader Read(IParameterCollection parameters, FetchMode mode)
        {
            IDataRecordReader reader = null;
            // A non-null resultCommmand means preview mode or a key SELECT; in the second case its
            // reader goes to mainCommmand.ReadRow and is disposed when ReadRow returns, so it has
            // to be consumed within that call.
            if (resultCommmand != null)
            {
                // Preview returns the SELECT rows themselves wrapped with -1, and the DELETE is
                // never run.
                if (deletePreview)
                    return new RecordWrapper(resultCommmand.Read(parameters, mode), -1);
                using (IDataRecordReader r = resultCommmand.Read(parameters, mode))
                    reader = mainCommmand.ReadRow(new ReaderParameters(r));
            }
            else
            {
                // Caller parameters are appended to the stored collection itself, so they stay in
                // it for later Read calls; with no stored collection the caller's one is passed on
                // directly.
                if (parameters != null && this.deleteParameters != null)
                    this.deleteParameters.AddRange(parameters);
                reader = mainCommmand.Read(deleteParameters ?? parameters, mode);
            }
            return reader;
        }

        #region Execute Delete

        private bool deletePreview;
        private IDataReaderCore mainCommmand;
        private IDataReaderCore resultCommmand;
        private IParameterCollection deleteParameters;

        private void ValidateDelete(SqlDelete statement)
        {
            if (statement.HasReturning)
                throw new InvalidOperationException("RETURNING is not supported by DELETE statement.");

            if (!Table.Deletable)
                throw new InvalidOperationException(string.Format("Table '{0}' does not support DELETE statement.", Table.Name));

            this.deletePreview = statement.Preview;
            if (deletePreview)
            {
                SqlSelect s = new SqlSelect();
                s.From = (SqlTable)statement.Table.Clone();
                if (statement.Where != null)
                    s.Where = (SqlNode)statement.Where.Clone();

                // Each table field is selected under its own name as alias; without a WHERE the
                // preview covers every row.
                foreach (ColumnMetadata c in Table.Fields)
                    s.AddColumn(new SqlColumn { Name = c.Name, Alias = c.Name });
                resultCommmand = GetConnection().Execute(s, false);
            }
            else
            {
                SqlSelect s;
                SqlDelete d = PrepareDmlMainCommand(statement, GetPrimaryKeyColumns(Table), out s);
                if (s != null)
                    resultCommmand = GetConnection().Execute(s, false);
                mainCommmand = CreateSelectForStatement(d);
            }
        }

        private SqlDelete PrepareDmlMainCommand(SqlDelete ast, ColumnMetadata[] keyColumns, out SqlSelect whereSelect)
        {
            // Falls back to an empty collection, so BuildSelectStatement and the later AddRange in
            // Read get a non-null collection.
            this.deleteParameters = ParameterCollector.CollectParameters(ast) ?? new ParameterCollection();

            SqlDelete d = new SqlDelete();
            d.Table = (SqlTable)ast.Table.Clone();
            d.Where = BuildSelectStatement(ast.Table, ast.Where, keyColumns, (Dictionary<string, ColumnMetadata>)null, this.deleteParameters, out whereSelect);

            return d;
        }
        #endregion

        protected abstract class TableResolver : StatementExecutorBase<TConnection, TResult, SqlDelete>
        {
            public TableResolver(TConnection connection, SqlDelete statement)
                : base(connection, statement)
            {
            }

            protected override ISchemaProvider ResolveTable(SqlDelete statement)
            {
                return this.GetMetadataSource().GetColumn(statement.Table.Name);
            }

            /// <summary>
            /// No returning columns are described, matching ValidateDelete, which throws for any
            /// RETURNING clause.
            /// </summary>
            protected override ColumnInfoCollection BuildReturning(ISchemaProvider table, SqlDelete statement)
            {
                return null;
            }
        }
    }
}
