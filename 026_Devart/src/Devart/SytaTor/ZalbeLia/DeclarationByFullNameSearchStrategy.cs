/*
 * Resolves a dotted name path, given as one string per segment, to declarations by walking each
 * scope's declarations segment by segment. Search visits each given scope, then keeps moving to
 * the next scope while that one is a query statement, and calls CollectDeclarations on every scope
 * it visits. CollectDeclarations matches one segment at a time through FindDeclaration and
 * descends into composite members until the last segment is reached. Every segment but the last is
 * filtered by the owner type mask, and the last segment by the allowed type mask.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
    public class DeclarationByFullNameSearchStrategy : IDeclarationSearchStrategy<IList<IDeclaration>>
    {
        private readonly string[] fullName;
        private readonly BitSet allowedTypes;
        private readonly BitSet ownerTypes;

        public DeclarationByFullNameSearchStrategy(string[] fullName, BitSet allowedTypes, BitSet ownerTypes)
        {
            this.fullName = fullName;
            this.allowedTypes = allowedTypes;
            this.ownerTypes = ownerTypes;
        }

        protected virtual IScope FindScope(IScope scope)
        {
            return scope;
        }

        /// <summary>
        /// Default match is a case-insensitive name comparison; subclasses can override it to widen
        /// or narrow what counts as a name match.
        /// </summary>
        protected virtual bool CheckDeclaration(IDeclaration declaration, string name, IIncompletesStorage loader)
        {
            return string.Equals(declaration.Name, name, StringComparison.InvariantCultureIgnoreCase);
        }

        public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            var result = new List<IDeclaration>();

            foreach (IScope scope in scopes)
            {
                IScope sc = FindScope(scope);

                CollectDeclarations(sc.GetAllDeclarations(), fullName, 0, result, loader);

                // After the scope itself, the following scopes are searched too, but only while
                // each one is an IScriptScope that IsQueryStatement accepts.
                ScriptScope next = ScriptScopeSearchStrategy.GetNextScope(sc);

                sc = next;

                while (ScriptScopeSearchStrategy.IsQueryStatement(next as IScriptScope))
                {
                    CollectDeclarations(sc.GetAllDeclarations(), fullName, 0, result, loader);
                    next = ScriptScopeSearchStrategy.GetNextScope(sc);

                    sc = next;
                }
            }

            return result;
        }

        /// <summary>
        /// Recursion moves one segment per call. For the path ["dbo","t","c"], index 0 and index 1
        /// use ownerTypes, and index 2 adds the match to result. Only the first declaration found
        /// at each level is followed.
        /// </summary>
        private void CollectDeclarations(IList<IDeclaration> declarations, string[] path, int idx, List<IDeclaration> result,
            IIncompletesStorage loader)
        {
            if(path == null || path.Length == 0)
                return;

            string name = path[idx];
            int end = path.Length - 1;
            // The last segment must be one of the requested result types. Earlier segments must be
            // containers, so they are matched against ownerTypes.
            BitSet types = end == idx ? allowedTypes : ownerTypes;
            IDeclaration declaration = FindDeclaration(declarations, name, types, loader);

            if(declaration == null)
                return;

            if(end == idx)
            {
                result.Add(declaration);
            }
            else
            {
                ICompositeDeclaration cd = declaration as ICompositeDeclaration;
                if(cd == null)
                    return;

                // When the members are not loaded yet, a load request is queued and the descent
                // stops here, so this path adds nothing to result in this call. With a null
                // loader, the members are read as they are.
                if(loader != null && cd.Members.NeedLoadMembers)
                {
                    loader.AddUpdateInfo(ZalbeLiaUtils.GetUpdateInfo(cd, DeclarationUpdateReason.ObjectAccess, cd.Members.LoadUpMask));
                }
                else
                {
                    BitSet memberTypes = end - 1 == idx ? allowedTypes : ownerTypes;

                    CollectDeclarations(cd.Members.GetMembersByMask(memberTypes), path, idx + 1, result, loader);
                }
            }
        }

        /// <summary>
        /// Returns the last declaration that passes the type mask and CheckDeclaration, unless an
        /// exact-case match ends the loop early. Given "Emp" then "EMP", searching "emp" yields
        /// "EMP", while searching "Emp" stops at "Emp". It returns null for a null list or when
        /// nothing matches.
        /// </summary>
        private IDeclaration FindDeclaration(IList<IDeclaration> declarations, string name, BitSet types,
            IIncompletesStorage loader)
        {
            IDeclaration result = null;

            if(declarations != null)
            {
                for(var i = 0; i < declarations.Count; i++)
                {
                    IDeclaration d = declarations[i];

                    if((d.Type & types) == 0 || !CheckDeclaration(d, name, loader))
                        continue;

                    result = d;

                    if(string.Equals(d.Name, name, StringComparison.InvariantCulture))
                        break;
                }
            }

            return result;
        }
    }
}
