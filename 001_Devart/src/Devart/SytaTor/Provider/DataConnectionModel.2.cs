/*
 * A read-only model of a data connection: a provider id, a connection string, and a name-keyed map
 * of parameters. The typed lookups cast each parameter's stored object value to the requested
 * type.
 */
using Devart.SytaTor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.Provider
{
    internal class DataConnectionModel : IDataConnectionModel
    {
        private readonly IReadOnlyDictionary<string, IDataConnectionModelParameter> parameters;

        private readonly Guid provider;

        private readonly bool saveAllPasswords;

        private readonly string connectionString;

        public DataConnectionModel(Guid providerId, string connectionStringValue, IReadOnlyDictionary<string, IDataConnectionModelParameter> parameterMap)
        {
            provider = providerId;
            parameters = parameterMap;
            connectionString = connectionStringValue;
            // This is computed once, here. It is true when every secured parameter has a non-null
            // value, and also true when there are no secured parameters. Later changes to
            // parameter values do not update it.
            saveAllPasswords = Parameters.Where((IDataConnectionModelParameter p) => p.IsSecured).All((IDataConnectionModelParameter p) => p.Value != null);
        }

        public Guid Provider
        {
            get
            {
                return provider;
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
            // A missing name makes the dictionary indexer throw. A stored value of another type
            // makes the cast throw InvalidCastException.
            return (T)parameters[name].Value;
        }

        public bool TryGetParameter<T>(string name, out T value)
        {
            IDataConnectionModelParameter parameter;
            if (parameters.TryGetValue(name, out parameter))
            {
                // Only a missing name gives false. A parameter that exists but whose value does
                // not cast to T still throws.
                value = (T)parameter.Value;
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
