using System.Collections.Generic;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Provides text and conflict information to the compare engine.
	/// </summary>
	/// <remarks>
	/// <list type="bullet">
	/// <item>A text compare engine compares two texts represented by two objects that implement this interface.</item>
	/// </list>
	/// </remarks>
	public interface ICompareTextInfo
    {
        /// <summary>
        /// Gets the compared text lines.
        /// </summary>
        string[] Lines { get; }

        /// <summary>
        /// Gets the compared text.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Gets the source's lexical parser.
        /// </summary>
        ILexicalParser LexicalParser { get; }

        /// <summary>
        /// Gets the source's conflict blocks.
        /// </summary>
        IList<ConflictBlock> ConflictBlocks { get; }
		
		/// <summary>
		/// Gets the source text between the given lines.
		/// </summary>
		/// <param name="startLine">The start line.</param>
		/// <param name="endLine">The end line.</param>
		/// <returns>The source text.</returns>
		string GetText(int startLine, int endLine);
	}
}
