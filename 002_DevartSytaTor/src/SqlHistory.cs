/*
 * Keeps a size-bounded, newest-first history of SQL statements, plus a separate editing buffer and
 * a cursor for stepping through the entries. SqlHistoryItem holds a statement, a failure flag, a
 * timestamp, a run count and cloned parameters, and it compares items by statement text with
 * trailing whitespace ignored. SqlHistoryCollection inserts at the front and drops the oldest
 * entries while the total statement length would reach its cap. SqlHistory uses curItemIndex -1 to
 * mean the editing buffer is current; Flush records a run and moves that statement to the front,
 * and MovePrev/MoveNext walk toward older or newer entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Devart.SytaTor
{
    internal class SqlHistoryItem : ICloneable
    {
        /// <summary>
        /// A default item has an empty statement and is flagged as wrong until a successful Flush
        /// clears the flag.
        /// </summary>
        public SqlHistoryItem() : this(String.Empty, true, string.Empty)
        {
        }
        public SqlHistoryItem(string statement, bool wrong, string timeStamp)
        {
            sqlStatement = statement;
            isWrong = wrong;
            this.timeStamp = timeStamp;
        }

        string sqlStatement;
        bool isWrong;
        string timeStamp;
        int executionTimes;
        ArrayList parameters;

        public string SqlStatement
        {
            set { sqlStatement = value; }
            get { return sqlStatement; }
        }

        public bool IsWrong
        {
            set { isWrong = value; }
            get { return isWrong; }
        }

        public IList Parameters
        {
            get
            {
                if (parameters == null)
                    return null;
                return parameters;
            }
        }

        /// <summary>
        /// Empties any existing list first, so passing null leaves an empty list if one existed and
        /// null otherwise; each element must implement ICloneable, and a clone is stored rather
        /// than the element itself.
        /// </summary>
        public void SetParameters(IList parameters)
        {
            if (this.parameters != null)
                this.parameters.Clear();
            if (parameters == null)
                return;
            if (this.parameters == null)
                this.parameters = new ArrayList();
            for (int i = 0; i < parameters.Count; i++)
                this.parameters.Add(((ICloneable)parameters[i]).Clone());
        }

        public string TimeStamp
        {
            set { timeStamp = value; }
            get { return timeStamp; }
        }

        public int ExecutionTimes
        {
            get { return this.executionTimes; }
            set { executionTimes = value; }
        }

        /// <summary>
        /// The run count is not copied, so a clone starts with ExecutionTimes at zero.
        /// </summary>
        object ICloneable.Clone()
        {
            SqlHistoryItem result = new SqlHistoryItem(sqlStatement, isWrong, timeStamp);
            result.SetParameters(parameters);
            return result;
        }

        /// <summary>
        /// Hashing and equality both use the statement with trailing whitespace trimmed, so "SELECT
        /// 1 " matches "SELECT 1"; this is what lets Flush find an existing entry through IndexOf.
        /// </summary>
        public override int GetHashCode()
        {
            return sqlStatement.TrimEnd().GetHashCode();
        }
        public override bool Equals(object o)
        {
            SqlHistoryItem item = o as SqlHistoryItem;
            if ((object)item == null)
                return false;

            return sqlStatement.TrimEnd()
                .Equals(item.sqlStatement.TrimEnd());
        }
        /// <summary>
        /// The static object.Equals calls the overridden Equals and handles nulls without
        /// re-entering this operator, so two nulls compare equal and one null compares unequal.
        /// </summary>
        public static bool operator ==(SqlHistoryItem item1, SqlHistoryItem item2)
        {
            if (Equals(item1, item2))
                return true;
            if (Equals(item1, null) || Equals(item2, null))
                return false;
            return item1.sqlStatement.TrimEnd()
                == item2.sqlStatement.TrimEnd();
        }
        public static bool operator !=(SqlHistoryItem item1, SqlHistoryItem item2)
        {
            if (Equals(item1, item2))
                return false;
            if (Equals(item1, null) || Equals(item2, null))
                return true;
            return item1.sqlStatement.TrimEnd()
                != item2.sqlStatement.TrimEnd();
        }
    }
    internal class SqlHistoryCollection : CollectionBase
    {
        public SqlHistoryCollection()
        {
        }
        internal const int ScriptMaxSize = 1024 * 50;
        /// <summary>
        /// Cap on the summed character length of all stored statements, 524288 characters.
        /// </summary>
        private const int HistoryMaxSize = 1024 * 512;

        public SqlHistoryItem this[int index]
        {
            get { return List[index] as SqlHistoryItem; }
        }

        public int IndexOf(SqlHistoryItem item)
        {
            return List.IndexOf(item);
        }

        public void CopyTo(SqlHistoryCollection dest)
        {
            foreach (SqlHistoryItem item in this.List)
                dest.Add(item);
        }

        public void Add(SqlHistoryItem item)
        {
            List.Add(item);
        }

        /// <summary>
        /// Example: if stored statements total 524000 characters and the new one has 400, the sum
        /// 524400 reaches the cap, so entries are removed from the end until the sum falls below
        /// it. A statement that reaches the cap by itself clears the list and is kept alone.
        /// </summary>
        public void Insert(SqlHistoryItem item)
        {
            int scriptsLength = 0;
            foreach (SqlHistoryItem p in this)
                scriptsLength += p.SqlStatement.Length;
            int value = item.SqlStatement.Length;
            if (value >= HistoryMaxSize)
            {
                List.Clear();
                scriptsLength = value;
            }
            else
            {
                // The loop cannot empty the list and overrun, because value is below the cap here,
                // so the sum drops under it at the latest once every old entry is gone.
                while (value + scriptsLength >= HistoryMaxSize)
                {
                    int index = (List.Count - 1);
                    scriptsLength -= this[index].SqlStatement.Length;
                    List.RemoveAt(index);
                }
                scriptsLength += value;
            }
            List.Insert(0, item);
        }
    }
    internal class SqlHistory : ICloneable, IDisposable
    {
        SqlHistoryCollection items = new SqlHistoryCollection();
        SqlHistoryItem editingItem = new SqlHistoryItem();
        /// <summary>
        /// -1 selects the editing buffer; any other value indexes items, where 0 is the newest
        /// entry.
        /// </summary>
        int curItemIndex = -1;

        public SqlHistoryItem this[int index]
        {
            get { return items[index] as SqlHistoryItem; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsEmpty
        {
            get { return items.Count == 0; }
        }

        public SqlHistoryItem Current
        {
            get
            {
                if (curItemIndex != -1)
                    return items[curItemIndex];
                else
                    return editingItem;
            }
        }

        public string EditingItem
        {
            get { return editingItem.SqlStatement; }
            set
            {
                // Any assignment switches the cursor back to the buffer and stores null as an
                // empty string.
                editingItem.SqlStatement = (value != null) ? value : String.Empty;
                curItemIndex = -1;
            }
        }

        public void EditItem(int index)
        {
            // The buffer gets a copy, so edits do not change the stored entry.
            editingItem = (SqlHistoryItem)((ICloneable)items[index]).Clone();
            curItemIndex = -1;
        }

        /// <summary>
        /// Example: the buffer holds "SELECT 1" and the history already has it at index 3, so entry
        /// 3 is updated, removed and reinserted at 0 while the buffer is discarded. When the entry
        /// is already at 0, nothing moves. In every case the cursor ends on the newest entry.
        /// </summary>
        public void Flush(bool executeSuccess, IDataParameterCollection parameters)
        {
            int index = (curItemIndex == -1) ? items.IndexOf(editingItem) : curItemIndex;
            SqlHistoryItem item = (index == -1) ? editingItem : items[index];
            item.IsWrong = !executeSuccess;
            item.SetParameters(parameters);
            item.ExecutionTimes++;
            item.TimeStamp = DateTime.Now.ToString();
            // The buffer is replaced only when it was the source, so the next edit starts empty.
            if (curItemIndex == -1)
                editingItem = new SqlHistoryItem();
            curItemIndex = 0;
            if (index == 0)
                return;
            if (index > -1)
            {
                items.RemoveAt(index);
            }
            items.Insert(item);

        }

        /// <summary>
        /// From the buffer (-1), this is true whenever the history has any entries.
        /// </summary>
        public bool HasPrev
        {
            get { return (curItemIndex < items.Count - 1); }
        }

        /// <summary>
        /// MoveNext stops at index 0; it never returns to the editing buffer.
        /// </summary>
        public bool HasNext
        {
            get { return (curItemIndex > 0); }
        }

        public SqlHistoryItem MovePrev()
        {
            if (HasPrev)
                return items[++curItemIndex];
            else
                return null;
        }

        public SqlHistoryItem MoveNext()
        {
            if (HasNext)
            {
                --curItemIndex;
                return Current;
            }
            else
                return null;
        }

        /// <summary>
        /// The current entry becomes the buffer, so the text being shown survives the clear.
        /// </summary>
        public void Clear()
        {
            if (curItemIndex >= 0)
                this.editingItem = this.items[curItemIndex];

            this.items.Clear();
            this.curItemIndex = -1;
        }

        public void RemoveAt(int index)
        {
            // If the current entry is removed while the buffer is empty, the removed entry becomes
            // the buffer.
            if ((this.curItemIndex == index) && (this.editingItem.SqlStatement == String.Empty))
                this.editingItem = this.items[index];

            this.items.RemoveAt(index);
            // Steps the cursor back when it points one past the shortened list.
            if (this.curItemIndex == this.items.Count)
                this.curItemIndex--;
        }

        #region ICloneable Members

        /// <summary>
        /// The copy shares the same item objects and the same editing buffer as this history.
        /// </summary>
        public object Clone()
        {
            SqlHistory result = new SqlHistory();
            items.CopyTo(result.items);
            result.editingItem = editingItem;
            result.curItemIndex = curItemIndex;
            return result;
        }

        #endregion

        /// <summary>
        /// After disposal Current returns null, because the cursor is -1 and the buffer is null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Clear();
                this.editingItem = null;
            }
        }
    }
}
