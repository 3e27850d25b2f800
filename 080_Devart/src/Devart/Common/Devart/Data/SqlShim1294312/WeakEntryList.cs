/*
 * Keeps owner objects paired with integer tags in a list of WeakEntry slots, whose reference is
 * stored and read through ConnectionHelper. Add reuses a vacant slot before it appends, and Remove
 * blanks a slot, so positions are reused rather than compacted. Notify checks each live entry
 * whose tag equals the requested kind, or every live entry when kind is 0, and passes its target
 * to DisposeEntry. The enumerator yields the targets of slots that still hold a reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Devart.Common.Devart.Data.SqlShim1294312
{
	internal class WeakEntryList : IEnumerable
	{
		internal const int FlagOne = 1;
		internal const int FlagTwo = 2;
		/// <summary>
		/// Holds WeakEntry structs by value, so changing one means reading it out, changing the
		/// copy and storing it back, as Notify does.
		/// </summary>
		private List<WeakEntry> m_refList;

		public WeakEntryList()
		{
			m_refList = new List<WeakEntry>(100);
		}

		public void Add(object owner)
		{
			Add(owner, 0);
		}

		public virtual void Add(object owner, int data)
		{
			AddEntry(owner, data);
		}

		protected void AddEntry(object owner, int data)
		{
			for (int i = 0; i < m_refList.Count; i++)
			{
				// The first slot whose target reads back null is reused, so the list grows only
				// when no such slot exists.
				if (m_refList[i].GetTarget() == null)
				{
					m_refList[i] = new WeakEntry(owner, data);					
					return;
				}
			}
			m_refList.Add(new WeakEntry(owner, data));
		}
		
		public IEnumerator GetEnumerator()
		{
			return new WeakEntryEnumerator(m_refList);
		}
		
		public void Notify(int type, int kind, object data)
		{
			for (int i = 0; i < m_refList.Count; i++)
			{
				WeakEntry entry = m_refList[i];
				entry.Notify(type, kind, data, this);
				m_refList[i] = entry;
			}
		}

		public void Clear()
		{
			m_refList.Clear();
		}
		
		public virtual void Remove(object owner)
		{
			RemoveEntry(owner);
		}

		protected void RemoveEntry(object owner)
		{
			for (int i = 0; i < m_refList.Count; i++)
			{
				if (owner == m_refList[i].GetTarget())
				{
					// Only the first slot holding the same object, compared by reference, is
					// blanked, and the list keeps its length.
					m_refList[i] = new WeakEntry();					
					return;
				}
			}
		}
		
		/// <summary>
		/// The base version casts the target to IDisposable, so a target that does not implement it
		/// throws InvalidCastException. Returning false makes WeakEntry.Notify clear the entry's
		/// tag and reference.
		/// </summary>
		protected virtual bool DisposeEntry(int type, object reference, int data, object arg)
		{
			((IDisposable) reference).Dispose();
			return false;
		}
		
		internal struct WeakEntry
		{
			private int tag;
			private WeakReference reference;
			
			public WeakEntry(object target, int data)
			{
				this.tag = data;
				this.reference = null;
				this.SetTarget(target);
			}
			
			public bool Notify(int type, int kind, object data, WeakEntryList list)
			{
				if (!this.IsAlive())
				{
					return true;
				}
				if (kind == 0 || kind == this.tag)
				{
					object target = this.GetTarget();
					if (((target != null) && !list.DisposeEntry(type, target, this.tag, data)))
					{
						this.tag = 0;
						this.reference = null;
					}
				}
				return false;
			}
			
			public bool IsAlive()
			{
				return (this.reference != null);
			}

			public int GetTag()
			{
				return this.tag;
			}

			public void SetTag(int value)
			{
				this.tag = value;
			}

			public object GetTarget()
			{
				return ConnectionHelper.b(this.reference);
			}

			public void SetTarget(object value)
			{
				ConnectionHelper.a(ref this.reference, value);
			}
		}

		private sealed class WeakEntryEnumerator : IEnumerator
		{
			private int position;
			/// <summary>
			/// This is the live list, not a copy, so changes made during enumeration show up in
			/// later MoveNext calls.
			/// </summary>
			private readonly List<WeakEntry> entries;
			
			internal WeakEntryEnumerator(List<WeakEntry> refList)
			{
				this.entries = refList;
				this.position = -1;
			}
			
			bool IEnumerator.MoveNext()
			{
				for (int i = this.position + 1; i < this.entries.Count; i++)
				{
					this.position = i;
					if (this.entries[i].IsAlive())
					{
						return true;
					}
				}
				return false;
				
			}
			
			void IEnumerator.Reset()
			{
				this.position = -1;
			}

			object IEnumerator.Current
			{
				get
				{
					return this.entries[this.position].GetTarget();
				}
			}
		}
	}
}
