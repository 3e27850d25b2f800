/*
 * Event arguments named "ContextUpdated" that carry one EntireContext per ZalbeLiaFeature and hand
 * each one out on request.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace App.Events
{
	internal class ContextUpdatedEventArgs : ZalbeLiaEventArgs
	{
		private Dictionary<ZalbeLiaFeature, EntireContext> contexts;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ContextUpdatedEventArgs(Dictionary<ZalbeLiaFeature, EntireContext> contexts)
			: base("ContextUpdated")
		{
			// Keeps a reference to the given dictionary, so later changes to it show through
			// GetContext.
			this.contexts = contexts;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public EntireContext GetContext(ZalbeLiaFeature feature)
		{
			// The dictionary indexer throws KeyNotFoundException for a feature that has no entry.
			return contexts[feature];
		}
	}
}
