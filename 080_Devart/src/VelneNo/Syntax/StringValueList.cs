/*
 * Keeps a single string at position 0. The constructor makes the list editable and seeds it with
 * the empty string; Value reads that element, or returns the empty string when the list is empty,
 * and SetValue overwrites it or adds it when none exists. Text and name requests return that one
 * value for any index, and GetData and SetData move state through a QuickInfoSurrogate.
 */
using System;


namespace VelneNo.Syntax
{
	internal class StringValueList : ItemCollection, bw, IItemCollection, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
		public StringValueList()
		{
			this.SetEditable(true);
			this.Add(string.Empty);
		}

		protected override Type GetItemType()
		{
			return typeof(QuickInfoSurrogate);
		}

		public override string GetItemText(int index)
		{
			return this.Value();
		}

		public override string GetItemName(int index)
		{
			return this.Value();
		}

		public string Value()
		{
			if (this.Count > 0)
			{
				return (string)this[0];
			}
			return string.Empty;
		}

		public void SetValue(string value)
		{
			if (this.Count > 0)
			{
				this[0] = value;
				return;
			}
			this.Add(value);
		}

		public override object GetData()
		{
			return new QuickInfoSurrogate(this);
		}

		public override void SetData(object data)
		{
			((QuickInfoSurrogate)data).Attach(this);
		}
	}
}
