/*
 * Routes host registration and removal to one of two inner message providers, Native or Wpf,
 * chosen by the host's type. Both are created up front, and Dispose disposes each of them.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
	internal class GeneralMessagesProvider : IMessagesProvider
	{
		/// <summary>
		/// A host type with no entry here makes the indexer in AddHost or RemoveHost throw
		/// KeyNotFoundException.
		/// </summary>
		readonly Dictionary<ZalbeLiaHostType, IMessagesProvider> messageProviders = new Dictionary<ZalbeLiaHostType, IMessagesProvider>();

		public GeneralMessagesProvider()
		{
			messageProviders.Add(ZalbeLiaHostType.Native, new NativeMessagesProvider());
			messageProviders.Add(ZalbeLiaHostType.Wpf, new WpfMessagesProvider()); 
		}

		#region Implementation of IMessagesProvider

		public void AddHost(IHostManager hostManager)
		{
			var type = hostManager.Host.HostType;
			messageProviders[type].AddHost(hostManager);
		}

		public void RemoveHost(IHostManager hostManager)
		{
			var type = hostManager.Host.HostType;
			messageProviders[type].RemoveHost(hostManager);
		}

		/// <summary>
		/// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
		/// </summary>
		public void Dispose()
		{
			foreach (var provider in messageProviders.Values)
				provider.Dispose();
			// After clearing, any further AddHost or RemoveHost call finds no provider and throws.
			messageProviders.Clear();
		}

		#endregion
	}
}
