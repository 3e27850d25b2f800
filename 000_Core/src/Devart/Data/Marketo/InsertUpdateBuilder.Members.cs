using Devart.Data.Expressions;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// The half of 093's InsertUpdateBuilder that no file holds, written from its callers: an insert
  /// (MarketoBatchQuery's insert form) whose rows are followed by one content update per column
  /// flagged UpdateOnInsert (the Snippets insert calls RowUpdatesFactory with the new id).
  /// </summary>
  internal partial class InsertUpdateBuilder
  {
    public InsertUpdateBuilder(MarketoObject entity, SqlInsert insertStatement, IParameterCollection parameters)
      : base(entity, insertStatement, parameters)
    {
      RowUpdatesFactory = new RowUpdateBuilder(this, insertStatement, entity, parameters).BuildRowUpdates;
    }

    private sealed partial class RowUpdateBuilder
    {
      private readonly InsertUpdateBuilder owner;
      private readonly SqlInsert insertStatement;
      private readonly MarketoObject entity;
      private readonly IParameterCollection client;

      public RowUpdateBuilder(InsertUpdateBuilder owner, SqlInsert insertStatement, MarketoObject entity, IParameterCollection parameters)
      {
        this.owner = owner;
        this.insertStatement = insertStatement;
        this.entity = entity;
        this.client = parameters;
      }
    }
  }
}
