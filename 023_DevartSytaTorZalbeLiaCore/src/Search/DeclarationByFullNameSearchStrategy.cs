/*
 * Finds declarations by a dotted name given as parts, such as ["dbo", "t", "c"], and matches one
 * part per nesting level. Search walks each given scope, and the scopes chained after it, through
 * a recursive private Search. That Search picks a match for the current part with GetDeclaration
 * and then descends into the match's members for the next part. When a composite's members are not
 * loaded yet, it queues a load request on the loader and gives up on that branch. The two
 * protected virtual methods let subclasses change which scope is searched and how a name is
 * compared.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Interfaces;
using Devart.Shell.Common;


namespace Devart.SytaTor.ZalbeLia.Core.Search
{
    public class DeclarationByFullNameSearchStrategy : IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        #region Private Fields

        private readonly string[] fullName;
        private readonly BitSet allowedTypes;
        private readonly BitSet ownerTypes;

        #endregion


        #region Constructor

        public DeclarationByFullNameSearchStrategy(string[] fullName, BitSet allowedTypes, BitSet ownerTypes)
        {
            this.fullName = fullName;
            this.allowedTypes = allowedTypes;
            this.ownerTypes = ownerTypes;
        }

        #endregion


        #region Protected Methods

        /// <summary>
        /// Hook that lets a subclass search a different scope; the default searches the given one.
        /// </summary>
        protected virtual IScope FindScope(IScope scope)
        {
            return scope;
        }

        /// <summary>
        /// Default name test is case-insensitive; GetDeclaration still prefers an exact-case match
        /// among the candidates that pass it.
        /// </summary>
        protected virtual bool CheckDeclaration(IDeclaration declaration, string name, IIncompletesStorage loader)
        {
	        return string.Equals(declaration.Name, name, StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion


        #region Implementation of ISearchStrategy<out IList<IDeclaration>>

        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            List<IDeclaration> list = new List<IDeclaration>();
            foreach (var script in scopes)
            {
                var scope = FindScope(script);
                Search(scope.GetAllDeclarations(), fullName, 0, list, loader);
                // Scopes chained as correlated script scopes are searched in turn, so a name
                // visible from an enclosing scope is also found. All hits go into one shared list.
                while (TreeBasedDeclarationSearchStrategy.IsCorrelatedScope(scope as IScriptScope))
                {
                    scope = TreeBasedDeclarationSearchStrategy.GetNextScope(scope);
                    if (scope != null)
                        Search(scope.GetAllDeclarations(), fullName, 0, list, loader);
                }
            }
            return list;
        }

        #endregion


        #region Implementation of ISearchStrategy

        public IList<IDeclaration> FilterResults(IList<IDeclaration> list)
        {
            return DeclarationFilter.FilterBuiltInVariables(list);
        }
        #endregion


        #region Private Methods

        /// <summary>
        /// Declarations whose holder is a project owner are searched first with the same part
        /// index, so a name is also found inside project owners at any depth. Each level then adds
        /// at most one declaration per part.
        /// </summary>
        private void Search(IList<IDeclaration> declarations, string[] name, int i, List<IDeclaration> list, IIncompletesStorage loader)
        {
            foreach (IDeclaration declaration in declarations)
            {
                IProjectOwnerDeclaration declarationHolder = declaration as IProjectOwnerDeclaration;
                if (declarationHolder != null)
                    Search(declarationHolder.Members.GetAllMembers(), name, i, list, loader);
            }
            if (name != null && name.Length > 0)
            {
                string part = name[i];
                int j = name.Length - 1;
                // Only the last part must have an allowed type; every earlier part must be an
                // owner. For ["dbo","t","c"], "dbo" and "t" are checked against ownerTypes and "c"
                // against allowedTypes, and only "c" is added to the list.
                BitSet types = j == i ? allowedTypes : ownerTypes;
                IDeclaration declaration = GetDeclaration(declarations, part, types, loader);
                if (declaration != null)
                {
                    if (j == i)
                        list.Add(declaration);
                    else
                    {
                        ICompositeDeclaration holder = declaration as ICompositeDeclaration;
                        if (holder != null)
                        {
                            // With a loader and unloaded members, an update request is queued and
                            // this branch returns empty. A later search can then find the member
                            // once it is loaded.
                            if (loader != null && holder.Members.NeedLoadMembers)
                            {
                                loader.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(holder, DeclarationUpdateReason.MembersNeeded, holder.Members.LoadUpMask));
                                return;
                            }
                            // Members are pre-filtered by the type mask of the next part:
                            // allowedTypes when that part is the last one, ownerTypes otherwise.
                            var notEnoughMembersMask = j - 1 == i ? allowedTypes : ownerTypes;
                            Search(holder.Members.GetMembersByMask(notEnoughMembersMask), name, i + 1, list, loader);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a null list or when nothing matches. A candidate needs at least one
        /// type bit shared with the mask and must pass CheckDeclaration.
        /// </summary>
        private IDeclaration GetDeclaration(IList<IDeclaration> declarations, string part, BitSet types, IIncompletesStorage loader)
        {
            IDeclaration result = null;
            if (declarations != null)
            {
                for (int i = 0; i < declarations.Count; i++)
                {
                    IDeclaration declaration = declarations[i];
                    if (!((declaration.Type & types) == (BitSet)0ul) && CheckDeclaration(declaration, part, loader))
                    {
                        result = declaration;
                        // The last candidate wins unless one matches in exact case, which stops
                        // the scan. Searching "users" in ["Users","USERS"] returns "USERS";
                        // searching "Users" returns "Users".
                        if (string.Equals(declaration.Name, part, StringComparison.InvariantCulture))
                            break;
                    }
                }
            }
            return result;
        }

        #endregion
    }
}
