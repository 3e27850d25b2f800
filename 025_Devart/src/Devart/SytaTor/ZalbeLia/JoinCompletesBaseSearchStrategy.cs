/*
 * Builds the parts a join completion needs: it finds the from-list item at the syntax context's
 * start position, compares declaration positions, and writes a colored column-equality condition
 * for two tables. The constructor captures that position, the default owners, the environment, the
 * syntax context and the options, and these feed the generation settings used by
 * GenerateCondition. Search runs the base scope search, but SearchInternal here yields an empty
 * list, so real results come from subclasses, which the protected constructor requires.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace Devart.SytaTor.ZalbeLia
{
    public class JoinCompletesBaseSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        /// <summary>
        /// Start of the syntax context; every position lookup and the default owners are taken at
        /// this point.
        /// </summary>
        protected Point position;
        protected NameGenerator nameGenerator;
        protected IDefaultNameMap defaultOwners;
        protected IZalbeLiaEnvironmentDescriptor environment;
        private ISyntaxContext syntaxContext;
        protected ZalbeLiaOptionGroup options;

        protected JoinCompletesBaseSearchStrategy(IIocContainer container, SearchStrategyParameters parameters, NameGenerator nameGenerator)
			: base(container, parameters)
        {
            position = parameters.SyntaxContext.Start;
            defaultOwners = parameters.Environment.GetDefaultOwners(position);
            this.nameGenerator = nameGenerator;
            environment = parameters.Environment;
            syntaxContext = parameters.SyntaxContext;
            options = container.Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;
        }

        #region IDeclarationSearchStrategy<IList<IDeclaration>> Members
        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            return this.SearchInScopes(scopes, loader);
        }
        #endregion

        /// <summary>
        /// Returns an empty list, so this class alone finds nothing; subclasses override it to
        /// produce completions.
        /// </summary>
        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
        {
            return new List<IDeclaration>();
        }

        /// <summary>
        /// Returns the from-list item whose region holds the start position. Returns null when the
        /// scope found there is not a ScriptScope or has no from-list items. Only references that
        /// are composite and typed FromListItem are kept, in the scope's own order.
        /// </summary>
        protected ICompositeDeclaration FindFromListItem(IScope scope)
        {
            var scriptScope = FindScope(scope, position) as ScriptScope;
            if (scriptScope == null)
            {
                return null;
            }

            var fliList = new List<ICompositeDeclaration>();
            foreach (IDeclarationReference decl in scriptScope.DeclarationReferences)
            {
                var fli = decl as ICompositeDeclaration;
                if (fli != null && fli.Type == DeclarationType.FromListItem)
                {
                    fliList.Add(fli);
                }
            }

            return GetFromListItemByPosition(fliList, position);
        }

        protected GenerationSettings CreateGenerationSettings()
        {
            var settings = new GenerationSettings();
            settings["SyntaxContext"] = this.syntaxContext; ;
            settings["Environment"] = this.environment;
            // Full names are requested only when the syntax context carries no search criteria.
            settings["FullName"] = this.syntaxContext.SearchCriteria.Count == 0;
            settings["DefaultOwners"] = defaultOwners;
            settings["ValidateTableVariable"] = true;
            settings["GenerateAlias"] = false;
            settings["GenerateAsClause"] = false;
            return settings;
        }

        /// <summary>
        /// Each item owns the text from its own start up to the next item's start, and the last
        /// item reaches to (MaxValue, MaxValue), so the items are expected in text order. For items
        /// starting on rows 2 and 5, a position on row 3 falls in the first span and one on row 9
        /// in the second. The first span whose Contains result is zero wins; an empty list gives
        /// null.
        /// </summary>
        private static ICompositeDeclaration GetFromListItemByPosition(List<ICompositeDeclaration> fliList, Point position)
        {
            if (fliList.Count <= 0)
                return null;

            for (int i = 0; i < fliList.Count; i++)
            {
                var fli = fliList[i];
                var span = new TextSpan
                {
                    Start = GetSpan(fli).Start,
                    End = (i < fliList.Count - 1) ? GetSpan(fliList[i + 1]).Start : new Point(Int32.MaxValue, Int32.MaxValue)
                };
                if (span.Contains(position) == 0)
                    return fli;
            }
            return null;
        }

        private static TextSpan GetSpan(IDeclaration declaration)
        {
            return declaration.Properties.GetProperty<TextSpan>("TextSpan");
        }

        /// <summary>
        /// Compares where decl1 starts with where decl2 ends, so a negative result means decl1
        /// begins before decl2 finishes.
        /// </summary>
        protected int GetRelativePos(IDeclaration decl1, IDeclaration decl2)
        {
            var span = decl2.Properties.GetProperty<TextSpan>("TextSpan");
            return GetRelativePos(decl1, span.End);
        }

        /// <summary>
        /// Orders by row first, then column. A start at (X 4, Y 10) against position (X 7, Y 10)
        /// gives -3, while a start on row 8 against row 10 gives -2 whatever the columns. Zero
        /// means the declaration starts exactly at the position.
        /// </summary>
        protected int GetRelativePos(IDeclaration decl, Point position)
        {
            var span = decl.Properties.GetProperty<TextSpan>("TextSpan");

            int result = span.Start.Y - position.Y;
            if (result != 0)
                return result;

            return span.Start.X - position.X;
        }

        /// <summary>
        /// Pairs leftColumns[i] with rightColumns[i], so rightColumns needs at least as many
        /// entries, and joins the pairs with the generated AND keyword. Each fragment is added to
        /// colorInfo in the same order it is appended, so the fragments concatenate to the returned
        /// string. An empty leftColumns gives an empty string.
        /// </summary>
        protected string GenerateCondition(List<TextColor> colorInfo, IDeclaration leftTable, IDeclaration rightTable,
            List<string> leftColumns, List<string> rightColumns)
        {
            SortedList<string, ColoredElement> colors = (SortedList<string, ColoredElement>)
                ServiceManager.Options.GetValue("Text", "FontColorsOptions");
            Color identColor = ((TextElement)colors["Identifier"]).ForeColor;
            Color keyColor = ((TextElement)colors["Keyword"]).ForeColor;

            GenerationSettings settings = this.CreateGenerationSettings();
            // Sets quoting on this call's own object, since CreateGenerationSettings builds a new
            // one each time.
            settings["QuotesKind"] = QuoteKind.Bracket;

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < leftColumns.Count; i++)
            {
                if (i > 0)
                {
                    string zz = string.Format(CultureInfo.InvariantCulture, " {0} ", nameGenerator.GenerateKeyword("AND"));
                    sb.Append(zz);
                    colorInfo.Add(new TextColor(zz, keyColor));
                }
                // The arguments are always passed right then left, so the reverse option writes
                // right = left and the default writes left = right.
                string condPart = options.ReverseOrderInJoinCondition 
                    ? "{0} = {1}" 
                    : "{1} = {0}";

                var rightCol = nameGenerator.GenerateConditionColumn(rightTable, rightColumns[i], GetTableGenerationSettings(settings, rightTable));
                var leftCol = nameGenerator.GenerateConditionColumn(leftTable, leftColumns[i], GetTableGenerationSettings(settings, leftTable));
                var cond = string.Format(CultureInfo.InvariantCulture, condPart, rightCol, leftCol);

                sb.Append(cond);
                colorInfo.Add(new TextColor(cond, identColor));
            }
            return sb.ToString();
        }

        protected string GetName(string name, string defaultValue)
        {
            if (string.IsNullOrEmpty(name))
            {
                return defaultValue;
            }
            return name;
        }

        protected IDeclaration GetDeclaration(IDeclaration declaration, IDeclaration defaultDeclaration)
        {
            if (declaration == null)
            {
                return defaultDeclaration;
            }
            return declaration;
        }

        /// <summary>
        /// When full names are on and the table's root is a linked server, works on a clone with
        /// FullName off. This leaves the shared settings unchanged for the other table. Otherwise
        /// it returns the same object.
        /// </summary>
        private GenerationSettings GetTableGenerationSettings(GenerationSettings settings, IDeclaration table)
        {
            if (!(bool)settings["FullName"])
            {
                return settings;
            }
            IDeclaration declaration = DeclarationExtensions.GetRoot(table);
            if ((declaration != null) && (declaration.Type == DeclarationType.LinkedServer))
            {
                settings = (settings.Clone() as GenerationSettings);
                settings["FullName"] = false;
            }
            return settings;
        }

        /// <summary>
        /// Only declaration references yield members: their referenced declaration is used, or its
        /// type declaration when it is typed and has one. Returns null for any other source, and
        /// also when that type declaration is not composite.
        /// </summary>
        protected IList<IDeclaration> GetMembersFromTable(BitSet type, IDeclaration source)
        {
            ICompositeDeclaration table = null;
            if (source is IDeclarationReference)
            {
                table = (ICompositeDeclaration)((IDeclarationReference)source).ReferencedDeclaration;
                if (table is ITypedDeclaration)
                {
                    ITypedDeclaration tblType = (ITypedDeclaration)table;
                    if (tblType != null && tblType.TypeDeclaration != null)
                    {
                        table = tblType.TypeDeclaration as ICompositeDeclaration;
                    }
                }
            }
            if (table == null)
                return null;
            return table.Members.GetMembersOfType(type);
        }
    }
}
