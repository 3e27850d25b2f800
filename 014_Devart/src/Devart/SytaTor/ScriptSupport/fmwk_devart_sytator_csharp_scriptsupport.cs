/*
 * Takes a SELECT query, has the language service parse it, and returns one description per select
 * item together with the FROM items it may come from. Analyze clears both working lists, builds
 * the FROM list first and the select list second, because each select item's Parents are found by
 * matching its qualifier against the FROM items already collected. Name parts come from the schema
 * name converter, and an empty qualifier slot is filled in place from the default owners passed to
 * Analyze. Per-call state lives in the instance fields, so calls on one analyzer must run one at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.Repository;
using Devart.Shell;
using Devart.SytaTor.ScriptSupport;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.Utils;

namespace Devart.SytaTor.ScriptSupport
{
    /// <summary>
    /// Represents a FROM list item
    /// </summary>
    public class OwnerItem
    {
        /// <summary>
        /// Name parts in the order the converter split them; the last element is the item's own
        /// name, and ResolveFullName may fill an empty qualifier slot in this same array.
        /// </summary>
        public string[] FullName;
        public string Alias;
        public bool IsComputed;
    }

    /// <summary>
    /// Represents a SELECT item
    /// </summary>
    public class SelectItem : OwnerItem
    {
        /// <summary>
        /// FROM items this select item may come from: every FROM item for an unqualified name or a
        /// multi-identifier, otherwise at most the first match. Stays null for expression and
        /// computed items.
        /// </summary>
        public IList<OwnerItem> Parents;
        public bool IsMultiIdentifier;
        public string ExpressionValue;
    }

    /// <summary>
    /// The purpose of this class is to get the FROM-SELECT list from the SELECT query
    /// </summary>
    public class SelectQueryAnalyzer
    {
        #region Fields

        private readonly List<SelectItem> selectList = new List<SelectItem>();
        private readonly List<OwnerItem> fromList = new List<OwnerItem>();
        private ISchemaObjectNameConverter converter;
        private ISelectExpression expression;
        /// <summary>
        /// Only index 0 is read, by GetDefaultOwner, as the database default.
        /// </summary>
        protected IList<string> defaultOwners;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectQueryAnalyzer"/> class.
        /// </summary>
        /// <param name="container">The service container.</param>
        public SelectQueryAnalyzer(IIocContainer container)
        {
            converter = container.Resolve<ISchemaObjectNameConverter>();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Analyzes the specified query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="state">The state.</param>
        /// <param name="defaultOwners">The default owner.</param>
        public IList<SelectItem> Analyze(string query, ISqlScriptState state, IList<string> defaultOwners)
        {
            this.defaultOwners = defaultOwners;
            // Clearing both lists lets one analyzer be reused for several queries.
            selectList.Clear();
            fromList.Clear();
            ILanguageService service = ServiceManager.GetService<ILanguageService>();
            expression = service.GetExpression(query, StartParseRule.Query, state) as ISelectExpression;
            // Must run before ExtractSelectList, since ResolveParents matches select items against
            // fromList.
            ExtractFromList();
            ExtractSelectList();
            // A read-only wrapper over a copy of the internal list.
            return new List<SelectItem>(selectList).AsReadOnly();
        }

        private void ExtractSelectList()
        {
            foreach (SelectedItemInfo item in expression.GetSelectList())
            {
                var selectItem = new SelectItem { Alias = item.Alias, IsMultiIdentifier = item.Type == ExpressionType.MultiIdentifier };
                selectList.Add(selectItem);
                if (item.Type.IsOneOf(ExpressionType.SelectItem, ExpressionType.MultiIdentifier))
                {
                    // A multi-identifier gets an empty array, so no default is filled (length 0 is
                    // not above 2) and ResolveParents links it to every FROM item.
                    selectItem.FullName = ResolveFullName(item.Type != ExpressionType.MultiIdentifier ? converter.Split(item.Name) : new string[] { }, true);
                    ResolveParents(selectItem);
                }
                else if (item.Type == ExpressionType.Expression)
                {
                    selectItem.ExpressionValue = item.Name;
                }
                else if (item.Type == ExpressionType.Computed)
                {
                    selectItem.IsComputed = true;
                }
            }
        }


        private void ExtractFromList()
        {
            foreach (SelectedItemInfo item in expression.GetFromList())
                fromList.Add(ConvertToFromItem(item));
        }

        private OwnerItem ConvertToFromItem(SelectedItemInfo item)
        {
            return new OwnerItem()
            {
                FullName = ResolveFullName(converter.Split(item.Name)),
                Alias = item.Alias,
                IsComputed = item.Type == ExpressionType.Computed
            };
        }

        /// <summary>
        /// Mutates and returns the same array; null passes through. The offset picks the slot that
        /// may take the default: 1 for FROM names (the part before the object), 2 for select items
        /// (the part two before the column).
        /// </summary>
        private string[] ResolveFullName(string[] fullName, bool resolveTableNameAsDatabase = false)
        {
            if (fullName != null)
            {
                int nameOffset = resolveTableNameAsDatabase ? 2 : 1;
                int index = fullName.Length - nameOffset;
                ResolveDefaultNames(fullName, ref index, ref nameOffset);
            }
            return fullName;
        }

        /// <summary>
        /// Resolves the default names.
        /// </summary>
        /// <param name="names">The names.</param>
        /// <param name="index">The index.</param>
        /// <param name="offset">The offset.</param>
        protected virtual void ResolveDefaultNames(string[] names, ref int index, ref int offset)
        {
            // The length is compared with offset before it is incremented, and index is
            // decremented before it is read. FROM trace: ["", "Orders"] has length 2 > 1, index
            // goes from 1 to 0, and the empty slot becomes defaultOwners[0]; ["Orders"] is left
            // alone. Select trace: ["", "o", "Id"] has length 3 > 2, index goes from 1 to 0 and is
            // filled the same way.
            if (names.Length > offset++)
            {
                if (string.IsNullOrEmpty(names[--index]))
                    names[index] = GetDefaultOwner(DbObjectType.Database);
            }
        }

        /// <summary>
        /// Gets the default owner.
        /// </summary>
        /// <param name="type">DbObjectType</param>
        protected virtual string GetDefaultOwner(DbObjectType type)
        {
            // Needs at least one entry in defaultOwners; any type other than Database throws
            // ArgumentException.
            if (type == DbObjectType.Database)
                return defaultOwners[0];
            throw (new ArgumentException());
        }

        private void ResolveParents(SelectItem item)
        {
            // flag marks a single unqualified name, flag2 a multi-identifier with no parts; in
            // either case every FROM item becomes a parent.
            bool flag = item.FullName.Length == 1 && !item.IsMultiIdentifier;
            bool flag2 = item.IsMultiIdentifier && item.FullName.Length == 0;
            item.Parents = new List<OwnerItem>();
            // The qualifier is every part but the last, e.g. ["o", "Id"] gives ["o"]; a
            // multi-identifier uses its whole name.
            string[] strArray = item.IsMultiIdentifier ? item.FullName : item.FullName.Take(item.FullName.Length - 1).ToArray();
            foreach (OwnerItem item2 in fromList)
            {
                if (flag || flag2)
                {
                    item.Parents.Add(item2);
                    continue;
                }
                // An alias, when present, replaces the table name for matching, so "o.Id" matches
                // "FROM Orders o" but not the qualifier Orders. Only the first match is kept.
                if (CompareFullNames(!string.IsNullOrEmpty(item2.Alias) ? new string[] { item2.Alias } : item2.FullName, strArray))
                {
                    item.Parents.Add(item2);
                    return;
                }
            }
        }

        private bool CompareFullNames(string[] name1, string[] name2)
        {
            if (name1 == null || name2 == null)
            {
                return false;
            }
            if (name1 == name2)
            {
                return true;
            }
            bool result = true;
            // Compares from the last element backwards over the shorter length, so ["dbo",
            // "Orders"] matches ["Orders"]. If either array is empty the loop does not run and the
            // result is true.
            int i = name1.Length - 1;
            int j = name2.Length - 1;
            while (i >= 0 && j >= 0)
            {
                result &= converter.Compare(name1[i], name2[j]) == 0;
                i--;
                j--;
            }
            return result;
        }
        #endregion

    }
}
