/*
 * A window contract to add or clear model items, refresh while a waitable task runs, and signal
 * invalidation.
 */
namespace gp;

using Devart.Shell;
using Devart.Shell.UI;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features;
using System;

internal interface IZalbeLiaWindow
{
    event EventHandler<UER> Invalidate;
    void Add(ModelItem child);
    void Clear();
    void Refresh(IWaitable waitingTask);
}
