namespace Devart.Shell.TextCompare
{
	/// <summary>Gives the status text of a compare control.</summary>
	public interface IStatusProvider
	{
		string Status { get; }
	}
}
