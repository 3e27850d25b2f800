/*
 * Per-feature disposable controller contract: previews events for an integer result, processes
 * them for a boolean, fills creation settings, and reports an update delay with a change event.
 */
using System;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia
{
	public interface IZalbeLiaController : IDisposable
	{
		ZalbeLiaFeature Feature { get; }
		bool SupportPlainText { get; }
		int UpdateViewModelDelay { get; }
		int PreviewEvent(ZalbeLiaEventArgs eventArgs);
		bool ProcessEvent(ZalbeLiaEventArgs eventArgs);
		void FillSettings(ContextHelperCreationSettings settings);
		event EventHandler UpdateViewModelDelayChanged;
	}
}
