/*
 * Builds member completion lists on top of the script-scope search, with extra filtering for the
 * member-list context. Each scope search first records the scope in currentObject, which
 * MemberFilter later uses to accept only that scope's own parameters. Matched declarations may be
 * added themselves and then expanded into their members using a cloned criteria that carries the
 * node's member type filter. Macroses are appended after the base results.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia
{
    public class DeclarationMembersSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        private IScope currentObject;

        public DeclarationMembersSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
            :base(container, parameters)
        {
            
        }

        protected override bool IsDeclarationAllowed(IDeclaration declaration, IDeclarationSearchCriteria criteria)
        {
            bool result = true;           
            // The modifier check runs only when a scope type filter is set or the declaration is a
            // built-in member type. Call statements need SubModifier, and other contexts need
            // ReadableModifier or no modifier at all. A false result here skips the base check.
            if(criteria.ScopeTypeFilter != ScriptScopeType.None ||
                DeclarationType.BuiltInMembers.Contains(declaration.Type))
            {
                IMemberListContext memberContext = Parameters.SyntaxContext as IMemberListContext;
                IDeclarationProperties properties = declaration.Properties;

                if(memberContext != null && properties != null && properties.IsPropertySupported("MemberModifier"))
                {
                    var modifier = properties.GetProperty<MemberModifier>("MemberModifier");

                    result = criteria.ScopeTypeFilter == ScriptScopeType.CallStatement
                        ? modifier.HasFlag(MemberModifier.SubModifier)
                        : modifier.HasFlag(MemberModifier.ReadableModifier) || modifier == MemberModifier.None;
                }
            }

            if(!result)
                return false;

            return base.IsDeclarationAllowed(declaration, criteria);            
        }

        protected override bool IsLookingForMembers
        {
            get { return true; }
        }

        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            return SearchInScopes(scopes, loader);
        }

    	protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
    	{
			var result = base.SearchInternal(scopes, loader);
            if(Macroses != null)
            {
                foreach(IDeclaration macros in Macroses)
                {
                    result.Add(macros);
                }
            }

			return result;
    	}

    	/// <summary>
    	/// currentObject must be set before the base search runs, because MemberFilter reads it to
    	/// check parameter ownership.
    	/// </summary>
    	protected override List<IDeclaration> SearchInScopeInternal(IScope scope, IIncompletesStorage loader)
        {
            this.currentObject = scope;
            return base.SearchInScopeInternal(scope, loader);
        }

        protected override bool MemberFilter(IDeclaration declaration, IDeclarationSearchCriteria searchCriteria)
        {
            // A parameter is rejected when it is not one of currentObject's own parameters, unless
            // the code context has the SupportsParametersAsMembers flag.
            if(declaration.Type == DeclarationType.Parameter &&
                Algorithms.FindFirstWhere<IDeclaration>(currentObject.GetDeclarations(DeclarationType.Parameter), p => p == declaration) == null &&
                !ZalbeLiaExtensionUtils.GetFlag(Parameters.CodeContext, "SupportsParametersAsMembers"))
            {
                return false;
            }

            return base.MemberFilter(declaration, searchCriteria) && Parameters.CodeContext.DeclarationFilterPredicate(declaration, Parameters.SyntaxContext, Parameters.Location);
        }

        /// <summary>
        /// This is true only when the context has a local owners filter, the type is in that filter
        /// or is a table source reference, and localOwners contains the declaration.
        /// </summary>
        private bool IsLocalOwnersDeclaration(IDeclaration declaration)
        {
            ICodeContext cc = Parameters.CodeContext;

            if(cc.LocalOwnersFilter != DeclarationType.None && (cc.LocalOwnersFilter.Contains(declaration.Type) ||
                DeclarationType.TableSourceReferences.Contains(declaration.Type)) && localOwners != null)
            {
                return localOwners.Contains(declaration);
            }

            return false;
        }

        private bool IsMatchedDeclarationCanBeMember(TreeBasedDeclarationSearchStrategy.DeclarationMatch match)
        {
            IDeclaration d = match.Declaration;

            // && binds tighter than ||, so the last alternative needs both a type in
            // AllowedResultTypes and a passing MemberFilter. A node with no parent skips the type
            // checks entirely.
            return match.Node.IsLocalOwner 
                && d.Type != DeclarationType.Variable
                && d.Type != DeclarationType.Parameter
                && IsLocalOwnersDeclaration(d)
                && (match.Node.Parent == null || (match.Node.Parent.MembersTypeFilter & (DbObjectType)d.Type) != 0 || (d.Type & Parameters.AllowedResultTypes) != 0 && MemberFilter(d, match.Node));
        }

        protected override void MatchedDeclarationHandler(List<IDeclaration> resultList,  TreeBasedDeclarationSearchStrategy.DeclarationMatch match, IIncompletesStorage loader)
        {
            IDeclaration d = match.Declaration;
            // Collection types are expanded only when the node is a function.
            if(d.Type != DeclarationType.CollectionType || match.Node.IsFunction)
            {
                if(IsMatchedDeclarationCanBeMember(match))
                {
                    resultList.Add(match.Declaration);
                }
                
                // The criteria is cloned so that narrowing TypeFilter to the node's member types
                // does not change the node used by other matches.
                IDeclarationSearchCriteria newCriteria = match.Node.Clone() as IDeclarationSearchCriteria;

                newCriteria.TypeFilter = match.Node.MembersTypeFilter;

                AddMembersToResult(resultList, GetMembers(d, newCriteria, loader));   
            }
        }

        private void AddMembersToResult(List<IDeclaration> resultList, IList<IDeclaration> members)
        {
            foreach(IDeclaration declaration in members)
            {
                 // Internal types, system-named objects and synonyms that are local owners are
                 // left out of the member list.
                 if((declaration.Type & DeclarationType.InternalTypes) == 0)
                 {
                     var systemObject = declaration as IDbSystemNamedObject;
                     if ((systemObject == null || !systemObject.IsSystemNamed) && (declaration.Type != DeclarationType.Synonym || !IsLocalOwnersDeclaration(declaration)))
                     {
                         resultList.Add(declaration);
                     }
                 }
            }
        }

        protected override bool NeedAnalyzeDeclarationReference(IDeclarationReference reference)
        {
            // Reference analysis needs both the base condition and the AnalyzeReference flag of
            // the code context.
            return base.NeedAnalyzeDeclarationReference(reference) && ZalbeLiaExtensionUtils.GetFlag(Parameters.CodeContext, "AnalyzeReference");
        }
    }
}
