/*
 * Tracks SQL text pieces by character position and rewrites a MySQL LIMIT clause in place inside a
 * StringBuilder. A QueryFragment holds start and end positions, where -1 means unset, plus a dirty
 * flag; it is active when it is clean and positioned, meaning its text in the buffer still matches
 * its value. LimitClause.Parse reads a clause from the token stream into a clean clause with
 * offset and count values. Setting Offset or RowCount marks a value dirty, and RewriteLimit then
 * edits the buffer, passing along a running delta so that later edits are shifted by earlier ones.
 * ParameterizedQuery keeps a fragment list and records spans around chosen fragments.
 */
using System;
using Devart.Common;

namespace Devart.Common
{
  #region SqlStatementEventArgs class

  /// <summary>
  /// Carries one statement's text and location to event handlers. Reader and State are the only
  /// settable members, so a handler can supply a reader or choose an action; State starts as
  /// ExecutionAction.Undefined.
  /// </summary>
  internal class StatementEventArgs : System.EventArgs
	{
		private readonly string text;
		private readonly int startPosition;
		private readonly int endPosition;
		private readonly int lineNumber;
		private readonly int index;
		private readonly ErrorKind kind;

		/// <summary>
		/// Protected so that MySqlStatementEventArgs can expose the same reader through a typed
		/// property.
		/// </summary>
		protected System.Data.IDataReader reader;
		private ExecutionAction state = ExecutionAction.Undefined;

		internal StatementEventArgs(string text, int index, int startPosition, int endPosition, int lineNumber, ErrorKind kind)
    {
			this.text = text;
			this.index = index;
			this.startPosition = startPosition;
			this.endPosition = endPosition;
			this.lineNumber = lineNumber;
			this.kind = kind;
		}

		public string Text
		{
			get
			{
				return this.text;
			}
		}

		public int Index
		{
			get
			{
				return this.index;
			}
		}

		public int StartPosition
		{
			get
			{
				return this.startPosition;
			}
		}

		public int EndPosition
		{
			get
			{
				return this.endPosition;
			}
		}

		public int LineNumber
		{
			get
			{
				return this.lineNumber;
			}
		}

		public System.Data.IDataReader Reader
		{
			get
			{
				return this.reader;
			}
			set
			{
				this.reader = value;
			}
		}

		public ErrorKind Kind
		{
			get
			{
				return this.kind;
			}
		}

		public ExecutionAction State
		{
			get
			{
				return this.state;
			}
			set
			{
				this.state = value;
			}
		}
	}

  #endregion

  #region QueryStatementParts class

  /// <summary>
  /// Base class for positioned pieces of text. start and end stay -1 until they are set, and the
  /// dirty flag records that the value changed after its text was last written.
  /// </summary>
  internal class QueryFragment
  {
    private bool dirty;

    internal void MarkDirty()
    {
      this.dirty = true;
    }

    internal void ClearDirty()
    {
      this.dirty = false;
    }

    /// <summary>
    /// Bounds equal to -1 are left alone, so shifting never turns an unset position into a real
    /// one.
    /// </summary>
    internal void Shift(int offset)
    {
      if (this.start != -1)
        this.start += offset;
      if (this.end != -1)
        this.end += offset;
    }

    /// <summary>
    /// The format argument is ignored here, and the result is plain ToString.
    /// </summary>
    internal virtual string Render(string format)
    {
      return this.ToString();
    }

    /// <summary>
    /// When active, end counts as inclusive, so start 10 and end 14 give 5. Otherwise the length of
    /// the current rendered value is used, which is the length the buffer will get once it is
    /// rewritten.
    /// </summary>
    internal int Length
    {
      get
      {
        if (this.IsActive)
          return this.end - this.start + 1;
        return this.ToString().Length;
      }
    }

    internal bool IsActive
    {
      get
      {
        return !this.dirty && this.HasStart;
      }
    }

    internal bool HasStart
    {
      get
      {
        return !(this.start == -1);
      }
    }

    /// <summary>
    /// Open-ended means the start is kept but the end is not; RewriteLimit inserts a clause's text
    /// at that start.
    /// </summary>
    internal bool IsOpenEnded
    {
      get
      {
        return this.start != -1 && this.end == -1;
      }
    }

    internal int start = -1;
    internal int end = -1;
  }
  #endregion

  #region SqlPartsCollection class
  /// <summary>
  /// Holds the fragment list and the SQL text. Spans added by CaptureRange are QueryFragment
  /// objects with only start and end set.
  /// </summary>
  internal sealed class ParameterizedQuery
  {
    private readonly System.Collections.ArrayList ranges = new System.Collections.ArrayList();
    private string sql;
    private readonly System.Collections.IList fragments;
    private readonly QueryFragment mainFragment = new QueryFragment();

    public ParameterizedQuery(System.Collections.IList fragments, string sql)
    {
      this.fragments = fragments;
      this.sql = sql;
    }

    public System.Collections.IList Fragments
    {
      get
      {
        return this.fragments;
      }
    }

    public QueryFragment MainFragment
    {
      get
      {
        return this.mainFragment;
      }
    }

    public System.Collections.IList Ranges
    {
      get
      {
        return this.ranges;
      }
    }

    public string Sql
    {
      get
      {
        return this.sql;
      }
    }

    public void ClearSql()
    {
      this.sql = string.Empty;
    }

    /// <summary>
    /// Does nothing when the fragment at index has no start. If a later fragment is positioned, the
    /// span runs from this start to that fragment's start. Otherwise, if an earlier fragment is
    /// positioned, it runs from just past that fragment's end to one past this end. With neither,
    /// it runs from this start to one past this end. Example: a fragment at 10..14 followed by one
    /// starting at 30 gives 10..30.
    /// </summary>
    public void CaptureRange(int index)
    {
      if (!((QueryFragment) this.fragments[index]).HasStart)
        return;
      QueryFragment range = new QueryFragment();
      int nextIndex = -1;
      int previousIndex = -1;
      for (int i = index + 1; i < this.fragments.Count; ++i)
      {
        if (((QueryFragment) this.fragments[i]).HasStart)
        {
          nextIndex = i;
          break;
        }
      }
      for (int i = index - 1; i > -1; --i)
      {
        if (((QueryFragment) this.fragments[i]).HasStart)
        {
          previousIndex = i;
          break;
        }
      }
      if (nextIndex != -1)
      {
        range.start = ((QueryFragment) this.fragments[index]).start;
        range.end = ((QueryFragment) this.fragments[nextIndex]).start;
      }
      else if (previousIndex != -1)
      {
        range.start = ((QueryFragment) this.fragments[previousIndex]).end + 1;
        range.end = ((QueryFragment) this.fragments[index]).end + 1;
      }
      else
      {
        range.start = ((QueryFragment) this.fragments[index]).start;
        range.end = ((QueryFragment) this.fragments[index]).end + 1;
      }
      this.ranges.Add(range);
    }
  }
  #endregion
}

namespace Devart.Data.MySql
{
  #region LimitHelper

  /// <summary>
  /// A LIMIT clause with an offset value and a row count value. Clauses built through the public
  /// constructors start unpositioned with dirty values, so RewriteLimit appends them to the text.
  /// </summary>
  internal sealed class LimitClause : QueryFragment
  {
    private LimitValue offsetValue;
    private LimitValue countValue;

    public LimitClause()
    {
      this.offsetValue = new LimitValue();
      this.countValue = new LimitValue();
    }

    public LimitClause(int offset, int rowCount)
      : this()
    {
      this.offsetValue.Value = offset;
      this.countValue.Value = rowCount;
    }

    public LimitClause(string offset, string rowCount)
      : this()
    {
      this.offsetValue.Value = offset;
      this.countValue.Value = rowCount;
    }

    /// <summary>
    /// Used only by Parse. Clearing every dirty flag makes a freshly parsed clause active, so an
    /// unchanged clause is only shifted by RewriteLimit, not rewritten.
    /// </summary>
    private LimitClause(int start, int end, LimitValue offset, LimitValue rowCount)
    {
      this.start = start;
      this.end = end;
      this.offsetValue = offset;
      this.countValue = rowCount;
      this.offsetValue.ClearDirty();
      this.countValue.ClearDirty();
      this.ClearDirty();
    }

    public object Offset
    {
      get
      {
        return this.offsetValue.Value;
      }
      set
      {
        this.offsetValue.Value = value;
      }
    }

    public object RowCount
    {
      get
      {
        return this.countValue.Value;
      }
      set
      {
        this.countValue.Value = value;
      }
    }

    /// <summary>
    /// Makes one value's text match its Value and adds the change in text length to delta. Empty
    /// values are skipped, and clean positioned values only move by delta. A dirty positioned value
    /// has its old span [start, end) replaced: "10" at 20..22 set to 1000 removes 2 characters,
    /// inserts 4 and adds 2 to delta. An unpositioned value is inserted as "value," at
    /// insertPosition when one is given and is otherwise left as is.
    /// </summary>
    private static void UpdateValue(System.Text.StringBuilder sql, ref int delta, LimitValue value, int insertPosition)
    {
      if (value.IsEmpty)
        return;
      if (value.IsActive)
      {
        value.Shift(delta);
        return;
      }
      if (value.HasStart)
      {
        value.Shift(delta);
        sql.Remove(value.start, value.end - value.start);
        sql.Insert(value.start, value.ToString());
        delta += value.Length - value.end + value.start;
        value.end = value.start + value.Length;
        value.ClearDirty();
        return;
      }
      if (insertPosition != -1)
      {
        string text = value.ToString() + ",";
        sql.Insert(insertPosition, text);
        delta += text.Length;
        value.start = insertPosition;
        value.end = value.start + value.Length;
        value.ClearDirty();
      }
    }

    /// <summary>
    /// Positions are relative to the original text, and delta is the net growth from earlier edits,
    /// so callers must pass fragments in text order. The clause's bounds and its values' bounds are
    /// updated, so a later call treats them as current.
    /// </summary>
    internal void RewriteLimit(System.Text.StringBuilder sql, ref int delta)
    {
      // Nothing has changed, so only the positions need moving.
      if (this.IsActive && this.offsetValue.IsActive && this.countValue.IsActive)
      {
        this.Shift(delta);
        this.countValue.Shift(delta);
        this.offsetValue.Shift(delta);
        return;
      }
      if (this.HasStart)
      {
        // An open-ended clause is reinserted at its kept start once a count is set.
        if (this.IsOpenEnded)
        {
          if (!this.countValue.IsEmpty)
          {
            this.Shift(delta);
            string text = "limit ";
            if (!this.offsetValue.IsEmpty)
              text = text + this.offsetValue.ToString() + ",";
            text += this.countValue.ToString();
            sql.Insert(this.start, text);
            delta += text.Length;
            this.end = this.start + text.Length - 1;
          }
        }
        else
        {
          // An empty count means the clause goes. The whole inclusive span is removed, and end
          // becomes -1, which leaves the clause open-ended so a later count can put it back.
          if (this.countValue.IsEmpty)
          {
            this.Shift(delta);
            sql.Remove(this.start, this.end - this.start + 1);
            delta -= this.end - this.start + 1;
            this.end = -1;
            return;
          }
          this.start += delta;
          // The offset sits after the count when Parse took the first value as the count, in the
          // code-157 form. Values are updated in text order, count first, so each edit sees the
          // delta left by the one before it.
          if (this.offsetValue.start > this.countValue.start)
          {
            if (this.offsetValue.IsEmpty)
            {
              LimitClause.UpdateValue(sql, ref delta, this.countValue, -1);
              if (this.offsetValue.HasStart)
              {
                // Removes everything from the end of the rewritten count through the shifted end
                // of the offset, which drops the offset and the text in between.
                int removed = this.offsetValue.end + delta - this.countValue.end;
                sql.Remove(this.countValue.end, removed);
                delta -= removed;
                this.offsetValue.start = this.offsetValue.end = -1;
              }
            }
            else
            {
              LimitClause.UpdateValue(sql, ref delta, this.countValue, -1);
              LimitClause.UpdateValue(sql, ref delta, this.offsetValue, -1);
            }
          }
          else if (this.offsetValue.IsEmpty)
          {
            // The offset comes first here, so its text up to the count's start is cut. For
            // example, an offset at 6 and a count at 9 remove 3 characters.
            if (this.offsetValue.HasStart)
            {
              sql.Remove(this.offsetValue.start + delta, this.countValue.start - this.offsetValue.start);
              delta -= this.countValue.start - this.offsetValue.start;
              this.offsetValue.start = this.offsetValue.end = -1;
            }
            LimitClause.UpdateValue(sql, ref delta, this.countValue, -1);
          }
          else
          {
            // Passing the shifted count start lets an offset with no position be inserted as
            // "offset," just before the count. The offset is updated first because it comes first
            // in the text.
            LimitClause.UpdateValue(sql, ref delta, this.offsetValue, this.countValue.start + delta);
            LimitClause.UpdateValue(sql, ref delta, this.countValue, -1);
          }
          this.end += delta;
        }
      }
      else
      {
        if (this.countValue.IsEmpty)
          return;
        // start points past the leading space of " limit ". For example, sql of length 20 gives
        // start 21, and the offset then starts at 27.
        this.start = sql.Length + 1;
        string prefix = " limit ";
        sql.Append(prefix);
        if (!this.offsetValue.IsEmpty)
        {
          this.offsetValue.start = this.start + prefix.Length - 1;
          this.offsetValue.end = this.offsetValue.start + this.offsetValue.ToString().Length;
          sql.Append(this.offsetValue.ToString() + ",");
        }
        this.countValue.start = this.offsetValue.IsEmpty ? this.start + prefix.Length - 1 : this.offsetValue.end + 1;
        this.countValue.end = this.countValue.start + this.countValue.ToString().Length;
        sql.Append(this.countValue.ToString());
        // end is inclusive, as it is for parsed clauses.
        this.end = sql.Length - 1;
      }
    }

    /// <summary>
    /// Throws when the count is empty. Offset 10 and count 5 give "10,5", and count 5 alone gives
    /// "5".
    /// </summary>
    public override string ToString()
    {
      if (this.countValue.IsEmpty)
        throw new System.InvalidOperationException("Limit count is not set.");
      if (this.offsetValue.IsEmpty)
        return this.countValue.ToString();
      return this.offsetValue.ToString() + "," + this.countValue.ToString();
    }

    /// <summary>
    /// Accepts a kind-e token, a kind-b ":" token, or a kind-a "@" or "?" token.
    /// </summary>
    private static bool IsValueToken(StatementToken token)
    {
      if (token.bly != TokenKind.e)
      {
        if (token.bly != TokenKind.b || !(token.b.ToString() == ":"))
          return token.bly == TokenKind.a && (token.b.ToString() == "@" || token.b.ToString() == "?");
      }
      return true;
    }

    private static void ReadValue(global::Devart.Common.bo parser, ref StatementToken token, LimitValue value)
    {
      value.start = token.d;
      value.end = -1;
      if (token.bly == TokenKind.e)
      {
        value.Value = int.Parse(token.b.ToString());
      }
      else
      {
        string prefix = string.Empty;
        if (token.b.ToString() != "?")
        {
          prefix = token.b.ToString();
          token = parser.j();
          if (token.bly != TokenKind.d)
            throw new System.InvalidOperationException("Error occurred while parsing LIMIT clause: invalid parameter name.");
        }
        value.Value = prefix + token.b.ToString();
      }
      value.end = token.e;
    }

    /// <summary>
    /// Returns null when the tokens are not a shape it accepts. After the first value, a kind-b
    /// token coded 1004 leads to a second value, which becomes the row count. A kind-c token coded
    /// 157 makes the first value the count and the next one the offset. One of the listed tokens,
    /// such as ";", makes the single value the count. The resulting end is inclusive.
    /// </summary>
    internal static LimitClause Parse(global::Devart.Common.bo parser)
    {
      int start = parser.n().d;
      int end = 0;
      StatementToken token = parser.j();
      LimitValue offset = new LimitValue();
      LimitValue rowCount = new LimitValue();
      if (LimitClause.IsValueToken(token))
      {
        LimitClause.ReadValue(parser, ref token, offset);
        token = parser.j();
        if (token.bly == TokenKind.b && token.c == 1004)
        {
          token = parser.j();
          if (LimitClause.IsValueToken(token))
          {
            LimitClause.ReadValue(parser, ref token, rowCount);
            end = token.e - 1;
          }
          else
            return null;
        }
        else if (token.bly == TokenKind.c && token.c == 157)
        {
          token = parser.j();
          if (LimitClause.IsValueToken(token))
          {
            rowCount = offset;
            offset = new LimitValue();
            LimitClause.ReadValue(parser, ref token, offset);
            end = token.e - 1;
          }
          else
            return null;
        }
        else if (token.bly == TokenKind.j || (token.bly == TokenKind.b && token.ToString() == ";" || token.bly == TokenKind.d && (token.c == 3003 || token.c == 82 || token.c == 127)))
        {
          rowCount = offset;
          offset = new LimitValue();
          end = rowCount.end - 1;
        }
        else
          return null;
      }
      else
        return null;
      return new LimitClause(start, end, offset, rowCount);
    }

    /// <summary>
    /// The Value setter marks the fragment dirty only when the value changes under Equals.
    /// Assigning 5 twice marks it once, and setting null after a non-null value counts as a change.
    /// IsEmpty treats null and "" alike.
    /// </summary>
    private sealed class LimitValue : QueryFragment
    {
      private object value;

      public object Value
      {
        get
        {
          return this.value;
        }
        set
        {
          if (this.value == null && value != null || (this.value != null && !this.value.Equals(value)))
          {
            this.value = value;
            this.MarkDirty();
          }
        }
      }

      public override string ToString()
      {
        if (this.value != null)
          return this.value.ToString();
        return string.Empty;
      }

      public bool IsEmpty
      {
        get
        {
          return this.value == null || this.value as string == "";
        }
      }
    }
  }
  #endregion
}
