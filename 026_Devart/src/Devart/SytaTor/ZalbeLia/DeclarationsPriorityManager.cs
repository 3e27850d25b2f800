/*
 * Ranks kinds of SQL declarations for completion lists, with one ranking for each parser context
 * name and a fallback ranking for names that have none. Each ranking is built from an ordered
 * list, where an earlier position means a lower number and a higher place. The constructor fills
 * every table once, and GetComparer then wraps the table for a context in a comparer so callers
 * can sort declaration kinds by it. Subclasses can replace the select ranking or add entries to
 * contextPriorities.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
	public class DeclarationsPriorityManager : IDeclarationsPriorityManager
	{
		/// <summary>
		/// This initial empty dictionary is replaced in the constructor by the full fallback
		/// ranking, which is used for any context not keyed in contextPriorities.
		/// </summary>
		Dictionary<BitSet, int> defaultPriorities = new Dictionary<BitSet, int>();
		/// <summary>
		/// Keys are context names matched exactly, with case counting, by Dictionary's default
		/// string comparer. Several keys can point to the same dictionary instance.
		/// </summary>
		protected Dictionary<string, Dictionary<BitSet, int>> contextPriorities =
				new Dictionary<string, Dictionary<BitSet, int>>();

		public DeclarationsPriorityManager()
		{
			defaultPriorities = InitializeDefaultPrioritySet();
			// GetSelectStatementPriorities is virtual and is called from this base constructor, so
			// an override runs before the subclass constructor body and must not depend on fields
			// that body sets.
			var priorities = GetSelectStatementPriorities();
			// Column, SelectList and SelectListExpression all share this one dictionary object, so
			// an edit made through any of these keys shows up under the others too.
			contextPriorities["Column"] = priorities;
			contextPriorities["SelectList"] = priorities;
			contextPriorities["SelectListExpression"] = priorities;
			// DmlColumn and InsertComplexStatement share this table, which puts Column first and
			// LinkedServer last at index 15.
			priorities = InitializeInsertValuesPriorities();
			contextPriorities["DmlColumn"] = priorities;
			contextPriorities["InsertComplexStatement"] = priorities;
			contextPriorities["SetVariableValue"] = InitializeSetVariablePriorities();
			contextPriorities["SetValue"] = InitializeSetValuePriorities();
			contextPriorities["DmlTargetUpdate"] = InitializeSetTargetPriorities();
			// The five type-related contexts share one table. For example, UserDataType gets 0,
			// Database gets 6, and any kind left out, such as Column, sorts after all of them.
			priorities = InitializeDateTypePriorities();
			contextPriorities["TableDataType"] = priorities;
			contextPriorities["DataType"] = priorities;
			contextPriorities["TableParameterType"] = priorities;
			contextPriorities["Returns"] = priorities;
			contextPriorities["ParameterType"] = priorities;
		}

		/// <summary>
		/// Only these seven kinds are ranked in type positions, with user types ahead of system and
		/// SQL-92 types.
		/// </summary>
		Dictionary<BitSet, int> InitializeDateTypePriorities()
		{
			var list = new List<BitSet>
			{
				DeclarationType.UserDataType,
				DeclarationType.UserTableType,
				DeclarationType.ClrDataType,
				DeclarationType.SystemDataType,
				DeclarationType.Sql92DataType,
				DeclarationType.Schema,
				DeclarationType.Database
			};
			return GetPrioritiesFromList(list);
		}

		/// <summary>
		/// This fallback list is the broadest one, so most declaration kinds get a rank when a
		/// context has no table of its own.
		/// </summary>
		Dictionary<BitSet, int> InitializeDefaultPrioritySet()
		{
			var list = new List<BitSet>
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
				DeclarationType.Constraint,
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
				DeclarationType.Assembly,
				DeclarationType.ClrClass,
				DeclarationType.ClrMethod,
				DeclarationType.Sequence,
				DeclarationType.Synonym,
				DeclarationType.MappedStoredRoutine,
				DeclarationType.Schema,
				DeclarationType.Database,
				DeclarationType.Charset,
				DeclarationType.LinkedServer,
				DeclarationType.BuiltInFunction,
				DeclarationType.SystemDataType,
				DeclarationType.Sql92DataType,
				DeclarationType.BuiltInTableFunction,
				DeclarationType.SystemVariablesModifier,
				DeclarationType.SystemVariable,
				DeclarationType.MacrosVariable,
			};
			return GetPrioritiesFromList(list);
		}

		/// <summary>
		/// Callers get this ranking for select-list and column contexts; overriding it changes the
		/// order used under all three of those keys.
		/// </summary>
		protected virtual Dictionary<BitSet, int> GetSelectStatementPriorities()
		{
			var list = new List<BitSet>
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
				DeclarationType.Column,
				DeclarationType.ColumnKeyword,
				DeclarationType.Cursor,
				DeclarationType.CursorVariable,
				DeclarationType.CursorParameter,
				DeclarationType.TableVariable,
				DeclarationType.Table,
				DeclarationType.View,
				DeclarationType.TableValuedFunction,
				DeclarationType.Procedure,
				DeclarationType.Function,
				DeclarationType.Package,
				DeclarationType.ClrDataType,
				DeclarationType.ObjectType,
				DeclarationType.Sequence,
				DeclarationType.Synonym,
				DeclarationType.MappedStoredRoutine,
				DeclarationType.Schema,
				DeclarationType.Database,
				DeclarationType.LinkedServer,
				DeclarationType.BuiltInFunction,
				DeclarationType.BuiltInTableFunction,
				DeclarationType.SystemDataType,
				DeclarationType.SystemVariablesModifier,
				DeclarationType.SystemVariable,
				DeclarationType.MacrosVariable,
			};
			return GetPrioritiesFromList(list);
		}

		Dictionary<BitSet, int> InitializeSetVariablePriorities()
		{
			var list = new List<BitSet>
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
				DeclarationType.MacrosVariable,
			};
			return GetPrioritiesFromList(list);
		}

		Dictionary<BitSet, int> InitializeSetValuePriorities()
		{
			var list = new List<BitSet>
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
			};
			return GetPrioritiesFromList(list);
		}

		Dictionary<BitSet, int> InitializeInsertValuesPriorities()
		{
			var list = new List<BitSet>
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
			};
			return GetPrioritiesFromList(list);
		}

		Dictionary<BitSet, int> InitializeSetTargetPriorities()
		{
			var list = new List<BitSet>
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
			};
			return GetPrioritiesFromList(list);
		}

		/// <summary>
		/// Turns an ordered list into a rank table by using each entry's index as its priority, so
		/// the first entry gets 0. An empty list gives an empty table, which ranks every kind
		/// equally at int.MaxValue.
		/// </summary>
		protected Dictionary<BitSet, int> GetPrioritiesFromList(List<BitSet> list)
		{
			var priorities = new Dictionary<BitSet, int>(list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				// The indexer assigns instead of adding, so a kind listed twice keeps its later
				// index and does not throw.
				priorities[list[i]] = i;
			}
			return priorities;
		}

		/// <summary>
		/// Returns the stored dictionary itself rather than a copy, so changes made by a caller
		/// alter the manager's ranking. A null contextId makes Dictionary.TryGetValue throw
		/// ArgumentNullException.
		/// </summary>
		public IDictionary<BitSet, int> GetPrioritiesDictionary(string contextId)
		{
			Dictionary<BitSet, int> priorities;
			if (!contextPriorities.TryGetValue(contextId, out priorities))
				return defaultPriorities;

			return priorities;
		}

		/// <summary>
		/// A new comparer is created on each call, but it reads the same shared dictionary, so it
		/// reflects any later change to that table.
		/// </summary>
		public IComparer<BitSet> GetComparer(string contextId)
		{
			return new PriorityComparer(GetPrioritiesDictionary(contextId));
		}

		/// <summary>
		/// Orders declaration kinds by ascending rank, so lower numbers sort first and any kind
		/// missing from the table sorts last.
		/// </summary>
		class PriorityComparer : IComparer<BitSet>
		{
			IDictionary<BitSet, int> priorities;

			public PriorityComparer(IDictionary<BitSet, int> priorities)
			{
				this.priorities = priorities;
			}

			int GetPriority(BitSet item)
			{
				int priority;
				// A kind that is not in the table gets int.MaxValue, so unlisted kinds all tie
				// with each other and come after every listed kind.
				if (!priorities.TryGetValue(item, out priority))
					return int.MaxValue;

				return priority;
			}

			public int Compare(BitSet x, BitSet y)
			{
				var px = GetPriority(x);
				var py = GetPriority(y);
				// Subtraction cannot overflow here, because every rank is either a list index of 0
				// or more or int.MaxValue. For example, 3 minus int.MaxValue is negative, and
				// int.MaxValue minus int.MaxValue is 0.
				return px - py;
			}
		}
	}
}
