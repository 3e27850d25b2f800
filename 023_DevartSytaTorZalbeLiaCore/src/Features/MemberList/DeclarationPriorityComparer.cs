/*
 * Orders declarations for a member list. Types are compared first through the injected type
 * comparer after some types are remapped; ties go to the higher Priority, then, for types outside
 * the column-like set, to local owner level for table sources and to a case-insensitive name, and
 * finally, when grouping is on, to the owner level of table parents. The three flags are fixed in
 * the constructor and each is false when local owners are null or empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Antlr.Runtime;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;

using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.SytaTor.Utils;
using Devart.Shell.Common;
using BitSet = Devart.Shell.Common.BitSet;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
	public class DeclarationPriorityComparer : IComparer<IDeclaration>
	{
		private static readonly BitSet tablesBitset = CodeContext.TypesTree.TableSourceTypes
		                                              | DeclarationType.TableSourceReferences;

		/// <summary>
		/// Declarations whose type falls in this set are never compared by name in Compare.
		/// </summary>
		private static readonly BitSet columnsBitSet = DeclarationType.Column
		                                               | DeclarationType.ColumnKeyword
		                                               | DeclarationType.JoinCondition
		                                               | DeclarationType.ColumnAlias
		                                               | DeclarationType.Parameter;

		private readonly IComparer<BitSet> typesComparer;
		private readonly LocalOwners localOwners;
		private readonly bool isPriorOwnerCheck;
		private readonly bool isGroupByOwner;
		private readonly bool isLocalOwnerStructure;

		public DeclarationPriorityComparer(IComparer<BitSet> typesComparer, ISyntaxContext syntaxContext,
			ICodeContext codeContext, LocalOwners localOwners, bool canCompareByOwnerLevel = false)
		{
			this.typesComparer = typesComparer ?? throw new ArgumentException("typesComparer");
			this.localOwners = localOwners;
			if ((syntaxContext != null) && (codeContext != null) && (localOwners != null))
			{
				// Synonym dereferencing applies only when nothing has been typed as search
				// criteria and either the column check or the grouping flag is set.
				isPriorOwnerCheck = (syntaxContext.SearchCriteria.Count == 0)
				                    && !localOwners.IsEmpty
				                    && (codeContext.GetFlag("AllowCheckColumns")
				                        || codeContext.GetFlag("GroupColumnsByTables")
					);
			}
			// Grouping by owner level happens only when the caller opts in.
			isGroupByOwner = canCompareByOwnerLevel && (localOwners != null) && !localOwners.IsEmpty;
			isLocalOwnerStructure = (localOwners != null)
			                        && !localOwners.IsEmpty
			                        && (syntaxContext != null) && (codeContext != null)
			                        && (syntaxContext.SearchCriteria.Count == 0)
			                        && (codeContext.LocalOwnersMask != DeclarationType.None);
		}

		/// <summary>
		/// Maps a declaration to the type used for ranking. A synonym at owner level 0 that points
		/// to a table source takes that source's type so it ranks with tables; every other synonym
		/// keeps its own type.
		/// </summary>
		protected virtual BitSet GetDeclarationType(IDeclaration declaration)
		{
			BitSet type = declaration.Type;
			if (type == DeclarationType.Synonym)
			{
				if (isPriorOwnerCheck && localOwners.GetOwnerLevel(declaration) == 0)
				{
					BitSet dereferencedType = declaration.GetReference().Type;
					if ((dereferencedType & CodeContext.TypesTree.TableSourceTypes) != DeclarationType.None)
					{
						type = dereferencedType;
					}
				}
				else
				{
					return type;
				}
			}
			else if (type == DeclarationType.ColumnKeyword)
			{
				// Column keywords rank as plain columns.
				type = DeclarationType.Column;
			}
			else if (type == DeclarationType.Variable)
			{
				// Table-source variables rank as table variables, unless their data type is a row
				// type, which keeps them as plain variables.
				if (CodeContext.TypesTree.IsTableSource(declaration))
				{
					{
						if (declaration is ITypedDeclaration typed)
						{
							if (typed.DataTypeInfo is DataTypeInfo tableTypeInfo
							    && tableTypeInfo.IsRowType)
							{
								return type;
							}
						}
					}
					type = DeclarationType.TableVariable;
				}
			}

			return type;
		}

		private int CompareTypes(IDeclaration x, IDeclaration y)
		{
			BitSet xType = GetDeclarationType(x);
			BitSet yType = GetDeclarationType(y);

			return typesComparer.Compare(xType, yType);
		}

		private int SortString(string s1, string s2, bool ignoreCase)
		{
			CompareOptions options = CompareOptions.StringSort;
			if (ignoreCase)
			{
				options |= CompareOptions.IgnoreCase;
			}
			return string.Compare(s1, s2, CultureInfo.InvariantCulture, options);
		}

		/// <summary>
		/// If the StringSort comparison throws MissingMethodException, the exception is traced and
		/// an invariant-culture comparison without that option is used instead.
		/// </summary>
		private int CompareString(string x, string y, bool ignoreCase)
		{
			try
			{
				return SortString(x, y, ignoreCase);
			}
			catch (MissingMethodException e)
			{
				Tracer.WriteException(e);
				return string.Compare(x, y, ignoreCase, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// A negative level is raised to int.MaxValue so it sorts after every non-negative level.
		/// Example: levels 0 and -1 give 0 - int.MaxValue, a negative result, so the level-0
		/// declaration comes first; two negative levels compare equal. Both operands are then
		/// non-negative, so the subtraction cannot overflow.
		/// </summary>
		private int CompareByOwnerLevel(IDeclaration x, IDeclaration y)
		{
			int xLevel = localOwners.GetOwnerLevel(x);
			int yLevel = localOwners.GetOwnerLevel(y);
			if (xLevel < 0)
			{
				xLevel = int.MaxValue;
			}
			if (yLevel < 0)
			{
				yLevel = int.MaxValue;
			}
			return xLevel - yLevel;
		}

		public int Compare(IDeclaration x, IDeclaration y)
		{
			if (x == y)
			{
				return 0;
			}
			int result = CompareTypes(x, y);
			if (result == 0)
			{
				// Higher priority sorts first.
				int priorityDiff = y.Priority.CompareTo(x.Priority);
				if (priorityDiff == 0)
				{
					if ((x.Type & columnsBitSet) == BitSet.Empty)
					{
						// Owner level is consulted only when either side ranks as a table source,
						// and the name decides only when the levels are equal.
						if (isLocalOwnerStructure && ((GetDeclarationType(x) | GetDeclarationType(y)) & tablesBitset) != BitSet.Empty)
						{
							result = CompareByOwnerLevel(x, y);
						}
						if (result == 0)
						{
							result = CompareString(x.Name, y.Name, true);
						}
					}

					// Parent owner level breaks remaining ties when grouping is on, both parents
					// exist and x's parent is a table source.
					if ((result == 0) && isGroupByOwner && (x.Parent != null) && (y.Parent != null)
					    && ((x.Parent.Type & tablesBitset) != BitSet.Empty))
					{
						result = CompareByOwnerLevel(x.Parent, y.Parent);
					}
				}
				else
				{
					result = priorityDiff;
				}
			}
			return result;
		}
	}
}
