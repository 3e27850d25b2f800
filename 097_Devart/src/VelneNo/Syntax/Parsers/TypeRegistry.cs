/*
 * Keeps process-wide static tables: the assemblies already scanned, their visible types indexed by
 * full name without generic arity, an optional set of types that can be listed by namespace, and,
 * for each namespace, the assemblies that declare it. RegisterAssembly fills the name and
 * namespace tables from an assembly once, and UnregisterAssembly undoes that. FindType checks the
 * name table first, then falls back to reflection. Because the tables are static, every caller
 * shares them.
 */
using System;
using System.Collections;
using System.Reflection;

namespace VelneNo.Syntax.Parsers
{
	internal class TypeRegistry
	{
		/// <summary>
		/// Keys and values are the same assembly; this table stops RegisterAssembly from scanning
		/// an assembly twice.
		/// </summary>
		private static Hashtable	loadedAssemblies = new Hashtable();
		/// <summary>
		/// A later type with the same base name replaces an earlier one; e.g. generic List`1 and a
		/// non-generic List in the same namespace would share one key.
		/// </summary>
		private static Hashtable	typesByName = new Hashtable();
		/// <summary>
		/// Maps a namespace name to a Hashtable used as a set of assemblies; the entry is removed
		/// once its set becomes empty.
		/// </summary>
		private static Hashtable	namespaceAssemblies = new Hashtable();
		/// <summary>
		/// Holds only types registered with addToSet true; RegisterAssembly never adds to it, and
		/// CollectNamespaceTypes reads only this set.
		/// </summary>
		private static Hashtable	typeSet = new Hashtable();

		public TypeRegistry()
		{
		}

		// Full type name without the generic arity suffix
		protected static string GetBaseTypeName(Type type)
		{
			// E.g. "System.Collections.Generic.Dictionary`2" becomes
			// "System.Collections.Generic.Dictionary", and non-generic names pass through
			// unchanged.
			string name = type.FullName;
			if (type.IsGenericType)
			{
				int index = name.IndexOf('`');
				if (index >= 0)
					name = name.Substring(0, index);
			}
			return name;
		}

		/// <summary>
		/// A cached hit is returned only when its assembly is in the list; otherwise the result is
		/// null and reflection is not tried. The cache lookup is case-sensitive whatever
		/// caseSensitive says. On a miss, Type.GetType is tried first, then each assembly in turn;
		/// if none yields a visible type, the result is whatever the last assembly returned, which
		/// may be null or a hidden type. Exceptions are swallowed, and results found by reflection
		/// are not cached.
		/// </summary>
		public static object FindType(string name, IList assemblies, bool caseSensitive)
		{
			object result = typesByName[name];
			if (result != null)
			{
				if (!assemblies.Contains(((Type)result).Assembly))
					return null;
				return result;
			}

			try
			{
				result = Type.GetType(name, false, !caseSensitive);
				if (result == null)
				{
					foreach (Assembly assembly in assemblies)
					{
						result = assembly.GetType(name, false, !caseSensitive);
						if (result != null && !IsHiddenType((Type)result))
							break;
					}
				}
			}
			catch
			{
			}
			return result;
		}

		// Namespaces that are declared in any of the given assemblies
		public static IList FilterByAssemblies(IList assemblies)
		{
			IList result = new ArrayList();
			IDictionaryEnumerator enumerator = namespaceAssemblies.GetEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				Hashtable owners = (Hashtable)enumerator.Value;
				foreach (Assembly assembly in assemblies)
				{
					if (owners.Contains(assembly))
					{
						result.Add(enumerator.Key);
						break;
					}
				}
			}
			return result;
		}

		public static int CollectNamespaceTypes(IList types, string namespaceName, bool caseSensitive)
		{
			// types is cleared first, so the return value equals the number of matches; the
			// namespace comparison ignores case unless caseSensitive is set.
			types.Clear();
			foreach (Type type in typeSet.Keys)
			{
				if (string.Compare(type.Namespace, namespaceName, !caseSensitive) == 0)
					types.Add(type);
			}
			return types.Count;
		}

		public static void RegisterType(Type type, bool addToSet)
		{
			typesByName[GetBaseTypeName(type)] = type;
			if (addToSet)
				typeSet[type] = type;
		}

		/// <summary>
		/// Removes by base name, so it also drops a different type that had taken over the same
		/// key.
		/// </summary>
		public static void UnregisterType(Type type)
		{
			string name = GetBaseTypeName(type);
			if (typesByName.Contains(name))
				typesByName.Remove(name);
			if (typeSet.Contains(type))
				typeSet.Remove(type);
		}

		public static void AddNamespaceAssembly(string namespaceName, Assembly assembly)
		{
			object entry = namespaceAssemblies[namespaceName];
			Hashtable owners = entry != null ? (Hashtable)entry : new Hashtable();
			owners[assembly] = assembly;
			if (entry == null)
				namespaceAssemblies[namespaceName] = owners;
		}

		public static void RemoveNamespaceAssembly(string namespaceName, Assembly assembly)
		{
			object entry = namespaceAssemblies[namespaceName];
			if (entry != null)
			{
				Hashtable owners = (Hashtable)entry;
				if (owners.Contains(assembly))
					owners.Remove(assembly);
				if (owners.Count == 0)
					namespaceAssemblies.Remove(namespaceName);
			}
		}

		public static bool IsHiddenType(Type type)
		{
			// Hides special-name and non-public top-level types, nested types with any of the four
			// nested visibilities tested here, and names starting with "$$", "<" or "__".
			return type.IsSpecialName || type.IsNotPublic || type.IsNestedPublic || type.IsNestedPrivate || type.IsNestedAssembly || type.IsNestedFamily || type.Name.StartsWith("$$") || type.Name.StartsWith("<") || type.Name.StartsWith("__");
		}

		public static void RegisterAssembly(Assembly assembly)
		{
			// The assembly is marked as loaded before scanning, so a scan that fails part-way is
			// never retried.
			if (!loadedAssemblies.Contains(assembly))
			{
				loadedAssemblies[assembly] = assembly;
				// If some types cannot be loaded, the types that did load are still registered.
				try
				{
					Type[] types;
					try
					{
						types = assembly.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						// The array from the exception has null entries for types that failed to
						// load; the null check below skips them.
						types = e.Types;
					}
					foreach (Type type in types)
					{
						if (type != null && !IsHiddenType(type))
						{
							RegisterType(type, false);
							if (type.Namespace != null && type.Namespace != string.Empty)
								AddNamespaceAssembly(type.Namespace, assembly);
						}
					}
				}
				catch
				{
				}
			}
		}

		public static void UnregisterAssembly(Assembly assembly)
		{
			// Unregisters each type that is not special-name and whose name does not start with
			// '_'. If GetTypes throws, the remaining types stay registered, but the assembly is
			// still removed from loadedAssemblies.
			if (loadedAssemblies.Contains(assembly))
			{
				try
				{
					foreach (Type type in assembly.GetTypes())
					{
						if (!type.IsSpecialName && !type.Name.StartsWith("_"))
						{
							UnregisterType(type);
							if (type.Namespace != null && type.Namespace != string.Empty)
								RemoveNamespaceAssembly(type.Namespace, assembly);
						}
					}
				}
				catch
				{
				}
				loadedAssemblies.Remove(assembly);
			}
		}

		/// <summary>
		/// These properties return the live tables, so a caller that changes them changes the
		/// registry itself.
		/// </summary>
		public static Hashtable LoadedAssemblies
		{
			get
			{
				return loadedAssemblies;
			}
		}

		public static Hashtable TypesByName
		{
			get
			{
				return typesByName;
			}
		}

		public static Hashtable TypeSet
		{
			get
			{
				return typeSet;
			}
		}

		public static Hashtable NamespaceAssemblies
		{
			get
			{
				return namespaceAssemblies;
			}
		}
	}
}
