namespace Devart.SytaTor.ZalbeLia
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using Devart.Common;
    using Devart.SytaTor.DeclarationRepository;

    /// <summary>
    /// Class OriginalDeclarationSearchStrategy is a search algorithm for search declaration of complex object. 
    /// </summary>
    public class OriginalDeclarationSearchStrategy : IDeclarationSearchStrategy<IDeclaration>
    {
        /// <summary>
        /// Keeps a <see cref="IDeclaration"/> that represent parameter declaration.
        /// </summary>
        private readonly IDeclaration declaration;

        /// <summary>
        /// The default names of declaration types .
        /// </summary>
        private readonly IDefaultNameMap defaultNamesMap;

        /// <summary>
        /// Initializes a new instance of the <see cref="OriginalDeclarationSearchStrategy"/> class.
        /// </summary>
        /// <param name="declaration">The declaration.</param>
        /// <param name="defaultOwners">The default owners.</param>
        public OriginalDeclarationSearchStrategy(IDeclaration declaration, IDefaultNameMap defaultOwners)
        {
            this.declaration = declaration;
            this.defaultNamesMap = defaultOwners;
        }

        /// <summary>
        /// Gets a value indicating whether should load properties after search declaration.
        /// </summary>
        /// <value>
        ///   <c>true</c> if load properties; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// If <c>true</c>, every property is loaded separately. 
        /// If <c>false</c>, all properties will be loaded after <see cref="LoadMembers(IIncompletesStorage, ICompositeDeclaration)"/>.
        /// </remarks>
        protected virtual bool LoadProperties
        {
            get
            {
                // True makes Search queue SourceText loading on its own after finding a
                // declaration.
                return true;
            }
        }

        /// <summary>
        /// Loads the members.
        /// </summary>
        /// <param name="loader">The loader.</param>
        /// <param name="composite">The composite.</param>
        protected virtual void LoadMembers(IIncompletesStorage loader, ICompositeDeclaration composite)
        {
            // The update is queued with reason ObjectDiscovered and the composite's current
            // LoadUpMask.
            DeclarationUpdateInfo info = ZalbeLiaUtils.GetUpdateInfo(
                            composite, DeclarationUpdateReason.ObjectDiscovered, composite.Members.LoadUpMask);
            loader.AddUpdateInfo(info);
        }

        /// <summary>
        /// Finds the script scope declaration.
        /// </summary>
        /// <param name="scriptScope">The script scope.</param>
        /// <returns>Founded object declaration.</returns>
        private IDeclaration FindScriptScopeDeclaration(ScriptScope scriptScope)
        {
            // Only a declaration that supports the TextSpan property can be located in a script
            // scope; the span start picks the enclosing scope.
            var textSpan = this.declaration?.Properties != null && this.declaration.Properties.IsPropertySupported("TextSpan") 
                ? this.declaration.Properties.GetProperty<Shell.TextSpan>("TextSpan") 
                : null;
            if (textSpan == null)
            {
                return null;
            }

            IDeclaration result = null;
            IScope scope = ScriptScopeSearchStrategy.FindScope(scriptScope, textSpan.Start);
            IList<IDeclaration> declarations = scope.GetAllDeclarations();
            foreach (var declaration in declarations)
            {
                // The first declaration in that scope with an exactly equal name (ordinal,
                // case-sensitive) wins.
                if (string.Equals(declaration.Name, this.declaration.Name))
                {
                    result = declaration;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets a declaration by the objects hierarchy.
        /// </summary>
        /// <param name="declaration">The parent declaration.</param>
        /// <param name="objectsHierarchy">The objects hierarchy.</param>
        /// <param name="index">The index.</param>
        /// <returns>
        /// The declaration.
        /// </returns>
        private IDeclaration GetDeclarationByObjectsHierarchy(IDeclaration declaration, List<IDeclaration> objectsHierarchy, int index)
        {
            var compositeDeclaration = declaration as ICompositeDeclaration;
            return this.GetDeclarationByObjectsHierarchy(compositeDeclaration.Members.GetAllMembers(), objectsHierarchy, index);
        }

        /// <summary>
        /// Gets a declaration by the objects hierarchy.
        /// </summary>
        /// <param name="scopeDeclarations">Scope declarations.</param>
        /// <param name="objectsHierarchy">The objects hierarchy.</param>
        /// <param name="index">The index.</param>
        /// <returns>
        /// The declaration.
        /// </returns>
        private IDeclaration GetDeclarationByObjectsHierarchy(IList<IDeclaration> scopeDeclarations, List<IDeclaration> objectsHierarchy, int index)
        {
            // The hierarchy runs from the outermost parent at index 0 to the searched declaration
            // at the last index.
            var currentHierarchyElement = objectsHierarchy[index];

            string compareName = null;
            // An unreal element is matched by the default name for its type when the map has one;
            // otherwise its own name is used.
            var compareToDefaultName = currentHierarchyElement.IsUnreal() && this.defaultNamesMap.TryGetValue(currentHierarchyElement.Type, out compareName);
            var compareNameEx = compareToDefaultName ? compareName : currentHierarchyElement.Name;

            IDeclaration result = null;

            foreach (var scopeDeclaration in scopeDeclarations)
            {
                // Both the name and the declaration type must match at this level.
                if (!string.Equals(scopeDeclaration.Name, compareNameEx) || (scopeDeclaration.Type != currentHierarchyElement.Type))
                {
                    continue;
                }

                // At the last level the first match is returned immediately.
                if (index == objectsHierarchy.Count - 1)
                {
                    return scopeDeclaration;
                }

                // The next level's element is searched among this candidate's members; later
                // candidates at this level are still compared against this level's element.
                result = this.GetDeclarationByObjectsHierarchy(scopeDeclaration, objectsHierarchy, index + 1);
                // When the members give no match, a resolved reference is followed and the same
                // next level is searched among the referenced declaration's members.
                if ((result == null) && scopeDeclaration is IDeclarationReference)
                {
                    var reference = scopeDeclaration as IDeclarationReference;
                    Debug.Assert(reference != null, "reference != null");
                    if (reference.State == ReferenceState.Resolved)
                    {
                        result = this.GetDeclarationByObjectsHierarchy(reference.ReferencedDeclaration, objectsHierarchy, index + 1);
                    }
                }

                if (result != null)
                {
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the scope owner declaration.
        /// </summary>
        /// <param name="scope">The script scope.</param>
        /// <returns>Founded object declaration.</returns>
        private IDeclaration FindScopeOwnerDeclaration(IScope scope)
        {
            var scopeDeclarations = scope.GetAllDeclarations();
            var objectsHierarchy = new List<IDeclaration>();
            // Walk from the searched declaration up to the root, then reverse so the root comes
            // first.
            for (var item = this.declaration; item != null; item = item.Parent)
            {
                objectsHierarchy.Add(item);
            }

            objectsHierarchy.Reverse();

            return this.GetDeclarationByObjectsHierarchy(scopeDeclarations, objectsHierarchy, 0);
        }

        /// <summary>
        /// Performs a search.
        /// </summary>
        /// <param name="scopes">The scopes.</param>
        /// <param name="loader">The loader.</param>
        /// <returns>
        /// Result declaration.
        /// </returns>
        public IDeclaration Search(IList<IScope> scopes, IIncompletesStorage loader)
        {
            IDeclaration result = null;
            foreach (var scope in scopes)
            {
                var scriptScope = scope as ScriptScope;
                // A script scope is searched by text position; any other scope is searched by the
                // parent chain.
                result = scriptScope != null ? this.FindScriptScopeDeclaration(scriptScope) : this.FindScopeOwnerDeclaration(scope);
                if (result != null)
                {
                    bool loadAllProperties = false;
                    var composite = result as ICompositeDeclaration;
                    // A found composite whose members are not loaded queues a member load and the
                    // result is withheld.
                    if (composite != null && composite.Members.NeedLoadMembers)
                    {
                        this.LoadMembers(loader, composite);
                        loadAllProperties = true;
                    }

                    if (this.LoadProperties)
                    {
                        const string PropertyName = "SourceText";
                        var status = result.Properties.GetPropertyStatus(PropertyName);
                        // Unknown source text queues a separate load and withholds the result;
                        // Needed is reset to Unknown only when no load is pending.
                        if (status == SytaTor.PropertyStatus.Unknown)
                        {
                            loadAllProperties = true;
                            DeclarationUpdateInfo updateInfo = ZalbeLiaUtils.GetUpdateInfo(
                               result, DeclarationUpdateReason.ObjectDiscovered, PropertyName);
                            loader.AddUpdateInfo(updateInfo);
                        }
                        else if (!loadAllProperties && status == SytaTor.PropertyStatus.Needed)
                        {
                            result.Properties.SetPropertyStatus(PropertyName, SytaTor.PropertyStatus.Unknown);
                        }
                    }

                    if (loadAllProperties)
                    {
                        // While any load is queued the method returns null, so the caller repeats
                        // the search after the loader fills in the data.
                        result = null;
                    }

                    // Only the first scope that yields a declaration is used, even when its result
                    // is withheld.
                    break;
                }
            }

            return result;
        }
    }
}
