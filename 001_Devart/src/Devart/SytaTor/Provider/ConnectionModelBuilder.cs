/*
 * Collects a provider id, a connection string and connection parameters, and Build turns them into
 * an IDataConnectionModel. Parameters are kept in two dictionaries: plain values, and secured
 * values that are strings. Setting ConnectionString normalizes it with the provider's
 * DbConnectionStringBuilder. This moves the credential keywords named by the derived
 * GetCredentialsKeys out of the string and into SecuredParameters, and strips fixed and
 * provider-specific default keywords. Normalization resolves the builder by Provider, so Provider
 * must be set before ConnectionString; both constructors do this.
 */
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;

namespace Devart.SytaTor.Provider
{
    public abstract class ConnectionModelBuilder : IConnectionModelBuilder
    {
        /// <summary>
        /// A private parameter record used only by Build to produce the model's parameter entries.
        /// </summary>
        [DebuggerDisplay("{Name}: {Value}")]
        private class DataConnectionModelParameter : IDataConnectionModelParameter
        {
            public string Name { get; set; }
            public object Value { get; set; }
            public bool IsSecured { get; set; }
        }

        /// <summary>
        /// Guid.Empty marks an id that has not been assigned yet; the Id getter fills it in the
        /// first time it is read.
        /// </summary>
        private Guid id;
        public const Int32 ExecutionTimeoutDefault = 0;
        private string connectionString;
        private Guid provider;

        /// <summary>
        /// ToDictionary throws on duplicate names, and the string cast throws if a secured value is
        /// not a string. SecuredParameters is filled before ConnectionString is set, so secured
        /// values already in the model win over the same keywords found in the string.
        /// </summary>
        public ConnectionModelBuilder(IDataConnectionModel model)
        {
            Parameters = model.Parameters.Where(p => !p.IsSecured)
                                         .ToDictionary(p => p.Name, p => p.Value);

            SecuredParameters = model.Parameters.Where(p => p.IsSecured)
                                                .ToDictionary(p => p.Name, p => (String)p.Value);
            Provider = model.Provider;
            ConnectionString = model.ConnectionString;
        }

        /// <summary>
        /// ExecutionTimeout is written into Parameters, so a model built from this constructor
        /// always carries an ExecutionTimeout parameter equal to 0 unless it is changed.
        /// </summary>
        public ConnectionModelBuilder(IIocContainer iocContainer)
        {
            Parameters = new Dictionary<string, Object>();
            SecuredParameters = new Dictionary<string, string>();

            Provider = iocContainer.Id;
            ExecutionTimeout = ConnectionModelBuilder.ExecutionTimeoutDefault;
        }

        /// <summary>
        /// Removed from the normalized string whenever the builder reports them as set, whatever
        /// their value.
        /// </summary>
        readonly String[] _remove = new String[] { "EnList", "Transaction Scope Local", "Pooling" };
        /// <summary>
        /// The derived provider names which keywords of the given string are credentials.
        /// </summary>
        public abstract List<String> GetCredentialsKeys(String connectionString);

        public Guid Id
        {
            get
            {
                // The id is generated on first read and stays stable after that; setting
                // Guid.Empty makes the next read generate a new one.
                if (this.id == Guid.Empty)
                    return this.id = Guid.NewGuid();
                else
                    return this.id;
            }
            set { this.id = value; }
        }
        public Guid Provider
        {
            get { return this.provider; }
            private set { this.provider = value; }
        }
        public string ConnectionString
        {
            get { return this.connectionString; }
            // Null or empty input is stored as it is, without normalization; any other value can
            // throw InvalidConnectionStringException.
            set { this.connectionString = String.IsNullOrEmpty(value) ? value : this.GetNormalizedConnectionString(value); }
        }
        public Int32 ExecutionTimeout
        {
            // The stored value must be a boxed Int32; for example, a boxed long would make this
            // cast throw.
            get { return (Int32)this.Parameters.GetValueOrDefault("ExecutionTimeout", ConnectionModelBuilder.ExecutionTimeoutDefault); }
            set { this.Parameters["ExecutionTimeout"] = value; }
        }

        public IDictionary<string, object> Parameters { get; }
        public IDictionary<string, string> SecuredParameters { get; }

        public IDataConnectionModel Build()
        {
            // Plain entries are added first, then secured ones; Add throws ArgumentException if a
            // name exists in both dictionaries.
            var parameters = Parameters.ToDictionary(pair => pair.Key, pair => (IDataConnectionModelParameter)new DataConnectionModelParameter
            {
                Name = pair.Key,
                Value = pair.Value,
                IsSecured = false,
            });
            foreach (var pair in SecuredParameters)
            {
                parameters.Add(pair.Key, new DataConnectionModelParameter
                {
                    Name = pair.Key,
                    Value = pair.Value,
                    IsSecured = true
                });
            }
            return new DataConnectionModel(Provider, Id, ConnectionString, parameters);
        }

        public override string ToString()
        {
            return ConnectionString;
        }

        /// <summary>
        /// Key and value pairs that a derived provider wants stripped, but only when the string
        /// holds exactly that value.
        /// </summary>
        protected virtual IEnumerable<KeyValuePair<string, object>> DefaultsToRemove => Enumerable.Empty<KeyValuePair<string, object>>();

        protected virtual String GetNormalizedConnectionString(String rawConnectionString)
        {
            DbConnectionStringBuilder builder = ServiceManager.GetContainer(Provider).Resolve<DbConnectionStringBuilder>();

            try
            {
                // Parse failures are wrapped together with the raw string, so callers see one
                // exception type.
                builder.ConnectionString = rawConnectionString;
            }
            catch (Exception exc) when (exc is InvalidOperationException || exc is ArgumentException)
            {
                throw new InvalidConnectionStringException(exc, rawConnectionString);
            }

            var credentialsKeys = GetCredentialsKeys(rawConnectionString);
            foreach (var key in credentialsKeys)
            {
                // Each credential keyword gets an entry, which may be null. A value from the
                // string fills it only if it is still null: with SecuredParameters["Password"] =
                // "a" and "Password=b" in the string, "a" is kept and "b" is dropped.
                if (!SecuredParameters.ContainsKey(key))
                {
                    SecuredParameters[key] = null;
                }

                if (builder.ShouldSerialize(key) && SecuredParameters[key] == null)
                {
                    SecuredParameters[key] = builder[key] as String;
                }

                // Removed whether or not it was present, so the returned string never holds a
                // credential keyword.
                builder.Remove(key);
            }

            // Updating of existing connections and creation new are handled by different code flows in SytaTor.
            // When editing a connection, all supported parameters are extracted from the builder to the UI
            // regardless they are exists in the connection string.
            // Therefore, the below code remove provider specific default parameters from the builder by its own hands
            // to avoid inserting this parameters into the connection string on attempt to save changes in editing connection.
            foreach (var param in _remove)
            {
                if (builder.ShouldSerialize(param))
                {
                    builder.Remove(param);
                }
            }

            foreach (var pair in DefaultsToRemove)
            {
                // The match uses object.Equals, so the default must have the same type as the
                // value returned by the builder's indexer; a boxed 15 does not equal the string
                // "15".
                if (builder.ShouldSerialize(pair.Key) && Equals(pair.Value, builder[pair.Key]))
                {
                    builder.Remove(pair.Key);
                }
            }

            // The result is rebuilt by the builder, so its keyword order and quoting follow the
            // builder, not the raw input.
            return builder.ConnectionString;
        }
    }
}
