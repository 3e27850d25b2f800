/*
 * Ranks declaration kinds, held as BitSet keys, by their position in ordered lists so that
 * completion candidates can be sorted. The constructor builds a general ranking and several
 * context rankings, and it maps many context-id strings onto a shared dictionary instance.
 * GetPrioritiesDictionary picks the ranking for a context id and falls back to the general one for
 * unknown ids. GetComparer wraps that ranking in a comparer in which a lower index sorts first and
 * a kind missing from the ranking sorts after every listed kind.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using System;
    using System.Collections.Generic;
	using Devart.Shell.Common;
	using DeclarationRepository;

	public class DeclarationsPriorityManager : IDeclarationsPriorityManager
	{
		/// <summary>
		/// Fallback ranking for any context id that has no entry in contextPriorities; the
		/// constructor replaces the empty dictionary created here.
		/// </summary>
		private Dictionary<BitSet, int> generalPriorities = new Dictionary<BitSet, int>();
		/// <summary>
		/// Several keys refer to the same dictionary object: Column, SelectList and
		/// SelectListExpression share one; DmlColumn and InsertComplexStatement share one; the five
		/// type contexts share another. A change made through one key is therefore seen under all
		/// of its aliases.
		/// </summary>
		protected Dictionary<string, Dictionary<BitSet, int>> contextPriorities = new Dictionary<string, Dictionary<BitSet, int>>();

		/// <summary>
		/// The virtual GetSelectStatementPriorities is called from here, so an override runs before
		/// a derived constructor's body and must not depend on fields that body sets.
		/// </summary>
		public DeclarationsPriorityManager()
		{
			generalPriorities = GetGeneralPriorities();
			var selectListPriorities = GetSelectStatementPriorities();

			contextPriorities["Column"] = selectListPriorities;
			contextPriorities["SelectList"] = selectListPriorities;
			contextPriorities["SelectListExpression"] = selectListPriorities;

			var insertPriorities = GetDmlColumnPriorities();
			contextPriorities["DmlColumn"] = insertPriorities;
			contextPriorities["InsertComplexStatement"] = insertPriorities;
			contextPriorities["SetVariableValue"] = GetSetVariableValuePriorities();
			contextPriorities["SetValue"] = GetSetValuePriorities();
			contextPriorities["DmlTargetUpdate"] = GetDmlTargetUpdatePriorities();

			var tableTypePriorities = GetTableTypePriorities();
			contextPriorities["TableDataType"] = tableTypePriorities;
			contextPriorities["DataType"] = tableTypePriorities;
			contextPriorities["TableParameterType"] = tableTypePriorities;
			contextPriorities["Returns"] = tableTypePriorities;
			contextPriorities["ParameterType"] = tableTypePriorities;
		}

        /// <summary>
        /// Used where a type name is expected: user and CLR types come first, then system and
        /// SQL-92 types, then Schema and Database as qualifiers.
        /// </summary>
        private Dictionary<BitSet, int> GetTableTypePriorities()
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
        /// Full ordering used when the context has no specific list; local and query-scoped names
        /// such as variables, parameters, CTEs and aliases come before schema objects, and built-in
        /// and system items come last.
        /// </summary>
        private Dictionary<BitSet, int> GetGeneralPriorities()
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
					DeclarationType.FulltextStoplist,
					DeclarationType.Default,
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
					DeclarationType.Server,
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
		/// Protected and virtual so that a subclass can supply a different select-list ranking,
		/// which then serves all three select contexts registered in the constructor.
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
					DeclarationType.Server,
					DeclarationType.BuiltInFunction,
					DeclarationType.BuiltInTableFunction,
					DeclarationType.SystemDataType,
					DeclarationType.SystemVariablesModifier,
					DeclarationType.SystemVariable,
					DeclarationType.MacrosVariable,
				};
			return GetPrioritiesFromList(list);
		}

		/// <summary>
		/// Ranking for the value side of a variable assignment; kinds not listed, such as Alias or
		/// Index, get no priority here.
		/// </summary>
		private Dictionary<BitSet, int> GetSetVariableValuePriorities()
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

        /// <summary>
        /// Shorter ranking for SetValue; unlike the variable-value list it includes Alias,
        /// TableVariable, CteTable and server names.
        /// </summary>
        private Dictionary<BitSet, int> GetSetValuePriorities()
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
					DeclarationType.Server,
				};

            return GetPrioritiesFromList(list);
        }

		/// <summary>
		/// Shared by DmlColumn and InsertComplexStatement; Column and ColumnKeyword rank 0 and 1,
		/// ahead of table sources.
		/// </summary>
		private Dictionary<BitSet, int> GetDmlColumnPriorities()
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
					DeclarationType.Server,
				};
			return GetPrioritiesFromList(list);
		}

		/// <summary>
		/// Update targets: CteTable ranks first, and Variable sits between the table-like kinds and
		/// the qualifiers.
		/// </summary>
		private Dictionary<BitSet, int> GetDmlTargetUpdatePriorities()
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
					DeclarationType.Server,
				};
			return GetPrioritiesFromList(list);
		}

        /// <summary>
        /// A kind's priority is its index in the list. For example, [Column, Table, View] gives
        /// Column 0, Table 1 and View 2. If a kind appears twice, the indexer keeps the later index
        /// instead of throwing. An empty list yields an empty dictionary.
        /// </summary>
        protected Dictionary<BitSet, int> GetPrioritiesFromList(List<BitSet> list)
        {
            var priorities = new Dictionary<BitSet, int>(list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                priorities[list[i]] = i;
            }
            return priorities;
        }

        /// <summary>
        /// Returns the stored dictionary itself, not a copy. A null contextId makes
        /// Dictionary.TryGetValue throw ArgumentNullException rather than fall back.
        /// </summary>
        public IDictionary<BitSet, int> GetPrioritiesDictionary(string contextId)
        {
            Dictionary<BitSet, int> priorities;
            if (!contextPriorities.TryGetValue(contextId, out priorities))
            {
                return generalPriorities;
            }

            return priorities;
        }

		/// <summary>
		/// Builds a new comparer on each call, bound to whatever dictionary the context id resolves
		/// to.
		/// </summary>
		public IComparer<BitSet> GetComparer(string contextId)
		{
			return new PriorityComparer(GetPrioritiesDictionary(contextId));
		}

		/// <summary>
		/// Orders BitSet kinds by their index in the given dictionary.
		/// </summary>
		private class PriorityComparer : IComparer<BitSet>
		{
			private IDictionary<BitSet, int> priorities;
			public PriorityComparer(IDictionary<BitSet, int> priorities)
			{
				this.priorities = priorities;
			}
			/// <summary>
			/// A kind absent from the dictionary gets int.MaxValue, so it sorts after every listed
			/// kind.
			/// </summary>
			private int GetPriority(BitSet type)
			{
				int priority;
				if (!priorities.TryGetValue(type, out priority))
				{
					return int.MaxValue;
				}
				return priority;
			}

			/// <summary>
			/// Because every priority is zero or positive, the subtraction stays within int range.
			/// For example, Table at 1 and View at 2 give -1, so Table comes first. Two unlisted
			/// kinds give 0 and are treated as equal.
			/// </summary>
			public int Compare(BitSet x, BitSet y)
			{
				return GetPriority(x) - GetPriority(y);
			}
		}
	}
}
