/*
 * Keeps an ordered list of ObjectName2 items tied to a SpanMap owner, which is created from this
 * collection and a name. The CreateItem overloads build an item, optionally wrap its parts with
 * the quoting strings, and append it. Every removal reports the removed index to the owner through
 * AddGap, and removing the final item also calls MarkDirty on the owner's scratch object. Clear
 * goes through the same path, one item at a time.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Devart.Common
{
	[ListBindable(false)]
	internal sealed partial class ObjectNameCollection : CollectionBase, IList, ICollection, IEnumerable
	{
		private SpanMap owner;

		private cu quoting;

		internal ObjectNameCollection(cu quoting, string name)
		{
			this.owner = new SpanMap(this, name);
			this.quoting = quoting;
		}

		public ObjectName2 this[int index]
		{
			get
			{
				return (ObjectName2)base.List[index];
			}
			// When the replaced item's offset is not -1, that offset and length are moved to the
			// new item before it takes the slot, and h() is then called on the new item.
			set
			{
				ObjectName2 item = (ObjectName2)base.List[index];
				if (item.dpu != -1)
				{
					value.dpu = item.dpu;
					value.b = item.b;
					value.h();
				}
				base.List[index] = value;
			}
		}

		public ObjectName2 CreateItem(string name)
		{
			ObjectName2 item = new ObjectName2(name);
			this.AppendItem(item);
			return item;
		}

		public ObjectName2 CreateItem(string name, bool quote)
		{
			// Only a name is passed, so quoting affects the name alone.
			ObjectName2 item = new ObjectName2(quote ? this.QuoteName(name) : name);
			this.AppendItem(item);
			return item;
		}

		public ObjectName2 CreateItem(string schema, string name, string alias)
		{
			ObjectName2 item = new ObjectName2(schema, name, alias);
			this.AppendItem(item);
			return item;
		}

		public ObjectName2 CreateItem(string schema, string name, string alias, bool quote)
		{
			// The name is quoted; a null or empty schema or alias is passed on unquoted.
			ObjectName2 item = new ObjectName2(quote && !string.IsNullOrEmpty(schema) ? this.QuoteName(schema) : schema, quote ? this.QuoteName(name) : name, quote && !string.IsNullOrEmpty(alias) ? this.QuoteName(alias) : alias);
			this.AppendItem(item);
			return item;
		}

		public ObjectName2 CreateItem(string catalog, string schema, string name, string alias)
		{
			ObjectName2 item = new ObjectName2(catalog, schema, name, alias);
			this.AppendItem(item);
			return item;
		}

		/// <summary>
		/// Follows the same rule as the three-part overload, extended to the catalog: empty parts
		/// stay unquoted, and the name is always quoted when quote is true.
		/// </summary>
		public ObjectName2 CreateItem(string catalog, string schema, string name, string alias, bool quote)
		{
			ObjectName2 item = new ObjectName2(quote && !string.IsNullOrEmpty(catalog) ? this.QuoteName(catalog) : catalog, quote && !string.IsNullOrEmpty(schema) ? this.QuoteName(schema) : schema, quote ? this.QuoteName(name) : name, quote && !string.IsNullOrEmpty(alias) ? this.QuoteName(alias) : alias);
			this.AppendItem(item);
			return item;
		}

		public int AppendItem(ObjectName2 item)
		{
			return base.List.Add(item);
		}

		public void InsertItem(int index, ObjectName2 item)
		{
			base.List.Insert(index, item);
		}

		public int IndexOfItem(ObjectName2 item)
		{
			return base.List.IndexOf(item);
		}

		public bool ContainsItem(ObjectName2 item)
		{
			return base.List.Contains(item);
		}

		/// <summary>
		/// IndexOfItem matches by ObjectName2.Equals, so an equal but distinct instance is removed.
		/// An item that is not found gives -1, and RemoveAt then throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void RemoveItem(ObjectName2 item)
		{
			this.RemoveAt(this.IndexOfItem(item));
		}

		protected override void OnRemove(int index, object value)
		{
			// OnRemove runs before the item leaves the list, so a count of 1 means the list is
			// about to become empty.
			if (base.Count == 1)
			{
				this.Owner.GetScratch().MarkDirty();
			}
			this.Owner.AddGap(index);
		}

		protected override void OnClear()
		{
			// Removing through RemoveAt, instead of letting the base clear the inner list, fires
			// OnRemove for every item so the owner sees each gap. The index is always 0 because
			// the remaining items shift down.
			while (base.Count > 0)
			{
				this.RemoveAt(0);
			}
		}

		public void CopyItemsTo(ObjectName2[] array, int index)
		{
			base.List.CopyTo(array, index);
		}

		internal void AppendRange(ICollection items)
		{
			// Writing to InnerList bypasses the CollectionBase hooks, so no OnRemove-style
			// notification or validation runs for these items.
			base.InnerList.AddRange(items);
		}

		private string QuoteName(string name)
		{
			// The name is placed, unchanged, between the strings returned by quoting.p() and
			// quoting.o().
			return this.quoting.p() + name + this.quoting.o();
		}

		public SpanMap Owner
		{
			get
			{
				return this.owner;
			}
		}

		public override string ToString()
		{
			string[] array = new string[5];
			array[0] = this.GetType().FullName;
			array[1] = " (";
			// Returns the type's full name, the owner's name in parentheses, and the item count.
			array[2] = this.Owner.GetName();
			array[3] = ") Count: ";
			array[4] = base.Count.ToString();
			return string.Concat(array);
		}
	}
}
