using System;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Refactor.Rename.Views
{
	/// <summary>
	/// Used to sort <see cref="CodeRefactorItem"/> objects by address.
	/// </summary>
	internal class CodeRefactorItemComparer : IComparer<CodeRefactorItem>
	{
		#region Private static fields

		private static readonly PointComparer _textPointComparer = new PointComparer();

		#endregion

		#region IComparer<CodeRefactorItem> Members

		/// <summary>
		/// Compares two objects and returns a value
		/// indicating whether one is less than, equal to,
		/// or greater than the other.
		/// </summary>
		/// <param name="x">The first object to compare.</param>
		/// <param name="y">The second object to compare.</param>
		/// <returns>A signed integer that indicates the 
		/// relative values of <paramref name="x"/>
		/// and <paramref name="y"/>.
		/// </returns>
		public int Compare(CodeRefactorItem x, CodeRefactorItem y)
		{
			// Items are grouped by file name compared case-insensitively, so "A.sql" and "a.sql"
			// sort together, then ordered by their start point within the file.
			int result = StringComparer.InvariantCultureIgnoreCase.Compare(
				x.Address.Moniker, y.Address.Moniker);

			return (result != 0)
				? result
				: _textPointComparer.Compare(x.Address.TextSpan.Start, y.Address.TextSpan.Start);
		}

		#endregion
	}

	/// <summary>
	/// Used to sort <see cref="RenameItem"/> objects by address.
	/// </summary>
	internal class RenameItemComparer : IComparer<RenameItem>
	{
		#region Private static fields

		private static readonly CodeRefactorItemComparer _comparer = new CodeRefactorItemComparer();

		#endregion

		#region IComparer<RenameItem> Members

		/// <summary>
		/// Compares two objects and returns a value
		/// indicating whether one is less than, equal to,
		/// or greater than the other.
		/// </summary>
		/// <param name="x">The first object to compare.</param>
		/// <param name="y">The second object to compare.</param>
		/// <returns>A signed integer that indicates the 
		/// relative values of <paramref name="x"/>
		/// and <paramref name="y"/>.
		/// </returns>
		public int Compare(RenameItem x, RenameItem y)
		{
			// Ordering of rename items follows their underlying refactor items exactly.
			return _comparer.Compare(x.GetCodeRefactorItem(), y.GetCodeRefactorItem());
		}

		#endregion
	}
}
