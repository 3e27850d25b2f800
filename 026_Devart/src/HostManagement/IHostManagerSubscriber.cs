/*
 * Disposable subscriber that attaches to and detaches from an IHostManager.
 */
using System;
namespace HostManagement
{
	internal interface IHostManagerSubscriber : IDisposable
	{
		void Attach(Devart.SytaTor.ZalbeLia.IHostManager winHost);
		void Detach(Devart.SytaTor.ZalbeLia.IHostManager winHost);
	}
}
