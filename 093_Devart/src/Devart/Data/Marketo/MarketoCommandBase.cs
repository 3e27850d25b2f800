using Devart.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// Base for POST request bodies built from UPDATE or INSERT statements; each column is paired
  /// with its value expression.
  /// </summary>
  internal abstract class MarketoCommandBase : RequestBody
  {
    private ParameterSet fParameters;
    private ColumnValueCollector fColumnsSelect;
    protected List<KeyValuePair<MarketoField, SqlNode>> columnValues;
    private JsonMode fMode;

    public abstract MarketoBatchMode ResultMode { get; }

    public JsonMode Mode
    {
      get => this.fMode;
      private set => this.fMode = value;
    }

    public override string RequestMethod => "POST";

    public MarketoCommandBase(
      MarketoObject command,
      SqlUpdate statement,
      ParameterSet parameters,
      MarketoUpdateMode updateMode)
      : base(command)
    {
      this.fParameters = parameters;
      this.Mode = JsonMode.Empty;
      this.columnValues = new List<KeyValuePair<MarketoField, SqlNode>>();
      // Columns and Values are read by the same index, so the statement must hold one value per
      // column.
      for (int index = 0; index < statement.Columns.Count; ++index)
      {
        // FindField may yield null for unknown columns; the null key is stored as it comes.
        MarketoField fieldMetadata = this.Meta.FindField(statement.Columns[index].Name);
        SqlNode sqlNode = statement.Values[index];
        this.columnValues.Add(new KeyValuePair<MarketoField, SqlNode>(fieldMetadata, sqlNode));
      }
      this.fColumnsSelect = new ColumnValueCollector(this.Meta, statement);
      foreach (KeyValuePair<SqlColumn, SqlNode> keyValuePair in this.fColumnsSelect.AllColumns())
      {
        MarketoField fieldMetadata = this.Meta.FindField(keyValuePair.Key.Name);
        this.columnValues.Add(new KeyValuePair<MarketoField, SqlNode>(fieldMetadata, keyValuePair.Value));
      }
      // Required columns are added only when not already present, compared by field reference, so
      // an explicit value is kept.
      foreach (KeyValuePair<SqlColumn, SqlNode> keyValuePair in this.fColumnsSelect.RequiredColumns())
      {
        MarketoField col = this.Meta.FindField(keyValuePair.Key.Name);
        if (!Enumerable.Any<KeyValuePair<MarketoField, SqlNode>>((IEnumerable<KeyValuePair<MarketoField, SqlNode>>) this.columnValues, (Func<KeyValuePair<MarketoField, SqlNode>, bool>) (c => (object) c.Key == (object) col)))
          this.columnValues.Add(new KeyValuePair<MarketoField, SqlNode>(col, keyValuePair.Value));
      }
      this.SetParameters(new MarketoUriBuilder(command, this.fColumnsSelect, statement, parameters, updateMode));
      // Only the update path quotes string parameters.
      this.Parameters.QuoteStrings = true;
    }

    public MarketoCommandBase(
      MarketoObject command,
      SqlInsert statement,
      ParameterSet parameters,
      bool isUpsert)
      : base(command)
    {
      this.fParameters = parameters;
      // Insert and upsert differ only in mode; update requests start in Empty mode.
      this.Mode = isUpsert ? JsonMode.Upsert : JsonMode.InsertOnly;
      this.columnValues = new List<KeyValuePair<MarketoField, SqlNode>>();
      for (int index = 0; index < statement.Columns.Count; ++index)
      {
        MarketoField fieldMetadata = this.Meta.FindField(statement.Columns[index].Name);
        SqlNode sqlNode = statement.Values[index];
        this.columnValues.Add(new KeyValuePair<MarketoField, SqlNode>(fieldMetadata, sqlNode));
      }
      this.fColumnsSelect = new ColumnValueCollector(this.Meta, statement);
      this.SetParameters(new MarketoUriBuilder(command, this.fColumnsSelect, statement, parameters));
    }
  }
}
