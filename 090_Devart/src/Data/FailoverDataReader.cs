/*
 * Joins each row of a parent reader with rows produced by a list of dependent queries and exposes
 * the combined row through one record interface. For every parent row it binds the parent's link
 * columns into '@p_' parameters and runs the variant queries in order. NextResult advances this
 * combined cursor: first through the current variant reader, then to the next variant query, and
 * only then to the next parent row. Column getters go through ResolveSource, which decides per
 * outer ordinal whether the value comes from the current variant reader or from the parent, and
 * caches that choice in ordinalMap. Failed variant queries can be skipped when error ignoring is
 * on, except for a fatal SqlShimException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Linq.Expressions;

namespace Devart.Data
{
  internal class FailoverDataReader : RecordReaderBase
  {
    /// <summary>
    /// Equals the literal that NextResult prepends to each link field name when it binds parent
    /// values into the variant query parameters.
    /// </summary>
    public const string ParameterPrefix = "@p_";
    
    private ISchemaProvider table;
    private IDataRecordReader parentReader;
    /// <summary>
    /// Dependent queries, tried in array order for each parent row; this reader disposes them with
    /// itself.
    /// </summary>
    private IDataReaderCore[] variantQueries;
    private IParameterCollection queryParameters;
    private IDataRecordReader variantReader;
    private List<ColumnInfo> linkFields;
    /// <summary>
    /// Cache from an outer column ordinal to the reader that supplies that column and the column's
    /// ordinal in that reader; ResolveSource fills it lazily.
    /// </summary>
    private Dictionary<int, KeyValuePair<IDataRecordReader, int>> ordinalMap;
    private bool ignoreErrors;
    private bool mergeSequentially;
    private bool waitForFilledVariant;
    private bool stopped;
    private bool finished;
    /// <summary>
    /// Index of the next variant query to run. Both -1 (before the first call) and any value at or
    /// past the array length make NextResult move to the next parent row first.
    /// </summary>
    private int variantIndex;

    internal FailoverDataReader(ISchemaProvider competitor, ColumnInfoCollection fields, IDataRecordReader parentStream, string[] applicationFields, 
      IDataReaderCore[] variantQueries, IParameterCollection mainQueryParameters, bool throwIgnore = false, bool mergeSequentially = false, bool waitForFilledVariant = false) : 
      base(fields, 0)
    {
      this.table = competitor;
      this.queryParameters = mainQueryParameters;
      this.variantQueries = variantQueries;
      this.parentReader = parentStream;
      this.linkFields = new List<ColumnInfo>();
      foreach (var name in applicationFields)
        this.linkFields.Add(parentStream.GetFields().First(column => string.Equals(column.Name, name, StringComparison.InvariantCultureIgnoreCase)));
      this.ordinalMap = new Dictionary<int, KeyValuePair<IDataRecordReader, int>>();
      this.ignoreErrors = throwIgnore;
      this.mergeSequentially = mergeSequentially;
      this.waitForFilledVariant = waitForFilledVariant;
      this.variantIndex = -1;
    }

    /// <summary>
    /// Disposes the variant queries, the parent reader and the current variant reader, so the
    /// caller hands ownership of all three to this reader; the fields are nulled afterwards so a
    /// repeated call skips them.
    /// </summary>
    protected override void DisposeCore(bool disposing)
    {
      if (disposing)
      {
        if (this.variantQueries != null)
        {
          foreach (IDataReaderCore variantQueryCmd in this.variantQueries)
            variantQueryCmd.Dispose();
        }
        if (this.parentReader != null)
          this.parentReader.Dispose();
        if (this.variantReader != null)
          this.variantReader.Dispose();
        this.variantQueries = (IDataReaderCore[]) null;
        this.parentReader = (IDataRecordReader) null;
        this.variantReader = (IDataRecordReader) null;
        this.linkFields = (List<ColumnInfo>) null;
        this.ordinalMap = (Dictionary<int, KeyValuePair<IDataRecordReader, int>>) null;
      }
      base.DisposeCore(disposing);
    }

    /// <summary>
    /// HasRows reports the finished flag and IsClosed its negation; finished is set only on the
    /// paths where NextResult returns false.
    /// </summary>
    public override bool HasRows { get
    {
      return this.finished;
    } }

    public override bool IsClosed { get
    {
      return !this.finished;
    } }

    /// <summary>
    /// Acts as the row-advance step: each true result means one combined row is ready to read, made
    /// of the current parent row plus, normally, a current variant row.
    /// </summary>
    public override bool NextResult()
    {
      if (this.stopped)
      {
        this.finished = true;
        return false;
      }
      // Rows left in the current variant reader are served first, so one parent row can yield
      // several combined rows before the next variant query or parent row is touched.
      if (this.variantReader != null)
      {
        if (this.variantReader.NextResult())
          return true;
        this.variantReader.Dispose();
        this.variantReader = (IDataRecordReader) null;
      }
      bool flag1 = false;
      do
      {
        // Moving to a new parent row restarts the variant list at index 0 and rebinds the link
        // parameters; the parent column is looked up by its alias when one is set, otherwise by
        // its name.
        if (this.variantIndex == -1 || this.variantIndex >= this.variantQueries.Length)
        {
          this.variantIndex = 0;
          if (!this.parentReader.NextResult())
          {
            this.finished = true;
            return false;
          }
          foreach (ColumnInfo field in this.linkFields)
            this.queryParameters.fn("@p_" + field.Name).br4((object) this.parentReader.GetValue(this.parentReader.GetOrdinal(!string.IsNullOrEmpty(field.Alias) ? field.Alias : field.Name)));
        }
        try
        {
          if (this.variantReader != null)
            this.variantReader.Dispose();
          // A reader left from an earlier pass of this loop, one that ran but produced no row, is
          // disposed before the next variant query runs with the freshly bound parameters.
          this.variantReader = this.variantQueries[this.variantIndex].ik(this.queryParameters, ExecutionContext.a);
          // Cached mappings that point at the previous variant reader move to the new one with the
          // same inner ordinal, so a cached column stays correct only while every variant query
          // returns it at the same position; parent mappings are left alone.
          foreach (KeyValuePair<int, KeyValuePair<IDataRecordReader, int>> keyValuePair in this.ordinalMap.ToList<KeyValuePair<int, KeyValuePair<IDataRecordReader, int>>>())
          {
            if (!object.ReferenceEquals((object) keyValuePair.Value.Key, (object) this.parentReader))
              this.ordinalMap[keyValuePair.Key] = new KeyValuePair<IDataRecordReader, int>(this.variantReader, keyValuePair.Value.Value);
          }
          // With waitForFilledVariant, a variant reader that reports closed stops the whole
          // cursor: this call still returns true, and the next call sets finished and returns
          // false.
          if (this.waitForFilledVariant && this.variantReader.IsClosed)
          {
            this.variantReader.NextResult();
            this.stopped = true;
            break;
          }
          // flag1 is true when there is no variant reader or it has no row, which keeps the loop
          // going to the next variant query.
          flag1 = this.variantReader != null ? !this.variantReader.NextResult() : true;
        }
        catch (Exception ex)
        {
          // A fatal SqlShimException always propagates; other failures are swallowed only when
          // ignoreErrors is set, which leaves no variant reader so the loop moves on.
          if (ex is SqlShimException && ((SqlShimException) ex).IsFatal)
            throw;
          else if (this.ignoreErrors)
            this.variantReader = (IDataRecordReader) null;
          else
            throw;
        }
        finally
        {
          // The index advances even when the query throws, so a failing variant query is not
          // retried for the same parent row.
          this.variantIndex = this.variantIndex + 1;
        }
        // Example with three variant queries where only the second returns rows: index 0 runs
        // empty, index 1 yields a row and breaks here with variantIndex 2, later calls drain that
        // reader and then run index 2, and only then does the parent advance.
        if (this.variantReader != null && !flag1)
          break;
      }
      while (!this.mergeSequentially);
      return true;
    }

    /// <summary>
    /// Maps an outer ordinal to its source reader and rewrites the ordinal in place. A field found
    /// by alias or name in the current variant reader is read from it; any other field is read from
    /// the parent at the unchanged ordinal. Example: outer column 3 found at variant ordinal 1 is
    /// cached as (variant, 1), and later reads use ordinal 1.
    /// </summary>
    private IDataRecordReader ResolveSource(ref int ordinal)
    {
      int num;
      if (!this.ordinalMap.ContainsKey(ordinal))
      {
        if (this.variantReader != null)
        {
          num = ordinal;
          if (this.variantReader.TryGetOrdinal(!string.IsNullOrEmpty(this.GetFields()[ordinal].Alias) ? this.GetFields()[ordinal].Alias : this.GetFields()[ordinal].Name, out num))
          {
            this.ordinalMap.Add(ordinal, new KeyValuePair<IDataRecordReader, int>(this.variantReader, num));
            ordinal = num;
            return this.variantReader;
          }
          // A column missing from the variant reader is pinned to the parent for good, even across
          // later variant queries.
          this.ordinalMap.Add(ordinal, new KeyValuePair<IDataRecordReader, int>(this.parentReader, ordinal));
          return this.parentReader;
        }
        // With no current variant reader the parent is used but nothing is cached, so the column
        // is looked up in the variant again once one exists.
        return this.parentReader;
      }
      var keyValuePair = this.ordinalMap[ordinal];
      ordinal = keyValuePair.Value;
      return keyValuePair.Key;
    }

    public override bool GetBoolean(int i)
    {
      return this.ResolveSource(ref i).GetBoolean(i);
    }

    public override DateTime GetDateTime(int i)
    {
      return this.ResolveSource(ref i).GetDateTime(i);
    }

    public override byte GetByte(int i)
    {
      return this.ResolveSource(ref i).GetByte(i);
    }

    public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
      return this.ResolveSource(ref i).GetBytes(i, fieldOffset, buffer, bufferoffset, length);
    }

    public override char GetChar(int i)
    {
      return this.ResolveSource(ref i).GetChar(i);
    }

    public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
      return this.ResolveSource(ref i).GetChars(i, fieldoffset, buffer, bufferoffset, length);
    }

    public override decimal GetDecimal(int i)
    {
      return this.ResolveSource(ref i).GetDecimal(i);
    }

    public override double GetDouble(int i)
    {
      return this.ResolveSource(ref i).GetDouble(i);
    }

    public override float GetFloat(int i)
    {
      return this.ResolveSource(ref i).GetFloat(i);
    }

    public override Guid GetGuid(int i)
    {
      return this.ResolveSource(ref i).GetGuid(i);
    }

    public override short GetInt16(int i)
    {
      return this.ResolveSource(ref i).GetInt16(i);
    }

    public override int GetInt32(int i)
    {
      return this.ResolveSource(ref i).GetInt32(i);
    }

    public override long GetInt64(int i)
    {
      return this.ResolveSource(ref i).GetInt64(i);
    }

    public override string GetString(int i)
    {
      return this.ResolveSource(ref i).GetString(i);
    }

    public override object GetValue(int i)
    {
      return this.ResolveSource(ref i).GetValue(i);
    }

    public override bool IsDBNull(int i)
    {
      // Reports null whenever the resolved source's HasRows is true, and only otherwise asks the
      // source itself.
      IDataRecordReader source = this.ResolveSource(ref i);
      if (source.HasRows)
        return true;
      return source.IsDBNull(i);
    }
  }
}
