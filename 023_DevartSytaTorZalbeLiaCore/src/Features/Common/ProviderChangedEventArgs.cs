/*
 * Event data holding a scope that was added and a list of declaration update records. Both are set
 * once in the constructor and exposed read-only, and the list reference is kept as passed.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common
{
    public class ProviderChangedEventArgs : EventArgs
    {
        #region fields

        private readonly IScope addedScope;
        private readonly IList<DeclarationUpdateInfo> updatedDeclarations;

        #endregion

        /// <summary>
        /// Neither argument is checked, so either may be null.
        /// </summary>
        public ProviderChangedEventArgs(IScope scope, IList<DeclarationUpdateInfo> declarations)
        {
            addedScope = scope;
            updatedDeclarations = declarations;
        }

        #region properties

        public IScope AddedScope
        {
            get { return addedScope; }
        }

        public IList<DeclarationUpdateInfo> UpdatedDeclarations
        {
            get { return updatedDeclarations; }
        }

        #endregion
    }
}
