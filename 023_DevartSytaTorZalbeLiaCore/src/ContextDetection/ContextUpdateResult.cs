/*
 * Read-only bundle reporting one feature's finished detection: the resulting context, its view
 * model, and whether the context changed.
 */
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	public class ContextUpdateResult
	{
		public ContextUpdateResult(EntireContext context, object viewModel, ZalbeLiaFeature feature, bool isContextChanged)
		{
			this.Context = context;
			this.Feature = feature;
			this.IsContextChanged = isContextChanged;
			this.ViewModel = viewModel;
		}

		public EntireContext Context { get; }

		public ZalbeLiaFeature Feature { get; }

		public bool IsContextChanged { get; }

		public object ViewModel { get; }
	}
}
