/*
 * Holds connection-pool settings, all fixed at construction except a validated flag that
 * SetValidated can change later. Values are read back through methods of the same name. Equals
 * compares every field, so two instances with identical settings count as equal. GetHashCode mixes
 * the same fields except the validated flag.
 */
using System;

namespace Devart.Common
{
	internal sealed class PoolOptions
	{
		readonly int m_incrementSize;
		readonly bool m_enlist = false;
		readonly TimeSpan m_lifetime;
		readonly int m_minSize;
		readonly int m_maxSize;
		readonly bool m_reset;
		readonly bool m_pooling;
		readonly bool m_hasLifetime;
		bool m_validated = false;

		public PoolOptions(bool Pooling, int MaxSize, int MinSize, int IncrementSize, int Lifetime, bool Enlist, bool Reset)
		{
			m_pooling = Pooling;
			m_maxSize = MaxSize;
			m_minSize = MinSize;
			m_incrementSize = IncrementSize;
			// A Lifetime of zero leaves m_lifetime at TimeSpan.Zero and HasLifetime false. Any
			// other value counts as seconds, so 90 gives 1 minute 30 seconds.
			if (Lifetime != 0)
			{
				m_lifetime = new TimeSpan(0, 0, Lifetime);
				m_hasLifetime = true;
			}
			m_enlist = Enlist;
			m_reset = Reset;
		}

		public override bool Equals(object obj)
		{
			PoolOptions cobj = obj as PoolOptions;
			if(null == cobj) 
				return false;

			return  this.m_incrementSize == cobj.m_incrementSize
					&& this.m_enlist == cobj.m_enlist
					&& this.m_lifetime == cobj.m_lifetime
					&& this.m_minSize == cobj.m_minSize
					&& this.m_maxSize == cobj.m_maxSize
					&& this.m_pooling == cobj.m_pooling
					&& this.m_reset == cobj.m_reset
					&& this.m_hasLifetime == cobj.m_hasLifetime
					&& this.m_validated == cobj.m_validated;
		}

		/// <summary>
		/// Leaving out m_validated keeps the hash unchanged after SetValidated. Objects that Equals
		/// calls equal still hash alike, because they agree on every field mixed in here.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = m_incrementSize;
			hash = unchecked(hash * 31 + m_enlist.GetHashCode());
			hash = unchecked(hash * 31 + m_lifetime.GetHashCode());
			hash = unchecked(hash * 31 + m_minSize);
			hash = unchecked(hash * 31 + m_maxSize);
			hash = unchecked(hash * 31 + m_pooling.GetHashCode());
			hash = unchecked(hash * 31 + m_reset.GetHashCode());
			hash = unchecked(hash * 31 + m_hasLifetime.GetHashCode());
			return hash;
		}

		public int IncrementSize()
		{
			return m_incrementSize;
		}

		public bool Enlist()
		{
			return m_enlist;
		}

		public TimeSpan Lifetime()
		{
			return m_lifetime;
		}

		public int MinSize()
		{
			return m_minSize;
		}

		public int MaxSize()
		{
			return m_maxSize;
		}

		public bool Pooling()
		{
			return m_pooling;
		}

		public bool Reset()
		{
			return m_reset;
		}

		public bool HasLifetime()
		{
			return m_hasLifetime;
		}

		public bool Validated()
		{
			return m_validated;
		}
		
		public void SetValidated(bool value)
		{
			m_validated = value;
		}
	}
}
