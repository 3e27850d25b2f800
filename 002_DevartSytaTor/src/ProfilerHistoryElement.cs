/*
 * Holds one profiling run: its SQL text, date, duration, and a property table passed to the base
 * under the name "Properties", with result elements as children. Text, date and duration are fixed
 * at construction, while the display name and server version number are set afterwards through
 * their setters. Properties returns the base data as a DataTable, or null when it is of another
 * type.
 */
using System;
using System.Data;

using Devart.Shell;

namespace Devart.SytaTor
{
	public sealed class ProfilerHistoryElement : ProfilerElement
	{
        private string sqlText;
		private string displayName;
		private DateTime date;
		private float duration;
        private int serverVersionNumber;

        public ProfilerHistoryElement(string sqlText, DateTime date, float duration, DataTable data, ProfilerElement[] results)
			: base("Properties", data, results)
		{
			this.date = date;
            this.sqlText = sqlText;
			this.duration = duration;
		}

        public string SqlText
        {
            get { return sqlText; }
        }
        
        public DateTime Date
		{
			get { return date; }
		}

		public float Duration
		{
			get { return duration; }
		}

        public int ServerVersionNumber
        {
            get { return serverVersionNumber; }
            set { serverVersionNumber = value; }
        }

		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value; }
		}

		public DataTable Properties
		{
            get { return Data as DataTable; }
		}

		/// <summary>
		/// Comparison delegate for sorting: it is negative when the first run is earlier, so the
		/// oldest runs come first, and both arguments must be non-null.
		/// </summary>
		public static int CompareByDateAscending(ProfilerHistoryElement firstResult, ProfilerHistoryElement secondResult)
		{
			return firstResult.Date.CompareTo(secondResult.Date);
		}

	}
}
