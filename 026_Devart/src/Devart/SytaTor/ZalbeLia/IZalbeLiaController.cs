namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Represents the interface controller in Intellisense.
	/// </summary>
	public interface IZalbeLiaController
	{
		/// <summary>
		/// Gets ZalbeLiaFeature.
		/// </summary>
		ZalbeLiaFeature Feature { get; }

		/// <summary>
		/// Gets the object implementing <see cref="IContextHelper"/> interface.
		/// </summary>
		IContextHelper ContextHelper { get; }

		/// <summary>
		/// Gets EntireContext.
		/// </summary>
		EntireContext CurrentContext { get; }
		
		/// <summary>
		/// Tells whether the controller works on plain text.
		/// </summary>
		bool SupportPlainText { get; }

		/// <summary>
		/// Gets context update delay.
		/// </summary>
		int UpdateContextDelay { get; }

		/// <summary>
		/// Selects one of the available events in queue. 
		/// </summary>
		int PreviewEvent(ZalbeLiaEventArgs eventArgs);

		/// <summary>
		/// Processess the signal captured.
		/// </summary>
		bool ProcessEvent(ZalbeLiaEventArgs eventArgs);

		/// <summary>
		/// Occurs when the UpdateContextDelay property value changed,
		/// </summary>
		event System.EventHandler UpdateContextDelayChanged;
	}
}
