/*
 * Stores command parameters both in insertion order and in a dictionary keyed by the lowercased
 * name. Lookups by name therefore ignore case, while index access and enumeration follow the order
 * of Add. Add is the only method that fills the two structures, and it fills both together.
 */
namespace Devart.Data
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Collections;
    using System.Collections.Generic;

    internal class ParameterCollection: CommandContext, IEnumerable<IParameter>
    {
        private Dictionary<string, IParameter> byName;

        private List<IParameter> items;

        internal ParameterCollection()
        {
            this.byName = new Dictionary<string, IParameter>();
            this.items = new List<IParameter>();
        }

        public int Count
        {
            get
            {
                return this.byName.Count;
            }
        }

        public IParameter this[int index]
        {
            get
            {
                return this.items[index];
            }
        }

        /// <summary>
        /// Throws InvalidOperationException for an unknown name instead of returning null; Contains
        /// tests for a name without throwing.
        /// </summary>
        public IParameter this[string name]
        {
            get
            {
                return this.FindParameter(name, true);
            }
        }

        public bool Contains(string parameterName)
        {
            return (this.FindParameter(parameterName, false) != null);
        }

        /// <summary>
        /// The dictionary Add throws ArgumentException when a name equal ignoring case is already
        /// present, so "Id" and "ID" cannot both be added, and in that case items is left
        /// unchanged. A null name throws NullReferenceException from ToLower.
        /// </summary>
        public void Add(string name, DbType dbType, object value = null)
        {
            ParameterItem parameter = new ParameterItem(name, dbType, value);
            this.byName.Add(name.ToLower(), parameter);
            this.items.Add(parameter);
        }

        /// <summary>
        /// Runs two passes. First, each incoming value is copied to the local parameter with the
        /// same name (ignoring case), if there is one. Then each local parameter named ? followed
        /// by a number takes the value at that one-based position in the source, so "?2" reads
        /// param[1]. The positional pass runs second, so it wins when both match.
        /// </summary>
        public void CopyValuesFrom(CommandContext param)
        {
            foreach (IParameter parameter in param)
            {
                IParameter par = this.FindParameter(parameter.Name, false);
                if (par != null)
                    par.Value = parameter.Value;
            }

            foreach (IParameter p in this.items)
            {
                if (p.Name.StartsWith("?"))
                {
                    string s = p.Name;
                    // TrimStart removes every leading '?', and int.Parse throws FormatException
                    // when what remains is not a number.
                    int i = int.Parse(s.TrimStart('?')) - 1;
                    // Positions past the end of the source are skipped, and those parameters keep
                    // their earlier value.
                    if (param.Count > i)
                        p.Value = param[i].Value;
                }
            }
        }

        /// <summary>
        /// Gives the parameter's position in insertion order, found by a linear reference search of
        /// the list.
        /// </summary>
        public int IndexOf(string name)
        {
            IParameter parameter;
            if (!this.byName.TryGetValue(name.ToLower(), out parameter))
                throw new InvalidOperationException(string.Format("Unknown parameter '{0}'.", name));

            return this.items.IndexOf(parameter);
        }

        /// <summary>
        /// With exception false, an unknown name yields null, because TryGetValue leaves the out
        /// value at its default.
        /// </summary>
        private IParameter FindParameter(string paramName, bool exception = true)
        {
            IParameter param;
            if (!this.byName.TryGetValue(paramName.ToLower(), out param))
            {
                if (exception)
                    throw new InvalidOperationException(string.Format("Unknown parameter '{0}'.", paramName));
            }
            return param;
        }

        #region IEnumerable Members

        public IEnumerator<IParameter> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
    }
}
