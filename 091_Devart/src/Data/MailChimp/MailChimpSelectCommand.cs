/*
 * Runs SELECT and UNION queries against the MailChimp API. Statements are first rewritten against
 * the metadata source, and for the temp-table path the select is stripped of most clauses. Each
 * select becomes a SelectRowSource, which builds the API request in CreateResult and keeps it. In
 * ReadResult it passes that request back to the owner's CreateReader, so CreateResult must run
 * first. The reader type is chosen by the request's object name.
 */
using System;
using Devart.Data.Expressions;


namespace Devart.Data.MailChimp
{
  internal sealed class MailChimpSelectCommand : TempTableReaderBase<IApiConnection, ExpressionBase>
  {
    internal MailChimpSelectCommand(IApiConnection context, SqlUnion selectStatement, bool isCount)
      : base(context, selectStatement, isCount, (IColumnCollection)null)
    {
    }

    internal MailChimpSelectCommand(IApiConnection context, SqlSelect selectStatement, bool isCount)
      : base(context, selectStatement, isCount, (IColumnCollection)null)
    {
    }

    #region Nested objects

    private sealed class SelectRowSource : TempTableReaderBase<IApiConnection, ExpressionBase>.SelectSourceBase
    {
      /// <summary>
      /// The owner is kept so ReadResult can hand reader creation back to the command.
      /// </summary>
      private TempTableReaderBase<IApiConnection, ExpressionBase> _owner;
      private ExpressionBase _command; 
      internal SelectRowSource(TempTableReaderBase<IApiConnection, ExpressionBase> owner, SqlSelect selectStatement)
        : base(owner.GetConnection(), selectStatement)
      {
        _owner = owner;
      }

      protected override ExpressionBase CreateResult(SqlSelect select, IParameterCollection context)
      {
        // The request is cached for ReadResult and stays null until this runs.
        _command = RequestFactory.CreateSelectRequest(TargetTable, select, context);
        return _command;
      }

      protected override IDataRecordReader ReadResult(IParameterCollection context)
      {
        return _owner.CreateReader(GetConnection(), TargetTable, ResultMapping, _command, context);
      }
    }

    #endregion

    #region Methods

    protected override SqlSelect RewriteSelect(SqlSelect selectStatement)
    {
      return QueryRewriter.Rewrite(GetMetadataSource(), selectStatement);
    }

    protected override SqlSelect RewriteTempSelect(SqlSelect selectStatement)
    {
      // The work is done on a clone so the caller's statement keeps all its clauses.
      SqlSelect cloned = (SqlSelect)selectStatement.Clone();
      if (cloned.OrderBy != null)
      {
        // When ordering is present, a rewrite without ORDER BY is tried first, and a non-null
        // result is used as is.
        cloned.OrderBy = null;
        SqlSelect rewritten = QueryRewriter.Rewrite(GetMetadataSource(), cloned);
        if (rewritten != null)
          return rewritten;
      }
      // If that rewrite fails or there was no ordering, grouping, distinct, limit, ordering and
      // filter are all cleared, leaving only the select list and source.
      cloned.GroupBy = null;
      cloned.Having = null;
      cloned.IsDistinct = false;
      cloned.Limit = null;
      cloned.OrderBy = null;
      cloned.Where = null;
      return cloned;
    }

    protected override IDataReaderCore BuildSelectCommand(SqlSelect selectStatement)
    {
      return new SelectRowSource(this, selectStatement);
    }

    protected override RecordReaderBase CreateDefaultReader(IApiConnection connection, ISchemaProvider entity, ColumnInfoCollection fields, ExpressionBase command, IParameterCollection context)
    {
      // The cast assumes the command is a single ApiRequestSettings rather than a composite.
      var request = (ApiRequestSettings)command;
      // For example, "Campaigns" uses PassThroughReader, and any object not listed falls back to
      // PagedDataReader.
      switch (request.Object)
      {
        case "CampaignEmailActivities":
          return new ActivityReader(connection, entity, fields, request, context);
        case "Campaigns":
          return new PassThroughReader(connection, entity, fields, request, context);
       case "ListMembers":
          return new SingleResultPager(connection, entity, fields, request, context);
       case "ListMemberInterests":
          return new PagedInterestReader(connection, entity, fields, request, context);
        default:
          return new PagedDataReader(connection, entity, fields, request, context);
      }
    }

    #endregion
  }
}
