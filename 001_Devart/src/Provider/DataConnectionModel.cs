/*
 * Holds one connection's settings: the provider and connection ids, the connection string, and
 * named parameters that callers read back cast to their own type. All fields are set once in the
 * constructor, and the dictionary passed in is used directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;

namespace Provider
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
            // True only when every secured parameter has a non-null value; with no secured
            // parameters at all, All yields true.
            saveAllPasswords = Parameters.Where(parameter => parameter.IsSecured).All(parameter => parameter.Value != null);
        }

        public Guid Provider => provider;

        public Guid Id => id;

        public bool SaveAllPasswords => saveAllPasswords;

        public string ConnectionString => connectionString;

        public IEnumerable<IDataConnectionModelParameter> Parameters => parameters.Values;

        /// <summary>
        /// Throws for an unknown name, and the cast throws when the stored value is not a T.
        /// </summary>
        public T GetParameter<T>(string name)
        {
            return (T)parameters[name].Value;
        }

        public bool TryGetParameter<T>(string name, out T value)
        {
            // Only a missing name yields false; a parameter of the wrong type still throws on the
            // cast.
            if (parameters.TryGetValue(name, out IDataConnectionModelParameter parameter))
            {
                value = (T)parameter.Value;
                return true;
            }

            value = default;
            return false;
        }

        public bool ContainsParameter(string name)
        {
            return parameters.ContainsKey(name);
        }
    }
}
