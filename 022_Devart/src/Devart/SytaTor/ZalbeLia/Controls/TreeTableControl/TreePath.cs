/*
 * Stores a tree path as its own copy of the given objects; IsEmpty covers both a null array and a
 * zero-length one.
 */
using System.Collections;

namespace Devart.SytaTor.ZalbeLia.Controls.TreeTableControl
{
	public class TreePath
	{
		private readonly object[] _path;

		#region .ctor's

		public TreePath(params object[] path)
		{
			// A null or empty argument leaves _path null rather than creating a zero-length array.
			if (path != null && path.Length > 0)
			{
				_path = new object[path.Length];
				System.Array.Copy(path, Items, path.Length);
			}
		}

		public TreePath(IList list)
		{
			if (list != null)
			{
				_path = new object[list.Count];
				list.CopyTo(Items, 0);
			}
		}

		#endregion .ctor's

		#region Properties

		public object[] Items
		{
			get { return _path; }
		}

		public bool IsEmpty
		{
			get { return Items == null || Items.Length == 0; }
		}

		#endregion Properties
	}
}
