using System;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;

namespace Devart.Data.FreshBooks
{
    /// <summary>
    /// Thin typed wrapper over CommandBuilderBase; every getter casts the base result to
    /// FreshBooksCommand, so the base must only build FreshBooksCommand instances for this builder.
    /// </summary>
    [ToolboxBitmap(typeof(FreshBooksCommandBuilder), "Images.FreshBooksCommandBuilder.bmp")]
    [Devart.Common.Devart.Data.SqlShim1294312.LocalizedDescription("DbCommandBuilder_Description")]
    [Designer("Devart.Data.FreshBooks.Design.FreshBooksCommandBuilderDesigner, Devart.Data.FreshBooks.Design")]
    internal class FreshBooksCommandBuilder : QuotedCommandBuilderBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FreshBooksCommandBuilder"/> class.
        /// </summary>
        public FreshBooksCommandBuilder()
            : base()
        {
        }
        /// <summary>
        ///  Initializes a new instance of the <see cref="FreshBooksCommandBuilder"/> class.
        /// </summary>
        public FreshBooksCommandBuilder(FreshBooksDataAdapter adapter)
            : this()
        {
            // Assigning the adapter goes through the DataAdapter setter, which is expected to call
            // SetRowUpdatingHandler to hook this builder into the adapter's row updating event.
            ResetCommandParameters(adapter);
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Populates the Parameters collection of the specified <see cref="FreshBooksCommand"/> object.
        /// </summary>
        public static void DeriveCommandParameters(FreshBooksCommand command)
        {
            // Delegates to the base implementation; no FreshBooks-specific parameter discovery is
            // added here.
            QuotedCommandBuilderBase.RunWithParameterReset(command);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the automatically generated <see cref="FreshBooksCommand"/> object
        /// used to perform insertions on the database.
        /// </summary>
        public FreshBooksCommand GetInsertCommand()
        {
            return (FreshBooksCommand)base.GetInsertCommand();
        }
        /// <summary>
        /// Gets the automatically generated <see cref="FreshBooksCommand"/> object
        /// required to perform deletions on the database.
        /// </summary>
        public FreshBooksCommand GetDeleteCommand()
        {
            return (FreshBooksCommand)base.GetDeleteCommand();
        }
        /// <summary>
        /// Gets the automatically generated <see cref="FreshBooksCommand"/> object
        /// required to perform deletions on the database.
        /// </summary>
        public FreshBooksCommand GetDeleteCommand(bool refresh)
        {
            return (FreshBooksCommand)base.GetDeleteCommand(refresh);
        }

        /// <summary>
        /// Same as GetUpdateCommand(bool) with the base default for refresh.
        /// </summary>
        public FreshBooksCommand GetUpdateCommand()
        {
            return (FreshBooksCommand)base.GetUpdateCommand();
        }
        /// <summary>
        /// Gets the automatically generated <see cref="FreshBooksCommand"/> object
        /// required to perform updates on the database.
        /// </summary>
        public FreshBooksCommand GetUpdateCommand(bool refresh)
        {
            return (FreshBooksCommand)base.GetUpdateCommand(refresh);
        }

        /// <summary>
        /// Gets automatically generated <see cref="FreshBooksCommand"/> object
        /// used to perform insertions on the database.
        /// </summary>
        public FreshBooksCommand GetInsertCommand(bool refresh)
        {
            return (FreshBooksCommand)base.GetInsertCommand(refresh);
        }

        /// <summary>
        /// The primaryKeys array names the key columns the generated statement should use; the cast
        /// throws InvalidCastException if the base returns another command type.
        /// </summary>
        public FreshBooksCommand GetInsertCommand(string[] primaryKeys, bool refresh)
        {
            return (FreshBooksCommand)base.GetInsertCommand(primaryKeys, refresh);
        }
        public FreshBooksCommand GetUpdateCommand(string[] primaryKeys, bool refresh)
        {
            return (FreshBooksCommand)base.GetUpdateCommand(primaryKeys, refresh);
        }

        /// <summary>
        /// Hidden from IntelliSense but still public; returns the base-generated select command
        /// typed as FreshBooksCommand.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public FreshBooksCommand GetSelectCommand()
        {
            return (FreshBooksCommand)base.GetSelectCommand();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public FreshBooksCommand GetSelectCommand(bool refresh)
        {
            return (FreshBooksCommand)base.GetSelectCommand(refresh);
        }

        /// <summary>
        /// Hidden from IntelliSense; builds the delete statement keyed on the given primaryKeys
        /// columns.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public FreshBooksCommand GetDeleteCommand(string[] primaryKeys, bool refresh)
        {
            return (FreshBooksCommand)base.GetDeleteCommand(primaryKeys, refresh);
        }

        /// <summary>
        /// Despite its name this reads QuotePrefix, so the quote prefix and that
        /// base setting are one value.
        /// </summary>
        public string GetQuotePrefix()
        {
            return QuotePrefix;
        }

        /// <summary>
        /// Writes QuotePrefix; changing the quote prefix changes that base setting
        /// too.
        /// </summary>
        public void SetQuotePrefix(string value)
        {
            QuotePrefix = value;
        }

        /// <summary>
        /// Joins the included names with ';', the same separator SetIncludedNames splits on, so a
        /// get then set round-trips. Null yields an empty string.
        /// </summary>
        public string GetIncludedNames()
        {
            return InternalQuotedColumns != null ? string.Join(";", InternalQuotedColumns) : string.Empty;
        }

        public void SetIncludedNames(string value)
        {
            // Skipping an unchanged value avoids a needless RefreshSchema call.
            if (GetIncludedNames() != value)
            {
                // Null or empty clears the list to null rather than an empty array, matching the
                // empty string GetIncludedNames returns for null.
                if (string.IsNullOrEmpty(value))
                    InternalQuotedColumns = null;
                else
                    InternalQuotedColumns = value.Split(';');
                // Regenerated commands depend on the included names, so the cached schema is
                // refreshed after every real change.
                RefreshSchema();
            }
        }

        /// <summary>
        /// Despite its name this reads QuoteSuffix, so the quote suffix and that base
        /// setting are one value.
        /// </summary>
        public string GetQuoteSuffix()
        {
            return QuoteSuffix;
        }

        /// <summary>
        /// Writes QuoteSuffix; changing the quote suffix changes that base setting
        /// too.
        /// </summary>
        public void SetQuoteSuffix(string value)
        {
            QuoteSuffix = value;
        }

        /// <summary>
        /// Exposes the base SetAllValues flag, which controls whether generated updates set every
        /// column.
        /// </summary>
        public bool GetAllValuesFlag()
        {
            return SetAllValues;
        }

        public void SetAllValuesFlag(bool value)
        {
            SetAllValues = value;
        }
        #endregion

        #region Protected Methods

        // The names the included-names property keeps, and the adapter's row updating event sent to the base.
        private string[] InternalQuotedColumns;

        private void RowUpdating(object sender, FreshBooksRowUpdatingEventArgs e) { RowUpdatingHandler(e); }

        /// <summary>
        /// Sets the row updating event handler on an adapter.
        /// </summary>
        /// <param name="adapter">The adapter containing a DataAdapter object</param>
        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            if (adapter != null)
            {
                // When the adapter passed in is the one already attached, the handler is removed;
                // any other adapter gets it added. The base is expected to call this once for the
                // old adapter and once for the new.
                if (ReferenceEquals(adapter, DataAdapter))
                    ((FreshBooksDataAdapter)adapter).RemoveRowUpdatingHandler(RowUpdating);
                else
                    ((FreshBooksDataAdapter)adapter).AddRowUpdatingHandler(RowUpdating);
            }
        }
        #endregion

        /// <summary>
        /// Gets the <see cref="FreshBooksDataAdapter"/> object for which SQL statements are automatically generated.
        /// </summary>
        public FreshBooksDataAdapter GetDataAdapter()
        {
            return (FreshBooksDataAdapter)DataAdapter;
        }

        /// <summary>
        /// Sets the <see cref="FreshBooksDataAdapter"/> object for which SQL statements are automatically generated.
        /// </summary>
        public void ResetCommandParameters(FreshBooksDataAdapter adapter)
        {
            DataAdapter = adapter;
        }
    }
}
