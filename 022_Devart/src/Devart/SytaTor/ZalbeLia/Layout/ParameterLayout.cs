/*
 * Keeps parameter styles in order, plus a sub-list of only the Fill-mode ones in the same relative
 * order, and exposes both as read-only views. Add and Insert update both lists together. Find
 * returns the first entry whose name matches, or null. Width, Height, Spacing and WrapLines are
 * stored with no logic.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Devart.SytaTor.ZalbeLia.Layout
{
	internal class ParameterLayout
	{
		private readonly List<ParameterStyle> items;

		private readonly List<ParameterStyle> fillItems;

		private int width;

		private int height;

		private int spacing;

		private bool wrapLines;

		/// <summary>
		/// These wrappers are made once and are live, so callers see later changes but cannot edit
		/// the lists.
		/// </summary>
		private readonly ReadOnlyCollection<ParameterStyle> itemsView;

		private readonly ReadOnlyCollection<ParameterStyle> fillItemsView;

		public ParameterLayout()
		{
			items = new List<ParameterStyle>();
			itemsView = new ReadOnlyCollection<ParameterStyle>(items);
			fillItems = new List<ParameterStyle>();
			fillItemsView = new ReadOnlyCollection<ParameterStyle>(fillItems);
		}

		public int Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		public int Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
			}
		}

		public int Spacing
		{
			get
			{
				return spacing;
			}
			set
			{
				spacing = value;
			}
		}

		public bool WrapLines
		{
			get
			{
				return wrapLines;
			}
			set
			{
				wrapLines = value;
			}
		}

		public ReadOnlyCollection<ParameterStyle> Items
		{
			get
			{
				return itemsView;
			}
		}

		public ReadOnlyCollection<ParameterStyle> FillItems
		{
			get
			{
				return fillItemsView;
			}
		}

		public void Add(ParameterStyle item)
		{
			items.Add(item);
			if (item.SizeMode == SizeMode.Fill)
			{
				fillItems.Add(item);
			}
		}

		public void Insert(int index, ParameterStyle item)
		{
			items.Insert(index, item);
			if (item.SizeMode == SizeMode.Fill)
			{
				// The new Fill entry goes before the next Fill entry after it, or at the end if
				// there is none. For example, with items [A fill, B, C fill], Insert(1, X fill)
				// finds C at 3; C is at 1 in fillItems, so fillItems becomes [A, X, C].
				int num = items.FindIndex(index + 1, (ParameterStyle match) => match.SizeMode == SizeMode.Fill);
				if (num < 0)
				{
					fillItems.Add(item);
					return;
				}
				ParameterStyle companion = items[num];
				int fillIndex = fillItems.FindIndex((ParameterStyle match) => match == companion);
				fillItems.Insert(fillIndex, item);
			}
		}

		public ParameterStyle Find(string name)
		{
			foreach (ParameterStyle item in items)
			{
				if (item.Name == name)
				{
					return item;
				}
			}
			return null;
		}
	}
}
