namespace Devart.Common
{
	using System.Runtime.InteropServices;

	/// <summary>
	///    Represents the method that will handle the ConnectionLost event of a ConnectionBase.
	/// </summary>
	[ComVisible(true)]
	public delegate void ConnectionLostEventHandler(
		object sender,
		ConnectionLostEventArgs e);
}
