/*
 * Pairs a name with an integer index. Both are set once by the constructor through private setters
 * and read back through GetName and GetIndex.
 */
namespace NamedIndexing
{
	using System;
	internal sealed class NamedIndex
	{
		private String name;
		private Int32 index;

		public NamedIndex(String name, Int32 index)
		{
			this.SetName(name);
			this.SetIndex(index);
		}

		public String GetName()
		{
			return this.name;
		}

		private void SetName(String value)
		{
			this.name = value;
		}

		public Int32 GetIndex()
		{
			return this.index;
		}

		private void SetIndex(Int32 value)
		{
			this.index = value;
		}
	}
}
