/*
 * Defines string constants that name metadata collections, each value equal to its constant's
 * name, so callers can refer to a collection without typing the string. They come in pairs of a
 * collection and its column-level companion, such as Indexes with IndexColumns and ForeignKeys
 * with ForeignKeyColumns, with Tables and Columns as the base pair.
 */
namespace Devart.Data.Magento
{
	public class MagentoMetaDataCollectionNames
	{
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public const string Tables = "Tables";
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public const string Columns = "Columns";
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public const string Indexes = "Indexes";
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public const string IndexColumns = "IndexColumns";
		/// <summary>
		/// Primary and unique keys each get their own key list and key-column list.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public const string PrimaryKeys = "PrimaryKeys";
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public const string PrimaryKeyColumns = "PrimaryKeyColumns";
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public const string UniqueKeys = "UniqueKeys";
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public const string UniqueKeyColumns = "UniqueKeyColumns";
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public const string ForeignKeys = "ForeignKeys";
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
		public const string ForeignKeyColumns = "ForeignKeyColumns";
	}
}
