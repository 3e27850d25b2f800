/*
 * A disposable service that attaches to a window host with an event emitter and later detaches.
 */
namespace gp;

using System;

using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

internal interface IZalbeLiaService : IDisposable
{
    void Attach(IZalbeLiaWindowHost window, IHostEventEmitter eventSource);
    void Detach(IZalbeLiaWindowHost window);
}
