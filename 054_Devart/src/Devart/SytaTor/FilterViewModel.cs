/*
 * Carries what the filter dialog shows and returns: server and database names for display, plus
 * the current node filter. HasChanges reports whether the most recent filter assignment differed
 * from the filter held before it.
 */
namespace Devart.SytaTor
{
	public class FilterViewModel
	{
		#region Private Members
        private DbObjectNodesFilter _filter;
		private string _serverName;
		private string _databaseName;
		private bool _hasChanges;
		#endregion

		#region Constructors
        public FilterViewModel(DbObjectNodesFilter filter)
		{
			_filter = filter;
		}
		#endregion

		#region Public properties
		public string ServerName
		{
			get { return _serverName; }
			set { _serverName = value; }
		}

		public string DatabaseName
		{
			get { return _databaseName; }
			set { _databaseName = value; }
		}

        public DbObjectNodesFilter Filter
		{
			get
			{
				return _filter;
			}
			set
			{
				// The first filter assigned always counts as a change. An equal filter keeps the
				// old instance and clears HasChanges, so the flag reflects only the latest
				// assignment.
				if (_filter == null)
				{
					_filter = value;
					HasChanges = true;
				}
				else if (_filter.Equals(value))
				{
					HasChanges = false;
				}
				else
				{
					_filter = value;
					HasChanges = true;
				}
			}
		}

		#endregion
		#region Public properties
		public bool HasChanges
		{
			get
			{
				return _hasChanges;
			}
            private set 
			{
				_hasChanges = value;
			}
		}
		#endregion
	}
}
