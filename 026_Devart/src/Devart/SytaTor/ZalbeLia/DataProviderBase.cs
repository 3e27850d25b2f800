/*
 * Runs declaration lookups against the repository service. When a lookup reports scopes that are
 * incomplete or not yet loaded, it records their names, subscribes to the repository's scope
 * events and asks the repository to load them. Each matching ScopeUpdated or ScopeAdded event
 * removes one name from the pending lists. Once both lists are empty, the provider unsubscribes,
 * clears its state and raises Changed so listeners can query again. UpdateIncomplete sets the two
 * lists and the subscription, and Reset clears them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia {

    public class DataProviderBase {

        /// <summary>
        /// Names of scopes whose update is still awaited; null and empty both mean nothing is
        /// pending.
        /// </summary>
        private List<string> incompleteScopes;
        /// <summary>
        /// Names of scopes whose addition is still awaited; null and empty both mean nothing is
        /// pending.
        /// </summary>
        private List<string> unloadedScopes;

        public DataProviderBase(IIocContainer container) {
            Container = container;
        }

        #region Protected properties

        protected IIocContainer Container { get; private set; }

        #endregion

        #region Public part

        public event EventHandler<ProviderChangedEventArgs> Changed;

        #endregion

        #region Private properties

        /// <summary>
        /// True only when neither list holds a pending scope name.
        /// </summary>
        private bool IsListActual {
            get {
                return (incompleteScopes == null || incompleteScopes.Count == 0) && (unloadedScopes == null || unloadedScopes.Count == 0);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Looked up from ServiceManager on every access instead of being cached.
        /// </summary>
        protected IDeclarationRepository Repository {
            get {
                return ServiceManager.GetService<IDeclarationRepository>();
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Resolution is skipped only for a TypedDeclaration whose NeedResolve is false; every
        /// other declaration, including non-typed ones, is resolved by the resolver the container
        /// supplies for this environment, using the default owners at the given position.
        /// </summary>
        public void ResolveDeclaration(IDeclaration declaration, IZalbeLiaEnvironmentDescriptor environment, Point position) {
            var typedDeclaration = declaration as TypedDeclaration;
            if (typedDeclaration == null || typedDeclaration.NeedResolve) {
                var declarationResolver = Container.Resolve<IDeclarationResolver>(environment);
                declarationResolver.Resolve(declaration, environment.GetDefaultOwners(position), false, null);
            }
        }

        /// <summary>
        /// Mapped-object declarations are followed recursively through their referenced
        /// declaration, and a reference with no target yields false. Otherwise the result is true
        /// only when the repository search reported incomplete info and a load was started, so the
        /// members arrive later through Changed.
        /// </summary>
        public bool UpdateDeclarationMembers(IDeclaration declaration, IZalbeLiaEnvironmentDescriptor environment, Point position) {
            bool found = false;
            if ((declaration.Type & DeclarationType.MappedObjects) != DeclarationType.None) {
                var reference = declaration as IDeclarationReference;
                if (reference != null && reference.ReferencedDeclaration != null) {
                    found = UpdateDeclarationMembers(reference.ReferencedDeclaration, environment, position);
                }
            }
            else if (declaration.NeedLoadMembers()) {
                IDefaultNameMap defaultNameMap = environment.GetDefaultOwners(position);
                var searchStrategy = new UpdateDeclarationSearchStrategy(declaration, defaultNameMap);
                var searchResult = Repository.GetDeclarations<IDeclaration>(searchStrategy, environment.LegalScopes);
                found = this.UpdateIncomplete(searchResult.IncompleteInfo);
            }
            return found;
        }

        #endregion

        #region Event raisers

        protected virtual void OnChanged(IScope scope, IList<DeclarationUpdateInfo> declarations) {
            if (Changed != null)
                Changed(this, new ProviderChangedEventArgs(scope, declarations));
        }

        #endregion

        /// <summary>
        /// Unsubscribes before clearing the lists, so no handler runs against half-cleared state.
        /// </summary>
        protected void Reset() {
            SubscribeToRepositoryEvents(false);
            incompleteScopes = null;
            unloadedScopes = null;
        }

        #region Repository event handlers

        private void OnScopeUpdated(string scope, IList<DeclarationUpdateInfo> updatedDeclarations) {
            // Remove returns false for a scope that is not tracked, so unrelated updates are
            // ignored; Changed fires only when this removal empties both lists, and it carries the
            // declarations from this last update alone.
            if (incompleteScopes != null && incompleteScopes.Remove(scope)) {
                if (IsListActual) {
                    Reset();
                    OnChanged(null, updatedDeclarations);
                }
            }
        }

        private void OnScopeAdded(string scope, IScope addedScope) {
            // Same pattern as OnScopeUpdated, but the event carries the added scope and no
            // declaration list.
            if (unloadedScopes != null && unloadedScopes.Remove(scope)) {
                if (IsListActual) {
                    Reset();
                    OnChanged(addedScope, null);
                }
            }
        }

        #endregion

        protected void SubscribeToRepositoryEvents(bool subscribe) {
            IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
            if (subscribe) {
                repository.ScopeUpdated += OnScopeUpdated;
                repository.ScopeAdded += OnScopeAdded;
            }
            else {
                repository.ScopeUpdated -= OnScopeUpdated;
                repository.ScopeAdded -= OnScopeAdded;
            }
        }

        protected bool UpdateIncomplete(IIncompletesStorage storage) {
            if (storage == null)
                return false;

            bool result = false;
            if (storage.IsIncomplete) {
                // A list from storage replaces any earlier pending names; a null list in storage
                // leaves the previous list in place.
                if (storage.IncompleteScopes != null)
                    incompleteScopes = new List<string>(storage.IncompleteScopes);
                if (storage.UnloadedScopes != null)
                    unloadedScopes = new List<string>(storage.UnloadedScopes);

                // Removing before adding keeps each handler attached once, even when this method
                // runs again while scopes are still pending.
                SubscribeToRepositoryEvents(false);
                SubscribeToRepositoryEvents(true);
                // Handlers are attached before LoadUp, so scope events raised during or after the
                // load reach them.
                Repository.LoadUp(storage, null);

                result = true;
            }
            return result;
        }

    }

}
