/*
 * Keeps a set of enabled feature IDs: IsAvailable looks one up under a lock, features are added
 * through the container interface, and Unload empties the set.
 */
using System;
using System.Collections.Generic;

namespace Devart.Shell
{
	class FeaturesService : IFeaturesService, IFeaturesContainer
	{
		object m_syncObject = new object();
		HashSet<string> m_features = new HashSet<string>();

		public FeaturesService()
		{
		}

		public bool IsAvailable(string featureID)
		{
			lock (m_syncObject)
			{
				return m_features.Contains(featureID);
			}
		}

		public void Load()
		{
		}

		public void Unload()
		{
			((IFeaturesContainer)this).Clear();
		}

		#region IFeaturesContainer Members

		void IFeaturesContainer.AddFeature(string featureID)
		{
			m_features.Add(featureID);
		}

		void IFeaturesContainer.Clear()
		{
			m_features.Clear();
		}
		#endregion
	}
}
