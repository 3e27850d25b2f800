/*
 * Holds connection strings by key and three lists of name filters (namespace, type name, method
 * name), serialized as a data contract named "Settings". The constructor leaves every field null,
 * and the data contract serializer does not run constructors or fill members absent from the data.
 * EnsureInitialized therefore has to run before GetConnectionString or SetConnectionString, and it
 * supplies any missing defaults. CreateSnapshot passes the three filter lists together into a
 * FilterSnapshot.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
namespace ProjectSettings
{
    /// <summary>
    /// The contract name and each member name below are the element names in serialized data, so
    /// renaming them stops existing serialized settings from being read.
    /// </summary>
    [DataContract(Name = "Settings")]
    internal sealed class FilterSettings
    {
        Dictionary<string, string> connectionStrings;
        List<string> namespaceFilters, typeNameFilters, methodNameFilters;

        /// <summary>
        /// This property is private and exists only for serialization: both accessors route the
        /// dictionary through XGAwXgRJh0Wkm9u1yu4.CollectionCloner instead of exposing the field
        /// directly.
        /// </summary>
        [DataMember(Name = "ConnectionStrings")]
        Dictionary<string, string> ConnectionStrings
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return XGAwXgRJh0Wkm9u1yu4.CollectionCloner.hhB6bZV26M(connectionStrings);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                connectionStrings = XGAwXgRJh0Wkm9u1yu4.CollectionCloner.Yyk6vqHjtE(value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal FilterSettings()
        {
        }

        /// <summary>
        /// The setter is private, but the data contract serializer can still assign it when
        /// reading.
        /// </summary>
        [DataMember(Name = "NamespaceFilter")]
        internal List<string> NamespaceFilters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return namespaceFilters;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]

            private set
            {
                namespaceFilters = value;
            }
        }

        [DataMember(Name = "TypeNameFilter")]
        internal List<string> TypeNameFilters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return typeNameFilters;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]

            private set
            {
                typeNameFilters = value;
            }
        }

        [DataMember(Name = "MethodNameFilter")]
        internal List<string> MethodNameFilters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return methodNameFilters;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]

            private set
            {
                methodNameFilters = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetConnectionString(string key)
        {
            string value;
            // For a missing key, TryGetValue leaves value null, so null means the key is absent. A
            // null key throws ArgumentNullException.
            connectionStrings.TryGetValue(key, out value);
            return value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetConnectionString( string key, string value)
        {
            // Null is stored as an empty string. After SetConnectionString("db", null),
            // GetConnectionString("db") returns "" rather than null. An existing key is
            // overwritten.
            if (value == null)
            {
                value = string.Empty;
            }
            connectionStrings[key] = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void EnsureInitialized()
        {
            if (connectionStrings == null)
            {
                connectionStrings = new Dictionary<string, string>();
            }
            // Only a null list gets the defaults. An empty NamespaceFilters list read from data
            // stays empty, while a missing one receives two entries from the string table.
            if (NamespaceFilters == null)
            {
                NamespaceFilters = new List<string>();
                NamespaceFilters.Add(StringTable.StringResources.NgAuVJw4r2((12804)));
                NamespaceFilters.Add(StringTable.StringResources.NgAuVJw4r2((14082)));
            }
            if (TypeNameFilters == null)
            {
                TypeNameFilters = new List<string>();
            }
            if (MethodNameFilters == null)
            {
                MethodNameFilters = new List<string>();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal CwAZPtFXERK6jjBHTPK.FilterSnapshot CreateSnapshot()
        {
            CwAZPtFXERK6jjBHTPK.FilterSnapshot snapshot = new CwAZPtFXERK6jjBHTPK.FilterSnapshot();
            // Hands over the current three lists in namespace, type name, method name order.
            snapshot.eIxhWRo1AB(NamespaceFilters, TypeNameFilters, MethodNameFilters);
            return snapshot;
        }
    }
}
