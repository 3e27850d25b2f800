/*
 * Typed list of ScriptStatement objects over CollectionBase. Each method forwards to the base
 * List. GetItem casts on the way out, so a non-statement item added through the untyped IList
 * would make it throw InvalidCastException.
 */
using System;
using System.Reflection;
using System.Collections;

namespace Devart.Common
{
	[DefaultMember("Item")]
	internal class ScriptStatementCollection : CollectionBase
	{
		public ScriptStatementCollection()
		{
		}

        /// <summary>
        /// An index outside the list makes the underlying List throw ArgumentOutOfRangeException.
        /// </summary>
        public ScriptStatement GetItem(int index) => (ScriptStatement)List[index];

        public void SetItem(int index, ScriptStatement value) => List[index] = value;

        public int Add(ScriptStatement value) => List.Add(value);

        public void Insert(int index, ScriptStatement value) => List.Insert(index, value);

        public int IndexOf(ScriptStatement value) => List.IndexOf(value);

        public bool Contains(ScriptStatement value) => List.Contains(value);

        public void Remove(ScriptStatement value) => List.Remove(value);

        public void CopyTo(ScriptStatement[] array, int index) => List.CopyTo(array, index);
    }
}
