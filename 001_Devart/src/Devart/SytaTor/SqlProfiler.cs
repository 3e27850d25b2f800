using System;
using System.Collections.Generic;
using System.Data;
namespace Devart.SytaTor
{
    #region Profiler model classes
    /// <summary>
    /// Represents a named key for the SqlProfilerResult
    /// </summary>
    public class ProfileElement
    {
        /// <summary>
        /// Create new instance
        /// </summary>
        /// <param name="name">Name of a new instance</param>
        /// <param name="results"><see cref="DataTable"/> with the values of the new instance</param>
        public ProfileElement(string name, DataTable results)
        {
            this.name = name;
            this.results = results;
        }
        
        private string name;
        /// <summary>
        /// Gets the name of the result
        /// </summary>
        public string Name
        {
            get { return name; }
        }
        
        private DataTable results;
        /// <summary>
        /// Gets the <see cref="DataTable"/> of the result
        /// </summary>
        public DataTable Data
        {
            get { return results; }
        }

    }

    /// <summary>
    /// The results of a single profile session
    /// </summary>
    public sealed class SqlProfilerResult
    {
        /// <summary>
        /// Comparers <paramref name="firstResult"/> with the <paramref name="secondResult"/> by <see cref="SqlProfilerResult.Date"/>
        /// </summary>
        /// <param name="firstResult">First result to compare</param>
        /// <param name="secondResult">Second result to compare</param>
        /// <returns>
        /// -1    firstResult.Date less than secondResult.Date
        ///  0    firstResult.Date equals to secondResult.Date
        ///  1    firstResult.Date more than secondResult.Date
        ///</returns>
        public static int CompareByDateAscending(SqlProfilerResult firstResult, SqlProfilerResult secondResult)
        {
            return firstResult.Date.CompareTo(secondResult.Date);
        }

        /// <summary>
        /// Creates new instance of the SqlProfilerResult
        /// </summary>
        /// <param name="sqlText">SQL query text</param>
        /// <param name="date">Date of query execution</param>
        /// <param name="duration">Number of seconds for query execution</param>
        /// <param name="properties">Information about the profiler session in the form "Property Name - Property Value"</param>
        /// <param name="results">Information about the profiler session in the form "Column Name - Column Value"</param>
        public SqlProfilerResult(string sqlText, DateTime date,
     float duration,  DataTable properties, IDictionary<string,ProfileElement> results)
        {
            this.date = date;
            this.sqlText = sqlText;
            this.duration = duration;
            this.results = results;
            this.properties = properties;
        }
        
        private string sqlText;
        /// <summary>
        /// Gets the SQL query's text.
        /// </summary>
        public string SqlText
        {
            get { return sqlText; }
        }
        
        private DateTime date;
        /// <summary>
        /// Gets the query execution time.
        /// </summary>
        public DateTime Date
        {
            get { return date; }
        }
        
        private float duration;
        /// <summary>
        /// Gets the query execution duration in seconds.
        /// </summary>
        public float Duration
        {
            get { return duration; }
        }

        /// <summary>
        /// Set after construction, so it stays 0 until a caller assigns it.
        /// </summary>
        private int serverVersionNumber;
        /// <summary>
        /// database server version
        /// </summary>
        public int ServerVersionNumber
        {
            get { return serverVersionNumber; }
            set { serverVersionNumber = value; }
        }

        private DataTable properties;
        /// <summary>
        /// Gets the profiler session information as DataTable.
        /// </summary>
        public DataTable Properties
        {
            get { return properties; }
        }
        
        /// <summary>
        /// Keys name each ProfileElement; the dictionary is kept as passed, not copied.
        /// </summary>
        private IDictionary<string,ProfileElement> results;
        /// <summary>
        /// Gets a collection of profile results.
        /// </summary>
        public IDictionary<string,ProfileElement> Elements
        {
            get { return results; }
        }
    }

    #endregion
}
