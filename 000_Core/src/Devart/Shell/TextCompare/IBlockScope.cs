using System;

namespace Devart.Shell.TextCompare
{
	/// <summary>A range of lines: from StartLine up to, not including, EndLine.</summary>
	public interface IBlockScope : IComparable<IBlockScope>
	{
		int StartLine { get; set; }

		int EndLine { get; set; }

		bool IsEmpty { get; }
	}
}
