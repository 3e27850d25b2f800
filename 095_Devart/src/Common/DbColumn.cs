/*
 * Keeps an ordered list of columns, each with a name, size, precision and scale, and finds them by
 * position or by name. Name lookup first scans with SqlStringHelper.Equals given false and takes
 * the first hit. Only if that misses does it rescan with true, where a second hit makes the name
 * ambiguous and raises an ArgumentException. Columns added or inserted without a name get the
 * first free name of the form ColumnN before they enter the list.
 */
namespace Devart.Common
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using global::Devart.Data.MySql;

    [ListBindable(false)]
    public class DbColumnCollection : CollectionBase
    {
        public DbColumn this[int index]
        {
            get { return (DbColumn)List[index]; }
            // Replacing through this indexer goes through CollectionBase's OnSet, not OnInsert, so
            // a nameless column stored here keeps its empty name.
            set { List[index] = value; }
        }
        /// <summary>
        /// Lookup by name returns null when nothing matches and throws when the second pass finds
        /// two matches; the setter does nothing for an unknown name, so it never adds a column.
        /// </summary>
        public DbColumn this[string name]
        {
            get
            {
                int index = GetUniqueColumnIndex(name);
                return index < 0 ? null : (DbColumn)List[index];
            }
            set
            {
                int index = GetUniqueColumnIndex(name);
                if (index >= 0)
                    List[index] = value;
            }
        }
        public int Add(DbColumn column)
        {
            return List.Add(column);
        }
        public void Insert(int index, DbColumn column)
        {
            List.Insert(index, column);
        }
        public int IndexOf(DbColumn column)
        {
            return List.IndexOf(column);
        }
        /// <summary>
        /// Turns the -2 ambiguity marker from IndexOf into an exception, so callers only ever see a
        /// valid index or -1.
        /// </summary>
        public int GetUniqueColumnIndex(string columnName)
        {
            int index = IndexOf(columnName);
            if (index == -2)
                throw new ArgumentException(string.Format(ErrorMessages.GetString("DbLoader_TwoColunmsExist"), columnName));
            return index;
        }
        /// <summary>
        /// Returns the index, -1 for no match, or -2 when the first pass misses and the second pass
        /// matches two or more columns; for example, with second-pass hits at 1 and 4, index
        /// becomes 1, then -2, and the loop stops.
        /// </summary>
        private int IndexOf(string columnName)
        {
            if (columnName == null)
                throw new ArgumentNullException("name");

            int index = -1;

            for (int i = 0; i < List.Count; i++)
            {
                if (SqlStringHelper.Equals(columnName, this[i].Name, false))
                {
                    index = i;
                    break;
                }
            }

            // A first-pass hit returns at once, so duplicates are only detected in the second
            // pass.
            if (index > -1)
                return index;

            for (int i = 0; i < List.Count; i++)
            {
                if (SqlStringHelper.Equals(columnName, this[i].Name, true))
                {
                    if (index == -1)
                        index = i;
                    else
                    {
                        index = -2;
                        break;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Finds the smallest N from 1 such that no column is named ColumnN. After each hit the
        /// scan restarts from the first column with N raised by one, so column order does not
        /// matter: with Column2 then Column1 present, the checks go 1 (hit), 2 (hit), 3 (free) and
        /// 3 is returned. This comparison is case-sensitive.
        /// </summary>
        private int GetUnnamedColumnIndex()
        {
            int index = 1;
            bool busy;

            do
            {
                busy = false;
                for (int i = 0; i < List.Count; i++)
                {
                    if (((DbColumn)List[i]).Name == "Column" + index.ToString())
                    {
                        busy = true;
                        index++;
                        break;
                    }
                }
            } while (busy);
            return index;
        }

        public bool Contains(DbColumn column)
        {
            return List.Contains(column);
        }
        /// <summary>
        /// Matches case-insensitively through string.Compare and, unlike the name indexer, never
        /// reports ambiguity.
        /// </summary>
        public bool ContainsName(string columnName)
        {
            for (int i = 0; i < List.Count; i++)
                if (string.Compare(((DbColumn)List[i]).Name, columnName, true) == 0)
                    return true;
            return false;
        }

        public void Remove(DbColumn column)
        {
            List.Remove(column);
        }

        public void CopyTo(DbColumn[] array, int index)
        {
            List.CopyTo(array, index);
        }

        /// <summary>
        /// CollectionBase calls this before Add and Insert store the item, so the generated name is
        /// already set when the column enters the list; a value that is not a DbColumn fails the
        /// cast here.
        /// </summary>
        protected override void OnInsert(int index, object value)
        {
            DbColumn column = (DbColumn)value;
            if (SqlStringHelper.IsNullOrEmpty(column.Name))
                column.Name = "Column" + GetUnnamedColumnIndex().ToString();
        }
    }

    /// <summary>
    /// Holds a column's name and numeric metadata; the name starts as an empty string and can never
    /// become null, because both the four-argument constructor and the setter reject null. Size and
    /// Precision are virtual so subclasses can filter them.
    /// </summary>
    public class DbColumn : MarshalByRefObject
    {
        private int size;
        private int precision;
        private int scale;
        private string name = string.Empty;

        public DbColumn() { }

        public DbColumn(string name, int size, int precision, int scale)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            this.name = name;
            this.size = size;
            this.precision = precision;
            this.scale = scale;
        }

        public string Name
        {
            get { return name; }
            set
            {
                // A null name is rejected.
                if (value == null)
                    throw new ArgumentNullException("name");

                name = value;
            }
        }

        public virtual int Size
        {
            get { return size; }
            set { size = value; }
        }

        public virtual int Precision
        {
            get { return precision; }
            set { precision = value; }
        }

        public int Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
