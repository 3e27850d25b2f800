/*
 * Keeps the manager's schemes in a list with unique names. The internal Add places each scheme by
 * its order value, so ties keep insertion order and negative orders sort to the end. The
 * copy-based Add clones an existing scheme, renames it and appends it. Name lookup is a linear,
 * case-sensitive scan used both by the string indexer and by the duplicate check.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Devart.Shell
{
	/// <summary>
	/// Represents a collection of keyboard mapping schemes.
	/// </summary>
	internal class ShortcutSchemeCollection : CollectionBase, IShortcutSchemeCollection
	{
		private ShortcutSchemeManager manager;
		/// <summary>
		/// Initializes a new instance of the <see cref="ShortcutSchemeCollection"/> class.
		/// </summary>
		public ShortcutSchemeCollection(ShortcutSchemeManager manager)
		{
			this.manager = manager;
		}

		public IShortcutScheme this[string name]
		{
			get
			{
				return this.FindScheme(name);
			}
		}

		public IShortcutScheme this[int index]
		{
			get
			{
				return (IShortcutScheme)this.List[index];
			}
		}

		internal IShortcutScheme Add(string name, string displayName, string embeddedResource, int order)
		{
			// A negative order becomes int.MaxValue so the scheme goes after all ordered ones;
			// with existing orders 1, 5, 5, adding order 5 inserts at index 3 and adding order 3
			// inserts at index 1.
			if (order < 0)
			{
				order = int.MaxValue;
			}
			this.CheckName(name);
			IShortcutScheme result = new ShortcutScheme(this.manager, name, displayName, embeddedResource, order);
			int i = 0;
			while (i < this.List.Count)
			{
				if (order < ((ShortcutScheme)this.List[i]).GetOrder())
				{
					break;
				}
				i++;
			}
			this.List.Insert(i, result);
			return result;
		}

		public IShortcutScheme Add(string name, string displayName, string embeddedResource)
		{
			return Add(name, displayName, embeddedResource, -1);
		}

		public IShortcutScheme Add(string name, string displayName, string embeddedResource, IShortcutScheme copyFrom)
		{
			CheckName(name);
			// copyFrom must be a ShortcutScheme for the cast to succeed; the clone is appended at
			// the end without regard to order.
			var result = (ShortcutScheme)((ICloneable)copyFrom).Clone();
			result.Name = name;
			result.SetEmbeddedResource(embeddedResource);
			result.DisplayName = displayName;
			List.Add(result);
			return result;
		}

		private void CheckName(string name)
		{
			if (this.FindScheme(name) != null)
			{
				// Adding a name that already exists throws, for both Add overloads.
				throw new ArgumentOutOfRangeException("name", name, "Specified keyboard mapping scheme already exists");
			}
		}

		public void Remove(IShortcutScheme shortcutScheme)
		{
			int num = List.IndexOf(shortcutScheme);
			if (num != -1)
			{
				RemoveAt(num);
			}
		}

		private IShortcutScheme FindScheme(string name)
		{
			for (int i = 0; i < this.Count; i++)
			{
				var shortcutScheme = (IShortcutScheme)List[i];
				// The == comparison is ordinal and case-sensitive, so "Default" and "default" are
				// different schemes.
				if (shortcutScheme.Name == name)
				{
					return shortcutScheme;
				}
			}

			return null;
		}
	}
}
