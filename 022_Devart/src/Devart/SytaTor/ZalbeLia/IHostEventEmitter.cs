/*
 * Contract with a moniker string that dispatches ZalbeLia event arguments.
 */
namespace Devart.SytaTor.ZalbeLia
{
	public interface IHostEventEmitter
	{
		string Moniker { get; }
		void DoEvent(ZalbeLiaEventArgs args);
	}
}
