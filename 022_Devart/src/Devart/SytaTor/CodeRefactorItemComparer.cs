using System;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Refactor;

namespace Devart.SytaTor
{
	/// <summary>
	/// Compares the data source of <see cref="CodeRefactorItem"/> with an item of the same type
	/// and determines whether one code refactor item is less than, equal to, or greater than the other.
	/// </summary>
	/// <remarks>
	/// This implementation compares code refactor items by the file they belong to
	/// and then by the line and position in the line.
	/// </remarks>
	internal class CodeRefactorItemComparer : IComparer<CodeRefactorItem>
	{
		/// <summary>
		/// Determines whether one <see cref="CodeRefactorItem"/> object
		/// is less than, equal to, or greater than the other <see cref="CodeRefactorItem"/> object.
		/// </summary>
		/// <param name="codeRefactorItem1">The first item to compare.</param>
		/// <param name="codeRefactorItem2">The second item to compare.</param>
		/// <returns>
		/// If the return value is less than zero, it means that the value of <paramref name="codeRefactorItem1"/> is
		/// less than the value of <paramref name="codeRefactorItem2"/>.
		/// If the return value is zero, it means that the value of <paramref name="codeRefactorItem1"/> is
		/// equal to the value of <paramref name="codeRefactorItem2"/>.
		/// If the return value is greater than zero, it means that the value of <paramref name="codeRefactorItem1"/> is
		/// greater than the value of <paramref name="codeRefactorItem2"/>.
		/// </returns>
		/// <remarks>
		/// The implementation compares code refactor items by the file they belong to and by the position in the file. If the values of these two properties are equal, the items are considered equal. You cannot refactor the same item several times.
		/// </remarks>
		public int Compare(CodeRefactorItem codeRefactorItem1, CodeRefactorItem codeRefactorItem2)
		{
			// Documents are ordered first, case-insensitively, so differently cased monikers of
			// one file sort together.
			int compareResult = StringComparer.InvariantCultureIgnoreCase.Compare(
				codeRefactorItem1.Address.Moniker, codeRefactorItem2.Address.Moniker);

			if (compareResult != 0)
				return compareResult;

			// Within one document, items are ordered by start point; two items at the same start
			// compare equal.
			return pointComparer.Compare(codeRefactorItem1.Address.TextSpan.Start, codeRefactorItem2.Address.TextSpan.Start);
		}

		private static readonly PointComparer pointComparer = new PointComparer();
	}
}
