/*
 * Typed list of parsed statements, built on CollectionBase. ScriptExecutor fills it in parse order
 * with AddStatement and reads it by index during execution. Each member forwards to the base List,
 * casting to or from SqlStatement. Indexes are zero-based, and out-of-range indexes fail in the
 * underlying list.
 */
using System;
using System.Collections;

namespace Devart.Common
{
    internal class StatementCollection : CollectionBase
    {
        public StatementCollection()
        {
        }

        public SqlStatement this[int index]
        {
            get
            {
                // A non-SqlStatement stored through the untyped IList interface makes this cast
                // throw.
                return (SqlStatement)List[index];
            }

            set
            {
                List[index] = value;
            }
        }

        public int AddStatement(SqlStatement value)
        {
            // Returns the zero-based position at which the statement was appended.
            return List.Add((object)value);
        }

        public void InsertStatement(int index, SqlStatement value)
        {
            List.Insert(index, (object)value);
        }

        public int IndexOfStatement(SqlStatement value)
        {
            return List.IndexOf((object)value);
        }

        public bool ContainsStatement(SqlStatement value)
        {
            return List.Contains((object)value);
        }

        public void RemoveStatement(SqlStatement value)
        {
            // Removes only the first matching entry.
            List.Remove((object)value);
        }

        public void CopyStatementsTo(SqlStatement[] array, int arrayIndex)
        {
            List.CopyTo((Array)array, arrayIndex);
        }
    }
}
