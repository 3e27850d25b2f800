/*
 * Finds the declarations that quick info, declaration resolving, smart tags and table-source
 * lookups need, and holds the parameters those searches share. Every strategy derives from
 * ScriptScopeSearchStrategy; its public Search hands the scopes to the base search or to
 * PrepareSearch. It then changes the result through overridden hooks such as SearchInternal,
 * SearchInScopeInternal, ProcessMatch, MatchedDeclarationHandler and GetAvailableLocalOwners.
 * Members are not loaded inline: when a composite declaration still needs its members, an update
 * info is queued on the IIncompletesStorage loader. SearchStrategyParameters supplies location,
 * entered name, filters and default owners, each falling back to the syntax context, code context
 * or environment when not set. QuickInfoSearchStrategy creates a TableSourceColumnsSearcher on
 * first use to list columns for asterisk prompts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.SytaTor;
using System.Collections;
using System.Xml.XPath;
using Wintellect.PowerCollections;

using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
    #region QuickInfoSearchStrategy

    
    /// <summary>
    /// Picks the declaration for a quick-info tip. It tries, in order, a macro that matches a
    /// single-part name, a composite of the visible columns for an asterisk prompt, and a script
    /// declaration whose text span covers the caret. Failing those, it takes the element of the
    /// matched name chain that the active name part points to.
    /// </summary>
    internal class QuickInfoSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        
        /// <summary>
        /// Set once the first ScriptScope has been handled for an asterisk prompt. Later script
        /// scopes seen by the same instance then go to the caret declaration check instead of
        /// building the column list again.
        /// </summary>
        private bool scriptScopeHitted ;
        
        /// <summary>
        /// Created by the Searcher property on first read.
        /// </summary>
        private TableSourceColumnsSearcher searcher;
        
        /// <summary>
        /// Type, Position, SearchCriteria and ActiveNamePartIndex are read from this field without
        /// a null check, so parameters.SyntaxContext must implement IQuickInfoContext.
        /// </summary>
        private IQuickInfoContext quickInfoContext;

        
        public QuickInfoSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
            : base(container, parameters) 
        {
            quickInfoContext = parameters.SyntaxContext as IQuickInfoContext;
            Resolver = container.Resolve<IDeclarationResolver>(parameters.Environment);
        }
        
        /// <summary>
        /// Lazily built with this strategy's own container, resolver and parameters, so columns are
        /// looked up at the same location and for the same entered name.
        /// </summary>
        private TableSourceColumnsSearcher Searcher
        {
            get 
            {
                if (searcher == null)
                {
                    searcher = new TableSourceColumnsSearcher(Container, Resolver, Parameters);
                }
                return searcher;
            }
        }

        #region IDeclarationSearchStrategy<IList<IDeclaration>> Members
        
        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            return SearchInScopes(scopes, loader);
        }
        
        /// <summary>
        /// If the name has exactly one part and a macro has that exact name (case-sensitive ==),
        /// that macro alone is returned and no scope is searched. For example, criteria ["X"] with
        /// a macro named X gives [X]. Macroses may be null, in which case the normal scope search
        /// runs.
        /// </summary>
        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
        {
            if (Parameters.SyntaxContext.SearchCriteria.Count == 1)
            {
                string macros = Parameters.SyntaxContext.SearchCriteria.First().Text;
                var res = Macroses != null ? Macroses.FirstOrDefault(f => f.Name == macros) : null;
                if (res != null)
                    return new List<IDeclaration>() { res };
            }
            return base.SearchInternal(scopes, loader);
        }

        
        protected override List<IDeclaration> SearchInScopeInternal(IScope scope, IIncompletesStorage loader)
        {
            var res = new List<IDeclaration>();
            var promptType = quickInfoContext.Type;
            var scriptScope = scope as ScriptScope;
            if (scriptScope != null)
            {
                // Only the first script scope builds the asterisk composite. It is captioned
                // AsteriskDeclarationCaption, typed MultiColumn, and holds the Clone() of each
                // column the searcher finds. If no columns are found, nothing is added.
                if (!scriptScopeHitted && promptType == QuickInfoPromptType.Asterisk)
                {
                    scriptScopeHitted = true;
                    var columns = Searcher.GetColumns(scope, loader);
                    if (columns != null && columns.Count > 0)
                    {
                        var compDecl = new CompositeDeclaration(ZalbeLiaSR.AsteriskDeclarationCaption, DeclarationType.MultiColumn, -1, scope.Location);
                        foreach (var col in columns)
                        {
                            compDecl.Members.Add((IDeclaration)col.Clone());
                        }
                        res.Add(compDecl);
                    }
                }
                else
                {
                    // A script declaration under the caret ends the search for this scope and
                    // becomes the only result.
                    var decl = CheckScriptDeclarations(scriptScope.GetAllDeclarations(), loader);
                    if (decl != null)
                    {
                        return new List<IDeclaration>() { decl };
                    }
                }
            }
            // Asterisk prompts never reach the base scope search here. They return the composite
            // list, which is empty for non-script scopes and for script scopes after the first.
            if (promptType == QuickInfoPromptType.Asterisk)
            {
                return res;
            }
            return base.SearchInScopeInternal(scope, loader);
        }

        /// <summary>
        /// All of these must hold: properties exist, there is no BuiltInReference property, there
        /// is a TextSpan property or the declaration is a ScriptVirtualOwner, and the ScriptMoniker
        /// property equals initialScriptScope's moniker. If any check fails, the result is false.
        /// </summary>
        private bool IsValidScriptDeclaration(IDeclaration declaration)
        {
            var props = declaration.Properties;
            if (props != null && !props.IsPropertySupported("BuiltInReference"))
            {
                if (props.IsPropertySupported("TextSpan") || declaration is ScriptVirtualOwner)
                {
                    if (props.IsPropertySupported("ScriptMoniker"))
                    {
                        return props.GetProperty<string>("ScriptMoniker") == initialScriptScope.Location.Moniker;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Depth-first walk over the declarations. The first valid declaration whose span contains
        /// the caret is resolved and returned. A composite's members are searched only when the
        /// code context sets the DeclarationExpected flag. The result is null for a null or empty
        /// list or when nothing matches.
        /// </summary>
        private IDeclaration CheckScriptDeclarations(IList<IDeclaration> declarations, IIncompletesStorage loader)
        {
            IDeclaration decl = null;
            if (declarations != null && declarations.Count > 0)
            {
                foreach (var recentDeclaration in declarations)
                {
                    if (IsValidScriptDeclaration(recentDeclaration))
                    {
                        var textSpan = recentDeclaration.Properties.GetProperty<TextSpan>("TextSpan");
                        // A Contains result of 0 is what counts as the caret lying inside the
                        // span.
                        if (textSpan != null && textSpan.Contains(quickInfoContext.Position)==0)
                        {
                            // The declaration is resolved in place before it is returned, and
                            // Resolve's return value is not checked.
                            Resolver.Resolve(recentDeclaration, Parameters.DefaultOwners, false, loader);
                            decl = recentDeclaration;
                            break;
                        }
                        var comp = recentDeclaration as ICompositeDeclaration;
                        if (comp != null && ZalbeLiaExtensionUtils.GetFlag(Parameters.CodeContext, "DeclarationExpected"))
                        {
                            // A null result from the recursive call leaves decl null, so the loop
                            // moves on to the next sibling.
                            if ((decl = CheckScriptDeclarations(comp.Members.GetAllMembers(), loader)) != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return decl;
        }

        
        /// <summary>
        /// Once resultList holds anything, later matches are dropped. Matches on a
        /// ScriptVirtualOwner are skipped entirely.
        /// </summary>
        protected override void ProcessMatch(List<IDeclaration> resultList, DeclarationMatch match, IIncompletesStorage loader)
        {
            if (resultList.Count > 0 || match.Declaration is ScriptVirtualOwner)
            {
                return;
            }
            base.ProcessMatch(resultList, match, loader);
        }

        
        /// <summary>
        /// Places the matched declaration at the end of the current search path and keeps only the
        /// chain element that the caret's name part refers to. For a schema-level object it uses
        /// the referenced declaration when the reference is resolved (state known, target
        /// non-null). If that composite still needs members, a Load update is queued. The
        /// declaration is added to the results either way.
        /// </summary>
        protected override void MatchedDeclarationHandler(List<IDeclaration> resultList, DeclarationMatch match, IIncompletesStorage loader)
        {
            var searchedDeclaration = GetSearchedDeclaration(BuildHierarchyChain(match.Declaration));
            if (searchedDeclaration != null)
            {
                if ((searchedDeclaration.Type & DeclarationType.SchemaLevelObjects) != DeclarationType.None)
                {
                    ICompositeDeclaration composite;
                    var dr = searchedDeclaration as IDeclarationReference;
                    if (dr != null && dr.State != ReferenceState.Unknown && dr.ReferencedDeclaration != null)
                    {
                        composite = dr.ReferencedDeclaration as ICompositeDeclaration;
                    }
                    else
                    {
                        composite = searchedDeclaration as ICompositeDeclaration;
                    }
                    if (composite != null && composite.Members.NeedLoadMembers)
                    {
                        loader.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(composite, DeclarationUpdateReason.Load, composite.Members.LoadUpMask));
                    }
                }
                resultList.Add(searchedDeclaration);
            }
        }

        /// <summary>
        /// Reverses the array form of searchStack and appends the matched declaration, so the match
        /// is always the last element. GetActualDeclarationsChain walks this list from its end.
        /// </summary>
        private List<IDeclaration> BuildHierarchyChain(IDeclaration declaration)
        {
            List<IDeclaration> fullChain = new List<IDeclaration>();
            var arrDeclarations = searchStack.ToArray();
            fullChain.AddRange(arrDeclarations.Reverse());
            fullChain.Add(declaration);
            return fullChain;
        }

        /// <summary>
        /// Traces the chain and the criteria, then aligns them. The element at the active name part
        /// index, as adjusted by the alignment, is returned, or null if they don't align.
        /// </summary>
        private IDeclaration GetSearchedDeclaration(List<IDeclaration> fullChain)
        {
            StringBuilder message = new StringBuilder();
            message.AppendFormat("GetSearchedDeclaration. fullChainCount = {0} SearchCriteriaCount = {1} ActiveNamePart = {2} \r\n",
                fullChain.Count, quickInfoContext.SearchCriteria.Count, quickInfoContext.ActiveNamePartIndex);
            
            message.Append("fullChain: ");
            foreach (var declaration in fullChain)
            {
                message.AppendFormat("\"{0}\" ({1}) ({2}); ", declaration.Name, DeclarationType.ToDbObjectConstant(declaration.Type), declaration.GetType());
            }

            message.Append("\r\nSearchCriteria: ");
            foreach (var crit in quickInfoContext.SearchCriteria)
            {
                message.AppendFormat("\"{0}\"; ", crit);
            }
            Tracer.WriteInfoLine(message.ToString());

            // Copied so that the function-call shift in GetActualDeclarationsChain does not change
            // the context's own index.
            var actualIndex = quickInfoContext.ActiveNamePartIndex;
            var searchedDeclarations = GetActualDeclarationsChain(quickInfoContext.SearchCriteria, fullChain, ref actualIndex);
            if (searchedDeclarations == null)
            {
                return null;
            }
            else
            {
                return searchedDeclarations[actualIndex];
            }
        }

        /// <summary>
        /// Aligns the name parts with the declaration chain backwards from the last element of
        /// each. For example, criteria ["dbo","T","c"] against chain [db, dbo, t, c] match c, t and
        /// dbo case-insensitively, giving [dbo, t, c]. The loop stops with criteria index -1 and
        /// declaration index 0, so the list is returned, and active index 2 selects c.
        /// </summary>
        private List<IDeclaration> GetActualDeclarationsChain(List<CriteriaInfo> searchCriteria, List<IDeclaration> declarations, ref int actualIndex)
        {
            var resultList = new List<IDeclaration>();
            var criteriaCountdown = searchCriteria.Count - 1;
            var declarationsCountdown = declarations.Count - 1;
            while (criteriaCountdown >= 0 && declarationsCountdown >= 0)
            {
                // A part naming a macro puts the macro reference itself in the list. It also skips
                // one extra chain declaration for each additional part in the macro's
                // ReferenceText; for example, a three-part reference text skips two.
                var reference = Macroses != null ? Algorithms.FindFirstWhere(Macroses, decl => decl.Name == searchCriteria[criteriaCountdown].Text) as IDeclarationReference : null;
                if (reference != null)
                {
                    resultList.Insert(0, reference);
                    if (!string.IsNullOrEmpty(reference.ReferenceText))
                        declarationsCountdown -= NameConverter.Split(reference.ReferenceText).Length - 1;
                }
                else if (string.Compare(searchCriteria[criteriaCountdown].Text, declarations[declarationsCountdown].Name, ignoreCase: true) == 0 || string.IsNullOrEmpty(searchCriteria[criteriaCountdown].Text))
                {
                    resultList.Insert(0, declarations[declarationsCountdown]);
                }
                else if (FunctionCallOperatorToken.Equal(searchCriteria[criteriaCountdown].Text) && criteriaCountdown > 0
                    && string.Compare(searchCriteria[--criteriaCountdown].Text, declarations[declarationsCountdown].Name, ignoreCase: true) == 0)
                {
                    resultList.Insert(0, declarations[declarationsCountdown]);
                    if (criteriaCountdown < actualIndex)
                        actualIndex--;
                }
                else
                {
                    // Any mismatch rejects the whole chain.
                    return null;
                }
                criteriaCountdown--;
                declarationsCountdown--;
            }
            // Rejects the chain when parts remain after the declarations run out. This also
            // happens when a macro skip has pushed the declaration index far below the criteria
            // index.
            if (criteriaCountdown > declarationsCountdown)
            {
                return null;
            }
            return resultList;
        }
        #endregion
    }
    #endregion

    #region ResolverSearchStrategy

    
    /// <summary>
    /// Search used when resolving declarations with a caller-supplied resolver. It adds the
    /// caller's local owner at level 0 and can queue member loading for every match.
    /// </summary>
    internal class ResolverSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        
        private IDeclaration localOwner;
        
        private bool needLoadMembers;

        
        public ResolverSearchStrategy(IIocContainer container,
            DeclarationResolver resolver, SearchStrategyParameters parameters, IDeclaration localOwner, bool needloadMembers)
            : base(container, parameters)
        {
            Resolver = resolver;
            this.localOwner = localOwner;
            this.needLoadMembers = needloadMembers;
            // A negative X or Y in the location sets the base skipLocationCheck flag.
            this.skipLocationCheck = parameters.Location.X < 0 || parameters.Location.Y < 0;
        }

        #region IDeclarationSearchStrategy<IList<IDeclaration>> Members
        
        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            return this.SearchInScopes(scopes, loader);

        }

        /// <summary>
        /// Queues a Load update only for composites whose members still need loading. Returns true
        /// when one was queued; MatchedDeclarationHandler ignores this.
        /// </summary>
        private bool LoadMembers(IDeclaration declaration, IIncompletesStorage loader)
        {
            var comp = declaration as ICompositeDeclaration;
            if (comp != null && comp.Members.NeedLoadMembers)
            {
                DeclarationUpdateInfo info = ZalbeLiaUtils.GetUpdateInfo(comp, DeclarationUpdateReason.Load, comp.Members.LoadUpMask);
                loader.AddUpdateInfo(info);
                return true;
            }
            return false;
        }
        
        protected override void MatchedDeclarationHandler(List<IDeclaration> resultList, DeclarationMatch match, IIncompletesStorage loader)
        {
            // Loading is queued before the base handler records the match.
            if (needLoadMembers)
            {
                LoadMembers(match.Declaration, loader);
            }
            base.MatchedDeclarationHandler(resultList, match, loader);
        }

        
        /// <summary>
        /// Expects the base to return a non-null LocalOwners. When it has no scope owners, a new
        /// container-resolved LocalOwners is built from localOwner at level 0 plus only the
        /// correlated owners, each at its original level. Otherwise localOwner is added to the base
        /// result at level 0.
        /// </summary>
        protected override LocalOwners GetAvailableLocalOwners(ScriptScope scope, IDefaultNameMap defaultOwners, IIncompletesStorage loader)
        {
            var localOwners = base.GetAvailableLocalOwners(scope, defaultOwners, loader);
            if (localOwner != null)
            {
                if (localOwners.ScopeOwners == null)
                {
                    var owners = Container.Resolve<LocalOwners>();
                    owners.Add(localOwner, 0);
                    if (localOwners.CorrelatedOwners != null)
                    {
                        foreach (var owner in localOwners.CorrelatedOwners)
                        {
                            owners.Add(owner, localOwners.GetOwnerLevel(owner));
                        }
                    }
                    localOwners = owners;
                }
                else
                {
                    localOwners.Add(localOwner, 0);
                }
            }
            return localOwners;
        }

        #endregion
    }

    #endregion
    
    #region SearchStrategyParameters
    
    /// <summary>
    /// Shared settings for one search. Properties with a backing field return the explicit value
    /// when set and otherwise fall back to Environment, CodeContext or SyntaxContext. Those three
    /// must therefore be assigned before the fallbacks are read.
    /// </summary>
    public class SearchStrategyParameters
    {
        private string activeScriptMoniker;
        private BitSet allowedResultTypes;
        private BitSet allowedOwnersTypes;
        private IDefaultNameMap defaultOwners;
        private Point? location;
        private List<CriteriaInfo> enteredName;

        
        /// <summary>
        /// A null or empty override falls back to the environment's active scope.
        /// </summary>
        public string ActiveScriptMoniker
        {
            get
            {
                if (!String.IsNullOrEmpty(activeScriptMoniker))
                {
                    return activeScriptMoniker;
                }
                return Environment.ActiveScope;
            }
            set { activeScriptMoniker = value; }
        }

        /// <summary>
        /// A null value falls back to the code context's TypeFilter.
        /// </summary>
        public BitSet AllowedResultTypes
        {
            get
            {
                if (allowedResultTypes != null)
                {
                    return allowedResultTypes;
                }
                return CodeContext.TypeFilter;
            }
            set { allowedResultTypes = value; }
        }

        /// <summary>
        /// A null value falls back to the code context's OwnersTypeFilter.
        /// </summary>
        public BitSet AllowedOwnersTypes
        {
            get
            {
                if (allowedOwnersTypes != null)
                {
                    return allowedOwnersTypes;
                }
                return CodeContext.OwnersTypeFilter;
            }
            set { allowedOwnersTypes = value; }
        }

        public ICodeContext CodeContext { get; set; }

        /// <summary>
        /// Copied from SyntaxContext.SearchCriteria on first read and cached, so later changes to
        /// the syntax context's criteria are not seen. While SyntaxContext is null it returns null
        /// and tries again on the next read.
        /// </summary>
        public List<CriteriaInfo> EnteredName
        {
            get
            {
                if (enteredName == null && SyntaxContext != null)
                    enteredName = new List<CriteriaInfo>(SyntaxContext.SearchCriteria);
                return enteredName;
            }
        }

        public IZalbeLiaEnvironmentDescriptor Environment { get; set; }

        /// <summary>
        /// True when there is no syntax context or no name parts were entered.
        /// </summary>
        public bool IsNameEmpty
        {
            get { return (EnteredName == null || EnteredName.Count == 0); }
        }

        /// <summary>
        /// Until a value is set, each read returns SyntaxContext.Start.
        /// </summary>
        public Point Location
        {
            get
            {
                if (!location.HasValue)
                {
                    return SyntaxContext.Start;
                }
                return location.Value;
            }
            set { location = value; }
        }

        public ISyntaxContext SyntaxContext
        { get; set; }

        /// <summary>
        /// Fetched once from the environment for SyntaxContext.Start, not for Location, and then
        /// cached. Assigning null makes the next read fetch it again.
        /// </summary>
        public IDefaultNameMap DefaultOwners
        {
            get
            {
                if (defaultOwners == null)
                {
                    defaultOwners = this.Environment.GetDefaultOwners(SyntaxContext.Start);
                   
                }
                return defaultOwners;
            }
            set { defaultOwners = value; }
        }

    }
    #endregion

    #region SmartTagSearchStrategy

    
    /// <summary>
    /// Collects the declaration references in the script scope at the search location that pass the
    /// code context's type filter and resolve. Queues member loading for the referenced
    /// declarations' types.
    /// </summary>
    internal class SmartTagSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        
        public SmartTagSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
            Resolver = container.Resolve<IDeclarationResolver>(parameters.Environment);
        }

        
        protected override List<IDeclaration> SearchInScope(IScope scope, IIncompletesStorage loader)
        {
            List<IDeclaration> result = new List<IDeclaration>();
            var scriptScope = scope as ScriptScope;
            // Narrows the search to the scope found at Parameters.Location. If none is found, or
            // it is not a ScriptScope, the result is an empty list.
            scriptScope = ScriptScopeSearchStrategy.FindScope(scope, Parameters.Location) as ScriptScope;
            if (scriptScope != null)
            {
                // Macros are checked on the scope passed in, not on the narrowed one.
                this.MacrosCheck(scope);
                foreach (IDeclarationReference recentDeclaration in scriptScope.DeclarationReferences)
                {
                    var reference = recentDeclaration as ReferenceDeclaration;
                    if (reference != null)
                    {
                        // Macro substitution applies only to ReferenceDeclaration instances.
                        this.SubstituteMacroses(reference);
                    }
                    if ((recentDeclaration.Type & Parameters.CodeContext.TypeFilter) != 0)
                    {
                        // A reference is kept when Resolve succeeds now or when it already has a
                        // referenced declaration.
                        if (Resolver.Resolve(recentDeclaration, Parameters.DefaultOwners, false, loader) || recentDeclaration.ReferencedDeclaration != null)
                        {
                            UpdateDeclaration(recentDeclaration.ReferencedDeclaration, loader);
                            result.Add(recentDeclaration);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Loads the members of the declaration's type, not of the declaration itself; a variable,
        /// for example, gets its type's members loaded. Declarations that are not ITypedDeclaration
        /// are left alone.
        /// </summary>
        private void UpdateDeclaration(IDeclaration declaration, IIncompletesStorage loader)
        {
            ITypedDeclaration typedDecl = declaration as ITypedDeclaration;
            var comp = typedDecl != null ? typedDecl.TypeDeclaration as ICompositeDeclaration : null;
            if (comp != null && comp.Members.NeedLoadMembers)
            {
                loader.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(comp, DeclarationUpdateReason.Load, comp.Members.LoadUpMask));
            }
        }

        
        #region IDeclarationSearchStrategy<IList<IDeclaration>> Members

        
        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            return this.SearchInScopes(scopes, loader);
        }

        
        /// <summary>
        /// Only the first ScriptScope in the list is searched. When the list has none, the result
        /// is null rather than an empty list.
        /// </summary>
        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
        {
            foreach (var scope in scopes)
            {
                if (scope is ScriptScope)
                {
                    return SearchInScope(scope, loader);
                }
            }
            return null;
        }

        #endregion
    }
    #endregion

    #region TableSourceColumnsSearcher

    /// <summary>
    /// Lists the columns available at the search location, either from the table sources in scope
    /// or from the table source whose qualified name ends with the entered name parts.
    /// </summary>
    public class TableSourceColumnsSearcher : ScriptScopeSearchStrategy
    {
        public TableSourceColumnsSearcher(IIocContainer container, IDeclarationResolver resolver, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
            Resolver = resolver;
        }

        /// <summary>
        /// Steps: check macros, find the scope at the location, and get its local owners. With no
        /// entered name, the columns declared in that scope are added first, then the columns of
        /// every scope owner. With a name, only the first owner whose full name ends with the
        /// entered parts contributes. If no owner matches, the list stays empty. For example, ["t"]
        /// against owners dbo.t and dbo.u gives dbo.t's columns.
        /// </summary>
        public List<IDeclaration> GetColumns(IScope scope, IIncompletesStorage loader)
        {
            List<IDeclaration> result = new List<IDeclaration>();
            MacrosCheck(scope);
            var hasName = !Parameters.IsNameEmpty;
            IList<IDeclaration> scopeOwners = null;
            var foundScope = ScriptScopeSearchStrategy.FindScope(scope, Parameters.Location);
            LocalOwners localOwners = GetLocalOwners(foundScope, loader);
            if (localOwners != null)
            {
                scopeOwners = localOwners.ScopeOwners;
            }
            if (!hasName && foundScope != null)
            {
                result.AddRange(foundScope.GetDeclarations(DeclarationType.Column));
            }

            if (scopeOwners != null)
            {
                if (hasName)
                {
                    var decl = FindDeclaration(Parameters.EnteredName, scopeOwners);
                    if (decl != null)
                    {
                        result.AddRange(decl.GetMembers(DeclarationType.Column, loader, Resolver, Parameters.DefaultOwners));
                    }
                }
                else
                    foreach (var owner in scopeOwners)
                    {
                        result.AddRange(owner.GetMembers(DeclarationType.Column, loader, Resolver, Parameters.DefaultOwners));
                    }
            }
            return result;
        }

        /// <summary>
        /// Gets members through the declaration itself, filtered by the criteria's type filter and
        /// resolved with this searcher's resolver and default owners.
        /// </summary>
        protected override IList<IDeclaration> GetMembers(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria, IIncompletesStorage loader)
        {
            return declaration.GetMembers(searchCriteria.TypeFilter, loader, Resolver, Parameters.DefaultOwners);
        }

        private IDeclaration FindDeclaration(List<CriteriaInfo> fullName, IList<IDeclaration> declCollection)
        {
            foreach (var decl in declCollection)
            {
                if (AreEqual(BuildFullName(decl), fullName))
                {
                    return decl;
                }
            }
            return null;
        }

        /// <summary>
        /// Climbs the Parent links until a null parent or an empty name, prepending each name. For
        /// example, column c in table t in schema dbo gives ["dbo","t","c"].
        /// </summary>
        private List<string> BuildFullName(IDeclaration declaration)
        {
            List<string> fullName = new List<string>();
            while (declaration != null && !String.IsNullOrEmpty(declaration.Name))
            {
                fullName.Insert(0, declaration.Name);
                declaration = declaration.Parent;
            }
            return fullName;
        }

        /// <summary>
        /// Case-insensitive suffix match: ["T"] matches ["dbo","t"], but ["x","dbo","t"] does not
        /// because it is longer. A null entered list is false, and an empty one is true.
        /// </summary>
        private bool AreEqual(List<string> fullName, List<CriteriaInfo> entered)
        {
            if (entered == null || entered.Count > fullName.Count)
            {
                return false;
            }
            int enteredIndex = entered.Count - 1, fullNameIndex = fullName.Count - 1;
            while (enteredIndex >= 0)
            {
                if (String.Compare(entered[enteredIndex].Text, fullName[fullNameIndex], ignoreCase: true) != 0)
                {
                    return false;
                }
                --enteredIndex;
                --fullNameIndex;
            }
            return true;
        }
    }

    #endregion

    #region TableSourceSearchStrategy

    
    /// <summary>
    /// Gathers the local owners of every prepared scope that pass the code context's
    /// LocalOwnersFilter, keeping each owner's level.
    /// </summary>
    internal class TableSourceSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<LocalOwners>
    {
        public TableSourceSearchStrategy(IIocContainer container, IDeclarationResolver resolver, SearchStrategyParameters parameters)
            : base(container, parameters)
        {
            Resolver = resolver;
        }

        
        #region IDeclarationSearchStrategy<LocalOwners> Members

        
        /// <summary>
        /// The list-returning search path throws, so this strategy is used only through Search.
        /// </summary>
        protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
        {
            throw new InvalidOperationException();
        }
        
        public LocalOwners Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            // The base PrepareSearch runs first and may replace the scope list that is iterated.
            scopes = base.PrepareSearch(scopes, loader);
            var result = Container.Resolve<LocalOwners>();
            foreach (var scope in scopes)
            {
                LocalOwners localOwners = GetLocalOwners(scope, loader);
                // Scopes with no local owners, or empty ones, add nothing; if no scope
                // contributes, the result is an empty LocalOwners.
                if (localOwners != null && !localOwners.IsEmpty)
                {
                    foreach (var owner in localOwners.GetAllOwners())
                    {
                        if ((owner.Type & Parameters.CodeContext.LocalOwnersFilter) != DeclarationType.None)
                        {
                            result.Add(owner, localOwners.GetOwnerLevel(owner));
                        }
                    }
                }
            }
            return result;
        }

        #endregion
    }
    #endregion
}
