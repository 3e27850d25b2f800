/*
 * Keeps a set of enabled feature names behind one lock, so adds, clears and lookups can come from
 * different threads. Adding and clearing are reachable only through IFeaturesContainer, which is
 * why Unload casts to it.
 */
using System;
using System.Collections.Generic;

namespace Devart.Shell
{
	internal class FeaturesService : IFeaturesService, IFeaturesContainer
	{
		private object syncObject = new object();
    	private HashSet<string> features = new HashSet<string>();

		public FeaturesService()
		{
		}

		public bool IsAvailable(string feature)
		{
			lock (syncObject)
			{
				// The lookup uses the default string comparer and is case-sensitive.
				return features.Contains(feature);
			}
		}

		public void Load()
		{
		}

		public void Unload()
		{
			((IFeaturesContainer)this).Clear();
		}

		void IFeaturesContainer.AddFeature(string feature)
		{
			lock (syncObject)
			{
				// Adding a name already present has no effect.
				features.Add(feature);
			}
		}

		void IFeaturesContainer.Clear()
		{
			lock (syncObject)
			{
				features.Clear();
			}
		}
	}
}
