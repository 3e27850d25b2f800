/*
 * Builds ranking tables that map declaration kinds to integer priorities, and hands out comparers
 * that sort member-list declarations by those ranks. The constructor fills a general table first,
 * then builds or derives one table per code context, and several contexts share a single
 * dictionary instance. GetComparer looks up the table for the code context's Id, falling back to
 * the general one. It wraps that table in the nested PriorityComparer and passes it to
 * DeclarationPriorityComparer together with the syntax context, code context and local owners. In
 * every table an earlier list position means a smaller number and so an earlier place in the sort.
 */
using System;
using System.Collections.Generic;

using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList {
    public class DeclarationsPriorityManager : IDeclarationsPriorityManager {
        /// <summary>
        /// Never assigned in this class, so it stays false unless a derived class sets it;
        /// GetComparer copies its current value into each new PriorityComparer, so later changes
        /// leave existing comparers unchanged.
        /// </summary>
        protected bool areDataTypesEqual;
        /// <summary>
        /// The empty dictionary from this initializer is replaced in the constructor before any
        /// context table is built.
        /// </summary>
        private readonly Dictionary<BitSet, int> _generalPriorities = new Dictionary<BitSet, int>();
        /// <summary>
        /// Contexts without an entry here get the general table from GetPrioritiesDictionary; some
        /// values are one dictionary object stored under several keys, so changing it through one
        /// context changes it for all of them.
        /// </summary>
        protected Dictionary<CodeContexts, Dictionary<BitSet, int>> contextPriorities = new Dictionary<CodeContexts, Dictionary<BitSet, int>>();

        public DeclarationsPriorityManager() {
            // Has to come first, because GetUpdatePriorities reads this table's keys.
            _generalPriorities = GetGeneralPriorities();
            contextPriorities[CodeContexts.Update] = GetUpdatePriorities();
            // One instance serves From, GroupBy and OrderBy; the list comes from a virtual method,
            // so a derived override runs here, before that derived class's own constructor body
            // has run.
            Dictionary<BitSet, int> priorities = GetPrioritiesFromList(GetSelectStatementPriorities());
            contextPriorities[CodeContexts.From] = priorities;
            contextPriorities[CodeContexts.GroupBy] = priorities;
            contextPriorities[CodeContexts.OrderBy] = priorities;
            // Delete and SelectForXml share this instance.
            priorities = GetDeletePriorities();
            contextPriorities[CodeContexts.Delete] = priorities;
            contextPriorities[CodeContexts.SelectForXml] = priorities;
            contextPriorities[CodeContexts.HierarchyElement] = GetStartWithPriorities();
            contextPriorities[CodeContexts.HierarchyOrder] = GetConnectByPriorities();
            contextPriorities[CodeContexts.MergeTable] = GetMergeTablePriorities();
            // Variable and parameter declarations and SET share this types-only table.
            priorities = GetGeneralTypesPriorities();
            contextPriorities[CodeContexts.VariableDeclaration] = priorities;
            contextPriorities[CodeContexts.ParameterDeclaration] = priorities;
            contextPriorities[CodeContexts.SetVariable] = priorities;
        }

        /// <summary>
        /// Returns the stored dictionary itself, not a copy; an unregistered context id yields the
        /// general table.
        /// </summary>
        public IDictionary<BitSet, int> GetPrioritiesDictionary(CodeContexts contextId) {
            Dictionary<BitSet, int> priorities;
            if(!contextPriorities.TryGetValue(contextId, out priorities)) {
                priorities = _generalPriorities;
            }
            return priorities;
        }

        public IComparer<IDeclaration> GetComparer(ISyntaxContext syntaxContext, ICodeContext codeContext,
            LocalOwners localOwners, bool canCompareByOwnerLevel = false) {
            // AreDataTypesEqual is set from the field at this moment, so each comparer keeps the
            // setting that was current when it was created.
            var priorityComparer = new PriorityComparer(GetPrioritiesDictionary(codeContext.Id)) {
                AreDataTypesEqual = areDataTypesEqual
            };
            return GetComparer(priorityComparer, syntaxContext, codeContext, localOwners, canCompareByOwnerLevel);
        }

        private IComparer<IDeclaration> GetComparer(IComparer<BitSet> comparer,
            ISyntaxContext syntaxContext, ICodeContext codeContext,
            LocalOwners localOwners, bool canCompareByOwnerLevel = false) {
            return new DeclarationPriorityComparer(comparer, syntaxContext, codeContext, localOwners,
                canCompareByOwnerLevel);
        }

        /// <summary>
        /// Puts SelectListAlias ahead of every general entry, so each general rank grows by one:
        /// NamedNotation moves from 0 to 1. The other ranks follow the order in which the general
        /// dictionary enumerates its keys.
        /// </summary>
        private Dictionary<BitSet, int> GetUpdatePriorities() {
            var list = new List<BitSet>(_generalPriorities.Keys);
            list.Insert(0, DeclarationType.SelectListAlias);
            return GetPrioritiesFromList(list);
        }

        /// <summary>
        /// Only data types, schema and database are ranked, so in these contexts any other kind
        /// gets int.MaxValue and sorts after them.
        /// </summary>
        private Dictionary<BitSet, int> GetGeneralTypesPriorities() {
            var list = new List<BitSet> {
                DeclarationType.UserDataType, DeclarationType.UserTableType,
                DeclarationType.ClrDataType, DeclarationType.SystemDataType, DeclarationType.Sql92DataType,
                DeclarationType.Schema, DeclarationType.Database
            };
            return GetPrioritiesFromList(list);
        }

        /// <summary>
        /// Default ranking for contexts not registered in the constructor; NamedNotation gets 0 and
        /// MacrosVariable, the last entry, gets the highest rank.
        /// </summary>
        protected Dictionary<BitSet, int> GetGeneralPriorities() {
            var list = new List<BitSet> {
                DeclarationType.NamedNotation, DeclarationType.JoinCondition,
                DeclarationType.JoinClause, DeclarationType.Variable, DeclarationType.Constant, DeclarationType.Parameter,
                DeclarationType.CteTable, DeclarationType.ColumnAlias, DeclarationType.Alias, DeclarationType.DmlAlias,
                DeclarationType.ColumnPrefix, DeclarationType.Column, DeclarationType.ColumnKeyword,
                DeclarationType.Cursor, DeclarationType.CursorVariable, DeclarationType.CursorParameter,
                DeclarationType.ForeignKey, DeclarationType.Index, DeclarationType.Statistic, DeclarationType.TableVariable,
                DeclarationType.Table, DeclarationType.View, DeclarationType.MaterializedView,
                DeclarationType.Function, DeclarationType.Package, DeclarationType.Procedure, DeclarationType.TableValuedFunction,
                DeclarationType.EventTriggerFunction, DeclarationType.TriggerFunction, DeclarationType.Trigger, DeclarationType.DdlTrigger,
                DeclarationType.XmlSchemaCollection, DeclarationType.Queue,
                DeclarationType.UserDataType, DeclarationType.UserTableType, DeclarationType.ObjectType, DeclarationType.CollectionType,
                DeclarationType.ClrDataType, DeclarationType.Event, DeclarationType.Rule,
                DeclarationType.User, DeclarationType.Role, DeclarationType.ApplicationRole, DeclarationType.FulltextStoplist, DeclarationType.Default,
                DeclarationType.Assembly, DeclarationType.ClrClass, DeclarationType.ClrMethod,
                DeclarationType.Sequence, DeclarationType.Synonym, DeclarationType.MappedStoredRoutine,
                DeclarationType.Cluster, DeclarationType.Schema, DeclarationType.Database, DeclarationType.Charset, DeclarationType.LinkedServer, DeclarationType.Server,
                DeclarationType.BuiltInFunction,
                DeclarationType.SystemDataType, DeclarationType.Sql92DataType,
                DeclarationType.BuiltInTableFunction, DeclarationType.SystemVariablesModifier, DeclarationType.SystemVariable, DeclarationType.MacrosVariable
            };
            return GetPrioritiesFromList(list);
        }

        /// <summary>
        /// Unlike the general list, this one adds UnnamedQuery after DmlAlias, omits items such as
        /// ForeignKey, Index and triggers, and ranks TableValuedFunction and Procedure ahead of
        /// Function.
        /// </summary>
        protected virtual List<BitSet> GetSelectStatementPriorities() {
            return new List<BitSet> {
                DeclarationType.NamedNotation, DeclarationType.JoinCondition,
                DeclarationType.JoinClause, DeclarationType.Variable,
                DeclarationType.Constant, DeclarationType.Parameter,
                DeclarationType.CteTable, DeclarationType.ColumnAlias, DeclarationType.Alias,
                DeclarationType.DmlAlias, DeclarationType.UnnamedQuery,
                DeclarationType.ColumnPrefix, DeclarationType.Column, DeclarationType.ColumnKeyword,
                DeclarationType.Cursor, DeclarationType.CursorVariable, DeclarationType.CursorParameter,
                DeclarationType.TableVariable, DeclarationType.Table, DeclarationType.View, DeclarationType.MaterializedView,
                DeclarationType.TableValuedFunction, DeclarationType.Procedure,
                DeclarationType.Function, DeclarationType.Package, DeclarationType.ClrDataType, DeclarationType.ObjectType,
                DeclarationType.UserDataType, DeclarationType.UserTableType, DeclarationType.CollectionType,
                DeclarationType.Sequence, DeclarationType.Synonym, DeclarationType.MappedStoredRoutine,
                DeclarationType.Schema, DeclarationType.Database, DeclarationType.LinkedServer, DeclarationType.Server,
                DeclarationType.BuiltInFunction, DeclarationType.BuiltInTableFunction, DeclarationType.SystemDataType,
                DeclarationType.SystemVariablesModifier, DeclarationType.SystemVariable, DeclarationType.MacrosVariable
            };
        }

        /// <summary>
        /// Ranking for the HierarchyElement context: named notation, variables and columns come
        /// before tables and other schema objects.
        /// </summary>
        private Dictionary<BitSet, int> GetStartWithPriorities() {
            var list = new List<BitSet> {
                                            DeclarationType.NamedNotation,
                                            DeclarationType.Variable, DeclarationType.Constant, DeclarationType.Parameter,
                                            DeclarationType.Column,
                                            DeclarationType.Cursor, DeclarationType.CursorVariable, DeclarationType.CursorParameter,
                                            DeclarationType.DmlAlias, DeclarationType.Table, DeclarationType.View, DeclarationType.Function, DeclarationType.TableValuedFunction,
                                            DeclarationType.Package, DeclarationType.ObjectType, DeclarationType.UserDataType, DeclarationType.CollectionType, DeclarationType.ClrDataType,
                                            DeclarationType.Sequence, DeclarationType.Synonym,
                                            DeclarationType.Schema, DeclarationType.Database, 
                                            DeclarationType.BuiltInFunction, DeclarationType.SystemDataType,
                                            DeclarationType.SystemVariablesModifier, DeclarationType.SystemVariable, DeclarationType.MacrosVariable
                                        };
            return GetPrioritiesFromList(list);
        }

        /// <summary>
        /// Ranking for the HierarchyOrder context, which includes CteTable and Alias, unlike the
        /// HierarchyElement list.
        /// </summary>
        private Dictionary<BitSet, int> GetConnectByPriorities() {
            var list = new List<BitSet> {
                DeclarationType.NamedNotation,
                DeclarationType.Variable, DeclarationType.TableVariable, DeclarationType.Parameter,
                DeclarationType.Alias, DeclarationType.DmlAlias, DeclarationType.Column,
                DeclarationType.Table, DeclarationType.CteTable, DeclarationType.View, DeclarationType.Function, DeclarationType.BuiltInFunction,
                DeclarationType.SystemDataType, DeclarationType.Sequence, DeclarationType.Synonym,
                DeclarationType.Schema, DeclarationType.Database, DeclarationType.LinkedServer, DeclarationType.Server
            };
            return GetPrioritiesFromList(list);
        }

        /// <summary>
        /// CteTable and aliases rank first here, while parameters and variables come after Synonym.
        /// </summary>
        private Dictionary<BitSet, int> GetDeletePriorities() {
            var list = new List<BitSet> {
                                            DeclarationType.CteTable, DeclarationType.Alias, DeclarationType.DmlAlias, 
                                            DeclarationType.ColumnPrefix, DeclarationType.Column, DeclarationType.ColumnKeyword,
                                            DeclarationType.TableVariable, DeclarationType.Table, 
                                            DeclarationType.View, DeclarationType.TableValuedFunction, DeclarationType.Sequence, DeclarationType.Synonym,
                                            DeclarationType.Parameter, DeclarationType.Variable,
                                            DeclarationType.SystemVariablesModifier, DeclarationType.SystemVariable,
                                            DeclarationType.Schema, DeclarationType.Database, DeclarationType.LinkedServer, DeclarationType.Server
                                        };
            return GetPrioritiesFromList(list);
        }

        /// <summary>
        /// Ranking for MergeTable targets: DmlAlias comes first, then table-like objects, then
        /// Variable and the containers.
        /// </summary>
        private Dictionary<BitSet, int> GetMergeTablePriorities() {
            var list = new List<BitSet> {
                DeclarationType.DmlAlias, DeclarationType.CteTable, DeclarationType.Alias, DeclarationType.TableVariable, DeclarationType.Table,
                DeclarationType.View, DeclarationType.MaterializedView, DeclarationType.TableValuedFunction, DeclarationType.Synonym,
                DeclarationType.Variable, DeclarationType.Schema, DeclarationType.Database, DeclarationType.LinkedServer, DeclarationType.Server
            };
            return GetPrioritiesFromList(list);
        }

        /// <summary>
        /// Each entry's rank is its index. If a BitSet occurs twice, the later index overwrites the
        /// earlier one: for [A, B, A], A gets 2 and B gets 1, and rank 0 goes unused. Equality of
        /// keys is decided by BitSet's own equality.
        /// </summary>
        protected Dictionary<BitSet, int> GetPrioritiesFromList(List<BitSet> list) {
            var priorities = new Dictionary<BitSet, int>(list.Count);
            for(int i = 0; i < list.Count; i++) {
                priorities[list[i]] = i;
            }
            return priorities;
        }

        /// <summary>
        /// Orders declaration-kind BitSets by their rank in the table it was given; a smaller rank
        /// sorts first.
        /// </summary>
        protected class PriorityComparer : IComparer<BitSet> {
            private readonly IDictionary<BitSet, int> priorities;
            private bool areDataTypesEqual;

            public PriorityComparer(IDictionary<BitSet, int> priorities) {
                this.priorities = priorities;
            }

            public bool AreDataTypesEqual {
                get { return areDataTypesEqual; }
                set { areDataTypesEqual = value; }
            }

            /// <summary>
            /// With AreDataTypesEqual on, any kind in UserDataTypes is ranked as UserDataType and
            /// any kind in SystemDataTypes as SystemDataType, so the members of each group tie with
            /// each other.
            /// </summary>
            private int GetDeclarationPriority(BitSet declarationType) {
                if(AreDataTypesEqual) {
                    if(DeclarationType.UserDataTypes.Contains(declarationType)) {
                        declarationType = DeclarationType.UserDataType;
                    }
                    else if(DeclarationType.SystemDataTypes.Contains(declarationType)) {
                        declarationType = DeclarationType.SystemDataType;
                    }
                }
                int priority;
                // A kind missing from the table gets int.MaxValue, so it sorts after every listed
                // kind and ties with other missing kinds.
                return priorities.TryGetValue(declarationType, out priority) ? priority : int.MaxValue;
            }

            public int Compare(BitSet x, BitSet y) {
                // Ranks are list indexes (0 or more) or int.MaxValue, so the subtraction cannot
                // overflow. For example, rank 3 against a missing kind gives 3 - int.MaxValue, a
                // negative number, so the ranked kind comes first.
                return GetDeclarationPriority(x) - GetDeclarationPriority(y);
            }
        }
    }
}
