/*
 * Builds JOIN completion items from foreign keys that link a table already in the FROM clause
 * before the cursor to another table whose nearest Database ancestor has the same name.
 * SearchInternal first calls GetTableSourcesDictionary, which also stores the current FROM list
 * item in active. CreateReversedJoinSource later reads active to find aliases, so that call order
 * is required. Each match becomes a ClauseCompleteItem whose text joins its colored segments: the
 * other table's name, an optional alias, ON, then the column condition.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Collects information about JOIN completes in the script.
    /// </summary>
    public class JoinCompletesSearchStrategy : JoinCompletesBaseSearchStrategy
    {
        #region ScriptScopeSearchStrategy implementation

        /// <summary>
        /// Initializes a new instance of the <see cref="JoinCompletesSearchStrategy"/> class. 
        /// </summary>
        /// <param name="container">Ioc container</param>
        /// <param name="parameters">Parameters of search strategies</param>
        /// <param name="nameGenerator">Name Generator</param>
        public JoinCompletesSearchStrategy(IIocContainer container, SearchStrategyParameters parameters, NameGenerator nameGenerator)
            : base(container, parameters, nameGenerator)
        {
        }

        /// <summary>
        /// Breaks the scope based recursion of scope search.
        /// </summary>
        protected override void PrepareScopeSearch(IList<IScope> scopes, IScope scope, IIncompletesStorage loader)
        {
            // The count is taken before the base call so that, afterwards, the entry at that index
            // can be checked and, if it is the initial script scope, replaced by the scope now
            // being processed.
            int count = scopes.Count;
            base.PrepareScopeSearch(scopes, scope, loader);
            if (scopes.Count > 0 && scopes[count] == initialScriptScope)
                scopes[count] = scope;
        }

        /// <summary>
        /// Searches in the set of scopes. The semantic tag found, is added to the input/output set of semantic tags.
        /// </summary>
        /// <param name="scopes">Scopes in which serch should perfomed.</param>
        /// <param name="loader">Storage in which we search the semantic tags.</param>
        /// <returns>Set of declarations found in the scope (not incorporated to the returned set).</returns>
        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
        {
            // The base implementation returns a new empty list, so joinTables starts empty and
            // only collects the items made below.
            IList<IDeclaration> joinTables = base.SearchInternal(scopes, loader);
            Dictionary<IDeclarationReference, List<String>> tableSources = GetTableSourcesDictionary(scopes, loader);
            // The dictionary is null when no active script scope has a FROM list item with
            // table-source members.
            if (tableSources == null || tableSources.Count == 0) return joinTables;
            foreach (IScope scope in scopes)
            {
                // The foreign keys are copied once per scope so the loop over table sources can
                // reuse them.
                List<IDeclaration> foreignKeysEnum = new List<IDeclaration>(scope.GetDeclarations(DeclarationType.ForeignKey));
                foreach (KeyValuePair<IDeclarationReference, List<String>> pair in tableSources)
                {
                    if (GetRelativePos(pair.Key, position) < 0)
                    {
                        IDeclaration leftSource = pair.Key.ReferencedDeclaration;
                        foreach (IForeignKey foreignKey in foreignKeysEnum)
                        {
                            // Both sides are full names of the nearest Database ancestor, so this
                            // matches databases, not tables, and skips keys from other databases.
                            List<string> colItems = GetCaseSensitiveFullName(foreignKey);
                            if (!CompareFullNames(pair.Value, colItems))
                                continue;
                            // Only unresolved keys tied to the left source, by parent or by the
                            // last part of their reference text, are resolved.
                            if (((IDeclarationReference)foreignKey).State != ReferenceState.Resolved
                                && IsInScopeReference(foreignKey, leftSource))
                                Resolver.Resolve(foreignKey, defaultOwners, false, loader);
                            // Both column lists must be non-empty; GenerateCondition reads the
                            // right list with the left list's indexes.
                            if (foreignKey.Columns.Count != 0 && foreignKey.ReferencedColumns.Count != 0)
                            {
                                Declaration result = null;
                                // When the key belongs to the left source, the referenced table is
                                // joined; when the left source is referenced, the key's own table
                                // is joined and the column lists are swapped, so the left list
                                // always holds the columns of the table already in FROM.
                                if (foreignKey.Parent == leftSource)
                                    result = CreateReversedJoinSource(pair.Key, foreignKey.ReferencedDeclaration, foreignKey.Columns, foreignKey.ReferencedColumns, loader);
                                else if (foreignKey.ReferencedDeclaration == pair.Key.ReferencedDeclaration)
                                    result = CreateReversedJoinSource(pair.Key, foreignKey.Parent, foreignKey.ReferencedColumns, foreignKey.Columns, loader);
                                if (result != null)
                                    joinTables.Add(result);
                            }
                        }
                    }
                }
            }
            return joinTables;
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Uses only the first active script scope whose FROM list item has table sources, and sets
        /// active as a side effect; returns null if there is none.
        /// </summary>
        private Dictionary<IDeclarationReference, List<string>> GetTableSourcesDictionary(IList<IScope> scopes, IIncompletesStorage loader)
        {
            Dictionary<IDeclarationReference, List<string>> fullTableSources = null;
            foreach (IScope scope in scopes)
                if (IsActiveScriptScope(scope))
                {
                    active = FindFromListItem(initialScriptScope);
                    IList<IDeclaration> tables = active == null ? null : active.Members.GetMembersOfType(Container.Resolve<IServerTypesTree>().TableSourceTypes);
                    // A missing FROM item or an empty member query moves on to the next scope
                    // instead of stopping.
                    if (tables == null) continue;
                    fullTableSources = new Dictionary<IDeclarationReference, List<string>>();
                    foreach (IDeclarationReference reference in tables)
                    {
                        SubstituteMacroses(reference);
                        // Only references that resolve are keyed; the value is null when the
                        // resolved table has no Database ancestor.
                        Resolver.Resolve(reference, defaultOwners, false, loader);
                        if (reference.State == ReferenceState.Resolved)
                            fullTableSources.Add(reference, GetCaseSensitiveFullName(reference.ReferencedDeclaration));
                    }
                    break;
                }
            return fullTableSources;
        }

        /// <summary>
        /// Obtains name as in source code (saves case sensitivity).
        /// </summary>
        private List<string> GetCaseSensitiveFullName(IDeclaration declaration)
        {
            // Walks up the parents to the nearest Database; null when there is none.
            if (declaration == null) return null;
            IDeclaration parent = declaration.Parent;
            while (parent != null && parent.Type != DeclarationType.Database)
                parent = parent.Parent;
            return parent == null ? null : parent.GetFullName(Parameters.DefaultOwners);
        }

        private bool CompareFullNames(List<string> first, List<string> last)
        {
            // Two nulls count as equal and one null does not; parts are compared ignoring case
            // with the invariant culture.
            if (first == null || last == null)
                return first == null && last == null;
            if (first.Count != last.Count)
                return false;
            for (int i = 0; i < first.Count; i++)
                if (string.Compare(first[i], last[i], StringComparison.InvariantCultureIgnoreCase) != 0)
                    return false;
            return true;
        }

        private bool IsInScopeReference(IDeclarationReference reference, IDeclaration scope)
        {
            if (reference.Parent == scope)
                return true;
            ISchemaObjectNameConverter converter = NameConverter;
            // Compares the last identifier of the reference text with the scope's name, skipping
            // owner checks, so a key naming "dbo.Orders" matches a table named Orders.
            string[] ids = converter.Split(reference.ReferenceText, true);
            return ids != null && ids.Length != 0 && converter.Compare(ids[ids.Length - 1], scope.Name, ValidateOptions.SkipOwnerValidation) == 0;
        }

        private Declaration CreateReversedJoinSource(IDeclarationReference resultReference,
            IDeclaration prev, IList<string> leftColumns, IList<string> rightColumns, IIncompletesStorage loader)
        {
            // current is the table already in FROM; prev is the table the item will join.
            IDeclaration current = resultReference.ReferencedDeclaration;
            if (current == null || prev == null) return null;
            IDeclaration alias = null;
            IDeclaration aliasDeclaration = null;
            // Takes the first alias that resolves to current, starts after the end of
            // resultReference's span and starts before the cursor.
            IList<IDeclaration> aliases = active.Members.GetMembersOfType(DeclarationType.Alias);
            if (aliases != null)
                foreach (IDeclarationReference reference in aliases)
                    if (Resolver.Resolve(reference, defaultOwners, false, loader)
                        && reference.ReferencedDeclaration == current
                        && GetRelativePos(reference, resultReference) > 0
                        && GetRelativePos(reference, position) < 0)
                    {
                        alias = reference;
                        break;
                    }
            ICompletionItem item = (ICompletionItem)prev;
            GenerationSettings settings = CreateGenerationSettings();
            // The short name is the last part of the generated name and is colored apart from its
            // qualifier.
            string prevName = nameGenerator.Generate(item, settings).Text;
            string[] elements = NameConverter.Split(prevName, false);
            string shortName = elements[elements.Length - 1];
            ICompletionTextGenerator aliasGenerator = nameGenerator.GetAliasGenerator();
            string aliasName = aliasGenerator.Generate(item, settings).Text;
            // With an empty alias no alias declaration is made, and the condition then names prev
            // directly.
            if (!String.IsNullOrEmpty(aliasName))
                aliasDeclaration = new ResolvedReferenceDeclaration(aliasName, DeclarationType.Alias, -1, prev.Location, prev, true);
            // colorInfo is built first and GenerateCondition appends AND and column segments to
            // it; the returned string is unused because ConvertColorsToString rebuilds the text
            // from colorInfo. By default the format "{1} = {0}" puts the left table's column
            // first.
            List<TextColor> colorInfo = GetConditionColorInfo(shortName, prevName, ((AliasGenerator)aliasGenerator).IsAsKeywordUsed(), aliasName);
            GenerateCondition(colorInfo, GetDeclaration(alias, current), GetDeclaration(aliasDeclaration, prev), leftColumns, rightColumns);
            return new ClauseCompleteItem(ConvertColorsToString(colorInfo), new string[] { prev.Name }, colorInfo, DeclarationType.JoinClause, 3900);
        }

        private List<TextColor> GetConditionColorInfo(string shortName, string name, bool generateAlias, string alias)
        {
            SortedList<string, ColoredElement> colorOptions =
                (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
            System.Drawing.Color identifierColor = (colorOptions["Identifier"] as TextElement).ForeColor;
            System.Drawing.Color keywordColor = (colorOptions["Keyword"] as TextElement).ForeColor;
            System.Drawing.Color operatorColor = (colorOptions["Operator"] as TextElement).ForeColor;
            List<TextColor> result = new List<TextColor>();
            // If prevName is "dbo.Orders" and the short name is "Orders", the prefix is "dbo.",
            // colored as an operator.
            string prefix = name.Substring(0, name.Length - shortName.Length);
            result.Add(new TextColor(prefix, operatorColor));
            result.Add(new TextColor(shortName, identifierColor));
            if (!String.IsNullOrEmpty(alias))
            {
                // The AS keyword is added only when an alias exists and the alias generator uses
                // AS.
                if (generateAlias)
                    result.Add(new TextColor(nameGenerator.GenerateKeyword(" AS"), keywordColor));
                result.Add(new TextColor(" " + alias, identifierColor));
            }
            result.Add(new TextColor(nameGenerator.GenerateKeyword(" ON "), keywordColor));
            return result;
        }

        private String ConvertColorsToString(List<TextColor> colorInfo)
        {
            // Concatenating in list order keeps the item text identical to its colored segments.
            string result = string.Empty;
            foreach (TextColor colorElement in colorInfo)
                result += colorElement.Text;
            return result;
        }

        #endregion

        #region Private fields
        /// <summary>
        /// Primary active context.
        /// </summary>
        private ICompositeDeclaration active;
        #endregion
    }
}
