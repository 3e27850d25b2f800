namespace Devart.Common
{
	using System.Runtime.InteropServices;

	/// <summary>
	///  ConnectionLostContext describes action in which connection to DB was lost
	/// </summary>
	[ComVisible(true)]
	public enum ConnectionLostContext
	{
		/// <summary>Command execution fails due to unknown reasons and none of the other <b>ConnectionLostContext</b> values is appropriate.</summary>
		None = 0,
		/// <summary>
		/// The connection was lost after the command had been prepared.
		/// </summary>
		HasPrepared = 1, 
		/// <summary>
		/// The connection was lost inside an open transaction.
		/// </summary>
		InTransaction = 2,
		/// <summary>Connection to DB was lost in fetch to client SQL engine</summary>
		InFetch = 3
	}
}
