/*
 * Tree node for a highlighted text region, holding its span in (column, line) cells, its text, and
 * lazily created lists of child runs, tokens and marks. Children are meant to be ordered by a
 * caller's comparer through SortElements or InsertElementSorted, and the binary search in
 * FindElementIndex over them lets RemoveIntersecting and ShiftBounds visit only the children near
 * an edited point. Those two methods recurse through child nodes, removing covered items or moving
 * positions after an edit, and report whether anything changed. AdjustColumn lowers a column
 * according to the node's flags and its column and tab tokens.
 */
using System;
using System.Drawing;
using System.Collections;
using VelneNo.Common;

namespace VelneNo.Syntax
{
	internal partial class SyntaxNode : HighlightRun
	{
		/// <summary>
		/// Set to the owning node by that node's Add and Insert methods; null for a root.
		/// </summary>
		private HighlightRun parent;
		private int index;

		/// <summary>
		/// All three lists stay null until the first add; HasChildren, HasTokens and HasMarks treat
		/// null and empty alike.
		/// </summary>
		private ElementList elements;
		private TokenList2 tokens;
		private MarkList marks;

		private NodeFlags flags;
		/// <summary>
		/// LeftTop is the first cell and RightBottom.X is one past the last column, as the text
		/// constructor shows.
		/// </summary>
		private CellRange bounds = new MutableTextSpan(0, 0, 0, 0);
		private string text = string.Empty;

		public SyntaxNode()
		{
		}

		/// <summary>
		/// Builds a one-line span: point (4,2) with text "abc" gives bounds (4,2)-(7,2).
		/// </summary>
		public SyntaxNode(Point point, string text)
		{
			this.bounds.SetLocation(point);
			this.bounds.SetRightBottom(new Point(point.X + text.Length, point.Y));

			this.text = text;
		}

		/// <summary>
		/// Empties and drops the three lists when the node is finalized.
		/// </summary>
		~SyntaxNode()
		{
			this.ClearContents();
		}

		public SyntaxNode(Point point, string text, int index)
			: this(point, text)
		{
			this.index = index;
		}

		public SyntaxNode(Point point, string text, int index, NodeFlags flags)
			: this(point, text, index)
		{
			this.flags = flags;
		}

		public override string ToString()
		{
			if (text != String.Empty)
				return text;
			else
				return base.ToString ();
		}

		#region Binary Search
		/// <summary>
		/// Needs a created child list sorted by comparer, so callers check HasChildren first. On a
		/// match the search keeps moving right, so position ends at the last equal child; otherwise
		/// position is the insertion point. With keys [1,3,3,5], value 3 gives 2 and true, value 4
		/// gives 3 and false.
		/// </summary>
		public bool FindElementIndex(object value, out int position, IComparer comparer)
		{
			int low = 0;
			int high = elements.Count - 1;
			int middle = low;
			int find = 0;
			bool rval = false;

			while (low <= high)
			{
				middle = (low + high) >> 1;
				int c = comparer.Compare(elements[middle], value);
				if (c > 0)
				{
					high = middle - 1;
				}
				else 
				{
					low = middle + 1;
					if (c == 0)
					{
						find = middle;
						rval = true;
					}
				} 
			}
			position = rval? find: low;
			return rval;
		}
		#endregion
		
		/// <summary>
		/// Removes tokens whose location lies in rectangle, and marks and child runs whose whole
		/// span does, recursing into children that are only partly covered. Returns true if
		/// anything was removed at any depth.
		/// </summary>
		protected internal bool RemoveIntersecting(Rectangle rectangle, IComparer comparer)
		{
			bool rval = false;

			if (HasTokens)
			{
				// Walks backwards so RemoveAt does not shift entries not yet visited.
				for (int i = tokens.Count - 1; i >= 0; i--)
					if (GeometryHelper.Contains(this.tokens[i].Location, rectangle))
					{
						tokens.RemoveAt(i); 
						rval = true;
					}
			}
			
			if (HasMarks)
			{
				for (int i = this.marks.Count - 1; i >= 0; i--)
				{
					CellRange span = this.marks[i].GetSpan();
					if (GeometryHelper.Contains(span.LeftTop, rectangle))
						if (GeometryHelper.Contains(new Point(Math.Max(span.RightBottom.X - 1, 0), span.RightBottom.Y), rectangle))
					{
						this.marks.RemoveAt(i); 
						rval = true;
					}
				}
			}
			
			if (this.HasChildren)
			{
				// find the line where it must search
				int Y;
				// Y is where the rectangle's bottom-right corner sorts among the children; a match
				// steps one past it, and Min keeps Y a valid index for the backward scan.
				if(FindElementIndex(new Point(rectangle.Right, rectangle.Bottom), out Y, comparer))
					Y++;

				// find the last line
				Y = Math.Min(Y, this.elements.Count - 1);

				for (int i = Y; i >= 0; i--)
				{
					HighlightRun element = elements[i];
					CellRange area = element.Bounds;

					// the rest is out of rectangular
					if (area.RightBottom.Y < rectangle.Top)
						break;

					if (GeometryHelper.Contains(area.LeftTop, rectangle))
						if (
							GeometryHelper.Contains(new Point(Math.Max(area.RightBottom.X - 1, 0), area.RightBottom.Y), rectangle)
						   )
					{
						// A fully covered child is removed whole, and continue skips searching
						// inside it.
						this.elements.RemoveAt(i); rval = true;
						continue;
					}

					// A partly covered child is searched instead, which needs every child to be a
					// SyntaxNode.
					if (((SyntaxNode)element).RemoveIntersecting(rectangle, comparer)) rval = true;
				}
			}
			
			return rval;
		}

		/// <summary>
		/// Moves positions after an edit at (x0, y0) by (offsetX, offsetY). GeometryHelper.InBounds
		/// decides for each point whether it moves and updates it through ref, and only then is the
		/// point written back to the token, mark span or child bounds. Returns true if anything
		/// moved here or in a descendant.
		/// </summary>
		protected internal bool ShiftBounds(int x0, int y0, int offsetX, int offsetY, IComparer comparer)
		{
			bool rval = false;
			Point p;

			if (HasTokens)
			{
				foreach (Token token in this.tokens)
				{
					p = token.Location;

					// With no line offset only line y0 can change, so the scan stops at the first
					// token below it; this relies on tokens being in line order.
					if (offsetY == 0)
						if (p.Y > y0)
							break;
					
					// The last argument is true only for tokens named SnippetStrings.tempSQL_tab.
					if (GeometryHelper.InBounds(x0, y0, offsetX, offsetY, ref p, token.Name == SnippetStrings.tempSQL_tab))
					{
						token.Location = p;
						rval = true;
					}
				}
			}
			
			if (HasMarks)
			{
				foreach (LineEntry mark in this.marks)
				{
					CellRange span = mark.GetSpan();
					p = span.LeftTop;
					if (offsetY == 0)
						if (p.Y > y0)
							break;

					// Start points pass false and end points pass true, for marks and children
					// alike.
					if (GeometryHelper.InBounds(x0, y0, offsetX, offsetY, ref p, false))
					{
						span.SetLocation(p);
						rval = true;
					}
				
					p = span.RightBottom;
					if (GeometryHelper.InBounds(x0, y0, offsetX, offsetY, ref p, true))
					{
						span.SetRightBottom(p);
						rval = true;
					}
				}
			}

			if (this.HasChildren)
			{
				p = new Point(x0, y0);
				int Y;
				// With no exact match, Y-- steps back to the child sorted before the point, which
				// may span it; Max turns -1 into 0.
				if(!FindElementIndex(p, out Y, comparer))
					Y--;

				for (int i = Math.Max(Y, 0); i < this.elements.Count; i++)
				{
					SyntaxNode node = (SyntaxNode)elements[i];
					CellRange range = node.Bounds;
					p = range.LeftTop;
					if (offsetY == 0)
						if (p.Y > y0)
							break;

					if (GeometryHelper.InBounds(x0, y0, offsetX, offsetY, ref p, false))
					{
						range.SetLocation(p);
						rval = true;
					}

					p = range.RightBottom;
					if (GeometryHelper.InBounds(x0, y0, offsetX, offsetY, ref p, true))
					{
						range.SetRightBottom(p);
						rval = true;
					}

					// Recurses after moving the child's own bounds so that its tokens, marks and
					// children follow.
					if (node.ShiftBounds(x0, y0, offsetX, offsetY, comparer)) rval = true;
				}
			}

			return rval;
		}
		
		public virtual void ClearContents()
		{
			// Each list is emptied and its field set to null, so the Has properties turn false and
			// the next add creates a new list.
			if (this.elements != null) this.elements.Clear(); this.elements = null;
			if (this.tokens != null) this.tokens.Clear(); this.tokens = null;
			if (this.marks != null) this.marks.Clear(); this.marks = null;
		}

		/// <summary>
		/// Add new element 
		/// </summary>
		public virtual int AddElement(HighlightRun element)
		{
			// Appends without ordering; call SortElements before relying on FindElementIndex or
			// BinarySearchElement.
			if (elements == null) elements = new XmlNodeList();
			element.Parent = this;
			return this.elements.Add(element);
		}
		/// <summary>
		/// Add new element with sorting
		/// </summary>
		public virtual int InsertElementSorted(HighlightRun element, IComparer comparer)
		{
			// With no children there is nothing to search, so the element is appended.
			if (!HasChildren)
				return AddElement(element);
			else
			{
				int position;
				// The found flag is ignored: a duplicate goes at the last equal child's index,
				// just before it, so inserting 3 into [1,3,3,5] lands at 2.
				this.FindElementIndex(element, out position, comparer);
				this.elements.Insert(position, element);
				element.Parent = this;
				return position;
			}
		}
		/// <summary>
		/// Add new element and return it
		/// </summary>
		public virtual HighlightRun AddNewElement()
		{
			if (elements == null) elements = new XmlNodeList();
			HighlightRun newElement = new SyntaxNode();
			newElement.Parent = this;
			elements.Add(newElement);			
			return newElement;
		}

		/// <summary>
		/// Add new elements from collection 
		/// </summary>
		public virtual void AddElements(ElementList collection)
		{
			// bulk adding
			if (elements == null) elements = new XmlNodeList();
			foreach(HighlightRun element in collection)
			{
				element.Parent = this;
				elements.Add(element);
			}
		}

		/// <summary>
		/// Add new token 
		/// </summary>
		public virtual int AddToken(Token token)
		{
			if (this.tokens == null) this.tokens = new XmlItemList();
			return this.tokens.Add(token);
		}
		/// <summary>
		/// Add new token and return it
		/// </summary>
		public virtual Token AddNewToken()
		{
			if (this.tokens == null) this.tokens = new XmlItemList();
			Token t = new XmlNodeEntry();
			this.tokens.Add(t);
			return t;
		}

		/// <summary>
		/// Add new tokens from collection 
		/// </summary>
		public virtual void AddTokens(TokenList2 collection)
		{
			// bulk adding
			if (this.tokens == null) this.tokens = new XmlItemList();
			foreach(Token t in collection) this.tokens.Add(t);
		}

		/// <summary>
		/// Add new mark 
		/// </summary>
		public virtual int AddMark(LineEntry mark)
		{
			if (this.marks == null) this.marks = new XmlAttributeList();
			return this.marks.Add(mark);
		}

		/// <summary>
		/// Add new mark and return it
		/// </summary>
		public virtual LineEntry AddNewMark()
		{
			if (this.marks == null) this.marks = new XmlAttributeList();
			LineEntry mark = new TextToken();
			marks.Add(mark);
			return mark;
		}

		/// <summary>
		/// Add new marks from collection 
		/// </summary>
		public virtual void AddMarks(MarkList collection)
		{
			// bulk adding
			if (marks == null) this.marks = new XmlAttributeList();
			foreach(LineEntry mark in collection)
				marks.Add(mark);
		}

		/// <summary>
		/// Sort elements for faster searching
		/// </summary>
		public virtual void SortElements(IComparer comparer)
		{
			// Sorts each level with the same comparer and recurses, so searches at any depth see
			// ordered children.
			if (this.elements != null)
			{
				((XmlNodeList)this.elements).Sort(comparer);
				foreach (HighlightRun element in this.elements)
					element.SortElements(comparer);
			}
		}

		/// <summary>
		/// Find element in collection by text
		/// </summary>
		public virtual HighlightRun FindElementByText(string name)
		{
			if ( elements != null)
			{
				// Linear scan where the first match wins; it works on unsorted children.
				foreach (HighlightRun element in elements)
					if (element.Text == name) return element;
			}
			return null;
		}

		public virtual HighlightRun FindElementByIndex(int id)
		{
			if (this.elements != null)
			{
				foreach (HighlightRun element in elements)
					if (element.Index == id) return element;
			}
			return null;
		}
		/// <summary>
		/// Find element in sorted collection
		/// </summary>
		public virtual HighlightRun BinarySearchElement(object value, IComparer comparer)
		{			
			if (this.elements != null)
			{				
				// Needs children sorted by the same comparer; a negative result means not found
				// and gives null.
				int pos = ((XmlNodeList)elements).BinarySearch(value, comparer);
				if (pos < 0) return null;
				return elements[pos];
			}
			return null;
		}

		public virtual Token FindTokenByText(string name)
		{
			if (this.tokens != null)
			{
				foreach (Token token in this.tokens)
					if (token.Name == name) return token;
			}
			return null;
		}

		/// <summary>
		///  Corrects the column value for the given line
		/// </summary>
		public virtual int AdjustColumn(int y, int value)
		{
			// A hidden node gives -1. A positive value on the node's first line loses one unless
			// both Final2 and Closed are set; on another line it loses one if a tempSQL_col or
			// tempSQL_tab token lies there. Zero and negative values come back unchanged, so value
			// 5 on the first line of a node flagged only Closed gives 4. Hidden is read through
			// the virtual Flags property, the other flags from the field.
			if ((Flags & NodeFlags.Hidden) != 0)
				value = -1;
			else
				if (value > 0)
					if (y == this.bounds.LeftTop.Y)
				{
					if (((this.flags & NodeFlags.Final2) == 0) || ((this.flags & NodeFlags.Closed) == 0))
						value--;
				}
			else
				if (this.HasTokens)
					foreach (Token token in this.tokens)
						if (token.Name == SnippetStrings.tempSQL_col || token.Name == SnippetStrings.tempSQL_tab)
						if (token.Location.Y == y)
					{
						value--;
						// At most one is subtracted per line, however many such tokens it has.
						break;
					}
			return value;
		}

		#region Properties

		public HighlightRun Parent
		{
			get { return this.parent; }
			set { this.parent = value; }
		}
		/// <summary>
		/// Topmost ancestor, which is null when the node itself has no parent.
		/// </summary>
		public HighlightRun Root
		{
			get
			{
				HighlightRun root = this.parent;
				while (root != null && root.Parent != null)
					root = root.Parent;
				return root;
			}
		}
		public CellRange Bounds
		{
			get { return this.bounds; }
			set { this.bounds = value; }
		}
		/// <summary>
		/// Setting the location resets the span to one line the length of Text, discarding any
		/// multi-line size.
		/// </summary>
		public Point Location
		{
			get { return this.bounds.LeftTop; }
			set 
			{ 
				this.bounds.SetLocation(value);
				this.bounds.SetRightBottom(new Point(value.X + this.text.Length, value.Y));
			}
		}
		/// <summary>
		/// Height is 0 for a one-line span.
		/// </summary>
		public Size Size
		{
			get { return new Size(this.bounds.RightBottom.X - this.bounds.LeftTop.X, this.bounds.RightBottom.Y - this.bounds.LeftTop.Y); }
			set { this.bounds.SetRightBottom(new Point(this.bounds.LeftTop.X + value.Width, this.bounds.LeftTop.Y + value.Height)); }
		}
		public string Text
		{
			get { return this.text; }
			set { this.text = value; }
		}
		public int Index
		{
			get { return this.index; }
			set { this.index = value; }
		}

		/// <summary>
		/// Returns a copy, and an empty array rather than null when there are no children.
		/// </summary>
		public HighlightRun[] ElementArray
		{
			get 
			{
				if (this.elements == null) return new HighlightRun[0];

				HighlightRun[] array = new HighlightRun[this.elements.Count];
				((XmlNodeList)this.elements).CopyTo(array);
				return array;
			}
			// Null or empty clears and drops the list; otherwise the contents are replaced, and
			// the runs' Parent is left as it is.
			set 
			{
				if (value == null || value.Length == 0)
				{
					if (elements != null) this.elements.Clear();
					this.elements = null;
					return;
				}
			
				if (this.elements == null) this.elements = new XmlNodeList();
				this.elements.Clear();
				foreach (HighlightRun element in value)
					this.elements.Add(element);
			}
		}
		/// <summary>
		/// Follows the same copy and replace rules as ElementArray.
		/// </summary>
		public Token[] TokenArray
		{
			get 
			{
				if (this.tokens == null) return new Token[0];
			
				Token[] array = new Token[this.tokens.Count];
				((XmlItemList)this.tokens).CopyTo(array);
				return array;
			}
			set 
			{
				if (value == null || value.Length == 0)
				{
					if (this.tokens != null) this.tokens.Clear();
					this.tokens = null;
					return;
				}
			
				if (this.tokens == null) this.tokens = new XmlItemList();
				this.tokens.Clear();
				foreach (Token token in value)
					this.tokens.Add(token);
			}
		}
		public LineEntry[] MarkArray
		{
			get 
			{
				if (this.marks == null) return new LineEntry[0];
			
				LineEntry[] array = new LineEntry[this.marks.Count];
				((XmlAttributeList)this.marks).CopyTo(array);
				return array;
			}
			set 
			{
				if (value == null || value.Length == 0)
				{
					if (this.marks != null) this.marks.Clear();
					this.marks = null;
					return;
				}
			
				if (this.marks == null) this.marks = new XmlAttributeList();
				this.marks.Clear();
				foreach (LineEntry mark in value)
					this.marks.Add(mark);
			}
		}
		/// <summary>
		/// Returns the live list, which is null before the first add and after clearing.
		/// </summary>
		public ElementList Children
		{
			get { return this.elements; }
		}
		public TokenList2 Tokens
		{
			get { return this.tokens; }
		}
		public MarkList Marks
		{
			get { return this.marks; }
		}

		public bool HasChildren
		{
			get 
			{
				if (this.elements != null) return this.elements.Count > 0;
				return false;
			}
		}
		public bool HasTokens
		{
			get 
			{
				if (this.tokens != null) return this.tokens.Count > 0;
				return false;
			}
		}
		public bool HasMarks
		{
			get 
			{
				if (this.marks != null) return this.marks.Count > 0;
				return false;
			}
		}

		public virtual NodeFlags Flags
		{
			get { return this.flags; }
			set { this.flags = value; }
		}

		public int ChildCount
		{
			get { if (elements == null) return 0; return this.elements.Count; }
		}
		public int TokenCount
		{
			get { if (tokens == null) return 0; return this.tokens.Count; }
		}
		public int MarkCount
		{
			get { if (marks == null) return 0; return this.marks.Count; }
		}
		public int Depth
		{
			get 
			{
				int rval = 0;
				// Counts ancestors, so a root has depth 0.
				for (HighlightRun temp = parent; temp != null; rval++) temp = temp.Parent;
				return rval;
			}
		}
		public int IndexInParent
		{
			get
			{
				// Returns -1 when there is no parent or the parent has no child list.
				if (parent == null) return -1;
				if (parent.Children == null) return -1;
				return parent.Children.IndexOf(this);
			}
		}
		#endregion
	}
}
