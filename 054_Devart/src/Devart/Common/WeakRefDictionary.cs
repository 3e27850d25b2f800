/*
 * Maps keys to values without keeping either of them alive, because both are held through
 * WeakReference. Pairs are grouped in buckets by the key's hash code. Add, Remove and GetValue
 * each scan one bucket, match keys with Equals on the live key target, and prune along the way any
 * pair whose key or value has been collected.
 */
namespace Devart.Common
{
	#region using

	using System;
	using System.Collections.Generic;

	#endregion

	public class WeakRefDictionary<TKey, TValue>
	{
		/// <summary>
		/// One bucket per hash code; keys that collide share a list of (weak key, weak value)
		/// pairs.
		/// </summary>
		private Dictionary<int, List<KeyValuePair<WeakReference, WeakReference>>> _objects = new Dictionary<int, List<KeyValuePair<WeakReference, WeakReference>>>();

		#region Public Methods
		public void Add(TKey key, TValue value)
		{
			var hashCode = key.GetHashCode();

			List<KeyValuePair<WeakReference, WeakReference>> refList;
			if (_objects.TryGetValue(hashCode, out refList))
			{
				int i = 0;
				while (i < refList.Count)
				{
					KeyValuePair<WeakReference, WeakReference> pair = refList[i];
					// Dropping a pair with an equal key makes Add replace the earlier value, so a
					// key occurs at most once per bucket.
					if (!pair.Key.IsAlive || !pair.Value.IsAlive || Equals(pair.Key.Target, key))
						refList.RemoveAt(i);
					else
						i++;
				}
			}
			else
			{
				refList = new List<KeyValuePair<WeakReference, WeakReference>>();
				_objects.Add(hashCode, refList);
			}

			refList.Add(new KeyValuePair<WeakReference, WeakReference>(new WeakReference(key), new WeakReference(value)));
		}

		public void Remove(TKey key)
		{
			var hashCode = key.GetHashCode();
			List<KeyValuePair<WeakReference, WeakReference>> refList;
			if (_objects.TryGetValue(hashCode, out refList))
			{
				int i = 0;
				while (i < refList.Count)
				{
					KeyValuePair<WeakReference, WeakReference> pair = refList[i];
					if (!pair.Key.IsAlive || !pair.Value.IsAlive || Equals(pair.Key.Target, key))
						refList.RemoveAt(i);
					else
						i++;
				}
				// An emptied bucket is removed so that the dictionary does not keep hash codes of
				// collected keys.
				if (refList.Count == 0)
					_objects.Remove(hashCode);
			}
		}

		public TValue GetValue(TKey key)
		{
			var hashCode = key.GetHashCode();
			List<KeyValuePair<WeakReference, WeakReference>> refList;
			if (_objects.TryGetValue(hashCode, out refList))
			{
				int i = 0;
				while (i < refList.Count)
				{
					KeyValuePair<WeakReference, WeakReference> pair = refList[i];
					// The index advances only when nothing was removed, because RemoveAt shifts
					// the next pair into slot i.
					if (!pair.Key.IsAlive || !pair.Value.IsAlive)
						refList.RemoveAt(i);
					else
					{
						if (Equals(pair.Key.Target, key))
						{
							object target = pair.Value.Target;
							// The value can still be collected between the IsAlive check and this
							// read, hence the null check.
							return target == null ? default(TValue) : (TValue)target;
						}
						i++;
					}
				}
				if (refList.Count == 0)
					_objects.Remove(hashCode);
			}
			return default(TValue);
		}

		#endregion
	}
}
