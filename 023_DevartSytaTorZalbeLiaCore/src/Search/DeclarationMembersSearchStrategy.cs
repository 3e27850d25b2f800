/*
 * Lists member declarations on top of TreeBasedDeclarationSearchStrategy. Search delegates to the
 * base SearchInScopes, and SearchInternal appends the base's macros after the base results. For
 * each matched declaration, MatchedDeclarationHandler may add the match itself, then fetches its
 * members with the node's members type filter and screens them in AddDeclarations.
 * IsDeclarationAllowed adds parameter and static/instance checks before the base filter, and
 * FilterResults drops built-in variables through DeclarationFilter.
 */
using System.Linq;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search
{
	public class DeclarationMembersSearchStrategy : TreeBasedDeclarationSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{
		public DeclarationMembersSearchStrategy(IIocContainer container, SearchStrategyParameters parameters)
			: base(container, parameters)
		{
		}

		protected override bool IsDeclarationAllowed(IDeclaration declaration, IDeclarationSearchCriteria criteria)
		{
			// A parameter is kept only when the code context allows parameters as members or the
			// parameter is declared in the current scope. The object casts make this a reference
			// comparison, so an equal but distinct instance does not count.
			if (declaration.Type == DeclarationType.Parameter
				&& !Parameters.CodeContext.GetFlag("SupportsParametersAsMembers")
				&& !CurrentScope.GetDeclarations(DeclarationType.Parameter).Any(p => (object)p == (object)declaration))
				return false;

			bool statisfyByMemberModifier = true;
			if(criteria.ScopeTypeFilter != ScriptScopeType.Undefined || DeclarationType.BuiltInMembers.Contains(declaration.Type))
			{
				var properties = declaration.Properties;
				if (Parameters.SyntaxContext is IMemberListContext && properties != null && properties.IsPropertySupported("MemberModifier"))
				{
					var mm = properties.GetProperty<MemberModifier>("MemberModifier");
					// This applies only under a member-list context whose declaration supports
					// MemberModifier. A STATIC filter needs the Static flag, and any other filter
					// accepts Instance or None; a purely Static member is rejected under a
					// non-static filter.
					statisfyByMemberModifier = (criteria.ScopeTypeFilter == ScriptScopeType.STATIC ? mm.HasFlag(MemberModifier.Static) : mm.HasFlag(MemberModifier.Instance) || mm == MemberModifier.None);
				}
			}

			return statisfyByMemberModifier && base.IsDeclarationAllowed(declaration, criteria);
		}

        protected override bool IsLookingForMembers
        {
            get
            {
                return true;
            }
        }

        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
		{
			return SearchInScopes(scopes, loader);
		}

		public IList<IDeclaration> FilterResults(IList<IDeclaration> list)
		{
			return DeclarationFilter.FilterBuiltInVariables(list);
		}

		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
		{
			var declarations = base.SearchInternal(scopes, loader);
			if (Macroses != null)
				foreach (var item in Macroses)
					declarations.Add(item);
			return declarations;
		}

        /// <summary>
        /// The match itself may be listed only when its node is a local owner and the declaration
        /// is a local owner other than a variable or parameter. It also needs a parentless node, a
        /// parent members filter overlapping its type, or a type in AllowedResultTypes that passes
        /// IsDeclarationAllowed.
        /// </summary>
        bool CouldContinue(DeclarationMatch mach)
        {
            var declaration = mach.Declaration;

            return mach.Node.IsLocalOwner
                && declaration.Type != DeclarationType.Variable
                && declaration.Type != DeclarationType.Parameter
                && IsLocalOwner(declaration)
                && (mach.Node.Parent == null
                    || (mach.Node.Parent.MembersTypeFilter & (DbObjectType)declaration.Type) != 0
                    || ((declaration.Type & Parameters.AllowedResultTypes) != (BitSet)0ul && IsDeclarationAllowed(declaration, mach.Node)));
        }

        protected override void MatchedDeclarationHandler(List<IDeclaration> resultList, DeclarationMatch match, IIncompletesStorage loader)
		{
			var m = match.Declaration;
			// A collection type matched by a non-function node is skipped entirely, with neither
			// the match nor its members added.
			bool isCollectionAndNotFunction = match.Declaration.Type == DeclarationType.CollectionType && !match.Node.IsFunction;
			if (!isCollectionAndNotFunction)
			{
				if (CouldContinue(match) && !resultList.Contains(match.Declaration))
				{
					resultList.Add(match.Declaration);
				}

				// The node is cloned so setting TypeFilter to the members filter leaves match.Node
				// unchanged for later use.
				IDeclarationSearchCriteria node = match.Node.Clone() as IDeclarationSearchCriteria;
				node.TypeFilter = (BitSet)match.Node.MembersTypeFilter;

                AddDeclarations(resultList, GetMembers(m, node, loader));
			}
		}

		/// <summary>
		/// Members are screened in order: internal types, the local-member rule, system-named
		/// objects, then synonyms of a local owner. Unlike the match itself, they are added without
		/// a duplicate check.
		/// </summary>
		void AddDeclarations(List<IDeclaration> resultList, IList<IDeclaration> declarations)
		{
		    foreach (var member in declarations)
		    {
                if ((member.Type & DeclarationType.InternalTypes) != (BitSet)0ul)
                    continue;

                if (CheckLocalMemberCondition(member))
                    continue;

                var systemNamedObject = member as IDbSystemNamedObject;
				if (systemNamedObject != null && systemNamedObject.IsSystemNamed)
					continue;

				// There is no sense in showing Synonym from local owner
				if (member.Type == DeclarationType.Synonym && IsLocalOwner(member))
					continue;

			    resultList.Add(member);
		    }
		}

        /// <summary>
        /// Returns true to exclude. Local-owner members are never excluded here. A member with a
        /// script location is excluded when ExcludeLocalMembers is set and it starts inside the
        /// initial scope's span, or when LocalMembersOnly is set and it starts outside. Without a
        /// script location, only LocalMembersOnly excludes it.
        /// </summary>
        bool CheckLocalMemberCondition(IDeclaration member)
		{
			if (IsLocalOwner(member))
				return false;

			bool excludeLocal = Parameters.CodeContext.GetProperty<bool>("ExcludeLocalMembers");
			bool localOnly = Parameters.CodeContext.GetProperty<bool>("LocalMembersOnly");
			var scriptLocation = member.Location as IScriptLocation;
			if (scriptLocation != null)
			{
				var span = scriptLocation.Span;
				var scopeSpan = ((IScriptLocation)((Scope)initialScriptScope).Location).Span;

				return (excludeLocal && scopeSpan.Contains(span.Start) == 0) || (localOnly && scopeSpan.Contains(span.Start) != 0);
			}

			return localOnly;
		}

		protected override bool NeedAnalyzeDeclarationReference(IDeclarationReference reference)
		{
			// Declaration references are analyzed only when the base agrees and the code context
			// sets the AnalyzeReference flag.
			return base.NeedAnalyzeDeclarationReference(reference) && Parameters.CodeContext.GetFlag("AnalyzeReference");
		}
	}
}
