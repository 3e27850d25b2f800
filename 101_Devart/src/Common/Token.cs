/*
 * Describes one lexical token of a SQL text: its kind, value and positions, all fixed at
 * construction. Empty and Null are shared instances with every position at 0 that differ in kind
 * and in value ("" against null).
 */
namespace Devart.Common
{
	#region ЛЙБЫ


	using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
	using Microsoft.SqlServer.Dts.Design;
	using Microsoft.SqlServer.Dts.Runtime;
	using Microsoft.SqlServer.Dts.Runtime.Wrapper;
	using Microsoft.SqlServer.Dts;
	using Microsoft.SqlServer.Dts.Pipeline;

	#endregion


	internal partial class Token
	{
		// Поля
		public static Token Empty = new Token(SqlTokenKind.Empty, "", 0, 0, 0, 0, 0);
		public static Token Null = new Token(SqlTokenKind.Null, null, 0, 0, 0, 0, 0);
		public readonly SqlTokenKind Kind;
		public readonly object Value;
		public readonly int Start;
		public readonly int End;
		public readonly int Bound;
		public readonly int Origin;
		public readonly int Column;

		// Методы
		#region Token(SqlTokenKind kind, object value, int start, int end, int bound, int origin, int column)
		public Token(SqlTokenKind kind, object value, int start, int end, int bound, int origin, int column)
		{
			Kind = kind;
			Value = value;
			Start = start;
			End = end;
			Bound = bound;
			Origin = origin;
			Column = column;
		}
		#endregion

		#region ToString()
		public override string ToString()
		{
			// A null Value, as in Token.Null, prints as an empty string.
			return ((Value == null) ? string.Empty : Value.ToString());
		}
		#endregion

		#region Length
		public int Length
		{
			get
			{
				// Measured from Origin rather than Start, e.g. Origin 10 and End 16 give 6; Extent
				// does the same with Bound.
				return (End - Origin);
			}
		}
		#endregion

		#region OriginOffset
		public virtual int OriginOffset
		{
			get
			{
				return Origin;
			}
		}
		#endregion
		#region ColumnNumber
		public virtual int ColumnNumber
		{
			get
			{
				return Column;
			}
		}
		#endregion
		#region Extent
		public virtual int Extent
		{
			get
			{
				return (Bound - Origin);
			}
		}
		#endregion
	}
}
