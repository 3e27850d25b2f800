/*
 * Shows user accounts in a grid, adding host, grant option and three hourly limit columns to the
 * data table of a base collection viewer. The constructor first builds the columns with English
 * captions. It then replaces those captions with resource strings and finally gives the columns
 * their names from the static fields. GetDbObjectRow turns each user into an array whose order
 * must match the table's column layout. In that array the name and the object itself come ahead of
 * the five values for the columns added here.
 */
namespace MySqlUserViewers
{
    using Devart.SytaTor.DbObjects;
    using Devart.SytaTor.MySql;
    using Devart.SytaTor.Security;
    using Devart.SytaTor.Security.MySql;
    using System.ComponentModel;
    using System.Data;

    internal class MySqlUserCollectionViewer : DbObjectCollectionViewer
    {
        /// <summary>
        /// These static fields are not readonly, so assigning one changes the column name only for
        /// viewers constructed afterwards.
        /// </summary>
        protected static string HostColumnName = "Host";

        protected static string WithGrantOptionsColumnName = "WithGrantOptions";

        protected static string MaxConnectionsColumnName = "MaxConnections";

        protected static string MaxQueriesColumnName = "MaxQueries";

        protected static string MaxUpdatesColumnName = "MaxUpdates";
        private DataColumn colHost;
        private DataColumn colWithGrantOptions;
        private DataColumn colMaxConnections;
        private DataColumn colMaxQueries;
        private DataColumn colMaxUpdates;
        private IContainer components = null;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MySqlUserCollectionViewer()
        {
            // Must run first: it creates the column fields that the next lines dereference.
            this.InitializeComponent();
            // Overwrites the English captions set in InitializeComponent.
            this.LocalizeCaptions();
            // The columns were added to the table without names, so the table gave them default
            // ones; these assignments rename them.
            this.colHost.ColumnName = HostColumnName;
            this.colWithGrantOptions.ColumnName = WithGrantOptionsColumnName;
            this.colMaxConnections.ColumnName = MaxConnectionsColumnName;
            this.colMaxQueries.ColumnName = MaxQueriesColumnName;
            this.colMaxUpdates.ColumnName = MaxUpdatesColumnName;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Components are released only on explicit disposal, not from the finalizer path.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Appends the five columns to the base table between BeginInit and EndInit, typed string,
        /// bool and long with defaults of empty string, false and 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.components = new Container();
            this.colHost = new DataColumn();
            this.colWithGrantOptions = new DataColumn();
            this.colMaxConnections = new DataColumn();
            this.colMaxQueries = new DataColumn();
            this.colMaxUpdates = new DataColumn();
            ((ISupportInitialize)this.dtDbObjects).BeginInit();
            base.SuspendLayout();
            this.dtDbObjects.Columns.AddRange(new DataColumn[] { this.colHost, this.colWithGrantOptions, this.colMaxConnections, this.colMaxQueries, this.colMaxUpdates });
            this.colHost.DataType = typeof(string);
            this.colHost.DefaultValue = string.Empty;
            this.colHost.Caption = "Host";
            this.colWithGrantOptions.DataType = typeof(bool);
            this.colWithGrantOptions.DefaultValue = false;
            this.colWithGrantOptions.Caption = "Grant Option";
            this.colMaxConnections.DataType = typeof(long);
            this.colMaxConnections.DefaultValue = 0;
            this.colMaxConnections.Caption = "Max. Connections per Hour";
            this.colMaxQueries.DataType = typeof(long);
            this.colMaxQueries.DefaultValue = 0;
            this.colMaxQueries.Caption = "Max. Queries per Hour";
            this.colMaxUpdates.DataType = typeof(long);
            this.colMaxUpdates.DefaultValue = 0;
            this.colMaxUpdates.Caption = "Max. Updates per Hour";
            ((ISupportInitialize)this.dtDbObjects).EndInit();
            base.ResumeLayout(false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LocalizeCaptions()
        {
            this.colHost.Caption = Devart.SytaTor.MySql.MySqlSecurityManagerRes.MySqlUserCollectionViewer_colHost_Caption;
            this.colWithGrantOptions.Caption = Devart.SytaTor.MySql.MySqlSecurityManagerRes.MySqlUserCollectionViewer_colWithGrantOptions_Caption;
            this.colMaxConnections.Caption = Devart.SytaTor.MySql.MySqlSecurityManagerRes.MySqlUserCollectionViewer_colMaxConnections_Caption;
            this.colMaxQueries.Caption = Devart.SytaTor.MySql.MySqlSecurityManagerRes.MySqlUserCollectionViewer_colMaxQueries_Caption;
            this.colMaxUpdates.Caption = Devart.SytaTor.MySql.MySqlSecurityManagerRes.MySqlUserCollectionViewer_colMaxUpdates_Caption;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override object[] GetDbObjectRow(DbObject dbObject)
        {
            MySqlUser user = dbObject as MySqlUser;
            // Any object that is not a user gets a null row instead of values.
            if (user == null)
            {
                return null;
            }
            // Order must follow the table: name, the user itself, then host, grant option,
            // connections, queries and updates.
            return new object[] { user.Name, user, user.Host, user.WithGrantOptions, user.MaxConnections, user.MaxQueries, user.MaxUpdates };
        }
    }
}
