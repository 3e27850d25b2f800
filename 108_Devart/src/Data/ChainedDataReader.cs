/*
 * Presents each row of a parent reader together with the rows returned by a list of child
 * commands, as one reader. For each parent row, the link-column values are copied into
 * "@p_"-prefixed parameters, and the child commands then run one after another with those
 * parameters. NextResult first drains the current child reader, then runs the next child command,
 * and advances the parent only after every child has run for the current row. Field getters send
 * each ordinal to the child or parent reader through a cached map, which is retargeted to every
 * new child reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Devart.Data
{
  internal class ChainedDataReader : RecordReaderBase
  {
    public const string ParameterPrefix = "@p_";
    private ISchemaProvider metadata;
    private IDataRecordReader parentReader;
    private IDataReaderCore[] childCommands;
    private IParameterCollection parameters;
    private IDataRecordReader childReader;
    private List<FieldDefinition> linkColumns;
    /// <summary>
    /// Maps an ordinal of this reader to the reader that holds that column and the column's ordinal
    /// there. Entries that point at a child reader are rebound to each newly created child reader,
    /// so they stay valid across child results.
    /// </summary>
    private Dictionary<int, KeyValuePair<IDataRecordReader, int>> ordinalMap;
    private bool skipErrorResults;
    private bool skipEmptyResults;
    private bool breakAfterFirstResult;
    private bool stopped;
    private bool exhausted;
    /// <summary>
    /// Index of the next child command to execute for the current parent row. Values of -1 or of at
    /// least the number of children force the parent to advance.
    /// </summary>
    private int childIndex;
    #region Constructors

    internal ChainedDataReader(ISchemaProvider metadata, ColumnInfoCollection baseMetadata, IDataRecordReader parent, string[] columnNames, IDataReaderCore[] children, IParameterCollection procparams, bool skipErrorResults = false, bool skipEmptyResults = false, bool breakAfterFirstResult = false)
      : base(baseMetadata, 0)
    {
      this.metadata = metadata;
      parameters = procparams;
      childCommands = children;
      parentReader = parent;
      linkColumns = new List<FieldDefinition>();
      foreach (string columnName in columnNames)
      {
        ColumnInfoCollection jasonMetadata = parent.GetFields();
        // First throws InvalidOperationException when a requested link column is not among the
        // parent's fields, so construction fails on unknown names.
        FieldDefinition column = jasonMetadata.First(item => string.Equals(item.Name, columnName, StringComparison.InvariantCultureIgnoreCase));
        linkColumns.Add(column);
      }
      ordinalMap = new Dictionary<int, KeyValuePair<IDataRecordReader, int>>();
      this.skipErrorResults = skipErrorResults;
      this.skipEmptyResults = skipEmptyResults;
      this.breakAfterFirstResult = breakAfterFirstResult;
      // -1 means no parent row has been read yet, so the first NextResult moves the parent.
      childIndex = -1;
    }

    #endregion
    #region Dispose/Finalize

    /// <summary>
    /// Disposes the child commands, the parent reader and the current child reader, and nulls the
    /// references only when called with disposing true.
    /// </summary>
    protected override void DisposeCore(bool disposing)
    {
      if (disposing)
      {
        if (childCommands != null)
        {
          foreach (IDataReaderCore child in childCommands)
            child.Dispose();
        }
        if (parentReader != null)
          parentReader.Dispose();
        if (childReader != null)
          childReader.Dispose();
        childCommands = null;
        parentReader = null;
        childReader = null;
        linkColumns = null;
        ordinalMap = null;
      }

      base.DisposeCore(disposing);
    }

    #endregion
    #region IDataReader methods

    public override bool HasRows
    {
      get { return exhausted; }
    }

    public override bool IsClosed
    {
      get { return !exhausted; }
    }

    public override bool NextResult()
    {
      if (stopped)
      {
        exhausted = true;
        return false;
      }

      // Check current result of child procedure
      if (childReader != null)
      {
        // While the current child reader still yields rows, they are returned without touching the
        // parent or running another child.
        if (childReader.NextResult())
          return true;
        childReader.Dispose();
        childReader = null;
      }

      bool hasRows = false;
      // The loop repeats while skipEmptyResults is false, so with the default setting, child
      // commands that return no rows or fail with a skipped error are passed over until one yields
      // a row. With skipEmptyResults true, exactly one child is tried and the method returns true
      // even if that child returned nothing.
      do
      {
        // read next child record
        if (childIndex == -1 || childIndex >= childCommands.Length)
        {
          childIndex = 0;
          // Running out of parent rows ends the whole reader, even if child commands remain unrun
          // for earlier rows.
          if (!parentReader.NextResult())
          {
            exhausted = true;
            return false;
          }
          // initialize parameters for calling child procedure
          foreach (FieldDefinition childColumn in linkColumns)
            parameters.fn("@p_" + childColumn.Name).bsa(parentReader.GetValue(parentReader.GetOrdinal(!string.IsNullOrEmpty(childColumn.Alias) ? childColumn.Alias : childColumn.Name)));
        }

        // call child procedure
        if (childReader != null)
          childReader.Dispose();
        childReader = null;
        try
        {
          // The same parameter collection is reused by every child command. Its link values were
          // overwritten when the parent advanced, so all children of one parent row see identical
          // inputs.
          childReader = childCommands[childIndex].Read(parameters, FetchMode.Buffered);
          // The map is copied with ToList because entries are reassigned while it is enumerated.
          // Entries that point at the parent keep their target.
          foreach (KeyValuePair<int, KeyValuePair<IDataRecordReader, int>> item in ordinalMap.ToList())
          {
            if (!object.ReferenceEquals(item.Value.Key, parentReader))
              ordinalMap[item.Key] = new KeyValuePair<IDataRecordReader, int>(childReader, item.Value.Value);
          }
          // If others results are not interested in, to avoid the exception at the following call to Read
          if (breakAfterFirstResult && childReader.IsClosed)
          {
            // This is the only place that sets stopped. The loop is left with childIndex still
            // incremented by the finally block, and the next NextResult call returns false.
            childReader.NextResult();
            stopped = true;
            break;
          }
          // True only when the new child reader has produced its first row. That row is then
          // current for the getters when the method returns.
          hasRows = (childReader != null && childReader.NextResult());
        }
        catch (Exception ex)
        {
          // ignore error if we should skip it
          if (ex is SqlShimException && ((SqlShimException)ex).IsFatal)
            throw;
          // Fatal exceptions are always rethrown. Other exceptions are swallowed only with
          // skipErrorResults, which drops the child reader so the getters fall back to the parent.
          if (skipErrorResults)
          {
            if (childReader != null)
              childReader.Dispose();
            childReader = null;
          }
          else
            throw;
        }
        finally
        {
          // Runs on success, break and error alike, so a failing child command is never retried
          // for the same parent row.
          childIndex++;
        }

        // if the child procedure returns data then read it
        if (childReader != null && hasRows)
          break;
      }
      while (!skipEmptyResults);

      return true;
    }
    #endregion
    #region IDataRecord methods

    /// <summary>
    /// On the first lookup of an ordinal, asks the current child reader for the field's alias, or
    /// its name when no alias is set. If the child has that field, the child and the child's
    /// ordinal are cached; otherwise the parent is cached at the same ordinal. With no child
    /// reader, the parent is returned without caching. Example: if ordinal 3 has alias "Total" and
    /// the child has "Total" at ordinal 0, then map[3] becomes (child, 0) and the getter reads
    /// child ordinal 0.
    /// </summary>
    private IDataRecordReader ResolveReader(ref int index)
    {
      int ordinal;
      if (!ordinalMap.ContainsKey(index))
      {
        if (childReader != null)
        {
          ordinal = index;
          if (childReader.TryGetOrdinal(!string.IsNullOrEmpty(GetFields()[index].Alias) ? GetFields()[index].Alias : GetFields()[index].Name, out ordinal))
          {
            ordinalMap.Add(index, new KeyValuePair<IDataRecordReader, int>(this.childReader, ordinal));
            index = ordinal;
            return childReader;
          }
          // The parent is read at the same ordinal as this reader, so the combined field list is
          // expected to follow the parent's column order for parent columns.
          ordinalMap.Add(index, new KeyValuePair<IDataRecordReader, int>(parentReader, index));
          return parentReader;
        }
        return parentReader;
      }
      KeyValuePair<IDataRecordReader, int> keyValue = ordinalMap[index];
      index = keyValue.Value;
      return keyValue.Key;
    }

    public override bool GetBoolean(int i)
    {
      return ResolveReader(ref i).GetBoolean(i);
    }

    public override DateTime GetDateTime(int i)
    {
      return ResolveReader(ref i).GetDateTime(i);
    }

    public override byte GetByte(int i)
    {
      return ResolveReader(ref i).GetByte(i);
    }

    public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
      return ResolveReader(ref i).GetBytes(i, fieldOffset, buffer, bufferoffset, length);
    }

    public override char GetChar(int i)
    {
      return ResolveReader(ref i).GetChar(i);
    }

    public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
      return ResolveReader(ref i).GetChars(i, fieldoffset, buffer, bufferoffset, length);
    }

    public override decimal GetDecimal(int i)
    {
      return ResolveReader(ref i).GetDecimal(i);
    }

    public override double GetDouble(int i)
    {
      return ResolveReader(ref i).GetDouble(i);
    }

    public override float GetFloat(int i)
    {
      return ResolveReader(ref i).GetFloat(i);
    }

    public override Guid GetGuid(int i)
    {
      return ResolveReader(ref i).GetGuid(i);
    }

    public override short GetInt16(int i)
    {
      return ResolveReader(ref i).GetInt16(i);
    }

    public override int GetInt32(int i)
    {
      return ResolveReader(ref i).GetInt32(i);
    }

    public override long GetInt64(int i)
    {
      return ResolveReader(ref i).GetInt64(i);
    }

    public override string GetString(int i)
    {
      return ResolveReader(ref i).GetString(i);
    }

    public override object GetValue(int i)
    {
      return ResolveReader(ref i).GetValue(i);
    }

    public override bool IsDBNull(int i)
    {
      IDataRecordReader userData = ResolveReader(ref i);
      if (userData.HasRows)
        return true;
      return userData.IsDBNull(i);
    }
    #endregion
  }
}
