/*
 * Finds the counterpart of a given declaration within a list of scopes and queues loader requests
 * for whatever it still lacks. Script scopes are searched at the position in the declaration's
 * TextSpan property and matched by name. Other scopes are searched by walking its parent chain
 * root-first, matching name and type at each level. Once a request is queued for a match that
 * needs members or SourceText loaded, null is returned in its place, and the first scope yielding
 * a match ends the search.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Searches for the declaration obtained from the <see cref="IIncompletesStorage"/>
    /// either in the text of the file being edited or a database.
    /// </summary>
    public class OriginalDeclarationSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
    {
        /// <summary>
        /// The declaration to find; its name, type, parent chain and TextSpan drive every search.
        /// </summary>
        private IDeclaration declaration;
        /// <summary>
        /// Maps a declaration type to the name used when the declaration at that level is unreal.
        /// </summary>
        private IDefaultNameMap defaultOwners;

        public OriginalDeclarationSearchStrategy(IDeclaration declaration, IDefaultNameMap defaultOwners)
        {
            this.declaration = declaration;
            this.defaultOwners = defaultOwners;
        }

        protected virtual bool LoadProperties { get { return true; } }

        /// <summary>
        /// Queues a forced reload of the composite's members under its LoadUpMask.
        /// </summary>
        protected virtual void LoadMembers(IIncompletesStorage loader, ICompositeDeclaration composite)
        {
            DeclarationUpdateInfo info = ZalbeLiaUtils.GetUpdateInfo(
                composite, DeclarationUpdateReason.Forced,
                composite.Members.LoadUpMask);
            loader.AddUpdateInfo(info);
        }

        private IDeclaration SearchInScriptScope(ScriptScope scriptScope)
        {
            // Without a TextSpan property the script scope cannot be searched, and null is
            // returned.
            TextSpan ts = 
                (declaration != null && declaration.Properties != null && 
                declaration.Properties.IsPropertySupported("TextSpan")) ?
                declaration.Properties.GetProperty<TextSpan>("TextSpan") : null;
            if (ts == null)
                return null;
            
            // The first declaration with an equal name (ordinal, case-sensitive) in the innermost
            // scope at the span start wins; type is not compared.
            IScope scope = ScriptScopeSearchStrategy.FindScope(scriptScope, ts.Start);
            foreach (IDeclaration decl in scope.GetAllDeclarations())
            {
                if (String.Equals(decl.Name, declaration.Name))
                    return decl;
            }

            return null;
        }

        private IDeclaration FindObject(IDeclaration scopeDeclaration, 
            List<IDeclaration> objectsHierarchy, int index)
        {
            ICompositeDeclaration scope = scopeDeclaration as ICompositeDeclaration;
            return FindObject(scope.Members.GetAllMembers(), objectsHierarchy, index);
        }

        private IDeclaration FindObject(IList<IDeclaration> scopeDeclarations,
            List<IDeclaration> objectsHierarchy, int index)
        {
            IDeclaration declaration = objectsHierarchy[index];
            string defaultName;
            
            // Unreal declarations are matched by the default owner name for their type when the
            // map has one, otherwise by their own name.
            string searchName = 
                (declaration.IsUnreal() &&
                this.defaultOwners.TryGetValue(declaration.Type, out defaultName)) ?
                defaultName : declaration.Name;

            IDeclaration result = null;         
            foreach (IDeclaration decl in scopeDeclarations)
            {
                // Name and type must both match; for [A, B, C], index 0 finds A here, index 1
                // finds B among A's members, and index 2 returns C from B's members.
                if (String.Equals(decl.Name, searchName) && 
                    decl.Type == declaration.Type)
                {
                    // last object in the hierarchy has been found
                    if (index == objectsHierarchy.Count - 1)
                        return decl;

                    // The child level is searched, and the reference fallback below searches the
                    // same child level, not the next one.
                    result = FindObject(decl, objectsHierarchy, index + 1);

                    if (result == null)
                    {
                        IDeclarationReference reference = decl as IDeclarationReference;
                        if (reference != null && reference.State == ReferenceState.Linked)
                        {
                            result = FindObject(reference.ReferencedDeclaration,
                                objectsHierarchy, index + 1);
                        }
                    }

                    if (result != null)
                        return result;
                }
            }

            // If several siblings match, the first one that yields a result wins; null is returned
            // when none does.
            return result;
        }

        private IDeclaration SearchInScope(IScope scope)
        {
            IList<IDeclaration> scopeDeclarations = scope.GetAllDeclarations();
            List<IDeclaration> objectsHierarchy = new List<IDeclaration>();
            // The parent chain is collected from the declaration upward and reversed so that index
            // 0 is the root: C with parent B with parent A becomes [A, B, C].
            for (IDeclaration cur = declaration; cur != null; cur = cur.Parent)
            {
                objectsHierarchy.Add(cur);
            }
            objectsHierarchy.Reverse();

            return FindObject(scopeDeclarations, objectsHierarchy, 0);
        }

        public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            IDeclaration result = null;
            foreach (IScope scope in scopes)
            {
                ScriptScope scriptScope = scope as ScriptScope;
                result = scriptScope != null ? SearchInScriptScope(scriptScope) : SearchInScope(scope);
                if (result != null)
                {
                    bool loadInfo = false;
                    
                    // also always load members
                    ICompositeDeclaration composite = result as ICompositeDeclaration;
                    // The assignment records whether a member load was queued, which decides both
                    // the SourceText handling below and the final return value.
                    if (loadInfo = (composite != null && composite.Members.NeedLoadMembers))
                        LoadMembers(loader, composite);

                    if (LoadProperties)
                    {
                        PropertyStatus status = result.Properties.GetPropertyStatus("SourceText");
                        // A property that was never loaded is requested with a forced update and
                        // counts as pending work.
                        if (status == PropertyStatus.NotLoaded)
                        {
                            loadInfo = true;

                            DeclarationUpdateInfo info = ZalbeLiaUtils.GetUpdateInfo(
                                result, 
                                DeclarationUpdateReason.Forced, 
                                "SourceText");
                            loader.AddUpdateInfo(info);
                        }
                        else if (!loadInfo && status == PropertyStatus.NotUpdated)
                        {
                            // An outdated property is only marked NotLoaded, and only when no
                            // member load is pending, so no request is queued for it now.
                            result.Properties.SetPropertyStatus("SourceText", PropertyStatus.NotLoaded);
                        }
                    }

                    if (!loadInfo)
                        break;

                    // When any update was queued, the match is discarded and null is returned
                    // without trying later scopes.
                    result = null;
                    break;
                }
            }

            return result;
        }
    }
}
