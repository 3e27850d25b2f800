/*
 * Holds named global values in an in-memory Hashtable. Reading a missing name throws, while
 * writing adds a new entry or replaces an existing one. The persistence members are virtual: this
 * class never persists values and rejects requests to do so.
 */
using System;
using System.Collections;
using System.Globalization;

using Devart.Shell;


namespace Devart.Shell
{
    public class GlobalsService : IGlobalsService
    {
        #region GlobalsService

        public GlobalsService()
        {
            variables = new Hashtable();
        }

        #endregion

        #region Fields

        private Hashtable variables;

        #endregion

        #region IGlobalsService Members

        /// <summary>
        /// Hashtable keys are case-sensitive, and a null name throws ArgumentNullException.
        /// </summary>
        public object this[string variableName]
        {
            get 
            {
                if (this.variables.ContainsKey(variableName))
                    return this.variables[variableName];
                else
                    throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, "Variable {0} does not exist.",
                        variableName));
            }

			// Assignment needs no existence check: it creates the entry or overwrites it.
			set
			{
				this.variables[variableName] = value;
			}
        }

        public bool GetVariableExists(string variableName)
        {
            return this.variables.ContainsKey(variableName);
        }

        /// <summary>
        /// Names are copied into a new array in Hashtable order, which is not sorted.
        /// </summary>
        public string[] GetVariableNames()
        {
            string[] variableNames = new string [this.variables.Count];
            this.variables.Keys.CopyTo(variableNames, 0);
            return variableNames;
        }

		/// <summary>
		/// The base class never persists any value; a subclass may override this together with
		/// SetVariablePersists.
		/// </summary>
		public virtual bool GetVariablePersists(string variableName)
		{
			return false;
		}

		public virtual void SetVariablePersists(string variableName, bool value)
		{
			throw new NotSupportedException();
		}

        #endregion

        #region IService Members

        /// <summary>
        /// The null check means a second call does nothing.
        /// </summary>
        public virtual void Unload()
        {
            if (this.variables != null)
            {
				this.variables.Clear();
                this.variables = null;
            }
        }

        #endregion
    }
}
