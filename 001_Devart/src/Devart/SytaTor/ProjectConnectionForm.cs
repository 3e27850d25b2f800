/*
 * A modal dialog lets the user pick one data connection from a list and shows the selected
 * connection's display connection string in a read-only text box. GetConnections builds the list
 * from the connection service, keeping only valid connections whose provider matches the given id.
 * Show opens the dialog over the main window and, on OK, writes the chosen item back through the
 * ref parameter. The list constructor fills the list box and preselects an item.
 */
namespace Devart.SytaTor
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using Devart.Common;
  using Devart.Shell;
   #region ProjectConnectionForm
  public class ProjectConnectionForm : Devart.Shell.Controls.SizeableDialog
  {
    /// <summary>
    /// On cancel this returns false and leaves connection untouched; on OK it sets connection to
    /// the list box selection cast to IDataConnection.
    /// </summary>
    public static bool Show(IList<IDataConnection> connections, ref IDataConnection connection) {
      ProjectConnectionForm form = new ProjectConnectionForm(connections, connection);
      if (form.ShowDialog(ServiceManager.MainWindow) == DialogResult.OK) {
        connection = form.lbxSelection.SelectedItem as IDataConnection;        
        return true;
      }
      return false;
    }

    /// <summary>
    /// Returns an empty list, not null, when the service is missing or no connection matches.
    /// </summary>
    public static IList<IDataConnection> GetConnections(Guid providerId) {
      IList<IDataConnection> connections = new List<IDataConnection>();
      IDataConnectionService dataConnections = ServiceManager.GetService<IDataConnectionService>();
      if (dataConnections != null) {
        foreach (IDataConnection connection in dataConnections) {
          if (connection.IsValid && connection.Provider == providerId)
            connections.Add(connection);
        }
      }
      return connections;
    }

    #region private fields
    private Button btOk; private Button btCancel; private Label lbChoose; private ListBox lbxSelection; private TextBox txConnectionString; private Container components = null;
    #endregion

    #region Constructor
    public ProjectConnectionForm() {
      // Controls must exist before TranslateForm assigns their captions and before the style
      // adjustment runs.
      this.InitializeComponent();
      this.TranslateForm();
      
      ServiceManager.Windows.AdjustControlsStyle(this);
      this.LayoutInfo = Devart.Shell.Common.Utils.LayoutInfo.ControlAcceptsWidth;

      this.HelpKeyword = SytaTor.Utils.DbHelpKeywords.ProjectConnectionForm;
    }

    public ProjectConnectionForm(IList<IDataConnection> connections, IDataConnection connection)
      : this() {
      foreach (IDataConnection conn in connections)
        this.lbxSelection.Items.Add(conn);

      // A passed connection takes precedence; otherwise the first item is selected so OK has
      // something to return.
      if (connection != null)
        this.lbxSelection.SelectedItem = connection;
      else if (this.lbxSelection.Items.Count > 0)
        this.lbxSelection.SelectedIndex = 0;

      // With an empty list OK stays disabled, and double-click also requires a selection.
      this.btOk.Enabled = this.lbxSelection.Items.Count > 0;
    }
    #endregion

    #region Destructor
    protected override void Dispose(bool disposing) {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }
    #endregion

    private void InitializeComponent() {
      this.lbxSelection = new ListBox();
      this.lbChoose = new Label();
      this.btOk = new Button();
      this.btCancel = new Button();
      this.txConnectionString = new TextBox();
      this.SuspendLayout();
      // 
      // lbxSelection
      // 
      this.lbxSelection.IntegralHeight = false;
      this.lbxSelection.Location = new Point(9, 22);
      this.lbxSelection.Name = "lbxSelection";
      this.lbxSelection.Size = new Size(360, 136);
      this.lbxSelection.TabIndex = 2;
      this.lbxSelection.DoubleClick += new EventHandler(this.lbxSelection_DoubleClick);
      this.lbxSelection.SelectedIndexChanged += new EventHandler(this.lbxSelection_SelectedIndexChanged);
      // 
      // lbChoose
      // 
      this.lbChoose.AutoSize = true;
      this.lbChoose.FlatStyle = FlatStyle.System;
      this.lbChoose.Location = new Point(9, 7);
      this.lbChoose.Name = "lbChoose";
      this.lbChoose.Size = new Size(0, 16);
      this.lbChoose.TabIndex = 1;
      // 
      // btOk
      // 
      this.btOk.Anchor = AnchorStyles.Bottom;
      this.btOk.DialogResult = DialogResult.OK;
      this.btOk.FlatStyle = FlatStyle.System;
      this.btOk.Location = new Point(201, 199);
      this.btOk.Name = "btOk";
      this.btOk.Size = new Size(75, 25);
      this.btOk.TabIndex = 3;
      //
      // btCancel
      // 
      this.btCancel.Anchor = AnchorStyles.Bottom;
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.FlatStyle = FlatStyle.System;
      this.btCancel.Location = new Point(289, 199);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new Size(75, 25);
      this.btCancel.TabIndex = 4;
      // 
      // txConnectionString
      // 
      this.txConnectionString.Location = new Point(9, 168);
      this.txConnectionString.Name = "txConnectionString";
      this.txConnectionString.ReadOnly = true;
      this.txConnectionString.Size = new Size(360, 20);
      this.txConnectionString.TabIndex = 5;
      this.txConnectionString.Text = "";
      // 
      // ProjectConnectionForm
      // 
      this.AcceptButton = this.btOk;
      this.CancelButton = this.btCancel;
      this.ClientSize = new Size(378, 232);
      this.Controls.Add(this.txConnectionString);
      this.Controls.Add(this.lbxSelection);
      this.Controls.Add(this.lbChoose);
      this.Controls.Add(this.btCancel);
      this.Controls.Add(this.btOk);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.HelpButton = true;
      this.Name = "ProjectConnectionForm";
      this.StartPosition = FormStartPosition.CenterParent;
      this.ResumeLayout(false);
    }

    private void TranslateForm() {
      lbChoose.Text = ProviderRes.ProjectConnectionForm_lbChooseText;
      btOk.Text = ProviderRes.ProjectConnectionForm_btOkText;
      btCancel.Text = ProviderRes.ProjectConnectionForm_btCancelText;
      
      this.Text = ProviderRes.ProjectConnectionForm_Text;
    }

    #region Events
    /// <summary>
    /// Setting DialogResult closes the modal dialog as if OK were pressed.
    /// </summary>
    private void lbxSelection_DoubleClick(object sender, EventArgs e) {
      if (lbxSelection.SelectedItem != null)
        this.DialogResult = DialogResult.OK;
    }

    private void lbxSelection_SelectedIndexChanged(object sender, EventArgs e) {
      IDataConnection connection = lbxSelection.SelectedItem as IDataConnection;
      // When the selection clears, the text box keeps its previous string.
      if (connection != null)
        txConnectionString.Text = connection.ConnectionSupport.DataConnection.DisplayConnectionString;
    }
    #endregion
  }
  #endregion
}
