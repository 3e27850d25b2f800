/*
 * Holds at most one ObjectFilter per object type; Dump.Backup reads it to register objects and to
 * find the "Table Data" filter.
 */
using System;
using System.Collections;

namespace Devart.SytaTor.Data
{
	public class ObjectFilterCollection : CollectionBase
	{
		public ObjectFilterCollection()
		{
		}

		public ObjectFilter this[int index]
		{
			get
			{
				lock (List.SyncRoot)
				{
					return (ObjectFilter)InnerList[index];
				}
			}
		}

		public ObjectFilter this[string objectType]
		{
			get { return Find(objectType); }
		}

		public int AllObjectsCount
		{
			get
			{
				int count = 0;
				// Sums the name counts across filters; each filter needs a non-null ObjectNames
				// array.
				foreach (ObjectFilter filter in InnerList)
					count += filter.ObjectNames.Length;
				return count;
			}
		}

		public int Add(ObjectFilter item)
		{
			// A duplicate object type is rejected with InvalidOperationException before anything
			// is added.
			if (this[item.ObjectType] != null)
				throw new InvalidOperationException("The Collection can't contain same object filters.");

			lock (List.SyncRoot)
			{
				return InnerList.Add(item);
			}
		}

		public void CopyTo(Array array)
		{
			InnerList.CopyTo(array);
		}

		public new void Clear()
		{
			InnerList.Clear();
		}

		public ObjectFilter Find(string objectType)
		{
			// Linear search comparing types by exact string match; returns null when no filter
			// matches.
			for (int i = 0; i < Count; i++)
			{
				if (this[i].ObjectType == objectType)
					return this[i];
			}

			return null;
		}
	}
}
