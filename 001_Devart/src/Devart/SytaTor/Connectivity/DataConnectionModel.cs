/*
 * Keeps a read-only snapshot of one data connection: its provider and connection ids, the
 * connection string and its parameters keyed by name. The password flag is computed once in the
 * constructor, and the getters cast each stored value to the type the caller asks for.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Devart.SytaTor;
namespace Devart.SytaTor.Connectivity
{
	internal class DataConnectionModel : IDataConnectionModel
	{
		private readonly IReadOnlyDictionary<string, IDataConnectionModelParameter> parameters;
		private readonly Guid provider;
		private readonly Guid id;
		private readonly bool saveAllPasswords;
		private readonly string connectionString;
		public DataConnectionModel(Guid provider, Guid id, string connectionString, IReadOnlyDictionary<string, IDataConnectionModelParameter> parameters)
		{
			this.provider = provider;
			this.id = id;
			this.parameters = parameters;
			this.connectionString = connectionString;
			// True when every secured parameter has a value, and also when none is secured, since
			// All on an empty sequence is true; parameters must already be assigned and non-null,
			// because Parameters reads it.
			saveAllPasswords = Parameters
				.Where(p => p.IsSecured)
				.All(p => p.Value != null);
		}
		public Guid Provider
		{
			get
			{
				return provider;
			}
		}
		public Guid Id
		{
			get
			{
				return id;
			}
		}
		public bool SaveAllPasswords
		{
			get
			{
				return saveAllPasswords;
			}
		}
		public string ConnectionString
		{
			get
			{
				return connectionString;
			}
		}
		public IEnumerable<IDataConnectionModelParameter> Parameters
		{
			get
			{
				return parameters.Values;
			}
		}
		public T GetParameter<T>(string name)
		{
			// An unknown name throws KeyNotFoundException; the cast through object unboxes, so a
			// boxed int read as long throws InvalidCastException.
			return (T)(object)parameters[name].Value;
		}
		public bool TryGetParameter<T>(string name, out T value)
		{
			if (parameters.TryGetValue(name, out IDataConnectionModelParameter parameter))
			{
				value = (T)(object)parameter.Value;
				return true;
			}
			value = default(T);
			return false;
		}
		public bool ContainsParameter(string name)
		{
			return parameters.ContainsKey(name);
		}
	}
}
