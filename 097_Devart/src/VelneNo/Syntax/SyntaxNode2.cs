/*
 * A tree node for parsed text. Each node has a span (bounds), text, a kind number, option flags, a
 * parent link and three lists, for child nodes, markers and regions, which are created only when
 * first needed. The binary search and the sorted insert and lookup assume the children are already
 * in comparer order, for example after SortChildren; AddChild simply appends. RemoveIntersecting
 * drops items that fall in a rectangle, and ShiftPoints moves positions by a delta; both walk the
 * whole subtree. The array getters return new arrays, and the array setters drop a list entirely
 * when they are given null or an empty array.
 */
using System;
using System.Collections;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax
{
	internal class SyntaxNode2 : SyntaxRegion
	{
		public SyntaxNode2()
		{
		}

		/// <summary>
		/// The span covers one line, from location to location.X plus the text length. For example,
		/// (4,2) with "abc" ends at (7,2). text must not be null.
		/// </summary>
		public SyntaxNode2(Point location, string text)
		{
			this.bounds.bc(location);
			this.bounds.be(new Point(location.X + text.Length, location.Y));
			this.text = text;
		}

		/// <summary>
		/// The finalizer runs ReleaseCollections, including any override of it, which clears the
		/// list objects before dropping them.
		/// </summary>
		~SyntaxNode2()
		{
			this.ReleaseCollections();
		}

		public SyntaxNode2(Point location, string text, int kind) : this(location, text)
		{
			this.kind = kind;
		}

		public SyntaxNode2(Point location, string text, int kind, NodeOptions options) : this(location, text, kind)
		{
			this.options = options;
		}

		public override string ToString()
		{
			// Empty text falls back to the base ToString.
			if (!(this.text != string.Empty))
			{
				return base.ToString();
			}
			return this.text;
		}

		/// <summary>
		/// A binary search over the children, calling comparer.Compare(child, value). On a match it
		/// keeps searching to the right, so index ends at the last equal child. With no match,
		/// index is the insertion point. For example, children that compare -1,0,0,1 give index 2
		/// and true, and children that compare -1,1 give index 1 and false. No children gives index
		/// 0 and false.
		/// </summary>
		public bool BinarySearchIndex(object value, out int index, IComparer comparer)
		{
			int low = 0;
			int high = this.children.Count - 1;
			int mid = low;
			int found = 0;
			bool result = false;
			while (low <= high)
			{
				// This parses as (low + high) >> 1, because + binds more tightly than a shift.
				mid = low + high >> 1;
				int cmp = comparer.Compare(this.children.GetNode(mid), value);
				if (cmp > 0)
				{
					high = mid - 1;
				}
				else
				{
					low = mid + 1;
					if (cmp == 0)
					{
						found = mid;
						result = true;
					}
				}
			}
			index = (result ? found : low);
			return result;
		}

		/// <summary>
		/// Removes the markers whose location passes RangeHelper.a against rect. It also removes
		/// the regions and children whose start and whose end, moved one column left, both pass
		/// that test. It then recurses into the children it kept. It returns true only for removals
		/// at this level, because the result of the recursive call is ignored.
		/// </summary>
		protected internal bool RemoveIntersecting(Rectangle rect, IComparer comparer)
		{
			bool result = false;
			if (this.HasMarkers())
			{
				// The loops run backward so that RemoveAt does not shift items that have not been
				// visited yet.
				for (int i = this.markers.Count - 1; i >= 0; i--)
				{
					if (RangeHelper.a(this.markers.GetItem(i).Location, rect))
					{
						this.markers.RemoveAt(i);
						result = true;
					}
				}
			}
			if (this.HasRegions())
			{
				for (int j = this.regions.Count - 1; j >= 0; j--)
				{
					TextRange range = this.regions.GetAttribute(j).bdw();
					if (RangeHelper.a(range.bb(), rect))
					{
						Point p = range.bd();
						// The end column is pulled back by one and clamped at 0. For example, an
						// end at (10,3) is tested as (9,3), and an end at column 0 stays at 0.
						if (RangeHelper.a(new Point(Math.Max(p.X - 1, 0), range.bd().Y), rect))
						{
							this.regions.RemoveAt(j);
							result = true;
						}
					}
				}
			}
			if (this.HasChildren())
			{
				int index;
				// The scan starts from the search position of the rectangle's bottom-right corner,
				// moves one step further on an exact match, and is clamped to the last child.
				if (this.BinarySearchIndex(new Point(rect.Right, rect.Bottom), out index, comparer))
				{
					index++;
				}
				for (int k = Math.Min(index, this.children.Count - 1); k >= 0; k--)
				{
					SyntaxRegion child = this.children.GetNode(k);
					TextRange childRange = child.GetBounds();
					Point p2 = childRange.bd();
					// Going backward, the scan stops at the first child that ends above rect.Top.
					// This assumes the children are ordered by position.
					if (p2.Y < rect.Top)
					{
						break;
					}
					if (RangeHelper.a(childRange.bb(), rect))
					{
						Point p3 = childRange.bd();
						if (RangeHelper.a(new Point(Math.Max(p3.X - 1, 0), childRange.bd().Y), rect))
						{
							this.children.RemoveAt(k);
							result = true;
							// A child that was removed is not searched further.
							continue;
						}
					}
					((SyntaxNode2)child).RemoveIntersecting(rect, comparer);
				}
			}
			return result;
		}

		/// <summary>
		/// Passes each marker position, each region start and end, and each child start and end to
		/// RangeHelper.a with the edit point and deltas, and writes back any point that call
		/// changes. Starts are passed with false and ends with true; a marker passes true only when
		/// its kind is MarkerKind.x. It recurses into the children and returns true if any point at
		/// this level or below moved.
		/// </summary>
		protected internal bool ShiftPoints(int x, int y, int deltaX, int deltaY, IComparer comparer)
		{
			bool result = false;
			if (this.HasMarkers())
			{
				foreach (MarkerItem marker in this.markers)
				{
					Point p = marker.Location;
					// When deltaY is 0 the change stays on line y, so the scan stops at the first
					// marker past that line. This assumes the markers are ordered by line. The
					// same early stop is used for regions and children below.
					if (deltaY == 0 && p.Y > y)
					{
						break;
					}
					if (RangeHelper.a(x, y, deltaX, deltaY, ref p, marker.Kind == MarkerKind.x))
					{
						marker.Location = p;
						result = true;
					}
				}
			}
			if (this.HasRegions())
			{
				foreach (Marker region in this.regions)
				{
					TextRange range = region.bdw();
					Point p2 = range.bb();
					if (deltaY == 0 && p2.Y > y)
					{
						break;
					}
					if (RangeHelper.a(x, y, deltaX, deltaY, ref p2, false))
					{
						range.bc(p2);
						result = true;
					}
					p2 = range.bd();
					if (RangeHelper.a(x, y, deltaX, deltaY, ref p2, true))
					{
						range.be(p2);
						result = true;
					}
				}
			}
			if (this.HasChildren())
			{
				Point point = new Point(x, y);
				int i;
				// Without an exact match, the scan steps back one so that it includes the child
				// that starts before (x,y) and may span it. Math.Max keeps the starting index at 0
				// or above.
				if (!this.BinarySearchIndex(point, out i, comparer))
				{
					i--;
				}
				for (int j = Math.Max(i, 0); j < this.children.Count; j++)
				{
					SyntaxNode2 child = (SyntaxNode2)this.children.GetNode(j);
					TextRange childRange = child.GetBounds();
					Point p3 = childRange.bb();
					if (deltaY == 0 && p3.Y > y)
					{
						break;
					}
					if (RangeHelper.a(x, y, deltaX, deltaY, ref p3, false))
					{
						childRange.bc(p3);
						result = true;
					}
					p3 = childRange.bd();
					if (RangeHelper.a(x, y, deltaX, deltaY, ref p3, true))
					{
						childRange.be(p3);
						result = true;
					}
					// Unlike RemoveIntersecting, changes found deeper in the tree are counted in
					// the result here.
					if (child.ShiftPoints(x, y, deltaX, deltaY, comparer))
					{
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Clear empties the list objects themselves, so any list obtained earlier from
		/// GetChildList, GetMarkerList or GetRegionList is emptied as well.
		/// </summary>
		public virtual void ReleaseCollections()
		{
			if (this.children != null)
			{
				this.children.Clear();
			}
			this.children = null;
			if (this.markers != null)
			{
				this.markers.Clear();
			}
			this.markers = null;
			if (this.regions != null)
			{
				this.regions.Clear();
			}
			this.regions = null;
		}

		/// <summary>
		/// The parent is set before the child is added. The returned index comes from the list's
		/// Add.
		/// </summary>
		public virtual int AddChild(SyntaxRegion child)
		{
			if (this.children == null)
			{
				this.children = new XmlNodeList();
			}
			child.SetParent(this);
			return this.children.Add(child);
		}

		/// <summary>
		/// With no children this falls back to AddChild. Otherwise the index that egi computes
		/// against the comparer decides the insert position.
		/// </summary>
		public virtual int InsertChildSorted(SyntaxRegion child, IComparer comparer)
		{
			if (!this.HasChildren())
			{
				return this.AddChild(child);
			}
			int index;
			((RangeHelper)this.children).egi(child, out index, comparer);
			this.children.Insert(index, child);
			child.SetParent(this);
			return index;
		}

		/// <summary>
		/// The new child is a plain SyntaxNode2 with empty text, a zero span and kind 0.
		/// </summary>
		public virtual SyntaxRegion AddNewChild()
		{
			if (this.children == null)
			{
				this.children = new XmlNodeList();
			}
			SyntaxRegion child = new SyntaxNode2();
			child.SetParent(this);
			this.children.Add(child);
			return child;
		}

		/// <summary>
		/// Every item is given this node as parent. The list is created even when items is empty.
		/// </summary>
		public virtual void AddChildren(ElementList items)
		{
			if (this.children == null)
			{
				this.children = new XmlNodeList();
			}
			foreach (SyntaxRegion child in items)
			{
				child.SetParent(this);
				this.children.Add(child);
			}
		}

		/// <summary>
		/// Markers and regions get no parent link, unlike children.
		/// </summary>
		public virtual int AddMarker(MarkerItem marker)
		{
			if (this.markers == null)
			{
				this.markers = new XmlItemList();
			}
			return this.markers.Add(marker);
		}

		public virtual MarkerItem AddNewMarker()
		{
			if (this.markers == null)
			{
				this.markers = new XmlItemList();
			}
			MarkerItem marker = new XmlMarker();
			this.markers.Add(marker);
			return marker;
		}

		public virtual void AddMarkers(MarkerList2 items)
		{
			if (this.markers == null)
			{
				this.markers = new XmlItemList();
			}
			foreach (MarkerItem value in items)
			{
				this.markers.Add(value);
			}
		}

		public virtual int AddRegion(Marker region)
		{
			if (this.regions == null)
			{
				this.regions = new XmlAttributeList();
			}
			return this.regions.Add(region);
		}

		public virtual Marker AddNewRegion()
		{
			if (this.regions == null)
			{
				this.regions = new XmlAttributeList();
			}
			Marker region = new MarkerCopy();
			this.regions.Add(region);
			return region;
		}

		public virtual void AddRegions(RegionList items)
		{
			if (this.regions == null)
			{
				this.regions = new XmlAttributeList();
			}
			foreach (Marker value in items)
			{
				this.regions.Add(value);
			}
		}

		/// <summary>
		/// Sorts depth-first, using the same comparer at every level.
		/// </summary>
		public virtual void SortChildren(IComparer comparer)
		{
			if (this.children != null)
			{
				((XmlNodeList)this.children).Sort(comparer);
				foreach (SyntaxRegion child in this.children)
				{
					child.SortChildren(comparer);
				}
			}
		}

		/// <summary>
		/// A linear scan that returns the first child with equal text. String == compares by value.
		/// </summary>
		public virtual SyntaxRegion FindChildByText(string text)
		{
			if (this.children != null)
			{
				foreach (SyntaxRegion child in this.children)
				{
					if (child.GetText() == text)
					{
						return child;
					}
				}
			}
			return null;
		}

		public virtual SyntaxRegion FindChildById(int id)
		{
			if (this.children != null)
			{
				foreach (SyntaxRegion child in this.children)
				{
					if (child.GetKind() == id)
					{
						return child;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A negative result from BinarySearch means no match, and null is returned. The children
		/// must be in comparer order.
		/// </summary>
		public virtual SyntaxRegion FindChildSorted(object value, IComparer comparer)
		{
			if (this.children != null)
			{
				int index = ((XmlNodeList)this.children).BinarySearch(value, comparer);
				if (index < 0)
				{
					return null;
				}
				return this.children.GetNode(index);
			}
			return null;
		}

		public virtual MarkerItem FindMarkerByKey(string key)
		{
			if (this.markers != null)
			{
				foreach (MarkerItem marker in this.markers)
				{
					if (marker.Kind == key)
					{
						return marker;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns -1 when option d is set. Otherwise, for a positive count: on the node's start
		/// line it subtracts 1 unless both options b and c are set, and on any other line it
		/// subtracts 1 if some marker of kind v or x sits on that line. For example, count 3 on the
		/// start line with only b set gives 2.
		/// </summary>
		public virtual int AdjustLineCount(int line, int count)
		{
			if ((this.GetOptions() & NodeOptions.d) != 0)
			{
				count = -1;
			}
			else if (count > 0)
			{
				if (line == this.bounds.bb().Y)
				{
					if ((this.options & NodeOptions.b) == 0 || (this.options & NodeOptions.c) == 0)
					{
						count--;
					}
				}
				else if (this.HasMarkers())
				{
					foreach (MarkerItem marker in this.markers)
					{
						if ((marker.Kind == MarkerKind.v || marker.Kind == MarkerKind.x) && marker.Location.Y == line)
						{
							count--;
							break;
						}
					}
				}
			}
			return count;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public SyntaxRegion GetParent()
		{
			return this.parent;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetParent(SyntaxRegion value)
		{
			this.parent = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public SyntaxRegion GetRoot()
		{
			// Returns the topmost ancestor. A node with no parent gets null, not itself.
			SyntaxRegion node = this.parent;
			while (node != null && node.GetParent() != null)
			{
				node = node.GetParent();
			}
			return node;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TextRange GetBounds()
		{
			return this.bounds;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetBounds(TextRange value)
		{
			this.bounds = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Point GetOrigin()
		{
			return this.bounds.bb();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetOrigin(Point value)
		{
			// Moves the start and resets the end to the same line, at the start column plus the
			// text length, which drops any multi-line extent.
			this.bounds.bc(value);
			this.bounds.be(new Point(value.X + this.text.Length, value.Y));
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Size GetSize()
		{
			// Width and height are the end minus the start on each axis. For example, (2,1) to
			// (7,3) gives 5 by 2.
			Point p = this.bounds.bd();
			return new Size(p.X - this.bounds.bb().X, this.bounds.bd().Y - this.bounds.bb().Y);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSize(Size value)
		{
			// The start stays where it is, and the end becomes the start plus the size.
			this.bounds.be(new Point(this.bounds.bb().X + value.Width, this.bounds.bb().Y + value.Height));
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetText()
		{
			return this.text;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetText(string value)
		{
			this.text = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetKind()
		{
			return this.kind;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetKind(int value)
		{
			this.kind = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public SyntaxRegion[] GetChildren()
		{
			if (this.children == null)
			{
				// With no list, this returns an empty array, never null.
				return new SyntaxRegion[0];
			}
			SyntaxRegion[] array = new SyntaxRegion[this.children.Count];
			((XmlNodeList)this.children).CopyTo(array);
			return array;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetChildren(SyntaxRegion[] value)
		{
			// Null or an empty array drops the list. Otherwise the items are copied in without
			// SetParent, unlike AddChild and AddChildren.
			if (value == null || value.Length == 0)
			{
				if (this.children != null)
				{
					this.children.Clear();
				}
				this.children = null;
				return;
			}
			if (this.children == null)
			{
				this.children = new XmlNodeList();
			}
			this.children.Clear();
			foreach (SyntaxRegion item in value)
			{
				this.children.Add(item);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public MarkerItem[] GetMarkers()
		{
			if (this.markers == null)
			{
				return new MarkerItem[0];
			}
			MarkerItem[] array = new MarkerItem[this.markers.Count];
			((XmlItemList)this.markers).CopyTo(array);
			return array;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetMarkers(MarkerItem[] value)
		{
			if (value == null || value.Length == 0)
			{
				if (this.markers != null)
				{
					this.markers.Clear();
				}
				this.markers = null;
				return;
			}
			if (this.markers == null)
			{
				this.markers = new XmlItemList();
			}
			this.markers.Clear();
			foreach (MarkerItem item in value)
			{
				this.markers.Add(item);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Marker[] GetRegions()
		{
			if (this.regions == null)
			{
				return new Marker[0];
			}
			Marker[] array = new Marker[this.regions.Count];
			((XmlAttributeList)this.regions).CopyTo(array);
			return array;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetRegions(Marker[] value)
		{
			if (value == null || value.Length == 0)
			{
				if (this.regions != null)
				{
					this.regions.Clear();
				}
				this.regions = null;
				return;
			}
			if (this.regions == null)
			{
				this.regions = new XmlAttributeList();
			}
			this.regions.Clear();
			foreach (Marker item in value)
			{
				this.regions.Add(item);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ElementList GetChildList()
		{
			return this.children;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public MarkerList2 GetMarkerList()
		{
			return this.markers;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public RegionList GetRegionList()
		{
			return this.regions;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool HasChildren()
		{
			return this.children != null && this.children.Count > 0;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool HasMarkers()
		{
			return this.markers != null && this.markers.Count > 0;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool HasRegions()
		{
			return this.regions != null && this.regions.Count > 0;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual NodeOptions GetOptions()
		{
			return this.options;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public virtual void SetOptions(NodeOptions value)
		{
			this.options = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int CountChildren()
		{
			if (this.children == null)
			{
				return 0;
			}
			return this.children.Count;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int CountMarkers()
		{
			if (this.markers == null)
			{
				return 0;
			}
			return this.markers.Count;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int CountRegions()
		{
			if (this.regions == null)
			{
				return 0;
			}
			return this.regions.Count;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetDepth()
		{
			int depth = 0;
			// Counts the ancestors, so a node with no parent has depth 0.
			for (SyntaxRegion node = this.parent; node != null; node = node.GetParent())
			{
				depth++;
			}
			return depth;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetIndexInParent()
		{
			// Returns -1 when there is no parent or the parent has no child list.
			if (this.parent == null || this.parent.GetChildList() == null)
			{
				return -1;
			}
			return this.parent.GetChildList().IndexOf(this);
		}

		private SyntaxRegion parent;

		private int kind;

		private ElementList children;

		private MarkerList2 markers;

		private RegionList regions;

		private NodeOptions options;

		/// <summary>
		/// Each node starts with its own zero span.
		/// </summary>
		private TextRange bounds = new LineRange(0, 0, 0, 0);

		/// <summary>
		/// The text starts empty rather than null, so SetOrigin and ToString work on a node built
		/// with the parameterless constructor.
		/// </summary>
		private string text = string.Empty;
	}
}
