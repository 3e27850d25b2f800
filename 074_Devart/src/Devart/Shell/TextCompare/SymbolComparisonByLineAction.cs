using System.Runtime.CompilerServices;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Symbol comparison mode that compares by line; it is shown latched while that mode is active.
	/// </summary>
	public class SymbolComparisonByLineAction : SymbolComparisonAction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SymbolComparisonByLineAction"/> class.
		/// </summary>
		/// <param name="compereControl">The compare control.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SymbolComparisonByLineAction(TextCompareControl compereControl)
			: base(compereControl, SymbolComparisonType.ByLine)
		{
		}

		protected override bool IsLatched
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return CompereControl.SymbolComparison == SymbolComparisonType.ByLine; }
		}
	}
}
