/*
 * Holds an ordered list of syntax blocks plus a current position used by CurrentItem. Clone copies
 * the position and clones every block, so the copy shares no blocks with the original.
 */
using System.Collections;

namespace VelneNo.Syntax
{
	internal class StateCollection : SchemeItemBase, System.ICloneable
	{
		private int _currentIndex = -1;
		private ArrayList _items = new ArrayList();

		public StateCollection() : base()
		{
		}

		public int CurrentIndex
		{
			get
			{
				return _currentIndex;
			}
			set
			{
				_currentIndex = value;
			}
		}
		
		public SyntaxBlock CurrentItem
		{
			get
			{
				// CurrentIndex must point at an existing item; with the default of -1 this throws.
				return (SyntaxBlock)_items[_currentIndex];
			}
			set
			{
				_items[_currentIndex] = value;
			}
		}

		public SyntaxBlock[] Items
		{
			get
			{
				// The array is a ConcreteSyntaxBlock array, so storing any other SyntaxBlock type
				// in it throws.
				SyntaxBlock[] arrayItems = new ConcreteSyntaxBlock[_items.Count];
				for(int i = 0;i < _items.Count; i++)
				{
					arrayItems[i] = (SyntaxBlock)_items[i];
				}
				return arrayItems;
			}
			set
			{
				_items.Clear();
				for(int i = 0; i < value.Length; i++)
				{
					_items.Add(value[i]);
				}
			}
		}
		
		public void AddItem(SyntaxBlock item)
		{
			_items.Add(item);
		}
		
		/// <summary>
		/// Out-of-range indexes return false instead of throwing.
		/// </summary>
		public bool RemoveItemAt(int index)
		{
			if(index >= 0 && index < _items.Count)
			{		
				_items.RemoveAt(index);
				return true;
			}
			return false;
		}

		public void ClearItems()
		{
			_items.Clear();
		}

		public object Clone()
		{
			StateCollection collection = new StateCollection();
			collection._currentIndex = _currentIndex;
			foreach(ConcreteSyntaxBlock o in _items)
			{
				collection.AddItem((ConcreteSyntaxBlock)o.Clone());
			}

			return collection;
		}
	}
}
