/*
 * Collects the declarations to show in a quick-info prompt and orders them. Search runs the base
 * tree search, then stable-sorts the hits with a priority comparer built from the correlated local
 * owners, so hits of equal priority keep their found order. The overrides steer the base search: a
 * lone criterion naming a macro short-circuits it, script scopes first try the declaration whose
 * text span holds the caret, and column-list prompts build one asterisk composite of table-source
 * columns. Each match is mapped back through the search stack to the name part under the caret,
 * and schema-level hits queue member and row-count loads in the incompletes storage.
 */
namespace SytaTor.ZalbeLia.Core.Internal
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Devart.SytaTor;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
    using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
    using Devart.SytaTor.ZalbeLia.Core.Search;
    using Devart.Shell;
    using Devart.Shell.Common;
    using Wintellect.PowerCollections;

    internal class QuickInfoDeclarationsSearchStrategy : TreeBasedDeclarationSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        /// <summary>
        /// Set the first time a column-list prompt reaches a script scope, so the asterisk
        /// composite is built once per strategy instance; later script scopes go to the caret
        /// lookup instead.
        /// </summary>
        private bool quickInfoByColumnCompleted;
        private readonly IQuickInfoContext _quickInfoContext;
        private readonly ISyntaxContext _syntaxContext;
        private readonly ICodeContext _codeContext;
        private readonly IZalbeLiaEnvironmentDescriptor _environment;

        public QuickInfoDeclarationsSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
                : base(container, parameters)
        {
            this._quickInfoContext = parameters.SyntaxContext as IQuickInfoContext;
            this._syntaxContext = parameters.SyntaxContext;
            this._codeContext = parameters.CodeContext;
            this._environment = parameters.Environment;
        }

        private TableSourceColumnsSearcher tableSourceColumnsSearcher;

        /// <summary>
        /// Created on first use and then reused for as long as this strategy lives.
        /// </summary>
        private TableSourceColumnsSearcher getTableSourceColumnsSearcher()
        {
            return tableSourceColumnsSearcher ?? (tableSourceColumnsSearcher = new TableSourceColumnsSearcher(Container, Resolver, Parameters));
        }

        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage unknownDecls)
        {
            var declarations = this.SearchInScopes(scopes, unknownDecls);
            var owners = Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils.ZalbeLiaExtensionUtils.GetLocalOwnersCorrelated(ServiceManager.GetService<IDeclarationRepository>(), this._syntaxContext, this._codeContext, this._environment);
            var comparer = this.Container.Resolve<IDeclarationsPriorityManager>().GetComparer(this._syntaxContext, this._codeContext, owners.Result, true);
            Algorithms.StableSortInPlace(declarations, comparer);
            return declarations;
        }

        public IList<IDeclaration> FilterResults(IList<IDeclaration> declarations)
        {
            return DeclarationFilter.FilterBuiltInVariables(declarations);
        }

        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage unknowns)
        {
            // Only a single-part name can be a macro; the macro name must match exactly, case
            // included, and then no scope is searched.
            if (this.Parameters.SyntaxContext.SearchCriteria.Count == 1)
            {
                string name = this.Parameters.SyntaxContext.SearchCriteria.First().Text;
                IDeclaration decl = this.Macroses?.FirstOrDefault(f => f.Name == name);
                if (decl != null)
                {
                    return new List<IDeclaration> { decl };
                }
            }

            return base.SearchInternal(scopes, unknowns);
        }

        protected override List<IDeclaration> SearchDeclarations(IScope scope, IIncompletesStorage unknownDecls)
        {
            List<IDeclaration> declarations = new List<IDeclaration>();

            QuickInfoPromptType promptType = this._quickInfoContext.Type;
            if (scope is ScriptScope scriptScope)
            {
                if (!this.quickInfoByColumnCompleted && promptType == QuickInfoPromptType.ColumnList)
                {
                    this.quickInfoByColumnCompleted = true;
                    var columns = this.getTableSourceColumnsSearcher().GetColumns(scope, unknownDecls);
                    List<IDeclaration> aliases = columns.Item1;
                    List<IDeclaration> embeddedColumns = columns.Item2;
                    var varsforNames = columns.Item3;

                    // With no aliases nothing is added, even when embedded columns or named-list
                    // variables were found.
                    if (aliases.Count > 0)
                    {
                        // Members are added through Clone in the order aliases, embedded columns,
                        // named-list variables.
                        CompositeDeclaration compositeDeclaration = new CompositeDeclaration(ZalbeLiaSR.AsteriskDeclarationCaption, DeclarationType.MultiColumn, null, scope.Location);
                        foreach (var alias in aliases)
                        {
                            compositeDeclaration.Members.Add((IDeclaration)alias.Clone());
                        }

                        foreach (var embeddedColumn in embeddedColumns)
                        {
                            compositeDeclaration.Members.Add((IDeclaration)embeddedColumn.Clone());
                        }

                        foreach (var columnsForNamedList in varsforNames)
                        {
                            compositeDeclaration.Members.Add((IDeclaration)columnsForNamedList.Clone());
                        }

                        declarations.Add(compositeDeclaration);
                    }
                }
                else
                {
                    // Reached by other prompt types and by column-list prompts after the composite
                    // was built; a caret hit ends this scope's search with that single
                    // declaration.
                    IDeclaration decl = this.FindQuickInfoDeclaration(scriptScope.GetAllDeclarations(), unknownDecls);
                    if (decl != null)
                    {
                        return new List<IDeclaration> { decl };
                    }
                }
            }

            // Column-list prompts never fall back to the base search: they return the composite,
            // or an empty list.
            return (promptType == QuickInfoPromptType.ColumnList)
                ? declarations
                : base.SearchDeclarations(scope, unknownDecls);
        }

        /// <summary>
        /// A candidate must have properties, must not be a built-in reference, must have a TextSpan
        /// property or be a ScriptVirtualOwner, and must carry a ScriptMoniker equal to the initial
        /// script scope's moniker.
        /// </summary>
        private bool IsQuickInfoDeclaration(IDeclaration declaration)
        {
            IDeclarationProperties properties = declaration.Properties;
            if (properties != null && !properties.IsPropertySupported("BuiltInReference"))
            {
                if ((properties.IsPropertySupported("TextSpan") ||
                    declaration is ScriptVirtualOwner) &&
                    properties.IsPropertySupported("ScriptMoniker"))
                {
                    return properties.GetProperty<string>("ScriptMoniker") ==
                        this.initialScriptScope.Location.Moniker;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first candidate whose span holds the caret, resolving it against the default
        /// owners first. A candidate without the caret is searched into only when it is composite
        /// and the code context sets DeclarationExpected. Null or empty input gives null.
        /// </summary>
        private IDeclaration FindQuickInfoDeclaration(IList<IDeclaration> declarations, IIncompletesStorage unknownDecls)
        {
            IDeclaration result = null;
            if (declarations != null && declarations.Count > 0)
            {
                foreach (var declaration in declarations)
                {
                    if (this.IsQuickInfoDeclaration(declaration))
                    {
                        TextSpan spanProperty = declaration.Properties.GetProperty<TextSpan>("TextSpan");
                        // A Contains result of 0 is treated as the caret lying inside the span.
                        if (spanProperty != null && spanProperty.Contains(this._quickInfoContext.Position) == 0)
                        {
                            this.Resolver.Resolve(declaration, this.Parameters.DefaultOwners, false, unknownDecls);
                            result = declaration;
                            break;
                        }
                        else if (declaration is ICompositeDeclaration declParent && Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils.ZalbeLiaExtensionUtils.GetFlag(this.Parameters.CodeContext, "DeclarationExpected"))
                        {
                            result = this.FindQuickInfoDeclaration(declParent.Members.GetAllMembers(), unknownDecls);
                            if (result != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        protected override IList<IDeclaration> GetMembers(IDeclaration decl, IDeclarationSearchCriteria criteria, IIncompletesStorage unknownDecls)
        {
            // Widens the caller's criteria in place so that members of a select-list alias include
            // column aliases; the change stays on the criteria object after the call.
            if (decl.Type == DeclarationType.SelectListAlias)
            {
                criteria.TypeFilter |= DeclarationType.ColumnAlias;
            }

            return base.GetMembers(decl, criteria, unknownDecls);
        }

        protected override void ProcessMatch(List<IDeclaration> foundDeclarations, DeclarationMatch match, IIncompletesStorage unknownDecls)
        {
            // Once any schema-level object has been found, further matches are ignored, as are
            // matches on a ScriptVirtualOwner.
            if (!foundDeclarations.Any(e => (e.Type & DeclarationType.SchemaLevelObjects) != DeclarationType.None) &&
                !(match.Declaration is ScriptVirtualOwner))
            {
                base.ProcessMatch(foundDeclarations, match, unknownDecls);
            }
        }

        protected override void MatchedDeclarationHandler(List<IDeclaration> foundDeclarations, DeclarationMatch match, IIncompletesStorage unknownDecls)
        {
            // The match is mapped to the declaration under the caret's name part, which may differ
            // from the match itself; a null mapping adds nothing.
            IDeclaration decl = this.GetSearchedDeclaration(this.GetSearchStack(match.Declaration));
            if (decl != null)
            {
                if ((decl.Type & DeclarationType.SchemaLevelObjects) != DeclarationType.None)
                {
                    // For a non-final reference the referenced declaration receives the load
                    // requests, while decl itself is still what gets added.
                    ICompositeDeclaration declaration = (decl is IDeclarationReference refe && refe.State != ReferenceState.Final && refe.ReferencedDeclaration != null)
                                                            ? (refe.ReferencedDeclaration as ICompositeDeclaration)
                                                            : (decl as ICompositeDeclaration);
                    if (declaration != null)
                    {
                        // Loads are only queued in unknownDecls: members by LoadUpMask, and
                        // RowCount while its status is unknown.
                        if (declaration.Members.NeedLoadMembers)
                        {
                            unknownDecls.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(declaration, declaration.Members.LoadUpMask));
                        }

                        if (declaration.CheckPropertyStatus("RowCount", PropertyStatus.Unknown))
                        {
                            unknownDecls.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(declaration, "RowCount"));
                        }
                    }
                }

                foundDeclarations.Add(decl);
            }
        }

        /// <summary>
        /// Builds the chain as the reversed searchStack snapshot with the match appended, so the
        /// match is always the chain's last entry.
        /// </summary>
        private List<IDeclaration> GetSearchStack(IDeclaration match)
        {
            var fullChain = new List<IDeclaration>();
            var ss = searchStack.ToArray();
            fullChain.AddRange(ss.Reverse());
            fullChain.Add(match);
            return fullChain;
        }

        /// <summary>
        /// Aligns the search criteria with the chain from the right, one criterion per chain entry,
        /// and returns the aligned entry at the active name-part index. Example: criteria dbo, t, c
        /// with chain db, dbo, t, c and active index 2 align c, t, dbo, and the loop ends at index
        /// 0 with lastCriteria -1; since -1 &lt;= 0 and 2 &lt; 3, c is returned. A chain shorter
        /// than the criteria ends with index -1 below lastCriteria, giving null.
        /// </summary>
        private IDeclaration GetSearchedDeclaration(List<IDeclaration> fullChain)
        {
            Tracer.WriteInfoLine(GetQuickInfoSearchInfo(fullChain));
            int activeNamePart = this._quickInfoContext.ActiveNamePartIndex;
            List<CriteriaInfo> _searchCriteria = this._quickInfoContext.SearchCriteria;
            List<IDeclaration> searchedChain = new List<IDeclaration>(fullChain.Count);

            int lastCriteria = _searchCriteria.Count - 1;
            int index = fullChain.Count - 1;
            for (; lastCriteria >= 0 && index >= 0; index--)
            {
                // A macro named like the criterion takes the reference's place in the aligned
                // chain, and the index skips one extra chain entry for each reference name after
                // the first.
                IDeclaration match = this.Macroses?.FirstOrDefault(decl => decl.Name == _searchCriteria[lastCriteria].Text);
                if (match is IDeclarationReference reference)
                {
                    searchedChain.Insert(0, reference);
                    if (reference.ReferenceNames != null)
                    {
                        index -= reference.ReferenceNames.Length - 1;
                    }
                }
                else if (string.Compare(_searchCriteria[lastCriteria].Text, fullChain[index].Name, true) == 0 || string.IsNullOrEmpty(_searchCriteria[lastCriteria].Text))
                {
                    // Names compare ignoring case, and an empty criterion text accepts any entry.
                    searchedChain.Insert(0, fullChain[index]);
                }
                else if (_searchCriteria[lastCriteria].Arguments != null &&
                    lastCriteria > 0 &&
                    string.Compare(_searchCriteria[--lastCriteria].Text, fullChain[index].Name, true) == 0)
                {
                    // A criterion with arguments that does not match is merged with the criterion
                    // before it, which must match instead; the active index moves down when it
                    // lies past that earlier criterion, keeping it aligned with the shorter chain.
                    searchedChain.Insert(0, fullChain[index]);
                    if (lastCriteria < activeNamePart)
                    {
                        --activeNamePart;
                    }
                }
                else
                {
                    return null;
                }

                --lastCriteria;
            }

            // lastCriteria <= index rejects runs where criteria were still unaligned when the
            // chain ran out.
            if (lastCriteria <= index && activeNamePart < searchedChain.Count)
            {
                return searchedChain[activeNamePart];
            }

            return null;
        }

        /// <summary>
        /// Formats the chain's names, database object kinds and CLR types, plus the criteria, into
        /// the trace text written before alignment.
        /// </summary>
        private string GetQuickInfoSearchInfo(List<IDeclaration> fullChain)
        {
            StringBuilder parseInfo = new StringBuilder();
            parseInfo.AppendFormat("GetSearchedDeclaration. fullChainCount = {0} SearchCriteriaCount = {1} ActiveNamePart = {2} \r\n", fullChain.Count, this._quickInfoContext.SearchCriteria.Count, this._quickInfoContext.ActiveNamePartIndex);
            parseInfo.Append("fullChain: ");
            foreach (var dts in fullChain)
            {
                parseInfo.AppendFormat("\"{0}\" ({1}) ({2}); ", dts.Name, DeclarationType.ToDbObjectConstant(dts.Type), dts.GetType());
            }

            parseInfo.Append("\r\nSearchCriteria: ");
            foreach (var criteria in this._quickInfoContext.SearchCriteria)
            {
                parseInfo.AppendFormat("\"{0}\"; ", criteria);
            }

            return parseInfo.ToString();
        }
    }
}
