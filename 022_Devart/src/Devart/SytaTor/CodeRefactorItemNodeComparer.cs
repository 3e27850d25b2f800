using System.Collections.Generic;

namespace Devart.SytaTor
{
	/// <summary>
	/// Compares the data source of <see cref="CodeRefactorItemNode"/> items with an item of the same type
	/// and determines whether one code refactor item is less than, equal to, or greater than the other.
	/// </summary>
	/// <remarks>
	/// Usually, this class is used when sorting records represented by <see cref="CodeRefactorItemNode"/> items.
	/// </remarks>
	internal class CodeRefactorItemNodeComparer : IComparer<CodeRefactorItemNode>
	{
		/// <summary>
		/// Determines whether one <see cref="CodeRefactorItemNode"/> object
		/// is less than, equal to, or greater than the other <see cref="CodeRefactorItemNode"/> object.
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
		public int Compare(CodeRefactorItemNode codeRefactorItem1, CodeRefactorItemNode codeRefactorItem2)
		{
			// Delegates to the item comparer so nodes and raw items sort in the same order.
			return ItemComparer.Compare(codeRefactorItem1.GetRefactorItem(), codeRefactorItem2.GetRefactorItem());
		}
		/// <summary>
		/// Shared stateless instance, reused across every comparison.
		/// </summary>
		private static readonly CodeRefactorItemComparer ItemComparer = new CodeRefactorItemComparer();
	}
}
