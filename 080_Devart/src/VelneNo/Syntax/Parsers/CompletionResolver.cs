using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using VelneNo.Syntax;

namespace VelneNo.Syntax.Parsers
{
	#region NetTypeParser

	/// <summary>
	/// This class implements the tasks of the .Net semantic parser. This class can be overloaded
	/// to provide language-specific features.
	/// </summary>
	internal class CompletionResolver : ResolverBase
	{
		#region Constructors

		/// <summary>
		/// Creates an instance of the resolver.
		/// </summary>
		/// <param name="acquireFullInfo">Parser will acquire information about all parsed entities, if this parameter is true.</param>
		/// <param name="sourceFile">Source file the resolver works with.</param>
		public CompletionResolver(bool acquireFullInfo, SourceFile sourceFile) : base(acquireFullInfo, sourceFile)
		{
			symbols = new System.Collections.Hashtable();
			symbolNames = new System.Collections.Hashtable();
			usings = new System.Collections.ArrayList();
			// Snippet sources are cached per language string, so GetSnippetSource builds and loads
			// each language's source at most once for this resolver.
			snippetSources = new System.Collections.Hashtable();
			comparer = new NameComparer(this);
			images = new System.Windows.Forms.ImageList();
			// Icons in the resource stream are cut into 15x15 cells; the image index constants
			// below assume that layout.
			images.ImageSize = new System.Drawing.Size(15, 15);
			// A missing or unreadable image resource leaves the list empty rather than failing
			// construction; completion still works, only without icons.
			try
			{
				ResourceManager resources = new ResourceManager(typeof(StyledSyntaxParser));
				images.ImageStream = ((ImageListStreamer)(resources.GetObject("NETImages.ImageStream")));
			}
			catch
			{
			}
			// Set after the stream is assigned, so the transparent colour applies to the loaded
			// images.
			images.TransparentColor = Literals.TransparentColor;
		}

		#endregion // Constructors

		#region Protected Members

		/// <summary>
		/// Finds the namespace first and then the type inside it, so "A.B.C" resolves C only inside
		/// a namespace named "A.B".
		/// </summary>
		protected virtual SyntaxNode2 ResolveTypeMember(SyntaxNode2 root, string namespaceName, string name, Point position)
		{
			SyntaxNode2 namespaceNode = this.FindFirstNamed(root, namespaceName);
			if (namespaceNode == null) return null;
			return this.ResolveInto((NodeList)null, namespaceNode, name, position, true, false);
		}

		/// <summary>
		/// Searches out entity by name <i>name</i> in specified AST node <i>node</i>, its parent nodes
		/// and imported using-clauses.
		/// </summary>
		/// <param name="node">AST node which is start of search.</param>
		/// <param name="position">Parser position.</param>
		/// <param name="name">Name of sought entity.</param>
		/// <returns>
		/// AST node which is found entity definition if search succeeded or null otherwise.
		/// </returns>
		protected virtual SyntaxNode2 ResolveDottedName(SyntaxNode2 node, Point position, string name)
		{
			SyntaxNode2 namespaceNode = null;
			// Searching of namespace-qualified names
			SyntaxNode2 root = node.GetRoot();
			// Only the last dot splits, so for "System.IO.File" the prefix is "System.IO" and the
			// name is "File".
			int dotIndex = name.LastIndexOf(".");
			string prefix;
			SyntaxNode2 result;
			if (dotIndex >= 0)
			{
				prefix = dotIndex >= 0 ? name.Substring(0, dotIndex) : string.Empty;
				name = dotIndex >= 0 ? name.Substring(dotIndex + 1) : name;
				result = this.ResolveTypeMember(root, prefix, name, position);
				if (result != null) return result;

				foreach (SourceFile file in GetChildren())
				{
					// Other files are searched with an infinite position because declarations
					// there are not limited to text before the cursor.
					result = this.ResolveTypeMember(file.GetRootNode(), prefix, name, new System.Drawing.Point(int.MaxValue, int.MaxValue));
					if (result != null) return result;
				}
				return null;
			}

			// Searching of entities of type, namespace or assembly being as
			// parent of searching node
			SyntaxNode2 container = FindEnclosingType(node);
			// The name of the enclosing type itself resolves to that type before any member
			// search.
			if (container != null && string.Compare(container.GetName(), name, !IsRoot()) == 0) return container;
			while (container != null)
			{
				// Remembers the innermost namespace on the way up, so other files are searched in
				// that same namespace first.
				if (container.GetNodeType() == (int)NetNodeType.Namespace) namespaceNode = container;
				SyntaxNode2 found = this.ResolveInto((NodeList)null, container, name, position, true, false);
				if (found != null) return found;

				// Starts from the parent, otherwise FindEnclosingType would return the same
				// container and loop forever.
				container = FindEnclosingType(container.GetParent());
			}

			foreach (SourceFile file in GetChildren())
			{
				// With no enclosing namespace the whole root of the other file is searched.
				SyntaxNode2 scope = namespaceNode != null ? this.FindFirstNamed(file.GetRootNode(), namespaceNode.GetName()) : file.GetRootNode();
				if (scope != null)
				{
					scope = this.ResolveInto((NodeList)null, scope, name, new System.Drawing.Point(int.MaxValue, int.MaxValue), true, false);
					if (scope != null) return scope;
				}

				// Namespaces imported by using-clauses in this context are searched in each other
				// file as well.
				foreach (ISymbolEntry entry in this.GetCompletionNames(node, false))
				{
					scope = this.FindFirstNamed(file.GetRootNode(), entry.Name);
					if (scope != null)
					{
						scope = this.ResolveInto((NodeList)null, scope, name, new System.Drawing.Point(int.MaxValue, int.MaxValue), true, false);
						if (scope != null) return scope;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Collects list of entities which have the same name as <i>node</i>
		/// and are declared in its parent entity.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <returns>
		/// List of found entities.
		/// </returns>
		protected virtual System.Collections.IList CollectMembers(SyntaxNode2 node)
		{
			string name = node.GetName();

			// moving to parent entity
			node = node.GetParent();
			while (node != null)
			{
				// Group nodes only wrap declarations, so they are skipped to reach the real owning
				// entity.
				if (node.GetNodeType() != GroupNodeType) break;
				node = node.GetParent();
			}

			NodeList result = new SimpleNodeList();
			// A node with no non-group parent is treated as declared at file level, so the owner's
			// root node is searched.
			this.ResolveInto(result, node != null ? node : this.GetOwner().GetRootNode(), name, new System.Drawing.Point(int.MaxValue,
				int.MaxValue), true, false);
			return result;
		}

		/// <summary>
		/// Searches out entity which corresponds to <i>node</i> in the specified source file.
		/// </summary>
		/// <param name="file">Source file to search in.</param>
		/// <param name="node">AST node whose counterpart is sought.</param>
		/// <returns>
		/// AST node which is found entity definition if search succeeded or null otherwise.
		/// </returns>
		protected virtual SyntaxNode2 FindPartialCounterpart(SourceFile file, SyntaxNode2 node)
		{
			SyntaxNode2 namespaceNode = node;
			while (namespaceNode != null)
			{
				// The nearest enclosing namespace decides where the counterpart is looked up; with
				// none the file root is used.
				if (namespaceNode.GetNodeType() == (int)NetNodeType.Namespace) break;
				namespaceNode = namespaceNode.GetParent();
			}

			string name = node.GetName();
			node = namespaceNode != null ? this.FindFirstNamed(file.GetRootNode(), namespaceNode.GetName()) : file.GetRootNode();

			if (node == null) return null;
			return this.ResolveInto((NodeList)null, node, name, new System.Drawing.Point(int.MaxValue,
				int.MaxValue), true, false);
		}

		protected virtual SyntaxNode2 ResolveInto(NodeList results, SyntaxNode2 node, string name, Point position, bool typesOnly, bool includeBase)
		{
			return this.ResolveChildren(results, (System.Collections.IList)null, node, name, position, typesOnly, includeBase);
		}

		/// <summary>
		/// Collects list of entities (AST nodes) whose name is equal to <i>name</i> and
		/// which are defined in AST node <i>node</i> or its children.
		/// </summary>
		/// <param name="results">List of found entities. Null may be specified for breaking out of search after first result is found.</param>
		/// <param name="visited">Collection of already processed base type names.</param>
		/// <param name="node">AST node.</param>
		/// <param name="name">Entity name which is being sought.</param>
		/// <param name="position">Parser position.</param>
		/// <param name="typesOnly">Collect type entities only, regardless of the parse position.</param>
		/// <param name="includeBase">Also search the base types of the node.</param>
		/// <returns>
		/// First found AST node or null if no nodes are found.
		/// </returns>
		protected virtual SyntaxNode2 ResolveChildren(NodeList results, System.Collections.IList visited, SyntaxNode2 node, string name, Point position, bool typesOnly, bool includeBase)
		{
			// Collecting child entities
			if (node.HasChildren())
			{
				foreach (SyntaxNode2 child in node.GetChildNodes())
				{
					// Group nodes are searched through again, but without the results list, so
					// only their first match is added.
					SyntaxNode2 found = child.GetNodeType() == GroupNodeType ? this.ResolveInto((NodeList)null, child, name, position, typesOnly, includeBase) : this.FindChildByName(child, name, position, typesOnly, false);
					if (found != null)
						if (results != null) results.Add(found);
						else return found;
				}
			}

			// Collecting entities defined in base types
			if (typesOnly || includeBase)
				if (IsTypeNode(node) && node.GetParent() != null)
				{
					string baseName = this.GetTypeName(node);
					// An empty base name means no base type to follow, so the search stops at this
					// node.
					if (baseName != string.Empty)
					{
						if (visited == null) visited = new System.Collections.ArrayList();
						// Base names already seen are skipped, which stops endless recursion on
						// cyclic or self-referencing inheritance.
						if (visited.IndexOf(baseName) >= 0) return null;
						visited.Add(baseName);

						LookupFlags flags;
						// The base type name is resolved from the parent's scope, since it is
						// written outside the type's own body.
						object baseType = this.EvaluateSymbol(node.GetParent(), node.GetParent().GetPosition(), null, baseName, out flags);
						if (baseType is SyntaxNode2)
						{
							SyntaxNode2 found = this.ResolveChildren((NodeList)null, visited, (SyntaxNode2)baseType, name, position, typesOnly, includeBase);
							if (results != null)
							{
								if (found != null) results.Add(found);
							}
							else return found;
						}
					}
				}

			// Returns the first collected node, or null when nothing was gathered or only the
			// first match was wanted.
			if (results == null || results.Count <= 0) return null;
			return results.GetNodeAt(0);
		}

		/// <summary>
		/// Searches out entity (AST node) whose name is equal to <i>name</i> in
		/// AST node <i>node</i> or its children.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <param name="name">Entity name which is being sought.</param>
		/// <param name="position">Parser position.</param>
		/// <param name="typesOnly">Return type entities only and ignore the parse position.</param>
		/// <param name="recursive">Search child items of specified node.</param>
		/// <returns>
		/// AST node which was found or null if no nodes found.
		/// </returns>
		protected virtual SyntaxNode2 FindChildByName(SyntaxNode2 node, string name, Point position, bool typesOnly, bool recursive)
		{
			// Only nodes flagged Public2 can match; the name comparison is case-sensitive only
			// when IsRoot() is true.
			if (((node.GetFlags() & NodeFlags.Public2) != 0) && string.Compare(node.GetName(), name, !IsRoot()) == 0)
				if (!typesOnly || IsTypeNode(node)) return node;

			if (recursive && node.HasChildren())
			{
				foreach (SyntaxNode2 child in node.GetChildNodes())
				{
					// The position limit applies only to member lookup; for types the whole tree
					// is searched regardless of the cursor.
					if (!typesOnly)
					{
						// Children carrying the scope marker open their own scope and are not
						// searched from outside.
						if (child.FindAnnotation(Literals.ScopeMarker) != null) continue;
						// Skips children that start at or after the cursor, so locals declared
						// later on the line or below are not found.
						if (child.GetPosition().Y >= position.Y)
						{
							if (child.GetPosition().Y != position.Y) continue;
							if (child.GetPosition().X >= position.X) continue;
						}
					}

					SyntaxNode2 found = this.FindChildByName(child, name, position, typesOnly, true);
					if (found != null) return found;
				}
			}

			return null;
		}

		/// <summary>
		/// Searches out namespace whose name is equal to <i>name</i> in
		/// AST node <i>node</i> or its children.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <param name="name">Namespace name which is being sought.</param>
		/// <returns>
		/// AST node which was found or null if no nodes found.
		/// </returns>
		protected virtual SyntaxNode2 FindFirstNamed(SyntaxNode2 node, string name)
		{
			if (node == null) return null;
			if (node.GetNodeType() == (int)NetNodeType.Namespace && string.Compare(node.GetName(), name, !IsRoot()) == 0) return node;
			if (node.HasChildren())
			{
				foreach (SyntaxNode2 child in node.GetChildNodes())
					if ((child.GetNodeType() == GroupNodeType) || (child.GetNodeType() == (int)NetNodeType.Namespace) || (child.GetNodeType() == UnitNodeType))
					{
						SyntaxNode2 found = this.FindFirstNamed(child, name);
						if (found != null) return found;
					}
			}

			return null;
		}

		/// <summary>
		/// Searches out entity whose name is equal to <i>name</i>,
		/// which is defined before specified parse position
		/// in AST node <i>node</i> or its parent nodes.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <param name="name">Entity name.</param>
		/// <param name="position">Parse position.</param>
		/// <returns>
		/// AST node which represents definition of <i>name</i> entity.
		/// </returns>
		protected virtual SyntaxNode2 ResolveInScope(SyntaxNode2 node, string name, Point position)
		{
			SyntaxNode2 container = FindEnclosingType(node);
			SyntaxNode2 result = null;
			while (node != null)
			{
				// Walks the local scopes up to the enclosing type; members of the type are handled
				// after the loop.
				if (node == container) break;
				result = this.FindChildByName(node, name, position, false, true);
				if (result != null) return result;

				node = node.GetParent();
			}

			// Searching of entities of type, namespace or assembly being as
			// parent of searching node
			if (container != null)
			{
				result = this.ResolveInto((NodeList)null, container, name, position, false, true);
				if (result != null) return result;

				// Looking through partial classes
				if (this.IsPartial(container))
				{
					foreach (SyntaxNode2 part in this.CollectMembers(container))
						if (part != container && this.IsPartial(part))
						{
							// Other parts are not limited by the cursor position, since they are
							// separate declarations.
							result = this.ResolveChildren(null, null, part, name, new System.Drawing.Point(int.MaxValue, int.MaxValue), false, true);
							if (result != null) return result;
						}

					foreach (SourceFile file in this.GetChildren())
					{
						SyntaxNode2 part = this.FindPartialCounterpart(file, container);
						if (part != null && this.IsPartial(part))
						{
							result = this.ResolveInto(null, part, name, new System.Drawing.Point(int.MaxValue, int.MaxValue),
								false, true);
							if (result != null) return result;
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Calculates type of expression which is defined by dot-separated <i>path</i>.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <param name="position">Parser position.</param>
		/// <param name="path">.Net dot-separated path identifier.</param>
		/// <param name="flags">Type value kind.</param>
		/// <returns>
		/// Returns expression type.
		/// </returns>
		protected virtual object EvaluateDottedPath(SyntaxNode2 node, System.Drawing.Point position, string path, out LookupFlags flags)
		{
			flags = LookupFlags.None;
			object result = null;

			// Iterating into entities whose names are defined in expression,
			// and determining their types
			foreach (string part in path.Split('.'))
			{
				result = this.EvaluateSymbol(node, position, result, part, out flags);
				// Stops at the first segment that does not resolve, so the whole path yields null.
				if (result == null) break;
			}

			return result;
		}

		/// <summary>
		/// Calculates type of expression which is defined by specified AST node <i>node</i>.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <param name="position">Parser position.</param>
		/// <param name="flags">Type value kind.</param>
		/// <returns>
		/// Returns expression type.
		/// </returns>
		protected virtual object EvaluateNode(SyntaxNode2 node, System.Drawing.Point position, out LookupFlags flags)
		{
			// A declaration that is not a type yields an instance of its declared type.
			flags = LookupFlags.Instance;

			// Type declaration is its own type
			if (IsTypeNode(node))
			{
				// A type declaration used by name gives access to its static members.
				flags = LookupFlags.Static;
				return node;
			}

			object result = null;
			string typeName = this.GetTypeText(node);
			if (typeName != string.Empty)
			{
				result = this.EvaluateDottedPath(node, position, typeName, out flags);
				// Whatever flags the path lookup returned, the value of a typed declaration is an
				// instance.
				flags = LookupFlags.Instance;
			}

			return result;
		}

		/// <summary>
		/// Calculates type of member whose name is <i>name</i>
		/// and which is defined in context of <i>typeNode</i> AST node.
		/// </summary>
		/// <param name="visited">List of processed entities.</param>
		/// <param name="position">Parser position.</param>
		/// <param name="typeNode">Context AST node.</param>
		/// <param name="name">Member name.</param>
		/// <param name="flags">Type value kind.</param>
		/// <returns>
		/// Returns member type.
		/// </returns>
		protected virtual object ResolveMemberInType(System.Collections.IList visited, System.Drawing.Point position, SyntaxNode2 typeNode, string name, out LookupFlags flags)
		{
			flags = LookupFlags.Instance;

			// Checking of defined fields of entities
			if (typeNode.HasChildren())
			{
				foreach (SyntaxNode2 child in typeNode.GetChildNodes())
					if ((child.GetFlags() & NodeFlags.Public2) != 0 && string.Compare(child.GetName(), name, !IsRoot()) == 0)
						return this.EvaluateNode(child, position, out flags);
			}

			// Checking of defined fields of entities in partial classes
			if (this.IsPartial(typeNode))
			{
				foreach (SyntaxNode2 part in this.CollectMembers(typeNode))
					if (part != typeNode && this.IsPartial(part) && part.HasChildren())
					{
						foreach (SyntaxNode2 child in part.GetChildNodes())
							if ((child.GetFlags() & NodeFlags.Public2) != 0 && string.Compare(child.GetName(), name, !IsRoot()) == 0)
								return this.EvaluateNode(child, child.GetPosition(), out flags);
					}

				foreach (SourceFile file in this.GetChildren())
				{
					SyntaxNode2 part = this.FindPartialCounterpart(file, typeNode);
					if (part != null && this.IsPartial(part) && part.HasChildren())
					{
						foreach (SyntaxNode2 child in part.GetChildNodes())
							if ((child.GetFlags() & NodeFlags.Public2) != 0 && string.Compare(child.GetName(), name, !IsRoot()) == 0)
								return this.EvaluateNode(child, child.GetPosition(), out flags);
					}
				}
			}

			// Checking of inherited classes
			string baseName = this.GetTypeName(typeNode);
			if (baseName != string.Empty)
			{
				// A base name already in visited ends the lookup, which guards against inheritance
				// cycles.
				if (visited.IndexOf(baseName) >= 0) return null;
				visited.Add(baseName);

				object baseType = this.EvaluateSymbol(typeNode, position, null, baseName, out flags);
				// Continues into the base type with the same visited list, so deeper bases are
				// also guarded.
				if (baseType != null) return this.ResolveObjectMember(visited, typeNode, position, baseType, name, out flags);
			}

			return null;
		}

		/// <summary>
		/// Returns the first base class or interface of the node <i>node</i>.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <returns>
		/// Name of the first base type.
		/// Empty string if node has no base classes or interfaces.
		/// </returns>
		protected virtual string GetTypeName(SyntaxNode2 node)
		{
			Point position = node.GetPosition();
			return this.GetTypeListName(node, ref position);
		}

		/// <summary>
		/// Returns the first base class or interface of the node <i>node</i>.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <param name="position">Position of first interface or type token.</param>
		/// <returns>
		/// Name of the first base type; the default type name for classes without base types;
		/// empty string otherwise.
		/// </returns>
		protected virtual string GetTypeListName(SyntaxNode2 node, ref Point position)
		{
			NodeAnnotation typeList = node.FindAnnotation(NetNodeType.TypeList.ToString());
			if (typeList != null)
			{
				position = typeList.GetPosition();
				string typeName = (string)typeList.GetValue();
				// Only the first entry of the type list counts; for "Base, IFoo" the result is
				// "Base".
				int commaIndex = typeName.IndexOf(",");
				if (commaIndex >= 0)
					typeName = typeName.Substring(0, commaIndex).Trim();

				return typeName;
			}

			// A class without a base list falls back to defaultTypeName ("object" unless changed);
			// other kinds return empty.
			return node.GetNodeType() == (int)NetNodeType.Class ? this.defaultTypeName : string.Empty;
		}

		/// <summary>
		/// Determines whether node specifies declaration of type.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <param name="skipGroups">
		/// Move up through grouping parent nodes while searching.
		/// </param>
		/// <returns>
		/// True boolean value, if node defines a type, false otherwise.
		/// </returns>
		protected internal static bool FindTypeNode(ref SyntaxNode2 node, bool skipGroups)
		{
			while (node != null)
			{
				switch ((NetNodeType)node.GetNodeType())
				{
					case NetNodeType.Namespace:
					case NetNodeType.Class:
					case NetNodeType.Struct:
					case NetNodeType.Interface:
					case NetNodeType.Enum:
					case NetNodeType.Module:
						return true;
				}

				// With skipGroups the walk climbs through group nodes until a real declaration or
				// non-group node is reached.
				if (skipGroups && node.GetNodeType() == GroupNodeType) node = node.GetParent();
				else break;
			}

			return false;
		}

		/// <summary>
		/// Checks node <i>node</i> to see if it carries the scope marker.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <returns>
		/// True if node carries the scope marker, false otherwise.
		/// </returns>
		public static bool HasScopeMarker(SyntaxNode2 node)
		{
			return node.FindAnnotation(Literals.ScopeMarker) != null;
		}

		/// <summary>
		/// Checks node <i>node</i> to see if it is method.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <returns>
		/// True if node is method, false otherwise.
		/// </returns>
		public static bool IsCallable(SyntaxNode2 node)
		{
			switch ((NetNodeType)node.GetNodeType())
			{
				case NetNodeType.Method:
				case NetNodeType.Constructor:
				case NetNodeType.Destructor:
				case NetNodeType.Indexer:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Checks AST node <i>node</i> to see if it is type defining node.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <returns>
		/// True if node defines a type, false otherwise.
		/// </returns>
		public static bool IsTypeNode(SyntaxNode2 node)
		{
			return CompletionResolver.FindTypeNode(ref node, false);
		}

		/// <summary>
		/// Checks AST node <i>node</i> to see if it is comment defining node.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <returns>
		/// True if node is a comment, false otherwise.
		/// </returns>
		public static bool IsXmlNode(SyntaxNode2 node)
		{
			switch ((NetNodeType)node.GetNodeType())
			{
				case NetNodeType.XmlComment:
				case NetNodeType.XmlUnit:
				case NetNodeType.XmlTag:
				case NetNodeType.XmlParameter:
				case NetNodeType.XmlParameterList:
				case NetNodeType.XmlBody:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Checks node <i>node</i> to be a method invocation node.
		/// </summary>
		/// <param name="node">AST node to test.</param>
		/// <returns>
		/// True if node is method invocation node, false otherwise.
		/// </returns>
		public static bool IsInvocation(SyntaxNode2 node)
		{
			switch ((NetNodeType)node.GetNodeType())
			{
				case NetNodeType.CastInvocationExpression:
				case NetNodeType.CastInvocationTargetExpression:
				case NetNodeType.ObjectCreationExpression:
				case NetNodeType.ElementAccessExpression:
				case NetNodeType.InvocationExpression:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Obtains method invocation node, which is located to the left side from <i>position</i>
		/// point in <i>node</i> AST node and its parents.
		/// </summary>
		/// <param name="text">Source text. Used to determine if parser is inside method parameters list.</param>
		/// <param name="node">AST node.</param>
		/// <param name="position">Parse position.</param>
		/// <param name="argumentIndex">Number of passed in parameters.</param>
		/// <param name="argumentCount">Number of parameters of the method.</param>
		/// <returns>
		/// AST node or null, if no node is found.
		/// </returns>
		public static SyntaxNode2 FindInvocationAt(string text, SyntaxNode2 node, Point position, out int argumentIndex, out int argumentCount)
		{
			argumentIndex = -1;
			argumentCount = 0;
			while (node != null)
			{
				// An argument list counts only if it starts at or before the cursor.
				if (node.GetNodeType() == (int)NetNodeType.ArgumentList)
					if (node.GetPosition().Y < position.Y || (node.GetPosition().Y == position.Y && node.GetPosition().X <= position.X))
						if (text == null || position.X <= 0 || position.X > text.Length || text[position.X - 1] != ')')
						{
							argumentIndex = 0;
							if (node.HasChildren())
							{
								foreach (SyntaxNode2 argument in node.GetChildNodes())
									if (argument.GetNodeType() == (int)NetNodeType.Argument)
									{
										Point end = argument.GetRange().GetEnd();
										// Counts arguments ending before the cursor; with the
										// cursor in the second of three arguments the index is 1
										// and the count 3.
										if (end.Y < position.Y || (end.Y == position.Y && end.X < position.X)) argumentIndex += 1;
										argumentCount += 1;
									}
							}
						}

				// Keeps climbing until an invocation-like node is found; the argument values from
				// the nearest list are kept.
				if (CompletionResolver.IsInvocation(node)) return node;
				node = node.GetParent();
			}

			return null;
		}

		/// <summary>
		/// Finds XML documentation comment node.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <returns>
		/// XML comment node or null if node is not found.
		/// </returns>
		public static SyntaxNode2 FindXmlRoot(SyntaxNode2 node)
		{
			while (node != null)
			{
				if (node.GetNodeType() == (int)NetNodeType.XmlUnit) return node;
				// Climbs only through XML documentation nodes, so a comment is found only from
				// inside it.
				if (CompletionResolver.IsXmlNode(node))
					node = node.GetParent();
				else
					break;
			}

			return null;
		}

		/// <summary>
		/// Finds node which defines type, namespace or source unit for specified node.
		/// </summary>
		/// <param name="node">AST node to start search with.</param>
		/// <returns>
		/// AST node of type, namespace or unit definition or null if node is not found.
		/// </returns>
		public static SyntaxNode2 FindEnclosingType(SyntaxNode2 node)
		{
			while (node != null)
			{
				if (CompletionResolver.IsTypeNode(node) || node.GetNodeType() == UnitNodeType) return node;
				node = node.GetParent();
			}

			return null;
		}

		/// <summary>
		/// Finds node which defines method for specified node.
		/// </summary>
		/// <param name="node">AST node to start search with.</param>
		/// <returns>
		/// AST node of method declaration or null if node is not found.
		/// </returns>
		public static SyntaxNode2 FindCallableAncestor(SyntaxNode2 node)
		{
			while (node != null)
			{
				if (CompletionResolver.IsCallable(node)) return node;
				node = node.GetParent();
			}

			return null;
		}

		/// <summary>
		/// Finds node which is a method or carries the scope marker for specified node.
		/// </summary>
		/// <param name="node">AST node to start search with.</param>
		/// <returns>
		/// Found AST node or null if node is not found.
		/// </returns>
		public static SyntaxNode2 FindCallableOrContainer(SyntaxNode2 node)
		{
			while (node != null)
			{
				if (CompletionResolver.IsCallable(node)) return node;
				if (CompletionResolver.HasScopeMarker(node)) return node;

				node = node.GetParent();
			}

			return null;
		}

		/// <summary>
		/// Finds node which carries the scope marker for specified node.
		/// </summary>
		/// <param name="node">AST node to start search with.</param>
		/// <returns>
		/// Found AST node or null if node is not found.
		/// </returns>
		public static SyntaxNode2 FindContainer(SyntaxNode2 node)
		{
			while (node != null)
			{
				if (CompletionResolver.HasScopeMarker(node)) return node;
				node = node.GetParent();
			}

			return null;
		}

		// Removes quote characters from string delimiters if present
		private string Unquote(string value)
		{
			// Strips one matching pair of quotes: "\"x\"" becomes "x", while "\"x'" and a single
			// character stay unchanged.
			if (value.Length < 2 || ((value[0] != '"') && (value[0] != '\'') || value[value.Length - 1] != value[0]))
				return value;

			return value.Substring(1, value.Length - 2);
		}

		protected SyntaxNode2 FindXmlParamNode(SyntaxNode2 node, string tagName, string attributeName, string attributeValue)
		{
			SyntaxNode2 result = null;
			if (node.GetNodeType() == (int)NetNodeType.XmlTag && (string.Compare(tagName, node.GetName(), true) == 0))
			{
				// With an empty attribute name any tag of that name matches, such as summary;
				// otherwise the attribute value must also match.
				if (attributeName != string.Empty)
				{
					SyntaxNode2 parameters = node.FindChild(XmlParameterListNodeType);
					if (parameters != null && parameters.HasChildren())
					{
						foreach (SyntaxNode2 parameter in parameters.GetChildNodes())
							if (string.Compare(parameter.GetName(), attributeName, true) == 0)
							{
								NodeAnnotation value = parameter.FindAnnotation(NetNodeType.XmlParameter.ToString());
								// The attribute value is trimmed and unquoted before comparing, so
								// name="a" and name='a' both match "a".
								if (value != null && value.GetValue() is string && attributeValue == this.Unquote(((string)value.GetValue()).Trim()))
								{ result = node; break; }
							}
					}
				}
				else result = node;
			}

			// Depth-first search that returns the first matching tag in document order.
			if ((result == null) && node.HasChildren())
			{
				foreach (SyntaxNode2 child in node.GetChildNodes())
				{
					result = this.FindXmlParamNode(child, tagName, attributeName, attributeValue);
					if (result != null) break;
				}
			}
			return result;
		}

		protected virtual string CollectXmlText(SyntaxNode2 node)
		{
			// Only text nodes contribute; tag names and attributes are left out of the collected
			// text.
			string result = node.GetNodeType() == XmlTextNodeType ? node.GetName() : string.Empty;
			if (node.HasChildren())
			{
				foreach (SyntaxNode2 child in node.GetChildNodes())
					result += this.CollectXmlText(child);
			}

			return result;
		}

		#endregion // Protected Members

		#region cGenericParser Members

		public override string BuildTooltip(CompletionSink sink, SyntaxNode2 context, object target, string tag, bool describe)
		{
			string result = base.BuildTooltip(sink, context, target, tag, describe);
			if (target is SyntaxNode2)
			{
				// The base class tooltip wins; the AST-based text is built only when the base
				// returned nothing.
				if (result == null || result == string.Empty)
				{
					SyntaxNode2 node = (SyntaxNode2)target;
					TooltipBuilder builder;
					if (describe)
					{
						builder = sink != null ? sink.CreateItem() : new DefaultTooltipBuilder();
						builder.SetCategory("(" + ((NetNodeType)node.GetNodeType()).ToString() + ")");
						builder.SetTypeName(this.GetTypeText(node));
						builder.SetName(node.GetName());
						builder.SetHasDetails(true);
						result = builder.GetDescription();
					}

					string attributeName = string.Empty;
					string attributeValue = string.Empty;
					if (node.GetNodeType() == (int)NetNodeType.Parameter)
					{
						attributeName = Literals.NameAttribute;
						attributeValue = node.GetName();
						// For a parameter the documentation sits before the method, two levels up,
						// and is filtered by name="paramName".
						if (node.GetParent() != null) node = node.GetParent().GetParent();
					}

					if (node != null && node.GetParent() != null)
					{
						// Documentation comments are expected as the sibling just before the
						// declaration; a first child has none.
						int index = node.GetIndex() - 1;
						if (index >= 0)
						{
							node = node.GetParent().GetChildNodes().GetNodeAt(index);
							if (node.GetNodeType() == (int)NetNodeType.XmlUnit)
							{
								node = this.FindXmlParamNode(node, tag, attributeName, attributeValue);
								if (node != null)
								{
									string text = this.CollectXmlText(node).Trim();
									if (result == null || result == string.Empty) result = text;
									else if (text != string.Empty)
										result += Literals.TextSeparator + text;
								}
							}
						}
					}
				}
			}

			return result;
		}

		private int GetImageIndex(SyntaxNode2 node)
		{
			int index = -1;
			switch ((NetNodeType)node.GetNodeType())
			{
				case NetNodeType.Namespace:
					index = NamespaceImage;
					break;
				case NetNodeType.Class:
					index = ClassImage;
					break;
				case NetNodeType.Constant:
					index = ConstantImage;
					break;
				case NetNodeType.Delegate:
					index = DelegateImage;
					break;
				case NetNodeType.Enum:
					index = EnumImage;
					break;
				case NetNodeType.Event:
					index = EventImage;
					break;
				case NetNodeType.Field:
					index = FieldImage;
					break;
				case NetNodeType.Interface:
					index = InterfaceImage;
					break;
				case NetNodeType.Method:
				case NetNodeType.Constructor:
				case NetNodeType.Destructor:
					index = MethodImage;
					break;
				case NetNodeType.Property:
					index = PropertyImage;
					break;
				case NetNodeType.Struct:
					index = StructImage;
					break;
				case NetNodeType.LocalVariable:
				case NetNodeType.Parameter:
					index = FieldImage;
					break;
				case NetNodeType.LocalConst:
					index = ConstantImage;
					break;
			}

			// The image index is the kind's base icon plus an access offset; for example a public
			// method is 10 + 30 = 40.
			return index + this.GetAccessOffset(node);
		}

		private int GetAccessOffset(SyntaxNode2 node)
		{
			switch ((NetNodeType)node.GetNodeType())
			{
				case NetNodeType.LocalVariable:
				case NetNodeType.Parameter:
				case NetNodeType.LocalConst:
					// Locals and parameters always use the offset of the public variant of their
					// icon.
					return 30;
			}

			NodeAnnotation modifier = node.FindAnnotation(NetNodeType.Modifier.ToString());
			if (modifier != null)
			{
				// Only the first modifier annotation is checked; modifiers other than these three
				// give offset 0.
				switch (((string)modifier.GetValue()).ToLower())
				{
					case "private": return 10;
					case "protected": return 20;
					case "public": return 30;
				}
			}

			return 0;
		}

		protected virtual string GetModifierText(SyntaxNode2 node)
		{
			string result = string.Empty;

			if (node.HasAnnotations())
			{
				foreach (NodeAnnotation annotation in node.GetAnnotations())
					if (annotation.GetName() == NetNodeType.Modifier.ToString() || annotation.GetName() == NetNodeType.ParameterModifier.ToString())
						result += " " + (string)annotation.GetValue();
			}

			string keyword = string.Empty;
			switch ((NetNodeType)node.GetNodeType())
			{
				case NetNodeType.Class:
					keyword = Literals.ClassKeyword;
					break;
				case NetNodeType.Enum:
					keyword = Literals.EnumKeyword;
					break;
				case NetNodeType.Interface:
					keyword = Literals.InterfaceKeyword;
					break;
				case NetNodeType.Struct:
					keyword = Literals.StructKeyword;
					break;
			}

			// Yields the modifiers followed by the type keyword, such as "public static class",
			// without extra spaces.
			result = result.Trim() + " " + keyword;
			return result.Trim();
		}

		protected virtual string GetTypeText(SyntaxNode2 node)
		{
			Point position = node.GetPosition();
			return this.GetDeclaredType(node, ref position);
		}

		protected virtual string GetDeclaredType(SyntaxNode2 node, ref Point position)
		{
			NodeAnnotation type = node.FindAnnotation(NetNodeType.Type.ToString());
			if (type != null)
			{
				position = type.GetPosition();
				// An array specifier turns "int" into "int[]".
				if (node.FindAnnotation(NetNodeType.ArraySpecifier.ToString()) == null)
					return (string)type.GetValue();
				else
					return (string)type.GetValue() + "[]";
			}

			return string.Empty;
		}

		protected virtual SyntaxNode2 SkipBlankNodes(SyntaxNode2 node)
		{
			while (node.GetParent() != null && node.GetNodeType() == GroupNodeType) node = node.GetParent();
			return node;
		}

		protected virtual LookupFlags GetAccessFlags(SyntaxNode2 node)
		{
			if (IsTypeNode(node)) return LookupFlags.Static;

			SyntaxNode2 parent = this.SkipBlankNodes(node.GetParent());
			if (parent != null)
			{
				if (node.GetNodeType() == (int)NetNodeType.Field && parent.GetNodeType() == (int)NetNodeType.Enum)
					return LookupFlags.Static;

				if ((node.GetFlags() & NodeFlags.Public2) != 0 && parent.GetNodeType() == (int)NetNodeType.Module)
					return LookupFlags.Static;
			}

			if (node.HasAnnotations())
			{
				foreach (NodeAnnotation annotation in node.GetAnnotations())
					if (annotation.GetName() == NetNodeType.Modifier.ToString())
						if ((string)annotation.GetValue() == "static" || string.Compare((string)annotation.GetValue(), "shared", true) == 0)
							return LookupFlags.Static;
			}

			return LookupFlags.Instance;
		}

		protected virtual bool IsPartial(SyntaxNode2 node)
		{
			if (node.HasAnnotations())
			{
				foreach (NodeAnnotation annotation in node.GetAnnotations())
					if (annotation.GetName() == NetNodeType.Modifier.ToString() && string.Compare((string)annotation.GetValue(), "partial", !IsRoot()) == 0)
						return true;
			}
			return false;
		}

		protected virtual object ResolveSymbolAt(string text, System.Drawing.Point position, SyntaxNode2 node, string name, int count)
		{
			return this.ResolveSymbol(text, node, position, count);
		}

		protected virtual object GetParameterValue(object method, int index)
		{
			if (method is SyntaxNode2)
			{
				IParamDoc[] docs = this.GetParameterDocs((SyntaxNode2)method);
				// An index past the documented parameters gives null rather than an exception.
				if (docs != null && index < docs.Length)
				{
					LookupFlags flags;
					// The parameter's type text was stored as the doc name, so evaluating it
					// resolves the parameter type.
					return this.EvaluateDottedPath((SyntaxNode2)method, ((SyntaxNode2)method).GetPosition(), docs[index].GetName(), out flags);
				}
			}
			return null;
		}

		protected virtual IParamDoc[] GetParameterDocs(SyntaxNode2 node)
		{
			IParamDoc[] result = null;
			SyntaxNode2 parameters = node.FindChild((int)NetNodeType.ParameterList);
			if (parameters != null)
			{
				//Evaluating number of parameters
				int count = 0;
				if (parameters.HasChildren())
					foreach (SyntaxNode2 child in parameters.GetChildNodes())
						if (child.GetNodeType() == (int)NetNodeType.Parameter) count++;

				//Collecting parameters
				result = new ParamDoc[count];
				count = 0;
				if (parameters.HasChildren())
					foreach (SyntaxNode2 child in parameters.GetChildNodes())
						if (child.GetNodeType() == (int)NetNodeType.Parameter)
						{
							IParamDoc doc = new ParamDoc();
							doc.SetSuffix(child.GetName());
							doc.SetName(this.GetTypeText(child));
							doc.SetModifiers(this.GetModifierText(child));
							result[count] = doc;

							//Collecting description for parameter
							doc.SetReturnType(this.BuildTooltip(null, node, child, XmlCommentType.Param.ToString(), false));

							count++;
						}
			}

			return result;
		}

		protected virtual void AddXmlTagCompletion(CompletionSink sink, SyntaxNode2 node, Point position, string name, ref int selectedIndex)
		{
			if (node != null)
			{
				NodeAnnotation closeTag = node.FindAnnotation(XmlLexerToken.CloseTag.ToString());
				if (closeTag != null)
					if ((new Point(closeTag.GetPosition().X + 1, closeTag.GetPosition().Y)).Equals(position))
					{
						if (node.FindAnnotation(XmlLexerToken.OpenEndTag.ToString()) == null)
						{
							string tagName = node.GetName();
							if (name == string.Empty || string.Compare(name, tagName, !IsRoot()) == 0)
								if (this.IsNewEntry(sink, tagName, XmlTagIndex, false))
								{
									// Editable sinks show markup-escaped text, so "<" and ">" are
									// written as entities.
									string endTag = sink.IsEditable() ? "&lt;/" + tagName + "&gt;" : "</" + tagName + ">";
									// The leading "|" in the entry text stands for the caret
									// position within the inserted end tag.
									TooltipBuilder item = this.CreateEntry(sink, "|" + endTag, XmlTagIndex, false);
									// Preselects the end-tag entry that was just added.
									selectedIndex = sink.Count - 1;
									item.SetDisplayName(endTag);
								}
						}

						// Nothing else is offered at the closing position of an opening tag.
						return;
					}
			}

			foreach (string typeName in Enum.GetNames(typeof(XmlCommentType)))
			{
				// Every XmlCommentType name becomes a lowercase tag suggestion, such as "summary"
				// or "param".
				string tagName = typeName.ToLower();
				if (name == string.Empty || string.Compare(name, tagName, !IsRoot()) == 0)
					if (this.IsNewEntry(sink, tagName, XmlTagIndex, false))
					{
						TooltipBuilder item = this.CreateEntry(sink, tagName, XmlTagIndex, false);
						item.SetDisplayName(sink.IsEditable() ? "&lt;" + tagName + "&gt;" : "<" + tagName + ">");
					}
			}
		}

		protected virtual void AddDocumentMembers(CompletionSink sink, SyntaxNode2 node, Point position, string name, LookupFlags flags,
			bool recursive)
		{
			this.AddSymbolEntry(sink, node, name, flags);
			if (recursive || node.GetNodeType() == GroupNodeType)
				if (node.HasChildren())
					foreach (SyntaxNode2 child in node.GetChildNodes())
						if (child.FindAnnotation(Literals.ScopeMarker) == null)
						{
							// Only declarations that begin before the cursor are offered, so later
							// locals do not appear.
							if (child.GetPosition().Y >= position.Y)
							{
								if (child.GetPosition().Y != position.Y) continue;
								if (child.GetPosition().X >= position.X) continue;
							}
							this.AddDocumentMembers(sink, child, position, name, flags, recursive);
						}
		}

		protected virtual bool IsLocalDeclaration(SyntaxNode2 node)
		{
			switch ((NetNodeType)node.GetNodeType())
			{
				case NetNodeType.Constant:
				case NetNodeType.LocalVariable:
				case NetNodeType.FixedVariable:
				case NetNodeType.Parameter:
				case NetNodeType.ParameterList:
				case NetNodeType.ForInitializerStatement:
				case NetNodeType.ForEachInitializerStatement:
					return true;
			}

			return false;
		}

		protected virtual void AddLocalDeclarations(CompletionSink sink, SyntaxNode2 node, Point position, string name, LookupFlags flags)
		{
			if (node.HasChildren())
				foreach (SyntaxNode2 child in node.GetChildNodes())
					if (this.IsLocalDeclaration(child))
						this.AddDocumentMembers(sink, child, position, name, flags, true);
		}

		protected virtual object FindLocalByName(SyntaxNode2 node, Point position, string name, LookupFlags flags)
		{
			object result = null;
			if (node.HasChildren())
			{
				foreach (SyntaxNode2 child in node.GetChildNodes())
					if (this.IsLocalDeclaration(child))
					{
						result = this.FindMemberInScope(child, position, name, flags, true);
						if (result != null) break;
					}
			}

			return result;
		}

		protected virtual void AddScopedMembers(CompletionSink sink, SyntaxNode2 node, string name, LookupFlags flags)
		{
			// Namespaces themselves are not offered here; only the types inside them.
			if (IsTypeNode(node) && node.GetNodeType() != (int)NetNodeType.Namespace) this.AddSymbolEntry(sink, node, name, flags);
			switch (node.GetNodeType())
			{
				case UnitNodeType:
				case (int)NetNodeType.Namespace:
				case GroupNodeType:
					if (node.HasChildren())
						foreach (SyntaxNode2 child in node.GetChildNodes()) AddScopedMembers(sink, child, name, flags);

					break;
			}
		}

		protected virtual void AddNamedSymbol(CompletionSink sink, System.Collections.IList visited, SyntaxNode2 typeNode, string name, LookupFlags flags, ref int selectedIndex)
		{
			string baseName = this.GetTypeName(typeNode);

			if (baseName != string.Empty)
			{
				LookupFlags baseFlags;
				object baseType = this.EvaluateSymbol(typeNode, typeNode.GetPosition(), null, baseName, out baseFlags);
				if (baseType != null)
					if (name == string.Empty)
						this.AddResultsForNode(typeNode, typeNode.GetPosition(), sink, visited, baseType, name, flags & ~LookupFlags.Private, ref selectedIndex);
					else
						this.AddSymbolsForObject(sink, baseType, name, flags & ~LookupFlags.Private);
			}
		}

		protected virtual void AddSymbolsInScope(CompletionSink sink, System.Collections.IList visited, SyntaxNode2 node, Point position, string name, LookupFlags flags, ref int selectedIndex)
		{
			if (CompletionResolver.IsXmlNode(node))
			{
				this.AddXmlTagCompletion(sink, node, position, name, ref selectedIndex);
				return;
			}

			SyntaxNode2 container = FindEnclosingType(node);
			SyntaxNode2 skipped = node;
			// First gathers locals and statement-level declarations from the cursor up to the
			// enclosing type.
			while (node != null)
			{
				if (CompletionResolver.IsTypeNode(node))
				{
					break;
				}
				else
				{
					if (node.GetNodeType() != GroupNodeType)
					{
						this.AddDocumentMembers(sink, node, position, name, flags, false);
						this.AddLocalDeclarations(sink, node, position, name, flags);
					}

					// Remembers the last non-type node on the way up so the container loop does
					// not list it twice.
					skipped = node;
				}

				node = node.GetParent();
			}

			while (container != null)
			{
				// Containers already listed are skipped, which also guards against cycles through
				// base types.
				if (visited.IndexOf(container) < 0)
				{
					visited.Add(container);

					if (container.HasChildren())
					{
						// Only containers that carry the scope marker restrict their members to
						// those before the cursor.
						bool checkPosition = CompletionResolver.HasScopeMarker(container);
						foreach (SyntaxNode2 child in container.GetChildNodes())
							if (child != skipped)
							{
								if (checkPosition)
									if (child.GetPosition().Y >= position.Y)
									{
										if (child.GetPosition().Y != position.Y) continue;
										if (child.GetPosition().X >= position.X) continue;
									}

								this.AddDocumentMembers(sink, child, new System.Drawing.Point(int.MaxValue, int.MaxValue),
									name, flags, false);
							}
					}

					if (this.IsPartial(container))
					{
						foreach (SyntaxNode2 part in this.CollectMembers(container))
							if (part != container && this.IsPartial(part) && part.HasChildren())
							{
								foreach (SyntaxNode2 child in part.GetChildNodes())
									this.AddDocumentMembers(sink, child, new System.Drawing.Point(int.MaxValue, int.MaxValue),
										name, flags, false);

								this.AddNamedSymbol(sink, visited, part, name, flags, ref selectedIndex);
							}

						foreach (SourceFile file in this.GetChildren())
						{
							SyntaxNode2 part = this.FindPartialCounterpart(file, container);
							if (part != null && this.IsPartial(part) && part.HasChildren())
							{
								foreach (SyntaxNode2 child in part.GetChildNodes())
									this.AddDocumentMembers(sink, child, new System.Drawing.Point(int.MaxValue, int.MaxValue),
										name, flags, false);

								this.AddNamedSymbol(sink, visited, part, name, flags, ref selectedIndex);
							}
						}
					}

					this.AddNamedSymbol(sink, visited, container, name, flags, ref selectedIndex);
				}

				// Ends once the starting node's own level is reached.
				if (container == node) break;

				// Only the innermost container excludes the remembered child; outer containers
				// list all their children.
				skipped = null;
				container = container.GetParent();
			}
		}

		protected virtual SyntaxNode2 FindSymbolInScope(SyntaxNode2 node, string name, LookupFlags flags)
		{
			SyntaxNode2 result = null;
			if (CompletionResolver.IsTypeNode(node) && name != string.Empty &&
				this.CanCompleteName(null, node, name) && this.IsAccessible(flags, node)) return node;

			switch (node.GetNodeType())
			{
				case UnitNodeType:
				case (int)NetNodeType.Namespace:
				case GroupNodeType:
					if (node.HasChildren())
					{
						foreach (SyntaxNode2 child in node.GetChildNodes())
						{
							result = this.FindSymbolInScope(child, name, flags);
							if (result != null) return result;
						}
					}
					break;
			}

			return null;
		}

		protected virtual bool IsAccessible(LookupFlags flags, SyntaxNode2 node)
		{
			bool result = false;

			// Matching with defines and type sources kinds
			if ((flags & LookupFlags.Instance) != 0 && (flags & LookupFlags.Static) != 0)
				result = true;
			else
				result = (this.GetAccessFlags(node) & flags) != 0;

			if (result)
			{
				// Matching with modifiers
				if ((flags & LookupFlags.Private) == 0 && FindContainer(node) == null && FindCallableAncestor(node) == null)
				{
					SyntaxNode2 container = FindEnclosingType(node);
					if (container != null && container.GetParent() != null)
					{
						NetNodeType containerType = (NetNodeType)container.GetNodeType();
						if (containerType == NetNodeType.Class || containerType == NetNodeType.Module)
						{
							// Such members are hidden by default and shown only when public, or
							// protected when protected access was asked for.
							result = false;
							if (node.HasAnnotations())
							{
								foreach (NodeAnnotation annotation in node.GetAnnotations())
									if (annotation.GetName() == NetNodeType.Modifier.ToString())
									{
										if (string.Compare((string)annotation.GetValue(), "public", true) == 0) result = true;
										else if (string.Compare((string)annotation.GetValue(), "protected", true) == 0) result = (flags & LookupFlags.Protected) != 0;
										if (result) break;
									}
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Acquires AST node which represents definition of <i>name</i> entity,
		/// which is defined before specified parse position (<i>position</i>) in
		/// AST node <i>node</i> and its children.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <param name="position">Parse position.</param>
		/// <param name="name">Entity name.</param>
		/// <param name="flags">Type value kind.</param>
		/// <param name="recursive">Search child nodes of <i>node</i>.</param>
		/// <returns>
		/// AST node which represents definition of <i>name</i> entity.
		/// </returns>
		protected virtual object FindMemberInScope(SyntaxNode2 node, Point position, string name, LookupFlags flags, bool recursive)
		{
			if (name != string.Empty && this.CanCompleteName(null, node, name) && this.IsAccessible(flags, node)) return node;

			if (recursive || node.GetNodeType() == GroupNodeType)
				if (node.HasChildren())
				{
					foreach (SyntaxNode2 child in node.GetChildNodes())
						if (child.FindAnnotation(Literals.ScopeMarker) == null)
						{
							// Skips children that start at or after the cursor, as in
							// FindChildByName.
							if (child.GetPosition().Y >= position.Y)
							{
								if (child.GetPosition().Y != position.Y) continue;
								if (child.GetPosition().X >= position.X) continue;
							}
							object found = this.FindMemberInScope(child, position, name, flags, recursive);
							if (found != null) return found;
						}
				}

			return null;
		}

		protected virtual object FindInheritedMember(object owner, System.Collections.IList visited, System.Drawing.Point position, string name,
			LookupFlags flags, int count)
		{
			object result = null;
			SyntaxNode2 node = owner is SyntaxNode2 ? (SyntaxNode2)owner : null;
			if (node == null) return result;

			SyntaxNode2 container = CompletionResolver.FindEnclosingType(node);
			SyntaxNode2 skipped = node;
			while (node != null)
			{
				if (CompletionResolver.IsTypeNode(node))
				{
					break;
				}
				else
				{
					result = this.FindMemberInScope(node, position, name, flags, false);
					if (result != null) return result;

					result = this.FindLocalByName(node, position, name, flags);
					if (result != null) return result;

					skipped = node;
				}

				node = node.GetParent();
			}

			while (container != null)
			{
				if (visited.IndexOf(container) < 0)
				{
					visited.Add(container);

					if (container.HasChildren())
					{
						bool checkPosition = CompletionResolver.HasScopeMarker(container);
						foreach (SyntaxNode2 child in container.GetChildNodes())
							if (child != skipped)
							{
								if (checkPosition)
									if (child.GetPosition().Y >= position.Y)
									{
										if (child.GetPosition().Y != position.Y) continue;
										if (child.GetPosition().X >= position.X) continue;
									}
								object found = this.FindMemberInScope(child, new System.Drawing.Point(int.MaxValue, int.MaxValue),
									name, flags, false);
								if (found != null)
								{
									result = found;
									// count selects which match to return; count 2 skips the first
									// match of the name and returns the second.
									count--;
									if (count <= 0) return result;
								}
							}

						// If fewer than count matches exist, the last one found is returned.
						if (result != null) return result;
					}

					string baseName = this.GetTypeName(container);
					if (baseName != string.Empty)
					{
						LookupFlags baseFlags;
						object baseType = this.EvaluateSymbol(container, container.GetPosition(), null, baseName, out baseFlags);
						if (baseType != null)
						{
							result = this.FindInheritedMember(baseType, visited, new System.Drawing.Point(int.MaxValue, int.MaxValue),
								name, flags & ~LookupFlags.Private, count);
							if (result != null) return result;
						}
					}
				}

				if (container == node) break;

				skipped = null;
				container = container.GetParent();
			}

			foreach (SourceFile file in GetChildren())
			{
				result = this.FindSymbolInScope(file.GetRootNode(), name, flags);
				if (result != null) break;
			}

			return result;
		}

		/// <summary>
		/// Checks whether AST node <i>node</i> is a declaration which can be used in expressions.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <returns>
		/// Returns <b>true</b> if this node is a type or member declaration.
		/// </returns>
		protected virtual bool IsNonContainer(SyntaxNode2 node)
		{
			if (IsTypeNode(node)) return true;
			switch ((NetNodeType)node.GetNodeType())
			{
				case NetNodeType.Using:
				case NetNodeType.Field:
				case NetNodeType.Constant:
				case NetNodeType.LocalVariable:
				case NetNodeType.FixedVariable:
				case NetNodeType.Method:
				case NetNodeType.Constructor:
				case NetNodeType.Destructor:
				case NetNodeType.Delegate:
				case NetNodeType.Property:
				case NetNodeType.Event:
				case NetNodeType.Operator:
				case NetNodeType.Indexer:
				case NetNodeType.Parameter:
				case NetNodeType.Attribute:
				case NetNodeType.LocalConst:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Checks whether AST node <i>node</i> can be used in evaluation expression.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <returns>
		/// Returns <b>true</b> if specified node can be used in evaluation expression.
		/// </returns>
		protected virtual bool IsCompletableExpression(SyntaxNode2 node)
		{
			if (this.IsNonContainer(node)) return true;
			switch ((NetNodeType)node.GetNodeType())
			{
				case NetNodeType.OperatorType:
				case NetNodeType.Argument:
				case NetNodeType.AttributeTarget:
				case NetNodeType.AsIsExpression:
				case NetNodeType.ObjectCreationExpression:
				case NetNodeType.MemberAccessExpression:
				case NetNodeType.PointerMemberAccessExpression:
					return true;
				case NetNodeType.PrimaryExpression:
					// An unnamed primary expression, such as a literal, has nothing to look up.
					return (node.GetName() != string.Empty);
				default:
					return false;
			}
		}

		/// <summary>
		/// Searches for nodes in AST node <i>scope</i> and its children,
		/// which are associated with entity, pointed to by <i>target</i> AST node.
		/// </summary>
		/// <param name="target">AST node which will be used to find defining compound entity.</param>
		/// <param name="results">List of found AST nodes.</param>
		/// <param name="scope">AST node.</param>
		/// <param name="position">Position of identifier.</param>
		protected virtual void CollectMatchingNodes(SyntaxNode2 target, NodeList results, SyntaxNode2 scope, Point position)
		{
			if (String.Compare(scope.GetName(), target.GetName(), !IsRoot()) == 0 &&
				this.ResolveAtPoint(null, scope, scope.GetPosition()) == target) results.Add(scope);

			if (scope.HasChildren())
			{
				foreach (SyntaxNode2 child in scope.GetChildNodes())
				{
					// Only children at or after the position are visited, the opposite of the
					// declaration-before-cursor rule.
					if (child.GetPosition().Y <= position.Y)
					{
						if (child.GetPosition().Y != position.Y) continue;
						if (child.GetPosition().X < position.X) continue;
					}

					this.CollectMatchingNodes(target, results, child, position);
				}
			}
		}

		/// <summary>
		/// Determines if given entity matches the specified name.
		/// </summary>
		/// <param name="sink">Completion list.</param>
		/// <param name="node">AST node.</param>
		/// <param name="name">Entity name.</param>
		/// <returns>
		/// True if given entity node matches the name.
		/// </returns>
		protected virtual bool CanCompleteName(CompletionSink sink, SyntaxNode2 node, string name)
		{
			bool isConstructor = (node.GetNodeType() == (int)NetNodeType.Constructor);
			bool isIndexer = (node.GetNodeType() == (int)NetNodeType.Indexer);

			// Constructors and indexers match even when not flagged Public2, but only for the root
			// owner's sink or when there is no sink.
			if ((node.GetFlags() & NodeFlags.Public2) != 0 || ((isConstructor || isIndexer) && (sink == null || this.IsRootOwner(sink))))
			{
				if (name != string.Empty &&
					(!isConstructor || name != ".ctor") &&
					(!isIndexer || name != ".ElementAccess"))
					return string.Compare(node.GetName(), name, !IsRoot()) == 0;
				return true;
			}

			return false;
		}

		protected virtual string QualifyName(SyntaxNode2 node, LookupFlags flags)
		{
			if ((flags & LookupFlags.Qualified) != 0)
			{
				SyntaxNode2 container = FindEnclosingType(node);
				if (container != null && container.GetName() != string.Empty) return container.GetName() + "." + node.GetName();
			}

			return node.GetName();
		}

		protected virtual void AddSymbolEntry(CompletionSink sink, SyntaxNode2 node, string name, LookupFlags flags)
		{
			if (this.CanCompleteName(sink, node, name) && this.IsAccessible(flags, node))
			{
				string entryName = this.QualifyName(node, flags);
				if (name == ".ctor" || name == ".ElementAccess")
				{
					SyntaxNode2 container = FindEnclosingType(node);
					// Constructors and indexers are listed under their type's name, since that is
					// what the user types.
					entryName = container != null ? container.GetName() : node.GetName();
				}

				int imageIndex = this.GetImageIndex(node);
				// Only type nodes are checked for duplicates without the extra flag, so overloads
				// of the same member do not all appear.
				if (this.IsNewEntry(sink, entryName, imageIndex, !IsTypeNode(node)))
				{
					TooltipBuilder item = this.CreateEntry(sink, entryName, imageIndex, true);
					item.SetCategory(this.GetModifierText(node));
					item.SetTypeName(this.GetTypeText(node));
					item.SetChildren(this.GetParameterDocs(node));
					item.SetDescription(this.BuildTooltip(sink, node, node, XmlCommentType.Summary.ToString(), false));
					item.Reset();
				}
			}
		}

		protected virtual void AddUsingMembers(CompletionSink sink, System.Collections.IList names)
		{
			foreach (ISymbolEntry entry in names)
			{
				if (this.GetOwner() != null)
				{
					SyntaxNode2 namespaceNode = this.FindFirstNamed(this.GetOwner().GetRootNode(), entry.Name);
					if (namespaceNode != null) this.AddNestedSymbols(sink, namespaceNode, true);
				}

				foreach (SourceFile file in this.GetChildren())
				{
					SyntaxNode2 namespaceNode = this.FindFirstNamed(file.GetRootNode(), entry.Name);
					if (namespaceNode != null) this.AddNestedSymbols(sink, namespaceNode, true);
				}
			}
		}

		protected virtual void AddNestedSymbols(CompletionSink sink, SyntaxNode2 node, bool childrenOnly)
		{
			if (childrenOnly)
			{
				if (node.HasChildren())
				{
					foreach (SyntaxNode2 child in node.GetChildNodes())
						this.AddNestedSymbols(sink, child, false);
				}
			}
			else
			{
				if (CompletionResolver.IsTypeNode(node))
					this.AddSymbolEntry(sink, node, string.Empty, LookupFlags.Static | LookupFlags.Instance);

				if ((node.GetNodeType() == GroupNodeType) && node.HasChildren())
				{
					foreach (SyntaxNode2 child in node.GetChildNodes())
						this.AddNestedSymbols(sink, child, false);
				}
			}
		}

		protected virtual void AddNamespaceChild(CompletionSink sink, ISymbolEntry entry, SyntaxNode2 root)
		{
			if (root == null)
				return;

			SyntaxNode2 namespaceNode = this.FindFirstNamed(root, entry.Name);
			if (namespaceNode != null)
				this.AddNestedSymbols(sink, namespaceNode, true);
		}

		protected virtual void AddNamespaceMembers(CompletionSink sink, ISymbolEntry entry, SyntaxNode2 node, LookupFlags flags)
		{
			string prefix = entry.GetDisplayName() + ".";
			foreach (ISymbolEntry candidate in this.GetCompletionNames(entry.IsEnabled ? null : node, true))
			{
				string candidateName = candidate.Name;
				// The namespace prefix is compared case-sensitively only when IsRoot() is true.
				if (this.IsRoot() ? candidateName.StartsWith(prefix) : candidateName.ToLower().StartsWith(prefix.ToLower()))
				{
					// Only the next segment is offered; for "System." and
					// "System.Collections.Generic" the entry is "Collections".
					string childName = candidateName.Substring(prefix.Length);
					int dotIndex = childName.IndexOf('.');
					if (dotIndex >= 0)
						childName = childName.Substring(0, dotIndex);

					if (childName.Trim() != string.Empty && sink.IndexOfText(childName, IsRoot()) < 0)
						this.AddNamespaceRoot(sink, new NamedOption(childName, entry.IsEnabled));
				}
			}
			// Adding entities which are declared in the documents
			if (flags != 0 && GetOwner() != null)
			{
				AddNamespaceChild(sink, entry, GetOwner().GetRootNode());

				foreach (SourceFile file in GetChildren())
					AddNamespaceChild(sink, entry, file.GetRootNode());
			}
		}

		protected virtual void AddNamespaceRoot(CompletionSink sink, ISymbolEntry entry)
		{
			string name = entry.Name;
			int dotIndex = name.IndexOf('.');
			// Only the first segment of a namespace is offered at top level; "System.IO" gives
			// "System".
			if (dotIndex >= 0) name = name.Substring(0, dotIndex);

			// Adding new element
			if (this.IsNewEntry(sink, name, NamespaceImage, false))
			{
				TooltipBuilder item = this.CreateEntry(sink, name, NamespaceImage, false);
				item.SetTypeName(Literals.NamespaceKeyword);
			}
		}

		protected virtual void AddTopLevelNamespaces(CompletionSink sink, System.Collections.IList names)
		{
			// Excluding names which start with an earlier name
			System.Collections.ArrayList list = new ArrayList(names);
			// Walks backwards so removing an entry does not shift entries not yet checked.
			for (int i = list.Count - 1; i >= 0; i--)
			{
				string name = ((ISymbolEntry)list[i]).Name;
				int dotIndex = name.IndexOf(".");
				if (dotIndex >= 0) name = name.Substring(0, dotIndex);

				for (int j = 0; j < i; j++)
				{
					string other = ((ISymbolEntry)list[j]).Name;
					// An entry whose first segment starts with an earlier name is dropped; the
					// list is sorted by GetCompletionNames.
					if (this.IsRoot() ? name.StartsWith(other) : name.ToLower().StartsWith(other.ToLower()))
					{
						list.RemoveAt(i);
						break;
					}
				}
			}

			// Adding entities
			foreach (ISymbolEntry entry in list)
				this.AddNamespaceRoot(sink, entry);
		}

		protected override object ResolveSymbol(string text, SyntaxNode2 node, System.Drawing.Point position, int count)
		{
			if (this.IsCompletableExpression(node))
			{
				System.Collections.IList visited;
				string path;
				System.Drawing.Point namePosition;
				LookupFlags flags;
				object owner;

				switch ((NetNodeType)node.GetNodeType())
				{
					case NetNodeType.MemberAccessExpression:
					case NetNodeType.PointerMemberAccessExpression:
						visited = new System.Collections.ArrayList();
						path = string.Empty;
						namePosition = new System.Drawing.Point(-1, -1);
						owner = this.ResolveExpressionAt(text, node, ref path, ref position, ref namePosition, out flags);
						if (owner == null) return null;
						// The member name is looked up in the type of the expression to the left
						// of the dot.
						return this.FindInheritedMember(owner, visited, position, path, flags, count);

					case NetNodeType.PrimaryExpression:
						System.Collections.IList primaryVisited = new System.Collections.ArrayList();
						return this.FindInheritedMember(node, primaryVisited, position, node.GetName(), LookupFlags.Static | LookupFlags.Instance | LookupFlags.Private, count);
				}

				string member;
				System.Drawing.Point typePosition;
				string typeName;
				LookupFlags typeFlags;
				// Only a cursor on the declaration's line and after its start resolves the type
				// written in the declaration.
				if (position.Y == node.GetPosition().Y)
					if (position.X > node.GetPosition().X)
					{
						member = string.Empty;
						typePosition = position;
						if (node.GetNodeType() == (int)NetNodeType.Using)
						{
							typeName = node.GetName();
							typePosition = node.GetPosition();
						}
						else
						{
							typeName = this.GetDeclaredType(node, ref typePosition);
							if (typeName == "" && IsTypeNode(node))
								typeName = this.GetTypeListName(node, ref typePosition);
						}

						// The path is cut at the first dot after the cursor, so in "A.B.C" a
						// cursor on B resolves "A.B".
						if (typeName != string.Empty && this.SplitPathAt(ref typeName, ref member, ref typePosition, position, true))
							return this.EvaluateDottedPath(node, position, typeName, out typeFlags);
						else if (this.IsNonContainer(node)) return null;
					}

				System.Collections.IList scopeVisited = new System.Collections.ArrayList();
				return this.FindInheritedMember(node, scopeVisited, position, node.GetName(), LookupFlags.Static | LookupFlags.Instance | LookupFlags.Private, count);
			}

			return null;
		}

		protected virtual bool IsMemberAccessLike(SyntaxNode2 node)
		{
			switch ((NetNodeType)node.GetNodeType())
			{
				case NetNodeType.Expression:
				case NetNodeType.PrefixedUnaryExpression:
				case NetNodeType.CastExpression:
				case NetNodeType.PrimaryExpression:
				case NetNodeType.BaseAccessExpression:
				case NetNodeType.ThisAccessExpression:
				case NetNodeType.MemberAccessExpression:
				case NetNodeType.PointerMemberAccessExpression:
				case NetNodeType.ElementAccessExpression:
				case NetNodeType.InvocationExpression:
				case NetNodeType.PostIncrementExpression:
				case NetNodeType.PostDecrementExpression:
				case NetNodeType.GenericExpression:
					return true;
				default:
					return false;
			}
		}

		protected virtual SyntaxNode2 FindRootMarker(SyntaxNode2 node)
		{
			SyntaxNode2 result = null;
			if (node.GetNodeType() == ImportTargetNodeType)
				result = node;
			else if (node.HasChildren())
			{
				foreach (SyntaxNode2 child in node.GetChildNodes())
				{
					result = this.FindRootMarker(child);
					if (result != null) break;
				}
			}

			return result;
		}

		private bool IsNameChar(char value)
		{
			if ((value >= 'a' && value <= 'z') || (value >= 'A' && value <= 'Z') || (value >= '0' && value <= '9') || value == '_' || value == '.')
				return true;
			return false;
		}

		private bool ExtractNameAt(string text, ref string name, ref System.Drawing.Point position)
		{
			name = string.Empty;
			if (text == null) return false;
			// A blank line counts as success with an empty name, unlike a null text.
			if (text.Trim() == string.Empty) return true;

			// The cursor column is clamped to the line, so a column past the end starts scanning
			// at the last character.
			int start = Math.Min(text.Length, position.X);
			int end = start;

			// Before cursor
			for (int i = start - 1; i >= 0; i--)
			{
				if (!this.IsNameChar(text[i])) break;
				start = i;
			}
			// After cursor
			while (end < text.Length)
			{
				if (!this.IsNameChar(text[end])) break;
				end++;
			}

			// The position moves to the name's first character; the line is kept.
			position = new System.Drawing.Point(start, position.Y);
			// If name exists, cutting it out
			if (end > start) name = text.Substring(start, end - start);

			return end > start;
		}

		private bool SplitPathAt(ref string path, ref string member, ref System.Drawing.Point pathPosition, System.Drawing.Point position, bool forward)
		{
			member = string.Empty;
			// Only a cursor within the path text on the same line can split it.
			if ((path != string.Empty) && (pathPosition.Y == position.Y) && position.X >= pathPosition.X && position.X <= pathPosition.X + path.Length)
			{
				int dotIndex;
				if (forward)
					dotIndex = path.IndexOf(".", Math.Min(position.X - pathPosition.X, path.Length));
				else
					dotIndex = path.LastIndexOf(".", Math.Min(position.X - pathPosition.X, path.Length));
				if (dotIndex >= 0)
				{
					member = path.Substring(dotIndex + 1);
					path = path.Substring(0, dotIndex);

					dotIndex = member.IndexOf('.');
					// The member keeps only one segment, so forward in "A.B.C" at the start gives
					// path "A" and member "B".
					if (dotIndex >= 0) member = member.Substring(0, dotIndex);
					pathPosition = new System.Drawing.Point(pathPosition.X + path.Length + 1, pathPosition.Y);
				}
				else
					pathPosition = new System.Drawing.Point(-1, -1);
				return true;
			}
			return false;
		}

		protected virtual object ResolveSymbolAtPosition(SyntaxNode2 node, System.Drawing.Point position, string name, out LookupFlags flags)
		{
			flags = LookupFlags.Instance;
			SyntaxNode2 declaration = this.ResolveInScope(node, name, position);
			if (declaration == null) return null;

			return this.EvaluateNode(declaration, position, out flags);
		}

		protected virtual object ResolveObjectMember(System.Collections.IList visited, SyntaxNode2 node, System.Drawing.Point position, object owner,
			string name, out LookupFlags flags)
		{
			flags = LookupFlags.Instance;
			if (owner == null)
			{
				if (node != null)
				{
					object result = this.ResolveSymbolAtPosition(node, position, name, out flags);
					if (result != null) return result;
				}
			}
			else if (owner is SyntaxNode2)
			{
				// visited is created on demand so the base-type cycle guard always has a list.
				if (visited == null) visited = new System.Collections.ArrayList();
				return this.ResolveMemberInType(visited, position, (SyntaxNode2)owner, name, out flags);
			}

			return this.EvaluateSymbol(node, position, owner, name, out flags);
		}

		protected virtual object FindEntryByPrefix(string path, SyntaxNode2 node)
		{
			foreach (ISymbolEntry entry in this.GetCompletionNames(node, true))
			{
				string entryName = entry.Name;
				// The first name starting with the path wins; the list is sorted, so an exact
				// match normally comes before longer names.
				if (this.IsRoot() ? entryName.StartsWith(path) : entryName.ToLower().StartsWith(path.ToLower()))
				{
					if (string.Compare(path, entryName, !this.IsRoot()) == 0)
					{
						// Returning type for specified namespace entity
						// if it's defined in assembly
						if (entry.Alias != string.Empty)
						{
							object type = this.ResolveExternalType(entry.Alias);
							if (type != null) return type;
						}
						return entry;
					}
					else
						return new NamedOption(path, node == null);
				}
			}

			return null;
		}

		protected virtual object GetRuntimeType(object value)
		{
			return value.GetType();
		}

		#endregion // cGenericParser Members

		#region cCodeParser Members

		/// <summary>
		/// Acquires external type by its name.
		/// </summary>
		/// <param name="name">Name of the entity.</param>
		/// <returns>
		/// Type which represents definition of <i>name</i> entity.
		/// </returns>
		public virtual object ResolveExternalType(string name)
		{
			return null;
		}

		/// <summary>
		/// Acquires external symbol by its name.
		/// </summary>
		/// <param name="node">Context AST node.</param>
		/// <param name="name">Name of the symbol.</param>
		/// <returns>
		/// Symbol which represents definition of <i>name</i> entity.
		/// </returns>
		protected virtual object ResolveExternalSymbol(SyntaxNode2 node, string name)
		{
			return null;
		}

		/// <summary>
		/// Acquires the type of the indexer declared in specified type.
		/// </summary>
		/// <param name="type">Type AST node.</param>
		/// <returns>
		/// Type of the indexer.
		/// </returns>
		protected virtual object ResolveIndexedType(object type)
		{
			if (type is SyntaxNode2)
			{
				SyntaxNode2 indexer = ((SyntaxNode2)type).FindChild((int)NetNodeType.Indexer);
				if (indexer != null)
				{
					LookupFlags flags;
					return this.EvaluateNode(indexer, indexer.GetPosition(), out flags);
				}
			}

			return null;
		}

		/// <summary>
		/// Collects list of namespaces defined in AST node <i>node</i>.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <param name="names">List of found entities.</param>
		protected virtual void CollectUsingNames(SyntaxNode2 node, System.Collections.IList names)
		{
			switch (node.GetNodeType())
			{
				case (int)NetNodeType.Namespace:
					this.AddUsingEntry(names, node);
					break;

				case UnitNodeType:
				case GroupNodeType:
					if (node.HasChildren())
					{
						foreach (SyntaxNode2 child in node.GetChildNodes())
							this.CollectUsingNames(child, names);
					}

					break;
			}
		}

		/// <summary>
		/// Determines name of namespace-alias in AST node <i>node</i>.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <returns>
		/// Name of namespace-alias
		/// </returns>
		protected virtual string GetUsingTarget(SyntaxNode2 node)
		{
			NodeAnnotation alias = node.FindAnnotation(NetNodeType.UsingAlias.ToString());
			if (alias == null) return node.GetName();

			return (string)alias.GetValue();
		}

		/// <summary>
		/// Checks, if <i>names</i> has namespace with specified <i>name</i> name.
		/// </summary>
		/// <param name="names">Collection of namespaces.</param>
		/// <param name="name">Namespace name.</param>
		/// <returns>
		/// Position of namespace in specified collection, if found, or -1, otherwise.
		/// </returns>
		protected virtual int FindEntryIndex(System.Collections.IList names, string name)
		{
			for (int i = 0; i < names.Count; i++)
			{
				ISymbolEntry entry = (ISymbolEntry)names[i];
				if (string.Compare(entry.Name, name, !IsRoot()) == 0) return i;
			}

			return -1;
		}

		/// <summary>
		/// Adds namespace defined in AST node <i>node</i>.
		/// </summary>
		/// <param name="names">List of found namespaces.</param>
		/// <param name="node">AST node, which contains namespace definition.</param>
		protected virtual void AddUsingEntry(System.Collections.IList names, SyntaxNode2 node)
		{
			// Checking if namespace already defined in list
			if (this.FindEntryIndex(names, node.GetName()) >= 0) return;

			// Adding new namespace
			ISymbolEntry entry = new NamedOption(node.GetName(), false);

			// Getting alias name
			NodeAnnotation alias = node.FindAnnotation(NetNodeType.UsingAlias.ToString());
			if (alias != null) entry.Alias = (string)alias.GetValue();
			names.Add(entry);
		}

		/// <summary>
		/// Searches out AST node of using list in <i>node</i> AST node.
		/// </summary>
		/// <param name="node">AST node which should contain using list node.</param>
		/// <returns>AST node of using list or null if none found.</returns>
		protected virtual SyntaxNode2 FindFirstUsingNode(SyntaxNode2 node)
		{
			if (node.HasChildren())
			{
				foreach (SyntaxNode2 child in node.GetChildNodes())
				{
					if (child.GetNodeType() == UsingListNodeType)
						return child;
					else if (child.GetNodeType() == GroupNodeType)
					{
						SyntaxNode2 found = FindFirstUsingNode(child);
						if (found != null) return found;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Collects list of namespaces which are available in specified context <i>node</i> (AST node).
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <param name="names">List of found namespaces.</param>
		/// <remarks>
		/// This function collects namespaces defined as AST nodes
		/// from current unit node and its parents.
		/// </remarks>
		protected virtual void CollectNamespaces(SyntaxNode2 node, System.Collections.IList names)
		{
			while (node != null)
			{
				NetNodeType nodeType = (NetNodeType)node.GetNodeType();
				if (nodeType == NetNodeType.Unit || nodeType == NetNodeType.Namespace)
				{
					if (node.GetNodeType() == (int)NetNodeType.Namespace)
						this.AddUsingEntry(names, node);
					else
						this.CollectUsingNames(node, names);

					if (node.HasChildren())
					{
						SyntaxNode2 usingList = this.FindFirstUsingNode(node);
						if (usingList != null && usingList.HasChildren())
							foreach (SyntaxNode2 child in usingList.GetChildNodes())
								if (child.GetNodeType() == (int)NetNodeType.Using)
									this.AddUsingEntry(names, child);
					}
				}

				node = node.GetParent();
			}
		}

		/// <summary>
		/// Collects namespaces which are available in specified context <i>node</i> (AST node).
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <param name="includeBuiltIn">
		/// Acquires built-in entities list.
		/// </param>
		/// <returns>
		/// List of namespaces.
		/// </returns>
		protected virtual System.Collections.IList GetCompletionNames(SyntaxNode2 node, bool includeBuiltIn)
		{
			System.Collections.IList result = new ArrayList();

			if (this.usings != null)
				foreach (string name in this.usings)
					result.Add(new NamedOption(name, true));

			if (node != null)
			{
				this.CollectNamespaces(node, result);
				foreach (SourceFile file in this.GetChildren())
					this.CollectUsingNames(file.GetRootNode(), result);
			}

			if (includeBuiltIn)
			{
				foreach (string name in this.GetUsingDirectives())
					if (this.FindEntryIndex(result, name) < 0)
						result.Add(new NamedOption(name, true));
			}

			((ArrayList)result).Sort(this.comparer);
			return result;
		}

		/// <summary>
		/// Acquire built-in entities list.
		/// </summary>
		/// <returns>
		/// Built-in entities list.
		/// </returns>
		protected virtual System.Collections.IList GetUsingDirectives()
		{
			return this.usings;
		}

		/// <summary>
		/// Searches out type of expression at specified position in <i>node</i> AST node.
		/// </summary>
		/// <param name="position">Position of expression in source file.</param>
		/// <param name="node">AST node.</param>
		/// <param name="flags">Value kind of expression.</param>
		/// <returns>
		/// Expression type.
		/// </returns>
		protected virtual object ResolveNodeAt(System.Drawing.Point position, SyntaxNode2 node, out LookupFlags flags)
		{
			object result = null;
			flags = LookupFlags.None;

			switch ((NetNodeType)node.GetNodeType())
			{
				case NetNodeType.PrimaryExpression:
					result = this.ResolveObjectMember(null, node, position, null, node.GetName(), out flags);
					break;

				case NetNodeType.MemberAccessExpression:
				case NetNodeType.PointerMemberAccessExpression:
					if (node.HasChildren())
					{
						result = this.ResolveNodeAt(node.GetChildNodes().GetNodeAt(0).GetPosition(), node.GetChildNodes().GetNodeAt(0), out flags);
						if (result != null)
						{
							result = this.ResolveObjectMember(null, node, position, result, node.GetName(), out flags);
							// A write-only member resolves only as the target of an assignment.
							if (result != null && (flags & LookupFlags.WriteOnly) != 0)
							{
								if (node.GetParent() == null || node.GetParent().GetNodeType() != (int)NetNodeType.AssignmentExpression)
									result = null;
							}
						}
					}

					break;

				case NetNodeType.InvocationExpression:
					if (node.HasChildren())
					{
						result = this.ResolveNodeAt(node.GetChildNodes().GetNodeAt(0).GetPosition(), node.GetChildNodes().GetNodeAt(0), out flags);
						flags = LookupFlags.Instance;
					}
					break;

				case NetNodeType.CastExpression:
				case NetNodeType.CastInvocationExpression:
					string typeName = this.GetTypeText(node);
					result = this.ResolveObjectMember(null, node, position, null, typeName != string.Empty ? typeName : node.GetName(), out flags);
					flags = LookupFlags.Instance;
					break;

				case NetNodeType.ThisAccessExpression:
					result = FindEnclosingType(node);
					// "this" grants access to every member, private and protected included.
					flags = LookupFlags.Static | LookupFlags.Instance | LookupFlags.Protected | LookupFlags.Private;
					break;

				case NetNodeType.BaseAccessExpression:
					result = FindEnclosingType(node);
					if (result != null)
						result = this.ResolveObjectMember(null, node, position, null, this.GetTypeName((SyntaxNode2)result), out flags);
					flags = LookupFlags.Static | LookupFlags.Instance;
					break;

				case NetNodeType.ParenthesizedExpression:
					if (node.HasChildren())
						result = this.ResolveNodeAt(node.GetChildNodes().GetNodeAt(0).GetPosition(), node.GetChildNodes().GetNodeAt(0), out flags);
					break;

				case NetNodeType.ElementAccessExpression:
					if (node.HasChildren())
					{
						result = this.ResolveNodeAt(node.GetChildNodes().GetNodeAt(0).GetPosition(), node.GetChildNodes().GetNodeAt(0), out flags);
						if (result != null)
							result = this.ResolveIndexedType(result);

						flags = LookupFlags.Instance;
					}

					break;
			}

			return result;
		}

		/// <summary>
		/// Searches out type of expression belonging to first child node of
		/// specified AST node <i>node</i>.
		/// </summary>
		/// <param name="node">AST node.</param>
		/// <param name="flags">Value kind of expression.</param>
		/// <returns>
		/// Expression type.
		/// </returns>
		protected virtual object ResolveFirstChild(SyntaxNode2 node, out LookupFlags flags)
		{
			flags = LookupFlags.None;
			if (!node.HasChildren()) return null;

			return this.ResolveNodeAt(node.GetChildNodes().GetNodeAt(0).GetPosition(), node.GetChildNodes().GetNodeAt(0), out flags);
		}

		protected virtual object ResolveDeclaredSymbol(SyntaxNode2 node, ref string path, ref System.Drawing.Point position, out LookupFlags flags)
		{
			flags = LookupFlags.None;
			path = node.GetName();
			object result = node.HasChildren() ? this.ResolveNodeAt(node.GetChildNodes().GetNodeAt(0).GetPosition(), node.GetChildNodes().GetNodeAt(0), out flags) : null;
			if (result != null)
			{
				NodeAnnotation name = node.FindAnnotation(NetNodeType.Name.ToString());

				if (name != null)
					position = name.GetPosition();

				// Enum values can be offered statically when dynamic lookup is on; it is off
				// unless an override enables it.
				if (this.IsDynamicLookupEnabled() && this.FilterMemberNode(result) != null) flags |= LookupFlags.Static;
			}

			return result;
		}

		protected virtual bool IsDynamicLookupEnabled()
		{
			return false;
		}

		protected virtual object FilterMemberNode(object value)
		{
			if (!(value is SyntaxNode2) || ((SyntaxNode2)value).GetNodeType() != (int)NetNodeType.Enum)
				return null;

			return value;
		}

		protected virtual object ResolveNamedNode(SyntaxNode2 node, ref string path, ref System.Drawing.Point position, out LookupFlags flags)
		{
			flags = LookupFlags.None;
			path = node.GetName();
			string member = string.Empty;
			System.Drawing.Point pathPosition = node.GetPosition();
			// A negative line from SplitPathAt means there was no dot, and so no namespace to
			// resolve.
			if (this.SplitPathAt(ref path, ref member, ref pathPosition, position, false) && pathPosition.Y >= 0)
			{
				object result = this.FindEntryByPrefix(path, null);
				path = member;
				if (result != null) position = pathPosition;
				return result;
			}

			return null;
		}

		protected virtual object ResolveScopedSymbol(SyntaxNode2 node, ref System.Drawing.Point position, bool requireContainer, bool updatePosition, out LookupFlags flags)
		{
			// Searching for parent type node in search
			// of namespace or type, which is defined where this node
			// is declared
			if (!requireContainer || FindContainer(node) != null)
				if (FindEnclosingType(node) != null)
				{
					if (updatePosition) position = node.GetPosition();
					// Inside its own type the node gets access to nested, protected and private
					// members.
					flags = LookupFlags.Static | LookupFlags.Instance | LookupFlags.Nested | LookupFlags.Protected | LookupFlags.Private;
					return node;
				}

			flags = LookupFlags.None;
			return null;
		}

		protected virtual object ResolveNamedSymbol(SyntaxNode2 node, ref string path, ref System.Drawing.Point position, bool strict, bool requireContainer, out LookupFlags flags)
		{
			Point typePosition = position;
			string typeName = this.GetDeclaredType(node, ref typePosition);
			return this.ResolveQualifiedName(node, typeName, typePosition, ref path, ref position, strict, requireContainer, out flags);
		}

		protected virtual object ResolveQualifiedName(SyntaxNode2 node, string typeName, System.Drawing.Point typePosition, ref string path, ref
			System.Drawing.Point position, bool strict, bool requireContainer, out LookupFlags flags)
		{
			flags = LookupFlags.None;
			if (typeName != string.Empty)
			{
				path = typeName;
				// Checking, if the expression is a full path
				string member = string.Empty;
				Point memberPosition = typePosition;
				if (this.SplitPathAt(ref path, ref member, ref memberPosition, position, false))
				{
					object result = null;
					if (memberPosition.Y >= 0)
					{
						result = this.EvaluateDottedPath(node, position, path, out flags);
						if (result != null) position = memberPosition;
						path = member;
					}
					else
					{
						// The name has no qualifier, so the enclosing context is the owner
						// instead.
						result = this.ResolveScopedSymbol(node, ref position, !strict, strict, out flags);
						position = typePosition;
					}

					return result;
				}
			}

			// Without strict mode a failed type lookup falls back to the enclosing scope.
			if (!strict)
			{
				// In case, when the context is lost, the expression
				// must be replaced (i.e. when we call an indexer property in property code)
				path = string.Empty;
				return this.ResolveScopedSymbol(node, ref position, requireContainer, false, out flags);
			}

			return null;
		}

		protected virtual void AddKeyword(CompletionSink sink, string name, int imageIndex)
		{
			if (this.IsNewEntry(sink, name, imageIndex, false))
				this.CreateEntry(sink, name, imageIndex, true);
		}

		protected virtual void AddVisibilityEntries(CompletionSink sink)
		{
			// Defining automatically included standard .Net functions
			System.Collections.IDictionaryEnumerator enumerator = this.GetFlags().GetEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext())
				this.AddKeyword(sink, (string)enumerator.Key, (bool)enumerator.Value ? VisibleImage : HiddenImage);
		}

		protected virtual void AddKeywordIfMissing(CompletionSink sink, string name, int imageIndex)
		{
			if (this.IsNewEntry(sink, name, imageIndex, false))
				this.CreateEntry(sink, name, imageIndex, true);
		}

		protected virtual void AddHiddenSymbols(CompletionSink sink)
		{
			System.Collections.IDictionaryEnumerator enumerator = symbolNames.GetEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext())
				this.AddKeywordIfMissing(sink, (string)enumerator.Key, AttributeImage);
		}

		protected virtual void AddDocumentHints(CompletionSink sink, System.Collections.IList names)
		{
		}

		protected virtual bool ShouldShowAll(SyntaxNode2 node)
		{
			if (this.strictScope)
				return IsTypeNode(node);
			else
				return true;
		}

		#region Cs Code Parser additions
		/// <summary>
		/// Creates list of internal entities which are accessible
		/// in context of specified parse position <i>position</i>.
		/// </summary>
		/// <param name="node">AST node at the parse position.</param>
		/// <param name="position">Position of entity which context is defined.</param>
		/// <param name="sink">List of entities.</param>
		/// <param name="visited">List of processed entities.</param>
		/// <param name="target">Value indicating context of completion.</param>
		/// <param name="name">Necessary search condition.</param>
		/// <param name="flags">Value indicating completion mode.</param>
		/// <param name="selectedIndex">Index of suggested list element.</param>
		protected override void AddResultsForNode(SyntaxNode2 node, System.Drawing.Point position, CompletionSink sink, System.Collections.IList visited, object target, string name, LookupFlags flags, ref int selectedIndex)
		{
			base.AddResultsForNode(node, position, sink, visited, target, name, flags, ref selectedIndex);

			if (target is SyntaxNode2)
			{
				SyntaxNode2 context = (SyntaxNode2)target;
				// Collecting declared entities in current context (type or namespace, depending on cursor position)
				this.AddSymbolsInScope(sink, visited, context, position, string.Empty, flags, ref selectedIndex);
				// ShouldShowAll is true in strict mode only for type nodes; elsewhere the wider
				// namespace and built-in lists are added.
				if (!this.ShouldShowAll(context) && !IsXmlNode(context))
				{
					// Adding namespaces
					this.AddTopLevelNamespaces(sink, this.GetCompletionNames(context, true));

					System.Collections.IList names = this.GetCompletionNames(context, false);
					// Adding members of imported namespaces
					this.AddUsingMembers(sink, names);
					// Adding built-in constants and methods
					this.AddDocumentHints(sink, names);
					// Adding attributes
					this.AddHiddenSymbols(sink);
					// Adding .Net constants and methods
					this.AddVisibilityEntries(sink);
					// Adding declarations from other documents
					foreach (SourceFile file in this.GetChildren())
						this.AddScopedMembers(sink, file.GetRootNode(), string.Empty, flags);
				}
			}
			else if (target is ISymbolEntry)
				this.AddNamespaceMembers(sink, (ISymbolEntry)target, node, flags);

			// Images are attached last so all added entries resolve their icon indices against
			// this list.
			sink.SetImages(this.images);
		}

		/// <summary>
		/// Acquires type of the type name located at <i>position</i> in <i>node</i>.
		/// </summary>
		/// <param name="text">Expression.</param>
		/// <param name="node">AST node issued for analysis.</param>
		/// <param name="position">Expression position.</param>
		/// <returns>
		/// Type of the entity.
		/// </returns>
		public override object ResolveTokenAt(string text, SyntaxNode2 node, System.Drawing.Point position)
		{
			if (node != null)
			{
				System.Drawing.Point typePosition = position;
				string typeName = this.GetDeclaredType(node, ref typePosition);
				if (typeName == string.Empty && IsTypeNode(node))
					typeName = this.GetTypeListName(node, ref typePosition);

				// Only when the cursor lies inside the written type name; otherwise the base class
				// handles the token.
				if (typeName != string.Empty && typePosition.Y == position.Y && typePosition.X <= position.X && typePosition.X + typeName.Length > position.X)
				{
					LookupFlags flags;
					return this.EvaluateDottedPath(node, position, typeName, out flags);
				}
			}
			return base.ResolveTokenAt(text, node, position);
		}

		/// <summary>
		/// Acquires type and path of entity pointed to by the member defined in <i>node</i>.
		/// </summary>
		/// <param name="text">Document text.</param>
		/// <param name="node">AST member access or primary expression node.</param>
		/// <param name="path">Path identifier pointed to by AST node.</param>
		/// <param name="position">Expression position.</param>
		/// <param name="namePosition">Identifier position.</param>
		/// <param name="flags">Expression value kind.</param>
		/// <returns>
		/// Identifier type, or null if identifier is not found.
		/// </returns>
		public override object ResolveExpressionAt(string text, SyntaxNode2 node, ref string path, ref System.Drawing.Point position, ref System.Drawing.Point namePosition, out LookupFlags flags)
		{
			string symbolPath = string.Empty;
			System.Drawing.Point symbolPosition = position;
			System.Drawing.Point symbolNamePosition = namePosition;
			// Context-specific lookups, such as enum values and argument types, are tried before
			// the plain expression lookup.
			object result = this.ResolveNodeSymbol(text, node, ref symbolPath, ref symbolPosition, ref symbolNamePosition, out flags);
			if (result != null)
			{
				path = symbolPath;
				position = symbolPosition;
				namePosition = symbolNamePosition;
				return result;
			}

			path = string.Empty;
			flags = LookupFlags.None;
			switch ((NetNodeType)node.GetNodeType())
			{
				case NetNodeType.Using:
					// Acquiring entity type or namespace by last element name
					return this.ResolveNamedNode(node, ref path, ref position, out flags);

				case NetNodeType.Field:
				case NetNodeType.LocalVariable:
					return this.ResolveNamedSymbol(node, ref path, ref position, true, true, out flags);

				case NetNodeType.XmlComment:
					return node;

				case NetNodeType.XmlTag:
					NodeAnnotation closeTag = node.FindAnnotation(XmlLexerToken.CloseTag.ToString());
					// Without a ">" yet, the position just after the tag start is used for tag
					// completion.
					if (closeTag == null) position = new System.Drawing.Point(node.GetPosition().X + 1, node.GetPosition().Y);
					path = node.GetName();
					return node;

				case NetNodeType.WithStatementMember:
					NodeAnnotation withStatement = node.FindAnnotation(NetNodeType.WithStatement.ToString());
					if (withStatement != null)
					{
						result = this.ResolveFirstChild((SyntaxNode2)withStatement.GetValue(), out flags);
						if (result != null) return result;
					}

					break;

				// Searching parent entity
				case NetNodeType.AsIsExpression:
				case NetNodeType.ObjectCreationExpression:
					// A cursor on or before the type name of a creation or cast leaves lookup to
					// the name scan below.
					if (position.Y != node.GetPosition().Y || position.X <= node.GetPosition().X + node.GetName().Length)
					{ }
					else
						return this.ResolveNamedSymbol(node, ref path, ref position, false, true, out flags);

					break;

				// Searching out namespace, property, method, method parameter, ...
				case NetNodeType.MemberAccessExpression:
				case NetNodeType.PointerMemberAccessExpression:
					return this.ResolveDeclaredSymbol(node, ref path, ref position, out flags);
				case NetNodeType.PrimaryExpression:
					path = node.GetName();
					return this.ResolveScopedSymbol(node, ref position, true, true, out flags);
			}

			System.Drawing.Point namePoint = position;
			string name = string.Empty;
			if (this.ExtractNameAt(text, ref name, ref namePoint))
			{
				result = this.ResolveQualifiedName(node, name, namePoint, ref path, ref position, false, true, out flags);
				if (path != null)
				{
					int dotIndex = path.IndexOf(".");
					if (dotIndex >= 0)
						path = path.Substring(0, dotIndex);
				}
				return result;
			}

			return null;
		}

		/// <summary>
		/// Acquires type of variable and path of entity pointed to by <i>node</i> node.
		/// </summary>
		/// <param name="text">Document text.</param>
		/// <param name="node">AST node.</param>
		/// <param name="path">Path identifier pointed to by AST node.</param>
		/// <param name="position">Expression position.</param>
		/// <param name="namePosition">Identifier position.</param>
		/// <param name="flags">Expression value kind.</param>
		/// <returns>
		/// Identifier type, or null if identifier is not found.
		/// </returns>
		public override object ResolveNodeSymbol(string text, SyntaxNode2 node, ref string path, ref System.Drawing.Point position, ref System.Drawing.Point namePosition, out LookupFlags flags)
		{
			path = string.Empty;
			flags = LookupFlags.None;
			object result = null;

			switch ((NetNodeType)node.GetNodeType())
			{
				// Searching out local variable or field
				case NetNodeType.Field:
				case NetNodeType.LocalVariable:
					if (node.HasAnnotations())
						// Searching out type of variable declared with "as" modifier
						foreach (NodeAnnotation annotation in node.GetAnnotationList())
							if (annotation.GetName() == NetNodeType.Modifier.ToString() &&
								string.Compare((string)annotation.GetValue(), "as", !this.IsRoot()) == 0)
							{
								// The "as" type is used only once the cursor is past the "as"
								// keyword.
								if (annotation.GetPosition().Y < position.Y || (annotation.GetPosition().Y == position.Y && annotation.GetPosition().X < position.X))
								{
									result = this.EvaluateNode(node, node.GetPosition(), out flags);
									// Searching out node, which defines the type, and acquiring its type
									if (result != null)
									{
										result = this.FilterMemberNode(result);
										if (result != null)
										{
											// An enum type suggests its values, qualified with the
											// enum name.
											flags = LookupFlags.Static | LookupFlags.Qualified | LookupFlags.EnumValues;
											return result;
										}
									}
									return this.ResolveNamedSymbol(node, ref path, ref position, false, node.GetNodeType() == (int)NetNodeType.LocalVariable, out flags);
								}
								else break;
							}

					break;

				case NetNodeType.CaseStatement:
					// If current node is label node, searching out variable type in switch statement
					if (node.GetParent() != null && node.GetParent().GetNodeType() == (int)NetNodeType.SwitchStatement)
					{
						SyntaxNode2 expression = node.GetParent().GetChildNodes().GetNodeAt(0);
						result = this.ResolveNodeAt(expression.GetPosition(), expression, out flags);
						if (result != null)
						{
							result = this.FilterMemberNode(result);
							if (result != null)
							{
								flags = LookupFlags.Static | LookupFlags.Qualified | LookupFlags.EnumValues;
								return result;
							}
						}
					}

					break;

				case NetNodeType.ArgumentList:
					// Looking up for parameter types of invoked method
					int argumentIndex;
					int argumentCount;
					SyntaxNode2 invocation = CompletionResolver.FindInvocationAt(text, node, position, out argumentIndex, out argumentCount);
					if (invocation != null && invocation.HasChildren())
					{
						SyntaxNode2 target = invocation.GetChildNodes().GetNodeAt(0);
						// Resolves the overload matching the argument count, then the type of the
						// parameter at the cursor.
						result = this.ResolveSymbol(text, target, target.GetPosition(), argumentCount);
						if (result != null && argumentIndex >= 0)
						{
							result = this.GetParameterValue(result, argumentIndex);

							if (result != null)
							{
								result = this.FilterMemberNode(result);
								if (result != null)
								{
									flags = LookupFlags.Static | LookupFlags.Qualified | LookupFlags.EnumValues;
									return result;
								}
							}
						}
					}

					break;

				case NetNodeType.ObjectCreationExpression:
					if (position.Y != node.GetPosition().Y || position.X <= node.GetPosition().X + node.GetName().Length)
						return null;

					result = this.ResolveNamedSymbol(node, ref path, ref position, false, true, out flags);
					if (result != null)
					{
						SyntaxNode2 declaration = node.GetParent();
						while (declaration != null && declaration.GetNodeType() != (int)NetNodeType.LocalVariable && declaration.GetNodeType() != InitializerNodeType)
							declaration = declaration.GetParent();

						if (declaration != null)
						{
							if (declaration.GetNodeType() == (int)NetNodeType.LocalVariable)
							{
								string typeName = this.GetTypeText(declaration);
								if (typeName != string.Empty) path = typeName;
							}
							else if (declaration.HasChildren())
							{
								object declaredType = this.ResolveNodeAt(declaration.GetChildNodes().GetNodeAt(0).GetPosition(), declaration.GetChildNodes().GetNodeAt(0), out flags);
								if (declaredType != null) path = declaredType.ToString();
							}
						}
					}
					return result;

				case NetNodeType.AssignmentExpression:
					// Suggesting handler name for event subscription
					if (!node.HasChildren() || node.GetName() != "+=")
						return null;

					SyntaxNode2 eventNode = node.GetChildNodes().GetNodeAt(0);
					result = this.ResolveNodeAt(eventNode.GetPosition(), eventNode, out flags);
					// Only a delegate type on the left of "+=" offers a handler name.
					if (!(result is Type) || ((Type)result).BaseType != typeof(MulticastDelegate))
						return null;

					SyntaxNode2 container = FindEnclosingType(node);
					// The handler name is built as Type_Event, for example Form1_Click.
					path = container != null ? container.GetName() + "_" + eventNode.GetName() : eventNode.GetName();
					flags = LookupFlags.EventHandler;
					return result;

				case NetNodeType.EqualityOrAssignmentExpression:
					if (!node.HasChildren())
						return null;

					result = this.ResolveNodeAt(node.GetChildNodes().GetNodeAt(0).GetPosition(), node.GetChildNodes().GetNodeAt(0), out flags);
					if (result == null)
						return null;

					result = this.FilterMemberNode(result);
					if (result == null)
						return null;

					flags = LookupFlags.Static | LookupFlags.Qualified | LookupFlags.EnumValues;
					return result;
			}

			return null;
		}

		/// <summary>
		/// Evaluates the type of the entity <i>name</i> in context of <i>owner</i>.
		/// </summary>
		/// <param name="node">Context AST node.</param>
		/// <param name="position">Parse position.</param>
		/// <param name="owner">Owner type, namespace or null.</param>
		/// <param name="name">Entity name.</param>
		/// <param name="flags">Value kind.</param>
		/// <returns>
		/// Entity type, or null if entity is not found.
		/// </returns>
		public override object EvaluateSymbol(SyntaxNode2 node, System.Drawing.Point position, object owner, string name, out LookupFlags flags)
		{
			object result = base.EvaluateSymbol(node, position, owner, name, out flags);
			if (result == null)
				if (owner == null || owner is ISymbolEntry || owner is SyntaxNode2 && ((SyntaxNode2)owner).GetNodeType() == (int)NetNodeType.Namespace)
				{
					flags = LookupFlags.Static;
					if (owner is SyntaxNode2) return this.ResolveDottedName((SyntaxNode2)owner, ((SyntaxNode2)owner).GetPosition(), name);

					if (owner == null)
					{
						SyntaxNode2 declaration = this.ResolveDottedName(node, position, name);
						if (declaration != null) result = declaration;
					}

					if (result == null)
					{
						string fullName = name;
						if (owner is ISymbolEntry)
							fullName = name != string.Empty ? ((ISymbolEntry)owner).GetDisplayName() + "." + name : ((ISymbolEntry)owner).GetDisplayName();

						// Registered symbols return the runtime type of their value, so members of
						// that value can be completed.
						result = this.FindRegisteredSymbol(fullName);
						if (result != null)
						{
							flags = LookupFlags.Instance;
							result = this.GetRuntimeType(result);
						}

						if (result == null)
						{
							result = this.ResolveExternalSymbol(node, fullName);
							if (result is Type && TypeRegistry.TypesByType.Contains(result)) flags |= LookupFlags.Instance;
						}

						// As a last resort the name is treated as a namespace or namespace prefix.
						if (result == null) result = this.FindEntryByPrefix(fullName, node);
					}
				}

			return result;
		}

		public virtual object FindRegisteredSymbol(string name)
		{
			// Keys are lowercased unless IsRoot() is true, matching RegisterSymbol.
			return this.symbols[this.IsRoot() ? name : name.ToLower()];
		}

		/// <summary>
		/// Acquires type and path of entity invoked at the document position,
		/// together with the index of the current method parameter.
		/// </summary>
		/// <param name="text">Document text.</param>
		/// <param name="node">AST node.</param>
		/// <param name="path">Path identifier pointed to by AST node.</param>
		/// <param name="position">Expression position.</param>
		/// <param name="endPosition">End position of the invocation.</param>
		/// <param name="argumentIndex">Number of passed in parameters.</param>
		/// <param name="argumentCount">Number of parameters of the method.</param>
		/// <param name="flags">Value kind.</param>
		/// <returns>
		/// Identifier type, or null if identifier is not found.
		/// </returns>
		public override object ResolveInvocationTarget(string text, SyntaxNode2 node, ref string path, ref System.Drawing.Point position, ref System.Drawing.Point endPosition, out int argumentIndex, out int argumentCount, out LookupFlags flags)
		{
			SyntaxNode2 invocation = CompletionResolver.FindInvocationAt(text, node, position, out argumentIndex, out argumentCount);
			path = string.Empty;
			object result = null;
			flags = LookupFlags.None;

			// Searching function invocation node
			if (invocation != null)
			{
				position = invocation.GetPosition();
				endPosition = invocation.GetRange().GetEnd();
				switch ((NetNodeType)invocation.GetNodeType())
				{
					case NetNodeType.InvocationExpression:
						if (invocation.HasChildren())
						{
							SyntaxNode2 target = invocation.GetChildNodes().GetNodeAt(0);
							path = target.GetName();
							if (this.IsMemberAccessLike(target))
								result = this.ResolveExpressionAt(text, target, ref path, ref position, ref endPosition, out flags);
							else
								result = FindEnclosingType(invocation);
						}
						else
							result = FindEnclosingType(invocation);
						// Plain calls allow static and instance members; nested, protected and
						// private access pass through only if the target lookup granted them.
						flags = LookupFlags.Static | LookupFlags.Instance | LookupFlags.Qualified | LookupFlags.EnumValues |
							flags & LookupFlags.Nested | flags & LookupFlags.Protected | flags & LookupFlags.Private;
						break;

					case NetNodeType.CastInvocationExpression:
					case NetNodeType.CastInvocationTargetExpression:
						result = this.ResolveExpressionAt(text, invocation, ref path, ref position, ref endPosition, out flags);
						break;

					case NetNodeType.ElementAccessExpression:
						// Indexer expression
						result = this.ResolveDeclaredSymbol(invocation, ref path, ref position, out flags);
						if (invocation.HasChildren()) position = invocation.GetChildNodes().GetNodeAt(0).GetPosition();
						// ".ElementAccess" makes name matching accept any indexer.
						path = ".ElementAccess";
						flags = LookupFlags.Instance | LookupFlags.Qualified;
						break;

					case NetNodeType.ObjectCreationExpression:
						// Constructor
						Point typePosition = invocation.GetPosition();
						string typeName = this.GetDeclaredType(invocation, ref typePosition);
						// ".ctor" makes name matching accept any constructor of the type.
						path = ".ctor";
						if (typeName != string.Empty)
							result = this.ResolveObjectMember(null, invocation, typePosition, null, typeName, out flags);
						flags = LookupFlags.Static | LookupFlags.Instance | LookupFlags.Qualified;
						break;
				}

				// The reported position is always the invocation start, whatever the branches set.
				position = invocation.GetPosition();
			}

			// An empty path means no usable target, and null is returned even if a type was found.
			if (path != string.Empty)
				return result;

			return null;
		}

		/// <summary>
		/// Adds class-visible elements (properties, methods, constants, variables)
		/// to parser information area.
		/// </summary>
		/// <param name="sink">Completion list.</param>
		/// <param name="owner">Type or namespace object.</param>
		/// <param name="name">Filter element name.</param>
		/// <param name="flags">Access level type.</param>
		public override void AddSymbolsForObject(CompletionSink sink, object owner, string name, LookupFlags flags)
		{
			base.AddSymbolsForObject(sink, owner, name, flags);

			if (owner is SyntaxNode2)
			{
				System.Collections.IList visited = new System.Collections.ArrayList();
				int selectedIndex = -1;
				this.AddSymbolsInScope(sink, visited, (SyntaxNode2)owner, new System.Drawing.Point(int.MaxValue, int.MaxValue), name, flags, ref selectedIndex);
			}
		}

		/// <summary>
		/// Searches for nodes which refer to the entity defined by <i>node</i>.
		/// </summary>
		/// <param name="node">AST node which will be used to find defining compound entity.</param>
		/// <param name="results">List of found AST nodes.</param>
		/// <returns>
		/// Number of nodes found.
		/// </returns>
		public override int CollectNodeMatches(SyntaxNode2 node, NodeList results)
		{
			base.CollectNodeMatches(node, results);
			SyntaxNode2 scope = FindCallableOrContainer(node);
			System.Drawing.Point position = node.GetPosition();
			if (scope == null)
			{
				// With no enclosing method or scope, the whole file is searched from the start.
				position = System.Drawing.Point.Empty;
				scope = this.GetOwner().GetRootNode();
			}
			this.CollectMatchingNodes(node, results, scope, position);

			return results.Count;
		}

		/// <summary>
		/// Adds method parameter names and overloaded method parameters to parser information on cursor position,
		/// if calculation succeeds.
		/// </summary>
		/// <param name="sink">Completion list.</param>
		/// <param name="owner">Expression value.</param>
		/// <param name="name">Element name to filter.</param>
		/// <param name="parameterIndex">Parameter index to filter overloaded methods with.</param>
		/// <param name="flags">Expression value kind.</param>
		public override void ReportTargetAt(CompletionSink sink, object owner, string name, int parameterIndex, LookupFlags flags)
		{
			base.ReportTargetAt(sink, owner, name, parameterIndex, flags);
		}

		protected virtual bool IsVisualBasic(string language)
		{
			return language == "vb";
		}

		/// <summary>
		/// Acquires code snippet source for this parser.
		/// </summary>
		/// <param name="language">Language of the snippets.</param>
		/// <returns>
		/// Code snippet source.
		/// </returns>
		public override ISnippetSource GetSnippetSource(string language)
		{
			object cached = this.snippetSources[language];
			if (cached != null) return (ISnippetSource)cached;

			ISnippetSource source;
			if (this.IsVisualBasic(language))
				source = new VisualBasicSnippets();
			else
				source = new CSharpSnippets();

			source.SetImages(this.images);
			ResourceManager resources = new ResourceManager(typeof(StyledSyntaxParser));
			cached = resources.GetObject("CodeSnippets." + language);
			// Without a snippet resource for the language the source stays empty but is still
			// cached.
			if (cached != null) source.ReadXml(new StringReader((string)cached));

			this.snippetSources[language] = source;
			return source;
		}


		#region Keywords & Quick Info
		/// <summary>
		/// Adds namespace (name as string) to the built-in namespaces.
		/// </summary>
		/// <param name="name">Namespace name to add.</param>
		public virtual void AddUsing(string name)
		{
			this.usings.Add(name);
		}

		/// <summary>
		/// Removes namespace (name as string) from the built-in namespaces.
		/// </summary>
		/// <param name="name">Namespace name to be removed.</param>
		/// <returns>True, if operation succeeded, false otherwise.</returns>
		public virtual bool RemoveUsing(string name)
		{
			int index = this.usings.IndexOf(name);
			// Only the first occurrence of a duplicate name is removed.
			if (index >= 0) this.usings.RemoveAt(index);
			return index >= 0;
		}

		/// <summary>
		/// Adds function to built-in functions.
		/// </summary>
		/// <param name="name">Function name to add.</param>
		/// <param name="value">Value associated with the function.</param>
		public virtual void RegisterSymbol(string name, object value)
		{
			this.symbols[this.IsRoot() ? name : name.ToLower()] = value;
			// symbolNames keeps the name as written, for display; symbols uses the case-folded
			// lookup key.
			this.symbolNames[name] = value;
		}

		/// <summary>
		/// Removes function from built-in functions.
		/// </summary>
		/// <param name="name">Function name to remove.</param>
		/// <returns>True, if operation succeeded, false otherwise.</returns>
		public virtual bool UnregisterSymbol(string name)
		{
			if (this.symbolNames.Contains(name)) this.symbolNames.Remove(name);
			name = this.IsRoot() ? name : name.ToLower();
			bool found = symbols.Contains(name);
			if (found) this.symbols.Remove(name);
			return found;
		}

		/// <summary>
		/// Removes all built-in namespaces.
		/// </summary>
		public virtual void ClearUsings()
		{
			this.usings.Clear();
		}

		/// <summary>
		/// Removes all built-in functions.
		/// </summary>
		public virtual void ClearSymbols()
		{
			this.symbols.Clear();
			this.symbolNames.Clear();
		}

		/// <summary>
		/// Gets list of namespaces supported by parser.
		/// </summary>
		public System.Collections.IList UsingNames
		{
			get { return this.usings; }
		}

		/// <summary>
		/// Gets table of standard functions supported by parser.
		/// </summary>
		public System.Collections.Hashtable SymbolTable
		{
			get { return this.symbols; }
		}
		#endregion

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// Gets image list, containing icons of parser entities.
		/// </summary>
		public System.Windows.Forms.ImageList IconList
		{
			get { return this.images; }
		}

		#endregion

		#region Public interface
		public bool StrictScope
		{
			get { return this.strictScope; }
			set { this.strictScope = value; }
		}

		public string DefaultTypeName
		{
			get { return this.defaultTypeName; }
			set { this.defaultTypeName = value; }
		}
		#endregion

		#region Fields

		public class NameComparer : IComparer
		{
			private ILanguageOptions options;
			public NameComparer(ILanguageOptions options)
			{
				this.options = options;
			}

			#region IComparer Members

			public int Compare(object x, object y)
			{
				return string.Compare(((ISymbolEntry)x).Name, ((ISymbolEntry)y).Name, !this.options.IsRoot());
			}

			#endregion
		}

		private ArrayList usings;	// List of managed namespaces
		private System.Collections.Hashtable symbols;	// Built-in symbols by lookup key
		private System.Collections.Hashtable symbolNames;	// Built-in symbols by name
		private IComparer comparer;
		private System.Windows.Forms.ImageList images;
		private System.Collections.Hashtable snippetSources;

		/// <summary>
		/// Strict by default, so the wide namespace and built-in lists appear only outside type
		/// declarations.
		/// </summary>
		private bool strictScope = true;
		private string defaultTypeName = "object";

		#region Types
		public enum MatchMode : int
		{
			Exact = 0,
			Prefix = 1
		}
		#endregion

		#region Constants
		protected internal const int UnitImage = 1;
		protected internal const int NamespaceImage = 2;
		protected internal const int ClassImage = 3;
		protected internal const int ConstantImage = 4;
		protected internal const int DelegateImage = 5;
		protected internal const int EnumImage = 6;
		protected internal const int EventImage = 7;
		protected internal const int FieldImage = 8;
		protected internal const int InterfaceImage = 9;
		protected internal const int MethodImage = 10;
		protected internal const int PropertyImage = 11;
		protected internal const int StructImage = 12;

		/// <summary>
		/// Shares its index with ClassImage.
		/// </summary>
		protected internal const int TypeImage = 3;

		protected internal const int XmlTagIndex = 40;
		protected internal const int VisibleImage = 43;
		protected internal const int HiddenImage = 44;
		/// <summary>
		/// Shares its index with MethodImage.
		/// </summary>
		protected internal const int CallableImage = 10;

		private const int AttributeImage = 38;

		private const int UnitNodeType = 1;
		private const int UsingListNodeType = 2;
		private const int GroupNodeType = 39;
		private const int XmlParameterListNodeType = 59;
		private const int XmlTextNodeType = 60;
		private const int InitializerNodeType = 129;
		private const int ImportTargetNodeType = 144;
		#endregion

		#endregion
	}

	#endregion
}
