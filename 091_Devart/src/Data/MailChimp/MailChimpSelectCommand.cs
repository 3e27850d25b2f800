using System;
using Devart.Data.Expressions;


namespace Devart.Data.MailChimp
{
  /// <summary>
  /// Turns a SELECT or UNION into API requests and picks a record reader by the name of the object
  /// being read.
  /// </summary>
  internal sealed class MailChimpSelectCommand : QueryBuilderBase<IApiConnection, CommandDescriptor>
  {
    internal MailChimpSelectCommand(IApiConnection context, SqlUnion selectStatement, bool isCount)
      : base(context, selectStatement, isCount, (MetadataSource)null)
    {
    }

    internal MailChimpSelectCommand(IApiConnection context, SqlSelect selectStatement, bool isCount)
      : base(context, selectStatement, isCount, (MetadataSource)null)
    {
    }

    #region Nested objects

    private sealed class SelectRowSource : QueryBuilderBase<IApiConnection, CommandDescriptor>.RowSourceBase
    {
      private QueryBuilderBase<IApiConnection, CommandDescriptor> _owner;
      private CommandDescriptor _command; 
      internal SelectRowSource(QueryBuilderBase<IApiConnection, CommandDescriptor> owner, SqlSelect selectStatement)
        : base(owner.Context, selectStatement)
      {
        _owner = owner;
      }

      protected override CommandDescriptor CreateResultDescriptor(SqlSelect select, CommandContext context)
      {
        // The descriptor is kept so ExecuteSelect sends the same request that was built for this
        // select.
        _command = RequestFactory.CreateSelectRequest(DmlObject, select, context);
        return _command;
      }

      protected override ExecutionResult ExecuteSelect(CommandContext context)
      {
        return _owner.ExecuteQuery(Context, DmlObject, Handle(), _command, context);
      }
    }

    #endregion

    #region Methods

    protected override SqlSelect WrapSelect(SqlSelect selectStatement)
    {
      return QueryRewriter.Rewrite(Metadata, selectStatement);
    }

    /// <summary>
    /// For a count, ordering is dropped first and the rewriter is tried again; only when it returns
    /// null are grouping, filtering, distinct and limit cleared so that every row of the object is
    /// counted.
    /// </summary>
    protected override SqlSelect StripToCountSelect(SqlSelect selectStatement)
    {
      SqlSelect cloned = (SqlSelect)selectStatement.Clone();
      if (cloned.OrderBy != null)
      {
        cloned.OrderBy = null;
        SqlSelect rewritten = QueryRewriter.Rewrite(Metadata, cloned);
        if (rewritten != null)
          return rewritten;
      }
      cloned.GroupBy = null;
      cloned.Having = null;
      cloned.IsDistinct = false;
      cloned.Limit = null;
      cloned.OrderBy = null;
      cloned.Where = null;
      return cloned;
    }

    protected override Command CreateRowSource(SqlSelect selectStatement)
    {
      return new SelectRowSource(this, selectStatement);
    }

    protected override DataRecordBase CreateRecordReader(IApiConnection connection, EntityBase entity, FieldCollection fields, CommandDescriptor command, CommandContext context)
    {
      var request = (ApiRequestSettings)command;
      // The reader depends on the object name; any object not listed here falls back to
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
