using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Devart.Common
{
	/// <summary>
	/// Client symbols, or symbols in the i-strings.
	/// pChar: "%1$s" | "%2$s" | "%u" | "%s" | "%d" | "%02d"
	/// </summary>
	[ComVisible(true)]
	public delegate object GetSymbolsHandler(String ch);

	/// <summary>
	/// Hidden failover hook that decides how to retry after a connection is lost.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	[ComVisible(true)]
	public interface ILocalFailoverManager: IDisposable
	{
		ILocalFailoverManager StartUse();

		/// <summary>
		/// The flag controls whether the connection error event fires while in use.
		/// </summary>
		ILocalFailoverManager StartUse(bool fireConnErrorEvent);
		/// <summary>
		/// Returns the retry mode chosen for the given cause and exception.
		/// </summary>
		RetryMode DoLocalFailoverEvent(Object sender, ConnectionLostCause cause,
			RetryMode retryMode, Exception e);
	}
}
