/*
 * Offers whole JOIN clauses as completion items, built from foreign keys that link a table already
 * in the FROM list to another table in the same database. SearchInternal keeps the base results,
 * then GetTableSources resolves the FROM list's table sources and records the database name of
 * each one. Every foreign key found in the scopes that belongs to or points at one of those tables
 * then becomes a clause. CreateClause turns each match into a ClauseCompleteItem whose text and
 * colors come from GetColorInfo and the inherited GenerateCondition. The fromListItem field is
 * filled by GetTableSources and read by CreateClause, so the former must run first within a
 * search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Declaration = Devart.SytaTor.DeclarationRepository.Declaration;
using DeclarationExtensions = Devart.SytaTor.DeclarationRepository.DeclarationExtensions;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
    public class JoinCompletesSearchStrategy : JoinCompletesBaseSearchStrategy
    {
        /// <summary>
        /// Set by GetTableSources from initialScriptScope and read by CreateClause when it looks
        /// for an alias of the left table.
        /// </summary>
        private ICompositeDeclaration fromListItem;
        public JoinCompletesSearchStrategy(IIocContainer container, SearchStrategyParameters parameters, NameGenerator nameGenerator) : base(container, parameters, nameGenerator)
        {
        }

        protected override void PrepareScopeSearch(IList<IScope> scopes, IScope scope, IIncompletesStorage loader)
        {            
            // The count before the base call is where the first scope it appends will sit; when
            // that scope is initialScriptScope it is replaced by the scope passed in, so the
            // search uses that scope instead.
            int pos = scopes.Count;
            base.PrepareScopeSearch(scopes, scope, loader);
            if (scopes.Count > 0 && scopes[pos] == initialScriptScope)
                scopes[pos] = scope;            
        }

        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
        {
            IList<IDeclaration> list = base.SearchInternal(scopes, loader);

            // Null or empty when no active script scope has a FROM list with table sources, in
            // which case only the base results are returned.
            Dictionary<IDeclarationReference, List<string>> referenceFirstItems = GetTableSources(scopes, loader);
            if (referenceFirstItems == null || referenceFirstItems.Count == 0)
                return list;

            foreach (IScope scope in scopes)
            {
                // Only the foreign keys among these constraints are used below.
                List<IDeclaration> foreignKeys = new List<IDeclaration>(scope.GetDeclarations(DeclarationType.Constraint));

                foreach (KeyValuePair<IDeclarationReference, List<string>> referenceFirstItem in referenceFirstItems)
                {
                    // Table sources whose relative position to the cursor is zero or more are
                    // skipped, so only tables written before the cursor act as the left side of a
                    // join.
                    if (GetRelativePos(referenceFirstItem.Key, position) >= 0)
                        continue;

                    IDeclaration firstTable = referenceFirstItem.Key.ReferencedDeclaration;                    

                    foreach (ForeignKeyDeclaration declaration in foreignKeys.OfType<ForeignKeyDeclaration>())
                    {
                        // A key is used only when its database, found by walking its parents, has
                        // the same name as the table source's database; both having no database
                        // also counts as a match.
                        List<string> foreignKeyName = GetObjectDatabaseAttachment(declaration);
                        if (!CompareDatabaseAttachments(referenceFirstItem.Value, foreignKeyName))
                            continue;

                        // Unresolved keys are resolved only when they belong to firstTable or name
                        // it in their reference text, which keeps resolving to keys that can
                        // produce a clause here.
                        if (declaration.State != ReferenceState.Resolved && NeedResolveDeclaration(declaration, firstTable))
                            Resolver.Resolve(declaration, defaultOwners, false, loader);

                        Declaration clause = null;
                        // A key owned by the FROM-list table joins to the table it references with
                        // the key's own columns on the left; a key pointing at the FROM-list table
                        // joins to its owner with the columns swapped. Example: Orders(CustomerId)
                        // referencing Customers(Id), with Customers in the FROM list, gives a
                        // clause to Orders with Id on the left and CustomerId on the right.
                        if (declaration.Parent == firstTable)
                        {
                            clause = CreateClause(referenceFirstItem.Key, declaration.ReferencedDeclaration, declaration.Columns, declaration.ReferencedColumns, loader);
                        }
                        else if (declaration.ReferencedDeclaration == referenceFirstItem.Key.ReferencedDeclaration)
                        {
                            clause = CreateClause(referenceFirstItem.Key, declaration.Parent, declaration.ReferencedColumns, declaration.Columns, loader);
                        }

                        if (clause != null)
                            list.Add(clause);
                    }
                }
            }

            return list;
        }        

        private Dictionary<IDeclarationReference, List<string>> GetTableSources(IList<IScope> scopes, IIncompletesStorage loader)
        {
            Dictionary<IDeclarationReference, List<string>> result = null;

            foreach (IScope scope in scopes)
            {
                if (IsActiveScriptScope(scope))
                {
                    // Reads initialScriptScope rather than the loop's scope, and the result stays
                    // in the field for CreateClause.
                    fromListItem = FindFromListItem(initialScriptScope);
                    IList<IDeclaration> tableSources = fromListItem != null ? fromListItem.Members.GetMembersOfType(DeclarationType.TableSource) : null;
                    if (tableSources != null)
                    {
                        result = new Dictionary<IDeclarationReference, List<string>>();
                        foreach (IDeclarationReference reference in tableSources)
                        {
                            SubstituteMacroses(reference);

                            // Each table source is resolved after macro substitution; unresolved
                            // ones are left out of the map.
                            Resolver.Resolve(reference, defaultOwners, false, loader);
                            if (reference.State == ReferenceState.Resolved)
                                result.Add(reference, GetObjectDatabaseAttachment(reference.ReferencedDeclaration));
                        }
                        // Stops at the first active scope that has table sources, so a single FROM
                        // list feeds the map.
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Walks up from the parent of obj, not obj itself, to the nearest Database ancestor and
        /// returns its full name parts; null when obj is null or no Database ancestor exists.
        /// </summary>
        private List<string> GetObjectDatabaseAttachment(IDeclaration obj)
        {
            if (obj == null)
                return null;

            IDeclaration parent = obj.Parent;
            while (parent != null && parent.Type != DeclarationType.Database)
                parent = parent.Parent;

            return parent != null ? parent.GetFullName(Parameters.DefaultOwners) : null;
        }

        /// <summary>
        /// Matches part by part, ignoring case under the invariant culture: ["Sales"] and ["SALES"]
        /// match, ["Sales"] and ["Sales","x"] do not, and null matches only null.
        /// </summary>
        private bool CompareDatabaseAttachments(List<string> name1, List<string> name2)
        {
            if (name1 != null && name2 != null)
            {
                if (name1.Count != name2.Count)
                    return false;

                for (int i = 0; i < name1.Count; i++)
                {
                    if (String.Compare(name1[i], name2[i], StringComparison.InvariantCultureIgnoreCase) != 0)
                        return false;
                }
                return true;
            }

            return name1 == null && name2 == null;
        }

        /// <summary>
        /// True when the key belongs to candidate, or when the last part of the key's reference
        /// text names candidate, ignoring brackets; a text that splits into dbo and Orders is
        /// checked by Orders alone.
        /// </summary>
        private bool NeedResolveDeclaration(ForeignKeyDeclaration foreignKey, IDeclaration candidate)
        {
            if (foreignKey.Parent == candidate)
                return true;

            ISchemaObjectNameConverter converter = NameConverter;
            string[] prefixes = converter.Split(foreignKey.ReferenceText, true);
            return prefixes != null && prefixes.Length > 0 && converter.Compare(prefixes[prefixes.Length - 1], candidate.Name,
                ValidateOptions.IgnoreBrackets) == 0;
        }

        private Declaration CreateClause(IDeclarationReference leftTableReference, IDeclaration rightTable, List<string> leftColumns, List<string> rightColumns, IIncompletesStorage loader)
        {
            IDeclaration leftTable = leftTableReference.ReferencedDeclaration;
            if (leftTable == null || rightTable == null)
                return null;

            IDeclarationReference alias = null, conditionItem = null;

            // Takes the first resolved alias of the left table that comes after the table
            // reference and before the cursor; with none, alias stays null.
            IList<IDeclaration> aliases = fromListItem.Members.GetMembersOfType(DeclarationType.Alias);
            if (aliases != null)
            {
                foreach (IDeclarationReference aliasReference in aliases)
                {
                    if (!Resolver.Resolve(aliasReference, defaultOwners, false, loader)) continue;
                    if (aliasReference.ReferencedDeclaration == leftTable)
                    {
                        if (GetRelativePos(aliasReference, leftTableReference) <= 0 || GetRelativePos(aliasReference, position) >= 0)
                            continue;
                        alias = aliasReference;
                        break;
                    }
                }
            }

            ICompletionItem completionItem = rightTable as ICompletionItem;
            GenerationSettings settings = CreateGenerationSettings();
            string rightTableFullName = nameGenerator.Generate(completionItem, settings).Text;

            string[] nameParts = NameConverter.Split(rightTableFullName, false);
            // The last split part is the bare table name; whatever precedes it in the full name
            // becomes the schema prefix in GetColorInfo.
            string rightTableName = nameParts[nameParts.Length - 1];

            AliasGenerator aliasGenerator = nameGenerator.AliasGenerator;
            string newAlias = aliasGenerator.Generate(completionItem, settings).Text;

            // A generated alias becomes a resolved alias reference for the right table so the
            // condition can refer to it; with no alias, conditionItem stays null.
            if (!String.IsNullOrEmpty(newAlias))
                conditionItem = new ResolvedReferenceDeclaration(
                    newAlias, DeclarationType.Alias, -1, rightTable.Location, rightTable, true);

            List<TextColor> colorInfo = GetColorInfo(rightTableName, rightTableFullName, aliasGenerator.NeedGenerateAsClause, newAlias);

            // colorInfo is handed to GenerateCondition before GetName joins its pieces, so the
            // item text includes whatever that call adds after ON.
            GenerateCondition(colorInfo, GetDeclaration(alias, leftTable), GetDeclaration(conditionItem, rightTable), leftColumns, rightColumns);

            return new ClauseCompleteItem(GetName(colorInfo), new string[] { rightTable.Name }, colorInfo,
                DeclarationType.JoinClause, 3900);
        }

        /// <summary>
        /// Builds the clause head as colored pieces, with colors read from the text font options.
        /// Example: full name dbo.Orders, table Orders, alias o and AS required give dbo. in
        /// operator color, then Orders, AS, o and ON, which join to dbo.Orders AS o ON with keyword
        /// casing from GenerateKeyword.
        /// </summary>
        private List<TextColor> GetColorInfo(string rightTableName, string rightTableFullName, bool needAsKeyword, string alias)
        {
            SortedList<string, ColoredElement> colorSchemaElements = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
            Color identifierColor = ((ColoredElement)(TextElement)colorSchemaElements["Identifier"]).ForeColor;
            Color keywordColor = ((ColoredElement)(TextElement)colorSchemaElements["Keyword"]).ForeColor;
            Color operatorColor = ((ColoredElement)(TextElement)colorSchemaElements["Operator"]).ForeColor;

            List<TextColor> colorInfo = new List<TextColor>();
            // Takes the full name as ending with the table name; the prefix, which may be empty,
            // is colored as an operator.
            string schemaName = rightTableFullName.Substring(0, rightTableFullName.Length - rightTableName.Length);
            colorInfo.Add(new TextColor(schemaName, operatorColor));
            colorInfo.Add(new TextColor(rightTableName, identifierColor));
            if (!String.IsNullOrEmpty(alias))
            {
                if (needAsKeyword)
                    colorInfo.Add(new TextColor(nameGenerator.GenerateKeyword(" AS"), keywordColor));
                colorInfo.Add(new TextColor(" " + alias, identifierColor));
            }
            colorInfo.Add(new TextColor(nameGenerator.GenerateKeyword(" ON "), keywordColor));

            return colorInfo;
        }

        /// <summary>
        /// Joins the piece texts in order into the item text shown in the list.
        /// </summary>
        private string GetName(List<TextColor> colorInfo)
        {
            string name = String.Empty;
            foreach (TextColor strColor in colorInfo)
                name += strColor.Text;
            return name;
        }
    }
}
