using System;
using System.Collections.Generic;

using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents information about TreeTable row.
	/// </summary>
	public class TreeTableRow
	{
        /// <summary>
        /// Per-row extra properties are kept here by name; TryGetProperty and SetProperty are the
        /// only access to them.
        /// </summary>
        private Dictionary<string, object> props = new Dictionary<string, object>();
        
		/// <summary>
		/// Initializes a new instance of the <see cref="Devart.SytaTor.ZalbeLia.TreeTableRow"/> class.
		/// </summary>
		public TreeTableRow(object item)
            : this (item, null)
		{
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="Devart.SytaTor.ZalbeLia.TreeTableRow"/> class.
        /// </summary>
		public TreeTableRow(object item, TreeTableRow parentRow)
		{
			Item = item;
			ParentRow = parentRow;
		}

		#region Item
		/// <summary>
		/// Gets bound item.
		/// </summary>
		public object Item { get; private set; }
		#endregion

		#region ParentRow
		/// <summary>
		/// Gets ParentRow
		/// </summary>
		public TreeTableRow ParentRow { get; private set; }
		#endregion

		#region IsExpanded

		/// <summary>
		/// Gets or sets a value indicating whether this row is expanded.
		/// </summary>
		public bool IsExpanded { get; set; }
		#endregion

		#region FilterChildren

		/// <summary>
		/// This flag is only stored; nothing in this class reads it.
		/// </summary>
		public bool FilterChildren { get; set; }
		#endregion

		#region Index

		/// <summary>
		/// Gets or sets Index.
		/// </summary>
		public int Index { get; set; }
		#endregion

		#region Table

		/// <summary>
		/// Gets or sets owner Table.
		/// </summary>
		public TreeTable Table { get; set; }
		#endregion

		#region AllChildren

		/// <summary>
		/// The children lists start as null and are only ever assigned from outside, so readers
		/// must allow for null.
		/// </summary>
		public List<TreeTableRow> AllChildren { get; set; }
		#endregion

		#region FilteredChildren

		/// <summary>
		/// FilteredChildren is kept separately from AllChildren, so filtering can change it without
		/// losing the full list.
		/// </summary>
		public List<TreeTableRow> FilteredChildren { get; set; }

		internal bool TryGetProperty(string name, out object value)
		{
			return props.TryGetValue(name, out value);
		}

		internal void SetProperty(string name, object value)
		{
			props[name] = value;
		}

		#endregion
	}
}
