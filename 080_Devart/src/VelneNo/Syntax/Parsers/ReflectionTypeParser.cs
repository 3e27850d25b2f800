/*
 * Supplies code-completion entries, symbol resolution and tooltips by reading .NET types through
 * reflection. Names are resolved to System.Type first through locally registered aliases and then
 * through TypeRegistry over the registered assemblies. Each base-class hook is called first, and
 * reflection is used only when the base returns null or adds nothing. Every MemberInfo found
 * becomes a completion entry with a kind code, modifiers, return type, parameter docs and an XML
 * documentation summary. The nested XmlDocComments class loads the XML doc file of each assembly
 * once and caches it for every parser instance. RegisterType, RegisterAssembly or
 * LoadAssemblyByName must run before lookups can find those types.
 */
using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.Collections;
using System.Xml;
using System.Reflection;
using System.Text.RegularExpressions;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Syntax.Parsers
{
	using XmlNode = System.Xml.XmlNode;
	internal class ReflectionTypeParser : CompletionResolver, ParserSchema, ILanguageOptions
	{
		/// <summary>
		/// Assemblies handed to TypeRegistry.ResolveType and GetRegisteredTypes, kept in
		/// registration order. RegisterAssembly does not check for duplicates, so registering an
		/// assembly twice lists it twice.
		/// </summary>
		private IList assemblies;
		/// <summary>
		/// Maps an alias to a Type. When the parser is case-insensitive the key is lower-cased at
		/// registration, and GetRegisteredType and UnregisterType lower-case the same way, so all
		/// three must see the same case mode.
		/// </summary>
		private Hashtable typesByName;
		/// <summary>
		/// Reverse map from Type to alias. ResolveTypeName prefers this alias over any computed
		/// name, and AddRegisteredAliases lists its values as completion entries.
		/// </summary>
		private Hashtable namesByType;
		/// <summary>
		/// Holds types added by MarkTypeExcluded. Members inherited from these types are dropped
		/// from completion lists in AddFilteredMembers.
		/// </summary>
		private Hashtable excludedTypes;

		public ReflectionTypeParser(bool option, SourceFile sourceFile) : base(option, sourceFile)
		{
			assemblies = new ArrayList();
			typesByName = new Hashtable();
			namesByType = new Hashtable();
			excludedTypes = new Hashtable();
		}

		private int FindNameIndex(IList names, string name)
		{
			for (int i = 0; i < names.Count; i++)
			{
				string item = (string) names[i];
				if (string.Compare(item, name, !this.IsCaseSensitive()) == 0) return i;
			}

			return -1;
		}
		
		/// <summary>
		/// With no lookup flag set the result is only Default or IgnoreCase. Reflection lookups
		/// need Instance or Static together with Public or NonPublic, so such a result finds no
		/// members.
		/// </summary>
		protected BindingFlags ToBindingFlags(LookupFlags flags)
		{
			BindingFlags result = BindingFlags.Default;
			if ((flags & LookupFlags.Instance) != 0) result |= BindingFlags.Instance | BindingFlags.Public;
			if ((flags & LookupFlags.Static) != 0) result |= BindingFlags.Static | BindingFlags.Public;
			if ((flags & LookupFlags.StaticNonPublic) != 0) result |= BindingFlags.Static | BindingFlags.NonPublic;
			if (!this.IsCaseSensitive()) result |= BindingFlags.IgnoreCase;			
			return result;
		}

		protected virtual string GetTypeName(Type type, bool markup)
		{
			return this.ResolveTypeName(type, false, true, false, markup);
		}
		
		protected virtual string GetTypeNameFor(Type type, bool shortName, bool markup)
		{
			return this.ResolveTypeName(type, shortName, true, false, markup);
		}

		/// <summary>
		/// Compares the defining assembly's simple name with "mscorlib". ResolveTypeName uses this
		/// to show core types by their short name.
		/// </summary>
		protected virtual bool IsCoreLibraryType(Type type)
		{
			if (type != null && type.Assembly != null)
			{
				AssemblyName assemblyName = type.Assembly.GetName();
				if (assemblyName != null) return assemblyName.Name == "mscorlib";
				return false;
			}
			return false;
		}

		/// <summary>
		/// A registered alias wins over every other argument. Otherwise core and primitive types
		/// are shortened when shortCoreTypes is set. For example, System.String with no alias and
		/// shortCoreTypes true is shown as "String".
		/// </summary>
		protected virtual string ResolveTypeName(Type type, bool shortName, bool shortCoreTypes, bool withArguments, bool markup)
		{			
			Object alias = this.namesByType[type];
			if (alias == null) return this.GetQualifiedTypeName(type, shortName || (shortCoreTypes && (type.IsPrimitive || this.IsCoreLibraryType(type))), withArguments, markup);
			return (string) alias;	
		}

		/// <summary>
		/// Constructors are MethodBase but not MethodInfo, so they fall through to null, as do any
		/// other member kinds. GetMemberTypeName then shows an empty return type.
		/// </summary>
		protected virtual Type GetMemberType(MemberInfo member)
		{
			if (member is PropertyInfo) return ((PropertyInfo) member).PropertyType;
			if (member is EventInfo) return ((EventInfo) member).EventHandlerType;
			if (member is MethodInfo) return ((MethodInfo) member).ReturnType;
			if (member is FieldInfo) return ((FieldInfo) member).FieldType;
			if (member is Type) return (Type) member;
			return null;
		}
		
		protected virtual string GetMemberTypeName(MemberInfo member, bool markup)
		{
			Type type = this.GetMemberType(member);
			if (type == null) return string.Empty;
			return this.ResolveTypeName(type, false, true, true, markup);
		}

		/// <summary>
		/// Special names include property accessors such as get_Length and operator methods.
		/// AddFilteredMembers hides them from general member lists.
		/// </summary>
		protected bool IsSpecialMember(MemberInfo member)
		{
			if (member is MethodBase) return ((MethodBase) member).IsSpecialName;
			if (member is FieldInfo) return ((FieldInfo) member).IsSpecialName;			
			if (member is EventInfo) return ((EventInfo) member).IsSpecialName;
			return false;
		}
				
		/// <summary>
		/// Properties and events have no visibility of their own here, since it sits on their
		/// accessors, so they count as public.
		/// </summary>
		protected virtual bool IsPublicMember(MemberInfo member)
		{
			if (member is MethodBase) return ((MethodBase) member).IsPublic;
			if (member is FieldInfo) return ((FieldInfo) member).IsPublic;
			if (member is Type) return ((Type) member).IsPublic;
			return true;		
		}

		/// <summary>
		/// A type counts as private when it is not public. Properties and events are never private
		/// here.
		/// </summary>
		protected virtual bool IsPrivateMember(MemberInfo member)
		{
			if (member is MethodBase) return ((MethodBase) member).IsPrivate;
			if (member is FieldInfo) return ((FieldInfo) member).IsPrivate;
			if (member is Type) return ((Type) member).IsNotPublic;
			return false;		
		}

		/// <summary>
		/// The kind code is a base code per member category plus 10 for private or 30 for public
		/// members. A public method gives 40 and a private field gives 18. A protected method keeps
		/// its plain 10. Properties always count as public, so they give 41. Constructors are not
		/// MethodInfo, so they keep -1 and get no offset.
		/// </summary>
		protected virtual int GetMemberKindCode(MemberInfo member)
		{			
			int kind = -1;
			if (member is PropertyInfo) kind = 11;
			else if (member is EventInfo) kind = 7;
			else if (member is MethodInfo) kind = 10;
			else if (member is FieldInfo) kind = 8;
			else if (member is Type)
			{
				Type type = (Type) member;
				// IsClass is tested before the others, so delegates count as classes. Enums are
				// tested before the general value-type case, so they are not reported as structs.
				if (type.IsClass) kind = 3;
				else if (type.IsEnum) kind = 6; 
				else if (type.IsInterface) kind = 9;
				else if (type.IsValueType) kind = 12;
				else kind = 3;
			}

			if (kind >= 0)
			{
				if (IsPrivateMember(member)) kind += 10;
				else if (IsPublicMember(member)) kind += 30;
			}
			
			return kind;
		}

		protected virtual string GetTypeKindName(Type type)
		{
			if (type.IsClass) return Literals.ClassKind;
			if (type.IsEnum) return Literals.EnumKind;
			if (type.IsInterface) return Literals.InterfaceKind;
			if (type.IsValueType) return Literals.StructKind;
			return Literals.DefaultKind;
		}
		
		/// <summary>
		/// A type returns only its kind name. For a method, the access word comes first, then "
		/// abstract" and " virtual". Abstract methods are also virtual, so a public abstract method
		/// reads "public abstract virtual". Trim drops the leading space when neither access word
		/// applies.
		/// </summary>
		protected virtual string GetMemberModifiers(MemberInfo member)
		{
			string modifiers = string.Empty;
			if (member is Type) return this.GetTypeKindName((Type) member);
			if (IsPrivateMember(member)) modifiers = "private";
			else if(IsPublicMember(member)) modifiers = "public";
			if (member is MethodBase)
			{
				MethodBase method = (MethodBase) member;
				if (method.IsAbstract) modifiers += " abstract";
				if (method.IsVirtual) modifiers += " virtual";
			}
			
			return modifiers.Trim();
		}	

		protected virtual string GetParameterModifier(ParameterInfo parameter)
		{			
			// Out parameters are also by-ref, so out must be tested first or they would show as
			// "ref".
			if (parameter.IsOut) return "out";
			else if(parameter.ParameterType.IsByRef) return "ref";
			return string.Empty;
		}

		/// <summary>
		/// Methods without parameters return an empty array. Properties without index parameters
		/// return null, so ordinary properties show no parameter list. Any reflection exception is
		/// swallowed and also gives null.
		/// </summary>
		protected virtual ParameterInfo[] GetParameterInfos(MemberInfo member)
		{
			ParameterInfo[] parameters = null;
			try
			{
				if (member is MethodBase)
					parameters = ((MethodBase) member).GetParameters();
				else if (member is PropertyInfo)
				{
					parameters = ((PropertyInfo) member).GetIndexParameters();
					if (parameters != null && parameters.Length == 0) parameters = null;
				}
			}
			catch
			{
			}
			return parameters;
		}
		
		/// <summary>
		/// Each parameter's description comes from BuildTooltip with the Param tag, which reaches
		/// XmlDocComments.GetParameterComment. The Optional, In, Out and Retval flags add up on top
		/// of None. Members with no parameter info, such as fields, events, types and plain
		/// properties, return null.
		/// </summary>
		protected virtual IParamDoc[] BuildParameterDocs(MemberInfo member, bool markup)
		{
			ParameterInfo[] parameters = this.GetParameterInfos(member);			
			if (parameters != null)
			{
				IParamDoc[] docs = new ParamDoc[parameters.Length];
				for (int i = 0; i < parameters.Length; i++)
				{								
					ParameterInfo parameter = parameters[i];
					IParamDoc doc = new ParamDoc();
					doc.SetName(parameter.Name);
					doc.SetTypeName(this.GetTypeName(parameter.ParameterType, markup));
					doc.SetModifier(this.GetParameterModifier(parameter));
					doc.SetDescription(this.BuildTooltip((CompletionSink) null, (SyntaxNode2) null, parameter, ((XmlCommentType) XmlCommentType.Param).ToString(), false));
					doc.SetFlags(ParameterKind.None);
					if (parameter.IsOptional) doc.SetFlags(doc.GetFlags() | ParameterKind.Optional);
					if (parameter.IsIn) doc.SetFlags(doc.GetFlags() | ParameterKind.In);
					if (parameter.IsOut) doc.SetFlags(doc.GetFlags() | ParameterKind.Out);
					if (parameter.IsRetval) doc.SetFlags(doc.GetFlags() | ParameterKind.Retval);
					docs[i] = doc;
				}

				return docs;
			}
			return null;
		}
		
		/// <summary>
		/// Finds the type produced by indexing the target. For arrays it is the element type; for
		/// example string[] gives String. For other types it is the type of the first member named
		/// by the type's default members, usually an indexer property. A syntax node that names a
		/// type is first evaluated to a Type.
		/// </summary>
		protected override object ResolveIndexedType(object target)
		{
			object result = base.ResolveIndexedType(target);			
			if (result == null)
			{
				if (target is SyntaxNode2)
				{
					SyntaxNode2 node = (SyntaxNode2) target;
					if (CompletionResolver.IsTypeNode(node))
					{						
						string typeName = this.GetTypeName(node);
						if (typeName != string.Empty)
						{
							LookupFlags flags;
							target = this.EvaluateSymbol(node, node.GetPosition(), null, typeName, out flags);
						}						
					}
				}

				if (target is Type)
				{					
					result = ((Type) target).GetElementType();
					if (result == null)
					{
						MemberInfo[] defaultMembers = ((Type) target).GetDefaultMembers();
						if (defaultMembers != null && defaultMembers.Length > 0)
						{
							// Looks the default member up again by name with the default public
							// binding and takes only the first overload.
							MemberInfo[] members = ((Type) target).GetMember(defaultMembers[0].Name);
							if (members != null && members.Length > 0) result = this.GetMemberType(members[0]);
						}
					}
				}	
			}
			return result;
		}
		
		/// <summary>
		/// Resolves the expression before the symbol to a Type and then picks a member of it.
		/// ".ctor" selects constructors and ".ElementAccess" selects default members. Any other
		/// name is looked up with flags converted by ToBindingFlags. An index outside the member
		/// array falls back to the first member.
		/// </summary>
		protected override object ResolveSymbolAt(string text, Point position, SyntaxNode2 node, string name, int index)
		{
			object result = base.ResolveSymbolAt(text, position, node, name, index);
			if (result != null) return result;

			string expression = name;
			Point end = position;
			LookupFlags flags;
			result = this.ResolveExpressionAt(text, node, ref expression, ref position, ref end, out flags);
			if (result is Type)
			{
				Type type = (Type) result;
				MemberInfo[] members = null;
				switch (name)
				{
					case ".ctor":
						members = type.GetConstructors();
						break;
					case ".ElementAccess":
						members = type.GetDefaultMembers();
						break;
					default:						
						members = type.GetMember(name, this.ToBindingFlags(flags));
						break;
				}

				if (members != null && members.Length > 0) return members[(index >= 0 && index < members.Length) ? index : 0];
			}
			return null;
		}

		protected override object GetParameterValue(object target, int index)
		{
			object result = base.GetParameterValue(target, index);
			if (result != null) return result;
			
			// Gives the declared type of the parameter at the given position. Members without
			// parameter info give null.
			if (target is MemberInfo)
			{
				ParameterInfo[] parameters = this.GetParameterInfos((MemberInfo) target);
				if (parameters != null && index < parameters.Length) return parameters[index].ParameterType;
			}
			return null;
		}

		/// <summary>
		/// For ".ctor" and ".ElementAccess" every entry is listed under the type's own name rather
		/// than the member name. For other names, if the type has no match, the first interface
		/// with a match supplies the members. The display name is qualified with the type name only
		/// when LookupFlags.Qualified is set.
		/// </summary>
		protected virtual void AddMembersByName(CompletionSink sink, Type type, string name, LookupFlags flags)
		{					
			switch (name)
			{
				case ".ctor":
					this.AddMemberList(sink, (MemberInfo[]) type.GetConstructors(), type, this.GetTypeName(type, sink.UseMarkup()), flags);
					break;
				case ".ElementAccess":
					this.AddMemberList(sink, type.GetDefaultMembers(), type, this.GetTypeName(type, sink.UseMarkup()), flags);
					break;
				default:
					MemberInfo[] members = type.GetMember(name, this.ToBindingFlags(flags));
					if (members == null || members.Length == 0)					
					{
						foreach (Type iface in type.GetInterfaces())
						{
							// Interface lookup uses the default public instance and static
							// binding, not the caller's flags.
							members = iface.GetMember(name);
							if (members != null && members.Length > 0)
							{
								break;
							}
						}
					}
					this.AddFilteredMembers(sink, members, type, ((flags & LookupFlags.Qualified) != 0) ? this.GetTypeNameFor(type, ((flags & LookupFlags.ShortTypeName) != 0), sink.UseMarkup()) : string.Empty, name, flags);
					break;
			}
		}

		protected virtual bool IsRegisteredType(Type type)
		{
			// Returns true only for types added through MarkTypeExcluded.
			if (type != null) return this.excludedTypes.Contains(type);
			return false;			
		}

		/// <summary>
		/// Adds properties, methods, events, fields and nested types in that order. For an
		/// interface it also recurses into its interfaces, because reflection does not return
		/// members inherited from base interfaces.
		/// </summary>
		protected virtual void AddTypeMembers(CompletionSink sink, Type type, LookupFlags flags)
		{
			BindingFlags bindingFlags = this.ToBindingFlags(flags);

			// FilterMemberNode maps System.Boolean to MatchMode, and MatchMode entries never get a
			// type-name prefix.
			string prefix = (((flags & LookupFlags.Qualified) != 0 && type != typeof(CompletionResolver.MatchMode)) ? this.GetTypeName(type, true) : string.Empty);

			this.AddFilteredMembers(sink, (MemberInfo[]) type.GetProperties(bindingFlags), type, prefix, string.Empty, flags);
			this.AddFilteredMembers(sink, (MemberInfo[]) type.GetMethods(bindingFlags), type, prefix, string.Empty, flags);
			this.AddFilteredMembers(sink, (MemberInfo[]) type.GetEvents(bindingFlags), type, prefix, string.Empty, flags);
			this.AddFilteredMembers(sink, (MemberInfo[]) type.GetFields(bindingFlags), type, prefix, string.Empty, flags);
			this.AddFilteredMembers(sink, (MemberInfo[]) type.GetNestedTypes(bindingFlags), type, prefix, string.Empty, flags);
			if (type.IsInterface)
			{
				foreach (Type iface in type.GetInterfaces())
					this.AddTypeMembers(sink, iface, flags);
			}
		}

		/// <summary>
		/// Lists every member under the single given name, as used for constructor and indexer
		/// overloads.
		/// </summary>
		protected virtual void AddMemberList(CompletionSink sink, MemberInfo[] members, Type type, string name, LookupFlags flags)
		{
			this.AddFilteredMembers(sink, members, type, string.Empty, name, flags);
		}

		/// <summary>
		/// A member is kept only if it passes three tests. A private member must be declared on
		/// this type and IncludePrivate must be set. An inherited member must not come from an
		/// excluded type. A special-name member is shown only when an explicit name is given. For
		/// example, get_Length is hidden in a general listing but kept when listed under
		/// ".ElementAccess".
		/// </summary>
		protected virtual void AddFilteredMembers(CompletionSink sink, MemberInfo[] members, Type type, string prefix, string name, LookupFlags flags)
		{
				foreach (MemberInfo member in members)
					if ((!IsPrivateMember(member) || (member.DeclaringType == type && ((flags & LookupFlags.IncludePrivate) != 0))) && (member.DeclaringType == member.ReflectedType || !this.IsRegisteredType(member.DeclaringType)) && (name != string.Empty || !this.IsSpecialMember(member)))			
				{
					string entryName = (name != string.Empty) ? name : member.Name;
					// MatchMode names are lower-cased in case-sensitive mode.
					if (type == typeof(CompletionResolver.MatchMode) && (this.IsCaseSensitive()))
						entryName = entryName.ToLower();
					if (prefix != string.Empty) entryName = prefix + "." + entryName;
					this.AddMemberEntry(sink, member, entryName);
				}
		}

		/// <summary>
		/// CanAddEntry decides whether the entry is added; its last argument is true for everything
		/// except types. A type entry shows its own name as both return type and type name. The
		/// summary comes from the XML doc comments. Apply commits the entry once all its parts are
		/// set.
		/// </summary>
		protected virtual void AddMemberEntry(CompletionSink sink, MemberInfo member, string name)
		{
			int kind = this.GetMemberKindCode(member);
			if (this.CanAddEntry(sink, name, kind, !(member is System.Type)))
			{
				TooltipBuilder entry = this.AddEntry(sink, name, kind, true);
				entry.SetModifiers(this.GetMemberModifiers(member));
				entry.SetReturnType(this.GetMemberTypeName(member, sink.UseMarkup()));
				if (member is Type) entry.SetTypeName(entry.GetReturnType());
				entry.SetParameters(this.BuildParameterDocs(member, sink.UseMarkup()));
				entry.SetSummary(this.BuildTooltip((CompletionSink) null, (SyntaxNode2) null, member, ((XmlCommentType) XmlCommentType.Summary).ToString(), false));
				entry.Apply();
			}
		}

		/// <summary>
		/// After the base results, a Type target adds either one enum hint entry, when
		/// LookupFlags.EnumType is set, or all its members.
		/// </summary>
		protected override void AddResultsForNode(SyntaxNode2 node, System.Drawing.Point position, CompletionSink sink, IList names, Object target, string name, LookupFlags flags, ref int index)
		{
			base.AddResultsForNode(node, position, sink, names, target, name, flags, ref index);
			if (target is Type)
			{
				if ((flags & LookupFlags.EnumType) != 0)
				{
					this.AddTypeNameEntry(sink, (Type) target, name);
					return;
				}
				this.AddTypeMembers(sink, (Type) target, flags);
			}
		}

		protected virtual void AddTypeNameEntry(CompletionSink sink, Type type, string name)
		{
			// Uses kind -1, so no member icon or access offset applies. Text and description come
			// from resource formats filled with the type's simple name and the given name.
			TooltipBuilder entry = this.AddEntry(sink, string.Format(CommonResources.CntEnum, type.Name, name), -1, true);
			entry.SetDescription(string.Format(CommonResources.CntEnumDesc, type.Name, name));
		}

		/// <summary>
		/// For each imported namespace name, TypeRegistry collects that namespace's types and their
		/// static members are added. Registered aliases are added last.
		/// </summary>
		protected override void AddDocumentHints(CompletionSink sink, IList names)
		{			
			base.AddDocumentHints(sink, names);			
			// Add this page imports types
			ArrayList types = new ArrayList();
			for (IEnumerator e = names.GetEnumerator() ; e.MoveNext(); )
			{
				ISymbolEntry entry = (ISymbolEntry) e.Current;
				if (TypeRegistry.CollectNamespaceTypes((IList) types, entry.Name, this.IsCaseSensitive()) > 0) 
				{
					foreach (Type type in types) this.AddTypeMembers(sink, type, LookupFlags.Static);
				}
			}					
			this.AddRegisteredAliases(sink);
		}

		/// <summary>
		/// Aliases that are empty or start with "__" are skipped, so internal registrations such as
		/// the "__enum" key checked by IsDynamicLookupEnabled never appear as completions.
		/// </summary>
		protected virtual void AddRegisteredAliases(CompletionSink sink)
		{
			IDictionaryEnumerator e = this.namesByType.GetEnumerator();
			e.Reset();
			while (e.MoveNext())
			{
				string alias = (string) e.Value;
				if (alias != string.Empty && !alias.StartsWith("__"))
					this.AddMemberEntry(sink, (MemberInfo) (Type) e.Key, alias);
			}
		}

		/// <summary>
		/// Adds only top-level types whose namespace equals the entry's display name, compared in
		/// the parser's case mode. The nested-visibility tests keep nested types out.
		/// </summary>
		protected override void AddNamespaceChild(CompletionSink sink, ISymbolEntry entry, SyntaxNode2 node)
		{			
			base.AddNamespaceChild(sink, entry, node);
			// Add types in this namespace
			string ns = entry.GetDisplayName();
			foreach (Type type in TypeRegistry.TypesByName.Values)
				if (string.Compare(type.Namespace, ns, !this.IsCaseSensitive()) == 0 && !type.IsNestedPublic && !type.IsNestedPrivate && !type.IsNestedAssembly && !type.IsNestedFamily)
					this.AddMemberEntry(sink, type, type.Name);
		}

		/// <summary>
		/// Cuts the name at the generic backtick and appends the arguments in angle brackets. For
		/// List&lt;int&gt; with shortName false and withArguments true, FullName is cut to
		/// "System.Collections.Generic.List" and becomes
		/// "System.Collections.Generic.List&lt;Int32&gt;". Without withArguments it becomes
		/// "List&lt;&gt;" or the full-name form with empty brackets. Markup escapes the brackets as
		/// &amp;lt; and &amp;gt;. Open generic types have a null FullName and fall back to Name.
		/// </summary>
		protected virtual string GetQualifiedTypeName(Type type, bool shortName, bool withArguments, bool markup)
		{
			string name = (!shortName && type.FullName != null) ? type.FullName : type.Name;
			if (type.IsGenericType && (name != null))
			{
				int index = name.IndexOf('`');
				if (index >= 0)
				{
					name = name.Substring(0, index);
					string arguments = string.Empty;
					if (withArguments)
					{
						foreach (Type argument in type.GetGenericArguments())	
							arguments = ((arguments == string.Empty) ? string.Empty : arguments + ",") + this.GetQualifiedTypeName(argument, true, true, markup);
					}
					name = name + (markup ? "&lt;" + arguments + "&gt;" : "<" + arguments + ">");
				}
			}
			return name;
		}

		/// <summary>
		/// Adds every registered type that has no namespace or whose namespace is among the given
		/// ones, by short name without generic arguments.
		/// </summary>
		protected override void AddUsingMembers(CompletionSink sink, IList namespaces)
		{
			base.AddUsingMembers(sink, namespaces);
			// This adds all infered namespaces to the code completion db.
			foreach (Type type in TypeRegistry.TypesByName.Values)
				if ((type.Namespace == null) || (type.Namespace == string.Empty) || (this.FindEntryIndex(namespaces, type.Namespace) >= 0))
					this.AddMemberEntry(sink, type, this.GetQualifiedTypeName(type, true, false, sink.UseMarkup()));
		}

		/// <summary>
		/// Returns the first matching member. For interfaces it searches the base interfaces
		/// depth-first and returns the first hit.
		/// </summary>
		protected virtual Object FindMemberInType(Type type, string name, LookupFlags flags)
		{			
			MemberInfo[] members = type.GetMember(name, this.ToBindingFlags(flags));
			Object result = (members != null && members.Length > 0) ? (Object) members[0] : null;
			if (result == null && type.IsInterface)
			{
				foreach (Type iface in type.GetInterfaces())
				{
					result = this.FindMemberInType(iface, name, flags);
					if (result != null) return result;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Builds the dotted name under the parent and accepts a completion name that equals it or
		/// continues with a dot. "System" matches "System.Collections", but "System.Coll" does not,
		/// because the next character is 'e'. A match gives a NamedOption; otherwise the name is
		/// resolved as an external type.
		/// </summary>
		protected virtual object FindNamespaceOrType(ISymbolEntry parent, SyntaxNode2 node, string name)
		{
			string fullName = (parent != null) ? parent.GetDisplayName() + "." + name : name;
			foreach (ISymbolEntry entry in this.GetCompletionNames((SyntaxNode2) null, true))
			{
				string entryName = entry.Name;
				if ((this.IsCaseSensitive()) ? entryName.StartsWith(fullName) : entryName.ToLower().StartsWith(fullName.ToLower()))
					if (entryName.Length == fullName.Length || entryName[fullName.Length] == '.') return new NamedOption(fullName, true);
			}
			return this.ResolveExternalSymbol(node, (parent != null) ? parent.GetDisplayName() + "." + name : name);
		}

		/// <summary>
		/// Falls back to members of the enclosing type, looked up public, instance or static, in
		/// the parser's case mode. A hit returns the member's type with the flags set to Instance.
		/// </summary>
		protected override object ResolveSymbolAtPosition(SyntaxNode2 node, Point position, string name, out LookupFlags flags)
		{
			object result = base.ResolveSymbolAtPosition(node, position, name, out flags);
			if (result != null) return result;		
			SyntaxNode2 typeNode = CompletionResolver.FindEnclosingType(node) as SyntaxNode2;
			if (typeNode != null)
			{
				string typeName = this.GetTypeName(typeNode);
				if (typeName != string.Empty)
				{
					result = this.EvaluateSymbol(typeNode, typeNode.GetPosition(), null, typeName, out flags);
					if (result is Type)
					{
						MemberInfo[] members = ((Type) result).GetMember(name, (BindingFlags) (BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public
							| ((!IsCaseSensitive()) ? BindingFlags.IgnoreCase: BindingFlags.Default)));
						if (members != null && members.Length > 0) 
						{
							flags = LookupFlags.Instance;
							return this.GetMemberType(members[0]);
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A plain syntax node, one that is neither a type nor an XML node, is looked up as a
		/// top-level namespace or type. A Type target is searched for the member. A namespace entry
		/// is searched for a child namespace or type.
		/// </summary>
		protected override object FindInheritedMember(object target, IList names, Point position, string name, LookupFlags flags, int index)
		{
			object result = base.FindInheritedMember(target, names, position, name, flags, index);
			if (result == null)
			{
				if (target is SyntaxNode2)
				{
					SyntaxNode2 node = (SyntaxNode2) target;
					if (!CompletionResolver.IsTypeNode(node) && !CompletionResolver.IsXmlNode(node)) result = this.FindNamespaceOrType((ISymbolEntry) null, node, name);
				}				
				if (target is Type) result = this.FindMemberInType((Type) target, name, flags);
				else if(target is ISymbolEntry) result = this.FindNamespaceOrType((ISymbolEntry) target, null, name);
			}
			return result;
		}

		/// <summary>
		/// Adds a signature entry for a delegate or event node with kind 10. A delegate gets one
		/// Object parameter named for the source. An event gets a second Object parameter named for
		/// the arguments. The return type comes from the node's "Type" annotation, if any.
		/// </summary>
		protected virtual void AddObjectTypeEntry(CompletionSink sink, SyntaxNode2 node)
		{
			if (this.CanAddEntry(sink, node.GetName(), 10, false))
			{
				TooltipBuilder entry = this.AddEntry(sink, node.GetName(), 10, false);
				entry.SetModifiers((string) "public");
				NodeAnnotation annotation = node.GetAnnotation("Type");
				if (annotation != null) entry.SetReturnType((string) annotation.GetValue());
				entry.SetParameters(new ParamDoc[((node.GetKind() == syntaxTokenType.Delegate) ? 1 : 2)]);
				IParamDoc param = new ParamDoc();
				param.SetTypeName(typeof(Object).Name);
				param.SetName(Literals.SourceParamName);
				entry.GetParameters()[0] = param;
				if (entry.GetParameters().Length == 2)
				{
					param = new ParamDoc();
					param.SetTypeName(typeof(Object).Name);
					param.SetName(Literals.ArgsParamName);
					entry.GetParameters()[1] = param;
				}
				entry.Apply();
			}
		}
		
		/// <summary>
		/// Looks in the target type itself, then in the first interface with a match. A nested type
		/// gives Static and any other member gives Instance, plus Method, Property or Field as
		/// applicable. The result is the member's type, so a chain such as a string's Length
		/// continues with Int32.
		/// </summary>
		public override object EvaluateSymbol(SyntaxNode2 node, Point position, object target, string name, out LookupFlags flags)
		{			
			object result = base.EvaluateSymbol(node, position, target, name, out flags);
			if (result == null && target is Type)
			{
				MemberInfo[] members = ((Type) target).GetMember(name);
				
				// First look in the type itself, then in its interfaces.
				if (members == null || members.Length == 0)
				{
					foreach (Type iface in ((Type) target).GetInterfaces())
					{
						members = iface.GetMember(name);
						if (members != null && members.Length > 0)
						{
							break;
						}
					}
				}

				if (members != null && members.Length > 0)
				{
					MemberInfo member = members[0];
					flags = (member is Type) ? LookupFlags.Static : LookupFlags.Instance;
					if (member is MethodBase) flags |= LookupFlags.Method;
					if (member is PropertyInfo) flags |= LookupFlags.Property;
					if (member is FieldInfo) flags |= LookupFlags.Field;
					result = this.GetMemberType(member);
				}
			}
			return result;
		}

		/// <summary>
		/// With AllNamespaces set, members named by the given name are added from the types of
		/// every namespace in the completion names. Delegate and event nodes also get a signature
		/// entry.
		/// </summary>
		public override void AddSymbolsForObject(CompletionSink sink, Object target, string name, LookupFlags flags)
		{
			base.AddSymbolsForObject(sink, target, name, flags);
			if (target is SyntaxNode2)
			{
				SyntaxNode2 node = target as SyntaxNode2;
				if ((flags & LookupFlags.AllNamespaces) != 0)
				{
					ArrayList types = new ArrayList();
					foreach (ISymbolEntry entry in this.GetCompletionNames(node, false))
					{
						TypeRegistry.CollectNamespaceTypes((IList) types, entry.Name, this.IsCaseSensitive());
						foreach (Type type in types) this.AddMembersByName(sink, type, name, flags);
					}
				}

				if (node.GetKind() == syntaxTokenType.Delegate || node.GetKind() == syntaxTokenType.Event)
				{
					this.AddObjectTypeEntry(sink, node);
				}
			}
			if (target is Type) this.AddMembersByName(sink, (Type) target, name, flags);
		}
		
		/// <summary>
		/// Appends the XML doc text to the base tooltip after a line break, or uses the doc text
		/// alone when the base tooltip is empty. Namespace entries get a literal prefix followed by
		/// the namespace name.
		/// </summary>
		public override string BuildTooltip(CompletionSink sink, SyntaxNode2 node, Object target, string tag, bool flag)
		{
			string result = base.BuildTooltip(sink, node, target, tag, flag);
			string comment = string.Empty;
			if (target is MemberInfo) comment = XmlDocComments.GetMemberComment((MemberInfo) target);
			else if(target is ParameterInfo) comment = XmlDocComments.GetParameterComment((ParameterInfo) target);
			else if (target is ISymbolEntry) comment = Literals.NamespacePrefix + " " + ((ISymbolEntry) target).Name;
			if (result == null || result == string.Empty) result = comment;
			else if(comment != string.Empty)
			{
				result = result + Literals.LineBreak + comment;
			}
				
			return result;
		}

		/// <summary>
		/// Replaces a registered alias before the array brackets with the type's full name. With
		/// "Foo" registered for MyNs.Foo, "Foo[]" becomes "MyNs.Foo[]", so TypeRegistry can resolve
		/// arrays of aliased types.
		/// </summary>
		protected virtual string ExpandArrayTypeName(string name)
		{
			int index = name.IndexOf("[");
			if (index >= 0)
			{
				object type = this.GetRegisteredType(name.Substring(0, index));
				if (type != null) return ((Type) type).FullName + name.Substring(index);
			}
			return name;
		}
		
		/// <summary>
		/// Tries the bare name first, then the name under each completion namespace; the first hit
		/// wins.
		/// </summary>
		protected override object ResolveExternalSymbol(SyntaxNode2 node, string name)
		{
			object result = this.ResolveExternalType(name);
			if (result == null)
			{
				foreach (ISymbolEntry entry in this.GetCompletionNames(node, false))
				{
					result = this.ResolveExternalType(entry.GetDisplayName() + "." + name);
					if (result != null)
					{
						break;
					}
				}
			}
			return result;
		}

		protected override bool IsDynamicLookupEnabled()
		{
            // Dynamic lookup is on only while an alias with the exact key "__enum" is registered.
            return this.typesByName.Contains("__enum");
		}

		/// <summary>
		/// Enum types pass through as themselves. System.Boolean is mapped to MatchMode, so boolean
		/// completions list MatchMode's members.
		/// </summary>
		protected override Object FilterMemberNode(object target)
		{
			Object result = base.FilterMemberNode(target);
			if (result == null && target is Type)
				if (((Type) target).IsEnum) result = target;
                else if (((Type)target).FullName == "System.Boolean") result = typeof(CompletionResolver.MatchMode);			
			return result;
		}

		protected override IList GetUsingDirectives()
		{
			// Copies UsingNames so that adding registered type names does not change the parser's
			// own using list.
			IList result = new ArrayList(this.UsingNames);
			foreach (string name in TypeRegistry.GetRegisteredTypes(this.assemblies)) result.Add(name);
			return result;
		}

		/// <summary>
		/// Matches assembly simple names without regard to case, whatever the parser's case mode,
		/// and returns the first loaded match.
		/// </summary>
		protected virtual bool TryFindLoadedAssembly(string name, out Assembly assembly)
		{
			for (IEnumerator e = AppDomain.CurrentDomain.GetAssemblies().GetEnumerator(); e.MoveNext(); )
			{
				Assembly current = (Assembly) e.Current;
				AssemblyName assemblyName = current.GetName();
				if (assemblyName != null) 
				{
					if (string.Compare(assemblyName.Name, name, true) == 0) 
					{
						assembly = current;
						return true;
					}
				}				
			}
			assembly = null;
			return false;
		}		

		/// <summary>
		/// Lower-cases the key in case-insensitive mode to match RegisterTypeInternal. A missing
		/// alias returns null from the Hashtable.
		/// </summary>
		public virtual Object GetRegisteredType(string name)
		{		
			return this.typesByName[this.IsCaseSensitive() ? name : name.ToLower()];
		}

		/// <summary>
		/// An empty or null name gives null. Registered aliases come first, then TypeRegistry with
		/// array names expanded.
		/// </summary>
		public override object ResolveExternalType(string name)
		{
			if (name == null || name == string.Empty) return null;
			object result = this.GetRegisteredType(name);
			if (result == null) return TypeRegistry.ResolveType(this.ExpandArrayTypeName(name), this.assemblies, this.IsCaseSensitive());
			return result;
		}

		public void RegisterType(string name, Type type)
		{
			this.RegisterTypeInternal(name, type, false);
		}

		/// <summary>
		/// Writes both maps, so a later registration under the same name replaces the type. With
		/// addNamespace set, the type's namespace is added as a using directive only if it is not
		/// listed yet.
		/// </summary>
		public void RegisterTypeInternal(string name, Type type, bool addNamespace)
		{
			this.typesByName[this.IsCaseSensitive() ? name : name.ToLower()] = type;
			this.namesByType[type] = name;
			TypeRegistry.RegisterTypeEntry(type, addNamespace);
			if (addNamespace && type.Namespace != null && type.Namespace != string.Empty && this.UsingNames.IndexOf(type.Namespace) < 0)
				this.AddUsing(type.Namespace);
		}
		
		/// <summary>
		/// Returns whether the alias existed. It also removes the type from the reverse map and
		/// from TypeRegistry.
		/// </summary>
		public bool UnregisterType(string name)
		{
			name = (this.IsCaseSensitive()) ? name : name.ToLower();
			Object type = this.typesByName[name];
			if (type != null)
			{
				this.typesByName.Remove(name);
				this.namesByType.Remove(type);
				TypeRegistry.UnregisterType((Type) type);
			}
			return (type != null);
		}
		
		public virtual void RegisterAssembly(Assembly assembly)
		{			
			this.assemblies.Add(assembly);
			TypeRegistry.RegisterAssembly(assembly);
		}
		
		/// <summary>
		/// With removeTypes set, the assembly's types leave TypeRegistry and its cached XML
		/// comments are dropped, so they are reloaded on next use. Returns false when the assembly
		/// was never registered.
		/// </summary>
		public virtual bool UnregisterAssembly(Assembly assembly, bool removeTypes)
		{
			int index = this.assemblies.IndexOf(assembly);
			if (index >= 0)
			{
				this.assemblies.RemoveAt(index);	
				if (removeTypes)
				{
					TypeRegistry.UnregisterAssembly(assembly);
					XmlDocComments.RemoveAssemblyComments(assembly);
				}											
			}
			return (index >= 0);
		}

		/// <summary>
		/// Assemblies already loaded in the AppDomain are reused. Otherwise an existing file path
		/// is loaded with LoadFile and anything else with Assembly.Load. Load failures surface as
		/// exceptions rather than as false.
		/// </summary>
		public virtual bool LoadAssemblyByName(string name)
		{
			if (name == null || name == string.Empty) return false;
			Assembly assembly = null;
			if (!this.TryFindLoadedAssembly(name, out assembly))
			{
				FileInfo file = new FileInfo(name);
				if (file.Exists) 
					assembly = Assembly.LoadFile(file.FullName);
				else assembly = Assembly.Load(name);
			}
			if (assembly != null) this.RegisterAssembly(assembly);
			return (assembly != null);
		}

		/// <summary>
		/// Only assemblies currently loaded in the AppDomain can be found. The result is false if
		/// the assembly is not found or was not registered.
		/// </summary>
		public virtual bool UnloadAssembly(string name, bool removeTypes)
		{
			Assembly assembly;
			if (!this.TryFindLoadedAssembly(name, out assembly))
				return false;
			return this.UnregisterAssembly(assembly, removeTypes);
		}

		public void RegisterAllAssemblies()
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				this.RegisterAssembly(assembly);
		}

		public void RegisterDefaultAssemblies()
		{
			this.LoadAssemblyByName("mscorlib");
			this.LoadAssemblyByName("System");
			this.LoadAssemblyByName("System.Drawing");
			this.LoadAssemblyByName("System.Windows.Forms");
		}

		/// <summary>
		/// Clears only the local list; TypeRegistry keeps its registrations.
		/// </summary>
		public virtual void ClearAssemblies()
		{			
			this.assemblies.Clear();
		}

		/// <summary>
		/// Clears only the alias maps; TypeRegistry entries made by RegisterTypeInternal stay.
		/// </summary>
		public void ClearTypes()
		{
			this.typesByName.Clear();
			this.namesByType.Clear();
		}

		public void MarkTypeExcluded(Type type)
		{
			// Hashtable.Add throws on a duplicate key, so marking the same type twice throws.
			this.excludedTypes.Add(type, type);
		}

		public void UnmarkTypeExcluded(Type type)
		{
			if (this.excludedTypes.Contains(type)) this.excludedTypes.Remove(type);
		}

		public Hashtable GetTypeTable()
		{
			// Returns the live table, so changes made by the caller affect lookups directly. In
			// case-insensitive mode its keys are lower-case.
			return this.typesByName;
		}

		public IList GetAssemblyList()
		{
			return this.assemblies;
		}

		/// <summary>
		/// Reads XML documentation files and answers comment lookups by documentation ID, such as
		/// "P:System.String.Length". State is static, so every parser instance shares one cache
		/// keyed by Assembly.
		/// </summary>
		public class XmlDocComments
		{
			private static Hashtable commentCache = new Hashtable();
			private static string frameworkDirectory = string.Empty;
			/// <summary>
			/// Used by LookupComment to turn a line break and the whitespace after it into a single
			/// space.
			/// </summary>
			private static Regex lineBreaks = new Regex("((\\r\\n)|(\\n)|(\\r))(\\s)+", RegexOptions.Multiline);
			/// <summary>
			/// Global switch. When off, the public getters return empty without loading any file.
			/// </summary>
			private static bool commentsEnabled = true;
			
			/// <summary>
			/// Flattens a node to text by joining its attribute and child text recursively. A text
			/// node keeps only what follows its first colon and is cut at ".#ctor". A cref
			/// "M:Ns.Type.#ctor(System.Int32)" therefore reads "Ns.Type".
			/// </summary>
			private static string GetNodeText(XmlNode node)
			{
				string text = string.Empty;
				if (node is XmlText)
				{
					text = node.InnerText;
					int index = text.IndexOf(":");
					if (index >= 0) text = text.Substring(index + 1);
					index = text.IndexOf(".#ctor");
					if (index >= 0) text = text.Substring(0, index);
				}
				else
				{
					if (node.Attributes != null)
					{
						foreach (XmlAttribute attribute in node.Attributes) text += XmlDocComments.GetNodeText(attribute);
					}
					if (node.HasChildNodes)
					{
						foreach (XmlNode child in node.ChildNodes) text += XmlDocComments.GetNodeText(child);
					}
				}
				return text;
			}

			/// <summary>
			/// Pre-order depth-first search by exact, case-sensitive node name; returns the first
			/// match or null.
			/// </summary>
			private static XmlNode FindNode(XmlNode node, string name)
			{
				if (node != null)
				{
					XmlNode found = node.Name.Equals(name) ? node : null;
					if (found != null) return found;
					if (node.HasChildNodes)
					{
						for (IEnumerator e = node.ChildNodes.GetEnumerator(); e.MoveNext(); )
						{
							found = XmlDocComments.FindNode((XmlNode) e.Current, name);
							if (found != null) return found;
						}
					}
				}

				return null;
			}

			private static string GetNameAttribute(XmlNode node)
			{
				if (node.Attributes != null)
				{
					foreach (XmlAttribute attribute in node.Attributes)
						if (attribute.Name == "name") return attribute.InnerText;
				}
				return string.Empty;
			}

			private static string GetSummary(XmlNode node)
			{
				XmlNode summary = XmlDocComments.FindNode(node, "summary");
				if (summary == null) return string.Empty;
				return XmlDocComments.GetNodeText(summary);
			}

			/// <summary>
			/// Stores each param text under the member key plus ".param:" and the parameter name,
			/// for example "M:Ns.T.F(System.Int32).param:count". GetParameterComment builds the
			/// same suffix.
			/// </summary>
			private static void AddParamComments(string key, XmlNode node, Hashtable comments)
			{
				if (node.HasChildNodes)
				{
					foreach (XmlNode child in node.ChildNodes)
						if (child.Name.Equals("param"))
						{
							XmlAttribute nameAttribute = child.Attributes["name"];
							if (nameAttribute != null)
								comments[key + ".param:" + nameAttribute.Value] = XmlDocComments.GetNodeText(child);
						}
				}
			}

			private static void LoadCommentFile(string fileName, Hashtable comments)
			{
				XmlDocument document = new XmlDocument();
				// A null XmlResolver stops the document from fetching external DTDs or entities
				// while loading.
				document.XmlResolver = null;
				document.Load(fileName);
                XmlNode members = XmlDocComments.FindNode((XmlNode)document, "members");
                if (members != null)
                {
                    // Each child of members is keyed by its name attribute and keeps its summary
                    // text; a later duplicate key overwrites an earlier one.
                    for (XmlNode member = members.FirstChild; member != null; member = member.NextSibling)
                    {
                        string key = XmlDocComments.GetNameAttribute(member);
                        if (key.IndexOf(".Clear") >= 0) comments[key] = XmlDocComments.GetSummary(member);
                        else comments[key] = XmlDocComments.GetSummary(member);

                        if (member.HasChildNodes) XmlDocComments.AddParamComments(key, member, comments);
                    }
                }
			}
			
			/// <summary>
			/// Looks for an XML file next to the assembly and falls back to the same file name in
			/// the mscorlib directory. Errors are swallowed, leaving an empty table. The table is
			/// cached even when empty, so a missing file is not searched for again.
			/// </summary>
			internal static object GetAssemblyComments(System.Reflection.Assembly assembly)
			{
				object comments = XmlDocComments.commentCache[assembly];
				if (comments == null)
				{
					comments = new Hashtable();
					if (assembly.Location != null && assembly.Location != string.Empty)
					{											
						try 
						{
							FileInfo file = new FileInfo(Path.ChangeExtension(assembly.Location, "xml"));
							if (!file.Exists && XmlDocComments.GetFrameworkDirectory() != string.Empty) 
								file = new FileInfo(XmlDocComments.GetFrameworkDirectory() + Path.ChangeExtension(Path.GetFileName(assembly.Location), "xml"));
							if (file.Exists) XmlDocComments.LoadCommentFile(file.FullName, (Hashtable) comments);
						}
						catch
						{
						}
					}
				}
				XmlDocComments.commentCache[assembly] = comments;
				return comments;
			}

            /// <summary>
            /// Removing the entry makes the next lookup load the file again.
            /// </summary>
            protected internal static void RemoveAssemblyComments(Assembly assembly)
            {
                if (XmlDocComments.commentCache.Contains(assembly)) XmlDocComments.commentCache.Remove(assembly);
            }
			
			protected internal static object GetCachedComments(System.Reflection.Assembly assembly)
			{
				object comments = XmlDocComments.commentCache[assembly];
				if (comments == null) comments = XmlDocComments.GetAssemblyComments(assembly);
				return comments;
			}						

			/// <summary>
			/// Builds the key from kind, ":", the type's full name, "." plus the member name, and
			/// the suffix. For example, "P:System.String.Length" is found this way. A missing key
			/// gives an empty string, and a type without an assembly gives null.
			/// </summary>
			protected static string LookupComment(string kind, System.Type type, string member, string suffix)
			{
				if (type.Assembly == null) return null;
				Hashtable comments = (Hashtable) XmlDocComments.GetCachedComments(type.Assembly);
				string[] keyParts = new string[] {kind, 
												   ":", 
												   type.FullName, 
												   member != string.Empty ? "." + member : string.Empty, 
												   suffix};
				object text = comments[string.Concat(keyParts)];
				if (text == null) return string.Empty;
				return XmlDocComments.lineBreaks.Replace(text.ToString().Trim(), " ");
			}

			/// <summary>
			/// Builds the member's documentation ID and returns the comment text found for it, not
			/// the key. Constructors become "#ctor". For types the member part is dropped and the
			/// kind is "T". Any unlisted member kind gives an empty string.
			/// </summary>
			protected static string BuildCommentKey(MemberInfo member, string suffix)
			{
				if (member.Name == null) return string.Empty;			
				string kind = string.Empty;			
				string memberName = member.Name.Replace(".ctor", "#ctor");
				switch (member.MemberType)
				{
					case MemberTypes.Constructor:
					case MemberTypes.Method:
						kind = "M";
						break;
					case MemberTypes.Field:
						kind = "F";
						break;
					case MemberTypes.Event:
						kind = "E";
						break;
					case MemberTypes.TypeInfo:
					case MemberTypes.NestedType:
						kind = "T";
						memberName = string.Empty;
						break;
					case MemberTypes.Property:
						kind = "P";
						break;
					default:
						return string.Empty;
				}

				// Methods and constructors get a parameter list. A method with no parameters keeps
				// its bare name, for example "M:System.Object.ToString".
				if (member is MethodBase)
				{
					ParameterInfo[] parameters = ((MethodBase) member).GetParameters();
					if (parameters.Length > 0)
					{
						string parameterList = string.Empty;					
						for (int i = 0; i < parameters.Length; i++)
						{
							ParameterInfo parameter = parameters[i];
							// By-ref parameter types end in '&' in reflection and '@' in
							// documentation IDs. For example, Int32& becomes "System.Int32@".
							string parameterType = parameter.ParameterType.ToString().Replace('&', '@');
							parameterList = (parameterList == string.Empty) ? parameterType : parameterList + "," + parameterType;
						}
						memberName = memberName + "(" + parameterList + ")";
					}
				}

				// LookupComment returns empty, not null, when a key is missing, and null only when
				// the type has no assembly. The declaring-type lookup runs when the first lookup
				// yields null or empty; the base-type lookups run only on null.
				object comment = null;
				// ReflectedType is tried first, so an inherited member is looked up under the type
				// it was retrieved from before its declaring type.
				Type type = (member is Type) ? (Type) member : member.ReflectedType;
				if (type != null) comment = XmlDocComments.LookupComment(kind, type, memberName, suffix);
				if ((comment == null || comment.ToString() == string.Empty) && member.DeclaringType != null) comment = XmlDocComments.LookupComment(kind, member.DeclaringType, memberName, suffix);			
				if (comment == null) while (type != null) 
				{
					type = type.BaseType;
					if (type != null)
					{
						comment = XmlDocComments.LookupComment(kind, member.DeclaringType, memberName, suffix);
						if (comment != null) break;
					}
				};

				if (comment == null) return string.Empty;
				return comment.ToString();
			}

			public static string GetParameterComment(ParameterInfo parameter)
			{
				if (XmlDocComments.commentsEnabled && parameter.Member != null)	return XmlDocComments.BuildCommentKey(parameter.Member, ".param:" + parameter.Name);
				return string.Empty;
			}

			public static string GetMemberComment(MemberInfo member)
			{
				if (XmlDocComments.commentsEnabled) return XmlDocComments.BuildCommentKey(member, string.Empty);
				return string.Empty;
			}

			/// <summary>
			/// Find the current .NET Framework Installation Path
			/// </summary>
			/// <returns>The .NET Framework Installation Path</returns>
			public static string GetFrameworkDirectory()
			{
				// Scans loaded assemblies for mscorlib and stores its directory with a trailing
				// backslash. That is why GetAssemblyComments appends the file name directly. If
				// none is found the value stays empty and the scan repeats on the next call.
				if (XmlDocComments.frameworkDirectory == string.Empty)
				{
					for (IEnumerator e = AppDomain.CurrentDomain.GetAssemblies().GetEnumerator(); e.MoveNext(); )
					{
						Assembly assembly = (Assembly) e.Current;
						AssemblyName assemblyName = assembly.GetName();
						if (assemblyName != null && string.Compare(assemblyName.Name, "mscorlib", true) == 0)
							XmlDocComments.frameworkDirectory = string.Format("{0}\\", Path.GetDirectoryName(assembly.Location));
					}
				}
				return XmlDocComments.frameworkDirectory;
			}

			public static bool GetCommentsEnabled()
			{
				return XmlDocComments.commentsEnabled;
			}
					
			/// <summary>
			/// Affects every parser instance; comments that are already cached stay in the cache.
			/// </summary>
			public static void SetCommentsEnabled(bool value)
			{
				commentsEnabled = value;
			}				
		}
	}
}
