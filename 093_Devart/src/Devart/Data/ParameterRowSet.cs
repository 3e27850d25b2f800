/*
 * Stores rows of named cells, each holding either a fixed value or a Placeholder that points to a
 * parameter position, and turns them into plain dictionaries once parameters are known. NewRow2
 * starts a row and appends it at once. SetValue, AddPlaceholder and AddCell then fill the newest
 * row, and each throws InvalidOperationException if no row has been started. Render resolves every
 * placeholder by position and returns a new list of new dictionaries.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Devart.Data.Marketo;

#endregion

namespace Devart.Data
{
  internal class ParameterRowSet : ValueFormatterBase, IParamFormatter
  {
    public ParameterRowSet()
    {
      rows = new List<Dictionary<string,object>>();
    }
    private List<Dictionary<string, object>> rows;
    private Dictionary<string, object> currentRow;
    public void SetValue(string name, object value)
    {
      if (this.currentRow == null)
      {
        throw new InvalidOperationException("You have to invoke NewRow() method before filling the row.");
      }
      // Dictionary.Add throws ArgumentException if the same name is added twice in one row.
      this.currentRow.Add(name, value);
    }

    public override ValueFormatterBase.Placeholder AddPlaceholder(int position, ColumnMetadata field = null, object value = null)
    {
      if (this.currentRow == null)
      {
        throw new InvalidOperationException("You have to invoke NewRow() method before filling the row.");
      }
      // field is required here, because its Name becomes the cell key.
      return this.AddCell(field.Name, position, field, value);
    }

    public ValueFormatterBase.Placeholder AddCell(string name, int position, ColumnMetadata field = null, object value = null)
    {
      if (this.currentRow == null)
      {
        throw new InvalidOperationException("You have to invoke NewRow() method before filling the row.");
      }
      ValueFormatterBase.Placeholder k = new ValueFormatterBase.Placeholder(position, field, value);
      this.currentRow.Add(name, k);
      return k;
    }

    public void NewRow2()
    {
      this.currentRow = new Dictionary<string, object>();
      // The row is listed before it is filled, so a row left empty still renders as an empty
      // dictionary.
      this.rows.Add(this.currentRow);
    }

    /// <summary>
    /// Stored rows are never changed. For example, a row {Id: Placeholder at position 2} with
    /// parameters[2].Value = 7 renders as {Id: 7}.
    /// </summary>
    public override object Render(IParameterCollection parameters)
    {
      List<Dictionary<string, object>> lst = new List<Dictionary<string, object>>();
      foreach (Dictionary<string, object> d in this.rows)
      {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        lst.Add(dict);
        foreach (KeyValuePair<string, object> kvp in d)
        {
          if (kvp.Value is ValueFormatterBase.Placeholder)
          {
            dict.Add(kvp.Key, parameters[((ValueFormatterBase.Placeholder)kvp.Value).Position].Value);
          }
          else
          {
            dict.Add(kvp.Key, kvp.Value);
          }
        }
      }
      return lst;
    }
  }
}
