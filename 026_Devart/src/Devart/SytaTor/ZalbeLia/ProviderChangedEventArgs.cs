/*
 * Carries what triggered a provider's Changed event, either the newly added scope or the updated
 * declarations. DataProviderBase sets exactly one of them and leaves the other null.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia {
    public class ProviderChangedEventArgs : EventArgs {

        public ProviderChangedEventArgs(IScope scope, IList<DeclarationUpdateInfo> declarations) {
            AddedScope = scope;
            UpdatedDeclarations = declarations;
        }

        #region Properties

        public IScope AddedScope {
            get;
            private
            set;
        }

        public IList<DeclarationUpdateInfo> UpdatedDeclarations {
            get;
            private
            set;
        }

        #endregion
    }
}
