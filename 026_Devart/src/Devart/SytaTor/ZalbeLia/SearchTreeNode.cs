/*
 * Builds and combines a tree of declaration search criteria, and tracks open calls while a token
 * stream is scanned. SearchTreeNode.Add folds each new child into a compatible sibling where one
 * exists, either by merging the two with MergeNodes or by splitting their overlap into a shared
 * node and two remainders with SplitNodes; Find then reads the children by name. CallStackState is
 * fed one token at a time through Update. Parentheses push and pop CallStackItem entries that save
 * the identifier state active before the call, and commas advance the top entry's parameter index.
 * A grid level recorded once marks the stack depth where unwinding stops.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Devart.Common;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.DataTypes;
using Devart.SytaTor.ZalbeLia.Suggestion;
using Devart.SytaTor.Utils;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

#endregion

namespace Devart.SytaTor.ZalbeLia
{
	[DebuggerDisplay("{Name} - {TypeFilter}, PerformAction={PerformAction}")]
	public class SearchTreeNode : IDeclarationSearchCriteria, ICloneable
	{
		/// <summary>
		/// Null on merged or split nodes when either source matched any object of its type.
		/// </summary>
		string name;
		DbObjectType typeFilter;
		DbObjectType membersFilter;
		SearchTreeNode parent;
		/// <summary>
		/// Null until the first Add, so HasChildren reports whether the list was ever created, not
		/// whether it is non-empty.
		/// </summary>
		List<SearchTreeNode> childList;
		bool isFunction;
		bool isTypeMembers;
		bool performAction;
		bool isLocalOwner;
		/// <summary>
		/// When set, Add and Find ignore the name, so this node matches a sibling or lookup of any
		/// name.
		/// </summary>
		bool isAnyObjectOfType;

		#region Constructors

		/// <summary>
		/// Parent, children and ScopeTypeFilter are not set here; parent is assigned when the node
		/// is attached through Add, and ScopeTypeFilter is set by the caller.
		/// </summary>
		public SearchTreeNode(string name, DbObjectType typeFilter, bool isFunction, bool isTypeMembers,
			bool performAction, bool isLocalOwner, DbObjectType membersFilter, bool isAnyObjectOfType = false)
		{
			this.name = name;
			this.typeFilter = typeFilter;
			this.isFunction = isFunction;
			this.isTypeMembers = isTypeMembers;
			this.performAction = performAction;
			this.isLocalOwner = isLocalOwner;
			this.membersFilter = membersFilter;
			this.isAnyObjectOfType = isAnyObjectOfType;
		}

		#endregion Constructors

		#region Properties
		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return name; }
		}

		public DbObjectType TypeFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return typeFilter; }
		}

		public SearchTreeNode Parent
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return parent;
			}
		}

		public IEnumerable<SearchTreeNode> Children
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return childList; }
		}

		public bool HasChildren
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return childList != null; }
		}

		public bool IsFunction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return isFunction; }
		}

		public bool IsTypeMembers
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return isTypeMembers; }
		}

		public DbObjectType MembersTypeFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return membersFilter; }
		}

		public bool PerformAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return performAction; }
		}

		public bool IsLocalOwner
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return isLocalOwner; }
		}

		public bool IsAnyObjectOfType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return isAnyObjectOfType; }
		}

		#endregion Properties

		#region Merge

		/// <summary>
		/// Produces the union of two matching nodes: type, member and scope filters and every flag
		/// are OR'd together. For example, type filters A and A|B give A|B. The first node's name
		/// is kept unless either node is any-object. Both child lists are re-added through Add, so
		/// matching grandchildren are merged recursively under the new node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static SearchTreeNode MergeNodes(SearchTreeNode firstNode, SearchTreeNode secondNode)
		{
			bool isAnyObjectOfType = firstNode.IsAnyObjectOfType | secondNode.IsAnyObjectOfType;
			string resName = isAnyObjectOfType ? null : firstNode.Name;
			DbObjectType resTypeFilter = firstNode.TypeFilter | secondNode.TypeFilter;
			bool resIsFunction = firstNode.isFunction | secondNode.isFunction;
			bool resIsTypeMembers = firstNode.isTypeMembers | secondNode.isTypeMembers;
			bool resPerformAction = firstNode.performAction | secondNode.performAction;
			bool resIsLocalOwner = firstNode.isLocalOwner | secondNode.isLocalOwner;
			DbObjectType resMembersTypeFilter = firstNode.membersFilter | secondNode.membersFilter;
			ScriptScopeType resScopeFilter = firstNode.ScopeTypeFilter | secondNode.ScopeTypeFilter;

			SearchTreeNode result = new SearchTreeNode(resName, resTypeFilter, resIsFunction, resIsTypeMembers,
				resPerformAction, resIsLocalOwner, resMembersTypeFilter, isAnyObjectOfType);
			result.ScopeTypeFilter = resScopeFilter;

			if (firstNode.HasChildren)
			{
				foreach (SearchTreeNode child in firstNode.Children)
					result.Add(child);
			}
			if (secondNode.HasChildren)
			{
				foreach (SearchTreeNode child in secondNode.Children)
					result.Add(child);
			}
			return result;
		}

		/// <summary>
		/// Copies a node with the shared part removed; for example, type filter A|B masked with ~B
		/// leaves A. If no type flag is left but member flags remain, the node keeps its full type
		/// filter. It returns null when nothing is left, and AddChild then drops it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static SearchTreeNode CopyNodeIntersected(SearchTreeNode node, DbObjectType notMembersTypeFilter, DbObjectType notMembersFilter)
		{
			DbObjectType resTypeFilter = node.TypeFilter & notMembersTypeFilter;
			DbObjectType resMembersFilter = node.MembersTypeFilter & notMembersFilter;
			if (resTypeFilter == DbObjectType.Unknown && resMembersFilter != DbObjectType.Unknown)
				resTypeFilter = node.TypeFilter;

			if (resTypeFilter == DbObjectType.Unknown)
				return null;
			return new SearchTreeNode(node.Name, resTypeFilter, node.IsFunction, node.IsTypeMembers,
								node.PerformAction, node.IsLocalOwner, resMembersFilter, node.IsAnyObjectOfType) { ScopeTypeFilter = node.ScopeTypeFilter };
		}

		/// <summary>
		/// Splits two overlapping nodes into (shared, first remainder, second remainder). If the
		/// member filters share nothing and either node performs its action, no split happens and
		/// both nodes come back unchanged with a null shared node. Otherwise the shared node takes
		/// the AND of the type and member filters and the OR of the flags.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static Tuple<SearchTreeNode, SearchTreeNode, SearchTreeNode> SplitNodes(SearchTreeNode firstNode, SearchTreeNode secondNode)
		{
			SearchTreeNode mainRes = null;
			SearchTreeNode firstRes = firstNode;
			SearchTreeNode secondRes = secondNode;

			DbObjectType membersFilterIntersection = firstNode.membersFilter & secondNode.membersFilter;
			bool resPerformAction = firstNode.performAction | secondNode.performAction;
			if (membersFilterIntersection != DbObjectType.Unknown || !resPerformAction)
			{
				bool isAnyObjectOfType = firstNode.IsAnyObjectOfType | secondNode.IsAnyObjectOfType;
				string resName = isAnyObjectOfType ? null : firstNode.Name;
				DbObjectType resTypeFilter = firstNode.TypeFilter & secondNode.TypeFilter;
				bool resIsFunction = firstNode.isFunction | secondNode.isFunction;
				bool resIsTypeMembers = firstNode.isTypeMembers | secondNode.isTypeMembers;
				bool resIsLocalOwner = firstNode.isLocalOwner | secondNode.isLocalOwner;
				ScriptScopeType resScopeFilter = firstNode.ScopeTypeFilter | secondNode.ScopeTypeFilter;

				mainRes = new SearchTreeNode(resName, resTypeFilter, resIsFunction, resIsTypeMembers,
					resPerformAction, resIsLocalOwner, membersFilterIntersection, isAnyObjectOfType);
				mainRes.ScopeTypeFilter = resScopeFilter;

				DbObjectType notMembersTypeFilter = ~resTypeFilter;
				DbObjectType notMembersFilter = ~membersFilterIntersection;
				firstRes = CopyNodeIntersected(firstNode, notMembersTypeFilter, notMembersFilter);
				secondRes = CopyNodeIntersected(secondNode, notMembersTypeFilter, notMembersFilter);

				// A child goes to the shared node when its type fits the shared member filter, or
				// when its own remainder was dropped as null.
				if (firstNode.HasChildren)
				{
					foreach (SearchTreeNode child in firstNode.Children)
					{
						if (mainRes.MembersTypeFilter.Contains(child.TypeFilter) || firstRes == null)
							mainRes.Add(child);
						else
							firstRes.Add(child);
					}
				}
				if (secondNode.HasChildren)
				{
					foreach (SearchTreeNode child in secondNode.Children)
					{
						if (mainRes.MembersTypeFilter.Contains(child.TypeFilter) || secondRes == null)
							mainRes.Add(child);
						else
							secondRes.Add(child);
					}
				}
			}
			return new Tuple<SearchTreeNode, SearchTreeNode, SearchTreeNode>(mainRes, firstRes, secondRes);
		}

		#endregion Merge

		/// <summary>
		/// Callers must create childList first; a null child is ignored, which lets split results
		/// that came out empty disappear.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void AddChild(SearchTreeNode child)
		{
			if (child != null)
			{
				childList.Add(child);
				child.parent = this;
			}
		}

		#region Add

		/// <summary>
		/// A sibling is a candidate only if its local-owner flag matches and its name matches,
		/// unless either node is any-object. With the same PerformAction it is merged at once.
		/// Otherwise equal filters mark a merge and overlapping type filters mark a split, and
		/// later siblings can overwrite that choice. With no candidate the node is appended.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Add(SearchTreeNode childNode)
		{
			if (childList == null)
				childList = new List<SearchTreeNode>();
			int pos = -1;
			bool noMagicIntersection = false;

			// try to find existing
			for (int i = 0; i < childList.Count; i++)
			{
				SearchTreeNode subChildNode = childList[i];
				if (subChildNode.IsLocalOwner != childNode.IsLocalOwner)
					continue;
				if (!subChildNode.IsAnyObjectOfType && !childNode.IsAnyObjectOfType &&
					subChildNode.Name != childNode.Name)
					continue;

				// An equal PerformAction wins at once and ends the scan.
				if (subChildNode.PerformAction == childNode.PerformAction)
				{
					pos = i;
					noMagicIntersection = false;
					break;
				}

				if (subChildNode.IsAnyObjectOfType != childNode.IsAnyObjectOfType)
					continue;

				// Here the scan keeps going, so a later sibling whose type filter overlaps can
				// turn this merge into a split.
				if (subChildNode.TypeFilter == childNode.TypeFilter &&
					subChildNode.MembersTypeFilter == childNode.MembersTypeFilter)
				{
					pos = i;
					noMagicIntersection = false;
					continue;
				}
				// Type filters with no common flag cannot be merged or split, so the sibling is
				// skipped.
				if ((subChildNode.TypeFilter & childNode.TypeFilter) == DbObjectType.Unknown)
					continue;
				pos = i;
				noMagicIntersection = true;
			}
			// add new or merge
			if (pos < 0)
				AddChild(childNode);
			else if (noMagicIntersection)
			{
				// The sibling is removed and up to three nodes are appended at the end, so sibling
				// order changes. These are attached without matching again.
				Tuple<SearchTreeNode, SearchTreeNode, SearchTreeNode> miss = SplitNodes(childList[pos], childNode);
				childList.RemoveAt(pos);
				AddChild(miss.Item1);
				AddChild(miss.Item2);
				AddChild(miss.Item3);
			}
			else
			{
				// The merged node replaces the old sibling at the same position.
				childNode = MergeNodes(childList[pos], childNode);
				childList[pos] = childNode;
				childNode.parent = this;
			}
		}

		#endregion Add

		#region Find
		/// <summary>
		/// Lazy: nothing runs until the result is enumerated. Any-object children are always
		/// yielded; the others must match the name under invariant culture, optionally ignoring
		/// case.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<SearchTreeNode> Find(string name, bool ignoreCase)
		{
			if (!HasChildren)
				yield break;
			StringComparison comp = ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture;
			foreach (SearchTreeNode child in childList)
			{
				if (!child.isAnyObjectOfType && !string.Equals(child.Name, name, comp))
					continue;
				yield return child;
			}
		}

		#endregion Find

		#region intefaces
		/// <summary>
		/// OR'd together by MergeNodes and SplitNodes and copied unchanged by CopyNodeIntersected.
		/// </summary>
		public DeclarationRepository.ScriptScopeType ScopeTypeFilter { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		/// <summary>
		/// Writing through the interface changes the filter that later Add calls match and merge
		/// on.
		/// </summary>
		BitSet IDeclarationSearchCriteria.TypeFilter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (BitSet)typeFilter; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { typeFilter = (DbObjectType)value; }
		}

		/// <summary>
		/// The copy is shallow: it shares the same child list object, its children still point to
		/// the original as parent, and the copy is not in its parent's child list.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object Clone()
		{
			SearchTreeNode node = new SearchTreeNode(name, typeFilter, isFunction,
					isTypeMembers, performAction, isLocalOwner, membersFilter, isAnyObjectOfType)
			{
				childList = childList,
				ScopeTypeFilter = ScopeTypeFilter,
				parent = parent
			};

			return node;
		}
		#endregion intefaces
	}

	/// <summary>
	/// Records one open call: the identifier state saved when the call opened, its parenthesis
	/// tokens and the current argument position.
	/// </summary>
	public class CallStackItem
	{
		IdentifiersStackState identifierState;
		/// <summary>
		/// Starts at 0 and is raised by each comma at or after the comma's end while this entry is
		/// on top.
		/// </summary>
		int parameterIndex;
		IToken endToken;
		IToken startToken;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CallStackItem(IdentifiersStackState identifierState)
		{
			this.identifierState = identifierState;
		}

		public IToken EndToken
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return endToken;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				endToken = value;
			}
		}

		public int ParameterIndex
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return parameterIndex;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				parameterIndex = value;
			}
		}

		public IToken StartToken
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return startToken;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				startToken = value;
			}
		}

		public IdentifiersStackState IdentifierState
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return identifierState;
			}
		}
	}

	public class CallStackState : IContextDetectorState
	{
		/// <summary>
		/// Raw token type numbers; Update unwinds the whole stack when either one is seen.
		/// </summary>
		const int GridTerminateTokenType = 22;
		const int GridTerminate2TokenType = 23;

		protected SqlSyntaxSchema syntaxSchema;
		/// <summary>
		/// The identifier state currently being fed. PushCall saves it into the new entry and
		/// starts a fresh one, and PopCall restores the saved state.
		/// </summary>
		IdentifiersStackState lastIdentifierState;
		/// <summary>
		/// May hold null entries for parentheses that had no usable identifier before them, so
		/// nesting depth still matches.
		/// </summary>
		List<CallStackItem> stack = new List<CallStackItem>();
		IToken lastStateLastToken;
		/// <summary>
		/// -1 until CheckGridLevel records a depth; it is written only while still negative, so it
		/// is set at most once.
		/// </summary>
		int gridLevel = -1;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CallStackState(SqlSyntaxSchema syntaxSchema)
		{
			this.syntaxSchema = syntaxSchema;
			lastIdentifierState = new IdentifiersStackState(syntaxSchema, CreateStackItem);
		}

		public CallStackItem Peek
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				int i = GetTopIndex();
				return i >= 0 ? stack[i] : null;
			}
		}

		/// <summary>
		/// Returns false to signal a stop: a close parenthesis whose pop reached the stop level, a
		/// terminator not placed after the token, an empty stack at the cursor, or EOF. A close
		/// parenthesis otherwise skips the identifier update, so the restored state does not take
		/// the parenthesis itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Update(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema)
		{
			bool isToUpdateIdentifiers = false;
			if (syntaxSchema.IsOpenParenthesis(currentToken.Type))
				PushCall(currentToken, currentPlace);
			else if (syntaxSchema.IsCloseParenthesis(currentToken.Type) && PopCall(currentToken, currentPlace))
				return false;
			else if (syntaxSchema.IsCloseParenthesis(currentToken.Type))
				isToUpdateIdentifiers = true;
			else if (syntaxSchema.IsComma(currentToken.Type))
				IncrementParameterIndex(currentPlace);
			else if (currentToken.Type == GridTerminateTokenType || currentToken.Type == GridTerminate2TokenType)
			{
				UnwindStack(currentToken, currentPlace);
				if (currentPlace != RelativePosition.AfterToken)
					return false;
			}

			// True only when no real entry is open at the cursor; the stop applies only if
			// identifiers were read since the last pop.
			if (CheckGridLevel(currentToken, currentPlace) && lastStateLastToken != lastIdentifierState.LastState.LastToken)
				return false;

			if (currentToken.IsEof)
			{
				UnwindStack(currentToken, currentPlace);
				return false;
			}
			if (!isToUpdateIdentifiers)
				lastIdentifierState.Update(currentToken, RelativePosition.AfterToken, schema);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
		{
		}

		/// <summary>
		/// Skips null placeholders from the top; for example, [item, null] gives 0 and [null] gives
		/// -1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		int GetTopIndex()
		{
			int index = stack.Count;
			do
			{
				index--;
			} while (index >= 0 && stack[index] == null);
			return index;
		}

		protected virtual ComplexIdentifierState CreateStackItem()
		{
			return new ComplexIdentifierState(syntaxSchema);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IsAtOrAfterTokenEnd(RelativePosition place)
		{
			return place == RelativePosition.OnTokenEnd ||
				place == RelativePosition.AfterToken;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IsWithinToken(RelativePosition place)
		{
			return place == RelativePosition.OnTokenStart ||
				place == RelativePosition.OnToken ||
				place == RelativePosition.OnTokenEnd ||
				place == RelativePosition.BeforeToken;
		}

		/// <summary>
		/// Stores the end token on the top entry. It pops when the token is not EOF and the place
		/// is at or after its end (&amp;&amp; binds tighter than ||), or when a grid level is set
		/// and the top is above it. It returns true when the popped depth equals the grid level or,
		/// with no grid level yet, for the place's zero value or OnTokenStart.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool PopCall(IToken token, RelativePosition place)
		{
			if (stack.Count == 0)
				return false;
			int topIndex = stack.Count - 1;
			CallStackItem top = stack[topIndex];
			if (top != null)
				top.EndToken = token;

			if (token.Type != Antlr.Runtime.Token.EOF && IsAtOrAfterTokenEnd(place) || topIndex > gridLevel && gridLevel != -1)
			{
				// pop done: stack must exist
				if (top != null)
				{
					lastIdentifierState = top.IdentifierState;
					lastStateLastToken = lastIdentifierState.LastState.LastToken;
				}
				stack.RemoveAt(topIndex);
				return (topIndex == gridLevel || (gridLevel < 0) && ((int)place == 0 || place == RelativePosition.OnTokenStart));
			}
			return topIndex == gridLevel || (gridLevel < 0 && ((int)place == 0 || place == RelativePosition.OnTokenStart));
		}

		/// <summary>
		/// Pops until a PopCall reports the stop level or the stack is empty; the Count test runs
		/// before each PopCall.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void UnwindStack(IToken token, RelativePosition place)
		{
			// go through all subgrids of current grid; to avoid ArgumentOutOfRangeException use this construction
			do
			{
			} while (stack.Count > 0 && !PopCall(token, place));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IncrementParameterIndex(RelativePosition place)
		{
			if (stack.Count != 0 && IsAtOrAfterTokenEnd(place))
			{
				CallStackItem item = stack[stack.Count - 1];
				if (item != null)
					item.ParameterIndex++;
			}
		}

		/// <summary>
		/// When the identifier before this parenthesis has already been used by an earlier pop,
		/// nothing is pushed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void PushCall(IToken token, RelativePosition place)
		{
			if (lastStateLastToken == null || lastStateLastToken != lastIdentifierState.LastState.LastToken)
			{
				// A new entry is made only if tokens were collected and HasNoMemberAccess holds;
				// otherwise a null placeholder is pushed.
				CallStackItem item = lastIdentifierState.LastState.Tokens.Count > 0 &&
					lastIdentifierState.LastState.HasNoMemberAccess() ?
					new CallStackItem(lastIdentifierState) :
					null;

				if (item != null)
				{
					item.StartToken = token;
					lastIdentifierState = new IdentifiersStackState(syntaxSchema,
						CreateStackItem);
				}

				stack.Add(item);
			}
		}

		/// <summary>
		/// Only when no level has been recorded yet and the token is EOF or the place is within the
		/// token, it records the top real entry's index. It returns true only when there is no such
		/// entry.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool CheckGridLevel(IToken token, RelativePosition place)
		{
			if (gridLevel < 0)
			{
				if (token.Type == Antlr.Runtime.Token.EOF || IsWithinToken(place))
				{
					int topIndex = GetTopIndex();
					if (topIndex < 0)
						return true;
					gridLevel = topIndex;
				}
			}

			return false;
		}
	}
}
