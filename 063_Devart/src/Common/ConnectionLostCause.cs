namespace Devart.Common
{
	using System.Runtime.InteropServices;

	/// <summary>
	///  ConnectionLostCause describes what action caused connection to DB lost
	/// </summary>
	[ComVisible(true)]
	public enum ConnectionLostCause
	{
		/// <summary>Method <c>Connect</c> caused ConnectionLost event</summary>
		Connect = 0,
		/// <summary>Method <c>Execute</c> caused ConnectionLost event</summary>
		Execute = 1,
		/// <summary>Method <c>Prepare</c> caused ConnectionLost event</summary>
		Prepare = 2,
		/// <summary>Method <c>BeginTransaction</c> caused ConnectionLost event</summary>
		StartTransaction = 3,
		/// <summary>Method <c><b>CommandReader.Read</b></c> caused ConnectionLost event</summary>
		Read = 4
	}
}
