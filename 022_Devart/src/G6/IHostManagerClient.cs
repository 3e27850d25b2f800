/*
 * Contract for an object that can be attached to and detached from a host manager, and that can be
 * disposed.
 */
using System;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Refactor;
namespace G6
{
	internal interface IHostManagerClient : IDisposable
	{
		void Attach(IHostManager hostManager);

		void Detach(IHostManager hostManager);
	}
}
