/*
 * Builds the POST body source for writes to a Marketo object from an SQL UPDATE or INSERT. Each
 * constructor pairs the statement's columns with their value nodes, looking up each column's field
 * metadata, and attaches a MarketoUriBuilder for the request address. An UPDATE also adds the
 * columns gathered by ColumnValueCollector and uses JsonMode.Empty. An INSERT uses Upsert or
 * InsertOnly depending on isUpsert.
 */
using Devart.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Data.Marketo
{
  internal abstract class MarketoCommandBase : RequestBody
  {
    private IParameterCollection fParameters;
    private ColumnValueCollector fColumnsSelect;
    /// <summary>
    /// Holds field metadata paired with value nodes, in the order columns were added. Derived
    /// commands read it to build the body.
    /// </summary>
    protected List<KeyValuePair<MarketoFieldMetadata, SqlNode>> columnValues;
    private JsonMode fMode;

    public abstract MarketoBatchMode ResultMode { get; }

    public JsonMode Mode
    {
      get => this.fMode;
      private set => this.fMode = value;
    }

    public override string GetHttpMethod() => "POST";

    public MarketoCommandBase(
      MarketoObject command,
      SqlUpdate statement,
      IParameterCollection parameters,
      MarketoUpdateMode updateMode)
      : base(command)
    {
      this.fParameters = parameters;
      this.Mode = JsonMode.Empty;
      this.columnValues = new List<KeyValuePair<MarketoFieldMetadata, SqlNode>>();
      // Columns and Values are read by the same index, so the statement must hold one value per
      // column.
      for (int index = 0; index < statement.Columns.Count; ++index)
      {
        MarketoFieldMetadata fieldMetadata = this.GetObject().FindField(statement.Columns[index].Name);
        SqlNode sqlNode = statement.Values[index];
        this.columnValues.Add(new KeyValuePair<MarketoFieldMetadata, SqlNode>(fieldMetadata, sqlNode));
      }
      this.fColumnsSelect = new ColumnValueCollector(this.GetObject(), statement);
      // Every collected column is appended here without checking whether its field is already in
      // the list.
      foreach (KeyValuePair<SqlColumn, SqlNode> keyValuePair in this.fColumnsSelect.AllColumns())
      {
        MarketoFieldMetadata fieldMetadata = this.GetObject().FindField(keyValuePair.Key.Name);
        this.columnValues.Add(new KeyValuePair<MarketoFieldMetadata, SqlNode>(fieldMetadata, keyValuePair.Value));
      }
      foreach (KeyValuePair<SqlColumn, SqlNode> keyValuePair in this.fColumnsSelect.RequiredColumns())
      {
        MarketoFieldMetadata col = this.GetObject().FindField(keyValuePair.Key.Name);
        // A required column is added only if no entry already refers to the same metadata
        // instance, compared by reference.
        if (!Enumerable.Any<KeyValuePair<MarketoFieldMetadata, SqlNode>>((IEnumerable<KeyValuePair<MarketoFieldMetadata, SqlNode>>) this.columnValues, (Func<KeyValuePair<MarketoFieldMetadata, SqlNode>, bool>) (c => (object) c.Key == (object) col)))
          this.columnValues.Add(new KeyValuePair<MarketoFieldMetadata, SqlNode>(col, keyValuePair.Value));
      }
      this.SetUriBuilder(new MarketoUriBuilder(command, this.fColumnsSelect, statement, parameters, updateMode));
      // Only the UPDATE path turns on string quoting in the URI builder.
      this.GetUriBuilder().QuoteStrings = true;
    }

    public MarketoCommandBase(
      MarketoObject command,
      SqlInsert statement,
      IParameterCollection parameters,
      bool isUpsert)
      : base(command)
    {
      this.fParameters = parameters;
      this.Mode = isUpsert ? JsonMode.Upsert : JsonMode.InsertOnly;
      this.columnValues = new List<KeyValuePair<MarketoFieldMetadata, SqlNode>>();
      for (int index = 0; index < statement.Columns.Count; ++index)
      {
        MarketoFieldMetadata fieldMetadata = this.GetObject().FindField(statement.Columns[index].Name);
        SqlNode sqlNode = statement.Values[index];
        this.columnValues.Add(new KeyValuePair<MarketoFieldMetadata, SqlNode>(fieldMetadata, sqlNode));
      }
      this.fColumnsSelect = new ColumnValueCollector(this.GetObject(), statement);
      // Unlike the UPDATE path, the INSERT path adds no collected or required columns and leaves
      // QuoteStrings as it was.
      this.SetUriBuilder(new MarketoUriBuilder(command, this.fColumnsSelect, statement, parameters));
    }
  }
}
