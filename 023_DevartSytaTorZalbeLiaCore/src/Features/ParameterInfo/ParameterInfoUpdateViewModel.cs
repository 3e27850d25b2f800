/*
 * Carries what a shown parameter-info model needs to be rebuilt: the incomplete-search state, the
 * detection result it came from, and the provider that built it.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;

namespace Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo
{
	public sealed class ParameterInfoUpdateViewModel
	{
		public IIncompletesStorage IncompleteInfo { get; set; }

		public ContextProcessData UpdateContext { get; set; }

		public ParameterInfoViewModelProvider Provider { get; set; }
	}
}
