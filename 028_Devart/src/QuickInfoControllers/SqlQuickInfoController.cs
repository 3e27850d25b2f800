using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;

namespace QuickInfoControllers
{
	/// <summary>
	/// Represents the quick info controller class.
	/// </summary>
	internal class SqlQuickInfoController : Devart.SytaTor.ZalbeLia.QuickInfoController
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SqlQuickInfoController"/> class.
		/// </summary>
		/// <param name="container">An IIoc interface.</param>
		/// <param name="host">An instance of the class that implements the IZalbeLiaWindowHost interface.</param>
		/// <param name="environment">An instance of the class that implements the IZalbeLiaEnvironment interface.</param>
		/// <param name="layoutManager">An instance of the class that implements the ILayoutManager interface.</param>
		/// <param name="hostManager">The host manager.</param>
		public SqlQuickInfoController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager)
		{
		}

		/// <summary>
		/// Creates a new context helper object.
		/// </summary>
		/// <returns>An instance of the context helper.</returns>
		protected override IContextHelper CreateContextHelper()
		{
			// Passing this controller lets the helper call back into it; the name converter is the
			// controller's own, so quick info matches names the same way the controller does.
			return new SqlQuickInfo.SqlQuickInfoContextHelper(this, this.NameConverter);
		}
	}
}
