namespace Devart.Shell.Studio.Services.UIContexts
{
	/// <summary>
	/// The service allows to control the visibility of busybars and toolwindows in accordance with the user mode.
	/// </summary>
	internal class UIContextsServiceEx : UIContextsServiceCacheable
	{
		/// <summary>
		/// Kept as a field so the activator stays referenced for the lifetime of the service.
		/// </summary>
		private readonly UIContextAutoActivator autoActivator;

		/// <summary>
		/// Initializes a new instance of the <see cref="UIContextsServiceEx"/> class.
		/// </summary>
		public UIContextsServiceEx() => autoActivator = new UIContextAutoActivator(this);

		/// <summary>
		/// Contexts of this service are created as UIContextEx instances.
		/// </summary>
		internal override UIContext CreateContextIntance(string name) => new UIContextEx(name);
	}
}
