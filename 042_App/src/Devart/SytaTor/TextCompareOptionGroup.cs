/*
 * Option group holding three boolean text comparison settings, word wrap, line numbers and visible
 * whitespace, each off by default.
 */
using System.Runtime.CompilerServices;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor
{
	public class TextCompareOptionGroup : SimpleOptionGroup
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TextCompareOptionGroup()
		{
			base.AddOption("WordWrap", false);
			base.AddOption("ShowLineNumbers", false);
			base.AddOption("ViewWhiteSpaces", false);
		}
	}
}
