using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Extends ITextCompareEngine with the comparison options and the two CompareTexts overloads.
	/// Set the options before calling CompareTexts.
	/// </summary>
	public interface ITextCompareEngineEx : ITextCompareEngine
	{
		#region Options

		/// <summary>
		/// Determines whether text compare engine ignore empty spaces during comparison.
		/// </summary>
		/// <value><c>true</c> if [ignore spaces]; otherwise, <c>false</c>.</value>
		bool IgnoreSpaces { get; set; }

		/// <summary>
		/// Determines whether text compare engine ignore new lines during comparison.
		/// </summary>
		/// <value><c>true</c> if [ignore new lines]; otherwise, <c>false</c>.</value>
		bool IgnoreNewLines { get; set; }

		/// <summary>
		/// Determines whether text compare engine ignore case during comparison.
		/// </summary>
		/// <value><c>true</c> if [ignore case]; otherwise, <c>false</c>.</value>
		bool IgnoreCase { get; set; }

		/// <summary>
		/// Determines whether comments would be ignored during comparison.
		/// </summary>
		/// <value><c>true</c> if comments would be ignored; otherwise, <c>false</c>.</value>
		bool IgnoreComments { get; set; }

		/// <summary>
		/// Gets or sets the symbol comparison mode.
		/// </summary>
		/// <value>The symbol comparison mode.</value>
		SymbolComparisonType SymbolComparison { get; set; }

		/// <summary>
		/// Gets or sets the maximum compare area.
		/// </summary>
		int MaxCompareArea { get; set; }

		/// <summary>
		/// Companion limit to MaxCompareArea.
		/// </summary>
		int MaxSymbolsToCompare { get; set; }

		/// <summary>
		/// Determines whether text compare engine should find similar lines to biuld grid structure for aligning.
		/// </summary>
		/// <value><c>true</c> if it should find similar lines; otherwise, <c>false</c>.</value>
		bool FindSimilarLines { get; set; }

		/// <summary>
		/// Determines whether text compare engine should use quick but not always accurate finding similar lines or slow accurate one.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if should use quick finding similar lines; otherwise, <c>false</c>.
		/// </value>
		bool UseQuickSimilarFinding { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Compares text lines and ConflictBlocks of two <see cref="ICompareTextInfo"/> objects.
		/// </summary>
		/// <param name="sourceInfo">An object representing a compared text that has its own lines and conflict blocks.</param>
		/// <param name="targetInfo">An object representing a compared text that has its own lines and conflict blocks.</param>
		/// <returns>Returns aligned text lines and sect lexemes.</returns>
		ITextCompareResults CompareTexts(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo);

		/// <summary>
		/// Compares text structures of two <see cref="ICompareTextInfo"/> objects.
		/// </summary>
		/// <param name="sourceInfo">An object representing a compared text.</param>
		/// <param name="targetInfo">An object representing a compared text.</param>
		/// <param name="structureResults">Receives the aligned text structures.</param>
		void CompareTexts(ICompareTextInfo sourceInfo, ICompareTextInfo targetInfo, IList<StructureResult> structureResults);

		#endregion
	}
}
