using System;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// inteface for provider for message box
	/// </summary>
	internal interface IMessagesProvider: IDisposable
	{
		/// <summary>
		/// adds host for working with host events
		/// </summary>
		/// <param name="hostManager">new host</param>
		void AddHost( IHostManager hostManager );
		/// <summary>
		/// removes host
		/// </summary>
		/// <param name="hostManager">host</param>
		void RemoveHost( IHostManager hostManager );
	}
}
