/*
 * Wraps a table name string; ToString returns it, or an empty string when it is null.
 */
namespace Devart.SytaTor
{
	internal class DataTableName
	{
		private string _name;

		public DataTableName(string name)
		{
			_name = name;
		}

		public string Name 
		{
			get { return _name; }
		}

		public override string ToString()
		{
			if (_name == null)
			{
				return string.Empty;
			}
			else
			{
				return _name;
			}
		}
	}
}
