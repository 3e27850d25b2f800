/*
 * Orders declarations for a completion list. It first compares an effective type through the
 * injected type comparer, then Priority with higher values first. For declarations that are not
 * column-like it continues with local owner level for table sources, and finally with name. The
 * effective type folds ColumnKeyword into Column and table-source variables into TableVariable. In
 * a member-list context it also folds level-0 synonyms into their referenced table-source type.
 * The constructor sets the two flags that enable the synonym folding and the level step.
 */
using System.Collections.Generic;
using System.Globalization;

using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represent the comparer of declarations by their types and priorities.
	/// </summary>
	public class DeclarationPriorityComparer : IComparer<IDeclaration>
	{
		#region Private fields

		private IComparer<BitSet> typesComparer;
		private LocalOwners localOwners;

		private bool ignoreCase;
		private bool syntaxContextIsMemberList;
		private bool checkLevelMask;

		/// <summary>
		/// Column-like types: when either side has one, a tie in type is settled by priority alone
		/// and never by level or name.
		/// </summary>
		private static readonly BitSet columnDeclaration =
			DeclarationType.Column |
			DeclarationType.ColumnKeyword |
			DeclarationType.JoinCondition |
			DeclarationType.ColumnAlias |
			DeclarationType.Parameter;
		/// <summary>
		/// Types for which the owner level step can apply.
		/// </summary>
		private static readonly BitSet locationDeclarations =
			DeclarationType.TableSource |
			DeclarationType.TableSourceReferences;
		
		#endregion

		#region .ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="DeclarationPriorityComparer"/> class.
		/// </summary>
		/// <param name="typesComparer">The comparer of declaration types.</param>
		/// <param name="ignoreCase">Indicates whether comparison must ignore case.</param>
		/// <param name="syntaxContext">The syntax context.</param>
		/// <param name="codeContext">The code context.</param>
		/// <param name="localOwners">The local owners.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public DeclarationPriorityComparer(IComparer<BitSet> typesComparer, bool ignoreCase, ISyntaxContext syntaxContext, ICodeContext codeContext, LocalOwners localOwners)
		{
			if (typesComparer == null)
			{
				throw new System.ArgumentException("typesComparer");
			}
			this.typesComparer = typesComparer;
			this.localOwners = localOwners;
			this.ignoreCase = ignoreCase;
			
			// True only with no search criteria, a non-empty localOwners and either column flag
			// set; it stays false when any argument is null.
			if (syntaxContext != null && codeContext != null && localOwners != null)
			{
				this.syntaxContextIsMemberList = syntaxContext.SearchCriteria.Count == 0
                    && localOwners.IsEmpty == false
					&& (codeContext.GetFlag("AllowCheckColumns") || codeContext.GetFlag("GroupColumnsByTables"));
			}

			// Same preconditions as above, but requires a non-None LocalOwnersMask instead of the
			// column flags.
			this.checkLevelMask = localOwners != null && syntaxContext != null && codeContext != null
                && localOwners.IsEmpty == false
				&& syntaxContext.SearchCriteria.Count == 0
				&& codeContext.LocalOwnersMask != DeclarationType.None;
		}
		#endregion

		#region Private
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private BitSet GetEffectiveType(IDeclaration declaration)
		{
			BitSet type = declaration.Type;
			if (type == DeclarationType.Synonym)
			{
				if (syntaxContextIsMemberList && (localOwners.GetOwnerLevel(declaration) == 0))
				{
					BitSet referenceType = declaration.GetReference().Type;
					if ((referenceType & DeclarationType.TableSource) != DeclarationType.None)
					{
						type = referenceType;
					}
				}
				else 
				{
					return type;
				}
			}
			else if (type == DeclarationType.ColumnKeyword)
			{
				type = DeclarationType.Column;
			}
			else if (type == DeclarationType.Variable && declaration.IsTableSource())
			{
				return DeclarationType.TableVariable;
			}
			return type;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int TypeCompare(IDeclaration x, IDeclaration y)
		{
			BitSet tx = GetEffectiveType(x);
			BitSet ty = GetEffectiveType(y);

			return typesComparer.Compare(tx, ty);
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int RealStringCompare(string x, string y, bool ignoreCase)
		{
			CompareOptions options = CompareOptions.StringSort;
			if (ignoreCase)
			{
				options |= CompareOptions.IgnoreCase;
			}
			return string.Compare(x, y, CultureInfo.InvariantCulture, options);
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int ThreadStringCompare(string x, string y, bool ignoreCase)
		{
			try
			{
				return RealStringCompare(x, y, ignoreCase);
			}
			catch (System.MissingMethodException exception)
			{
                Tracer.WriteException(exception);
				return string.Compare(x, y, ignoreCase, CultureInfo.InvariantCulture);
			}
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int CheckLevelCompare(IDeclaration x, IDeclaration y)
		{
			int levelX = localOwners.GetOwnerLevel(x);
			int levelY = localOwners.GetOwnerLevel(y);

			if (levelX < 0)
				levelX = int.MaxValue;

			if (levelY < 0)
				levelY = int.MaxValue;

			return levelX - levelY;
		}

		#endregion

		#region IComparer<IDeclaration> Members
		/// <summary>
		/// Compares the specified x.
		/// </summary>
		/// <param name="x">The x.</param>
		/// <param name="y">The y.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Compare(IDeclaration x, IDeclaration y)
		{
			// Same reference is equal without consulting types or names.
			if (x == y)
			{
				return 0;
			}

			int result = TypeCompare(x, y);
			if (result == 0)
			{
				// y minus x puts higher Priority first: priorities 5 for x and 3 for y give -2, so
				// x sorts before y.
				int priorityResult = (int)y.Priority - (int)x.Priority;
				// The effective types of both sides are checked together, so the result does not
				// depend on argument order.
				BitSet pairType = GetEffectiveType(x) | GetEffectiveType(y);
				if (priorityResult == 0 && (pairType & columnDeclaration) == BitSet.Zero)
				{
					// The level step runs only when checkLevelMask is set and either side is a
					// table source; a level tie falls through to the name compare.
					if (checkLevelMask && (pairType & locationDeclarations) != BitSet.Zero)
					{
						result = CheckLevelCompare(x, y);
					}

					if (result == 0)
					{
						result = ThreadStringCompare(x.Name, y.Name, ignoreCase);
					}
				}
				else
				{
					// Reached when priorities differ or either side is column-like; an
					// equal-priority column-like pair stays at 0.
					result = priorityResult;
				}
			}
			return result;
		}

		#endregion
	}
}
