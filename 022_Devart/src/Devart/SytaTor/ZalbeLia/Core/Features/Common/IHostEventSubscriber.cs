/*
 * Contract to subscribe to a host with an emitter, unsubscribe from it, and dispose.
 */
using System;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common
{
	internal interface IHostEventSubscriber : IDisposable
	{
		void Subscribe(IZalbeLiaWindowHost host, IHostEventEmitter emitter);
		void Unsubscribe(IZalbeLiaWindowHost host);
	}
}
