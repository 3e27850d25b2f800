/*
 * Finds the declarations to show in a Quick Info tooltip for the name under the cursor. A lone
 * name that matches a macro is answered directly. Otherwise each scope is searched: for a
 * table-columns prompt the table-source columns are gathered once into a single asterisk
 * composite, and for other prompts matching declarations from the current script are tried before
 * the base tree search. Tree matches are mapped back onto the dotted name being hovered, by
 * walking the search criteria and the match chain from their ends. Search then stable-sorts the
 * results with a priority comparer built from the correlated local owners.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.Cache;
using Devart.SytaTor.Intellisense.Detection;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.DeclarationRepository.DbObjectModels;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.TaskProcessing;
using Devart.SytaTor.ZalbeLia.Services;
using Wintellect.PowerCollections;

namespace FoDi
{
    /// <summary>
    /// Поиск деклараций для Quick Info
    /// </summary>
    internal class QuickInfoSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        /// <summary>
        /// Set by an `as` cast, so it is null when the syntax context is not a Quick Info context;
        /// the search methods read its Type, Position, SearchCriteria and ActiveNamePartIndex
        /// without a null check.
        /// </summary>
        private readonly IQuickInfoContext quickInfoContext;
        private readonly ISyntaxContext syntaxContext;
        private readonly ICodeContext codeContext;
        private readonly IZalbeLiaEnvironmentDescriptor environment;

        public QuickInfoSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
            quickInfoContext = parameters.SyntaxContext as IQuickInfoContext;
            syntaxContext = parameters.SyntaxContext;
            codeContext = parameters.CodeContext;
            environment = parameters.Environment;
            Resolver = container.Resolve<IDeclarationResolver>(parameters.Environment);
        }

        /// <summary>
        /// Set on the first table-columns search, so the asterisk composite is built at most once
        /// per strategy instance even when several script scopes are searched.
        /// </summary>
        private bool columnsSearched;
        private TableSourceColumnsSearcher columnsSearcher;
        /// <summary>
        /// Creates the columns searcher lazily, on first use, and reuses it for later scopes.
        /// </summary>
        private TableSourceColumnsSearcher GetColumnsSearcher()
        {
            if (columnsSearcher == null)
            {
                columnsSearcher = new TableSourceColumnsSearcher(Container, Resolver, Parameters);
            }
            return columnsSearcher;
        }

        /// <summary>
        /// Runs the scope search, then orders the hits by declaration priority for the current code
        /// context. StableSortInPlace keeps the search order among hits the comparer ranks equal.
        /// The correlated local owners are read through `.Result` before sorting.
        /// </summary>
        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage incStorage, System.Threading.CancellationToken token)
        {
            IList<IDeclaration> list = SearchInScopes(scopes, incStorage, token);
            LocalOwners localOwners = ServiceManager.GetService<IDeclarationRepository>().GetLocalOwnersCorrelated(syntaxContext, codeContext, environment).Result;
            DeclarationPriorityComparer comparer = new DeclarationPriorityComparer(Container.Resolve<IDeclarationsPriorityManager>().GetComparer(codeContext.Id), true, syntaxContext, codeContext, localOwners, true);
            Algorithms.StableSortInPlace(list, comparer);
            return list;
        }

        public IList<IDeclaration> FilterResults(IList<IDeclaration> list)
        {
            // Removes built-in variables from the sorted list before it is shown.
            return DeclarationFilter.FilterBuiltInVariables(list);
        }

        /// <summary>
        /// With exactly one search criterion, a macro whose name equals that text is returned alone
        /// and no scope is searched; with zero or several criteria, or no macro match, the base
        /// search runs.
        /// </summary>
        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage incStorage, System.Threading.CancellationToken token)
        {
            if (Parameters.SyntaxContext.SearchCriteria.Count == 1)
            {
                string str = Parameters.SyntaxContext.SearchCriteria.First<CriteriaInfo>().Text;
                // Macros may be null, in which case no shortcut is taken.
                IDeclaration fistDecl = (Macroses != null) ? Macroses.FirstOrDefault(f => f.Name == str) : null;
                if (fistDecl != null)
                {
                    return new List<IDeclaration>() { fistDecl };
                }
            }
            return base.SearchInternal(scopes, incStorage, token);
        }

        /// <summary>
        /// A table-columns prompt never reaches the base search: only a script scope can
        /// contribute, and only on the first such call. Other prompts try the script's own
        /// declarations first and fall back to the base search when nothing is found.
        /// </summary>
        protected override List<IDeclaration> SearchInScopeInternal(IScope scope, IIncompletesStorage incStorage, System.Threading.CancellationToken token)
        {
            List<IDeclaration> result = new List<IDeclaration>();
            QuickInfoPromptType quickInfoPromptType = quickInfoContext.Type;
            var scriptScope = scope as ScriptScope;
            if (scriptScope != null)
            {
                if (!columnsSearched && quickInfoPromptType == QuickInfoPromptType.TableColumns)
                {
                    columnsSearched = true;
                    // The tuple carries three lists of column declarations; all three are merged
                    // below into one composite.
                    var tuple = GetColumnsSearcher().GetColumns(scope, incStorage);
                    if (tuple.Item1.Count > 0)
                    {
                        // The composite is given id -1 and the scope's location; its members are
                        // clones, so the columns searcher's own declarations are not placed inside
                        // it.
                        CompositeDeclaration declaration = new CompositeDeclaration(ZalbeLiaSR.AsteriskDeclarationCaption, DeclarationType.MultiColumn, -1, scope.Location);
                        foreach (IDeclaration item in tuple.Item1)
                        {
                            declaration.Members.Add((IDeclaration)item.Clone());
                        }
                        foreach (IDeclaration item in tuple.Item2)
                        {
                            declaration.Members.Add((IDeclaration)item.Clone());
                        }
                        foreach (IDeclaration item in tuple.Item3)
                        {
                            declaration.Members.Add((IDeclaration)item.Clone());
                        }
                        // Added only when the first list has at least one column; if it is empty,
                        // nothing is added, even when the other two lists have entries.
                        result.Add(declaration);
                    }
                }
                else if (quickInfoPromptType != QuickInfoPromptType.TableColumns)
                {
                    IDeclaration decl = SearchInDeclarations(scriptScope.GetAllDeclarations(), incStorage, token);
                    if (decl != null)
                    {
                        return new List<IDeclaration>() { decl };
                    }
                }
            }
            
            // Scopes that are not script scopes, and script scopes searched after the first,
            // return an empty list here for a table-columns prompt.
            if (quickInfoPromptType == QuickInfoPromptType.TableColumns)
            {
                return result;
            }
            return base.SearchInScopeInternal(scope, incStorage, token);
        }

        /// <summary>
        /// Keeps only declarations written in the script being edited: not built-in references,
        /// having a text span (or being a script virtual owner), and carrying a ScriptMoniker equal
        /// to the moniker of the initial script scope.
        /// </summary>
        private bool IsScriptDeclaration(IDeclaration decl)
        {
            IDeclarationProperties p = decl.Properties;
            return p != null
                && !p.IsPropertySupported("BuiltInReference")
                && (p.IsPropertySupported("TextSpan") || decl is ScriptVirtualOwner) // исключаем предопределенные переменные
                && (p.IsPropertySupported("ScriptMoniker")) // скрипт
                && (p.GetProperty<string>("ScriptMoniker") == initialScriptScope.Location.Moniker); // токен из того же скрипта, что и декларация
        }

        /// <summary>
        /// Returns the first script declaration in list order that passes the TextSpan check below,
        /// resolving it before returning it. When the code context has the DeclarationExpected
        /// flag, composite declarations are searched recursively through all their members. Returns
        /// null on a null or empty list.
        /// </summary>
        private IDeclaration SearchInDeclarations(IList<IDeclaration> dList, IIncompletesStorage incStorage, System.Threading.CancellationToken token)
        {
            IDeclaration foundDecl = null;
            if (dList != null && dList.Count > 0)
            {
                foreach (IDeclaration decl in dList)
                {
                    if (IsScriptDeclaration(decl)) // исключаем предопределенные переменные
                    {
                        // если декларация описана ниже позиции текущего токена - это не декларация, которую ищем
                        TextSpan ts = decl.Properties.GetProperty<TextSpan>("TextSpan");
                        // A null span skips the match, though a composite declaration can still be
                        // searched through its members below.
                        if (ts != null && ts.Contains(quickInfoContext.Position) == 0)
                        {
                            // разрешаем ссылку на декларацию (обязательно, иначе ReturnType заполняется, как R (R/A??))
                            Resolver.Resolve(decl, Parameters.DefaultOwners, false, incStorage, token);
                            foundDecl = decl;
                            break;
                        }

                        ICompositeDeclaration composite = decl as ICompositeDeclaration;
                        if (composite != null && Parameters.CodeContext.GetFlag("DeclarationExpected"))
                        {
                            foundDecl = this.SearchInDeclarations(composite.Members.GetAllMembers(), incStorage, token);
                            if (foundDecl != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return foundDecl;
        }

        /// <summary>
        /// Once the result holds any schema-level object, later matches are ignored; script virtual
        /// owners are never passed on. So the first schema-level object found is kept and later
        /// matches are not added after it.
        /// </summary>
        protected override void ProcessMatch(List<IDeclaration> result, TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage incStorage)
        {
            if (!result.Any(delegate(IDeclaration e) { return (e.Type & DeclarationType.SchemaLevelObjects) != DeclarationType.None; }) && !(match.Declaration is ScriptVirtualOwner))
            {
                base.ProcessMatch(result, match, incStorage);
            }
        }

        /// <summary>
        /// Turns a tree match into the declaration for the hovered part of the dotted name. For
        /// schema-level objects it loads what the tooltip needs: missing members, and the row count
        /// when that property is only a placeholder marked Fake. These are queued as short-query
        /// updates in the incompletes storage, not loaded here.
        /// </summary>
        protected override void MatchedDeclarationHandler(List<IDeclaration> result, TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage incStorage)
        {
            IDeclaration decl = GetSearchedDeclaration(GetPropagationStackForCurrentMatch(match.Declaration));
            if (decl != null)
            {
                if ((decl.Type & DeclarationType.SchemaLevelObjects) != DeclarationType.None)
                {
                    ICompositeDeclaration compDecl;
                    IDeclarationReference reference = decl as IDeclarationReference;
                    // A reference that is complete and points at a declaration is followed, so
                    // loading is requested for the referenced object rather than the reference.
                    if (reference != null && reference.State != ReferenceState.Incomplete && null != reference.ReferencedDeclaration)
                    {
                        compDecl = reference.ReferencedDeclaration as ICompositeDeclaration;
                    }
                    else
                    {
                        compDecl = decl as ICompositeDeclaration;
                    }
                    if (compDecl != null)
                    {
                        if (compDecl.Members.NeedLoadMembers)
                        {
                            incStorage.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(compDecl, DeclarationUpdateReason.ShortQuery, compDecl.Members.LoadUpMask));
                        }
                        if (compDecl.CheckPropertyStatus("RowCount", PropertyStatus.Fake))
                        {
                            incStorage.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(compDecl, DeclarationUpdateReason.ShortQuery, "RowCount"));
                        }
                    }
                }
                result.Add(decl);
            }
        }

        /// <summary>
        /// Builds the chain from the outermost owner to the match. The array from the search stack
        /// is reversed and the match is appended last, so the last element is the matched
        /// declaration, which GetFittedDeclarationChain relies on when it walks from the end.
        /// </summary>
        private List<IDeclaration> GetPropagationStackForCurrentMatch(IDeclaration match)
        {
            List<IDeclaration> newList = new List<IDeclaration>();

            IDeclaration[] tempListAr = searchStack.ToArray();
           
            newList.AddRange(tempListAr.Reverse());
            newList.Add(match);
            return newList;
        }

        /// <summary>
        /// Picks the chain element at the active name part. The index passes by ref because the
        /// function-call case can shift it down by one. A null chain makes the comparison with
        /// `?.Count` false, so the result is null, as it is when the index is past the end.
        /// </summary>
        private IDeclaration GetSearchedDeclaration(List<IDeclaration> fullChain)
        {
            Tracer.WriteInfoLine(ConcatTMPStack(fullChain));

            int index = quickInfoContext.ActiveNamePartIndex;

            List<IDeclaration> declarationChain = GetFittedDeclarationChain(quickInfoContext.SearchCriteria, fullChain, ref index);

            return (index < declarationChain?.Count) ? declarationChain[index] : null;
        }

        /// <summary>
        /// Builds diagnostic text for the tracer: the chain and criteria counts, the active part
        /// index, each chain item's name, type constant and runtime class, and each criterion.
        /// </summary>
        private string ConcatTMPStack(List<IDeclaration> dd)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat("GetSearchedDeclaration. fullChainCount = {0} SearchCriteriaCount = {1} ActiveNamePart = {2} \r\n",
                    dd.Count, quickInfoContext.SearchCriteria.Count, quickInfoContext.ActiveNamePartIndex);

            sb.Append("fullChain: ");
            foreach (IDeclaration decl in dd)
            {
                sb.AppendFormat("\"{0}\" ({1}) ({2}); ", decl.Name, DeclarationType.ToDbObjectConstant(decl.Type), decl.GetType());
            }

            sb.Append("\r\nSearchCriteria: ");
            foreach (CriteriaInfo ci in quickInfoContext.SearchCriteria)
            {
                sb.AppendFormat("\"{0}\"; ", ci);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Aligns the typed name parts with the match chain from the right. For criteria [dbo, t,
        /// c] and chain [db, dbo, t, c]: c matches c, t matches t, dbo matches dbo; the loop ends
        /// at criteria -1 and chain 0, and [dbo, t, c] is returned. Names compare
        /// case-insensitively, and an empty criterion matches any item. Returns null on a mismatch
        /// or when criteria remain unmatched, for example criteria [a, b, c] against a chain of
        /// two.
        /// </summary>
        private List<IDeclaration> GetFittedDeclarationChain(List<CriteriaInfo> searchCriteria, List<IDeclaration> fullChain, ref int activeNamePartIndex)
        {
            List<IDeclaration> fittedChain = new List<IDeclaration>();

            int criteriaIndex = searchCriteria.Count - 1;
            int chainIndex = fullChain.Count - 1;
            while (criteriaIndex >= 0 && chainIndex >= 0)
            {
                // A criterion naming a macro puts the macro reference itself into the fitted
                // chain.
                IDeclarationReference refe = Macroses != null ? Macroses.FindFirstWhere(decl => decl.Name == searchCriteria[criteriaIndex].Text) as IDeclarationReference : null;
                if (refe != null) // имя объекта из цепочки совпадает с макрос ссылкой
                {
                    fittedChain.Insert(0, refe);
                    if (!string.IsNullOrEmpty(refe.ReferenceText))
                    {
                        // A macro whose text splits into several parts stands for that many chain
                        // items: for text with two parts, chainIndex drops by one here and by one
                        // more at the loop end, so two chain items are skipped.
                        chainIndex -= (NameConverter.Split(refe.ReferenceText).Length - 1);
                    }
                }
                else if ((string.Compare(searchCriteria[criteriaIndex].Text, fullChain[chainIndex].Name, true) == 0 || string.IsNullOrEmpty(searchCriteria[criteriaIndex].Text))) // имя объекта из цепочки совпадает с именем объекта из цепочки
                {
                    fittedChain.Insert(0, fullChain[chainIndex]);
                }
                else
                {
                    // крайний случай: оператор вызова функции, например XMLNAMESPACES(D:value("(./@Num)[1]", "int");
                    if (FunctionCallOperatorToken.Equal(searchCriteria[criteriaIndex].Text) && criteriaIndex > 0 && (string.Compare(searchCriteria[--criteriaIndex].Text, fullChain[chainIndex].Name, true) == 0))
                    {
                        fittedChain.Insert(0, fullChain[chainIndex]);
                        if (criteriaIndex < activeNamePartIndex)
                        {
                            activeNamePartIndex = activeNamePartIndex - 1;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                criteriaIndex--;
                chainIndex--;
            }
            // Leftover criteria mean the name is longer than the chain, so there is no fit. A
            // longer chain is allowed, since its outer owners are simply not included.
            if (criteriaIndex > chainIndex)
            {
                return null;
            }

            return fittedChain;
        }
    }
}
