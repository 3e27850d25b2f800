/*
 * Keeps a list of profiler elements that can be capped in size, raises Changed after each edit,
 * and supplies nodes to a DevExpress virtual tree list. Entries live in the base class's Elements
 * list. When Capacity is positive, Add and AddRange append and then drop the oldest entries from
 * the front. In the tree, the history is the root node and shows a fixed resource caption. Its one
 * child wraps the history with reversed set, so top-level entries appear newest first while deeper
 * levels keep their stored order. Node titles come from the injected info provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Devart.SytaTor;
using Devart.ComponentModel.Data;
using DevExpress.XtraTreeList;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.QueryProfiler
{
	public class SqlProfilerHistory: ProfilerElement, IList<IQueryProfilerElement>, TreeList.IVirtualTreeListData
	{ 
		private readonly IProfilerElementInfoProvider _titleProvider;
		

		public SqlProfilerHistory(IProfilerElementInfoProvider titleProvider): base(ProfilerElementType.History, null, new List<IQueryProfilerElement>(1))
		{
			_titleProvider = titleProvider;
		}

		#region Capacity

		private int _capacity;

		public int Capacity
		{
			set
			{
				_capacity = value;
				if (_capacity > 0)
				{
					// Lowering the cap trims from the front, as Add does, keeping the newest entries;
					// Changed fires only when something was actually removed, and a non-positive
					// value removes nothing.
					var lowering = _capacity < this.Elements.Count;
					while (_capacity < this.Elements.Count)
					{
						this.Elements.RemoveAt(0);
					}

					if (lowering)
					{
						Changed?.Invoke(this, EventArgs.Empty);
					}
				}
			}
			get { return _capacity; }
		}

		#endregion

		#region IList<IQueryProfilerElement> Members

		public IQueryProfilerElement this[int index]
		{
			get { return Elements[index]; }
			// Replacing an item keeps Count the same, so no capacity trim is needed, but Changed
			// still fires.
			set { Elements[index] = value; Changed?.Invoke(this, EventArgs.Empty); }
		}

		public int IndexOf(IQueryProfilerElement item)
		{
			return Elements.IndexOf(item);
		}

		/// <summary>
		/// Insert does not trim, so Count can exceed Capacity until the next Add, AddRange or
		/// Capacity assignment.
		/// </summary>
		public void Insert(int index, IQueryProfilerElement item)
		{
			Elements.Insert(index, item);
			Changed?.Invoke(this, EventArgs.Empty);
		}

		public void RemoveAt(int index)
		{
			Elements.RemoveAt(index);
			Changed?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region ICollection<IQueryProfilerElement> Members
		
		public event EventHandler Changed;
		public void Add(IQueryProfilerElement result)
		{
			Elements.Add(result);
			ApplyCapacity();
			Changed?.Invoke(this, EventArgs.Empty);
		}

		private void ApplyCapacity()
		{
			// A non-positive Capacity leaves count at 0, which means no limit.
			var count = 0;
			if (this.Capacity > 0)
			{
				// For example, Capacity 3 and 5 elements gives count 2, so the two oldest entries
				// at index 0 are removed. If Count is at or below Capacity, count is zero or
				// negative and the loop does not run.
				count = this.Elements.Count - this.Capacity;
			}

			for (var i = 0; i < count; i++)
			{
				this.Elements.RemoveAt(0);
			}
		}

		public int Count
		{
			get { return Elements.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Clear()
		{
			// Clearing an already empty history raises no Changed event.
			if (Count > 0)
			{
				Elements.Clear();
				Changed?.Invoke(this, EventArgs.Empty);
			}
		}
		
		public bool Contains(IQueryProfilerElement item)
		{
			return Elements.Contains(item);
		}

		public void CopyTo(IQueryProfilerElement[] array, int arrayIndex)
		{
			Elements.CopyTo(array, arrayIndex);
		}

		public bool Remove(IQueryProfilerElement item)
		{
			var result = Elements.Remove(item);
			if (result)
			{
				Changed?.Invoke(this, EventArgs.Empty);
			}
			return result;
		}

		#endregion

		#region IEnumerable<IQueryProfilerElement> Members

		public IEnumerator<IQueryProfilerElement> GetEnumerator()
		{
			return Elements.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return Elements.GetEnumerator();
		}

		#endregion

		#region IVirtualTreeListData Members

		public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
		{
			// The only child wraps the history itself with reversed true. Its title comes from the
			// provider, and its children are the entries in newest-first order.
			info.Children = new List<SqlProfilerHistory.TreeListData>(1) { new SqlProfilerHistory.TreeListData(this, this, true) };
		}

		public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
		{ 
			info.CellData = ProviderSR.ProfilerRootNodeName;
			
		}

		public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
		{
			// nothing to do
		}
		
		public void AddRange(IEnumerable<IQueryProfilerElement> range)
		{
			foreach (var item in range)
			{
				Elements.Add(item);
			}
			// The trim and the Changed event each happen once for the whole range, and even an
			// empty range raises Changed.
			ApplyCapacity();
			Changed?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		#region TreeListData Class

		public class TreeListData : ModelObject, TreeList.IVirtualTreeListData
		{
			readonly SqlProfilerHistory _owner;
			readonly bool _reversed;

			public TreeListData(SqlProfilerHistory history, IQueryProfilerElement element, bool reversed)
			{
				_owner = history;
				Element = element;
				_reversed = reversed;
			}

			private IQueryProfilerElement _element;

			public IQueryProfilerElement Element
			{
				get { return _element; }
				private set { _element = value; }
			}

			#region IVirtualTreeListData Members

			public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
			{
				// The title is taken from the element of the node being asked about, not from this
				// instance.
				TreeListData data = (TreeListData)info.Node;
				info.CellData = _owner._titleProvider.GetTitle(data.Element);
				
			}

			

			public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
			{
				var elements = Element.Elements;
				// Leaf elements leave info.Children unset, so the tree shows no expander for them.
				if (elements == null || elements.Count == 0) return;

				info.Children = new List<TreeListData>(elements.Count);

                IEnumerable<IQueryProfilerElement> collection = _reversed ? Algorithms.Reverse(elements) : elements;

                foreach (var item in collection)
                {
                    // Only the first level is reversed; nested children get false and keep their
                    // stored order.
                    info.Children.Add(new TreeListData(_owner, item, false));
				}
			}

			public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
			{
				// Editing assumes every node's element is a ProfilerHistoryElement.
				var element = (ProfilerHistoryElement)Element;
				var name = info.NewCellData.ToString();
				// The ordinal comparison means a change that only differs in case still counts as
				// a rename. The owner's Changed is raised with the node, not the history, as
				// sender.
				if (string.CompareOrdinal(info.OldCellData.ToString(), name) != 0) // if the name changed
				{
					element.DisplayName = info.NewCellData.ToString();
					_owner.Changed?.Invoke(this, EventArgs.Empty);
				}
			}

			#endregion
		}

		#endregion
	}

}
