/*
 * Treats a smart tag as usable only when the model exists and its Text is neither null nor empty.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.SmartTag
{
	public static class SmartTagViewModelExtension
	{
		public static bool IsAcceptable(this SmartTagViewModel model)
		{
			if (model == null || string.IsNullOrEmpty(model.Text))
				return false;
			return true;
		}
	}
}
