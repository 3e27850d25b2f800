/*
 * Declares detail access on an untyped data source, by row and detail index, including a load call
 * taking an object callback.
 */
namespace Data
{
	internal interface IDetailDataSource
	{
		bool IsReadOnly(object dataSource);
		bool HasDetails(object dataSource, int row);
		bool IsDetailsLoaded(object dataSource, int row, int detail);
		bool LoadDetailsAsync(object dataSource, int row, int detail, System.Action<object> callback);
		object GetDetails(object dataSource, int row, int detail);
		void OpenDetails(object dataSource, int row, int detail);
	}
}
