/*
 * Collects rows as name-to-value maps whose values are either fixed or a ParameterPlaceholder, and
 * later turns them into plain rows. NewRow2 starts a row and must come before SetValue,
 * AddPlaceholder or AddNamedColumn. GetValue builds a fresh list of dictionaries, replacing each
 * placeholder with the value of the parameter at its position, and leaves the stored rows
 * untouched so it can run again with other parameters.
 */
namespace Devart.Data
{
  using System;
  using System.Collections.Generic;

  internal class RowBuffer : ParameterCollection2, IValueProvider
  {
    List<Dictionary<string, object>> _rows;
    Dictionary<string, object> _curRow;

    public RowBuffer()
    {
      _rows = new List<Dictionary<string, object>>();
    }

    public void SetValue(string key, object value)
    {
      if (_curRow == null)
        throw new InvalidOperationException("You have to invoke NewRow() method before filling the row.");
      // Values go in with Dictionary.Add, so setting the same name twice in one row throws
      // ArgumentException.
      _curRow.Add(key, value);
    }

    public override ParameterPlaceholder AddPlaceholder(int index, ColumnMetadata fieldInfo = null, object elementFactory = null)
    {
      if (_curRow == null)
        throw new InvalidOperationException("You have to invoke NewRow() method before filling the row.");
      return AddNamedColumn(fieldInfo.Name, index, fieldInfo, elementFactory);
    }

    public ParameterPlaceholder AddNamedColumn(string fieldName, int index, ColumnMetadata fieldInfo = null, object elementFactory = null)
    {
      if (_curRow == null)
        throw new InvalidOperationException("You have to invoke NewRow() method before filling the row.");

      ParameterPlaceholder result = new ParameterPlaceholder(index, fieldInfo, elementFactory);
      _curRow.Add(fieldName, result);
      return result;
    }

    public void NewRow2()
    {
      _curRow = new Dictionary<string, object>();
      _rows.Add(_curRow);
    }

    public override object GetValue(IParameterCollection parameters)
    {
      List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
      foreach (var dictionary in _rows)
      {
        Dictionary<string, object> newDict = new Dictionary<string,object>();
        rows.Add(newDict);
        foreach (KeyValuePair<string, object> p in dictionary)
          if (p.Value is ParameterPlaceholder)
            newDict.Add(p.Key, parameters[((ParameterPlaceholder)p.Value).GetPosition()]
              .Value);
          else
            newDict.Add(p.Key, p.Value);
      }
      return rows;
    }
  }
}
