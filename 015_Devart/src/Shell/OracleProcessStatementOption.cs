/*
 * Option values for processing Oracle statements; each nonzero value is a distinct power of two,
 * so values can be OR-combined.
 */
using Devart.Shell;

namespace Devart.Shell
{
	internal enum OracleProcessStatementOption
	{
		/// <summary>
		/// Zero, meaning no option bit is set.
		/// </summary>
		None = 0,
		CommentBlockFormat = 1,
		BlockErrorMessageFormat = 2,
		EndBlock = 4
	}
}
