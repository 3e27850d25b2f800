namespace Devart.Shell.TextCompare
{
	/// <summary>Marks the editor that stands in a compare unit while no real text editor is there.</summary>
	public interface IStubTextEditor
	{
	}
}
