using Devart.Data.Expressions;

namespace Devart.Data.MailChimpV2
{
  /// <summary>
  /// The MailChimp (API 2.0) select, which no file holds: as the API 3.0 one, a SELECT or UNION
  /// becomes the service's requests (RequestFactory.BuildRequest, the part the service can run
  /// chosen by SqlSelectRewriter, the rest applied on the temporary table), read by the reader its
  /// method needs.
  /// </summary>
  internal sealed class MailChimpSelectCommand : TempTableReaderBase<IMailChimpConnection, ExpressionBase>
  {
    internal MailChimpSelectCommand(IMailChimpConnection connection, SqlUnion select, bool isCount)
      : base(connection, select, isCount, (IColumnCollection)null)
    {
    }

    internal MailChimpSelectCommand(IMailChimpConnection connection, SqlSelect select, bool isCount)
      : base(connection, select, isCount, (IColumnCollection)null)
    {
    }

    private sealed class SelectRowSource : SelectSourceBase
    {
      private MailChimpSelectCommand owner;
      private ExpressionBase request;

      internal SelectRowSource(MailChimpSelectCommand owner, SqlSelect select)
        : base(owner.GetConnection(), select)
      {
        this.owner = owner;
      }

      protected override ExpressionBase CreateResult(SqlSelect select, IParameterCollection context)
      {
        request = RequestFactory.BuildRequest(TargetTable, select, context);
        return request;
      }

      protected override IDataRecordReader ReadResult(IParameterCollection context)
      {
        return owner.CreateReader(GetConnection(), TargetTable, ResultMapping, request, context);
      }
    }

    protected override SqlSelect RewriteSelect(SqlSelect select)
    {
      return SqlSelectRewriter.RewriteSelect(GetMetadataSource(), select);
    }

    protected override SqlSelect RewriteTempSelect(SqlSelect select)
    {
      SqlSelect cloned = (SqlSelect)select.Clone();
      cloned.GroupBy = null;
      cloned.Having = null;
      cloned.IsDistinct = false;
      cloned.Limit = null;
      cloned.OrderBy = null;
      cloned.Where = null;
      return cloned;
    }

    protected override IDataReaderCore BuildSelectCommand(SqlSelect select)
    {
      return new SelectRowSource(this, select);
    }

    protected override RecordReaderBase CreateDefaultReader(IMailChimpConnection connection, ISchemaProvider entity, ColumnInfoCollection fields, ExpressionBase command, IParameterCollection context)
    {
      ApiRequestConfig request = (ApiRequestConfig)command;
      switch (request.MethodUrl)
      {
        case "templates/info":
          return new HtmlResultProcessor(connection, entity, fields, request, context);
        case "templates/list":
          return new ImageResultProcessor(connection, entity, fields, request, context);
        case "lists/interest-groupings":
          return new InterestGroupProcessor(connection, entity, fields, request, context);
        case "lists/merge-vars":
          return new MergeVarsProcessor(connection, entity, fields, request, context);
        case "lists/members":
        case "lists/member-info":
          return new ListMemberRecordReader(connection, entity, fields, request, context);
        default:
          return new DefaultResultProcessor(connection, entity, fields, request, context);
      }
    }
  }
}
