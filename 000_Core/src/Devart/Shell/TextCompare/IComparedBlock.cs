namespace Devart.Shell.TextCompare
{
	/// <summary>A block of one compared text: its lines and the result it shares with its counterpart.</summary>
	public interface IComparedBlock
	{
		IBlockScope Scope { get; }

		IComparedBlockResult Result { get; }

		int StructureElementIndex { get; set; }
	}
}
