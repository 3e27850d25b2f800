/*
 * Builds a view model object from one item's finished detection data.
 */
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces
{
	public interface IZalbeLiaViewModelProvider
	{
		object GetViewModel(ContextProcessData result);
	}
}
