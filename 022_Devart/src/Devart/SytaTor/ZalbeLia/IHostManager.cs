/*
 * Extends the event emitter with the window host, an events chain, a settable completion mode and
 * per-feature controllers. It also offers start, stop and awaitable view-model updates at a point.
 */
using System.Drawing;
using System.Threading.Tasks;

namespace Devart.SytaTor.ZalbeLia
{
	public interface IHostManager : IHostEventEmitter
	{
		IZalbeLiaWindowHost Host { get; }
		EventsChain EventsChain { get; }
		CompletionMode Mode { get; set; }
		IZalbeLiaController GetController(ZalbeLiaFeature feature);
		void StartUpdateViewModel(IZalbeLiaController controller, Point position);
		void StopUpdateViewModel(IZalbeLiaController controller);
		Task<T> UpdateViewModelAsync<T>(IZalbeLiaController controller, Point position) where T : class;
	}
}
