using System;
using System.Collections.Generic;
using System.Data;

namespace Devart.SytaTor.QueryProfiler
{
	/// <summary>
	///   Represents root node in the query results tree.
	/// </summary>
	public sealed class ProfilerHistoryElement : ProfilerElement
	{
        private String displayName;
        private readonly String sqlText;
        private readonly DateTime date;
        private readonly Single duration;
        /// <summary>
        /// Not set by the constructor; it stays 0 until assigned.
        /// </summary>
        private int serverVersionNumber;

        /// <summary> 
        /// Initializes a new instance of the <see cref="ProfilerHistoryElement"/> class. 
        /// </summary>
        /// <param name="sqlText">An sql text.</param>
        /// <param name="date">The time of operation.</param>
        /// <param name="duration">The duration.</param>
        /// <param name="data">The properties data.</param>
        /// <param name="results">Child elements.</param>
        public ProfilerHistoryElement(String sqlText, DateTime date, Single duration, Object data, IEnumerable<IQueryProfilerElement> results)
            : base(ProfilerElementType.ProfilerProperties, data, results)
        {
            this.date = date;
            this.sqlText = sqlText;
            this.duration = duration;
        }

        #region Properties

        /// <summary>
        ///   Get or sets the name of query result displayed in the tree.
        /// </summary>
        public String DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                displayName = value;
            }

        }

        /// <summary>
        ///   Get the sql query text.
        /// </summary>
        public String SqlText
        {
            get
            {
                return sqlText;
            }
        }

        /// <summary>
        ///   Get the value of execution time. 
        /// </summary>
        public DateTime Date 
        {
            get
            {
                return date;
            }
        }

        /// <summary>
        ///   Get the value of execution duration. 
        /// </summary>
        public Single Duration
        {
            get
            {
                return duration;
            }
        }

        public int ServerVersionNumber
        {
            get
            {
                return serverVersionNumber;
            }
            set
            {
                serverVersionNumber = value;
            }
        }

        #endregion

        /// <summary>
        ///   Get the value of properties. 
        /// </summary>
        public DataTable Properties
        {
            get
            {
                // Null when Data is not a DataTable, including when no data was passed.
                return Data as DataTable;
            }
        }


        /// <summary>
        ///   Orders the instances of the <see cref="ProfilerHistoryElement"/> class in the ascending direction according to the DATE property.
        /// </summary>
        /// <param name="firstResult">First query profiler result to compare.</param>
        /// <param name="secondResult">Second query profiler result to compare.</param>
        public static int CompareByDateAscending(ProfilerHistoryElement firstResult, ProfilerHistoryElement secondResult)
        {
            // Suitable as a Comparison delegate for sorting history; a null argument throws
            // because the first result's Date is read and the second is dereferenced.
            return firstResult.Date.CompareTo(secondResult.Date);
        }
    }
}
