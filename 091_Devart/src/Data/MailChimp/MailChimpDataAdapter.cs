/*
 * Data adapter for the MailChimp provider that holds four typed commands (select, insert, update
 * and delete) and exposes them through IDbDataAdapter, casting incoming IDbCommand values to
 * MailChimpCommand. During Update, the base adapter asks it to create row-updating and row-updated
 * event arguments, and it builds provider-specific ones. OnRowUpdating and OnRowUpdated then pass
 * those arguments to handlers stored in the component's Events list under two static keys, which
 * the add and remove methods manage. The attributes register the class with the design-time
 * toolbox, designer and code serializer.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Drawing;

namespace Devart.Data.MailChimp
{
    /// <summary>
    /// The designer and serializer are named by assembly-qualified strings, so their assembly is
    /// needed only when a design surface resolves them.
    /// </summary>
    [DesignTimeVisible(true)]
    [Devart.Common.Devart.Data.SqlShim1294312.LocalizedDescription("DbDataAdapter_Description")]
    [ToolboxBitmap(typeof(MailChimpDataAdapter), "Images.MailChimpDataAdapter.bmp")]
    [ToolboxItem(true)]
    [Designer("Devart.Data.MailChimp.Design.MailChimpDataAdapterDesigner, Devart.Data.MailChimp.Design")]
    [DesignerSerializer("Devart.Data.MailChimp.Design.MailChimpDataAdapterSerializer, Devart.Data.MailChimp.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
    [DefaultEvent("RowUpdated")] 
    internal class MailChimpDataAdapter : DataAdapterBase, IDbDataAdapter, IDataAdapter, ICloneable
    {
        /// <summary>
        /// Leaves all four commands null; they must be assigned before Fill or Update can use them.
        /// </summary>
        public MailChimpDataAdapter()
        {
        }
        /// <summary>
        /// Wraps the text and connection in a new command and stores it as the select command.
        /// </summary>
        public MailChimpDataAdapter(string selectCommandText, MailChimpConnection3 connection)
        {
            SetSelectCommand(new MailChimpCommand(selectCommandText, connection));
        }
        /// <summary>
        /// The command is stored as given, with no copy or validation; null is accepted.
        /// </summary>
        public MailChimpDataAdapter(MailChimpCommand selectCommand)
        {
            SetSelectCommand(selectCommand);
        }

        private MailChimpCommand selectCommand;
        private MailChimpCommand insertCommand;
        private MailChimpCommand updateCommand;
        private MailChimpCommand deleteCommand;

        [System.Runtime.CompilerServices.SpecialName]
        public MailChimpCommand GetSelectCommand()
        {
            return selectCommand;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetSelectCommand(MailChimpCommand value)
        {
            this.selectCommand = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public MailChimpCommand GetInsertCommand()
        {
            return this.insertCommand;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetInsertCommand(MailChimpCommand value)
        {
            this.insertCommand = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public MailChimpCommand GetUpdateCommand()
        {
            return this.updateCommand;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetUpdateCommand(MailChimpCommand value)
        {
            this.updateCommand = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public MailChimpCommand GetDeleteCommand()
        {
            return this.deleteCommand;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetDeleteCommand(MailChimpCommand value)
        {
            this.deleteCommand = value;
        }

        /// <summary>
        /// The explicit interface setters cast to MailChimpCommand, so assigning any other
        /// IDbCommand type throws InvalidCastException, while null passes through the cast.
        /// </summary>
        IDbCommand IDbDataAdapter.SelectCommand
        {
            get { return this.GetSelectCommand(); }
            set { this.SetSelectCommand((MailChimpCommand)value); }
        }

        IDbCommand IDbDataAdapter.InsertCommand
        {
            get { return this.GetInsertCommand(); }
            set { this.SetInsertCommand((MailChimpCommand)value); }
        }

        IDbCommand IDbDataAdapter.UpdateCommand
        {
            get { return this.GetUpdateCommand(); }
            set { this.SetUpdateCommand((MailChimpCommand)value); }
        }

        IDbCommand IDbDataAdapter.DeleteCommand
        {
            get { return this.GetDeleteCommand(); }
            set { this.SetDeleteCommand((MailChimpCommand)value); }
        }

        /// <summary>
        /// Creating the provider-specific argument types here is what lets the type checks in
        /// OnRowUpdating and OnRowUpdated succeed.
        /// </summary>
        protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        {
            return new MailChimpRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
        }
        protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        {
            return new MailChimpRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
        }

        /// <summary>
        /// The keys only identify entries in the Events list; being static, the same key objects
        /// are shared by every adapter instance.
        /// </summary>
        private static readonly object rowUpdatedEventKey = new object();
        private static readonly object rowUpdatingEventKey  = new object();

        /// <summary>
        /// Handlers run only when the arguments are MailChimpRowUpdatingEventArgs; arguments of any
        /// other type reach no handler, and the base OnRowUpdating is not called.
        /// </summary>
        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            RowUpdatingHandler handler = (RowUpdatingHandler)this.Events[rowUpdatingEventKey];
            if (handler != null && value is MailChimpRowUpdatingEventArgs)
                handler.Invoke(this, (MailChimpRowUpdatingEventArgs)value);
        }
        protected override void OnRowUpdated(RowUpdatedEventArgs value)
        {
            // Same dispatch as OnRowUpdating, but under the row-updated key with
            // MailChimpRowUpdatedEventArgs.
            RowUpdatedHandler handler = (RowUpdatedHandler)this.Events[rowUpdatedEventKey];
            if (handler != null && value is MailChimpRowUpdatedEventArgs)
                handler.Invoke(this, (MailChimpRowUpdatedEventArgs)value);
        }
        /// <summary>
        /// Occurs during Update before a command is executed against the data source.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void AddRowUpdatingHandler(RowUpdatingHandler value)
        {
            // EventHandlerList combines delegates added under the same key, so several handlers
            // can subscribe and are invoked together.
            this.Events.AddHandler(rowUpdatingEventKey, value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveRowUpdatingHandler(RowUpdatingHandler value)
        {
            // Removing a handler that was never added leaves the list unchanged.
            this.Events.RemoveHandler(rowUpdatingEventKey, value);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void AddRowUpdatedHandler(RowUpdatedHandler value)
        {
            this.Events.AddHandler(rowUpdatedEventKey, value);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void RemoveRowUpdatedHandler(RowUpdatedHandler value)
        {
            this.Events.RemoveHandler(rowUpdatedEventKey, value);
        }
    }
}
