/*
 * Names the data source on each side of a task; None is 3, so the default value is Database.
 */
namespace Devart.SytaTor.SourceControl
{
	internal enum DataSourceType
	{
		Database = 0,
		DatabaseFolder = 1,
		SourceFolder = 2,
        None = 3
	}
}
