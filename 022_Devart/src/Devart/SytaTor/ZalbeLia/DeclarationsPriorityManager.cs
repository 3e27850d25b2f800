/*
 * Ranks declaration kinds for a code context so that completion candidates can be sorted. Each
 * ranking is an ordered list of kinds, turned into a table where a kind's priority is its index,
 * so earlier entries sort first. The constructor builds one general table and a set of per-context
 * tables, and several contexts share one table instance. GetPrioritiesDictionary picks the
 * context's table or falls back to the general one. GetComparer wraps that table in a
 * PriorityComparer, which orders two kinds by the difference of their ranks.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	public class DeclarationsPriorityManager : IDeclarationsPriorityManager
	{
		/// <summary>
		/// Never set in this class, so it stays false unless a derived class assigns it.
		/// GetComparer copies its current value into each comparer, so a later change does not
		/// affect comparers already handed out.
		/// </summary>
		protected bool areDataTypesEqual;

		/// <summary>
		/// The empty dictionary from this initializer is replaced in the constructor by the table
		/// from GetGeneralPriorities. That table is the fallback for every context without its own
		/// entry.
		/// </summary>
		private readonly Dictionary<BitSet, int> genericPriorities = new Dictionary<BitSet, int>();

		/// <summary>
		/// Several keys can hold the same table instance; select, query expression and query term
		/// share one. Changing that table changes it for every key that shares it, and contexts
		/// absent here use the general table.
		/// </summary>
		protected Dictionary<CodeContexts, Dictionary<BitSet, int>> contextPriorities =
			new Dictionary<CodeContexts, Dictionary<BitSet, int>>();

		public DeclarationsPriorityManager()
		{
			this.genericPriorities = this.GetGeneralPriorities();
			// GetSelectStatementPriorities is virtual and called from the constructor, so an
			// override runs before a derived class's constructor body and cannot rely on fields
			// that body sets.
			Dictionary<BitSet, int> prioritiesFromList = GetPrioritiesFromList(GetSelectStatementPriorities());
			this.contextPriorities[CodeContexts.SelectStatement] = prioritiesFromList;
			this.contextPriorities[CodeContexts.QueryExpression] = prioritiesFromList;
			this.contextPriorities[CodeContexts.QueryTerm] = prioritiesFromList;
			// Insert and merge share the table built from UpdateStatementPriorities.
			Dictionary<BitSet, int> dictionary = this.UpdateStatementPriorities();
			this.contextPriorities[CodeContexts.InsertStatement] = dictionary;
			this.contextPriorities[CodeContexts.MergeStatement] = dictionary;
			// The update context takes the list from DeleteStatementPriorities, the delete context
			// the one from WhereClausesPriorities, and the where context the one from
			// GetWherePriorities; edit those lists to change the ranking in these contexts.
			this.contextPriorities[CodeContexts.UpdateStatement] = this.DeleteStatementPriorities();
			this.contextPriorities[CodeContexts.DeleteStatement] = this.WhereClausesPriorities();
			this.contextPriorities[CodeContexts.WhereClause] = this.GetWherePriorities();
			// Cursor declarations and procedure parameters share one table that ranks only data
			// types, schema and database, so every other kind gets int.MaxValue there.
			Dictionary<BitSet, int> dictionary2 = this.CursorDeclarePriorites();
			this.contextPriorities[CodeContexts.SelectCursor] = dictionary2;
			this.contextPriorities[CodeContexts.ProcedureParameter] = dictionary2;
		}

		/// <summary>
		/// UserDataType gets rank 0 and Database gets rank 6.
		/// </summary>
		private Dictionary<BitSet, int> CursorDeclarePriorites()
		{
			List<BitSet> list = new List<BitSet>
			{
				DeclarationType.UserDataType,
				DeclarationType.UserTableType,
				DeclarationType.ClrDataType,
				DeclarationType.SystemDataType,
				DeclarationType.Sql92DataType,
				DeclarationType.Schema,
				DeclarationType.Database
			};
			return this.GetPrioritiesFromList(list);
		}

		/// <summary>
		/// Fallback ranking for any context not in contextPriorities; for example, Variable gets 3
		/// and Table gets 20, so a variable sorts ahead of a table.
		/// </summary>
		protected Dictionary<BitSet, int> GetGeneralPriorities()
		{
			List<BitSet> list = new List<BitSet>
			{
				DeclarationType.NamedNotation,
				DeclarationType.JoinCondition,
				DeclarationType.JoinClause,
				DeclarationType.Variable,
				DeclarationType.Constant,
				DeclarationType.Parameter,
				DeclarationType.CteTable,
				DeclarationType.ColumnAlias,
				DeclarationType.Alias,
				DeclarationType.DmlAlias,
				DeclarationType.ColumnPrefix,
				DeclarationType.Column,
				DeclarationType.ColumnKeyword,
				DeclarationType.Cursor,
				DeclarationType.CursorVariable,
				DeclarationType.CursorParameter,
				DeclarationType.ForeignKey,
				DeclarationType.Index,
				DeclarationType.Statistic,
				DeclarationType.TableVariable,
				DeclarationType.Table,
				DeclarationType.MaterializedView,
				DeclarationType.View,
				DeclarationType.Function,
				DeclarationType.Package,
				DeclarationType.Procedure,
				DeclarationType.TableValuedFunction,
				DeclarationType.Trigger,
				DeclarationType.XmlSchemaCollection,
				DeclarationType.Queue,
				DeclarationType.UserDataType,
				DeclarationType.UserTableType,
				DeclarationType.ObjectType,
				DeclarationType.CollectionType,
				DeclarationType.ClrDataType,
				DeclarationType.Event,
				DeclarationType.Rule,
				DeclarationType.User,
				DeclarationType.Role,
				DeclarationType.ApplicationRole,
				DeclarationType.FulltextStoplist,
				DeclarationType.Default,
				DeclarationType.Assembly,
				DeclarationType.ClrClass,
				DeclarationType.ClrMethod,
				DeclarationType.Sequence,
				DeclarationType.Synonym,
				DeclarationType.MappedStoredRoutine,
				DeclarationType.Cluster,
				DeclarationType.Schema,
				DeclarationType.Database,
				DeclarationType.Charset,
				DeclarationType.LinkedServer,
				DeclarationType.Server,
				DeclarationType.BuiltInFunction,
				DeclarationType.SystemDataType,
				DeclarationType.Sql92DataType,
				DeclarationType.BuiltInTableFunction,
				DeclarationType.SystemVariablesModifier,
				DeclarationType.SystemVariable,
				DeclarationType.MacrosVariable
			};
			return this.GetPrioritiesFromList(list);
		}

		/// <summary>
		/// Virtual so a derived manager can supply its own select ordering; the constructor turns
		/// the returned list into the table for select statements, query expressions and query
		/// terms. Unlike the general list, it has UnnamedQuery at index 10 where the general list
		/// has ColumnPrefix.
		/// </summary>
		protected virtual List<BitSet> GetSelectStatementPriorities()
		{
			return new List<BitSet>
			{
				DeclarationType.NamedNotation,
				DeclarationType.JoinCondition,
				DeclarationType.JoinClause,
				DeclarationType.Variable,
				DeclarationType.Constant,
				DeclarationType.Parameter,
				DeclarationType.CteTable,
				DeclarationType.ColumnAlias,
				DeclarationType.Alias,
				DeclarationType.DmlAlias,
				DeclarationType.UnnamedQuery,
				DeclarationType.Column,
				DeclarationType.ColumnKeyword,
				DeclarationType.Cursor,
				DeclarationType.CursorVariable,
				DeclarationType.CursorParameter,
				DeclarationType.TableVariable,
				DeclarationType.Table,
				DeclarationType.View,
				DeclarationType.MaterializedView,
				DeclarationType.TableValuedFunction,
				DeclarationType.Procedure,
				DeclarationType.Function,
				DeclarationType.Package,
				DeclarationType.ClrDataType,
				DeclarationType.ObjectType,
				DeclarationType.CollectionType,
				DeclarationType.Sequence,
				DeclarationType.Synonym,
				DeclarationType.MappedStoredRoutine,
				DeclarationType.Schema,
				DeclarationType.Database,
				DeclarationType.LinkedServer,
				DeclarationType.Server,
				DeclarationType.BuiltInFunction,
				DeclarationType.BuiltInTableFunction,
				DeclarationType.SystemDataType,
				DeclarationType.SystemVariablesModifier,
				DeclarationType.SystemVariable,
				DeclarationType.MacrosVariable
			};
		}

		private Dictionary<BitSet, int> DeleteStatementPriorities()
		{
			List<BitSet> list = new List<BitSet>
			{
				DeclarationType.NamedNotation,
				DeclarationType.Variable,
				DeclarationType.Constant,
				DeclarationType.Parameter,
				DeclarationType.Column,
				DeclarationType.Cursor,
				DeclarationType.CursorVariable,
				DeclarationType.CursorParameter,
				DeclarationType.DmlAlias,
				DeclarationType.Table,
				DeclarationType.View,
				DeclarationType.Function,
				DeclarationType.TableValuedFunction,
				DeclarationType.Package,
				DeclarationType.ObjectType,
				DeclarationType.UserDataType,
				DeclarationType.CollectionType,
				DeclarationType.ClrDataType,
				DeclarationType.Sequence,
				DeclarationType.Synonym,
				DeclarationType.Schema,
				DeclarationType.Database,
				DeclarationType.BuiltInFunction,
				DeclarationType.SystemDataType,
				DeclarationType.SystemVariablesModifier,
				DeclarationType.SystemVariable,
				DeclarationType.MacrosVariable
			};
			return this.GetPrioritiesFromList(list);
		}

		private Dictionary<BitSet, int> WhereClausesPriorities()
		{
			List<BitSet> list = new List<BitSet>
			{
				DeclarationType.NamedNotation,
				DeclarationType.Variable,
				DeclarationType.TableVariable,
				DeclarationType.Parameter,
				DeclarationType.Alias,
				DeclarationType.DmlAlias,
				DeclarationType.Column,
				DeclarationType.Table,
				DeclarationType.CteTable,
				DeclarationType.View,
				DeclarationType.Function,
				DeclarationType.BuiltInFunction,
				DeclarationType.SystemDataType,
				DeclarationType.Synonym,
				DeclarationType.Schema,
				DeclarationType.Database,
				DeclarationType.LinkedServer,
				DeclarationType.Server
			};
			return this.GetPrioritiesFromList(list);
		}

		private Dictionary<BitSet, int> UpdateStatementPriorities()
		{
			List<BitSet> list = new List<BitSet>
			{
				DeclarationType.Column,
				DeclarationType.ColumnKeyword,
				DeclarationType.CteTable,
				DeclarationType.TableVariable,
				DeclarationType.Table,
				DeclarationType.View,
				DeclarationType.TableValuedFunction,
				DeclarationType.Synonym,
				DeclarationType.ColumnPrefix,
				DeclarationType.Parameter,
				DeclarationType.Variable,
				DeclarationType.SystemVariablesModifier,
				DeclarationType.SystemVariable,
				DeclarationType.Schema,
				DeclarationType.Database,
				DeclarationType.LinkedServer,
				DeclarationType.Server
			};
			return this.GetPrioritiesFromList(list);
		}

		/// <summary>
		/// Lists only table-like sources, Variable, Alias and the schema, database and server
		/// qualifiers, so a kind such as Column ranks int.MaxValue with this table.
		/// </summary>
		private Dictionary<BitSet, int> GetWherePriorities()
		{
			List<BitSet> list = new List<BitSet>
			{
				DeclarationType.CteTable,
				DeclarationType.Alias,
				DeclarationType.TableVariable,
				DeclarationType.Table,
				DeclarationType.View,
				DeclarationType.TableValuedFunction,
				DeclarationType.Synonym,
				DeclarationType.Variable,
				DeclarationType.Schema,
				DeclarationType.Database,
				DeclarationType.LinkedServer,
				DeclarationType.Server
			};
			return this.GetPrioritiesFromList(list);
		}

		/// <summary>
		/// Each kind's priority is its position: for a list [NamedNotation, Variable, Column] the
		/// table is NamedNotation→0, Variable→1, Column→2. An empty list gives an empty table, in
		/// which every kind ranks int.MaxValue.
		/// </summary>
		protected Dictionary<BitSet, int> GetPrioritiesFromList(List<BitSet> list)
		{
			var dictionary = new Dictionary<BitSet, int>(list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				// The indexer overwrites, so a kind listed twice keeps its later index.
				dictionary[list[i]] = i;
			}
			return dictionary;
		}

		public IDictionary<BitSet, int> GetPrioritiesDictionary(CodeContexts contextId)
		{
			Dictionary<BitSet, int> result;
			// Returns the stored table itself, not a copy, so a caller that writes to it changes
			// the ranking for every context sharing that table.
			if (!this.contextPriorities.TryGetValue(contextId, out result))
			{
				return this.genericPriorities;
			}
			return result;
		}

		public IComparer<BitSet> GetComparer(CodeContexts contextId)
		{
			// Each call creates a new comparer over the chosen table with the current
			// areDataTypesEqual value.
			return new PriorityComparer(GetPrioritiesDictionary(contextId)) {
				AreDataTypesEqual = this.areDataTypesEqual
			};
		}

		/// <summary>
		/// Sorts declaration kinds by rank, lowest first; kinds missing from the table all share
		/// int.MaxValue and compare equal to each other.
		/// </summary>
		protected class PriorityComparer : IComparer<BitSet>
		{
			private readonly IDictionary<BitSet, int> priorities;

			private bool areDataTypesEqual;

			public bool AreDataTypesEqual
			{
				get
				{
					return this.areDataTypesEqual;
				}
				set
				{
					this.areDataTypesEqual = value;
				}
			}

			public PriorityComparer(IDictionary<BitSet, int> priorities)
			{
				this.priorities = priorities;
			}

			private int GetPriority(BitSet decl)
			{
				// When set, any kind in the UserDataTypes group is ranked as UserDataType and any
				// in SystemDataTypes as SystemDataType, so related data types sort together. With
				// the cursor table, for example, every kind in the user data type group gets rank
				// 0.
				if (this.AreDataTypesEqual)
				{
					if (DeclarationType.UserDataTypes.Contains(decl))
					{
						decl = DeclarationType.UserDataType;
					}
					else if (DeclarationType.SystemDataTypes.Contains(decl))
					{
						decl = DeclarationType.SystemDataType;
					}
				}
				int value;
				// Kinds absent from the table rank int.MaxValue, after every listed kind.
				if (!this.priorities.TryGetValue(decl, out value))
				{
					return int.MaxValue;
				}
				return value;
			}

			public int Compare(BitSet x, BitSet y)
			{
				// Ranks lie between 0 and int.MaxValue, so the difference cannot overflow. In the
				// general table, Variable (3) against Table (20) gives -17, which puts the
				// variable first; a listed kind against an unlisted one gives its rank minus
				// int.MaxValue, which is still negative.
				return this.GetPriority(x) - this.GetPriority(y);
			}
		}
	}
}
