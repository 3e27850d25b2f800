/*
 * Holds a compound condition: a head object, a list of further items, name lists to select or
 * exclude, and flags for distinct, negated and ordered handling. Apart from the constructors, it
 * only stores values that other code sets and reads.
 */
using System.Collections.Generic;

namespace Devart.Data
{
	internal sealed class CompoundCondition : DataObjectBase
	{
		private DataObjectBase head;
		private List<DataObjectBase> items;
		private string[] selectedNames;
		private string[] excludedNames;
		private bool isDistinct;
		private bool isNegated;
		private bool isOrdered;

		internal CompoundCondition(DataObjectBase head)
		{
			this.Head = head;
			// Items starts empty rather than null, so callers can add to it without checking
			// first.
			this.Items = new List<DataObjectBase>();
		}

		internal CompoundCondition(DataObjectBase head, DataObjectBase item)
			: this(head)
		{
			this.Items.Add(item);
		}

		public DataObjectBase Head
		{
			get { return head; }
			private set { head = value; }
		}

		public List<DataObjectBase> Items
		{
			get { return items; }
			private set { items = value; }
		}

		public string[] SelectedNames
		{
			get { return selectedNames; }
			set { selectedNames = value; }
		}

		public string[] ExcludedNames
		{
			get { return excludedNames; }
			set { excludedNames = value; }
		}

		public bool IsDistinct
		{
			get { return isDistinct; }
			set { isDistinct = value; }
		}

		public bool IsNegated
		{
			get { return isNegated; }
			set { isNegated = value; }
		}

		public bool IsOrdered
		{
			get { return isOrdered; }
			set { isOrdered = value; }
		}
	}
}
