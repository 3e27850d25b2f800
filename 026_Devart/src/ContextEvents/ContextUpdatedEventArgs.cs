/*
 * Carries a map from feature to context under the event id "ContextUpdated", so each controller
 * can take out its own context by feature key.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace ContextEvents
{
    internal class ContextUpdatedEventArgs : ZalbeLiaEventArgs
    {
        private Dictionary<ZalbeLiaFeature, EntireContext> contexts;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ContextUpdatedEventArgs(Dictionary<ZalbeLiaFeature, EntireContext> contexts)
            : base("ContextUpdated")
        {
            this.contexts = contexts;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EntireContext GetContext(ZalbeLiaFeature feature)
        {
            // The map is kept by reference as given; the indexer throws KeyNotFoundException when
            // it has no entry for the feature.
            return contexts[feature];
        }
    }
}
