/*
 * Runs a set of commands once per row of a source reader, feeding chosen columns of that row to
 * the commands as parameters, and streams their rows as one result. NextResult drains the current
 * command's reader, then moves to the next command and, after the last, to the next source row.
 * Getters resolve each ordinal through GetCurrentReader, which takes the column from the current
 * command's reader when it has one by that name and from the source otherwise, caching the choice
 * in _currOrdinals.
 */
namespace Devart.Data
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  internal class ParameterizedDataReader : RecordReaderBase
  {
    public const string ParameterPrefix = "@p_";

    ISchemaProvider _model;
    IDataRecordReader _source;
    IDataReaderCore[] _shimCommands;
    IParameterCollection _parameters;
    IDataRecordReader _currentReader;
    List<ColumnInfo> _columns;
    /// <summary>
    /// Maps an ordinal of this reader to the reader that supplies it and that reader's own ordinal.
    /// </summary>
    Dictionary<int, KeyValuePair<IDataRecordReader, int>> _currOrdinals;

    bool _allowPartiallyExecution;
    bool _stopOnError;
    bool _oneRecord;
    bool _stopped;
    bool _thisClosed;
    /// <summary>
    /// -1 means no source row has been read; a value at or past the command count also moves to the
    /// next source row.
    /// </summary>
    int _currentCommandIndex = -1;

    internal ParameterizedDataReader(ISchemaProvider model, ColumnInfoCollection reader, IDataRecordReader source, string[] columnNames,
      IDataReaderCore[] commands, IParameterCollection parameters, bool allowPartiallyExecution = false, bool stopOnError = false, bool oneRecord = false)
      : base(reader, 0)
    {
      _model = model;
      _parameters = parameters;
      _shimCommands = commands;
      _source = source;
      _columns = new List<ColumnInfo>();
      foreach (var columnName in columnNames)
        _columns.Add(source.Schema.First(column => string.Equals(column.Name, columnName, StringComparison.InvariantCultureIgnoreCase)));
      _currOrdinals = new Dictionary<int, KeyValuePair<IDataRecordReader, int>>();
      _allowPartiallyExecution = allowPartiallyExecution;
      _stopOnError = stopOnError;
      _oneRecord = oneRecord;
      _currentCommandIndex = -1;
    }

    protected override void DisposeCore(bool disposing)
    {
      if (disposing)
      {
        if (_shimCommands != null)
        {
          foreach (var s in _shimCommands)
            s.Dispose();
        }

        if (_source != null)
          _source.Dispose();
        if (_currentReader != null)
          _currentReader.Dispose();

        _shimCommands = null;
        _source = null;
        _currentReader = null;
        _columns = null;
        _currOrdinals = null;
      }
      base.DisposeCore(disposing);
    }

    public override bool HasRows
    {
      // _thisClosed turns true once the source runs out or a one-record stop is reached, so
      // HasRows reports true only then and IsClosed reports true until then.
      get { return _thisClosed; }
    }

    public override bool IsClosed
    {
      get { return !_thisClosed; }
    }

    public override bool NextResult()
    {
      if (_stopped)
      {
        _thisClosed = true;
        return false;
      }
      if (_currentReader != null)
      {
        if (_currentReader.NextResult())
          return true;
        _currentReader.Dispose();
        _currentReader = null;
      }

      bool noRows = false;
      do
      {
        // With two commands and two source rows the order is: source row 1 with command 0, then
        // command 1, then source row 2 with commands 0 and 1, then the end.
        if (_currentCommandIndex == -1 || _currentCommandIndex >= _shimCommands.Length)
        {
          _currentCommandIndex = 0;
          if (!_source.NextResult())
          {
            _thisClosed = true;
            return false;
          }

          foreach (var w in _columns)
            _parameters[ParameterPrefix + w.Name].Value = _source.GetValue(_source.GetOrdinal(!string.IsNullOrEmpty(w.Alias) ? w.Alias : w.Name));
        }
        try
        {
          if (_currentReader != null)
            _currentReader.Dispose();
          _currentReader = null;
          _currentReader = _shimCommands[_currentCommandIndex].Read(_parameters, FetchMode.Buffered);
          // Cached ordinals that pointed at the previous command's reader move to the new one with
          // the same ordinal number; entries resolved to the source stay.
          foreach (var dictionaryEntry in _currOrdinals.ToList())
            if (!ReferenceEquals(dictionaryEntry.Value.Key, _source))
              _currOrdinals[dictionaryEntry.Key] = new KeyValuePair<IDataRecordReader, int>(_currentReader, dictionaryEntry.Value.Value);

          // In one-record mode the first reader whose IsClosed is true is advanced once and the
          // batch stops; this call returns true and the next returns false.
          if (_oneRecord && _currentReader.IsClosed)
          {
            _currentReader.NextResult();
            _stopped = true;
            break;
          }

          noRows = _currentReader != null ? !_currentReader.NextResult() : true;
        }
        catch (Exception ex)
        {
          // A fatal SqlShimException always propagates; other errors are swallowed only when
          // partial execution is allowed, and the failed reader is dropped.
          if (ex is SqlShimException && ((SqlShimException)ex).IsFatal)
            throw;
          if (_allowPartiallyExecution)
          {
            if (_currentReader != null)
              _currentReader.Dispose();
            _currentReader = null;
          }
          else
            throw;
        }
        finally
        {
          // Runs after an error too, so a failing command is not retried.
          _currentCommandIndex++;
        }
        if (_currentReader != null && !noRows)
        {
          break;
        }
      } while (!_stopOnError);

      return true;
    }

    private IDataRecordReader GetCurrentReader(ref int i)
    {
      if (!_currOrdinals.ContainsKey(i))
      {
        if (_currentReader != null)
        {
          int newI = i;
          // First lookup for an ordinal: the column is sought in the current reader by alias or
          // name; when found, i is rewritten to that reader's ordinal, otherwise the source is
          // used with i unchanged. Without a current reader the source is returned and nothing is
          // cached.
          if (_currentReader.TryGetOrdinal(!string.IsNullOrEmpty(Schema[i].Alias) ? Schema[i].Alias : Schema[i].Name, out newI))
          {
            _currOrdinals.Add(i, new KeyValuePair<IDataRecordReader, int>(_currentReader, newI));
            i = newI;
            return _currentReader;
          }
          else
          {
            _currOrdinals.Add(i, new KeyValuePair<IDataRecordReader, int>(_source, i));
            return _source;
          }
        }
        else
          return _source;
      }
      else
      {
        KeyValuePair<IDataRecordReader, int> p = _currOrdinals[i];
        i = p.Value;
        return p.Key;
      }
    }

    public override bool GetBoolean(int i)
    {
      return GetCurrentReader(ref i).GetBoolean(i);
    }

    public override DateTime GetDateTime(int i)
    {
      return GetCurrentReader(ref i).GetDateTime(i);
    }
    
    public override byte GetByte(int i)
    {
      return GetCurrentReader(ref i).GetByte(i);
    }

    public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
      return GetCurrentReader(ref i).GetBytes(i, fieldOffset, buffer, bufferoffset, length);
    }

    public override char GetChar(int i)
    {
      return GetCurrentReader(ref i).GetChar(i);
    }

    public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
      return GetCurrentReader(ref i).GetChars(i, fieldoffset, buffer, bufferoffset, length);
    }

    public override decimal GetDecimal(int i)
    {
      return GetCurrentReader(ref i).GetDecimal(i);
    }

    public override double GetDouble(int i)
    {
      return GetCurrentReader(ref i).GetDouble(i);
    }

    public override float GetFloat(int i)
    {
      return GetCurrentReader(ref i).GetFloat(i);
    }

    public override Guid GetGuid(int i)
    {
      return GetCurrentReader(ref i).GetGuid(i);
    }

    public override short GetInt16(int i)
    {
      return GetCurrentReader(ref i).GetInt16(i);
    }

    public override int GetInt32(int i)
    {
      return GetCurrentReader(ref i).GetInt32(i);
    }

    public override long GetInt64(int i)
    {
      return GetCurrentReader(ref i).GetInt64(i);
    }

    public override string GetString(int i)
    {
      return GetCurrentReader(ref i).GetString(i);
    }

    public override object GetValue(int i)
    {
      return GetCurrentReader(ref i).GetValue(i);
    }

    public override bool IsDBNull(int i)
    {
      IDataRecordReader reader = GetCurrentReader(ref i);
      // A resolved reader whose HasRows is true makes the field read as null without asking that
      // reader about the field.
      if (reader.HasRows)
        return true;
      return reader.IsDBNull(i);
    }
  }
}
