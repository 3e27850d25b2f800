/*
 * Disposable client contract that attaches to and detaches from a host manager.
 */
using System;

namespace Devart.SytaTor.ZalbeLia.Integration
{
	internal interface IHostManagerClient : IDisposable
	{
		void Attach(IHostManager hostManager);

		void Detach(IHostManager hostManager);
	}
}
