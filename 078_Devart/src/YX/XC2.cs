using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace YX
{
	/// <summary>
	/// Enumerator for any Lists: provides the IVsEnumXXX members.
	/// </summary>
	internal class ListEnumerator<TItem, TEnumerator>
		where TEnumerator : class // just to emphasise that it always implements an interface
	{
		private IList<TItem> items;
		private int position; // index of the next item to return

		public ListEnumerator(IList<TItem> list)
		{
			items = list;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected int Fetch(uint requested, TItem[] result, out uint fetched)
		{
			var hr = 0;
			// Items still remaining; for example, 10 items at position 7 leaves 3.
			fetched = (uint) (items.Count - position);
			// Asking for more than remains returns 1 (S_FALSE) with the shorter count, as the
			// enumeration interfaces expect.
			if (requested > fetched)
			{
				// did not fill whole request.
				hr = 1;
			}
			else if (requested < fetched)
			{
				fetched = requested;
			}

			// if the user wants to fetch the next back then give it
			if (result != null)
			{
				// Never writes past the caller's array; the shorter length also limits how far the
				// position advances.
				if (fetched > result.Length)
					fetched = (uint) result.Length;

				for (var index = 0; index < fetched; index++)
				{
					result[index] = items[position + index];
				}
			}

			// With a null result array the position still moves, which is how Skip works.
			position += (int) fetched;
			return hr;
		}

		#region Interface implementation

		public int Clone(out TEnumerator clone)
		{
			// Cloning is not supported; callers get E_NOTIMPL.
			XXK.L3Y(new object[0]);
			clone = default(TEnumerator);
			return (int) Microsoft.VisualStudio.VSConstants.E_NOTIMPL;
		}

		public int GetCount(out uint count)
		{
			// the whole reason for building this
			count = (uint) items.Count;
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		public int Reset()
		{
			position = 0; // start from the start again
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		public int Skip(uint num)
		{
			uint celtFetched;
			return Fetch(num, null, out celtFetched);
		}

		#endregion
	}

	internal class RefListEnumerator<TItem, TEnumerator> : ListEnumerator<TItem, TEnumerator>
		where TEnumerator : class // just to emphasise that it always implements an interface
	{
		public RefListEnumerator(IList<TItem> list)
			: base(list)
		{
		}

		/// <summary>
		/// Both derived types share Fetch; they differ only in whether fetched is passed by ref or
		/// out, to match the two shapes of the Next signature.
		/// </summary>
		public int Next(uint requested, TItem[] result, ref uint fetched)
		{
			return Fetch(requested, result, out fetched);
		}
	}

	internal class OutListEnumerator<TItem, TEnumerator> : ListEnumerator<TItem, TEnumerator>
		where TEnumerator : class // just to emphasise that it always implements an interface
	{
		public OutListEnumerator(IList<TItem> list)
			: base(list)
		{
		}

		public int Next(uint requested, TItem[] result, out uint fetched)
		{
			return Fetch(requested, result, out fetched);
		}
	}
}
