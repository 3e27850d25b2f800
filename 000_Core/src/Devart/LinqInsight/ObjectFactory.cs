namespace Devart.LinqInsight
{
	/// <summary>
	/// Makes the tokenizers of the languages that the package colours.
	/// </summary>
	internal static class ObjectFactory
	{
		private static readonly string[] csharpKeywords = ("abstract as base bool break byte case catch char checked class const continue decimal default delegate do double else enum event explicit extern false finally fixed float for foreach goto if implicit in int interface internal is lock long namespace new null object operator out override params private protected public readonly ref return sbyte sealed short sizeof stackalloc static string struct switch this throw true try typeof uint ulong unchecked unsafe ushort using var virtual void volatile while " +
			"from where select group into orderby join let on equals by ascending descending").Split(' ');

		private static readonly string[] vbKeywords = ("AddressOf And AndAlso As Boolean ByRef Byte ByVal Call Case Catch CBool CByte CChar CDate CDbl CDec Char CInt Class CLng CObj Const CShort CSng CStr CType Date Decimal Dim Do Double Each Else ElseIf End Enum Exit False Finally For Friend Function Get GetType Global If In Integer Is IsNot Let Like Long Loop Me Mod Module MyBase New Next Not Nothing Object Of On Or OrElse Private Property Protected Public ReadOnly Return SByte Select Shared Short Single Static Step String Structure Sub Then To True Try TryCast TypeOf UInteger ULong UShort Using When While With Xor " +
			"Aggregate Distinct From Group By Into Join Equals Order Ascending Descending Skip Take Where Key").Split(' ');

		private static readonly string[] sqlKeywords = ("ADD ALL ALTER AND ANY AS ASC BEGIN BETWEEN BY CASE CAST COMMIT CREATE CROSS DECLARE DEFAULT DELETE DESC DISTINCT DROP ELSE END ESCAPE EXEC EXECUTE EXISTS FETCH FROM FULL GROUP HAVING IN INNER INSERT INTO IS JOIN LEFT LIKE LIMIT NOT NULL OFFSET ON OR ORDER OUTER OVER PARTITION RIGHT ROLLBACK ROWS SELECT SET TABLE THEN TOP TRANSACTION UNION UPDATE VALUES WHEN WHERE WITH").Split(' ');

		internal static ITokenizer CreateCSharpTokenizer()
		{
			return new Tokenizer(csharpKeywords, false, "//", true, true);
		}

		internal static ITokenizer CreateVBTokenizer()
		{
			return new Tokenizer(vbKeywords, true, "'", false, false);
		}

		internal static ITokenizer CreateSqlTokenizer()
		{
			return new Tokenizer(sqlKeywords, true, "--", true, false);
		}
	}
}
