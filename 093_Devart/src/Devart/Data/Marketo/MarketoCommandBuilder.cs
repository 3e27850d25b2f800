/*
 * Exposes the Marketo command builder to callers and designers. It quotes identifiers with double
 * quotes and hands out the base class's generated commands typed as MarketoCommand. It also keeps
 * owner, catalog filter and key-column settings. Attaching it to a MarketoDataAdapter subscribes
 * it to the adapter's RowUpdating event. Changing the key-column list refreshes the schema so that
 * later generated commands use the new keys.
 */
using System;

using System.Drawing;

using System.Data.Common;

using Devart.Common;

using Devart.Common.Devart.Data.SqlShim1334925;

using System.ComponentModel;



namespace Devart.Data.Marketo

{

    [ToolboxBitmap(typeof(MarketoCommandBuilder), "Images.MarketoCommandBuilder.bmp")]

    [LocalizedDescription("DbCommandBuilder_Description")]

    [Designer("Devart.Data.Marketo.Design.MarketoCommandBuilderDesigner, Devart.Data.Marketo.Design")]

    class MarketoCommandBuilder : QuotedCommandBuilderBase

    {

        public MarketoCommandBuilder()
            : base()

        {

            // Both quotes are set explicitly, so identifiers come out wrapped as "Name".
            this.QuotePrefix = "\"";

            this.QuoteSuffix = "\"";

        }



        public MarketoCommandBuilder(MarketoDataAdapter adapter)
            : this()

        {

            // Assigns through the MarketoAdapter property, so the base's DataAdapter setter
            // applies.
            this.MarketoAdapter = adapter;

        }


        #region Public Methods

        public static void PrepareCommand(MarketoCommand command)

        {

            QuotedCommandBuilderBase.RunWithParameterReset(command);

        }


        public new MarketoCommand GetDeleteCommand()

        {

            // Each Get*Command overload returns the base's command cast to MarketoCommand. The
            // cast throws if the base yields another command type.
            return (MarketoCommand)base.GetDeleteCommand();

        }


        public new MarketoCommand GetDeleteCommand(bool useColumnsForParameterNames)

        {

            return (MarketoCommand)base.GetDeleteCommand(useColumnsForParameterNames);

        }


        /// <summary>
        /// Hidden from editor completion by EditorBrowsable Never, but still callable.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new MarketoCommand GetDeleteCommand(string[] tables, bool useColumnsForParameterNames)

        {

            return (MarketoCommand)base.GetDeleteCommand(tables, useColumnsForParameterNames);

        }


        public new MarketoCommand GetInsertCommand()

        {

            return (MarketoCommand)base.GetInsertCommand();

        }


        public new MarketoCommand GetInsertCommand(bool useColumnsForParameterNames)

        {

            return (MarketoCommand)base.GetInsertCommand(useColumnsForParameterNames);

        }


        public new MarketoCommand GetInsertCommand(string[] tables, bool useColumnsForParameterNames)

        {

            return (MarketoCommand)base.GetInsertCommand(tables, useColumnsForParameterNames);

        }


        public new MarketoCommand GetUpdateCommand()

        {

            return (MarketoCommand)base.GetUpdateCommand();

        }


        public new MarketoCommand GetUpdateCommand(bool useColumnsForParameterNames)

        {

            return (MarketoCommand)base.GetUpdateCommand(useColumnsForParameterNames);

        }


        public new MarketoCommand GetUpdateCommand(string[] tables, bool useColumnsForParameterNames)

        {

            return (MarketoCommand)base.GetUpdateCommand(tables, useColumnsForParameterNames);

        }


        [EditorBrowsable(EditorBrowsableState.Never)]
        public new MarketoCommand GetSelectCommand()

        {

            return (MarketoCommand)base.GetSelectCommand();

        }


        [EditorBrowsable(EditorBrowsableState.Never)]
        public new MarketoCommand GetSelectCommand(bool useColumnsForParameterNames)

        {

            return (MarketoCommand)base.GetSelectCommand(useColumnsForParameterNames);

        }


        #endregion Public Methods


        #region MarketoCommandBuilder Properties

        public string OwnerName
        {
            get { return owner; }
            set { owner = value; }
        }


        public string KeyColumns
        {
            get
            {
                if (keyColumns == null)
                    return string.Empty;

                // Example: keys Id and Email are stored as an array and read back as Id;Email.
                // With no keys set, the getter returns an empty string.
                return string.Join(";", keyColumns);
            }
            set
            {
                // Comparing against the joined getter means that setting an equal list does not
                // trigger a refresh.
                if (KeyColumns != value)
                {
                    if (string.IsNullOrEmpty(value))
                        keyColumns = null;
                    else
                        keyColumns = value.Split(';');

                    // The schema is refreshed only on an actual change, so the next generated
                    // commands use the new keys.
                    RefreshSchema();
                }
            }
        }


        public string CatalogFilter
        {
            get { return catalog; }
            set { catalog = value; }
        }


        public bool IncludeAllValues
		{
			// Maps directly onto the base's SetAllValues.
			get { return SetAllValues; }
			set { SetAllValues = value; }
		}


        public MarketoDataAdapter MarketoAdapter
        {
            // The cast throws if DataAdapter holds another adapter type.
            get { return (MarketoDataAdapter)DataAdapter; }
            set { DataAdapter = value; }
        }


        #endregion MarketoCommandBuilder Properties


        #region DbConnectionContext Members

        protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
        {
            if (adapter != null)
            {
                // Passing the adapter currently held removes the handler, and any other adapter
                // gets it added. A null adapter does nothing.
                if (adapter == this.DataAdapter)
                    ((MarketoDataAdapter)adapter).RowUpdating -= new RowUpdatingListener(this.OnRowUpdating);
                else
                    ((MarketoDataAdapter)adapter).RowUpdating += new RowUpdatingListener(this.OnRowUpdating);
            }
        }

        // Owner, catalog and key columns are kept here (the base holds none of them); a row's command is made by the base's handler.
        private string owner, catalog;
        private string[] keyColumns;

        private void OnRowUpdating(object sender, RowUpdatingEventArgs e)
        {
            // Forwards the event arguments to the base's handler.
            RowUpdatingHandler(e);
        }

        #endregion
    }
}
