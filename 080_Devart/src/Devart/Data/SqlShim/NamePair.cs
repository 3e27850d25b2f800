/*
 * Holds two immutable values with value equality and a matching hash, so a pair can serve as a
 * dictionary key.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Linq;

namespace Devart.Data.SqlShim
{
    internal sealed class NamePair<T0, T1>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T0 name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly T1 uniqueKeyName;
        [DebuggerHidden]
        public NamePair(
            T0 name,
            T1 uniqueKeyName)
        {
            this.name = name;
            this.uniqueKeyName = uniqueKeyName;
        }

        public T0 Name
        {
            get { return this.name; }
        }

        public T1 UniqueKeyName
        {
            get { return this.uniqueKeyName; }
        }

        /// <summary>
        /// Gives text such as "{ Name = a, UniqueKeyName = b }", and a null field appends nothing.
        /// </summary>
        [DebuggerHidden]
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.Append("{ Name = ");
            result.Append(this.name);
            result.Append(", UniqueKeyName = ");
            result.Append(this.uniqueKeyName);
            result.Append(" }");
            return result.ToString();
        }

        /// <summary>
        /// Equal only to another NamePair with the same type arguments whose two fields match under
        /// the default comparers, which also handle nulls.
        /// </summary>
        [DebuggerHidden]
        public override bool Equals(object value)
        {
            NamePair<T0, T1> that = value as NamePair<T0, T1>;
            return that != null
                && EqualityComparer<T0>.Default.Equals(this.name, that.name)
                && EqualityComparer<T1>.Default.Equals(this.uniqueKeyName, that.uniqueKeyName);
        }

        [DebuggerHidden]
        public override int GetHashCode()
        {
            // Combined by multiply-and-add, so swapping the two values usually changes the hash.
            // Equal pairs hash alike because the same default comparers are used as in Equals.
            int result = -2101493574;
            result = -1521134295 * result + EqualityComparer<T0>.Default.GetHashCode(this.name);
            result = -1521134295 * result + EqualityComparer<T1>.Default.GetHashCode(this.uniqueKeyName);
            return result;
        }
    }
}
