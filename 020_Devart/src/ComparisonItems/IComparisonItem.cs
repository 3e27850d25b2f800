/*
 * Describes one comparison row: its check state, text columns, and the ComparisonPair behind it.
 */
namespace ComparisonItems
{
	#region Using Directives

	using System;
	using ComparisonStates;

    #endregion

	internal interface IComparisonItem
	{
		bool Checked { get; set; }

		string Type { get; }

		string ObjectName { get; }

		string Owner { get; }

		string ChangeType { get; }

		string LastChanged { get; }

		ComparisonPair GetDbObject { get; }
	}
}
