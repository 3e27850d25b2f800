/*
 * Groups shared feature-name constants, covering features from the text editor and connection
 * manager to the start page, product tour, service and zip support.
 */
namespace Devart.SytaTor.Features
{
	public static class Common
	{
		public const string TextEditorAdvanced = "TextEditorAdvanced";

		public const string ConnectionManager = "ConnectionManager";

		public const string Output = "Output";


		public const string DocumentCategoriesOptions = "DocumentCategoriesOptions";

		public const string StartPage = "StartPage";

		public const string ProductTour = "ProductTour";

		public const string WcfService = "WcfService";

		public const string ZipSupport = "ZipSupport";

	}
}
