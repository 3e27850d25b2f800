/*
 * Registers the document-categories options page under the Environment and Documents categories
 * and ties it to the SQL Server provider by setting ProviderId in the constructor.
 */
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor;
using Devart.Shell.Controls;
using Devart.Shell.OptionPages;

namespace Devart.SytaTor.SqlServer
{
	[EnvironmentOptionPageCategoryAttribute]
	[DocumentsOptionPageCategoryAttribute]
	[OptionPageAttribute(Id = "EnvDocumentCategories", Order = 20, Category = "Documents", Resource = typeof(ShellSR), Name = "OptionsForm_ProviderCategories",
		Feature = "DocumentCategoriesOptions")]
	class SqlDocumentCategoriesOptionsPage : DocumentCategoriesOptionsPage
	{
		public SqlDocumentCategoriesOptionsPage()
		{
#region SytaTor
			ProviderId = Constants.SqlProviderId;
#endregion
		}
	}
}
