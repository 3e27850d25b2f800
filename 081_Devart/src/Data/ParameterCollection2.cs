/*
 * Keeps query parameters in two structures: a dictionary keyed by lower-cased name for lookup, and
 * a list in insertion order for positional access and enumeration. Add writes to both, and every
 * lookup by name lowers the name first, so names match regardless of case. CopyValuesFrom fills
 * values from another collection, first by name and then by position for parameters named like
 * "?n".
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Data.Expressions;

namespace Devart.Data
{
    [System.Reflection.DefaultMember("Item")]
    internal class ParameterCollection2 : ConnectionContext, System.Collections.Generic.IEnumerable<QParameter>, System.Collections.IEnumerable
    {
        internal ParameterCollection2() : base()
        {
            this.parameters_dict = new System.Collections.Generic.Dictionary<string, QParameter>();
            this.parameters_list = new System.Collections.Generic.List<QParameter>();
        }
        
        private System.Collections.Generic.Dictionary<string, QParameter> parameters_dict;
        private System.Collections.Generic.List<QParameter> parameters_list;

        /// <summary>
        /// Counts the dictionary entries, which equals the list length because Add writes to both.
        /// </summary>
        public int Count
        {
            get { return this.parameters_dict.Count; }
        }

        public QParameter GetAt(int index)
        {
            return this.parameters_list[index];
        }

        public QParameter GetByName(string name)
        {
            return this.GetValue(name);
        }

        public bool Contains(string name)
        {
            return this.GetValue(name, false) != null;
        }

        /// <summary>
        /// Adds to the dictionary before the list, so a duplicate name, which makes Dictionary.Add
        /// throw, leaves the list unchanged. "Id" and "ID" count as duplicates.
        /// </summary>
        public void Add(string name, DbType type, object value = null)
        {
            QSqlParameter parameter = new QSqlParameter(name, type, value);
            this.parameters_dict.Add(name.ToLower(), parameter);
            this.parameters_list.Add(parameter);
        }

        /// <summary>
        /// Name matches are copied first. Then a parameter named "?n" takes the value at index n-1
        /// of src when src has that many items. So "?2" reads src.GetAt(1) and can overwrite a
        /// value already set by name. A "?" name whose rest is not a number makes int.Parse throw.
        /// </summary>
        public void CopyValuesFrom(ConnectionContext src)
        {
            foreach (QParameter p in src)
            {
                QParameter current_p = this.GetValue(p.GetName(), false);
                if (current_p != null)
                    current_p.SetValue(p.GetValue());
            }
            foreach (QParameter current_p in this.parameters_list)
            {
                if (current_p.GetName().StartsWith("?"))
                {
                    int num = int.Parse(current_p.GetName().TrimStart('?')) - 1;
                    if (src.Count > num)
                        current_p.SetValue(src.GetAt(num).GetValue());
                }
            }
        }

        /// <summary>
        /// Throws InvalidOperationException for an unknown name; otherwise returns the parameter's
        /// position in insertion order.
        /// </summary>
        public int IndexOfParameter(string name)
        {
            QParameter p;
            if (this.parameters_dict.TryGetValue(name.ToLower(), out p) == false)
            { throw new System.InvalidOperationException(string.Format("Unknown parameter '{0}'.", name)); }
            return this.parameters_list.IndexOf(p);
        }

        /// <summary>
        /// Looks a parameter up by its lower-cased name. When it is absent, this throws
        /// InvalidOperationException, or returns null if throwExceptionIfAbsent is false; Contains
        /// relies on the null.
        /// </summary>
        private QParameter GetValue(string name, bool throwExceptionIfAbsent = true)
        {
            QParameter p = null;
            if (this.parameters_dict.TryGetValue(name.ToLower(), out p) == false)
            {
                if (throwExceptionIfAbsent)
                { throw new System.InvalidOperationException(string.Format("Unknown parameter '{0}'.", name)); }
            }
            return p;
        }

        public IEnumerator<QParameter> GetEnumerator()
        {
            return this.parameters_list.GetEnumerator();
        }

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion


    }
}
