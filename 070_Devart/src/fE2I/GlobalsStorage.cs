/*
 * Keeps named variables in a Hashtable keyed by name. Assigning through the indexer adds or
 * replaces an entry, while reading an unknown name throws ArgumentException, so callers can check
 * GetVariableExists first. Persistence is not supported: GetVariablePersists returns false and
 * SetVariablePersists throws. Unload empties the table and sets it to null.
 */
using System;
using System.Collections ;
using System.Globalization;
using Devart.Shell;

namespace fE2I
{
	internal class GlobalsStorage : IGlobalsService
	{
		private Hashtable variables;
		public GlobalsStorage()
		{
			variables = new Hashtable( );
		}
		public object this
		[string name] {
			get
			{
				if( variables.ContainsKey( name ) )
				{
					return variables[name];
				}
				else
				{
					throw new ArgumentException(string.Format (CultureInfo.CurrentCulture, "Variable {0} does not exist.", name));
				}
			}
			set
			{
				variables[name] = value;
			}

		}
		public bool GetVariableExists(string name) 
		{
			return variables.ContainsKey( name );
		}
		public string[] GetVariableNames()
		{
			string[] names = new string[variables.Count];
			// Names come out in the Hashtable's internal order, which is neither sorted nor
			// insertion order.
			variables.Keys.CopyTo(names, 0);
			return names;
		}
		public virtual bool GetVariablePersists(string name)
		{
			return false;
		}
		public virtual void SetVariablePersists(string name, bool value)
		{
			throw new NotSupportedException();
		}
		public void Load()
		{
		}
		public virtual void Unload()
		{
			if (variables != null)
			{
				variables.Clear();
				variables = null;
			}
		}
	}
}
