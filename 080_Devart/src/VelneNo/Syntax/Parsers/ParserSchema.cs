/*
 * Contract for a parser's name and type registry, built on the language options, where names,
 * types and whole assemblies are registered, tested and removed. Types can also be included or
 * excluded, and the registry locked, frozen or reset. Its contents are exposed both as keyed
 * Hashtables and as IList views.
 */
using System;
using System.Collections;
using System.Reflection;
using VelneNo.Syntax;

namespace VelneNo.Syntax.Parsers
{
	internal interface ParserSchema : ILanguageOptions
	{
		void RegisterName(string name);

		bool HasName(string name);

		void SetValue(string name, object value);

		bool RemoveName(string name);

		void RegisterType(string name, Type type);

		void RegisterTypeOverride(string name, Type type, bool flag);

		bool HasType(string name);

		void RegisterAssembly(Assembly assembly);

		bool ContainsKey(string key);

		bool ImportAssembly(Assembly assembly, bool flag);

		bool RemoveEntry(string name, bool flag);

		void Reset();

		void Clear();

		void Include(Type type);

		void Exclude(Type type);

		void Lock();

		void Unlock();

		void Freeze();

		void Thaw();

		Hashtable NameMap { get; }

		Hashtable TypeMap { get; }

		IList NameList { get; }

		IList TypeList { get; }
	}
}
