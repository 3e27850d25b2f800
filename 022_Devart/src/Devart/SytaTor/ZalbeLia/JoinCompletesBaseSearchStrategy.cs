using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.UI;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Collects information about JOIN completes in the script.
    /// </summary>
    public class JoinCompletesBaseSearchStrategy : ScriptScopeSearchStrategy,
        IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        #region ScriptScopeSearchStrategy implementation

        /// <summary>
        /// Initializes a new instance of the <see cref="JoinCompletesBaseSearchStrategy"/> class. 
        /// </summary>
        /// <param name="container">Ioc container</param>
        /// <param name="parameters">Parameters of search strategies</param>
        /// <param name="nameGenerator">Name Generator</param>
        protected JoinCompletesBaseSearchStrategy(IIocContainer container, SearchStrategyParameters parameters, NameGenerator nameGenerator)
            : base(container, parameters)
        {
            // Every position comparison in this strategy is made against the start of the syntax
            // context, so this value is taken once at construction.
            position = parameters.SyntaxContext.Start;
            defaultOwners = parameters.Environment.GetDefaultOwners(position);
            this.nameGenerator = nameGenerator;

            environment = parameters.Environment;
            syntaxContext = parameters.SyntaxContext;
            // The cast uses "as", so options is null when the factory's option group is not a
            // ZalbeLiaOptionGroup, and GenerateCondition and CorrectSettings would then fail on
            // access.
            options = container.Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;
            
        }

        /// <summary>
        /// Searches in the set of scopes.
        /// </summary>
        /// <param name="scopes">Scopes in which serch should perfomed.</param>
        /// <param name="loader">Storage in which we search the declarations.</param>
        /// <returns>Set of declarations found in the scope.</returns>
        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            // Search delegates to the base scope walk, which ends in SearchInternal; derived
            // classes supply the actual results there.
            return SearchInScopes(scopes, loader);
        }

        /// <summary>
        /// Filters the results of the search.
        /// </summary>
        /// <param name="list">Set of search results.</param>
        /// <returns>Filtered list of search results.</returns>
        public IList<IDeclaration> FilterResults(IList<IDeclaration> list)
        {
            return list;
        }
        
        /// <summary>
        /// Searches in the set of scopes. The semantic tag found, is added to the input/output set of semantic tags.
        /// </summary>
        /// <param name="scopes">Scopes in which serch should perfomed.</param>
        /// <param name="loader">Storage in which we search the semantic tags.</param>
        /// <returns>Set of declarations found in the scope (not incorporated to the returned set).</returns>
        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
        {
            // The base produces an empty, writable list that derived strategies add their join
            // suggestions to.
            return new List<IDeclaration>();
        }

        /// <summary>
        /// Finds the FROM list item of the script scope at the current position.
        /// </summary>
        /// <param name="scope">Currently processed scope.</param>
        /// <returns>FROM list item at the current position or <see langword="null"/> if there is none.</returns>
        protected ICompositeDeclaration FindFromListItem(IScope scope)
        {
            // Only a ScriptScope at the current position can hold FROM list items; any other scope
            // kind gives null.
            ScriptScope scriptScope = FindScope(scope, position) as ScriptScope;
            if (scriptScope == null)
                return null;

            List<ICompositeDeclaration> list = new List<ICompositeDeclaration>();
            foreach (IDeclarationReference reference in scriptScope.DeclarationReferences)
            {
                ICompositeDeclaration declaration = reference as ICompositeDeclaration;
                // Only FROM list items are kept, in the order the scope lists its references,
                // which GetLast treats as text order.
                if (declaration != null && declaration.Type == DeclarationType.FromListItem)
                    list.Add(declaration);
            }
            // Of several FROM lists in the scope, the one whose range covers the caret is chosen.
            return GetLast(list, position);
        }

        /// <summary>
        /// Create settings for the generation.
        /// </summary>
        /// <returns>Settings of the text GenerationSettings.</returns>
        protected GenerationSettings CreateGenerationSettings()
        {
            return new GenerationSettings()
            {
                ["SyntaxContext"] = syntaxContext,
                ["Environment"] = environment,
                ["FullName"] = syntaxContext.SearchCriteria.Count == 0,
                ["DefaultOwners"] = defaultOwners,
                ["ValidateTableVariable"] = true,
                ["GenerateAlias"] = false,
                ["GenerateAsClause"] = false
            };
        }
        #endregion

        #region Position comparison methods

        /// <summary>
        /// Gets the element of the list whose span contains the specified position.
        /// </summary>
        /// <param name="items">List of declarations.</param>
        /// <param name="position">Position to compare with.</param>
        /// <returns>Declaration whose span contains the specified position or <see langword="null"/> if there is no such declaration.</returns>
        private static ICompositeDeclaration GetLast(List<ICompositeDeclaration> items, Point position)
        {
            // An empty list has no span to test, so null is returned at once.
            if (items.Count <= 0)
                return null;

            for (int i = 0; i < items.Count; i++)
            {
                ICompositeDeclaration item = items[i];
                // Each item's range runs from its own start to the start of the next item, so gaps
                // between FROM lists belong to the earlier one. For example, with items starting
                // at rows 2 and 10, a caret at row 7 falls to the first item.
                TextSpan span = new TextSpan()
                {
                    Start = GetTextSpan(item).Start,
                    End = i < items.Count - 1 ? GetTextSpan(items[i + 1]).Start : new Point(int.MaxValue, int.MaxValue)
                };
                // Contains returns 0 when the position lies inside the span.
                if (span.Contains(position) == 0)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Gets the text span of the declaration.
        /// </summary>
        /// <param name="declaration">Declaration.</param>
        /// <returns>Text span of the declaration.</returns>
        private static TextSpan GetTextSpan(IDeclaration declaration)
        {
            return declaration.Properties.GetProperty<TextSpan>("TextSpan");
        }

        /// <summary>
        /// Gets relative position of decl2 with respect to decl1.
        /// </summary>
        /// <param name="decl1">Source declaration.</param>
        /// <param name="decl2">Target declaration.</param>
        /// <returns>
        /// Returns -1 if decl2 is positioned BEFORE decl1, returns 0 if they are
        /// at the same position, returns 1 if decl2 is positioned AFTER decl1.
        /// </returns>
        protected int GetRelativePos(IDeclaration decl1, IDeclaration decl2)
        {
            var span = decl2.Properties.GetProperty<TextSpan>("TextSpan");
            // Only the end of decl2 is compared with decl1's start; the ends of decl1 and the
            // start of decl2 play no part.
            return GetRelativePos(decl1, span.End);
        }

        /// <summary>
        /// Gets relative position of position with respect to decl.
        /// </summary>
        /// <param name="decl">Source declaration.</param>
        /// <param name="position">Target position.</param>
        /// <returns>
        /// Returns -1 if decl is positioned BEFORE position, returns 0 if they are
        /// at the same position, returns 1 if decl is positioned AFTER position.
        /// </returns>
        protected int GetRelativePos(IDeclaration decl, Point position)
        {
            var span = decl.Properties.GetProperty<TextSpan>("TextSpan");
            // Rows are compared first and columns only on the same row. The result is a signed
            // distance, not just -1, 0 or 1, so callers must test only its sign. For example, a
            // start at (5,3) against a position at (9,3) gives -4.
            int res = span.Start.Y - position.Y;
            return res != 0 ? res : span.Start.X - position.X;
        }

        #endregion

        #region Helper methods
        /// <summary>
        /// Generate condition text.
        /// </summary>
        /// <param name="colorInfo">Colored parts of the generated text.</param>
        /// <param name="leftTable">Left table.</param>
        /// <param name="rightTable">Right table.</param>
        /// <param name="leftColumns">Left keys.</param>
        /// <param name="rightColumns">Right keys.</param>
        protected string GenerateCondition(List<TextColor> colorInfo, IDeclaration leftTable, IDeclaration rightTable,
            IList<string> leftColumns, IList<string> rightColumns)
        {
            SortedList<string, ColoredElement> colorOptions =
                (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
            // The identifier and keyword colours come from the editor's font settings so the
            // preview matches the text as it will be highlighted.
            Color identifierColor = (colorOptions["Identifier"] as TextElement).ForeColor;
            Color keywordColor = (colorOptions["Keyword"] as TextElement).ForeColor;

            var settings = CreateGenerationSettings();
            // The quote kind is set on a fresh settings object created for this call, so other
            // generation keeps its own defaults.
            settings["QuotesKind"] = QuoteKind.DoubleQuote;

            StringBuilder condition = new StringBuilder();
            // Both column lists are indexed together; rightColumns must have at least as many
            // items as leftColumns.
            for (int i = 0; i < leftColumns.Count; i++)
            {
                // AND separates the column pairs, so a single-column key gives one equality and no
                // keyword.
                if (i > 0)
                {
                    string text = string.Format(CultureInfo.InvariantCulture, " {0} ", nameGenerator.GenerateKeyword("AND"));
                    condition.Append(text);
                    colorInfo.Add(new TextColor(text, keywordColor));
                }

                // The format arguments are always (right, left), so this option decides which
                // table's column appears first in each equality.
                string format = options.ReverseOrderInJoinCondition ? "{0} = {1}" : "{1} = {0}";
                // Each side gets its own settings copy, because whether the name is qualified
                // depends on that table's root.
                string right = nameGenerator.GenerateConditionColumn(rightTable, rightColumns[i], CorrectSettings(settings, rightTable));
                string left = nameGenerator.GenerateConditionColumn(leftTable, leftColumns[i], CorrectSettings(settings, leftTable));
                string text2 = string.Format(CultureInfo.InvariantCulture, format, right, left);
                condition.Append(text2);
                colorInfo.Add(new TextColor(text2, identifierColor));
            }
            return condition.ToString();
        }

        protected string GetName(string name, string defaultValue)
        {
            return String.IsNullOrEmpty(name) ? defaultValue : name;
        }

        protected IDeclaration GetDeclaration(IDeclaration declaration, IDeclaration defaultDeclaration)
        {
            return declaration ?? defaultDeclaration;
        }

        private GenerationSettings CorrectSettings(GenerationSettings settings, IDeclaration current)
        {
            // When full names are already off, nothing can change, and the shared settings are
            // returned without copying.
            if ((bool)settings["FullName"] == false)
                return settings;
            
            IDeclaration root = current.GetRoot();
            IDefaultNameMap defaultNames = (IDefaultNameMap)settings["DefaultOwners"];
            // Because && binds tighter than ||, this is one of two cases: either the root is a
            // linked server, or the default-schema option is off and the root is the current
            // default database. Either case drops the qualification.
            if (root != null && root.Type == DeclarationType.LinkedServer
                || options.IsOptionSupported("IncludeDefaultSchema")
                && !(bool)options.GetValue("IncludeDefaultSchema")
                && root != null && root.Type == DeclarationType.Database
                && NameConverter.Compare(defaultNames.GetCurrentOwner(DeclarationType.Database), root.Name) == 0)
            {
                // we don't need full name
                settings = settings.Clone() as GenerationSettings;
                settings["FullName"] = false;
            }
            return settings;
        }

        /// <summary>
        /// Gets the declarations list if declaration is a table or table alias.
        /// </summary>
        /// <param name="type">Conditions for the generation of declarations' list.</param>
        /// <param name="source">Source declaration.</param>
        /// <returns>List of the source declaration's members.</returns>
        protected IList<IDeclaration> GetMembersFromTable(BitSet type, IDeclaration source)
        {
            ICompositeDeclaration composite = null;
            // Only references give members; a plain declaration yields null.
            if (source is IDeclarationReference)
            {
                composite = (ICompositeDeclaration)((IDeclarationReference)source).ReferencedDeclaration;
                ITypedDeclaration typed = composite as ITypedDeclaration;
                // A typed declaration, such as a table variable of a table type, is replaced by
                // its type so that the columns come from that type.
                if (typed != null && typed.TypeDeclaration != null)
                    composite = typed.TypeDeclaration as ICompositeDeclaration;
            }
            if (composite == null) return null;
            return composite.Members.GetMembersOfType(type);
        }
        #endregion

        #region Protected fields
        /// <summary>
        /// Position in the code.
        /// </summary>
        protected Point position;

        /// <summary>
        /// Default name map
        /// </summary>
        protected IDefaultNameMap defaultOwners;

        /// <summary>
        /// Name generator object.
        /// </summary>
        protected NameGenerator nameGenerator;

        /// <summary>
        /// Environment description.
        /// </summary>
        protected IZalbeLiaEnvironmentDescriptor environment;

        protected ZalbeLiaOptionGroup options;

        #endregion

        private ISyntaxContext syntaxContext;
    }
}
