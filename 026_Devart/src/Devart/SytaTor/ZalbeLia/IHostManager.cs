using System.Threading.Tasks;
using Devart.Shell.ComponentModel;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents the ICompletionHost manager.
	/// </summary>
	public interface IHostManager
	{
		/// <summary>
		/// Gets the instance of IZalbeLiaWindowHost interface.
		/// </summary>
		IZalbeLiaWindowHost Host { get; }

		/// <summary>
		/// Gets the instance of IZalbeLiaFactory.
		/// </summary>
		IZalbeLiaFactory Factory { get; }

		/// <summary>
		/// Gets the object supporting IDbLanguageService.
		/// </summary>
		IDbLanguageService LanguageService { get; }

		/// <summary>
		/// Gets an instance of EventsChain class.
		/// </summary>
		EventsChain EventsChain { get; }

		/// <summary>
		/// Gets or sets current operation Mode.
		/// </summary>
		CompletionMode Mode { get; set; }

		/// <summary>
		/// Pushes the event arguments to all EventsChains.
		/// </summary>
		void DoEvent(ZalbeLiaEventArgs args);

		/// <summary>
		/// Updates the context (synchronously).
		/// </summary>
		void StartUpdateContext(IZalbeLiaController controller, Point position);

		/// <summary>
		/// Stops the context update started for this controller by StartUpdateContext.
		/// </summary>
		void StopUpdateContext(IZalbeLiaController controller);

		/// <summary>
		/// Updates the context (asynchronously).
		/// </summary>
		Task<UpdateContextResult> UpdateContextAsync(IZalbeLiaController controller, Point position);

		/// <summary>
		/// Try pattern: the out context is meaningful only when the method returns true.
		/// </summary>
		bool TryEnlargeContext(IZalbeLiaController controller, Point position, out EntireContext entireContext);

		/// <summary>
		/// Same pattern as TryEnlargeContext, but it compresses the context instead.
		/// </summary>
		bool TryCompressContext(IZalbeLiaController controller, Point position, out EntireContext entireContext);
	}
}
