using System;
using System.Runtime.InteropServices;

namespace Devart.Common
{
	/// <summary>
	/// The shell's logical string order (the alias generator sorts the owners by it): on Windows the
	/// shell's call; elsewhere the same order computed here, runs of digits compared by their value
	/// and the rest ignoring case.
	/// </summary>
	public static partial class UnsafeNativeMethods
	{
		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode, EntryPoint = "StrCmpLogicalW")]
		private static extern int NativeStrCmpLogicalW(string psz1, string psz2);

		public static int StrCmpLogicalW(string psz1, string psz2)
		{
			if (OnWindows)
				return NativeStrCmpLogicalW(psz1, psz2);
			if (psz1 == null || psz2 == null)
				return psz1 == null ? (psz2 == null ? 0 : -1) : 1;
			int i = 0, j = 0;
			while (i < psz1.Length && j < psz2.Length)
			{
				if (char.IsDigit(psz1[i]) && char.IsDigit(psz2[j]))
				{
					int startI = i, startJ = j;
					while (i < psz1.Length && char.IsDigit(psz1[i])) i++;
					while (j < psz2.Length && char.IsDigit(psz2[j])) j++;
					string a = psz1.Substring(startI, i - startI).TrimStart('0'), b = psz2.Substring(startJ, j - startJ).TrimStart('0');
					int byValue = a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b);
					if (byValue != 0)
						return Math.Sign(byValue);
					continue;
				}
				int byChar = string.Compare(psz1, i, psz2, j, 1, StringComparison.CurrentCultureIgnoreCase);
				if (byChar != 0)
					return Math.Sign(byChar);
				i++;
				j++;
			}
			return (psz1.Length - i).CompareTo(psz2.Length - j);
		}
	}
}
