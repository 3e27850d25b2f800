/*
 * Decides whether two connection models point to the same server or describe equivalent
 * connections. Server comparison reduces each model to an identity string from the derived
 * GetServerIdentityInternal, optionally with an extension in parentheses. Full comparison first
 * checks the connection strings with builders resolved from the container, then compares parameter
 * values by name, using the static Defaults when a model lacks a parameter.
 */
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Devart.SytaTor.Provider
{
    public abstract class ConnectionModelComparer : IConnectionModelComparer
    {
        protected readonly IIocContainer container;

        protected ConnectionModelComparer(IIocContainer container)
        {
            this.container = container;
        }

        public bool CompareServer(IDataConnectionModel model1, IDataConnectionModel model2, IServerIdentityExtension identityExtension = null)
        {
            // The identities are compared with ordinal, case-sensitive string equality.
            return this.GetServerIdentity(model1, identityExtension) == this.GetServerIdentity(model2, identityExtension);
        }
        public String GetServerIdentity(IDataConnectionModel model, IServerIdentityExtension identityExtension = null)
        {
            if (identityExtension != null)
                return this.GetServerIdentityInternal(model) + " (" + identityExtension.GetIdentityExtension(model) + ")";
            else
                return this.GetServerIdentityInternal(model);
        }
        protected abstract String GetServerIdentityInternal(IDataConnectionModel model);

        /// <summary>
        /// Static, so it is shared by every instance and every derived comparer; the last
        /// assignment applies to all of them.
        /// </summary>
        static protected IReadOnlyDictionary<string, object> Defaults { get; set; }

        public Boolean Compare(IDataConnectionModel model1, IDataConnectionModel model2, IEnumerable<String> ignoreParameters = null, Boolean ignoreSecuredParameters = true)
        {
            // Parameters are compared only when the connection strings already match.
            Boolean equalsCS = this.ConnectionStringsEquivalentTo(model1, model2, ignoreParameters);
            if (!equalsCS)
                return false;

            IEnumerable<String> names;
            if (ignoreSecuredParameters)
                names = model1.Parameters.Union(model2.Parameters).Where(p => !p.IsSecured).Select(p => p.Name);
            else
                names = model1.Parameters.Union(model2.Parameters).Select(p => p.Name);
            if (ignoreParameters != null)
                names = names.Except(ignoreParameters);
            foreach (var name in names.Distinct())
            {
                var val1 = this.GetValue(model1, name);
                var val2 = this.GetValue(model2, name);
                // A parameter missing from one model falls back to its default: if model1 lacks
                // Timeout, Defaults holds 15 and model2 has 15, they count as equal. Values of
                // different boxed types never match.
                if (!Object.Equals(val1, val2))
                    return false;
            }
            return true;
        }

        protected virtual bool IsConnectionStringEquivalent(DbConnectionStringBuilder builder1, DbConnectionStringBuilder builder2, IEnumerable<String> ignoreParameters)
        {
            // Ignored keywords are copied across in both directions so that they cannot cause a
            // difference; for example, "Pooling=true" present only in builder1 is added to
            // builder2. Both builders are changed by this.
            foreach (String parameter in ignoreParameters)
            {
                if (builder1.ContainsKey(parameter))
                    builder2[parameter] = builder1[parameter];
                if (builder2.ContainsKey(parameter))
                    builder1[parameter] = builder2[parameter];
            }
            // EquivalentTo compares the sets of keywords and values, ignoring their order.
            return builder1.EquivalentTo(builder2);
        }

        private Boolean ConnectionStringsEquivalentTo(IDataConnectionModel oldConnection, IDataConnectionModel comparingConnection, IEnumerable<String> ignoreKeywords = null)
        {
            // Each string is parsed by a builder resolved from the container, and parse errors
            // from the builder propagate to the caller.
            var connectionStringBuilder = this.container.Resolve<DbConnectionStringBuilder>();
            connectionStringBuilder.ConnectionString = oldConnection.ConnectionString;
            var comparingConnectionStringBuilder = this.container.Resolve<DbConnectionStringBuilder>();
            comparingConnectionStringBuilder.ConnectionString = comparingConnection.ConnectionString;

            return this.IsConnectionStringEquivalent(connectionStringBuilder, comparingConnectionStringBuilder, ignoreKeywords ?? Enumerable.Empty<String>());
        }

        private Object GetValue(IDataConnectionModel model, String name)
        {
            // The model's own value comes first, then Defaults, then null, so two models with
            // neither a value nor a default compare as equal.
            if (model.TryGetParameter<object>(name, out var value))
            {
                return value;
            }

            if (Defaults != null && Defaults.TryGetValue(name, out var @default))
            {
                return @default;
            }

            return null;
        }
    }
}
