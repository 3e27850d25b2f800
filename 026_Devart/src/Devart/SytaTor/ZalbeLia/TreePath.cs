using System;
using System.Collections;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// An ordered list of objects that identify a node by its path from the root.
	/// </summary>
	public class TreePath
	{
		// Data members
		private object[] _items;

		#region Ctor

		/// <summary>Initializes a new instance of the TreePath class.</summary>
		/// <param name="path">An array of objects that represent the path to a node on a tree structure.</param>
		public TreePath(params object[] path)
		{
			// A null or empty array leaves Items null, while an empty IList gives a zero-length
			// array; IsEmpty treats both the same.
			if (path != null && path.Length > 0)
			{
				_items = new object[path.Length];
				// The items are copied, so later changes to the caller's array do not affect the
				// path.
				Array.Copy(path, _items, path.Length);
			}
		}

		/// <summary>Initializes a new instance of the TreePath class.</summary>
		/// <param name="list">A list of objects that represent the path to a node on a tree structure.</param>
		public TreePath(IList list)
		{
			if (list != null)
			{
				_items = new object[list.Count];
				list.CopyTo(_items, 0);
			}
		}

		#endregion

		#region Properties

		/// <summary>Gets the list of objects that represent the path to a node on a tree structure.</summary>
		public object[] Items
		{
			// Returns the internal array itself, so changes made by the caller change the path.
			get
			{
				return _items;
			}
		}

		public bool IsEmpty
		{
			get
			{
				return _items == null || _items.Length == 0; 
			}
		}
		
		#endregion
	}
}
