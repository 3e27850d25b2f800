/*
 * An ArrayList of EditorSnippet items that tells an owning RichTextScrollManager when its contents
 * change. Add and Clear call CommitUpdate on the owner, while AddItem, AddItems and SetItemAt
 * change the list without that call. ReplaceAll wraps a clear-and-copy in BeginUpdate and
 * EndUpdate, copying each source item into a new snippet. With a null owner no owner calls are
 * made.
 */
using System.Collections.Generic;

namespace VelneNo.Editor
{
	[System.Serializable]
	[System.Reflection.DefaultMember("Item")]
	internal class NotifyingItemList : System.Collections.ArrayList, IPaneCollection, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		/// <summary>
		/// Typed as IItemOwner but cast to RichTextScrollManager wherever it is used, so a non-null
		/// owner must be that type or the casts throw.
		/// </summary>
		private IItemOwner owner;

		public NotifyingItemList(IItemOwner owner)
		{
			this.owner = owner;
		}

		public override void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		public override void Clear()
		{
			base.Clear();
			if (owner != null)
			{
				((RichTextScrollManager)(object)owner).CommitUpdate();
			}
		}

		public override int Add(object value)
		{
			// With an owner set, value must be an EditorSnippet for this cast; with no owner, Add
			// takes any object.
			if (owner != null)
			{
				((EditorSnippet)value).a(owner);
			}
			int index = base.Add(value);
			if (owner != null)
			{
				((RichTextScrollManager)(object)owner).CommitUpdate();
			}
			return index;
		}

		public virtual void ReplaceAll(IPaneCollection items)
		{
			if (owner != null)
			{
				((RichTextScrollManager)(object)owner).BeginUpdate();
			}
			try
			{
				// Because this clears first, calling ReplaceAll with this same list leaves it
				// empty, which is why RichTextSettingsBinder skips a self-copy.
				this.Clear();
				foreach (IListItem item in items)
				{
					// A fresh snippet is filled from each source item via azp, so this list never
					// holds the source's snippet objects.
					EditorSnippet snippet = new EditorSnippet();
					snippet.azp(item);
					this.AddItem(snippet);
				}
			}
			finally
			{
				// Runs even if a copy throws, keeping BeginUpdate and EndUpdate paired.
				if (owner != null)
				{
					((RichTextScrollManager)(object)owner).EndUpdate();
				}
			}
		}

		public int AddItem(EditorSnippet item)
		{
			if (owner != null)
			{
				item.a(owner);
			}
			return base.Add((object)item);
		}

		public void AddItems(EditorSnippet[] items)
		{
			// The range is added before the owner is passed to each item, the reverse of AddItem's
			// order, and no CommitUpdate follows.
			base.AddRange((System.Collections.ICollection)items);
			if (owner != null)
			{
				foreach (EditorSnippet item in items)
				{
					item.a(owner);
				}
			}
		}

		public int AddNew()
		{
			return this.AddItem(new EditorSnippet());
		}

		public int AddNamed(string name, string text, int index)
		{
			EditorSnippet snippet = new EditorSnippet();
			snippet.azr(name);
			snippet.azx(text);
			snippet.azt(index);
			return this.AddItem(snippet);
		}

		public IListItem GetItem(int index)
		{
			return this.ItemAt(index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public EditorSnippet ItemAt(int index)
		{
			return (EditorSnippet)base[index];
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetItemAt(int index, EditorSnippet value)
		{
			base[index] = (object)value;
		}
	}
}
