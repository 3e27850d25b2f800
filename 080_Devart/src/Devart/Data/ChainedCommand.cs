namespace Devart.Data
{
    /// <summary>
    /// Represents an iterator for enumeration of DataReaders of NESTED CURSORS AND TABLES.
    /// </summary>
    internal sealed class ChainedCommand : DbCommandBase
    {
        private IDataReaderCore parentEnumerator;
        private IDataReaderCore fieldEnumerator;

        /// <summary>
        /// Creates an object for enumeration of DataReaders of NESTED CURSORS AND TABLES.
        /// </summary>
        /// <param name="parentEnumerator">Enumerator of the parent DataReader.</param>
        /// <param name="fieldEnumerator">Enumerator of fields.</param>
        internal ChainedCommand(IDataReaderCore parentEnumerator, IDataReaderCore fieldEnumerator)
        {
            this.parentEnumerator = parentEnumerator;
            this.fieldEnumerator = fieldEnumerator;
        }

        /// <summary>
        /// Gets a first DataReader to enumerate.
        /// </summary>
        /// <param name="parameters">Parameters of the command.</param>
        /// <param name="fetchMode">Fetch mode of the command.</param>
        /// <returns>First DataReader to enumerate.</returns>
        public override IDataRecordReader Read(IParameterCollection parameters, FetchMode fetchMode)
        {
            // The parent reader is disposed as soon as this call returns, so whatever the row
            // reader needs from it must be taken inside ReadRow.
            using (IDataRecordReader firstParent = this.parentEnumerator.Read(parameters, fetchMode))
                return this.fieldEnumerator.ReadRow(new ReaderParameters(firstParent));
        }

        /// <summary>
        /// Owns and disposes both enumerators, but only when disposing. The null check makes a
        /// second call do nothing.
        /// </summary>
        protected override void ReleaseResources(bool disposing)
        {
            if (disposing && this.parentEnumerator != null)
            {
                this.parentEnumerator.Dispose();
                this.fieldEnumerator.Dispose();
                this.parentEnumerator = null;
                this.fieldEnumerator = null;
            }
        }
    }
}
