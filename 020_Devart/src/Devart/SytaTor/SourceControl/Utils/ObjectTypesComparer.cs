using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor.Compare;
using Devart.SytaTor;

namespace Devart.SytaTor.SourceControl.Utils
{
	/// <summary>
	/// Sorts comparison objects by type and then by name, so objects of the same type stay grouped
	/// together.
	/// </summary>
	internal class ObjectTypesComparer : IComparer<ComparisonObject>
	{
		private IList<string> _priorities;
		private bool _reverseNames;

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectTypesComparer"/> class.
		/// </summary>
		/// <param name="priorities">The priorities.</param>
		/// <param name="reverseNames">if set to <c>true</c> [reverse names].</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ObjectTypesComparer(IList<string> priorities, bool reverseNames)
		{
			this._priorities = priorities;
			this._reverseNames = reverseNames;
		}

		/// <summary>
		/// Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other.
		/// </summary>
		/// <param name="x">The first object to compare.</param>
		/// <param name="y">The second object to compare.</param>
		/// <returns>
		/// A signed integer that indicates the relative values of <paramref name="x"/> and <paramref name="y"/>, as shown in the following table.ValueMeaningLess than zero<paramref name="x"/> is less than <paramref name="y"/>.Zero<paramref name="x"/> equals <paramref name="y"/>.Greater than zero<paramref name="x"/> is greater than <paramref name="y"/>.
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int Compare(ComparisonObject x, ComparisonObject y)
		{
			// Source wins when present; an object missing on both sides throws here.
			string xType = x.Source != null ? x.Source.ObjectType : x.Target.ObjectType;
			string yType = y.Source != null ? y.Source.ObjectType : y.Target.ObjectType;

			// With no priority list, types are sorted by their display names, so the order follows
			// the UI language.
			if (this._priorities == null)
			{
				xType = SytaTorUtils.GetStringResourceByType(xType, false);
				yType = SytaTorUtils.GetStringResourceByType(yType, false);
			}

			// A type missing from the list gets index -1 and sorts before every listed type; for
			// example, with [Table, View], an unlisted type comes before Table.
			int result = this._priorities != null
				? this._priorities.IndexOf(xType).CompareTo(this._priorities.IndexOf(yType))
				: string.Compare(xType, yType, StringComparison.CurrentCultureIgnoreCase);
			if (result == 0)
			{
				string xName = x.Source != null ? x.Source.Name : x.Target.Name;
				string yName = y.Source != null ? y.Source.Name : y.Target.Name;
				result = string.Compare(xName, yName, StringComparison.CurrentCultureIgnoreCase);
				// Only names are reversed; type order stays the same.
				if (this._reverseNames)
				{
					result = -result;
				}
			}
			return result;
		}
	}
}
