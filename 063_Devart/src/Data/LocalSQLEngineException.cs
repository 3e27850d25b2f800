namespace Devart.Data
{
    using System;

    /// <summary>
    /// Exception thrown when a select statement is executed using the Execute method
    /// </summary>
    public class LocalSQLEngineException : Exception
    {
        /// <summary>
        /// Instantiate the exception
        /// </summary>
        public LocalSQLEngineException() : base("Select statement cannot be directly executed by service.") { }
    }
}
