/*
 * Shows MySQL users as rows of a table, adding host, grant option and three hourly limit columns
 * to those the base viewer already has. The designer setup builds the five columns and adds them
 * to dtDbObjects, InitializeControl then replaces their captions, and the constructor names them
 * from the static fields. GetDbObjectRow turns each user into the row of values for that table.
 */
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.MySql;

namespace Devart.SytaTor.Security.MySql
{
  internal class MySqlUserCollectionViewer : DbObjectCollectionViewer
  {
    private System.Data.DataColumn colHost;
    private System.Data.DataColumn colWithGrantOptions;
    private System.Data.DataColumn colMaxConnections;
    private System.Data.DataColumn colMaxQueries;
    private System.Data.DataColumn colMaxUpdates;
    private System.ComponentModel.IContainer components = null;

    public MySqlUserCollectionViewer()
    {
      InitializeComponent();
      InitializeControl();

      // The columns exist only after InitializeComponent has run, so the names have to be set
      // after it.
      colHost.ColumnName = COLUMN_HOST;
      colWithGrantOptions.ColumnName = COLUMN_WITHGRANTOPTIONS;
      colMaxConnections.ColumnName = COLUMN_MAXCONNECTIONS;
      colMaxQueries.ColumnName = COLUMN_MAXQUERIES;
      colMaxUpdates.ColumnName = COLUMN_MAXUPDATES;
    }

    protected static string COLUMN_HOST = "Host";
    protected static string COLUMN_WITHGRANTOPTIONS = "WithGrantOptions";
    protected static string COLUMN_MAXCONNECTIONS = "MaxConnections";
    protected static string COLUMN_MAXQUERIES = "MaxQueries";
    protected static string COLUMN_MAXUPDATES = "MaxUpdates";

    /// <summary>
    /// Any object that is not a MySqlUser yields null. The last five values follow the order in
    /// which the columns are added: host, grant option, then the connection, query and update
    /// limits.
    /// </summary>
    protected override object[] GetDbObjectRow(DbObject dbObject)
    {
      if (dbObject is MySqlUser)
      {
        var user = (MySqlUser)dbObject;
        return new object[]
          {
            user.Name, user, user.Host, user.WithGrantOptions,
            user.MaxConnections, user.MaxQueries, user.MaxUpdates
          };
      }
      else
        return null;
    }

    /// <summary>
    /// Only the designer container is disposed here; the rest is left to the base class.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.colHost = new System.Data.DataColumn();
      this.colWithGrantOptions = new System.Data.DataColumn();
      this.colMaxConnections = new System.Data.DataColumn();
      this.colMaxQueries = new System.Data.DataColumn();
      this.colMaxUpdates = new System.Data.DataColumn();
      ((System.ComponentModel.ISupportInitialize)(this.dtDbObjects)).BeginInit();
      this.SuspendLayout();
      //
      // colHost
      //
      this.colHost.DataType = typeof(string);
      this.colHost.DefaultValue = "";
      this.colHost.Caption = "Host";
      //
      // colWithGrantOptions
      //
      this.colWithGrantOptions.DataType = typeof(bool);
      this.colWithGrantOptions.DefaultValue = false;
      this.colWithGrantOptions.Caption = "Grant Option";
      //
      // colMaxConnections
      //
      this.colMaxConnections.DataType = typeof(long);
      this.colMaxConnections.DefaultValue = 0;
      this.colMaxConnections.Caption = "Max. Connections per Hour";
      //
      // colMaxQueries
      //
      this.colMaxQueries.DataType = typeof(long);
      this.colMaxQueries.DefaultValue = 0;
      this.colMaxQueries.Caption = "Max. Queries per Hour";
      //
      // colMaxUpdates
      //
      this.colMaxUpdates.DataType = typeof(long);
      this.colMaxUpdates.DefaultValue = 0;
      this.colMaxUpdates.Caption = "Max. Updates per Hour";
      //
      // MySqlUserCollectionViewer
      //
      this.dtDbObjects.Columns.AddRange(new System.Data.DataColumn[] {
            this.colHost,
            this.colWithGrantOptions,
            this.colMaxConnections,
            this.colMaxQueries,
            this.colMaxUpdates});
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "MySqlUserCollectionViewer";
      ((System.ComponentModel.ISupportInitialize)(this.dtDbObjects)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    /// <summary>
    /// This runs after InitializeComponent, so these captions replace the ones the designer set.
    /// </summary>
    private void InitializeControl()
    {
      colHost.Caption = MySqlSecurityManagerRes.MySqlUserCollectionViewer_colHost_Caption;
      colWithGrantOptions.Caption = MySqlSecurityManagerRes.MySqlUserCollectionViewer_colWithGrantOptions_Caption;
      colMaxConnections.Caption = MySqlSecurityManagerRes.MySqlUserCollectionViewer_colMaxConnections_Caption;
      colMaxQueries.Caption = MySqlSecurityManagerRes.MySqlUserCollectionViewer_colMaxQueries_Caption;
      colMaxUpdates.Caption = MySqlSecurityManagerRes.MySqlUserCollectionViewer_colMaxUpdates_Caption;
    }
  }
}
