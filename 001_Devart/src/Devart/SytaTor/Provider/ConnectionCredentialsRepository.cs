/*
 * Keeps credentials in memory for each connection, keyed by connection string, and disposes them
 * when they are replaced, removed or when the repository is disposed. When a credential implements
 * ICloneable, a copy is made both when it is stored and when it is read, so disposing a returned
 * copy leaves the stored one intact. Once disposed, the repository ignores adds and removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.Provider
{
    public sealed class ConnectionCredentialsRepository : IConnectionCredentialsRepository
    {
        private bool disposed;
        /// <summary>
        /// Each list holds at most one credential per name; AddCredential enforces this by
        /// replacing any earlier one.
        /// </summary>
        private Dictionary<string, List<IConnectionCredential>> connectionCredentialsMap = new Dictionary<string, List<IConnectionCredential>>();

        public void Dispose()
        {
            disposed = true;

            if (connectionCredentialsMap != null)
            {
                foreach (var c in connectionCredentialsMap.SelectMany(pair => pair.Value))
                {
                    c.Dispose();
                }

                connectionCredentialsMap.Clear();
                connectionCredentialsMap = null;
            }
        }

        public IEnumerable<IConnectionCredential> GetCredentials(IDataConnectionSupport connection)
        {
            // Returns null when nothing is stored for the connection; otherwise returns a snapshot
            // array.
            var credentials = GetCredentials(GetKey(connection));

            // ToArray makes the clones once, so later changes to the stored list do not show up in
            // the result.
            return credentials?.Select(c => (c as ICloneable)?.Clone() as IConnectionCredential ?? c).ToArray();
        }

        public void AddCredential(IDataConnectionSupport connection, string name, string value)
        {
            AddCredential(connection, new Credential(name, value));
        }

        public void AddCredential(IDataConnectionSupport connection, IConnectionCredential credential)
        {
            if (disposed)
                return;

            var key = GetKey(connection);

            // Reuses the connection's list or creates and registers an empty one.
            var credentials = GetCredentials(key);
            if (credentials == null)
            {
                credentials = new List<IConnectionCredential>();
                connectionCredentialsMap[key] = credentials;
            }

            // Names are compared with ordinal ==, so adding "Password" twice leaves only the
            // second value, while "password" would be kept as a separate entry.
            var outdated = credentials.FirstOrDefault(c => c.Name == credential.Name);
            if (outdated != null)
            {
                outdated.Dispose();
                credentials.Remove(outdated);
            }

            credentials.Add((credential as ICloneable)?.Clone() as IConnectionCredential ?? credential);
        }

        public void RemoveCredentials(IDataConnectionSupport connection)
        {
            if (disposed)
                return;

            var key = GetKey(connection);
            // A connection without a connection string has no entry, and returning here keeps a
            // null key away from the dictionary lookup.
            if (key == null)
                return;

            // Each credential is disposed before its list is dropped, so the secrets are released
            // and not just unreferenced.
            GetCredentials(key)?.ForEach(c => c.Dispose());

            if (connectionCredentialsMap.ContainsKey(key))
            {
                connectionCredentialsMap.Remove(key);
            }
        }

        private List<IConnectionCredential> GetCredentials(string key)
        {
            return connectionCredentialsMap.TryGetValue(key, out var credentials)
                ? credentials
                : null;
        }

        /// <summary>
        /// The raw string is the key, so two strings that differ only in keyword order or spacing
        /// count as different connections.
        /// </summary>
        private string GetKey(IDataConnectionSupport c) => c.ConnectionString;
    }
}
