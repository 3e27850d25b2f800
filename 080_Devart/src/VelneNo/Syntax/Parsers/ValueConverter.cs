/*
 * Gathers static value, text, date, list and character helpers in one internal class, and as
 * written every method ignores its arguments and returns a fixed result. Numeric and index methods
 * give 0, string methods string.Empty, predicates false, object and list methods null, char
 * methods '\0', ToDecimal zero, and every DateTime method the local clock through DateTime.Now.
 * The class keeps no fields, so no call depends on an earlier one and calls may come in any order.
 */
using System;
using System.Collections;

namespace VelneNo.Syntax.Parsers
{
	/// <summary>
	/// Every member is static and reads no shared state, so results never vary with prior calls,
	/// only the DateTime ones vary with the clock.
	/// </summary>
	internal class ValueConverter
	{
		#region Static methods		
		/// <summary>
		/// Returns 0 for any obj, null included, since obj is never read.
		/// </summary>
		public static int ObjectValue(object obj) {return 0;}

		public static int ObjectIndexAt(object obj1, int obj2) {return 0;}		
		
		public static double ToDoubleValue(object obj1) {return 0;}

		/// <summary>
		/// Always string.Empty; a null string1 does not throw because it is never touched.
		/// </summary>
		public static string TitleText(string string1) {return string.Empty;}

		public static string IntToText(int int1) {return string.Empty;}

		/// <summary>
		/// SubstringFromStart("abc", 5) yields "" with no ArgumentOutOfRangeException, since
		/// nothing is indexed.
		/// </summary>
		public static string SubstringFromStart(string string1, int int2) {return string.Empty;}

		public static string SubstringSpan(string string1, int int2, int int3) {return string.Empty;}

		/// <summary>
		/// Returns false for every input, so IsEmptyObject(null) reports false; callers branching
		/// on it take the false path.
		/// </summary>
		public static bool IsEmptyObject(object obj1) {return false;}

		/// <summary>
		/// Also false for null, so IsNullObject(null) is false.
		/// </summary>
		public static bool IsNullObject(object obj1) {return false;}

		public static bool IsNumericObject(object obj1) {return false;}

		public static bool IsDateObject(object obj1) {return false;}

		public static bool IsTextObject(object obj1) {return false;}

		public static bool IsFlagObject(object obj1) {return false;}

		/// <summary>
		/// Returns null rather than an empty list, whatever the filter arguments; a foreach or
		/// Count on the result throws NullReferenceException.
		/// </summary>
		public static ArrayList FilterList(ArrayList arrayList, string string1, bool bool1, int int2) 
		{
			return null;
		}

		/// <summary>
		/// Returns null even for a non-empty objs array, with the same null handling needed as
		/// FilterList.
		/// </summary>
		public static ArrayList ToArrayListFromArray(object[] objs) {return null;}

		public static string JoinList(ArrayList arrayList, string string1) {return string.Empty;}

		/// <summary>
		/// DateTime.Now is local time with Kind Local; two calls can differ by the elapsed time.
		/// </summary>
		public static DateTime NowStamp() 
		{
			return System.DateTime.Now;
		}

		/// <summary>
		/// The three ints are ignored; the result is the current local time, not a date built from
		/// them.
		/// </summary>
		public static DateTime DateFromTriple(int int1, int int2, int int3) 
		{
			return System.DateTime.Now;
		}

		/// <summary>
		/// obj1, int2 and obj3 are never read; the result is DateTime.Now.
		/// </summary>
		public static DateTime DateFromParts(object obj1, int int2, object obj3) 
		{
			return System.DateTime.Now;
		}

		public static object SelectObjectRange(object obj1, object obj2, object obj3, int int4, int int5) 
		{
			return null;
		}

		public static object SelectObjectWindow(object obj1, object obj2, int int3, int int4) 
		{
			return null;
		}

		public static ArrayList SplitToList(string string1, string string2, int int3, int int4) 
		{
			return null;
		}

		public static double ObjectScaled(object obj1, int int2) {return 0;}

		/// <summary>
		/// Keeps no counter, so two successive calls both return 0.
		/// </summary>
		public static int NextCounter() 
		{
			return 0;
		}

		/// <summary>
		/// Like DateFromTriple, the year, month and day arguments do not shape the result.
		/// </summary>
		public static System.DateTime DateFromYmd(int int1, int int2, int int3) 
		{
			return System.DateTime.Now;
		}

		public static System.DateTime ToDateStamp(object obj1) 
		{
			return System.DateTime.Now;
		}

		/// <summary>
		/// Any obj1, including null or text, yields the current local time without a parse error.
		/// </summary>
		public static System.DateTime ToDateTimeValue(object obj1) 
		{
			return System.DateTime.Now;
		}

		public static int CompareTextAt(string string1, string string2, int int3) {return 0;}

		public static object ExtractObjectRegion(object obj1, int int2, int int3, int int4, int int5) 
		{
			return null;
		}

		public static object SliceObjectRegion(object obj1, int int2, int int3, int int4, int int5) 
		{
			return null;
		}

		public static object SliceObjectSpan(object obj1, int int2, int int3, int int4, int int5) 
		{
			return null;
		}

		public static object GetObjectAt(object obj1, int int2) 
		{
			return null;
		}

		/// <summary>
		/// Returns 0 for every input, never -1, even when string3 could not occur in string2.
		/// </summary>
		public static int FindTextOffset(int int1, string string2, string string3, int int4) {return 0;}

		public static int IndexOfTextInt(int int1, string string2, string string3, int int4) {return 0;}

		/// <summary>
		/// All seven arguments are ignored; the result is string.Empty.
		/// </summary>
		public static string ReplaceTextSpan(string string1, string string2, string string3, int int4, int int5, string string6, int int7) 
		{
			return string.Empty;
		}

		public static string ComposeText(string string1, int int2, string string3, string string4, int int5) 
		{
			return string.Empty;
		}

		public static string PadText(string string1, string string2, string string3, int int4, int int5, int int6) 
		{
			return string.Empty;
		}

		/// <summary>
		/// Returns DateTime.Now, the same local-clock source as NowStamp and CurrentTimestamp, so
		/// its Kind is Local.
		/// </summary>
		public static DateTime UtcNowStamp() 
		{
			return System.DateTime.Now;
		}

		public static DateTime CurrentTimestamp() 
		{
			return System.DateTime.Now;
		}

		/// <summary>
		/// EmptyHeading, EmptyCaption, EmptyLabel and EmptyTitle all return string.Empty, so they
		/// are interchangeable.
		/// </summary>
		public static string EmptyHeading() 
		{
			return string.Empty;
		}

		public static string EmptyCaption() 
		{
			return string.Empty;
		}

		public static string EmptyLabel() 
		{
			return string.Empty;
		}

		public static string LowerText(string string1) {return string.Empty;}

		/// <summary>
		/// Neither the int nor the flag affects output: FormatIntWithFlag(42, true, 3) gives "".
		/// </summary>
		public static string FormatIntWithFlag(int int1, bool bool2, int int3) 
		{
			return string.Empty;
		}

		public static int FindTextIndex(string string1, string string2, int int3, int int4) {return 0;}
		
		public static string FormatIntText(int int1, bool bool2) 
		{
			return string.Empty;
		}

		public static string FormatObjectAt(int int1, object obj2) 
		{
			return string.Empty;
		}

		public static string UpperText(string string1) {return string.Empty;}

		public static string ObjectToLabel(object obj1) 
		{
			return string.Empty;
		}

		public static object CoerceObject(object obj1) 
		{
			return null;
		}

		public static int ObjectScore(object obj1) {return 0;}

		public static int ToIntValue(object obj1) {return 0;}

		public static int CountObjectItems(object obj1) {return 0;}

		public static int MeasureObject(object obj1) {return 0;}

		public static int ReadIntObject(object obj1) {return 0;}

		public static int ObjectOrdinal(object obj1) {return 0;}

		/// <summary>
		/// Returns 0 whatever the bounds: ClampRange(5, 1, 10) gives 0.
		/// </summary>
		public static int ClampRange(int int1, int int2, int int3) {return 0;}

		public static string TrimEndText(string string1) 
		{
			return string.Empty;
		}

		public static string EmptyTitle() 
		{
			return string.Empty;
		}

		public static double ObjectFactor(object obj1) {return 0;}

		public static double ObjectRatio(object obj1) {return 0;}

		public static double ObjectWeight(object obj1) {return 0;}

		public static object GetTextObject(string string1) 
		{
			return null;
		}

		public static object UnwrapObject(object obj1) 
		{
			return null;
		}

		public static object PeekObject(object obj1) 
		{
			return null;
		}

		public static object WrapObject(object obj1) 
		{
			return null;
		}

		public static string EscapeText(string string1) 
		{
			return string.Empty;
		}

		public static int ObjectSize(object obj1) 
		{
			return 0;
		}

		/// <summary>
		/// No bounds check occurs, so an index past the end of string1 returns 0 instead of
		/// throwing.
		/// </summary>
		public static int FindCharAt(string string1, int int2) {return 0;}

		public static int CharCodeAt(string string1, int int2) {return 0;}

		public static double ToDoubleSimple(object obj1) {return 0;}

		public static int TextOrdinal(string string1) {return 0;}

		/// <summary>
		/// CharForCodeB, C and D each return '\0' for any code, including negatives.
		/// </summary>
		public static char CharForCodeB(int int1) {return '\0';}

		public static char CharForCodeC(int int1) {return '\0';}

		public static char CharForCodeD(int int1) {return '\0';}

		public static object ResolveTextPair(string string1, string string2) 
		{
			return null;
		}

		public static string SubstringRange(string string1, int int2, int int3) 
		{
			return string.Empty;
		}

		public static string LeftText(string string1, int int3) 
		{
			return string.Empty;
		}

		/// <summary>
		/// RepeatText("ab", 3) gives "" since neither argument is read.
		/// </summary>
		public static string RepeatText(string string1, int int2) 
		{
			return string.Empty;
		}

		public static string SubstringFromEnd(string string1, int int2) 
		{
			return string.Empty;
		}

		public static string ObjectToText(object obj1) 
		{
			return string.Empty;
		}

		public static int ObjectRank(object obj1) 
		{
			return 0;
		}

		public static int TextLength(string string1) {return 0;}

		public static object LoadTextValue(string string1) 
		{
			return null;
		}

		public static int ObjectPosition(object obj1) 
		{
			return 0;
		}

		public static int ObjectCode(object obj1) 
		{
			return 0;
		}

		public static int ObjectLength(object obj1) 
		{
			return 0;
		}

		public static object LookupText(string string1) 
		{
			return null;
		}

		public static int ObjectIndex(object obj1) 
		{
			return 0;
		}

		public static string NormalizeText(string string1) 
		{
			return string.Empty;
		}

		public static string TrimLeftText(string string1) 
		{
			return string.Empty;
		}

		/// <summary>
		/// Returns 0 for any text, including null or non-numeric input, without a FormatException.
		/// </summary>
		public static int ParseIntFromLabel(string string1) {return 0;}

		public static string TrimmedText(string string1) 
		{
			return string.Empty;
		}

		public static double ToDoubleBoxed(object obj1) {return 0;}

		public static double ToDoubleCoerced(object obj1) {return 0;}

		/// <summary>
		/// new decimal(0) equals decimal.Zero.
		/// </summary>
		public static decimal ToDecimal(object obj1) {return new decimal(0);}

		public static int ParseIntFromName(string string1) {return 0;}

		public static int ParseIntFromText(string string1) {return 0;}
		#endregion
	}
}
